// Stand-in for the Unity engine (UnityEngine): Transform, stored position/rotation/scale and the parent/child tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }

        public Transform()
        {
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
        }

        public Vector3 position
        {
            // The world position adds localPosition to the parent's position and ignores the
            // parent's rotation and scale, which Unity applies.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        // Like the engine, re-parenting keeps the world position and rotation.
        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                bool was = gameObject.activeInHierarchy;
                SetParentRaw(value);
                position = pos;
                rotation = rot;
                if (!was && gameObject.activeInHierarchy) gameObject.Activated();
                else if (was && !gameObject.activeInHierarchy) gameObject.Deactivated();
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = value;
            if (value != null) value.children.Add(this);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
