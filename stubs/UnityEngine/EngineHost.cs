// Stand-in for the Unity engine (not available here): the host's entry points (EngineHost) and the frame loop and lifecycle behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Not Unity API: what the stand-in host (Play, tests) drives the engine with.</summary>
    public static class EngineHost
    {
        /// <summary>
        /// Each Frame moves time forward by exactly this step, whatever the real clock does, unlike
        /// Unity's Time.time. Time is frameCount times the step, computed in double, so frame 30
        /// reads exactly 1.0.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Set by Application.Quit, after OnApplicationQuit was sent.</summary>
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<ITick> ticking = new List<ITick>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject[]>> bundles = new Dictionary<string, Func<GameObject[]>>(StringComparer.OrdinalIgnoreCase);
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

        internal static int deferDepth;
        static int buildDepth;
        static bool inFrame;
        internal static int frameCount;
        internal static float time;
        internal static string loadedLevelName = "";
        static string pendingLevel;
        static AsyncOperation pendingLevelOp;

        public static void Reset()
        {
            // The dropped objects are switched off first, as when the player closes the game.
            foreach (var c in components.ToArray()) Disable(c);
            // Only OnDisable is sent to the dropped components. OnDestroy and OnApplicationQuit
            // are not sent here, whereas Unity sends both when the player quits.
            foreach (var go in objects.ToArray())
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (var c in components) c.m_Destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            ticking.Clear();
            pendingDestroy.Clear();
            scenes.Clear();
            bundles.Clear();
            keysDown = new HashSet<KeyCode>();
            keysPressed = new HashSet<KeyCode>();
            deferDepth = 0;
            buildDepth = 0;
            inFrame = false;
            frameCount = 0;
            time = 0f;
            loadedLevelName = "";
            pendingLevel = null;
            pendingLevelOp = null;
            quit = false;
            Shader.s_Shaders.Clear();
            PlayerPrefs.s_Loaded = false;
            Social.ResetState();
            Random.Reseed();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterBundle(string fileName, Func<GameObject[]> makeAssets) { bundles[fileName] = makeAssets; }

        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_PrefabRoot = true;
            return go;
        }

        public static void Build(Action build)
        {
            deferDepth++;
            buildDepth++;
            try
            {
                try { if (build != null) build(); }
                finally { deferDepth--; }
                if (deferDepth == 0)
                {
                    foreach (var c in components.ToArray()) Sync(c);
                }
            }
            finally { buildDepth--; }
            if (buildDepth == 0 && !inFrame) RunPendingLevel();
        }

        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Frame is not reentrant");
            inFrame = true;
            try
            {
                frameCount++;
                time = (float)(frameCount * (double)FrameTime);
                keysDown = keysPressed;
                keysPressed = new HashSet<KeyCode>();

                foreach (var t in ticking.ToArray())
                    if (t.Tick()) ticking.Remove(t);

                var snap = components.ToArray();
                foreach (var c in snap)
                {
                    if (c.m_Destroyed || !c.m_EnabledState || c.m_Started) continue;
                    c.m_Started = true;
                    var m = Callbacks.For(c.GetType()).Start;
                    if (m == null) continue;
                    var r = Call(c, m, null);
                    var e = r as IEnumerator;
                    var mb = c as MonoBehaviour;
                    if (e != null && mb != null) mb.StartCoroutine(e);
                }
                foreach (var c in snap)
                {
                    if (c.m_Destroyed || !c.m_EnabledState || !c.m_Started) continue;
                    var m = Callbacks.For(c.GetType()).Update;
                    if (m != null) Call(c, m, null);
                }

                foreach (var co in coroutines.ToArray())
                {
                    if (co.m_Done) continue;
                    if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                    if (co.m_LastStep >= frameCount || !co.Ready()) continue;
                    co.Step();
                }
                coroutines.RemoveAll(x => x.m_Done);

                RunDestroys();
                RunPendingLevel();
            }
            finally
            {
                inFrame = false;
                keysDown = new HashSet<KeyCode>();
            }
        }

        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        public static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in objects)
                if (!go.m_Destroyed && !go.IsAsset) list.Add(go);
            return list;
        }

        // ---------------------------------------------------------------- internals

        internal static bool HasScene(string name) { return name != null && scenes.ContainsKey(name); }

        internal static Func<GameObject[]> FindBundle(string fileName)
        {
            Func<GameObject[]> f;
            return fileName != null && bundles.TryGetValue(fileName, out f) ? f : null;
        }

        internal static void RequestLevel(string name, AsyncOperation op)
        {
            pendingLevel = name;
            pendingLevelOp = op;
            // Outside a frame and a Build, the level loads at once, before this call returns.
            // Unity's synchronous load takes effect only at the end of the frame in which it was
            // requested. Inside a frame, the load waits for RunPendingLevel at the end of Frame.
            if (!inFrame && buildDepth == 0) RunPendingLevel();
        }

        static void RunPendingLevel()
        {
            while (pendingLevel != null)
            {
                var name = pendingLevel;
                var op = pendingLevelOp;
                pendingLevel = null;
                pendingLevelOp = null;
                LoadLevelNow(name, op);
            }
        }

        static void LoadLevelNow(string name, AsyncOperation op)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            }
            else
            {
                DestroyRoots(false);
                loadedLevelName = name;
                buildDepth++;
                try { Build(build); }
                finally { buildDepth--; }
            }
            if (op != null) { op.m_Progress = 1f; op.m_Done = true; }
        }

        /// <summary>Destroys the scene's root objects that are (kept) or are not kept across scenes.</summary>
        internal static void DestroyRoots(bool kept)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.m_Destroyed || go.transform.m_Parent != null || go.m_PrefabRoot || go.m_DontDestroy != kept) continue;
                DestroyNow(go);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 16; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < pendingDestroy.Count; i++)
                {
                    if (pendingDestroy[i].Value <= time + 1e-4f)
                    {
                        due.Add(pendingDestroy[i].Key);
                        pendingDestroy.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            var go = o as GameObject;
            if (go != null)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (var g in tree)
                    foreach (var c in g.m_Components.ToArray()) Disable(c);
                foreach (var g in tree)
                    foreach (var c in g.m_Components.ToArray())
                    {
                        var m = Callbacks.For(c.GetType()).OnDestroy;
                        if (c.m_Awoken && !c.m_Destroyed && m != null) Call(c, m, null);
                    }
                var parent = go.transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (var g in tree)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.m_Components) c.m_Destroyed = true;
                }
                objects.RemoveAll(x => x.m_Destroyed);
                components.RemoveAll(x => x.m_Destroyed);
                foreach (var co in coroutines) if (co.m_Owner.m_Destroyed) co.m_Done = true;
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            var comp = o as Component;
            if (comp != null)
            {
                Disable(comp);
                var m = Callbacks.For(comp.GetType()).OnDestroy;
                if (comp.m_Awoken && m != null) Call(comp, m, null);
                comp.m_Destroyed = true;
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
                components.Remove(comp);
                foreach (var co in coroutines) if (co.m_Owner == (object)comp) co.m_Done = true;
                return;
            }
            o.m_Destroyed = true;
        }

        static void Disable(Component c)
        {
            if (!c.m_EnabledState || c.m_Destroyed) return;
            c.m_EnabledState = false;
            var m = Callbacks.For(c.GetType()).OnDisable;
            if (m != null) Call(c, m, null);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var t in go.transform.m_Children) Collect(t.m_GameObject, into);
        }

        /// <summary>Brings one component's lifecycle state in line with its object: Awake, OnEnable, OnDisable.</summary>
        internal static void Sync(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null) return;
            var go = c.m_GameObject;
            bool live = go.activeInHierarchy && !go.IsAsset;
            if (!live)
            {
                Disable(c);
                if (c.m_WasLive)
                {
                    c.m_WasLive = false;
                    foreach (var co in coroutines) if (co.m_Owner == (object)c) co.m_Done = true;
                }
                return;
            }
            var b = c as Behaviour;
            // Inside Build, Awake and OnEnable are held back until the outermost Build ends and
            // syncs every component. Unity runs them as soon as a component is added to an active
            // object.
            if (deferDepth > 0)
            {
                if (b != null && !b.m_Enabled) Disable(c);
                return;
            }
            c.m_WasLive = true;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                var aw = Callbacks.For(c.GetType()).Awake;
                if (aw != null)
                {
                    Call(c, aw, null);
                    Sync(c);
                    return;
                }
            }
            bool want = b == null || b.m_Enabled;
            if (want && !c.m_EnabledState)
            {
                c.m_EnabledState = true;
                var m = Callbacks.For(c.GetType()).OnEnable;
                if (m != null) Call(c, m, null);
            }
            else if (!want) Disable(c);
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Sync(c);
            foreach (var t in go.transform.m_Children.ToArray())
                if (!t.m_Destroyed) SyncTree(t.m_GameObject);
        }

        internal static object Call(object target, MethodBase m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine("[Exception] " + e.GetType().Name + ": " + Debug.OneLine(e.Message));
            Console.Error.WriteLine(e);
        }
    }

    internal interface ITick
    {
        /// <summary>Advances one frame; true when finished ticking.</summary>
        bool Tick();
    }

    /// <summary>Message methods of a component type, found by name (any access, base classes included).</summary>
    internal sealed class Callbacks
    {
        public MethodInfo Awake, Start, Update, OnEnable, OnDisable, OnDestroy, OnApplicationQuit;

        static readonly Dictionary<Type, Callbacks> cache = new Dictionary<Type, Callbacks>();
        static readonly Dictionary<KeyValuePair<Type, string>, List<MethodInfo>> named = new Dictionary<KeyValuePair<Type, string>, List<MethodInfo>>();

        public static Callbacks For(Type t)
        {
            Callbacks cb;
            if (cache.TryGetValue(t, out cb)) return cb;
            cb = new Callbacks();
            if (typeof(MonoBehaviour).IsAssignableFrom(t))
            {
                cb.Awake = Find(t, "Awake");
                cb.Start = Find(t, "Start");
                cb.Update = Find(t, "Update");
                cb.OnEnable = Find(t, "OnEnable");
                cb.OnDisable = Find(t, "OnDisable");
                cb.OnDestroy = Find(t, "OnDestroy");
                cb.OnApplicationQuit = Find(t, "OnApplicationQuit");
            }
            cache[t] = cb;
            return cb;
        }

        static MethodInfo Find(Type t, string name)
        {
            foreach (var m in Named(t, name))
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        /// <summary>Instance methods of that name from the type up to (not including) MonoBehaviour, most derived first.</summary>
        public static List<MethodInfo> Named(Type t, string name)
        {
            var key = new KeyValuePair<Type, string>(t, name);
            List<MethodInfo> list;
            if (named.TryGetValue(key, out list)) return list;
            list = new List<MethodInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
                foreach (var m in x.GetMethods(flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
            named[key] = list;
            return list;
        }
    }
}
