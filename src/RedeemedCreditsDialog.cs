using System;
using UnityEngine;

/// <summary>
/// Tells the player a reward link was redeemed, with the reward's message.
/// </summary>
public class RedeemedCreditsDialog : MonoBehaviour
{
    public tk2dTextMesh Text;
    public tk2dUIItem OkButton;

    public event Action OnClose;

    void Start()
    {
        OkButton.OnClick += () => {
            gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
        };
    }

    public void Show(string message)
    {
        gameObject.SetActive(true);
        Text.text = message;
        Text.Commit();
    }
}
