using UnityEngine;

/// <summary>
/// The plain lobby scene ("Lobby1"): shows the background the lobby loader got and the player's
/// level. Also holds the lobby card sprites the pre-lobby loads.
/// </summary>
public class LobbyLogic : MonoBehaviour
{
    public static GameObject LobbyBG { get; set; }
    public static tk2dSpriteCollectionData LobbyCardData { get; set; }

    public LobbyLevelUI LevelUI;

    void Start()
    {
        LevelUI.Exp = UserManager.Instance.User.Exp;
        if (LobbyBG != null)
        {
            GameObject bg = (GameObject)Instantiate(LobbyBG);
            bg.transform.parent = transform;
            bg.SetActive(true);
        }
    }
}
