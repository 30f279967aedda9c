// Stand-in for the Unity engine: Object (lifetime, fake null, Instantiate, Destroy, Find) and ScriptableObject.
#pragma warning disable SYSLIB0050 // the engine's copy honours [Serializable] and [NonSerialized]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string objName = "";
        [NonSerialized] internal bool destroyed;
        internal static int serial;
        /// <summary>
        /// Ids here count up from 1 in creation order; Unity gives objects made at run time
        /// negative ids.
        /// </summary>
        [NonSerialized] internal readonly int id = ++serial;

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        /// <summary>
        /// Uses the short type name, as in "Player (GameObject)"; Unity's ToString puts the
        /// namespace-qualified name, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        /// <summary>Removes the object at the end of the frame (after t seconds when given).</summary>
        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj, 0);
        public static void Destroy(Object obj, float t) => EngineHost.QueueDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = (target as GameObject)?.transform ?? (target as Component)?.transform;
            if (t == null) return;
            while (t.parentT != null) t = t.parentT;
            // Called on a child, this stub marks that child's root to be kept; Unity keeps only
            // root objects and warns when given a child.
            t.go.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindAll(type)) return o;
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objName = "";
            return so;
        }
    }

    /// <summary>The copy that Instantiate makes: serialized fields copied, references inside the copy remapped.</summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly, corlib = typeof(object).Assembly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneGameObject(g, parent);
            if (original is Component c)
            {
                GameObject copy = CloneGameObject(c.gameObject, parent);
                return copy.comps[c.gameObject.comps.IndexOf(c)];
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var so = (Object)Activator.CreateInstance(original.GetType(), true);
            map[original] = so;
            CopyFields(original, so, typeof(Object), map);
            so.objName = original.objName + "(Clone)";
            return so;
        }

        static GameObject CloneGameObject(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            EngineHost.suppress++;
            GameObject root;
            try
            {
                root = CopyStructure(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var (s, d) in pairs) { CopyFields(s, d, typeof(Component), map); d.AfterClone(); }
                root.tr.SetParent(parent, false);
                root.SetPrefab(parent != null && parent.go.prefab);
            }
            finally { EngineHost.suppress--; }
            EngineHost.Refresh(root);
            return root;
        }

        static GameObject CopyStructure(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, src.tr is RectTransform);
            dst.selfActive = src.selfActive; dst.layer = src.layer;
            map[src] = dst;
            foreach (Component c in src.comps)
            {
                Component d = c is Transform ? dst.tr : dst.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.tr.kids)
            {
                GameObject cc = CopyStructure(child.go, map, pairs);
                cc.tr.parentT = dst.tr; dst.tr.kids.Add(cc.tr);
            }
            return dst;
        }

        /// <summary>Copies the fields declared below <paramref name="stop"/>: the engine's own unless [NonSerialized], the game's as the engine serializes them.</summary>
        internal static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    if (t.Assembly != engine && !IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        internal static bool IsSerialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            // Any struct counts as serializable here, and a list or array may hold lists or
            // arrays; Unity serializes a custom struct only when it is marked [Serializable] and
            // skips nested lists and arrays, so an Instantiate copy takes such fields over here
            // where Unity's copy does not.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != corlib && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t);
            if (v is Delegate) return null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(CopyValue(e, map, depth));
                return r;
            }
            if (t.Assembly == engine) return v;
            if (depth > 8) return null;
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, typeof(object), map, depth + 1);
            return n;
        }
    }
}
