// Stand-in for the Unity engine (UnityEngine): Collider (a box of `size` around the object) and Bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } }
    }
}
