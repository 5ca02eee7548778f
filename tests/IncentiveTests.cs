/*
 * Checks how the game's incentive manager, notification scheduler and sale manager behave in a
 * freshly started lobby. Each case first calls Play.Lobby, which resets the engine and starts in a
 * new temporary data folder, so nothing carries over between cases. The helpers then overwrite the
 * player's pending incentives, experiment variants, level and sale timestamps before calling
 * IncentiveManager through M. Results are read back from the player record and from the ids
 * ELANManager has scheduled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using ParsePushNotificationScripts;
using UnityEngine;
using Xunit;

public class IncentiveTests
{
    /// <summary>
    /// Read afresh on every access, so times built early in a case lag later readings by the time
    /// the case takes; assertions on times use ranges for that reason.
    /// </summary>
    static DateTime Now { get { return DateTime.UtcNow; } }
    static IncentiveManager M { get { return IncentiveManager.Instance; } }
    /// <summary>
    /// Sorted so that comparisons against expected ids do not depend on the order in which
    /// notifications were scheduled.
    /// </summary>
    static int[] Ids { get { return ELANManager.Scheduled.Select(n => n.Id).OrderBy(i => i).ToArray(); } }

    /// <summary>
    /// Offsets are in hours from now; for example Inc(-1, 1) is already due and expires in an hour,
    /// while Inc(-2, -1) is past its expiry.
    /// </summary>
    static Incentive Inc(double targetH, double expireH, string name = "Credits")
    {
        return new Incentive { TargetTime = Now.AddHours(targetH), ExpireTime = Now.AddHours(expireH), Reward = new List<Resource> { new Resource { Name = name, Count = 500 } } };
    }

    static void Pending(params Incentive[] incentives)
    {
        // Replaces the whole pending list, so only the given incentives take part; an empty call
        // leaves none.
        Play.User.PendingIncentives = incentives.ToList();
        // Drops the notifications the lobby start scheduled, so Ids afterwards holds only what the
        // case itself schedules.
        ELANManager.CancelAllFiredNotifs();
    }

    static void SaleOn(int variant = 1, int level = 3)
    {
        Play.User.LevelNum = level;
        Play.User.Experiments["Sale40Off1"] = variant;
    }

    [Fact]
    public void StartBuildsInstallIncentivesOnceAndOneNoon()
    {
        // The first start must create five retention incentives and one noon incentive; a relaunch
        // on the same saved data must not add more.
        Play.Lobby();
        Assert.Equal(5, Play.User.PendingIncentives.Count(i => i is RetentionIncentive));
        Assert.Single(Play.User.PendingIncentives.OfType<NoonIncentive>());
        Play.User.Experiments["RefreshNotifs"] = 0;
        Incentive due = new NoonIncentive().Init(500);
        // A second noon incentive, already an hour due, is saved alongside the first; after
        // relaunch only one noon remains, its collection is counted once in DailyNotifCollect, and
        // id 2 is scheduled.
        due.TargetTime = Now.AddHours(-1);
        Play.User.PendingIncentives.Add(due);
        // An immediate save writes the files now rather than on the next frame, so they exist
        // before the copy below.
        UserManager.Instance.Save(true);
        string old = Play.Data;
        // old is captured before Play.Data changes; the setup runs after the new data folder is
        // set and before the game starts, so copying the files in relaunches on the same device.
        Play.Lobby(() => { foreach (string f in Directory.GetFiles(old)) File.Copy(f, Path.Combine(Play.Data, Path.GetFileName(f))); });
        Assert.Equal(5, Play.User.PendingIncentives.Count(i => i is RetentionIncentive));
        Assert.Single(Play.User.PendingIncentives.OfType<NoonIncentive>());
        Assert.Equal(1, Play.User.GetResource("DailyNotifCollect").Count);
        Assert.Contains(2, Ids);
    }

    [Theory]
    [InlineData(-1, 1, "Credits", 500, true)]
    [InlineData(-1, 1, "Gems", 0, true)]
    [InlineData(1, 2, "Credits", 0, false)]
    [InlineData(-2, -1, "Credits", 0, true)]
    public void CollectRewardsGrantsDueAndDropsSpent(double target, double expire, string name, double inflow, bool dropped)
    {
        Play.Lobby();
        Incentive inc = Inc(target, expire, name);
        Pending(inc);
        double credits = Play.User.Credits, counted;
        // Due means the target has passed and the expiry has not.
        bool due = target < 0 && expire > 0;
        Assert.Equal(due, M.CollectRewards().Contains(inc));
        Assert.Equal(credits + inflow, Play.User.Credits);
        // When no "Incentive" inflow was recorded, TryGetValue leaves counted at 0, which matches
        // the rows that expect no credits.
        Play.User.Stats.Inflows.TryGetValue("Incentive", out counted);
        Assert.Equal(inflow, counted);
        Assert.Equal(due && name == "Gems" ? 500 : 0, Play.User.GetResource("Gems").Count);
        Assert.Equal(dropped, !Play.User.PendingIncentives.Contains(inc));
        // A second collection returns nothing, so every reward is granted only once.
        Assert.Empty(M.CollectRewards());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void RefreshReschedulesOnlyWithTheExperiment(int variant)
    {
        Play.Lobby();
        // With variant 1, refreshing cancels the stale id 99, schedules the pending notification
        // as 21 and marks the expired incentive collected; with variant 0 all three stay as they
        // were.
        Play.User.Experiments["RefreshNotifs"] = variant;
        Incentive old = Inc(-2, -1);
        Pending(new NotifIncentive { Notif = new Notif { TargetTime = Now.AddHours(2), ForcedID = 21 } }, old);
        // The last argument becomes the scheduled id, as the variant 0 row shows by finding 99.
        ELANManager.SendNotification("stale", "", 60, 99);
        M.RefreshIncentives();
        Assert.Equal(variant == 1 ? 21 : 99, Ids.Single());
        Assert.Equal(variant == 1, old.Collected);
    }

    [Fact]
    public void FlushAndCreateKeepsOneOfEachKind()
    {
        Play.Lobby();
        SaleOn();
        DateTime start = Now.AddMinutes(-10);
        Play.User.SaleTimestamps["Sale40Off1"] = start;
        Pending();
        // Two rounds of the three calls: each call replaces the incentive of its own kind, so
        // exactly one of each kind remains, in call order, with ids 1 to 3.
        for (int i = 0; i < 2; i++)
        {
            M.FlushAndCreateDailyBonusIncentive();
            M.FlushAndCreateSaleIncentive();
            M.FlushAndCreateNoonIncentive();
        }
        Assert.Equal(new[] { typeof(DailyBonusCollectIncentive), typeof(SaleIncentive), typeof(NoonIncentive) },
            Play.User.PendingIncentives.Select(i => i.GetType()));
        Assert.Equal(new[] { 1, 2, 3 }, Ids);
        // The sale started ten minutes ago, so its target lies from start plus 49 hours to 12
        // hours after that, at a local time of day between 10 and 22 hours.
        DateTime end = start.AddHours(49), target = Play.User.PendingIncentives[1].TargetTime;
        Assert.InRange(target, end, end.AddHours(12));
        Assert.InRange(Math.Round(Util.ConvertToLocal(target).TimeOfDay.TotalHours, 6), 10, 22); // the shift is reckoned in floating hours
        Assert.Equal("40% off credits!", ELANManager.Scheduled.Single(n => n.Id == 3).Title);
        // The state text must include the sale target formatted by DateTime's default ToString.
        Assert.Contains("SaleIncentive Target: " + target, M.BuildStateText());
    }

    [Theory]
    [InlineData(3, 1, 7200)]
    [InlineData(0.5, 2, 60)]
    public void AdminShiftMovesNotifsEarlierToAMinuteAway(double targetH, double shiftH, double seconds)
    {
        Play.Lobby();
        DateTime t = Now.AddHours(targetH);
        RetentionIncentive r = new RetentionIncentive { TargetTime = t, ExpireTime = t.AddDays(1), CancelRangeMin = t.AddHours(-1), CancelRangeMax = t.AddHours(1), Notif = new Notif { TargetTime = t, ForcedID = 41 } };
        Incentive plain = Inc(targetH, 9);
        DateTime plainTarget = plain.TargetTime;
        Pending(r, plain);
        M.AdminShift(TimeSpan.FromHours(shiftH));
        // The five seconds below the expected value allow for time that passes while the case
        // runs.
        Assert.InRange((r.TargetTime - Now).TotalSeconds, seconds - 5, seconds);
        Assert.Equal(r.TargetTime, r.Notif.TargetTime);
        // Expiry and cancel range keep their offsets from the target, so the whole incentive moves
        // as one.
        Assert.Equal(TimeSpan.FromDays(1), r.ExpireTime - r.TargetTime);
        Assert.Equal(r.TargetTime.AddHours(-1), r.CancelRangeMin);
        Assert.Equal(r.TargetTime.AddHours(1), r.CancelRangeMax);
        Assert.InRange((ELANManager.Scheduled.Single(n => n.Id == 41).FireTime - r.TargetTime).TotalSeconds, -2, 2);
        // An incentive without a notification is left where it was.
        Assert.Equal(plainTarget, plain.TargetTime);
    }

    [Fact]
    public void AdminShiftBringsAPastNeverExpiringNotifToAMinuteAway()
    {
        Play.Lobby();
        DateTime t = Now.AddHours(-1);
        DailyBonusCollectIncentive d = new DailyBonusCollectIncentive { TargetTime = t, ExpireTime = DateTime.MaxValue, Notif = new Notif { TargetTime = t, ForcedID = 42 } };
        Pending(d);
        // The target was an hour ago, so any earlier shift would land in the past; it is brought
        // to about a minute away, and the MaxValue expiry is kept as it is.
        M.AdminShift(TimeSpan.FromHours(1));
        Assert.InRange((d.TargetTime - Now).TotalSeconds, 55, 60);
        Assert.Equal(DateTime.MaxValue, d.ExpireTime);
    }

    [Fact]
    public void NotifsScheduleOnceAndCancel()
    {
        Play.Lobby();
        Pending();
        // A notification whose target has passed is never scheduled.
        new Notif { TargetTime = Now.AddHours(-1), ForcedID = 31 }.Fire();
        Assert.Empty(Ids);
        Notif n = new Notif { TargetTime = Now.AddHours(1) };
        n.Fire();
        // Firing the same notification twice schedules it only once.
        n.Fire();
        Assert.Single(Ids);
        n.Cancel();
        Assert.Empty(Ids);
        n.Fire();
        // Whatever the fire after cancelling scheduled, ClearAllNotifs leaves nothing scheduled.
        Notif.ClearAllNotifs();
        Assert.Empty(Ids);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void FacebookPlayersNotifsAreRecorded(int variant)
    {
        Play.Lobby();
        FB.Login("", null);
        Parse.ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).Wait();
        Play.User.Experiments["FBNotifs"] = variant;
        Notif n = new Notif { TargetTime = Now.AddHours(1), ForcedID = 51, TitleAndSub = "Hi" };
        // The record is looked up by ForcedID stored as a string, so "51" matches the
        // notification's numeric id 51.
        Func<Parse.ParseObject> rec = () => Parse.ParseObject.GetQuery("FBNotification").WhereEqualTo("ForcedID", "51").FirstOrDefaultAsync().Result;
        n.Fire();
        // Until polls up to 100 rounds of a 0.1 second frame plus a 20 ms sleep; with variant 0 no
        // record appears, so it simply runs out.
        Play.Until(() => rec() != null);
        if (variant == 0)
        {
            Assert.Null(rec());
            return;
        }
        Assert.Equal(1, rec().Get<int>("Status"));
        Assert.Equal("Hi", rec()["Message"]);
        n.Cancel();
        // After cancelling, the record's Status must go from 1 to 3.
        Play.Until(() => rec().Get<int>("Status") == 3);
        Assert.Equal(3, rec().Get<int>("Status"));
    }

    [Theory]
    [InlineData(0, 3, double.NaN, false, double.NaN)]
    [InlineData(1, 2, double.NaN, false, double.NaN)]
    [InlineData(1, 3, double.NaN, true, 0)]
    [InlineData(1, 3, -0.5, true, -0.5)]
    [InlineData(1, 3, -2, false, -2)]
    [InlineData(1, 3, -50, true, 0)]
    public void ActiveSaleFollowsExperimentLevelAndTimes(int variant, int level, double startH, bool active, double recordedH)
    {
        Play.Lobby();
        SaleOn(variant, level);
        Play.User.SaleTimestamps.Clear();
        if (!double.IsNaN(startH)) Play.User.SaleTimestamps["Sale40Off1"] = Now.AddHours(startH);
        Assert.Equal(active, SaleManager.Instance.ActiveSale != null);
        DateTime start;
        Assert.Equal(!double.IsNaN(recordedH), Play.User.SaleTimestamps.TryGetValue("Sale40Off1", out start));
        // A tolerance of 0.01 hours, about 36 seconds.
        if (!double.IsNaN(recordedH)) Assert.InRange((start - Now).TotalHours - recordedH, -0.01, 0.01);
    }

    [Theory]
    [InlineData(-30, "0:30:00")]
    [InlineData(-90, "0:00:00")]
    [InlineData(double.NaN, "1:00:00")]
    public void RemainingTimeCountsDownToZero(double startMin, string shown)
    {
        Play.Lobby();
        Play.User.SaleTimestamps.Clear();
        // The half second keeps the count from dropping below the row's value while the case runs:
        // 30 minutes less half a second elapsed leaves 30:00.5, shown as 0:30:00.
        if (!double.IsNaN(startMin)) Play.User.SaleTimestamps["Sale40Off1"] = Now.AddMinutes(startMin).AddSeconds(0.5);
        Assert.Equal(shown, SaleManager.Instance.FormatRemainingTime(PlatformConstants.Sales[0]));
    }
}
