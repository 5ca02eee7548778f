/*
 * Drives the Egypt slot scene end to end, through the Play harness, and checks credits,
 * experience, dialogs and saved files after each scripted action. The Slot helper writes a small
 * machine config into the asset-bundle cache, so that the loaded scene plays it. It then applies
 * any per-test user setup from the lobby before loading the level. Sticky places fixed or melting
 * symbol buffs on chosen reels before the load. Board reads the shown symbols back in child order.
 * Most tests assume the 100 bet, which is the first bet in the written config.
 */
using System;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class SlotTests
{
    static UILogic UI => Play.Find<UILogic>();
    static User U => Play.User;

    // Egypt from the lobby on a cached remote config ("A,B,A": a symbol a reel, one row and line).
    static void Slot(Action<User> setup = null, string reels = "A,B,A", bool pick = false, int scatters = 3)
    {
        Play.Lobby();
        if (setup != null) setup(U);
        var target = new GameObject("LoadTarget").AddComponent<LoadTarget>();
        target.MachineName = "Egypt";
        target.Rarity = 1;
        target.LoadType = "Remote";
        // The cache path for bundle "EgyptMachine" at rarity 1 is the file the Remote load reads.
        // Writing it here means the scene gets this config instead of the shipped one.
        string file = AssetBundleLoader.GetCachePath("EgyptMachine", 1);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "{'Name':'Egypt','StickyClearPattern':'Transition','Rows':1,'Wild':'W','Reels':[['"
            + reels.Replace(",", "'],['") + "']],'Paylines':[[0,0,0]],'Paytable':{'A':[0,0,5],'B':[0,0,10],'C':[0,0,25],'W':[0,2,50]},"
            + "'FreeSpinSymbol':'S','FreeSpinCount':" + scatters + ",'FreeSpins':2,'PickTransition':" + (pick ? "true" : "false")
            + ",'PickSpins':[4],'Bets':[{'Amount':100,'Level':1},{'Amount':200,'Level':1},{'Amount':1000,'Level':4}]}");
        Application.LoadLevel("Slot");
        Play.Run(0.2f);
    }

    /// <summary>
    /// A positive melt adds a MeltingStickySymbolBuff that lasts melt spins. Zero adds a
    /// StickySymbolBuff with no spin count. Either way one buff is added per listed reel.
    /// </summary>
    static void Sticky(User u, string symbol, int melt, params int[] reels) => Array.ForEach(reels, reel =>
        u.BuffManager.Buffs.Add(melt > 0 ? new MeltingStickySymbolBuff { Reel = reel, Symbol = symbol, Spins = melt } : new StickySymbolBuff { Reel = reel, Symbol = symbol }));

    /// <summary>
    /// Symbols come out reel by reel in the order of the SymbolView children, so a three-reel,
    /// one-row machine reads like "A,B,A".
    /// </summary>
    static string Board() => string.Join(",", Play.Find<SlotView>().GetComponentsInChildren<SymbolView>().Select(v => v.Symbol));

    /// <summary>
    /// Uses the shipped Egypt config loaded from the lobby, not the cached one, so the board is
    /// random and the checks are structural.
    /// </summary>
    [Fact]
    public void SpinFromLobbyTakesBetPaysWinAndGrantsExp()
    {
        Play.Lobby();
        Play.Click("LobbyCardPrefab(Clone)", 3);
        Assert.Equal("Slot", EngineHost.LoadedLevel);
        Assert.False(Play.Shown("WatchToEarnButton"));
        double before = U.Credits;
        // Both spins alike the opening board (stops 0): 1 in 24^10.
        string opening = Board();
        Play.Click("SpinButton");
        Play.Click("BetAddButton");
        Assert.Equal("100", Play.Text("BetDisplay"));
        // The press on BetAddButton comes during the spin, and the display still reads 100. The
        // bet is not raised mid-spin.
        Play.Run(9);
        // Free spins, if won, add to the win counter.
        for (int t = 0; t < 600 && UI.SpinButtonArt.CurrentSpriteName != "slotmachine_button_spin"; t++) Play.Run(1);
        // Adding the 100 bet back to the net credit change gives the total won, and that total
        // must match the win counter.
        Assert.Equal(Util.CreditFormat(U.Credits - before + 100), Play.Text("WinDisplay"));
        // Each reel stops at one stop of its strip.
        var config = new SlotConfig(new MemoryStream((Resources.Load("Machines/Egypt/EgyptConfig") as TextAsset).bytes));
        // The shown symbols are reel-major: reel r occupies indexes r*3 to r*3+2.
        var shown = Board().Split(',');
        for (int r = 0; r < 5; r++)
        {
            var strip = config.Reels[r];
            // Some start stop s must give the three shown symbols as strip[s], strip[s+1],
            // strip[s+2], wrapping by the strip length. For a 24-stop strip, s = 23 checks stops
            // 23, 0 and 1.
            Assert.Contains(Enumerable.Range(0, strip.Count), s => Enumerable.Range(0, 3).All(i => strip[(s + i) % strip.Count] == shown[r * 3 + i]));
        }
        Assert.Equal(100, U.Exp);
        // Mini.dat holds the current credits and the experience, joined by a comma.
        Assert.Equal(U.Credits + ",100", File.ReadAllText(Path.Combine(Play.Data, "Mini.dat")));
        Assert.Equal("100", Play.Text("LevelDisplay"));
        Assert.Equal(101, U.GetResource("Egypt_XP").Count);
        // The machine level bar is 100 of 499 full, checked to 3 decimal places.
        Assert.Equal(100f / 499, Play.Find<MachineLevelUI>().LevelBar.ClipRect.width, 3);
        Play.Click("SpinButton", 2);
        // This fails only if the earlier spin and this one both left the opening board.
        Assert.True(string.Join(",", shown) != opening || Board() != opening);
    }

    /// <summary>
    /// Each line pays the paytable count times the 100 bet, with W standing in for other symbols.
    /// W,A,A counts as three A: 5 × 100 = 500. W,W,S pays two W: 2 × 100 = 200. A,W,B pays nothing,
    /// and B,B,B pays 10 × 100 = 1000, which is also shown as a big win.
    /// </summary>
    [Theory]
    [InlineData("W,A,A", 500, null)]
    [InlineData("W,W,S", 200, null)]
    [InlineData("A,W,B", 0, null)]
    [InlineData("B,B,B", 1000, "BIG WIN!")]
    public void WinsArePaidByLinesAndShownByTheirSize(string reels, double pay, string bigWin)
    {
        Slot(null, reels);
        double before = U.Credits;
        Play.Click("SpinButton", 1.5f);
        Assert.Equal(before - 100 + pay, U.Credits);
        Assert.Equal(bigWin, Play.Shown("BigWin") ? Play.Text("BigWin") : null);
        // Double or nothing is offered only after a paying spin.
        Assert.Equal(pay > 0, Play.Shown("DoubleOrNothingButton"));
        Play.Run(4.5f);
        // The win counter reaches the full pay only after the counting has had 4.5 more seconds.
        Assert.Equal(Util.CreditFormat(pay), Play.Text("WinDisplay"));
    }

    [Theory]
    [InlineData(100, false)]
    [InlineData(99, true)]
    public void WithoutCreditsForTheBetTheOutOfCreditsDialogShows(double credits, bool dialog)
    {
        Slot(u => u.Credits = credits);
        Play.Click("SpinButton", 2);
        Assert.Equal(dialog, Play.Shown("OutOfCreditsDialog"));
        // 100 credits exactly cover the 100 bet and are spent. With 99 the spin is refused, the
        // dialog opens and the credits are untouched.
        Assert.Equal(dialog ? credits : credits - 100, U.Credits);
        if (!dialog) return;
        Play.Click("CloseButton");
        Assert.Equal(ModalMode.Off, UI.Modal);
    }

    [Theory]
    [InlineData(false, false, "PurchaseDialog")]
    [InlineData(false, true, "SaleDialog(Clone)")]
    [InlineData(true, false, "PurchaseDialog")]
    [InlineData(true, true, "SaleDialog(Clone)")]
    public void BuyingOpensTheSaleWhenOneIsOn(bool fromMenu, bool sale, string dialog)
    {
        // With 0 credits the spin opens the out-of-credits dialog, whose BuyButton is the way in.
        // With 1000 credits the menu's PurchaseButton is used. The Sale40Off1 experiment alone
        // decides which purchase dialog opens.
        Slot(u => { u.Credits = fromMenu ? 1000 : 0; u.LevelNum = 3; u.Experiments["Sale40Off1"] = sale ? 1 : 0; });
        Assert.Equal(sale, Play.Shown("SaleHUDButton"));
        Play.Click(fromMenu ? "MenuButton" : "SpinButton");
        Play.Click(fromMenu ? "PurchaseButton" : "BuyButton");
        Assert.True(Play.Shown(dialog));
    }

    [Fact]
    public void BetMovesWithinTheBetsOfThePlayersLevel()
    {
        // A saved bet of 50000 is out of range at level 1, so it is shown as 200, the highest
        // level-1 bet in the config. Adding stays at 200 and subtracting stops at 100.
        Slot(u => { u.LevelNum = 1; u.BetAmount = 50000; });
        Assert.Equal("200", Play.Text("BetDisplay"));
        Play.Click("BetAddButton");
        Assert.Equal("200", Play.Text("BetDisplay"));
        for (int i = 0; i < 3; i++) Play.Click("BetSubtractButton");
        Assert.Equal("100", Play.Text("BetDisplay"));
        Assert.Equal(100, U.BetAmount);
    }

    /// <summary>
    /// CheckLevelUp sets the starting level from the given experience, and the spin's 100
    /// experience then crosses the next level. For example, 350 + 100 leads to Level 2.
    /// </summary>
    [Theory]
    [InlineData(350, "Level 2", "levelup_imageCredits", false)]
    [InlineData(2550, "Level 4", "levelup_imageMaxbet", true)]
    [InlineData(10900, "Level 8", "levelup_imageCredits", true)]
    public void LevelUpShowsItsRewardToasterAndBetReminder(double exp, string level, string image, bool reminder)
    {
        Slot(u => { u.Exp = exp; u.CheckLevelUp(false); });
        Play.Click("SpinButton", 2);
        var dialog = Play.Find<LevelUpDialog>();
        Assert.Equal(level, dialog.LevelText.text);
        Assert.Equal(image, dialog.RewardImage.CurrentSpriteName);
        // The level-up toaster on screen carries the same level text as the dialog.
        Assert.Contains("DescriptionText \"" + level + "\"", Play.Screen());
        Play.Click("OKButton");
        Assert.Equal(reminder, Play.Shown("BetReminderDialog"));
    }

    [Fact]
    public void LevelUpGoToMachineJumpsToTheMachineUnlocked()
    {
        // 1250 plus the spin's experience reaches the level whose Go to Machine button loads
        // Pirates in the same Slot scene.
        Slot(u => { u.Exp = 1250; u.CheckLevelUp(false); });
        Play.Click("SpinButton", 2);
        Play.Click("GotoMachineButton", 0.5f);
        Assert.Equal("Pirates", Play.Find<LoadTarget>().MachineName);
        Assert.Equal("Slot", EngineHost.LoadedLevel);
        Assert.Contains("<Parrot>", Play.Screen());
    }

    [Fact]
    public void LevelUpWithWheelSpinsGoesToTheLobbysWheel()
    {
        // Without CheckLevelUp, the level up from this spin grants one wheel spin. The spin button
        // then leaves for the lobby's prize wheel rather than spinning the slot.
        Slot(u => u.Exp = 350);
        Play.Click("SpinButton", 2);
        Play.Click("OKButton");
        Assert.Equal("1", Play.Text("SpinText"));
        Play.Click("SpinButton", 2);
        Assert.Equal("LobbyFull", EngineHost.LoadedLevel);
        Assert.True(Play.Shown("PrizeWheel"));
    }

    [Fact]
    public void MachineLevelUpGrantsTheMachinesBonus()
    {
        // 449 machine XP plus this spin's 100 crosses machine level 2, which pays a 1000 bonus on
        // top of the spent 100 bet.
        Slot(u => u.UpdateResource(new Resource { Name = "Egypt_XP", Count = 449 }));
        double before = U.Credits;
        Play.Click("SpinButton", 2);
        Assert.Equal("2", Play.Text("MachineLevelText"));
        Assert.Equal("1,000", Play.Text("LevelUpBonusText"));
        Assert.Equal(before - 100 + 1000, U.Credits);
        Assert.Contains("Machine Level 2!", Play.Screen());
        // Closing the first dialog opens a second one for level 3. The second OK must then leave
        // no modal open.
        UI.MachineLevelUpDialog.OnClose += () => UI.ShowMachineLevelUpDialog("Egypt", 3, 2000, 2000);
        Play.Click("OkButton");
        Assert.Equal("3", Play.Text("MachineLevelText"));
        Play.Click("OkButton");
        Assert.Equal(ModalMode.Off, UI.Modal);
    }

    [Fact]
    public void MachineLevelUpWaitsForThePlayersLevelUpDialogs()
    {
        // The player level up and the machine level up come from the same spin. The machine dialog
        // appears only after the player's OK and Ok dialogs are closed, and then it holds the
        // modal.
        Slot(u => { u.Exp = 350; u.UpdateResource(new Resource { Name = "Egypt_XP", Count = 449 }); });
        Play.Click("SpinButton", 2);
        Play.Click("OKButton");
        Assert.False(Play.Shown("MachineLevelUpDialog"));
        Play.Click("OkButton");
        Assert.True(Play.Shown("MachineLevelUpDialog"));
        Assert.Equal(ModalMode.Dialog, UI.Modal);
    }

    [Fact]
    public void ReachingAHighRollerLevelOffersAJumpThere()
    {
        // 122400 plus the spin reaches a high-roller level. After both level dialogs close, the
        // offer's action button loads Diamonds as a high-roller machine.
        Slot(u => { u.Exp = 122400; u.CheckLevelUp(false); });
        Play.Click("SpinButton", 2);
        Play.Click("OKButton");
        Play.Click("OkButton");
        Assert.Contains("High Roller", Play.Text("GenericTextDialog"));
        Play.Click("ActionButton", 0.5f);
        Assert.True(Play.Find<LoadTarget>().IsHighRoller);
        Assert.Equal("Diamonds", Play.Find<LoadTarget>().MachineName);
    }

    [Fact]
    public void FreeSpinsRunByThemselvesAndAddUp()
    {
        // Melting sticky S on all three reels makes the first paid spin show S,S,S, which meets
        // the 3-scatter trigger and wins 2 free spins. The buffs then melt and the A,A,A strips
        // return. The two free spins pay 2 × 500 = 1000. Experience stays at 100, from the paid
        // spin alone.
        Slot(u => Sticky(u, "S", 1, 0, 1, 2), "A,A,A");
        double before = U.Credits;
        Play.Click("SpinButton", 2.5f);
        Assert.Equal("slotmachine_button_freespin", UI.SpinButtonArt.CurrentSpriteName);
        Assert.Equal("2", Play.Text("SpinButtonText"));
        Play.Click("SpinButton", 9.5f);
        Assert.Equal("You won 1,000 credits!", Play.Text("FreeSpinSummaryDialog"));
        Assert.Equal(before - 100 + 1000, U.Credits);
        Assert.Equal(100, U.Exp);
        Play.Run(3);
        Assert.Equal("slotmachine_button_spin", UI.SpinButtonArt.CurrentSpriteName);
        Play.Click("SpinButton", 2);
        // A following paid spin of A,A,A costs 100 and pays 500: before − 200 + 1500.
        Assert.Equal(before - 200 + 1500, U.Credits);
    }

    [Theory]
    [InlineData("A,A,A", 2, 1500)]
    [InlineData("A,B,A", 1, 0)]
    public void FreeSpinsTakeNoBetAndAddRetriggeredSpins(string reels, int melt, double total)
    {
        // With a 2-spin melt the first free spin still shows S,S,S and adds more spins. Three
        // A,A,A spins then pay 1500, and the paid spin leaves the 100 credits at zero beforehand.
        // With a 1-spin melt on A,B,A the free spins pay 0, so the player ends with no credits and
        // the out-of-credits dialog.
        Slot(u => { u.Credits = 100; Sticky(u, "S", melt, 0, 1, 2); }, reels);
        Play.Click("SpinButton", 25);
        Assert.Equal(total, U.GetResource("Egypt_Freespin_Result").Count);
        Assert.Equal(total, U.Credits);
        Assert.Equal(total == 0, Play.Shown("OutOfCreditsDialog"));
    }

    [Fact]
    public void FreeSpinsWonWithAWinOfferNoDoubleOrNothing()
    {
        // One scatter is enough here, so W,W,S both pays two wilds and wins free spins. Even with
        // that win, the double-or-nothing offer is withheld both at the trigger and after the free
        // spins end.
        Slot(u => { Sticky(u, "S", 1, 2); u.UpdateResource(new Resource { Name = "RateAppShown", Count = 1 }); }, "W,W,W", scatters: 1);
        Play.Click("SpinButton", 5);
        Assert.Equal("2", Play.Text("SpinButtonText"));
        Assert.False(Play.Shown("DoubleOrNothingButton"));
        Play.Run(30);
        Assert.Equal("slotmachine_button_spin", UI.SpinButtonArt.CurrentSpriteName);
        Assert.False(Play.Shown("DoubleOrNothingButton"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PickTransitionSetsTheFreeSpinsAtTheConfirmAfterThePick(bool confirm)
    {
        // With the pick transition on, the spin count is not set at the trigger. The player picks
        // an option, which shows the config's single pick value of 4, and the count is applied
        // only when the dialog is confirmed or closes by itself.
        Slot(u => Sticky(u, "S", 1, 0, 1, 2), "A,A,A", pick: true);
        Assert.False(Play.Shown("TransitionConfirmButton"));
        Play.Click("SpinButton", 2.5f);
        Play.Click("TransitionConfirmButton");
        Play.Click("OptionButtons1");
        Assert.Equal("4", Play.Text("OptionButtons1"));
        if (confirm) Play.Click("TransitionConfirmButton");
        else Play.Run(3.5f);
        Assert.False(Play.Shown("TransitionDialog"));
        Assert.Equal("4", Play.Text("SpinButtonText"));
        Play.Run(3.5f);
        // One free spin after the transition uses one of the 4 picked spins.
        Assert.Equal("3", Play.Text("SpinButtonText"));
    }

    [Fact]
    public void FreeSpinsWaitForTheQuestCompleteDialog()
    {
        // A stored free-spin result of 2500 already meets the Egypt free-spin quest, so viewing
        // quests brings up its complete dialog. The free-spin count stays at 2 until Collect is
        // pressed.
        Slot(u => { u.UpdateResource(new Resource { Name = "Egypt_Freespin_Result", Count = 2500 }); Sticky(u, "S", 1, 0, 1, 2); }, "A,A,A");
        Play.Click("SpinButton", 2.5f);
        Play.Click("QuestsButton");
        Play.Click("CloseButton", 5);
        Assert.True(Play.Shown("QuestCompleteDialog"));
        Assert.Equal("2", Play.Text("SpinButtonText"));
        Play.Click("CollectButton", 1);
        Assert.Equal("1", Play.Text("SpinButtonText"));
    }

    // Held a second, the spin button spins on by itself with the auto art until a press or the credits end it.
    [Fact]
    public void HoldingSpinAutoSpinsUntilAPressOrOutOfCredits()
    {
        Slot(u => { u.Credits = 400; u.Exp = 400; u.CheckLevelUp(false); });
        // The press is held 1.2 seconds, past the one-second hold, before release. Auto spinning
        // then starts on the A,B,A board, which never pays.
        Program.Click("SpinButton", true);
        Play.Run(1.2f);
        Program.Click("SpinButton", false);
        Assert.Equal("slotmachine_button_spin_auto", UI.SpinButtonArt.CurrentSpriteName);
        Play.Run(3.5f);
        // 3.5 seconds of auto spin cost two 100 bets: 400 → 200.
        Assert.Equal(200, U.Credits);
        Play.Click("SpinButton", 5);
        // The stopping press only ends auto spin and takes no new bet.
        Assert.Equal(200, U.Credits);
        Assert.Equal("slotmachine_button_spin", UI.SpinButtonArt.CurrentSpriteName);
        Program.Click("SpinButton", true);
        Play.Run(20);
        // The second auto run spends the last 200 and is ended by the out-of-credits dialog, which
        // also restores the normal art.
        Assert.Equal(0, U.Credits);
        Assert.True(Play.Shown("OutOfCreditsDialog"));
        Assert.Equal("slotmachine_button_spin", UI.SpinButtonArt.CurrentSpriteName);
    }

    [Fact]
    public void FreeSpinsEndClearsStickySymbols()
    {
        // Reels 0 and 1 carry permanent sticky S, and reel 2 carries one that melts after a spin.
        // The S,S,S board triggers free spins, and their end clears even the permanent buffs,
        // leaving the A,A,A strips.
        Slot(u => { Sticky(u, "S", 0, 0, 1); Sticky(u, "S", 1, 2); }, "A,A,A");
        Assert.Equal("S,S,S", Board());
        Play.Click("SpinButton", 12);
        Assert.Equal("A,A,A", Board());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DoubleOrNothingStakesTheWinUnlessAMeltingStickyIsOn(bool melting)
    {
        // 40 coin flips miss a side 1 in 2^39.
        int seen = 0;
        // seen gathers bit 1 for a loss and bit 2 for a win. The loop stops once both are seen (3)
        // or after 40 tries.
        for (int i = 0; i < 40 && seen < 3; i++)
        {
            Slot(u => { if (melting) Sticky(u, "A", 5, 0); }, "A,A,A");
            double before = U.Credits;
            Play.Click("SpinButton", 5);
            // A melting sticky on reel 0 withholds the offer, so that case ends after one try.
            Assert.Equal(!melting, Play.Shown("DoubleOrNothingButton"));
            if (melting) return;
            Play.Click("DoubleOrNothingButton");
            bool won = U.Credits > before;
            seen |= won ? 2 : 1;
            // The A,A,A win of 500 is doubled to 1000 or lost. The net credit change is therefore
            // +900 or −100.
            Assert.Equal(before - 100 + (won ? 1000 : 0), U.Credits);
            Assert.Equal(won ? "DOUBLE!" : "NOTHING", Play.Text("BoardWinDisplay"));
            Assert.False(Play.Shown("DoubleOrNothingButton"));
        }
        Assert.Equal(3, seen);
    }

    [Fact]
    public void RateAppAsksOnceAfterABigWin()
    {
        // B,B,B pays the 1000 big win on every spin, but the rate-app flow asks only after the
        // first one. After "Later" it does not return.
        Slot(null, "B,B,B");
        Play.Click("SpinButton", 9);
        Assert.True(Play.Shown("RateAppFlow"));
        Play.Click("LaterButton");
        Play.Click("SpinButton", 9);
        Assert.False(Play.Shown("RateAppFlow"));
    }

    [Theory]
    [InlineData("MapButton")]
    [InlineData("Escape")]
    public void MapAndEscapeSaveAndReturnToTheLobby(string how)
    {
        Slot();
        Play.Click("SpinButton", 2);
        double credits = U.Credits;
        // Escape is sent as a key press, and the map is reached through the menu. Both must save
        // and load the lobby.
        if (how == "Escape") EngineHost.PressKey(KeyCode.Escape);
        else { Play.Click("MenuButton"); Play.Click(how); }
        Play.Run(2);
        Assert.Equal("LobbyFull", EngineHost.LoadedLevel);
        // The newest User*.dat file by write time must hold the credits left after the spin,
        // written as a decimal.
        Assert.Contains("\"Credits\":" + credits + ".0", File.ReadAllText(Directory.GetFiles(Play.Data, "User*.dat").OrderBy(File.GetLastWriteTimeUtc).Last()));
    }

    [Fact]
    public void MenuHelpShowsThePaytableAndClosesBackToPlay()
    {
        Slot();
        Play.Click("MenuButton");
        Play.Click("HelpButton");
        string paytable = Play.Text("PaytableText");
        // The help text is built from the written config: A pays 5 for three, and W pays 2 for two
        // and 50 for three. FreeSpinSymbol S triggers FreeSpins 2 at the FreeSpinCount of 3.
        Assert.StartsWith("A  3x 5", paytable);
        Assert.Contains("W  2x 2  3x 50", paytable);
        Assert.Contains("3 or more S win 2 free spins", paytable);
        // The first close leaves help for the menu, and the second closes the menu.
        Play.Click("CloseButton");
        Play.Click("MenuButton");
        Play.Click("CloseButton");
        Assert.Equal(ModalMode.Off, UI.Modal);
        Assert.False(Play.Shown("MenuDialog"));
    }

    [Fact]
    public void MenuSupportSendsAMail()
    {
        Slot();
        Play.Click("MenuButton");
        Play.Click("SupportButton");
        Assert.Contains(U.UserID, Play.Text("GenericTextDialog"));
        Play.Click("Action2Button");
        // Action2Button opens a mail link to the support address with a subject, and it closes the
        // dialog.
        Assert.StartsWith("mailto:" + PlatformConstants.SUPPORT_EMAIL + "?subject=", EngineHost.LastOpenedUrl);
        Assert.Equal(ModalMode.Off, UI.Modal);
    }

    [Fact]
    public void MenuMutesSoundAndMusic()
    {
        Slot();
        Play.Click("MenuButton");
        Play.Click("MuteSound");
        Play.Click("MuteMusic");
        Assert.True(U.MuteSound && U.MuteMusic);
        Assert.Contains("MuteSound <sound_control_effects_off>", Play.Screen());
        // Both sounds are started after muting: the one-shot clip must not reach the played list,
        // and the looping music must run at zero volume.
        SlotsAudioManager.Instance.Play(new AudioClip("Muted", 1f));
        var music = SlotsAudioManager.Instance.Loop(new AudioClip("Music", 9f), 1, 0, 0);
        Play.Run(0.1f);
        Assert.DoesNotContain("Muted", AudioSource.Played);
        Assert.Equal(0, music.volume);
    }

    [Fact]
    public void CompletedQuestOpensItsDialogAndRewardsOnce()
    {
        // The 2500 free-spin result completes the "Win 2,000" quest before any spin.
        Slot(u => u.UpdateResource(new Resource { Name = "Egypt_Freespin_Result", Count = 2500 }));
        double credits = U.Credits;
        Play.Click("QuestsButton");
        Assert.StartsWith("Win 2,000 in one round of Egypt free spins: Complete", Play.Text("ListText"));
        Play.Click("CloseButton");
        Play.Click("CollectButton", 2);
        // Collecting pays 5000 credits and brings experience to 200. Opening the quests again must
        // not offer the reward a second time.
        Assert.Equal(credits + 5000, U.Credits);
        Assert.Equal(200, U.Exp);
        Assert.Equal("200", Play.Text("LevelDisplay"));
        Play.Click("QuestsButton");
        Play.Click("CloseButton");
        Assert.False(Play.Shown("QuestCompleteDialog"));
    }

    /// <summary>
    /// Only the quickspincasino scheme with a served reward name redeems. Both calls use the same
    /// URL, and only the first shows the dialog and pays 5000.
    /// </summary>
    [Theory]
    [InlineData("quickspincasino://reward/gift", true)]
    [InlineData("quickspincasino://reward/none", false)]
    [InlineData("other://reward/gift", false)]
    public void RewardLinkRedeemsOnce(string url, bool redeemed)
    {
        Slot();
        Play.Serve("Rewards/gift.bytes", "{'Version':7,'Message':'Thanks!','Resources':[{'Name':'Credits','Count':5000}]}");
        double credits = U.Credits;
        for (int i = 0; i < 2; i++)
        {
            UserManager.Instance.OnOpenURL(url);
            Play.Run(0.5f);
            Assert.Equal(redeemed && i == 0, Play.Shown("RedeemedCreditsDialog"));
            Play.Click("OkButton");
        }
        Assert.Equal(credits + (redeemed ? 5000 : 0), U.Credits);
    }
}
