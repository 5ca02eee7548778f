using System.Collections.Generic;

/// <summary>
/// The game's ad hooks. No ad network is linked into this build, so no full-screen ad ever loads;
/// the hooks that would show one are recorded.
/// </summary>
public class AdManager
{
    private static AdManager instance;
    private readonly List<string> triggeredHooks = new List<string>();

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

    /// <summary>Hooks triggered this session, oldest first.</summary>
    public List<string> TriggeredHooks
    {
        get { return triggeredHooks; }
    }

    public void TriggerAdHook(string hook)
    {
        triggeredHooks.Add(hook);
        UnityEngine.Debug.Log("Ad hook " + hook + (HasFullScreenAdReady ? "" : ": no ad ready"));
    }
}
