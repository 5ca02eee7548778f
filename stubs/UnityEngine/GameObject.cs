// Stand-in for the Unity engine (UnityEngine): GameObject, a named, activatable holder of components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad, prefab;
        bool active;

        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            Transform t = new Transform();
            t.Attach(this);
            components.Add(t);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && !prefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// When none is attached, these getters add a Collider or Renderer, unlike Unity, where
        /// these properties give null.
        /// </summary>
        public Collider collider { get { return GetComponent<Collider>() ?? AddComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>() ?? AddComponent<Renderer>(); } }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Activated();
            else if (was && !activeInHierarchy) Deactivated();
        }

        // Awake (first time) and OnEnable for this newly active object and its active children.
        internal void Activated()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                c.Enable();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Activated();
        }

        internal void Deactivated()
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                mb.Disable();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Deactivated();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) c.Enable();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, found, includeInactive);
        }
    }
}
