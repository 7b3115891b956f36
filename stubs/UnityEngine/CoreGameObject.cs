// Stand-in for the Unity engine (not Unity's code): GameObject — components, activation, tags.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;      // made inside EngineHost.BuildPrefab
        internal bool m_Held;         // made while a scene builder or Instantiate runs: no messages yet
        internal bool m_DontDestroy;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            Engine.Register(this);
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Engine.Attach(this, rect ? new RectTransform() : new Transform());
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { Check(); return m_Transform; } }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here, and null becomes "Untagged". Unity accepts only tags
        /// defined in the project's tag list and reports an error for others.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            Check();
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Engine.HierarchyActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds the components named by [RequireComponent] first, as Unity does.
        public Component AddComponent(Type type)
        {
            Check();
            if (type == typeof(RectTransform)) return Engine.MakeRect(this);
            if (type == typeof(Transform)) return m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            return c;
        }

        public T GetComponent<T>()
        {
            Check();
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            Check();
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            Check();
            var found = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        // Depth first from this object; without includeInactive only active objects are searched.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        static bool Collect<T>(GameObject g, bool includeInactive, List<T> into, bool firstOnly)
        {
            g.Check();
            foreach (Component c in g.m_Components)
                if (c is T t)
                {
                    into.Add(t);
                    if (firstOnly) return true;
                }
            foreach (Transform child in g.m_Transform.m_Children)
                if ((includeInactive || child.m_GameObject.m_ActiveSelf) && Collect(child.m_GameObject, includeInactive, into, firstOnly))
                    return true;
            return false;
        }

        // Active scene objects only, in creation order.
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag no object carries just gives null here, whereas Unity throws when the tag is
            // not defined in the project.
            foreach (GameObject g in Engine.objects)
                if (!g.m_Destroyed && g.m_Tag == tag && g.activeInHierarchy) return g;
            return null;
        }
    }
}
