// Stand-in for the Unity engine (not available here): GameObject, Component, Behaviour and MonoBehaviour (components, active state, tags, SendMessage, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_PrefabRoot;
        internal bool m_DontDestroy;
        internal int m_Layer;
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            EngineHost.objects.Add(this);
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.components.Add(m_Transform);
        }

        public Transform transform { get { return m_Transform; } }

        public int layer
        {
            get { return m_Layer; }
            // Any integer is stored here; Unity accepts only layers 0 to 31 and logs an error
            // otherwise.
            set { m_Layer = value; }
        }

        /// <summary>
        /// Only a setter here, and any string is stored; Unity's tag also has a getter, and
        /// assigning a tag that is not defined in the project throws.
        /// </summary>
        public string tag
        {
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            EngineHost.SyncTree(this);
        }

        /// <summary>True for a prefab asset (made by EngineHost.NewPrefab) and anything parented under one.</summary>
        internal bool IsAsset
        {
            get
            {
                var t = m_Transform;
                while (t.m_Parent != null) t = t.m_Parent;
                return t.m_GameObject.m_PrefabRoot;
            }
        }

        // ------------------------------------------------------------ components

        public T AddComponent<T>() where T : Component { return (T)AddComponentCore(typeof(T), true); }

        internal Component AddComponentCore(Type type, bool required)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (required)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponentCore(rc.m_Type0, true);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineHost.components.Add(c);
            EngineHost.Sync(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            return FindInChildren(this, type);
        }

        static Component FindInChildren(GameObject go, Type type)
        {
            var c = go.GetComponent(type);
            if (c != null) return c;
            foreach (var t in go.m_Transform.m_Children)
            {
                if (t.m_Destroyed || !t.m_GameObject.m_Active) continue;
                c = FindInChildren(t.m_GameObject, type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> into)
        {
            foreach (var c in go.m_Components)
                if (!c.m_Destroyed && c is T) into.Add((T)(object)c);
            foreach (var t in go.m_Transform.m_Children)
            {
                if (t.m_Destroyed || (!includeInactive && !t.m_GameObject.m_Active)) continue;
                CollectInChildren(t.m_GameObject, includeInactive, into);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        // ------------------------------------------------------------ messages

        /// <summary>Calls the method of that name (any access) on every MonoBehaviour of this object, when it is active. Silent when nothing receives it.</summary>
        public void SendMessage(string methodName) { Send(methodName, null, false); }

        /// <summary>
        /// Unity's default RequireReceiver option logs an error when no method receives the
        /// message; no overload here does.
        /// </summary>
        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

        internal bool Send(string methodName, object value, bool hasValue)
        {
            bool received = false;
            if (!m_Destroyed && activeInHierarchy)
            {
                foreach (var c in m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    var m = PickMethod(mb.GetType(), methodName, value);
                    if (m == null) continue;
                    received = true;
                    var args = m.GetParameters().Length == 0 ? null : new object[] { value };
                    var r = EngineHost.Call(mb, m, args);
                    var e = r as IEnumerator;
                    if (e != null) mb.StartCoroutine(e);
                }
            }
            return received;
        }

        static MethodInfo PickMethod(Type type, string name, object value)
        {
            var list = Callbacks.Named(type, name);
            if (list.Count == 0) return null;
            MethodInfo none = null, one = null;
            foreach (var m in list)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (ps.Length == 1 && one == null)
                {
                    var pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) one = m;
                }
            }
            if (value != null) return one ?? none;
            return none ?? one;
        }

        // ------------------------------------------------------------ find

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that matches nothing gives null here, even when no such tag is defined; Unity
        /// throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineHost.objects)
                if (!go.m_Destroyed && go.m_Tag == tag && !go.IsAsset && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>The first active scene object with that name (or a path "a/b" ending at it).</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineHost.objects)
            {
                if (go.m_Destroyed || go.m_Name != parts[parts.Length - 1] || go.IsAsset || !go.activeInHierarchy) continue;
                var t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.m_GameObject.m_Name == parts[i];
                }
                if (ok && (!name.StartsWith("/") || t.m_Parent == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledState, m_Started, m_WasLive;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : m_Name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value; }
        }

        public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
        public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.Sync(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine now up to its first yield, then once a frame after Update while it waits.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_Destroyed || !m_GameObject.activeInHierarchy || m_GameObject.IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in EngineHost.coroutines)
                if (ReferenceEquals(co.m_Owner, this)) co.m_Done = true;
        }
    }
}
