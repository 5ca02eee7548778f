/// <summary>
/// Texts of the local notifications; {0} is the reward amount (retention) or the discount percent
/// (sale).
/// </summary>
public static class GameStrings
{
    public const string DailyBonusIncentiveTitle = "Your Daily Bonus is ready!";
    public const string DailyBonusIncentiveSubtitle = "Come back and collect your free credits.";
    /// <summary>
    /// Each TitleAndSub constant joins its title and subtitle at compile time with one space
    /// between them.
    /// </summary>
    public const string DailyBonusIncentiveTitleAndSub = DailyBonusIncentiveTitle + " " + DailyBonusIncentiveSubtitle;

    /// <summary>
    /// {0:N0} formats the amount with group separators and no decimals; e.g. 12500 gives "12,500"
    /// in an English culture.
    /// </summary>
    public const string RetentionIncentiveTitle = "{0:N0} free credits are waiting!";
    public const string RetentionIncentiveSubtitle = "Come back today to collect {0:N0} credits.";
    /// <summary>
    /// Both halves use {0}, so one argument fills the title and the subtitle alike.
    /// </summary>
    public const string RetentionIncentiveTitleAndSub = RetentionIncentiveTitle + " " + RetentionIncentiveSubtitle;

    public const string NoonIncentiveTitle = "Free credits are waiting!";
    public const string NoonIncentiveSubtitle = "Spin now to collect your evening bonus.";
    public const string NoonIncentiveTitleAndSub = NoonIncentiveTitle + " " + NoonIncentiveSubtitle;

    /// <summary>
    /// {0:0} rounds the percent to a whole number, e.g. 33.4 gives "33"; the % after the braces is
    /// a literal sign.
    /// </summary>
    public const string SaleIncentiveTitle = "{0:0}% off credits!";
    public const string SaleIncentiveSubtitle = "The credit sale is back: {0:0}% off for a short time.";
    public const string SaleIncentiveTitleAndSub = SaleIncentiveTitle + " " + SaleIncentiveSubtitle;
}
