/*
 * Loads the lobby scene while showing progress. Start hides any UILogic camera and starts the
 * loading coroutine. The coroutine picks the current lobby's background, either remotely through
 * LobbyLoader or locally through Resources, stores it in LobbyLogic.LobbyBG and then loads
 * "Lobby1" asynchronously. A full-lobby config loads "LobbyFull" instead. Update shows the remote
 * loader's progress while it runs, and the scene load's progress after that.
 */
using UnityEngine;
using System.Collections;

public class LobbyLoaderLogic : MonoBehaviour
{
	public tk2dUIProgressBar ProgressBar;
    private AsyncOperation Async;
    public Camera LoadCam;
    private LobbyLoader Loader;



    void Start()
    {

		//this helps keep consistent sorting, but the ideal would be to call this in
		//the prefab itself. 
        LoadCam.transparencySortMode = UnityEngine.TransparencySortMode.Orthographic;

        UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
        if (uiLogic != null)
        {
            uiLogic.Camera.gameObject.SetActive(false);
        }
        
        
        StartCoroutine(LoadLobbyAsync());    
    }

    void Update()
    {
        if (Loader != null && Loader.Request != null)
        {
            ProgressBar.Value = Loader.Request.progress;
        }
        else if (Async != null)
        {
            ProgressBar.Value = Async.progress;
        }
    }

    private IEnumerator LoadLobbyAsync()
    {
        var lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(UserManager.Instance.User.CurrentLobby);
        // Cleared first so that a background from an earlier lobby is not reused when none is
        // found.
        LobbyLogic.LobbyBG = null;
        if(lobbyConfig != null)
        {
            if(UserManager.Instance.User.LastBundleConfig.IsFullLobby())
            {
                Async = Application.LoadLevelAsync("LobbyFull");
                // The full lobby scene is loaded without setting any background.
                yield break;
            }

            if (lobbyConfig.IsRemote)
            {
                Loader = new LobbyLoader(lobbyConfig);
                Debug.Log("Attempting to load remote lobby from: " + Loader.GetAssetUrl());
                yield return StartCoroutine(Loader.Load());
                LobbyLogic.LobbyBG = Loader.LobbyBG;
                // Clearing Loader makes Update switch from the loader's progress to the scene
                // load's progress.
                Loader = null;
            }
            else
            {
                var lobbyBgPath = lobbyConfig.Filename;

                if (lobbyBgPath.EndsWith(".unity3d"))
                {
                    // Strips the 8-character ".unity3d" extension, because Resources.Load takes a
                    // path without one; for example, "bg.unity3d" becomes "bg".
                    lobbyBgPath = lobbyBgPath.Substring(0, lobbyBgPath.Length - 8);
                }

                Debug.Log("Attempting to load local lobby from: " + lobbyBgPath);
                GameObject backgroundPrefab = (GameObject)Resources.Load(lobbyBgPath);
                if (backgroundPrefab != null)
                {
                    LobbyLogic.LobbyBG = backgroundPrefab;
                }
            }
        }
            // Reached when the config is null as well, in which case the lobby loads with no
            // background.
            Async = Application.LoadLevelAsync("Lobby1");

    }
}
