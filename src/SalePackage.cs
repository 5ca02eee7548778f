/// <summary>
/// A store product sold during a sale, with the price it replaces.
/// </summary>
public class SalePackage
{
    public SalePackage(string productName, int credits, int salePriceCents, int originalPriceCents)
    {
        this.ProductName = productName;
        this.Credits = credits;
        this.SalePriceCents = salePriceCents;
        this.OriginalPriceCents = originalPriceCents;
    }

    public string ProductName { get; private set; }
    public int Credits { get; private set; }
    public int SalePriceCents { get; private set; }
    public int OriginalPriceCents { get; private set; }
}
