/*
 * Initialize takes the purchase dialog, reads the active sale once and shows its discount. Update
 * shows the remaining time, committing the text only when it changes. Buy opens the sale in the
 * purchase dialog and closes this one, which raises OnClosed and destroys it.
 */
using System;
using UnityEngine;

/// <summary>
/// Announces the active sale with its time left; Buy shows the sale's packages in the purchase
/// dialog. Closing destroys this copy.
/// </summary>
public class SaleDialog : MonoBehaviour
{
    public tk2dTextMesh DiscountText;
    public tk2dTextMesh TimerText;
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;

    public event Action OnClosed;

    private PurchaseDialog PurchaseDialog;
    private Sale Sale;

    void Start()
    {
        BuyButton.OnClick += BuyButton_OnClick;
        CloseButton.OnClick += Close;
    }

    public void Initialize(PurchaseDialog purchaseDialog)
    {
        PurchaseDialog = purchaseDialog;
        // Reading ActiveSale may record the sale's start time when the sale is starting.
        Sale = SaleManager.Instance.ActiveSale;
        // PercentageDiscount is a fraction: 0.25 shows "25% OFF".
        DiscountText.text = string.Format("{0:0}% OFF", Sale.PercentageDiscount * 100f);
        DiscountText.Commit();
        gameObject.SetActive(true);
    }

    void Update()
    {
        string remaining = SaleManager.Instance.FormatRemainingTime(Sale);
        // The comparison skips a Commit on frames where the h:mm:ss text is unchanged.
        if (remaining != TimerText.text)
        {
            TimerText.text = remaining;
            TimerText.Commit();
        }
    }

    private void BuyButton_OnClick()
    {
        PurchaseDialog.OpenSale(Sale);
        Close();
    }

    private void Close()
    {
        if (OnClosed != null)
        {
            OnClosed();
        }
        Destroy(gameObject);
    }
}
