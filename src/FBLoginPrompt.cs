using System;
using UnityEngine;

/// <summary>
/// Asks the player to log in with Facebook; Login raises OnLoginFacebook, both buttons close it.
/// Handlers last for one showing: the close takes them off.
/// </summary>
public class FBLoginPrompt : MonoBehaviour
{
    public tk2dUIItem LoginButton;
    public tk2dUIItem CloseButton;

    public event Action OnLoginFacebook;

    void Start()
    {
        LoginButton.OnClick += () =>
        {
            gameObject.SetActive(false);
            Action onLogin = OnLoginFacebook;
            OnLoginFacebook = null;
            if (onLogin != null)
            {
                onLogin();
            }
        };
        CloseButton.OnClick += () =>
        {
            gameObject.SetActive(false);
            OnLoginFacebook = null;
        };
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
