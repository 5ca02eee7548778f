using UnityEngine;

/// <summary>
/// Shows the message of a player mod in the lobby; OK closes it and the lobby's modal backdrop.
/// </summary>
public class UserModNotif : MonoBehaviour
{
    public tk2dTextMesh Text;
    public tk2dUIItem OKButton;

    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    void OKButton_OnClick()
    {
        gameObject.SetActive(false);
        LobbyFullLogic lobby = FindObjectOfType<LobbyFullLogic>();
        if (lobby != null)
        {
            lobby.ModalBG.SetActive(false);
        }
    }
}
