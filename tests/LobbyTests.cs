/*
 * Drives the lobby through the host's own input, using clicks, key presses and runs of frames from
 * Play, and checks the screen, the player's credits and the scene loaded. Reopen reloads the lobby
 * on the same data folder, so a case can change the player or the files and then watch the lobby
 * start again. Disk writes a bundle configuration into the data folder, and Play.Serve places
 * files on the content server before the lobby asks for them. A new player starts each case with
 * 40,000 credits, and most credit assertions count from that.
 */
using System;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Two machines in lobby 1: Egypt, loaded locally, and Nile, loaded remotely at version 2,
    /// which is the version the downloaded cache path is checked under.
    /// </summary>
    const string Nile = "{\"FullLobby\":true,\"Lobbies\":[{\"Lobby\":1,\"Filename\":\"L\"}],\"Bundles\":[{\"Name\":\"Egypt\",\"Lobby\":1,\"LoadType\":\"Local\",\"Level\":1,\"Version\":1},"
        + "{\"Name\":\"Nile\",\"Lobby\":1,\"LoadType\":\"Remote\",\"Level\":1,\"Version\":2}]}";

    /// <summary>
    /// Unlike Play.Lobby, which starts in a new data folder, this reloads through LobbyLoader with
    /// the same data and runs 1.5 seconds, long enough to reach the lobby again.
    /// </summary>
    static void Reopen() { Application.LoadLevel("LobbyLoader"); Play.Run(1.5f); }

    static void Disk(string json) { File.WriteAllText(Path.Combine(Play.Data, "Bundles.bytes"), json); }

    /// <summary>
    /// Overwrites the machine's XP resource; an XP of 1 is enough to unlock a machine, as the
    /// unlock case shows.
    /// </summary>
    static void Xp(string machine, double xp) { Play.User.Resources[machine + "_XP"] = new Resource { Name = machine + "_XP", Count = xp }; }

    static void Press(KeyCode key) { EngineHost.PressKey(key); Play.Run(0.1f); }

    static LobbyFullCard Card(string machine)
    {
        // Only active cards count, so the machine must be on the page now showing, or First
        // throws.
        return UnityEngine.Object.FindObjectsOfType<LobbyFullCard>().First(c => c.gameObject.activeInHierarchy && c.Bundle.Name == machine);
    }

    /// <summary>
    /// wait is how long frames run after the click, so a case can look at the screen
    /// mid-transition.
    /// </summary>
    static void Choose(string machine, float wait = 0.1f) { Card(machine).GetComponent<tk2dUIItem>().SimulateClick(); Play.Run(wait); }

    static int Spins() { return Engine.Machine.LobbyWheelMachine.GetNumberOfSpins(Play.User); }

    [Fact]
    public void LobbyShowsSortedCardsCreditsAndLevel()
    {
        Play.Lobby();
        // Pirates with 600 XP must sort ahead of Egypt with 3, and both ahead of TempleGates; the
        // remaining cards follow by lobby number, highest first.
        Xp("Pirates", 600);
        Xp("Egypt", 3);
        Reopen();
        Assert.Equal(new[] { "Pirates", "Egypt", "TempleGates" }, LobbyPage.Bundles.Take(3).Select(b => b.Name));
        int[] rest = LobbyPage.Bundles.Skip(3).Select(b => b.Lobby).ToArray();
        Assert.Equal(rest.OrderByDescending(l => l), rest);
        Assert.Equal("Level 1", Play.Text("PlayerLevelText"));
        Assert.Equal("40,000.00", Play.Text("CreditView"));
        // Exactly one looping, playing audio source is expected, and it plays the "Lobby" clip.
        Assert.Equal("Lobby", SlotsAudioManager.Instance.GetComponents<AudioSource>().Single(a => a.isPlaying && a.loop).clip.name);
        Assert.Contains("<Pirates>", Play.Screen());
    }

    [Fact]
    public void DueIncentivesAreCollectedOnOpening()
    {
        Play.Lobby();
        // A plain incentive, due an hour ago, that grants 5000 credits.
        Play.User.PendingIncentives.Add(new Incentive { TargetTime = DateTime.UtcNow.AddHours(-1), ExpireTime = DateTime.UtcNow.AddHours(1),
            Reward = new System.Collections.Generic.List<Resource> { new Resource { Name = "Credits", Count = 5000 } } });
        // Events are counted first so that only those logged by the reopening are searched.
        int events = StatsManager.Instance.Events.Count;
        Reopen();
        // 40,000 plus the 5000 reward.
        Assert.Equal(45000, Play.User.Credits);
        Assert.DoesNotContain(Play.User.PendingIncentives, i => i.GetType() == typeof(Incentive));
        Assert.Contains(StatsManager.Instance.Events.Skip(events), e => (string)e["Event"] == "Incentives_ReceivedCredits");
    }

    [Fact]
    public void NetworkUpdatesReplaceMachineListAndRunUserModOnce()
    {
        // The served configuration replaces the machine list, is written to the data folder, and
        // gives the new remote machine 1 XP.
        Play.Lobby(() => Play.Serve("Content/1.0.0/Bundles.bytes", Nile));
        Assert.Equal(new[] { "Egypt", "Nile" }, Play.User.LastBundleConfig.Bundles.Select(b => b.Name));
        Assert.Equal(Nile, File.ReadAllText(Path.Combine(Play.Data, "Bundles.bytes")));
        Assert.Equal(1, Play.User.GetResource("Nile_XP").Count);
        // The user modification, version 3, must show its message once and grant 5000 credits only
        // once: after OK and another reopen, neither the notice nor more credits appear.
        Play.Serve("Users/" + Play.User.UserID + "/UserMod.bytes", "{\"Version\":3,\"Message\":\"Sorry\",\"Resources\":[{\"Name\":\"Credits\",\"Count\":5000}]}");
        Reopen();
        Assert.Equal("Sorry", Play.Text("ModNotif"));
        Assert.True(Play.Shown("ModalBG"));
        Assert.Equal(45000, Play.User.Credits);
        Play.Click("OKButton");
        Assert.False(Play.Shown("ModNotif") || Play.Shown("ModalBG"));
        Reopen();
        Assert.False(Play.Shown("ModNotif"));
        Assert.Equal(45000, Play.User.Credits);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{broken")]
    public void MissingOrBadNetworkFilesChangeNothing(string text)
    {
        Play.Lobby(() => { if (text != null) Play.Serve("Content/1.0.0/Bundles.bytes", text); });
        if (text != null) Play.Serve("Users/" + Play.User.UserID + "/UserMod.bytes", text);
        Reopen();
        // The built-in list of 10 bundles stays, nothing is written to disk, no notice shows and
        // credits stay at 40,000.
        Assert.Equal(10, Play.User.LastBundleConfig.Bundles.Count);
        Assert.False(File.Exists(Path.Combine(Play.Data, "Bundles.bytes")));
        Assert.False(Play.Shown("ModNotif"));
        Assert.Equal(40000, Play.User.Credits);
    }

    [Theory]
    [InlineData(true, true, true)]
    [InlineData(true, false, false)]
    [InlineData(false, false, false)]
    public void LobbyLoaderLoadsPlainLobbyWithItsBackground(bool remote, bool served, bool background)
    {
        float progress = 0;
        Play.Start("PreLobby", () =>
        {
            Disk("{\"Lobbies\":[{\"Lobby\":1,\"IsRemote\":" + (remote ? "true" : "false") + ",\"Filename\":\"BG.unity3d\"}],"
                + "\"Bundles\":[{\"Name\":\"Egypt\",\"Lobby\":1,\"LoadType\":\"Local\",\"Level\":1}]}");
            if (served) Play.Serve("Content/1.0.0/BG.unity3d", "x");
            // The loader is gone once Lobby1 loads, so its progress is sampled every frame while
            // it exists, keeping the highest value.
            EngineHost.OnFrame += () =>
            {
                LobbyLoaderLogic loader = Play.Find<LobbyLoaderLogic>();
                if (loader != null) progress = Math.Max(progress, loader.ProgressBar.Value);
            };
        });
        Play.Run(1);
        Assert.Equal("Lobby1", EngineHost.LoadedLevel);
        Assert.Equal("1", Play.Text("Numbers"));
        Assert.Equal(background, Play.Shown("BG(Clone)"));
        // The full bar is required only for the remote row.
        Assert.True(!remote || progress == 1f);
    }

    [Fact]
    public void PagesSlideThroughTheMachines()
    {
        Play.Lobby();
        Assert.False(Play.Shown("PrevPageButton"));
        int played = AudioSource.Played.Count;
        // A wait of 0 catches the cards mid-slide, away from their Origin; the 1.2 seconds after
        // the next click is enough for them to settle.
        Play.Click("NextPageButton", 0);
        LobbyFullCard dragon = Card("Dragon");
        Assert.NotEqual(dragon.Origin, dragon.transform.localPosition);
        Play.Click("PrevPageButton", 1.2f);
        Assert.Equal(dragon.Origin, dragon.transform.localPosition);
        Assert.Contains("<Pirates>", Play.Screen());
        Assert.DoesNotContain("<Egypt>", Play.Screen());
        Assert.False(Play.Shown("NextPageButton"));
        // Only sounds played after the first click are searched for the slide sound.
        Assert.Contains("CardSlide", AudioSource.Played.Skip(played));
        Play.Click("PrevPageButton", 1);
        Assert.Contains("<Egypt>", Play.Screen());
        Assert.DoesNotContain("<Pirates>", Play.Screen());
    }

    [Fact]
    public void CollectAllGrantsMachineBonusesAndRestartsTheTimer()
    {
        Play.Lobby();
        // With Jungle at 1000 XP, collecting all must show +3000, spawn 16 doobers and grant 3000
        // credits over two seconds, reaching 43,000.
        Xp("Jungle", 1000);
        Reopen();
        Play.Click("Button", 0);
        Assert.Equal("+3000", Play.Text("FlyupTextPrefab(Clone)"));
        Assert.Equal(13 + 3, EngineHost.AllObjects.Count(g => g.name == "DooberPrefab(Clone)"));
        Play.Run(2);
        Assert.Equal(43000, Play.User.Credits);
        Assert.Equal("3 Spins", Play.Text("BonusGameButtonText"));
        // The timer restarts at four hours, already a few seconds down.
        Assert.StartsWith("3:59:5", Play.Text("CreditButtonText"));
        Assert.Single(Play.User.PendingIncentives.OfType<DailyBonusCollectIncentive>());
        // A second click at once grants nothing, because the timer is running.
        Play.Click("Button");
        Assert.Equal(43000, Play.User.Credits);
    }

    [Theory]
    [InlineData(3, 0, 0)]
    [InlineData(9, 2, 1000)]
    [InlineData(100, 3, 1000)]
    public void DailyBonusGivesASpinPerFourHoursAwayUpToThree(int hoursAway, int spins, int credits)
    {
        Play.Lobby();
        // Local time, unlike the UTC times that incentives use.
        Play.User.LastCollection = DateTime.Now.AddHours(-hoursAway);
        Play.Click("Button", 2);
        Assert.Equal(spins, Spins());
        Assert.Equal(40000 + credits, Play.User.Credits);
    }

    [Theory]
    [InlineData("Egypt", false)]
    [InlineData("Diamonds", true)]
    public void UnlockedMachineLoadsSlotAndLockedOneShowsHelp(string machine, bool highRoller)
    {
        Play.Lobby();
        // Marking the bonus as just collected keeps the choice below from collecting it first.
        Play.User.LastCollection = DateTime.Now;
        // A locked machine opens the help dialog and stays in the lobby.
        Choose("Space");
        Assert.True(Play.Shown("HelpUnlockDialog"));
        Assert.Equal("LobbyFull", EngineHost.LoadedLevel);
        Xp(machine, 1);
        Choose(machine);
        Assert.Equal("Slot", EngineHost.LoadedLevel);
        LoadTarget target = Play.Find<LoadTarget>();
        Assert.Equal(machine, target.MachineName);
        Assert.Equal("Local", target.LoadType);
        Assert.Equal(highRoller, target.IsHighRoller);
        // The high roller machine Diamonds must load with rarity 4, and Egypt with 1.
        Assert.Equal(highRoller ? 4 : 1, target.Rarity);
    }

    [Fact]
    public void ChoosingWithBonusReadyCollectsItFirst()
    {
        Play.Lobby();
        // With the bonus ready, choosing a machine first collects 1000 credits and stays in the
        // lobby for at least a second; the slot loads within another 1.5 seconds.
        Choose("Egypt", 1);
        Assert.Equal("LobbyFull", EngineHost.LoadedLevel);
        Assert.Equal(41000, Play.User.Credits);
        Play.Run(1.5f);
        Assert.Equal("Slot", EngineHost.LoadedLevel);
    }

    [Fact]
    public void RemoteMachineDownloadsWithProgressThenLoadsSlot()
    {
        Play.Lobby(() => Disk(Nile));
        Play.User.LastCollection = DateTime.Now;
        // The served bytes are Egypt's machine configuration under Nile's bundle name, so the
        // downloaded machine can load.
        Play.Serve("Content/1.0.0/NileMachine.unity3d", File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, "Machines/Egypt/EgyptConfig.json")));
        LobbyFullCard card = Card("Nile");
        Choose("Nile", 0);
        // Checked at once, with no frames run after the click, while the download is still in
        // progress.
        Assert.True(card.IsRemoteDownloading());
        Assert.True(card.DownloadProgressBar.gameObject.activeSelf);
        Play.Run(0.5f);
        Assert.Equal("Slot", EngineHost.LoadedLevel);
        Assert.Equal("Remote", Play.Find<LoadTarget>().LoadType);
        Assert.True(File.Exists(AssetBundleLoader.GetCachePath("NileMachine", 2)));
    }

    [Fact]
    public void RemoteMachineNotDownloadedShowsNetworkIssuesBackToLobby()
    {
        Play.Lobby(() => Disk(Nile));
        Play.User.LastCollection = DateTime.Now;
        // Nothing is served for Nile, so the slot loads and then shows the network dialog, whose
        // OK returns to the lobby.
        Choose("Nile", 0.5f);
        Assert.Equal("Slot", EngineHost.LoadedLevel);
        Assert.True(Play.Shown("NetworkIssuesDialog"));
        Play.Click("OKButton", 1.5f);
        Assert.Equal("LobbyFull", EngineHost.LoadedLevel);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MoreCreditsBuysOnlyWhenTheStorePays(bool pays)
    {
        Play.Lobby();
        bool completed = false;
        Play.Click("MoreCreditsButton");
        Assert.True(Play.Shown("ModalBG"));
        PurchaseButton[] rows = UnityEngine.Object.FindObjectsOfType<PurchaseButton>();
        // Six packages are expected, with one already selected before any click.
        Assert.Equal(6, rows.Length);
        Assert.Single(rows, r => r.Selected);
        Play.Find<PurchaseDialog>().OnPurchaseComplete += (s, e) => completed = true;
        Play.Click("ButtonPrefab(Clone)#2");
        Assert.Single(rows, r => r.Selected && r.ID.EndsWith("2500000_4999"));
        // Restart sets TestPays to false, so only the paying row completes the purchase.
        if (pays) AppStore.TestPays = true;
        Play.Click("BuyButton");
        Assert.Equal(pays, completed);
        // 40,000 plus the 2,500,000 package.
        Assert.Equal(pays ? 2540000 : 40000, Play.User.Credits);
        Assert.Contains(pays ? "2,500,000 credits were added" : "No credits were added", Play.Text("MessageText"));
        Play.Click("CloseButton");
        Assert.False(Play.Shown("PurchaseDialog") || Play.Shown("ModalBG"));
    }

    [Fact]
    public void ActiveSaleShowsItsDialogAndTimerAndSellsItsPackages()
    {
        Play.Lobby();
        Play.User.Experiments["Sale40Off1"] = 1;
        // 1300 XP brings the player to level 3, which the sale requires, before the lobby is
        // reopened.
        Play.User.Exp = 1300;
        Play.User.CheckLevelUp(false);
        Reopen();
        Assert.Equal("40% OFF", Play.Text("DiscountText"));
        Assert.StartsWith("0:59:5", Play.Text("SaleTimer"));
        Assert.Single(Play.User.PendingIncentives.OfType<SaleIncentive>());
        Play.Click("BuyButton");
        Assert.False(Play.Shown("DiscountText"));
        // Buying from the sale dialog closes it and opens a store of three packages; the sale
        // button brings the dialog back.
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<PurchaseButton>().Length);
        Play.Click("SaleButton");
        Assert.True(Play.Shown("DiscountText"));
    }

    [Fact]
    public void EscapeQuitsOnlyWhileTheLobbyShows()
    {
        Play.Lobby();
        Play.Click("BonusGameButton", 1);
        // In the bonus game, Escape must not quit; only back in the lobby does it request a quit.
        Press(KeyCode.Escape);
        Assert.False(EngineHost.QuitRequested);
        Play.Click("BackToLobbyButton", 2);
        Press(KeyCode.Escape);
        Assert.True(EngineHost.QuitRequested);
    }
}
