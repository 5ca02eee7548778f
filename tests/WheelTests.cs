/*
 * Plays the lobby prize wheel, its card-matching bonus game, Facebook login and gifting through
 * the Play harness, each on a player saved to disk before the lobby loads. The Lobby helper can
 * narrow the wheel to chosen reward types and restores the full list after the load. SavePlayer
 * builds that player with 40000 credits, a set number of wheel spins and the Facebook experiment
 * on. Later lobby loads that pass a data folder reuse or separate the devices. Spin, Idle and
 * PickCards script the wheel and bonus game and wait for their animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Engine.Machine;
using Serialization;
using UnityEngine;
using Xunit;

public class WheelTests
{
    // A saved player with wheel spins and the Facebook experiment on (signing in as Ann); the wheel deals only the given rewards.
    static void Lobby(double spins, Action<User> edit = null, params WheelRewardType[] only)
    {
        List<WheelReward> keep = GameConfig.Instance.WheelRewards;
        if (only.Length > 0) GameConfig.Instance.WheelRewards = only.Select(t => new WheelReward { RewardType = t, Weight = 1 }).ToList();
        try
        {
            Play.Lobby(() => SavePlayer("Ann", spins, edit));
        }
        finally { GameConfig.Instance.WheelRewards = keep; }
    }

    /// <summary>
    /// Writes User4.dat for a freshly set-up user signed to the given Facebook account name. The
    /// edit callback runs last, so it can override the spins, experiments or resources set here.
    /// </summary>
    static void SavePlayer(string account, double spins = 0, Action<User> edit = null)
    {
        FB.AccountName = account;
        User u = new User { Credits = 40000 };
        u.EnsureSetup();
        u.SetupNewUser();
        u.Experiments["FacebookLogin"] = 1;
        u.Experiments["Sale40Off1"] = 0;
        u.UpdateResource(new Resource { Name = LobbyWheelMachine.SpinAmountKey, Count = spins });
        if (edit != null) edit(u);
        UnitySerializer.SerializeToFile(u, "User4.dat");
    }

    static string Sprite(string name)
    {
        // Takes the first active object with the name, so inactive copies with the same name are
        // skipped.
        return EngineHost.AllObjects.First(g => g.name == name && g.activeInHierarchy).GetComponent<tk2dSprite>().CurrentSpriteName;
    }

    static void Idle()
    {
        // Waits at most 40 half-second steps, 20 seconds, for the wheel to settle.
        for (int i = 0; i < 40 && !Play.Find<LobbyWheel>().IsIdle; i++) Play.Run(0.5f);
    }

    static void Spin()
    {
        Play.Click("BonusGameButton", 1);
        Play.Click("SpinButton");
        Idle();
    }

    // Picks cards in turn (each twice) until a machine shows three; then one more pick, which is ignored.
    static List<LobbyBonusGameCard> PickCards(out string triple)
    {
        // After the 3.5-second deal, exactly 12 active cards are expected.
        Play.Run(3.5f);
        List<LobbyBonusGameCard> cards = EngineHost.AllObjects.Select(g => g.GetComponent<LobbyBonusGameCard>()).Where(c => c != null && c.gameObject.activeInHierarchy).ToList();
        Assert.Equal(12, cards.Count);
        triple = null;
        foreach (LobbyBonusGameCard c in cards)
        {
            // Each card is clicked twice. After every pick, the cards revealed so far are grouped
            // by machine name, and the first name with three cards ends the loop.
            c.Button.SimulateClick();
            c.Button.SimulateClick();
            Play.Run(0.6f);
            triple = cards.Where(x => x.Bundle != null).GroupBy(x => x.Bundle.Name).Where(g => g.Count() == 3).Select(g => g.Key).FirstOrDefault();
            if (triple != null) break;
        }
        // After the match, one more unrevealed card is clicked, and it must stay unrevealed.
        LobbyBonusGameCard late = cards.First(x => x.Bundle == null);
        late.Button.SimulateClick();
        Play.Run(0.7f);
        Assert.Null(late.Bundle);
        Play.Run(2.3f);
        return cards;
    }

    [Fact]
    public void SpinPaysTheRewardTheWheelStopsOn()
    {
        // With only Jackpot on the wheel, the 50000 prize is credited at the press, while the spin
        // count drops from 2 to 1. The wheel's credit view still reads 40,000.00 when the wheel
        // stops and reaches 90,000.00 after 4.5 seconds more.
        Lobby(2, null, WheelRewardType.Jackpot);
        Play.Click("BonusGameButton", 1);
        Assert.Equal("2", Play.Text("SpinWheelAmountText"));
        Play.Click("SpinButton");
        Assert.Equal(1, LobbyWheelMachine.GetNumberOfSpins(Play.User));
        Assert.Equal("1", Play.Text("SpinWheelAmountText"));
        Assert.Equal(90000, Play.User.Credits);
        Idle();
        Assert.Equal("RC_coin_jackpot", Sprite("PrizeResultDisplay"));
        Assert.Equal("50,000", Play.Text("PrizeAmountText"));
        Assert.Equal("40,000.00", Play.Text("WheelCreditView"));
        Play.Run(4.5f);
        Assert.Equal("90,000.00", Play.Text("WheelCreditView"));
    }

    [Fact]
    public void OutOfSpinsLeadsBackToTheLobby()
    {
        // With no spins the press opens the out-of-spins dialog and takes nothing. Its button
        // closes the wheel and shows the lobby elements again.
        Lobby(0);
        Play.Click("BonusGameButton", 1);
        Play.Click("SpinButton");
        Assert.Equal(40000, Play.User.Credits);
        Assert.True(Play.Shown("OutOfSpinsDialog"));
        Play.Find<LobbyFullLogic>().OutOfSpinsDialog.Button.SimulateClick();
        Play.Run(0.1f);
        Assert.False(Play.Shown("PrizeWheel"));
        Assert.True(Play.Shown("ElementsToHide0"));
    }

    [Fact]
    public void BackWaitsForTheWheelToStop()
    {
        // Back is ignored while the wheel turns. After the wheel stops, Back leaves and the
        // Charity prize of 2500 has been paid.
        Lobby(1, null, WheelRewardType.Charity);
        Play.Click("BonusGameButton", 1);
        Play.Click("SpinButton");
        Play.Click("BackToLobbyButton");
        Assert.True(Play.Shown("PrizeWheel"));
        Idle();
        Play.Click("BackToLobbyButton");
        Assert.False(Play.Shown("PrizeWheel"));
        Assert.Equal(42500, Play.User.Credits);
    }

    [Fact]
    public void OnlyWeightedRewardsWithASegmentArePicked()
    {
        Lobby(30);
        // Only Charity is dealt here. XP and FreeSpin are never dealt despite weight 1000, nor is
        // BonusGame, which has no weight.
        List<WheelReward> rewards = new List<WheelReward> { new WheelReward { RewardType = WheelRewardType.XP, Weight = 1000 },
            new WheelReward { RewardType = WheelRewardType.FreeSpin, Weight = 1000 }, new WheelReward { RewardType = WheelRewardType.BonusGame },
            new WheelReward { RewardType = WheelRewardType.Charity, Weight = 1 } };
        Func<List<WheelReward>, LobbyWheelMachine> make = r => new LobbyWheelMachine(r, GameConfig.Instance.WheelRewardPayouts, Play.User.LastBundleConfig.Bundles, Play.User);
        LobbyWheelMachine m = make(rewards);
        // The 30 saved spins are all used, so the 31st call returns null and the credits rise by
        // 30 × 2500.
        for (int i = 0; i < 30; i++) Assert.Equal(WheelRewardType.Charity, m.Spin().WheelReward.RewardType);
        Assert.Null(m.Spin());
        Assert.Equal(0, m.NumberOfSpins);
        Assert.Equal(40000 + 30 * 2500, Play.User.Credits);
        Play.User.UpdateResource(new Resource { Name = LobbyWheelMachine.SpinAmountKey, Count = 400 });
        // With Charity left out, none of the first three rewards is dealt, so Spin returns null
        // even with 400 spins saved.
        Assert.Null(make(rewards.Take(3).ToList()).Spin());
        rewards[2] = new WheelReward { RewardType = WheelRewardType.Jackpot, Weight = 3 };
        m = make(rewards); // 400 spins: Jackpot 3 to Charity 1
        // At Jackpot 3 to Charity 1, about 100 of 400 spins are expected to be Charity. The 40 to
        // 160 range allows for the spread.
        Assert.InRange(Enumerable.Range(0, 400).Count(i => m.Spin().WheelReward.RewardType == WheelRewardType.Charity), 40, 160);
    }

    [Fact]
    public void BonusGameUnlocksTheThirdPickedMachine()
    {
        Lobby(1, null, WheelRewardType.Bonus);
        // With every machine XP resource removed, every machine is locked, so the matched machine
        // is one to unlock.
        foreach (string key in Play.User.Resources.Keys.Where(k => k.EndsWith("_XP")).ToList()) Play.User.Resources.Remove(key);
        Spin();
        Assert.Equal("RC_unlock_large", Sprite("PrizeResultDisplay"));
        string won;
        List<LobbyBonusGameCard> cards = PickCards(out won);
        Assert.Equal(won, Sprite("MachineImage"));
        Assert.Equal("RC_new_match", Sprite("TitleImage"));
        Assert.False(Play.Shown("BackButton"));
        List<BundleDescription> bundles = Play.User.LastBundleConfig.Bundles;
        Assert.All(cards, c => Assert.Contains(bundles, b => ReferenceEquals(b, c.Bundle)));
        // Each card shows one of the user's bundles, and every bundle used appears on exactly
        // three cards.
        Assert.All(cards.GroupBy(c => c.Bundle), g => Assert.Equal(3, g.Count()));
        // Winning sets the matched machine's XP to 1 and gives no credits.
        Assert.Equal(1, GameConfig.GetMachineXP(bundles.Find(b => b.Name == won), Play.User));
        Assert.Equal(40000, Play.User.Credits);
        Play.Click("PlayButton", 1.1f);
        Assert.False(Play.Shown("PrizeWheel") || Play.Shown("BonusGame"));
        // Play leaves the wheel and bonus game for the lobby, where the won machine's card is
        // shown with the lock-break effect.
        Assert.Contains(EngineHost.AllObjects, g => g.name == "CardSprite" && g.activeInHierarchy && g.GetComponent<tk2dSprite>().CurrentSpriteName == won);
        Assert.True(Play.Shown("LockBreakPrefab(Clone)"));
    }

    [Fact]
    public void BonusGameGivesCreditsForAnUnlockedMachine()
    {
        Lobby(1, null, WheelRewardType.Bonus);
        // Every machine gets XP 1 first, so a match on an unlocked machine pays a 10000 credit
        // bonus instead, and no Play button is offered.
        foreach (BundleDescription b in Play.User.LastBundleConfig.Bundles) Play.User.UpdateResource(new Resource { Name = GameConfig.GetMachineXPResourceKey(b), Count = 1 });
        Spin();
        string won;
        PickCards(out won);
        Assert.Equal("RC_old_match", Sprite("TitleImage"));
        Assert.Contains("10000 credit bonus", Play.Text("BodyText"));
        Assert.False(Play.Shown("PlayButton"));
        Assert.Equal(50000, Play.User.Credits);
        Play.Click("BackButton");
        Assert.False(Play.Shown("BonusGame"));
        Assert.True(Play.Shown("PrizeWheel"));
    }

    // Ann signs in on device A (the prompt of the second visit) and stays signed in on its next start, where saves
    // reach the cloud; on device B her EXP comes back from the cloud.
    [Fact]
    public void FacebookLoginAndCloudSaveOutliveTheRunAndTheDevice()
    {
        // An FBLoginPrompt count of 1 makes this the second visit, so the login prompt shows on
        // arrival. The first login pays 2500.
        Lobby(0, u => u.UpdateResource(new Resource { Name = "FBLoginPrompt", Count = 1 }));
        Play.Click("LoginButton");
        Play.Until(() => Play.Shown("GenericTextDialog"));
        Assert.Equal(40000 + 2500, Play.User.Credits);
        Assert.True(Play.User.IsFBUser);
        Assert.False(Play.Shown("FacebookButton"));
        Assert.StartsWith("You've successfully connected!", Play.Text("GenericTextDialog"));
        // A second login from the dialog pays nothing more.
        Play.Find<LobbyFullLogic>().LoginDialog.Show();
        Play.Click("LoginButton", 4);
        Assert.Equal(42500, Play.User.Credits);
        string a = Play.Data;
        // Reloading on the same data folder keeps the login, so the Facebook button is hidden and
        // the gift button shown.
        Play.Lobby(null, a);
        Assert.True(FB.IsLoggedIn);
        Assert.False(Play.Shown("FacebookButton"));
        Assert.True(Play.Shown("GiftButton"));
        Play.Run(1);
        Play.User.Exp = 1300;
        // Saves after the login reach the cloud. The 1300 experience is read back on the new
        // device folder after its login, giving Level 3.
        UserManager.Instance.Save(true);
        Play.Run(0.5f);
        Play.Lobby(() => SavePlayer("Ann"), a + "B");
        Play.Click("FacebookButton");
        Play.Click("LoginButton");
        Play.Until(() => Play.Shown("GenericTextDialog"));
        Assert.Equal(1300, Play.User.Exp);
        Assert.Equal(3, Play.User.Level.LevelNum);
        Assert.Equal(40000 + 5000 + 2500, Play.User.Credits);
    }

    /// <summary>
    /// Visits are counted in FBLoginPrompt. The prompt shows only when the count is already 1, the
    /// experiment is on and the user is not yet a Facebook user, and then the count becomes 2. A
    /// count of 0 becomes 1 without a prompt, and 2 stays 2. With the experiment off or a Facebook
    /// user, a count of 1 stays 1.
    /// </summary>
    [Theory]
    [InlineData(0, 1, false, false, 1)]
    [InlineData(1, 1, false, true, 2)]
    [InlineData(2, 1, false, false, 2)]
    [InlineData(1, 0, false, false, 1)]
    [InlineData(1, 1, true, false, 1)]
    public void LoginPromptShowsOnTheSecondLobbyVisitOnly(int before, int experiment, bool fbUser, bool shown, int after)
    {
        Lobby(0, u =>
        {
            u.UpdateResource(new Resource { Name = "FBLoginPrompt", Count = before });
            u.Experiments["FacebookLogin"] = experiment;
            u.IsFBUser = fbUser;
        });
        Assert.Equal(shown, Play.Shown("LoginDialog"));
        Assert.Equal(after, Play.User.GetResource("FBLoginPrompt").Count);
    }

    // Ann signs in through the gift button; Bob, on another device, sends her a gift she collects once on her next start.
    [Fact]
    public void GiftsGoFromTheFriendSelectorToTheFriendsInbox()
    {
        Lobby(0);
        // Events logged before this point are skipped, so exactly one new auth-success event is
        // required.
        int events = StatsManager.Instance.Events.Count;
        Play.Click("GiftButton");
        Assert.Contains("need to be logged into Facebook", Play.Text("GenericTextDialog"));
        Play.Click("ActionButton");
        Play.Click("CloseButton");
        Play.Click("GiftButton");
        Play.Click("ActionButton");
        Play.Click("LoginButton");
        // Waits for the success text rather than any generic dialog, since a dialog is already
        // open before the login.
        Play.Until(() => Play.Shown("GenericTextDialog") && Play.Text("GenericTextDialog").StartsWith("You've"));
        Assert.True(FB.IsLoggedIn);
        Assert.Single(StatsManager.Instance.Events.Skip(events), e => (string)e["Event"] == "FacebookAuthSuccess");
        Play.Click("ActionButton");
        Assert.False(Play.Shown("LoginDialog"));
        string a = Play.Data;
        Play.Lobby(() => SavePlayer("Bob"), a + "C");
        Play.Click("FacebookButton");
        Play.Click("LoginButton");
        Play.Until(() => Play.Shown("GenericTextDialog"));
        Play.Click("GiftButton");
        Assert.True(Play.Shown("MFSDialog"));
        // Three clicks on Ann select her, clear her and select her again, leaving one friend
        // selected.
        Play.Click("Ann");
        Play.Click("Ann");
        Play.Click("Ann");
        Assert.Equal("1 friends selected", Play.Text("SelectedText"));
        Play.Click("SendButton");
        Assert.False(Play.Shown("MFSDialog"));
        // Back on Ann's device folder, the badge counts Bob's gift. Opening it adds 1000 to her
        // 42500.
        Play.Lobby(null, a);
        Assert.Equal("1", Play.Text("GiftBadge"));
        Play.Click("GiftButton");
        Assert.Equal("Bob sent you 1000 credits! (1 waiting)", Play.Text("GiftText"));
        Play.Click("OpenButton");
        Assert.Equal(42500 + 1000, Play.User.Credits);
        Assert.Equal("0", Play.Text("GiftBadge"));
        Assert.Equal("No more gifts.", Play.Text("GiftText"));
        Assert.False(Play.Shown("OpenButton"));
        Play.Click("SendGiftsButton");
        Assert.True(Play.Shown("MFSDialog"));
        // On the next start the collected gift is gone, so the gift button opens the friend
        // selector straight away and the credits stay at 43500.
        Play.Lobby(null, a);
        Play.Click("GiftButton");
        Assert.True(Play.Shown("MFSDialog"));
        Assert.Equal(43500, Play.User.Credits);
    }
}
