/// <summary>
/// Extension that copies the packages of one experiment variant into a new list, ordered by
/// ButtonIndex.
/// </summary>
public static class ConstantsEx
{
    public static System.Collections.Generic.List<PurchasePackage> GetPackagesWithExperimentVariant(this System.Collections.Generic.List<PurchasePackage> allPackages, int variant)
    {
        System.Collections.Generic.List<PurchasePackage> result = allPackages.FindAll((p) => p.ExperimentVariant == variant);
        // List.Sort is unstable, so packages sharing a ButtonIndex may come out in any order.
        result.Sort((a, b) => a.ButtonIndex.CompareTo(b.ButtonIndex));
        return result;
    }
}
