// Stand-in for the Unity engine (not available here): coroutines, WaitForSeconds, AsyncOperation, WWW and AssetBundle (bundles come from EngineHost.RegisterBundle).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A running coroutine. Yielding it from another coroutine waits until it ends.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_LastStep;
        float m_Until = -1f;
        object m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready()
        {
            // Waits are measured against EngineHost.time, which grows by a fixed 1/30 s per frame
            // rather than by real time as in Unity. For example, WaitForSeconds(0.1f) yielded at
            // time 1.0 sets m_Until to 1.1, and the coroutine resumes three frames later; the 1e-4
            // slack absorbs float rounding.
            if (m_Until >= 0f) return EngineHost.time >= m_Until - 1e-4f;
            var w = m_WaitFor as WWW;
            if (w != null) return w.isDone;
            var op = m_WaitFor as AsyncOperation;
            if (op != null) return op.isDone;
            var co = m_WaitFor as Coroutine;
            if (co != null) return co.m_Done;
            return true;
        }

        internal void Step()
        {
            m_LastStep = EngineHost.frameCount;
            m_Until = -1f;
            m_WaitFor = null;
            while (m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    EngineHost.LogException(e);
                    m_Done = true;
                    return;
                }
                if (m_Done) return;
                if (!more) { m_Stack.Pop(); continue; }
                var cur = top.Current;
                var sub = cur as IEnumerator;
                if (sub != null) { m_Stack.Push(sub); continue; }
                var wait = cur as WaitForSeconds;
                if (wait != null) m_Until = EngineHost.time + wait.m_Seconds;
                else m_WaitFor = cur;
                return;
            }
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Progress grows each frame; a level load stops at 0.9 until allowSceneActivation, then loads at the end of that frame.</summary>
    public class AsyncOperation : ITick
    {
        internal float m_Progress;
        internal bool m_Done;
        internal int m_Ticks;
        bool m_Allow = true;

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }

        public bool allowSceneActivation
        {
            get { return m_Allow; }
            set { m_Allow = value; }
        }

        internal virtual bool Tick()
        {
            m_Ticks++;
            m_Progress = m_Ticks >= 2 ? 1f : 0.5f;
            if (m_Ticks >= 2) m_Done = true;
            return m_Done;
        }

        bool ITick.Tick() { return Tick(); }

        internal static AsyncOperation Finished()
        {
            var op = new AsyncOperation();
            op.m_Progress = 1f;
            op.m_Done = true;
            return op;
        }
    }

    internal sealed class LevelLoadOperation : AsyncOperation
    {
        readonly string m_Level;
        bool m_Requested;

        internal LevelLoadOperation(string level) { m_Level = level; }

        internal override bool Tick()
        {
            if (m_Done) return true;
            if (m_Ticks < 3)
            {
                m_Ticks++;
                m_Progress = m_Ticks >= 3 ? 0.9f : m_Ticks * 0.3f;
                return false;
            }
            if (allowSceneActivation && !m_Requested)
            {
                m_Requested = true;
                EngineHost.RequestLevel(m_Level, this);
            }
            return m_Done;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundle : Object
    {
        internal GameObject[] m_Assets;

        /// <summary>The prefab of that name: the GameObject for type GameObject/Object, else its first component of the type.</summary>
        public Object Load(string name, Type type)
        {
            if (m_Assets == null) return null;
            foreach (var go in m_Assets)
            {
                if (go == null || go.name != name) continue;
                if (type == null || type.IsAssignableFrom(typeof(GameObject))) return go;
                return go.GetComponent(type);
            }
            return null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            var req = new AssetBundleRequest();
            req.m_Asset = Load(name, type);
            EngineHost.ticking.Add(req);
            return req;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && m_Assets != null)
                foreach (var go in m_Assets) if (go != null) EngineHost.DestroyNow(go);
            m_Assets = null;
        }
    }

    /// <summary>Names a file by the last segment of the url; done after two frames with the registered bundle, or an error.</summary>
    public sealed class WWW : IDisposable, ITick
    {
        readonly string m_Url;
        float m_Progress;
        bool m_Done;
        int m_Ticks;
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            m_Url = url ?? "";
            EngineHost.ticking.Add(this);
        }

        /// <summary>
        /// The version is ignored and nothing is cached. Each call builds a new WWW from the
        /// registered bundles, unlike Unity, which reuses a cached bundle of the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        public string error { get { return m_Error; } }
        public AssetBundle assetBundle { get { return m_Bundle; } }

        bool ITick.Tick()
        {
            if (m_Done) return true;
            m_Ticks++;
            if (m_Ticks < 2) { m_Progress = 0.5f; return false; }
            var file = m_Url;
            int cut = Math.Max(file.LastIndexOf('/'), file.LastIndexOf('\\'));
            if (cut >= 0) file = file.Substring(cut + 1);
            var make = EngineHost.FindBundle(file);
            if (make == null) m_Error = "Couldn't open file " + m_Url;
            else
            {
                GameObject[] assets = null;
                EngineHost.Build(() =>
                {
                    assets = make() ?? new GameObject[0];
                    foreach (var go in assets)
                        if (go != null && go.transform.parent == null) go.m_PrefabRoot = true;
                });
                m_Bundle = new AssetBundle();
                m_Bundle.name = file;
                m_Bundle.m_Assets = assets;
            }
            m_Progress = 1f;
            m_Done = true;
            return true;
        }

        public void Dispose() { m_Bundle = null; }
    }
}
