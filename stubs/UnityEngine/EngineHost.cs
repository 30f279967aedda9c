// Stand-in for the Unity engine: the player loop the host drives (objects, messages, frames, scene loads).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<GameObject> objects = new List<GameObject>();
        /// <summary>Per frame message, the behaviours whose type has it (creation order).</summary>
        static readonly Dictionary<string, List<MonoBehaviour>> receivers = new Dictionary<string, List<MonoBehaviour>>
            { ["FixedUpdate"] = new List<MonoBehaviour>(), ["Update"] = new List<MonoBehaviour>(), ["LateUpdate"] = new List<MonoBehaviour>() };
        /// <summary>Enabled behaviours not started yet, by creation order (only types with Start or a per frame message).</summary>
        static readonly PriorityQueue<MonoBehaviour, int> pendingStart = new PriorityQueue<MonoBehaviour, int>();
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<EdgeCollider2D> edges = new List<EdgeCollider2D>();
        internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool building;
        internal static int suppress;

        public static string SceneName { get; private set; } = "";
        public static bool IsBuildingScene => building;
        public static bool QuitRequested => Application.quit;
        /// <summary>Exceptions thrown by game code inside messages and coroutines (each also printed, as the engine logs them).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        /// <summary>Raised after a scene is built and its Awake/OnEnable have run.</summary>
        public static event Action<string> SceneBuilt;
        /// <summary>One-shot callbacks run after the scene builder, before the deferred Awake/OnEnable; cleared after each build.</summary>
        public static event Action AfterBuild;

        public static void Reset()
        {
            pendingScene = null; building = false; suppress = 0;
            foreach (GameObject g in objects.ToArray()) DestroyNow(g, false);
            objects.Clear(); colliders.Clear(); edges.Clear(); bodies.Clear(); coroutines.Clear(); pendingStart.Clear();
            foreach (List<MonoBehaviour> list in receivers.Values) list.Clear();
            pendingDestroy.Clear(); scenes.Clear(); touching.Clear(); Exceptions.Clear();
            AfterBuild = null; SceneBuilt = null;
            SceneName = ""; Time.frame = 0; Input.down.Clear(); Input.next.Clear(); Application.quit = false;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Removes all but the DontDestroyOnLoad objects, runs the builder, then Awake/OnEnable of the built scene.</summary>
        public static void LoadSceneNow(string name)
        {
            // An unknown name throws here, while Unity's SceneManager.LoadScene only logs an error
            // and keeps the current scene; a name queued by RequestScene fails this way at the end
            // of the frame.
            if (!scenes.TryGetValue(name, out Action build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered.");
            pendingScene = null;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.tr.parentT == null && !g.prefab && !g.keep) DestroyNow(g, false);
            FlushDestroy(true);
            SceneName = name;
            building = true;
            try { build(); AfterBuild?.Invoke(); }
            finally { building = false; AfterBuild = null; }
            foreach (GameObject g in RootObjects()) Refresh(g);
            SceneBuilt?.Invoke(name);
        }

        public static void PressKey(KeyCode k) => Input.next.Add(k);

        /// <summary>Start, FixedUpdate, physics, Update, coroutines, destroys, scene load; then the clock moves 0.02 s.</summary>
        public static void RunFrame()
        {
            Input.down = Input.next; Input.next = new HashSet<KeyCode>();
            RunStarts();
            // Exactly one FixedUpdate and one physics step run per frame, where Unity runs zero or
            // more of them depending on how much time has passed.
            Send("FixedUpdate");
            Physics2D.Step();
            RunStarts();
            Send("Update");
            Send("LateUpdate");
            // Coroutines resume after LateUpdate here, while Unity resumes those waiting on null
            // or WaitForSeconds between Update and LateUpdate.
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || c.owner.go.destroyed || !c.owner.go.activeInHierarchy) c.done = true;
                else if (c.Ready) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            FlushDestroy(false);
            if (pendingScene != null) LoadSceneNow(pendingScene);
            Time.frame++;
            Input.down.Clear();
        }

        public static List<GameObject> RootObjects()
        {
            var scene = new List<GameObject>(); var kept = new List<GameObject>();
            foreach (GameObject g in objects)
                if (!g.destroyed && !g.prefab && g.tr.parentT == null) (g.keep ? kept : scene).Add(g);
            scene.AddRange(kept);
            return scene;
        }

        /// <summary>A template object of no scene: no messages, not found by FindObjectOfType.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var g = new GameObject(name);
            g.prefab = true;
            return g;
        }

        internal static void Register(GameObject g) => objects.Add(g);
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) { foreach (var r in receivers) if (Find(mb.GetType(), r.Key) != null) r.Value.Add(mb); }
            else if (c is Collider2D col) { colliders.Add(col); if (col is EdgeCollider2D e) edges.Add(e); }
            else if (c is Rigidbody2D rb) bodies.Add(rb);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && !g.prefab && g.activeInHierarchy)
                    foreach (Component c in g.comps)
                        if (type.IsInstanceOfType(c)) yield return c;
        }

        internal static IEnumerable<Object> AllComponents(Type type)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && !g.prefab)
                    foreach (Component c in g.comps.ToArray())
                        if (type.IsInstanceOfType(c)) yield return c;
        }

        internal static bool Live(GameObject g) => suppress == 0 && !building && g != null && !g.destroyed && !g.prefab;

        /// <summary>Brings the behaviours of g and its children up to date with their activity: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject g)
        {
            if (!Live(g)) return;
            bool active = g.activeInHierarchy;
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb) UpdateState(mb, active);
            foreach (Transform k in g.tr.kids.ToArray()) Refresh(k.go);
        }

        internal static void UpdateState(MonoBehaviour mb, bool active)
        {
            if (!Live(mb.go) || mb.destroyed) return;
            if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); active = mb.go.activeInHierarchy; }
            bool on = active && mb.m_Enabled && mb.awoken && !mb.destroyed;
            if (on && !mb.onState)
            {
                mb.onState = true;
                if (!mb.started && Starts(mb.GetType())) pendingStart.Enqueue(mb, mb.id);
                Call(mb, "OnEnable");
            }
            else if (!on && mb.onState) { mb.onState = false; Call(mb, "OnDisable"); }
            if (!active) foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
        }

        static MethodInfo Find(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                foreach (MethodInfo c in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
            return methods[(t, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.onState && Live(mb.go);

        static bool Starts(Type t) => Find(t, "Start") != null || Find(t, "FixedUpdate") != null || Find(t, "Update") != null || Find(t, "LateUpdate") != null;

        /// <summary>Starts, in creation order, the enabled behaviours that existed when the pass began; one enabled during
        /// the pass starts in it when it comes later in that order, else in the next pass.</summary>
        static void RunStarts()
        {
            var later = new List<MonoBehaviour>();
            int at = 0, limit = Object.serial;
            while (pendingStart.TryDequeue(out MonoBehaviour mb, out int id))
            {
                if (id < at || id > limit) { later.Add(mb); continue; }
                at = id;
                if (!mb.started && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            }
            foreach (MonoBehaviour mb in later) if (!mb.destroyed) pendingStart.Enqueue(mb, mb.id);
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in receivers[message].ToArray())
                if (Running(mb) && mb.started) Call(mb, message);
        }

        internal static void SendTo(GameObject g, string message, object arg)
        {
            if (!Live(g) || !g.activeInHierarchy) return;
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Call(mb, message, arg);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null) return;
            pendingDestroy.Add((obj, Time.time + t));
        }

        static void FlushDestroy(bool all)
        {
            var due = pendingDestroy.FindAll(p => all || p.at <= Time.time + 1e-4f);
            pendingDestroy.RemoveAll(p => all || p.at <= Time.time + 1e-4f);
            foreach (var p in due) DestroyNow(p.obj, false);
            if (all || due.Count > 0) Compact();
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            foreach (List<MonoBehaviour> list in receivers.Values) list.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed); edges.RemoveAll(o => o.destroyed); bodies.RemoveAll(o => o.destroyed);
            touching.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
        }

        internal static void DestroyNow(Object obj, bool compact = true)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var all = new List<GameObject>();
                Gather(g, all);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb) Ending(mb);
                foreach (GameObject x in all)
                {
                    foreach (Component c in x.comps) Forget(c);
                    x.destroyed = true;
                }
                g.tr.parentT?.kids.Remove(g.tr);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform takes down its whole GameObject here, while Unity refuses
                // and logs an error.
                if (c is Transform) { DestroyNow(c.go, compact); return; }
                if (c is MonoBehaviour mb) Ending(mb);
                c.go?.comps.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
            if (compact) Compact();
        }

        static void Gather(GameObject g, List<GameObject> all) { all.Add(g); foreach (Transform k in g.tr.kids) Gather(k.go, all); }

        static void Ending(MonoBehaviour mb)
        {
            if (mb.onState && Live(mb.go)) { mb.onState = false; Call(mb, "OnDisable"); }
            if (mb.awoken && Live(mb.go)) Call(mb, "OnDestroy");
            foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
        }

        static void Forget(Component c) => c.destroyed = true;

        internal static HashSet<(Collider2D, Collider2D)> Touching => touching;
    }
}
