using System;
using System.Collections.Generic;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;

/// <summary>
/// The player's side of a machine: bets, pays, EXP and machine XP with their level-ups, and
/// double or nothing, shown through UILogic.
/// </summary>
public class SlotGameLogic
{
    const float BoardWinTime = 3f;
    const float BigWinTime = 4f;
    const double BigWinMultiplier = 10;

    public UILogic UI { get; private set; }
    public event Action OnDoubleOrNothing;
    public float WinDisplayTime { get; private set; }

    SlotMachine Machine;
    SlotView View;
    BundleDescription Bundle;
    int Rarity;
    double PendingWin;
    bool secondaryUIEnabled;
    HighRollerConfig PendingHighRoller;
    Level PendingSpins;
    Action PendingMachineLevelUp;

    User User { get { return UserManager.Instance.User; } }

    public SlotGameLogic(UILogic ui, SlotMachine machine, SlotView view, BundleDescription bundle, int rarity)
    {
        UI = ui;
        Machine = machine;
        View = view;
        Bundle = GameConfig.Instance.MachineLevels.Count > 0 ? bundle : null;
        Rarity = rarity;
        UI.OnLevelUpDialogClosed += LevelUpDialogClosed;
        var bets = AllowedBets();
        var bet = bets.FindLast(b => b.Amount <= User.BetAmount) ?? bets[0];
        SetBet(bet.Amount);
    }

    public bool HasMachineLevels { get { return Bundle != null; } }

    public double MachineXP { get { return GameConfig.GetMachineXP(Bundle, User); } }

    /// <summary>
    /// Double or nothing is offered after a win of a manual spin, unless turned off.
    /// </summary>
    public bool SecondaryUIEnabled
    {
        set
        {
            secondaryUIEnabled = value;
            UI.ToggleDoubleOrNothing(value && PendingWin > 0);
        }
    }

    public void RaiseDoubleOrNothing()
    {
        if (OnDoubleOrNothing != null)
        {
            OnDoubleOrNothing();
        }
    }

    public bool CanAffordSpin()
    {
        return User.Credits >= User.BetAmount;
    }

    List<SlotConfig.Bet> AllowedBets()
    {
        var bets = Machine.Config.Bets.FindAll(b => b.Level <= User.Level.LevelNum);
        return bets.Count > 0 ? bets : Machine.Config.Bets.GetRange(0, 1);
    }

    /// <summary>
    /// Moves the bet one step up or down within the bets the player's level allows.
    /// </summary>
    public void ChangeBet(int step)
    {
        var bets = AllowedBets();
        int i = Math.Max(0, Math.Min(bets.FindIndex(b => b.Amount == User.BetAmount) + step, bets.Count - 1));
        SetBet(bets[i].Amount);
    }

    void SetBet(double amount)
    {
        User.BetAmount = amount;
        UI.Bet = amount;
        SymbolViewPool.Instance.ChangeExpValue(amount);
    }

    public bool TakeBet()
    {
        if (!CanAffordSpin())
        {
            return false;
        }
        User.Credits -= User.BetAmount;
        PendingWin = 0;
        UI.ToggleDoubleOrNothing(false);
        UI.UpdateCredits(User.Credits);
        UI.StopShowBoardWin();
        UI.UpdateWin(0);
        return true;
    }

    /// <summary>
    /// Pays the board's lines. A paid spin also grants EXP and machine XP of the bet and may
    /// offer double or nothing, unless it starts free spins; free spins add to the win counter.
    /// The player is saved after each spin.
    /// </summary>
    public double Payout(bool free)
    {
        double bet = User.BetAmount;
        User.BuffManager.Buffs.RemoveAll(b => b is MeltingStickySymbolBuff && ((MeltingStickySymbolBuff)b).Spins <= 0);
        var lines = new List<int>();
        double win = Machine.Evaluate(bet / Machine.Config.Paylines.Count, lines);
        WinDisplayTime = 1f;
        if (win > 0)
        {
            User.Credits += win;
            User.Stats.TrackInflow("Slot_" + Machine.Config.Name, win);
            ShowWin(win, win / bet, free);
            UI.UpdateCredits(User.Credits);
        }
        if (!free)
        {
            GrantExp(bet);
            PendingWin = Machine.FreeSpinsWon() > 0 ? 0 : win;
            UI.ToggleDoubleOrNothing(secondaryUIEnabled && PendingWin > 0);
        }
        UserManager.Instance.Save();
        return win;
    }

    void ShowWin(double win, double multiplier, bool free)
    {
        if (multiplier < BigWinMultiplier)
        {
            WinDisplayTime = BoardWinTime;
            UI.ShowBoardWin(win, BoardWinTime, free, multiplier >= 5, false);
            return;
        }
        var type = multiplier >= 50 ? BigWinType.Mega : multiplier >= 25 ? BigWinType.Huge : BigWinType.Big;
        WinDisplayTime = BigWinTime + BoardWinTime;
        UI.ShowBoardBigWin(BigWinTime, type, () => UI.ShowBoardWin(win, BoardWinTime, free, true, true));
        View.AddTimerEntry(WinDisplayTime, () => UI.TryRateAppFlow(multiplier));
    }

    void GrantExp(double amount)
    {
        var level = User.Level;
        User.Exp += amount;
        User.CheckLevelUp(true);
        UI.UpdateExp(User.Exp);
        UI.SpinExp(1);
        if (User.Level != level)
        {
            LevelUp(User.Level);
        }
        if (Bundle == null)
        {
            return;
        }
        var machineLevel = GameConfig.Instance.GetMachineLevelForXP(MachineXP, Rarity);
        User.UpdateResource(new Resource { Name = GameConfig.GetMachineXPResourceKey(Bundle), Count = amount });
        UI.UpdateMachineExp(MachineXP);
        var newLevel = GameConfig.Instance.GetMachineLevelForXP(MachineXP, Rarity);
        if (newLevel.Level > machineLevel.Level)
        {
            double bonus = newLevel.DailyBonusCreditReward[Rarity - 1];
            User.Credits += bonus;
            UI.UpdateCredits(User.Credits);
            PendingMachineLevelUp = () => UI.ShowMachineLevelUpDialog(Machine.Config.Name, newLevel.Level, bonus, bonus);
            UI.ShowTopToaster(new ToasterConfig { Title = "Machine Level " + newLevel.Level + "!", Description = Machine.Config.Name, Image = ToasterView.MachineLevelImage, Duration = TimeSpan.FromSeconds(4) });
            // After the player's level-up dialogs, if any: one dialog at a time.
            if (User.Level == level)
            {
                ShowPendingDialogs();
            }
        }
    }

    /// <summary>
    /// Shows the level-up dialog, then the wheel spins the level grants, then the machine's
    /// level-up and a high-roller machine unlocked at this level.
    /// </summary>
    void LevelUp(Level level)
    {
        UI.UpdateCredits(User.Credits);
        UI.ShowLevelUpDialog(level, Machine.Config.Bets.Exists(b => b.Level == level.LevelNum));
        UI.ShowTopToaster(new ToasterConfig { Title = "Level Up!", Description = "Level " + level.LevelNum, Image = ToasterView.DiamondImage, Duration = TimeSpan.FromSeconds(4) });
        PendingSpins = level;
        var configs = User.LastBundleConfig == null ? null : User.LastBundleConfig.HighRollerConfigs;
        if (configs != null)
        {
            PendingHighRoller = configs.Find(hr => {
                var b = User.LastBundleConfig.GetBundle(hr.Id, UserManager.Instance.GetExperiment("Bundles"));
                return b != null && b.Level == level.LevelNum;
            });
        }
    }

    void LevelUpDialogClosed()
    {
        if (PendingSpins != null && PendingSpins.WheelSpins > 0)
        {
            UI.LevelUpSpinDialog.OnClose = ShowPendingDialogs;
            UI.ShowLevelUpSpinDialog(PendingSpins.LevelNum, PendingSpins.WheelSpins);
        }
        else
        {
            ShowPendingDialogs();
        }
        PendingSpins = null;
    }

    /// <summary>
    /// The machine's level-up dialog, then a high-roller machine unlocked at this level.
    /// </summary>
    void ShowPendingDialogs()
    {
        if (PendingMachineLevelUp != null)
        {
            var show = PendingMachineLevelUp;
            PendingMachineLevelUp = null;
            show();
            UI.MachineLevelUpDialog.OnClose += ShowPendingDialogs;
            return;
        }
        if (PendingHighRoller != null)
        {
            UI.ShowHighRollerUnlockDialog(PendingHighRoller);
            PendingHighRoller = null;
        }
    }

    /// <summary>
    /// Stakes the last win on a coin flip: it is paid once more or taken back.
    /// </summary>
    public void DoubleOrNothing()
    {
        if (PendingWin <= 0)
        {
            return;
        }
        bool won = UnityEngine.Random.Range(0, 2) == 1;
        User.Credits += won ? PendingWin : -PendingWin;
        UI.ShowBoardText(won ? "DOUBLE!" : "NOTHING", 1.5f);
        UI.UpdateWin(won ? PendingWin * 2 : 0);
        UI.UpdateCredits(User.Credits);
        PendingWin = 0;
        UI.ToggleDoubleOrNothing(false);
    }
}
