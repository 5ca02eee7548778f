/// <summary>
/// The game's ad hooks. No ad network is linked into this build, so no full-screen ad ever loads;
/// the hooks that would show one are logged.
/// </summary>
public class AdManager
{
    private static AdManager instance;

    public static AdManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AdManager();
            }
            return instance;
        }
    }

    public bool LoadedLobbyOnce { get; set; }

    public bool HasFullScreenAdReady
    {
        get { return false; }
    }

    public void TriggerAdHook(string hook)
    {
        UnityEngine.Debug.Log("Ad hook " + hook + (HasFullScreenAdReady ? "" : ": no ad ready"));
    }
}
