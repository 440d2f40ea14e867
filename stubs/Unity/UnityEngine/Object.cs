// Stand-in for the Unity engine (UnityEngine.Object): names, Unity's null rules, Destroy, Instantiate, lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // A destroyed object compares equal to null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_Destroyed, bNull = (object)b == null || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child is handled by marking its root, while Unity applies this only to root
            // objects and warns for a child.
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.s_Objects)
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = (T)Clone(original);
            var t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        // Copies the tree of the original's GameObject: new components, public and [SerializeField]
        // fields copied, references into the copied tree pointed at the copies; then wakes the copy.
        static Object Clone(Object original)
        {
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcRoot, null, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (!Engine.HeldBack(root)) Engine.Wake(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.Attach(parent);
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.m_Children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (CopyValue(f.GetValue(src), f.FieldType, map, out var v)) f.SetValue(dst, v);
                }
        }

        // Copies one serialized value; false for values Unity would not serialize (kept as initialised).
        static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v != null && map.TryGetValue((Object)v, out var mapped)) result = mapped;
                return true;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                result = ((Events.UnityEventBase)v)?.Clone(map);
                return true;
            }
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (type.IsArray || isList)
            {
                var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // A null array or list stays null here, while Unity's serialization gives an empty
                // one.
                if (v == null) return true;
                var items = new List<object>();
                foreach (var item in (IEnumerable)v)
                {
                    if (!CopyValue(item, elem, map, out var c)) return false;
                    items.Add(c);
                }
                IList list = type.IsArray ? Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                    if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
                result = list;
                return true;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
            {
                // A null stays null here, while Unity's serialization fills a field of a
                // serializable class with a new instance.
                if (v == null) return true;
                result = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, result, map);
                return true;
            }
            return false;
        }
    }
}
