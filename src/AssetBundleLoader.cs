using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads a machine bundle. With warmCache the bundle is kept in the device cache (per name and
/// version) and a cached one is not downloaded again.
/// </summary>
public class AssetBundleLoader
{
    public bool warmCache;

    public WWW Request { get; private set; }

    public float Progress
    {
        get { return Request == null ? 0f : Request.progress; }
    }

    public IEnumerator LoadBundle(string url, int version, string bundleName)
    {
        string cachePath = GetCachePath(bundleName, version);
        if (warmCache && File.Exists(cachePath))
        {
            yield break;
        }

        Request = new WWW(url);
        yield return Request;

        if (!string.IsNullOrEmpty(Request.error))
        {
            Debug.LogError("Bundle download failed: " + url + " " + Request.error);
        }
        else if (warmCache)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
            File.WriteAllBytes(cachePath, Request.bytes);
        }
    }

    public static string GetCachePath(string bundleName, int version)
    {
        return Path.Combine(Application.persistentDataPath, "Bundles", bundleName + "_" + version + ".unity3d");
    }
}
