// Stand-in for the Unity engine (UnityEngine): Component, anything attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public Collider collider { get { return owner.collider; } }
        public Renderer renderer { get { return owner.renderer; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        internal virtual void Attach(GameObject go) { owner = go; }
        // The owner became active in the hierarchy (first time: Awake).
        internal virtual void Enable() { }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }
}
