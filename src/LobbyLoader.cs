/*
 * Downloads the configured lobby bundle with WWW as a coroutine. It keeps the request and the
 * bundle's main object, exposed as LobbyBG.
 */
using System.Collections;
using Engine;
using UnityEngine;

/// <summary>
/// Downloads a remote lobby background bundle from the content server.
/// </summary>
public class LobbyLoader
{
    private LobbyConfig Config;

    public WWW Request { get; private set; }
    public GameObject LobbyBG { get; private set; }

    public LobbyLoader(LobbyConfig config)
    {
        Config = config;
    }

    public string GetAssetUrl()
    {
        // The URL is the base, "/Content/", the game version and the configured file name.
        return PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + Config.Filename;
    }

    public IEnumerator Load()
    {
        Request = new WWW(GetAssetUrl());
        yield return Request;

        // On an error LobbyBG is not set and only the error is logged.
        if (string.IsNullOrEmpty(Request.error))
        {
            AssetBundle bundle = Request.assetBundle;
            LobbyBG = bundle.mainAsset as GameObject;
            // Unload(false) frees the bundle but keeps objects already loaded, so LobbyBG stays
            // usable.
            bundle.Unload(false);
        }
        else
        {
            Debug.LogError("Lobby download failed: " + Request.error);
        }
    }
}
