using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;

/// <summary>
/// Where machine bundles live on the content server, and the background download of remote
/// machines into the cache.
/// </summary>
public class AssetBundleManager
{
    private static AssetBundleManager instance;

    public static AssetBundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AssetBundleManager();
            }
            return instance;
        }
    }

    private Queue<BundleDescription> Pending = new Queue<BundleDescription>();

    public static string GetBundleUrl(BundleDescription bundle)
    {
        return PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + bundle.Name + "Machine.unity3d";
    }

    /// <summary>
    /// After delaySeconds, downloads one queued machine every intervalSeconds, for as long as the
    /// behaviour running it lives.
    /// </summary>
    public IEnumerator PreloadLoop(float delaySeconds, float intervalSeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        while (true)
        {
            if (Pending.Count > 0)
            {
                BundleDescription bundle = Pending.Dequeue();
                AssetBundleLoader loader = new AssetBundleLoader();
                loader.warmCache = true;
                IEnumerator load = loader.LoadBundle(GetBundleUrl(bundle), bundle.Version, bundle.Name + "Machine");
                while (load.MoveNext())
                {
                    yield return load.Current;
                }
            }
            yield return new WaitForSeconds(intervalSeconds);
        }
    }

    /// <summary>
    /// Queues the player's remote machines whose version is not in the cache yet.
    /// </summary>
    public void DownloadNewData()
    {
        foreach (BundleDescription bundle in UserManager.Instance.User.LastBundleConfig.Bundles)
        {
            if (bundle.LoadType == "Remote" && !File.Exists(AssetBundleLoader.GetCachePath(bundle.Name + "Machine", bundle.Version)) && !Pending.Contains(bundle))
            {
                Pending.Enqueue(bundle);
            }
        }
    }
}
