/*
 * Holds the game's static setup: config objects for ad, metric, payment, social and backend
 * services, the purchasable credit packages, the sale definitions, retention incentives, starting
 * credits and assorted identifiers. The static constructor builds the persistence list and the
 * config list, and GetConfig lets other code fetch one config by its exact type. Most config
 * classes take their values in the constructor and expose private setters, so they are fixed once
 * built; AdConfig, MetricConfig and PaymentConfig carry no data of their own.
 */
using System;
using System.Collections.Generic;
using Engine;
using System.Linq;

public class AdjustConfig : MetricConfig
{
    public AdjustConfig(string token)
    {
        this.Token = token;
    }
    
    public string Token { get; private set; }
}

public class AmazonAdsConfig : AdConfig
{
    public AmazonAdsConfig(string key)
    {
        this.Key = key;
    }
    
    public string Key { get; private set; }
}

public class AmplitudeConfig
{
    public AmplitudeConfig(string key, string sandboxKey)
    {
        this.Key = key;
        this.SandboxKey = sandboxKey;
    }

    public string Key { get; private set; }
    public string SandboxKey { get; private set; }
}

public class ApplovinConfig : AdConfig
{
    public ApplovinConfig()
    {
    }
}

public class AdConfig
{
    public AdConfig()
    {
    }
}

public class MetricConfig
{
    public MetricConfig()
    {
    }
}

public class PaymentConfig
{
    public PaymentConfig()
    {
    }
}

public class BugsnagConfig : MetricConfig
{
    /// <summary>
    /// Only the key and notify level vary; SSL, auto-notify, the environment and the platform are
    /// always set to the same values here.
    /// </summary>
    public BugsnagConfig(string key, Bugsnag.LogSeverity notifyLevel = Bugsnag.LogSeverity.Error)
    {
        this.Key = key;
        this.UseSSL = true;
        this.AutoNotify = true;
        this.NotifyLevel = notifyLevel;
        this.Environment = "production";
        this.Platform = "android";
    }
    
    public string Key { get; private set; }

    public string Environment { get; private set; }

    public string Platform { get; private set; }

    public bool UseSSL { get; private set; }

    public bool AutoNotify { get; private set; }

    public Bugsnag.LogSeverity NotifyLevel { get; private set; }
}

public class ChartboostConfig : AdConfig
{
    public ChartboostConfig(string id, string signature)
    {
        this.Id = id;
        this.Signature = signature;
    }

    public string Id { get; private set; }
    public string Signature { get; private set; }
}

public class FacebookGiftConfig
{
    public FacebookGiftConfig()
    {
    }

    public List<OpenGraphGift> Gifts { get; set; }
}

public class OpenGraphGift
{
    public OpenGraphGift()
    {

    }

    public string ObjectId { get; set; }

    public string Title { get; set; }

    public string Message { get; set; }

    public string Data { get; set; }
}

public class FlurryConfig : MetricConfig
{
    public FlurryConfig(string key, string sandboxKey)
    {
        this.Key = key;
        this.SandboxKey = sandboxKey;
    }

    public string Key { get; private set; }
    public string SandboxKey { get; private set; }
}

public class GooglePaymentConfig : PaymentConfig
{
    public GooglePaymentConfig(string storeKey)
    {
        this.StoreKey = storeKey;
    }

    public string StoreKey { get; private set; }
}

public class ParseConfig
{
    public ParseConfig(string applicationKey, string dotNetKey)
    {
        this.ApplicationKey = applicationKey;
        this.DotNetKey = dotNetKey;
    }

    /// <summary>
    /// Unlike most configs here, both keys have public setters, so they can be changed after
    /// construction.
    /// </summary>
    public string ApplicationKey { get; set; }

    public string DotNetKey { get; set; }
}


public class RateAppConfig
{
    public RateAppConfig(string url)
    {
        this.Url = url;
    }
    
    public string Url { get; private set; }
}


public class TapjoyConfig : AdConfig
{
    public TapjoyConfig(string id, string key)
    {
        this.Id = id;
        this.Key = key;
    }
    
    public string Id { get; private set; }
    public string Key { get; private set; }
}

public class PlatformConstants
{
    /// <summary>
    /// Starts empty and is replaced in the static constructor; GetConfig searches it.
    /// </summary>
    private static List<object> PlatformConfigs = new List<object>();

    /// <summary>
    /// The static constructor fills this with a single LocalFilePersistence.
    /// </summary>
    public static IPersistence[] Persistence;

    public static List<Incentive> RetentionIncentives;
    public static Incentive AfterNoonIncentive;

    public static string FACEBOOK_APP_ID = string.Empty;
    public static string FACEBOOK_STAGING_APP_ID = "YOUR_FACEBOOK_STAGING_APP_ID";
    public static string FACEBOOK_LIKE_URL = string.Empty;
    public static string APP_PREFIX = "qs";
    public static string LINK_SCHEME = "quickspincasino";
    public static string GAME_VERSION = "1.0.0";
    public static string STATS_GAME_VERSION = "1.0.0";
    public static string S3_BASE = "https://s3-us-west-1.amazonaws.com/elririx/QuickspinCasino";
    public static string SUPPORT_EMAIL = "QuickSpinSupport@elririx.com";
    public static string SUPPORT_FAQ = "https://calretroinc.zendesk.com/hc/en-us";
    public static string HIGHEST_WIN_LEADERBOARD_NAME = "QSHighestWinLeaderboard";
    
    /// <summary>
    /// Product names are built from APP_PREFIX, e.g. "qs" plus "_credits_40000_199". Static field
    /// initializers run in textual order, so APP_PREFIX must stay declared above this list and
    /// Sales, or it would still be null here.
    /// </summary>
    public static List<PurchasePackage> PurchasePackages = new List<PurchasePackage>()
    {
        new PurchasePackage(APP_PREFIX + "_credits_8000000_9999", 2000000, 8000000, 300, 9999, 0, 0, 0),
        new PurchasePackage(APP_PREFIX + "_credits_2500000_4999", 1000000, 2500000, 150, 4999, 1, 0, 0),
        new PurchasePackage(APP_PREFIX + "_credits_900000_1999", 400000, 900000, 125, 1999, 2, 0, 0),
        new PurchasePackage(APP_PREFIX + "_credits_300000_999", 200000, 300000, 50, 999, 3, 0, 0),
        new PurchasePackage(APP_PREFIX + "_credits_130000_499", 100000, 130000, 30, 499, 4, 0, 0),
        new PurchasePackage(APP_PREFIX + "_credits_40000_199", 40000, 40000, 0, 199, 5, 0 , 0)
    };

    private static Func<PurchasePackage, string> mk;
    public static List<Sale> Sales = new List<Sale>()
    {
        new Sale("Sale40Off1", "Sale40Off1", 0.40f, 3,
            TimeSpan.FromHours(1),
            TimeSpan.FromHours(48), // Repeat every 2 days
            new List<SalePackage>()
            {
                new SalePackage(APP_PREFIX + "_credits_900000_1199_sale40off", 900000, 1199, 1999),
                new SalePackage(APP_PREFIX + "_credits_2500000_2999_sale40off", 2500000, 2999, 4999),
                new SalePackage(APP_PREFIX + "_credits_14000000_9999_sale40off", 14000000, 9999, 16999),
            }),
    };

    public static double StartingCredits = 40000;
    /// <summary>
    /// Returns each package's ProductName in list order.
    /// </summary>
    public static string[] GetPackageNames()
    {
        return PlatformConstants.PurchasePackages.Select(p => p.ProductName).ToArray();
    }

    /// <summary>
    /// Matches by exact runtime type, so asking for a base type such as AdConfig finds nothing even
    /// though ChartboostConfig derives from it; with duplicates the first added wins, and no match
    /// returns null.
    /// </summary>
    public static ConfigType GetConfig<ConfigType>() where ConfigType : class
    {
        if(PlatformConfigs == null)
        {
            return null as ConfigType;
        }

        Type configType = typeof(ConfigType);
        return PlatformConfigs.FirstOrDefault(config => config.GetType() == configType) as ConfigType;
    }

    /// <summary>
    /// Static field initializers have already run when this body starts, so the list assigned here
    /// replaces the empty one.
    /// </summary>
    static PlatformConstants()
    {
        Persistence = new IPersistence[] { new LocalFilePersistence() };

        PlatformConfigs = new List<object>
        {
            new FlurryConfig("YOUR_FLURRY_API_KEY", "YOUR_FLURRY_SANDBOX_API_KEY"),
            new AdjustConfig("YOUR_ADJUST_APP_TOKEN"),
            new ChartboostConfig("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE"),
            new GooglePaymentConfig("YOUR_GOOGLE_PLAY_LICENSE_KEY"),
            new RateAppConfig("market://details?id=com.ElriRix.QuickspinCasino"),
            new ApplovinConfig(),
        };

        // Each entry comes from RetentionIncentive.Init and is held as an Incentive;
        // AfterNoonIncentive likewise comes from NoonIncentive.Init.
        RetentionIncentives = new List<Incentive>{
            new RetentionIncentive().Init(1, 10000, 11000),
            new RetentionIncentive().Init(2, 10000, 12000),
            new RetentionIncentive().Init(3, 10000, 13000),
            new RetentionIncentive().Init(5, 10000, 14000),
            new RetentionIncentive().Init(7, 10000, 15000),
        };

        AfterNoonIncentive = new NoonIncentive().Init(10000);

        // These three are appended after the list is built, so they follow the initial six in
        // search order.
        PlatformConfigs.Add(new AmplitudeConfig("YOUR_AMPLITUDE_API_KEY", "YOUR_AMPLITUDE_SANDBOX_API_KEY"));
        PlatformConfigs.Add(new BugsnagConfig("YOUR_BUGSNAG_API_KEY", Bugsnag.LogSeverity.Error));
        // Registers one gift whose Data is a small JSON object with type credits.
        PlatformConfigs.Add(new FacebookGiftConfig
        {
            Gifts = new List<OpenGraphGift>{
                    new OpenGraphGift{
                        ObjectId = string.Empty,
                        Title = "Send Credits to your friends",
                        Message = "Gift free credits to your friends",
                        Data = "{\"type\":\"credits\"}"
                    }
                }
        });
    }
}
