/*
 * Relays the buy and close buttons as OnBuy and OnClose events; the dialog never hides itself.
 */
using System;
using UnityEngine;

public class OutOfCreditsDialog : MonoBehaviour
{ 
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;

    public event Action OnBuy;
    public event Action OnClose;

    void Start()
    {
        BuyButton.OnClick += BuyButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
    }

    void CloseButton_OnClick()
    {
        // This ad hook fires only on close, and before OnClose listeners run.
        AdManager.Instance.TriggerAdHook("close_out_of_credits");

        if (OnClose != null)
            OnClose();
    }

    void BuyButton_OnClick()
    {
        if (OnBuy != null)
            OnBuy();
    }
}
