using System;
using UnityEngine;

/// <summary>
/// A message with an OK button, an optional second action and an optional X. A button with a
/// callback runs it and raises OnAction; OK without one, and X, raise OnClose. Handlers last for
/// one showing: the close takes them off.
/// </summary>
public class GenericTextDialog : MonoBehaviour
{
    public tk2dTextMesh Text;
    public GameObject Header;
    public tk2dUIItem ActionButton;
    public tk2dUIItem Action2Button;
    public tk2dUIItem CloseButton;

    public event Action OnClose;
    public event Action OnAction;

    private Action ActionCallback;
    private Action Action2Callback;

    void Start()
    {
        ActionButton.OnClick += () => Finish(ActionCallback);
        Action2Button.OnClick += () => Finish(Action2Callback);
        CloseButton.OnClick += () => Finish(null);
    }

    public void Show(string text, Action actionCallback, Action action2Callback = null, bool showHeader = true, bool playSound = true, bool showXButton = false)
    {
        ActionCallback = actionCallback;
        Action2Callback = action2Callback;
        Text.text = text;
        Text.Commit();
        Header.SetActive(showHeader);
        Action2Button.gameObject.SetActive(action2Callback != null);
        CloseButton.gameObject.SetActive(showXButton);
        gameObject.SetActive(true);

        if (playSound)
        {
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/Popup") as AudioClip);
        }
    }

    private void Finish(Action callback)
    {
        gameObject.SetActive(false);
        // Taken off before anything runs, so handlers added for a next showing stay.
        Action onAction = OnAction, onClose = OnClose;
        OnAction = null;
        OnClose = null;
        if (callback != null)
        {
            callback();
            if (onAction != null)
            {
                onAction();
            }
        }
        else if (onClose != null)
        {
            onClose();
        }
    }
}
