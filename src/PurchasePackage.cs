/// <summary>
/// A store credit package. ButtonIndex is its row in the purchase dialog; ExperimentVariant is the
/// variant of the player's experiment whose dialog lists it.
/// </summary>
public class PurchasePackage
{
    // The eighth value is 0 in every package and nothing in the game reads it.
    public PurchasePackage(string productName, int baseCredits, int totalCredits, int percentFree, int priceCents, int buttonIndex, int experimentVariant, int extra)
    {
        this.ProductName = productName;
        this.BaseCredits = baseCredits;
        this.TotalCredits = totalCredits;
        this.PercentFree = percentFree;
        this.PriceCents = priceCents;
        this.ButtonIndex = buttonIndex;
        this.ExperimentVariant = experimentVariant;
    }

    public string ProductName { get; private set; }
    public int BaseCredits { get; private set; }
    public int TotalCredits { get; private set; }
    public int PercentFree { get; private set; }
    public int PriceCents { get; private set; }
    public int ButtonIndex { get; private set; }
    public int ExperimentVariant { get; private set; }
}
