using System;
using Engine;

/// <summary>
/// Picks the running sale from PlatformConstants.Sales. A sale runs for Duration from the start
/// recorded in User.SaleTimestamps, then rests for Cooldown before it may start again.
/// </summary>
public class SaleManager
{
    private static SaleManager instance;

    public static SaleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaleManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The first sale whose experiment is on (variant 1) and whose minimum level the player has,
    /// that is running or free to start; starting one records its start time. Null when none.
    /// </summary>
    public Sale ActiveSale
    {
        get
        {
            User user = UserManager.Instance.User;
            if (user == null)
            {
                return null;
            }
            DateTime now = DateTime.UtcNow;
            foreach (Sale sale in PlatformConstants.Sales)
            {
                if (UserManager.Instance.GetExperiment(sale.Experiment) != 1 || user.Level.LevelNum < sale.MinimumLevel)
                {
                    continue;
                }
                DateTime start;
                if (user.SaleTimestamps.TryGetValue(sale.Key, out start))
                {
                    if (now < start + sale.Duration)
                    {
                        return sale;
                    }
                    if (now < start + sale.Duration + sale.Cooldown)
                    {
                        continue;
                    }
                }
                user.SaleTimestamps[sale.Key] = now;
                return sale;
            }
            return null;
        }
    }

    /// <summary>
    /// Time left in the sale as h:mm:ss, e.g. "0:59:59".
    /// </summary>
    public string FormatRemainingTime(Sale sale)
    {
        DateTime start;
        TimeSpan left = sale.Duration;
        if (UserManager.Instance.User.SaleTimestamps.TryGetValue(sale.Key, out start))
        {
            left = start + sale.Duration - DateTime.UtcNow;
        }
        if (left < TimeSpan.Zero)
        {
            left = TimeSpan.Zero;
        }
        return string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }
}
