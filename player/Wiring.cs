/*
 * Gives every game-assembly component that a scene builder leaves unfilled a default value for
 * each empty serialized field, found by reflection. The host calls BeginScene, then runs the
 * builder, then calls WireScene. Wire walks the object tree, and FillFields asks Make for a value
 * for each empty field according to its type. A game component field is resolved from the owner's
 * tree, the prefab's root or the scene roots, and otherwise from a prefab created per type. The
 * static sets and lists are cleared at each BeginScene and shared by all calls until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Fills the serialized fields a scene layout leaves unset, by their type, as loading a scene would,
/// plus small helpers for the scene builders.
/// </summary>
public static class Wiring
{
    /// <summary>
    /// DeclaredOnly returns only the fields of one class, so FillFields and FindField walk the base
    /// types themselves.
    /// </summary>
    const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
    static readonly Assembly EngineAssembly = typeof(GameObject).Assembly;

    /// <summary>
    /// Caches the prefab created for each requested field type, so later requests for that type
    /// share one prefab.
    /// </summary>
    static readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();
    static readonly List<GameObject> builtPrefabs = new List<GameObject>();
    /// <summary>
    /// These sets compare objects by identity, not by any Equals override.
    /// </summary>
    static readonly HashSet<object> keptRoots = new HashSet<object>(ReferenceEqualityComparer.Instance);
    static readonly HashSet<object> wired = new HashSet<object>(ReferenceEqualityComparer.Instance);
    /// <summary>
    /// Keyed by the target object and the field name, as registered by LeaveUnset.
    /// </summary>
    static readonly HashSet<(object, string)> leftUnset = new HashSet<(object, string)>();
    /// <summary>
    /// A snapshot of the scene roots, taken by the outermost Wire call.
    /// </summary>
    static List<GameObject> sceneRoots = new List<GameObject>();
    /// <summary>
    /// Counts nested Wire calls; PrefabOf calls Wire while another Wire is running.
    /// </summary>
    static int depth;

    /// <summary>Called by the host before a scene builder runs: roots alive now (kept objects) are not wired again.</summary>
    public static void BeginScene()
    {
        prefabs.Clear();
        builtPrefabs.Clear();
        wired.Clear();
        leftUnset.Clear();
        keptRoots.Clear();
        // Objects that already exist before the builder runs are recorded so that WireScene skips
        // them.
        foreach (var go in EngineHost.RootObjects()) keptRoots.Add(go);
    }

    /// <summary>Fills every new object of the loaded scene and the prefabs the builder made.</summary>
    public static void WireScene()
    {
        foreach (var root in EngineHost.RootObjects())
            if (!keptRoots.Contains(root)) Wire(root);
        foreach (var prefab in builtPrefabs.ToList()) Wire(prefab);
    }

    /// <summary>Fills all project components under go, inactive ones included.</summary>
    public static void Wire(GameObject go)
    {
        // Only the outermost call takes the roots snapshot; nested calls from PrefabOf keep the
        // outer one.
        if (depth++ == 0) sceneRoots = EngineHost.RootObjects();
        try
        {
            // The tree is copied to a list first, so children that Make creates during filling are
            // not visited in this pass; wired.Add fills each component at most once.
            foreach (var obj in Descendants(go).ToList())
                foreach (var c in obj.GetComponents<Component>())
                    if (c != null && c.GetType().Assembly == GameAssembly && wired.Add(c))
                        FillFields(c, c.GetType(), obj, new HashSet<Type>());
        }
        finally { depth--; }
    }

    /// <summary>
    /// Pre-order, depth first: the object itself, then each child's subtree in child order.
    /// </summary>
    public static IEnumerable<GameObject> Descendants(GameObject go)
    {
        yield return go;
        for (int i = 0; i < go.transform.childCount; i++)
            foreach (var d in Descendants(go.transform.GetChild(i).gameObject)) yield return d;
    }

    /// <summary>
    /// A field counts as serialized when it is an instance field, not readonly, not a delegate, not
    /// [NonSerialized], and either public or marked [SerializeField].
    /// </summary>
    static bool IsSerialized(FieldInfo f) =>
        !f.IsStatic && !f.IsInitOnly && !Attribute.IsDefined(f, typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
        && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

    /// <summary>
    /// Uses Unity's overloaded equality, so destroyed Unity objects also count as unset.
    /// </summary>
    static bool IsUnset(object value) => value == null || (value is UnityEngine.Object uo && uo == null);

    static void FillFields(object target, Type type, GameObject owner, HashSet<Type> inProgress)
    {
        // Returns at once if this type is already being filled higher up the chain, which stops a
        // type whose fields lead back to itself from recursing forever.
        if (!inProgress.Add(type)) return;
        for (var t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
            foreach (var f in t.GetFields(AllInstance))
            {
                // Skips fields that are not serialized, that already hold a value, or that
                // LeaveUnset has excluded.
                if (!IsSerialized(f) || !IsUnset(f.GetValue(target)) || leftUnset.Contains((target, f.Name))) continue;
                object value;
                // A failing field is logged to standard error and skipped; the other fields are
                // still filled.
                try { value = Make(f.FieldType, f.Name, owner, inProgress); }
                catch (Exception e) { Console.Error.WriteLine("wiring " + type.Name + "." + f.Name + ": " + e.Message); continue; }
                if (value != null) f.SetValue(target, value);
            }
        inProgress.Remove(type);
    }

    static object Make(Type ft, string name, GameObject owner, HashSet<Type> inProgress)
    {
        // A GameObject field gets a new child named after the field.
        if (ft == typeof(GameObject)) return Child(owner, name);
        if (typeof(Transform).IsAssignableFrom(ft))
        {
            var child = Child(owner, name);
            // A plain Transform field gets the child's own transform; any other Transform subtype
            // reuses that component on the child or adds it.
            return ft == typeof(Transform) ? child.transform : (child.GetComponent(ft) ?? child.AddComponent(ft));
        }
        if (typeof(Component).IsAssignableFrom(ft))
        {
            // Game components are searched for or taken from a prefab; engine components go on a
            // new child named after the field, or stay null when no concrete type exists.
            if (ft.Assembly == GameAssembly) return FindOrPrefab(ft, owner);
            var concrete = Concrete(ft);
            return concrete == null ? null : Child(owner, name).AddComponent(concrete);
        }
        if (ft == typeof(Sprite)) return Assets.Blank(name);
        if (ft == typeof(GameDataProvider)) return Assets.Load().GameData;
        if (ft == typeof(TrackTemplate)) return Assets.Load().TrackTemplate;
        if (typeof(ScriptableObject).IsAssignableFrom(ft))
        {
            // Abstract ScriptableObject types are left null; all others are created and then
            // filled with the same inProgress set.
            if (ft.IsAbstract) return null;
            var so = ScriptableObject.CreateInstance(ft);
            FillFields(so, ft, owner, inProgress);
            return so;
        }
        if (ft == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
        if (ft == typeof(AudioClip)) return Assets.Clip(name);
        if (ft == typeof(string)) return "";
        // Arrays become zero-length arrays and List<T> fields become new empty lists.
        if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
        if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
        // A plain class is created only if it comes from the game assembly with [Serializable], or
        // from the engine assembly, is not already in progress, and has a parameterless
        // constructor. Only game-assembly classes are then filled.
        if (ft.IsClass && !ft.IsAbstract && (ft.Assembly == GameAssembly || ft.Assembly == EngineAssembly)
            && (ft.Assembly == EngineAssembly || Attribute.IsDefined(ft, typeof(SerializableAttribute))) && !inProgress.Contains(ft)
            && ft.GetConstructor(Type.EmptyTypes) != null)
        {
            var value = Activator.CreateInstance(ft);
            if (ft.Assembly == GameAssembly) FillFields(value, ft, owner, inProgress);
            return value;
        }
        return null;
    }

    static Type Concrete(Type t)
    {
        if (!t.IsAbstract) return t;
        // Abstract types map as follows: Renderer becomes SpriteRenderer, Collider2D becomes
        // BoxCollider2D, and any other type takes the alphabetically first concrete subtype with a
        // parameterless constructor from its own assembly, or null.
        if (t == typeof(Renderer)) return typeof(SpriteRenderer);
        if (t == typeof(Collider2D)) return typeof(BoxCollider2D);
        return t.Assembly.GetTypes().Where(s => !s.IsAbstract && t.IsAssignableFrom(s) && s.GetConstructor(Type.EmptyTypes) != null)
            .OrderBy(s => s.Name).FirstOrDefault();
    }

    static Component FindOrPrefab(Type t, GameObject owner)
    {
        // Searches the owner's own tree first, then the topmost root of a prefab or each scene
        // root in the snapshot, and falls back to PrefabOf. The first match in Descendants order
        // wins.
        var own = FindIn(owner, t);
        if (own != null) return own;
        if (owner.IsPrefab)
        {
            var root = owner.transform;
            while (root.parent != null) root = root.parent;
            own = FindIn(root.gameObject, t);
            if (own != null) return own;
        }
        else
        {
            foreach (var root in sceneRoots)
            {
                if (root == null) continue;
                var found = FindIn(root, t);
                if (found != null) return found;
            }
        }
        return PrefabOf(t);
    }

    static Component FindIn(GameObject go, Type t)
    {
        foreach (var obj in Descendants(go))
            foreach (var c in obj.GetComponents<Component>())
                if (c != null && t.IsInstanceOfType(c)) return c;
        return null;
    }

    /// <summary>The prefab the builder made with a t on its root, else one shared prefab per type, wired.</summary>
    public static Component PrefabOf(Type t)
    {
        // Checks only the root objects of the builder's prefabs, in creation order, before the
        // cache.
        foreach (var p in builtPrefabs)
            if (p != null && p.GetComponent(t) is Component pc && pc != null) return pc;
        if (prefabs.TryGetValue(t, out var cached) && cached != null) return cached;
        var concrete = Concrete(t);
        if (concrete == null) return null;
        var go = EngineHost.CreatePrefab(concrete.Name);
        var c = go.AddComponent(concrete);
        // The cache entry is written before Wire, so a request for the same type during that Wire
        // gets this component back instead of a new prefab.
        prefabs[t] = c;
        Wire(go);
        return c;
    }

    // Helpers for scene builders.

    public static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local position rather than its world
        // one.
        go.transform.SetParent(parent.transform, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return (T)Child(parent, name, typeof(T)).GetComponent(typeof(T));
    }

    /// <summary>A prefab (no scene) with these components; WireScene fills it after the builder.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = EngineHost.CreatePrefab(name);
        foreach (var t in components) go.AddComponent(t);
        // Registering the prefab here is what makes WireScene fill it.
        builtPrefabs.Add(go);
        return go;
    }

    public static Button Button(GameObject parent, string name, UnityAction onClick, string text = null)
    {
        var button = Child<Button>(parent, name);
        // A Text child is created only when text is given.
        if (text != null) Child<Text>(button.gameObject, "Text").text = text;
        if (onClick != null) OnClick(button, onClick);
        return button;
    }

    /// <summary>A button with ButtonSounds whose hover and click packs hold one clip each.</summary>
    public static Button SoundButton(GameObject parent, string name, UnityAction onClick, string text = null)
    {
        var button = Button(parent, name, onClick, text);
        AddSounds(button.gameObject);
        return button;
    }

    /// <summary>ButtonSounds whose hover and click packs hold one clip each.</summary>
    public static void AddSounds(GameObject go)
    {
        var sounds = go.AddComponent<ButtonSounds>();
        sounds.over = new SoundWithVariations { variations = new List<AudioClip> { Assets.Clip("over") } };
        sounds.click = new SoundWithVariations { variations = new List<AudioClip> { Assets.Clip("click") } };
    }

    public static void OnClick(Button button, UnityAction action) => button.onClick.AddListener(action);

    static FieldInfo FindField(Type type, string field)
    {
        // Unlike FillFields, this walk goes up through engine base types as well, and it throws
        // MissingFieldException if no class in the chain declares the field.
        for (var t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(field, AllInstance);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, field);
    }

    /// <summary>Keeps the filler off one field that the layout leaves empty.</summary>
    public static void LeaveUnset(object target, string field) => leftUnset.Add((target, field));

    /// <summary>Sets any instance field (private or protected included, base classes too).</summary>
    public static void Set(object target, string field, object value) => FindField(target.GetType(), field).SetValue(target, value);

    /// <summary>
    /// Throws InvalidCastException if the field's value is not a T.
    /// </summary>
    public static T Get<T>(object target, string field) => (T)FindField(target.GetType(), field).GetValue(target);
}
