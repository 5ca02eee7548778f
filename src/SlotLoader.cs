/*
 * Builds the Slot scene from the LoadTarget it finds. It reads the machine config from a
 * downloaded cache file or from Resources, then creates SlotMachine, SlotView, SlotGameLogic and
 * SlotsStateMachine in that order, because each takes the ones before it. It then fills the UI,
 * wires UILogic's events and enters IdleGameState. GotoLobby and JumpToMachine both save the user
 * before loading another level.
 */
using System;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// Starts the Slot scene: loads the machine named by LoadTarget, builds its reels, view, game
/// logic and state machine, and joins UILogic's events to them.
/// </summary>
public class SlotLoader : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can read the name of the machine last started here; each Start sets it
    /// from Target.MachineName.
    /// </summary>
    public static string LatestMachine;
    /// <summary>
    /// Seconds the spin button must stay down before StartAutoSpin runs.
    /// </summary>
    const float AutoSpinHoldTime = 1f;

    public SymbolView SymbolViewPrefab;
    public NetworkIssuesDialog NetworkIssuesDialog;

    UILogic UI;
    LoadTarget Target;
    SlotView View;
    SlotGameLogic GameLogic;
    SlotsStateMachine StateMachine;
    /// <summary>
    /// Set when a hold has started auto spin, so the OnUISpin that follows that hold is swallowed
    /// once instead of stopping auto spin.
    /// </summary>
    bool HeldIntoAutoSpin;

    void Start()
    {
        UI = GetComponent<UILogic>();
        Target = FindObjectOfType<LoadTarget>();
        LatestMachine = Target.MachineName;
        var user = UserManager.Instance.User;
        // Bundle is null when the user has no LastBundleConfig.
        var bundle = user.LastBundleConfig == null ? null : user.LastBundleConfig.GetBundle(LatestMachine, UserManager.Instance.GetExperiment("Bundles"));
        // A remote machine's downloaded bundle holds its config; a local one ships in Resources.
        // A remote machine whose download failed shows the network issues dialog instead.
        var cached = Target.LoadType == "Remote" ? AssetBundleLoader.GetCachePath(LatestMachine + "Machine", bundle.Version) : null;
        // A null path means a local machine, which never takes this branch.
        if (cached != null && !File.Exists(cached))
        {
            NetworkIssuesDialog.OnClose += () => GotoLobby(this, EventArgs.Empty);
            NetworkIssuesDialog.gameObject.SetActive(true);
            UI.Modal = ModalMode.Dialog;
            return;
        }
        var config = new SlotConfig(new MemoryStream(cached != null ? File.ReadAllBytes(cached)
            : (Resources.Load("Machines/" + LatestMachine + "/" + LatestMachine + "Config") as TextAsset).bytes));

        // Returns pooled symbol views before View.Init draws the new board from the pool.
        SymbolViewPool.Instance.FlushAvailable();
        var machine = new SlotMachine(config);
        View = new GameObject("SlotView").AddComponent<SlotView>();
        View.Init(UI, machine, SymbolViewPrefab);
        GameLogic = new SlotGameLogic(UI, machine, View, bundle, Target.Rarity);
        StateMachine = new SlotsStateMachine(View, GameLogic, machine);
        // forceUpdate true makes the board show active sticky symbols at once rather than from the
        // next spin.
        View.UpdateStickySymbols(user.BuffManager.GetValidActiveBuffs(config.Name, config.BetResource).OfType<StickySymbolBuff>().ToList(), false, true);

        UI.UIAdjustmentsAllowed = true;
        UI.ActivateUI();
        UI.HideFreeSpinCount();
        UI.UpdateCredits(user.Credits, true);
        UI.UpdateWin(0);
        UI.ToggleDoubleOrNothing(false);
        UI.WatchToEarnButton.gameObject.SetActive(AdManager.Instance.HasFullScreenAdReady);
        UI.SaleHUDButton.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
        UI.HelpDialog.BuildDialog(config, null);
        if (GameLogic.HasMachineLevels)
        {
            UI.EnableMachineLevelUI(Target.Rarity);
            UI.UpdateMachineExp(GameLogic.MachineXP, true);
        }
        UI.UpdateExp(user.Exp, true);

        // The modal backdrop takes the touches meant for the machine's buttons.
        // Holding the spin button starts auto spin; a press ends it, but not the lift of that hold.
        UI.OnUISpin += () => {
            // Checked first, so the click ending a hold that began auto spin neither stops it nor
            // spins.
            if (HeldIntoAutoSpin) HeldIntoAutoSpin = false;
            else if (StateMachine.AutoSpinning) StateMachine.StopAutoSpin();
            else if (UI.Modal == ModalMode.Off) View.RaiseSpin();
        };
        // A lift within AutoSpinHoldTime cancels the pending call, so a short tap only spins
        // through OnUISpin.
        UI.OnUISpin_Down += () => { HeldIntoAutoSpin = false; Invoke("StartAutoSpin", AutoSpinHoldTime); };
        UI.OnUISpin_Up += () => CancelInvoke("StartAutoSpin");
        UI.OnUIAddBet += () => ChangeBet(1);
        UI.OnUISubBet += () => ChangeBet(-1);
        UI.OnUIMenuClicked += OpenMenu;
        UI.OnDoubleOrNothing += GameLogic.RaiseDoubleOrNothing;
        UI.OnGotoLobby += GotoLobby;
        UI.OnJumpToMachine += JumpToMachine;
        UI.OnRewardRedeemed += ShowRedeemedCredits;
        UI.HelpDialog.OnClose += () => UI.Modal = ModalMode.Off;
        View.OnCannotAffordSpin += UI.DisplayOutOfCreditsDialog;
        // When credits fall short during auto spin, the dialog opens and auto spin ends.
        View.OnCannotAffordSpin += StateMachine.StopAutoSpin;

        UI.Modal = ModalMode.Off;
        // AutoSpinning is false here, so entering idle starts no spin.
        StateMachine.TransitionTo(new IdleGameState());
    }

    void StartAutoSpin()
    {
        // Auto spin starts only from idle with no dialog open, and never twice.
        if (UI.Modal == ModalMode.Off && StateMachine.CurrentState is IdleGameState && !StateMachine.AutoSpinning)
        {
            HeldIntoAutoSpin = true;
            StateMachine.StartAutoSpin();
        }
    }

    void ChangeBet(int step)
    {
        // Bets change only between spins with no dialog open.
        if (UI.Modal == ModalMode.Off && StateMachine.CurrentState is IdleGameState && !View.Spinning)
        {
            GameLogic.ChangeBet(step);
        }
    }

    void OpenMenu()
    {
        if (UI.Modal != ModalMode.Off)
        {
            return;
        }
        UI.Modal = ModalMode.Dialog;
        UI.MenuDialog.gameObject.SetActive(true);
    }

    void ShowRedeemedCredits(string message)
    {
        // A null message shows no dialog.
        if (message != null)
        {
            UI.Modal = ModalMode.Dialog;
            UI.RedeemedCreditsDialog.Show(message);
        }
    }

    void GotoLobby(object sender, EventArgs e)
    {
        // Saves before the level load replaces this scene.
        UserManager.Instance.Save();
        Application.LoadLevel("LobbyLoader");
    }

    void JumpToMachine(string machineId, string loadType, bool simulateSpin)
    {
        var user = UserManager.Instance.User;
        var bundle = user.LastBundleConfig.GetBundle(machineId, UserManager.Instance.GetExperiment("Bundles"));
        // Rewrites the LoadTarget fields that Start reads, then reloads Slot for the chosen
        // machine.
        Target.MachineName = machineId;
        Target.LoadType = loadType;
        Target.Rarity = bundle.Lobby;
        // The machine is high roller only when the config has a high-roller list and it holds this
        // id.
        Target.IsHighRoller = user.LastBundleConfig.HighRollerConfigs != null && user.LastBundleConfig.HighRollerConfigs.Exists(c => c.Id == machineId);
        UserManager.Instance.Save();
        Application.LoadLevel("Slot");
    }
}
