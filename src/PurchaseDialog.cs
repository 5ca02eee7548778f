/*
 * Open and OpenSale both rebuild the rows and store each product's credits by product name, then
 * Show records the source and shows the dialog. Rows report clicks through OnSelected. Buy looks
 * up the selected row's credits and calls AppStore.Purchase. When paid, it adds the credits,
 * tracks the inflow, saves the player and raises OnPurchaseComplete. An unpaid result only logs
 * and shows a message.
 */
using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Lists credit packages as PurchaseButton rows, one selected, and buys the selected one through
/// the app store. Credits are granted only for a paid purchase.
/// </summary>
public class PurchaseDialog : MonoBehaviour
{
    private static readonly float RowSpacing = 30f;

    public PurchaseButton ButtonPrefab;
    public Transform ButtonRoot;
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;
    public tk2dTextMesh MessageText;

    public event EventHandler OnPurchaseComplete;
    public event EventHandler OnClose;

    private List<PurchaseButton> Rows = new List<PurchaseButton>();
    /// <summary>
    /// Keyed by product name, so a repeated name overwrites the earlier row's credits.
    /// </summary>
    private Dictionary<string, double> Credits = new Dictionary<string, double>();
    private string Source;

    void Start()
    {
        BuyButton.OnClick += BuyButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
    }

    /// <summary>
    /// Shows the store packages of the player's variant.
    /// </summary>
    public void Open(string source, bool playSound = true)
    {
        ClearRows();
        // The player's variant of the "PurchasePackages" experiment chooses which package set is
        // listed.
        int variant = UserManager.Instance.GetExperiment("PurchasePackages");
        foreach (PurchasePackage p in PlatformConstants.PurchasePackages.GetPackagesWithExperimentVariant(variant))
        {
            AddRow(p.ProductName, p.BaseCredits, p.PercentFree, p.TotalCredits, p.PriceCents);
        }
        Show(source, playSound);
    }

    /// <summary>
    /// Shows the packages of a sale; the free percent is the extra credits per dollar.
    /// </summary>
    public void OpenSale(Sale sale)
    {
        ClearRows();
        foreach (SalePackage p in sale.Packages)
        {
            // The percent is extra credits over the sale price: an original price of 1000 cents
            // and a sale price of 500 give 100%. The base amount is Credits scaled by 500/1000, so
            // 2000 credits show a base of 1000 and a final of 2000.
            float percent = (p.OriginalPriceCents - p.SalePriceCents) * 100f / p.SalePriceCents;
            AddRow(p.ProductName, p.Credits * (float)p.SalePriceCents / p.OriginalPriceCents, percent, p.Credits, p.SalePriceCents);
        }
        Show(sale.Key, true);
    }

    private void ClearRows()
    {
        foreach (PurchaseButton row in Rows)
        {
            Destroy(row.gameObject);
        }
        Rows.Clear();
        Credits.Clear();
    }

    private void AddRow(string id, float baseAmount, float percent, float final, float cost)
    {
        PurchaseButton row = (PurchaseButton)Instantiate(ButtonPrefab);
        row.transform.parent = ButtonRoot;
        // Rows step 30 units down in insertion order. The last Setup argument is true only for the
        // first row added.
        row.transform.localPosition = new Vector3(0f, -RowSpacing * Rows.Count);
        row.gameObject.SetActive(true);
        row.Setup(id, baseAmount, percent, final, cost, Rows.Count == 0);
        row.OnSelected += Select;
        Rows.Add(row);
        Credits[id] = final;
    }

    private void Show(string source, bool playSound)
    {
        Source = source;
        // Clears a message left from an earlier purchase.
        MessageText.text = string.Empty;
        MessageText.Commit();
        gameObject.SetActive(true);
        if (playSound)
        {
            SlotsAudioManager.Instance.PlaySound("VO_BuyCredits");
        }
    }

    private void Select(string id)
    {
        foreach (PurchaseButton row in Rows)
        {
            // Every row is reassigned, so only rows with the clicked ID stay selected.
            row.Selected = row.ID == id;
        }
    }

    private void BuyButton_OnClick()
    {
        // With no row selected the click does nothing.
        PurchaseButton selected = Rows.Find(r => r.Selected);
        if (selected == null)
        {
            return;
        }

        // The name and credits are captured before the asynchronous purchase, so rows rebuilt
        // before the callback do not change what is granted.
        string productName = selected.ID;
        double credits = Credits[productName];
        AppStore.Purchase(productName, paid =>
        {
            // Both outcomes are logged with the source recorded by Show.
            StatsManager.Instance.LogEvent(paid ? "Purchase_Complete" : "Purchase_Failed", new Dictionary<string, object>
            {
                { "product", productName },
                { "source", Source }
            }, false);

            if (!paid)
            {
                MessageText.text = "The purchase was not completed. No credits were added.";
                MessageText.Commit();
                return;
            }

            // The credits are added, tracked and saved only after a paid result.
            User user = UserManager.Instance.User;
            user.Credits += credits;
            user.Stats.TrackInflow("purchase", credits);
            UserManager.Instance.Save();
            MessageText.text = "Thank you! " + Util.CreditFormat(credits) + " credits were added.";
            MessageText.Commit();

            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(this, EventArgs.Empty);
            }
        });
    }

    private void CloseButton_OnClick()
    {
        gameObject.SetActive(false);
        if (OnClose != null)
        {
            OnClose(this, EventArgs.Empty);
        }
    }
}
