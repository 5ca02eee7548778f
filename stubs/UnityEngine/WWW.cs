// Stand-in for the Unity engine (UnityEngine): WWW downloads from file:// URLs and loopback http:// servers only.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data;

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? "" : new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1, whereas Unity's WWW reports fractional progress
        /// while downloading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        AssetBundle bundle;

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && error == null) bundle = new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(url).LocalPath));
                return bundle;
            }
        }

        public WWW(string url)
        {
            this.url = url;
            task = Fetch();
        }

        async Task Fetch()
        {
            Uri uri;
            try
            {
                uri = new Uri(url);
                if (uri.IsFile)
                    data = File.ReadAllBytes(uri.LocalPath);
                else if (!uri.IsLoopback || uri.Scheme != "http" && uri.Scheme != "https")
                    error = "no network";
                else
                {
                    HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public class AssetBundle : Object
    {
        // The bundle's art is not rebuilt: its main asset is a blank prefab named after the file.
        public Object mainAsset { get; private set; }

        internal AssetBundle(string name)
        {
            this.name = name;
            GameObject go = new GameObject(name);
            EngineHost.MarkPrefab(go);
            mainAsset = go;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) Destroy(mainAsset);
        }
    }
}
