// Stand-in for the Unity engine (UnityEngine): Resources.Load of shipped data files as TextAssets (art is not shipped: null).
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = new[] { ".json", ".bytes", ".txt" }.Select(ext => Path.Combine(EngineHost.ResourcesPath, path + ext)).FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public byte[] bytes { get { return data; } }
        public string text { get { return new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
    }
}
