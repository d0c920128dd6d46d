// Stand-in for the Unity engine (not available here): UnityEngine.Object (null-on-destroy equality, Destroy, Find*, Instantiate with tree cloning) and the small attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_Id = ++s_NextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o != null) return ReferenceEquals(this, o);
            return other == null && m_Destroyed;
        }

        public override int GetHashCode() { return m_Id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (ReferenceEquals(x, y)) return true;
            return IsNull(x) && IsNull(y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        // ------------------------------------------------------------ destroy

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.QueueDestroy(obj, t);
        }

        /// <summary>
        /// Any object gets the flag here, even one with a parent; Unity applies this only to root
        /// GameObjects and to components on them.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject;
            var c = target as Component;
            if (c != null) go = c.gameObject;
            if (go != null) go.m_DontDestroy = true;
        }

        // ------------------------------------------------------------ find

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = FindAll(typeof(T), true);
            var arr = new T[found.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)found[i];
            return arr;
        }

        public static Object FindObjectOfType(Type type)
        {
            var found = FindAll(type, false);
            return found.Count > 0 ? found[0] : null;
        }

        static List<Object> FindAll(Type type, bool all)
        {
            var list = new List<Object>();
            foreach (var go in EngineHost.objects)
            {
                if (go.m_Destroyed || go.IsAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { list.Add(go); if (!all) return list; continue; }
                foreach (var c in go.m_Components)
                {
                    if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                    list.Add(c);
                    if (!all) return list;
                }
            }
            return list;
        }

        // ------------------------------------------------------------ instantiate

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, Vector3.zero, Quaternion.identity); }

        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var srcGo = comp != null ? comp.gameObject : original as GameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_Id = ++s_NextId;
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            EngineHost.deferDepth++;
            try
            {
                root = CloneTree(srcGo, null, map);
                root.m_Name = srcGo.name + "(Clone)";
                foreach (var pair in map)
                {
                    var src = pair.Key as Component;
                    if (src == null || src is Transform) continue;
                    CopyFields(src, (Component)pair.Value, map);
                }
                if (place)
                {
                    root.transform.m_LocalPosition = position;
                    root.transform.m_LocalRotation = rotation;
                }
            }
            finally { EngineHost.deferDepth--; }
            if (EngineHost.deferDepth == 0) EngineHost.SyncTree(root);
            return comp != null ? map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_Active = src.m_Active;
            go.m_Layer = src.m_Layer;
            go.m_Tag = src.m_Tag;
            map[src] = go;
            var st = src.transform;
            var t = go.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (parent != null)
            {
                t.m_Parent = parent.transform;
                parent.transform.m_Children.Add(t);
            }
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                map[c] = go.AddComponentCore(c.GetType(), false);
            }
            foreach (var child in st.m_Children.ToArray())
                if (!child.m_Destroyed) CloneTree(child.m_GameObject, go, map);
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> FieldsOf(Type type)
        {
            List<FieldInfo> list;
            if (s_Fields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(flags));
            s_Fields[type] = list;
            return list;
        }

        /// <summary>
        /// Every instance field down to MonoBehaviour is copied, private and non-serialized ones
        /// included; Unity's Instantiate copies only serialized fields.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsOf(src.GetType()))
            {
                try { f.SetValue(dst, CloneValue(f.GetValue(src), map)); }
                catch (FieldAccessException) { }
            }
            var sb = src as Behaviour;
            if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
        }

        static bool MayHoldObject(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) || t == typeof(object) || t.IsInterface;
        }

        /// <summary>Field value for a clone: references into the cloned tree are remapped; arrays and lists are copied (elements remapped); anything else is kept.</summary>
        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            var type = v.GetType();
            if (type.IsValueType || v is string) return v;
            var arr = v as Array;
            if (arr != null)
            {
                var copy = (Array)arr.Clone();
                if (arr.Rank == 1 && MayHoldObject(type.GetElementType()))
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var list = (IList)Activator.CreateInstance(type, src.Count);
                foreach (var item in src) list.Add(CloneValue(item, map));
                return list;
            }
            // Other reference values end up shared by original and clone; Unity copies fields of
            // [Serializable] classes by value.
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>AddComponent adds the named component types first when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// One required type per attribute here; Unity's RequireComponent also takes two or three
        /// types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
