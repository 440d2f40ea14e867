// Stand-in for the Unity engine (UnityEngine.GameObject): components, activity, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_DontDestroy, m_IsPrefab;
        readonly Transform m_Transform;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects created from code.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_IsPrefab = Engine.s_BuildingPrefab;
            if (!m_IsPrefab) Engine.s_Objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Activating only runs Awake on behaviours not yet awoken. Unity also sends OnEnable on
        /// activation and OnDisable on deactivation, and this stub sends neither.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            if (value)
            {
                m_ActiveSelf = true;
                if (!Engine.HeldBack(this)) Engine.Wake(this);
            }
            else
            {
                bool was = activeInHierarchy;
                m_ActiveSelf = false;
                if (was) Engine.StopCoroutinesUnder(this);
            }
        }

        // Awake runs at once unless the life cycle is held back or the object is inactive.
        public T AddComponent<T>() where T : Component
        {
            if (m_Transform is T t) return t;
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && !Engine.HeldBack(this) && activeInHierarchy) Engine.Awake(mb);
            return c;
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
        internal Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, found);
        }

        // Calls the named method (public or private) on every MonoBehaviour of this object.
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb) received |= Engine.Call(mb, methodName);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Finds an active object by name, or by a path "A/B/C" ("/A/B" when A must be a root).
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool fromRoot = parts[0] == "";
            var names = parts.Where(p => p != "").ToArray();
            foreach (var go in Engine.TreeOrder())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                int i = names.Length - 1;
                while (i >= 0 && t != null && t.gameObject.name == names[i]) { t = t.parent; i--; }
                if (i < 0 && (!fromRoot || t == null)) return go;
            }
            return null;
        }
    }
}
