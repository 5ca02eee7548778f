using System;
using UnityEngine;

/// <summary>
/// Asks the player to log in with Facebook; Login raises OnLoginFacebook, both buttons close it.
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
            if (OnLoginFacebook != null)
            {
                OnLoginFacebook();
            }
        };
        CloseButton.OnClick += () => gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
