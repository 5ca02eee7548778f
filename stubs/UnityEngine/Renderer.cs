// Stand-in for the Unity engine (UnityEngine): Renderer with its Material and Shader (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;

        public Material material { get { return mat ?? (mat = new Material()); } }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
    }
}
