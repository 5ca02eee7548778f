using UnityEngine;

/// <summary>
/// A lobby card whose machine may have to be downloaded first; shows the download on its bar.
/// </summary>
public abstract class DownloadableLobbyCard : MonoBehaviour
{
    public tk2dUIProgressBar DownloadProgressBar;

    private AssetBundleLoader Loader;

    public abstract void LaunchMachine();

    public bool IsRemoteDownloading()
    {
        return Loader != null;
    }

    public void ShowDownloadProgress(AssetBundleLoader loader)
    {
        Loader = loader;
        DownloadProgressBar.Value = 0f;
        DownloadProgressBar.gameObject.SetActive(true);
    }

    public void EndDownloadProgress()
    {
        Loader = null;
        DownloadProgressBar.gameObject.SetActive(false);
    }

    protected void Update()
    {
        if (Loader != null)
        {
            DownloadProgressBar.Value = Loader.Progress;
        }
    }
}
