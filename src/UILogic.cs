/*
 * Drives the slot machine's heads-up display: the credit, bet and win counters, the board win
 * banner, notifications, the spin button art and the many dialogs that sit over the reels. Start
 * subscribes to the dialogs' and UserManager's events. Each open and close then sets the shared
 * Modal property, which shows or hides the ModalBG backing. Button presses and dialog outcomes are
 * passed on through this class's public events, so game logic never touches the widgets directly.
 * Counter changes use HOTween tweens, which are held in fields so that a newer update can kill,
 * complete or replace the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

using UnityEngine;

using Holoville.HOTween;

using Engine;

using Assets.SlotMachineLogic;

using Assets.CafeFramework;
using Assets.Scripts.Model;

/// <summary>
/// One component per slot scene. Dialogs and text meshes are assigned in the inspector. Start must
/// run before any dialog closes, because the close handlers it hooks up are what return Modal to
/// Off.
/// </summary>
public class UILogic : MonoBehaviour
{
    public ToasterView ToasterPrefab;
    /// <summary>
    /// Null when no ToasterPrefab is assigned. Update and ShowTopToaster both check for that, so
    /// toasts are simply dropped in that case.
    /// </summary>
    public ToasterManager Toaster { get; private set; }

    public event Action OnShakeScreen;
    public event Action OnDisplayingHelp;
    public event Action<float> OnMusicPlayed;
    public event Action OnDoubleOrNothing;
    public event Action OnDialogBlockComplete;
    public event Action OnQuestCompleteDialogOpen;
    public event Action<string> OnRewardRedeemed;

    //UI Events
    public event Action OnUIMenuClicked;
    public event Action OnUIQuestsClicked;
    public event Action OnUISpin_Down;
    public event Action OnUISpin_Up;
    public event Action OnUISpin;
    public event Action OnUIAddBet;
    public event Action OnUISubBet;
    public event Action OnUITransitionConfirm;
    public event EventHandler OnGotoLobby;
    public event Action OnSoundSettingsChanged;
    public event Action OnLevelUpDialogClosed;

    public event Action<string, string, bool> OnJumpToMachine;

    //SLOT
    public bool UIAdjustmentsAllowed { get; set; }
    public GameObject[] SlotUI;
    public GameObject ModalBG;

    public tk2dUIItem MoreGamesButton;

    public tk2dUIItem DoubleOrNothingButton;
    public tk2dUIItem WatchToEarnButton;

    public tk2dTextMesh CreditDisplay;
    public tk2dTextMesh BetDisplay;
    public tk2dTextMesh WinDisplay;
    public tk2dTextMesh NotifDisplay;

    public tk2dTextMesh LargeNotifDisplay;

    public tk2dTextMesh BoardWinDisplay;
    public tk2dFontData BigWinFont;
    public tk2dFontData NormalWinFont;

    public GameObject TransitionDialog;
    public LevelUpDialog LevelUpDialog;
    public LevelUpSpinDialog LevelUpSpinDialog;
    public MachineLevelUpDialog MachineLevelUpDialog;
    public GenericTextDialog GenericTextDialog;
    public GameObject FreeSpinSummaryDialog;

    public MenuDialog MenuDialog;
    public OutOfCreditsDialog OutOfCreditsDialog;
    public BigWin BigWin;

    public GameObject BetReminderDialog;
    public tk2dTextMesh BetReminderAmount;

    public HelpDialog HelpDialog;

    public PurchaseDialog PurchaseDialog;

    /// <summary>
    /// Template only. ShowSaleDialog clones it under this object's parent on every showing, and the
    /// clone is the copy shown.
    /// </summary>
    public SaleDialog SaleDialog;
    /// <summary>
    /// The clone made by the most recent ShowSaleDialog call. An earlier clone is no longer
    /// referenced here once a new one is made.
    /// </summary>
    public SaleDialog SaleDialogInstance;

    public RateAppFlow RateAppFlow;

    //Quests
    public QuestDialog QuestDialog;
    /// <summary>
    /// Achievements waiting for the quest-complete dialog, shown first-in first-out. Start replaces
    /// it with a new empty list, so any inspector contents are discarded.
    /// </summary>
    public List<Achievement> QuestCompletionDialogQueue;
    public QuestCompleteDialog QuestCompleteDialog;

    public WatchToEarnDialog WatchToEarnDialog;
    public RedeemedCreditsDialog RedeemedCreditsDialog;

    public AchievementDialog AchievementsDialog;
    public AchievementInfoDialog AchievementInfoDialog;

    //HIGH ROLLER
    public tk2dSprite MachineHUD;
    public tk2dUIItem AchievementButton;
    public tk2dTextMesh FireText;
    public tk2dTextMesh WaterText;
    public tk2dTextMesh LightningText;
    public GameObject AchievementUI;
    public GameObject MachineLevelUIHolder;
    /// <summary>
    /// Set by EnableMachineLevelUI. From then on UpdateExp writes player XP to
    /// MachineLevelPlayerXPUI instead of LevelUI.
    /// </summary>
    private bool ShowMachineLevelUI;
    public DooberEmitter MachineCreditEmitter;
    public FlyupText FlyupTextPrefab;

    public LevelUI LevelUI;
    public LevelUI MachineLevelPlayerXPUI;
    public MachineLevelUI MachineLevelUI;

    //AMAZON
    public DooberEmitter SpinDooberEmitter;
    public tk2dSprite SpinButtonArt;
    public tk2dTextMesh SpinButtonText;
    public tk2dUIItem SaleHUDButton;

    //EXPERIMENT
    public tk2dUIItem BetAddButton;
    public tk2dUIItem BetSubtractButton;

    public Camera FlipCamera;
    public Camera Camera;

    public Shader FlashingShader;
    public Shader NormalShader;

    /// <summary>
    /// Roll-up tween on the Credits property. Kept so that a later UpdateCredits, ClearForSpin or
    /// OnDestroy can kill or finish it.
    /// </summary>
    Tweener CreditTween;

    /// <summary>
    /// Scale pulse on the win counter, rebuilt by each UpdateWin that ends with a nonzero win.
    /// </summary>
    Sequence WinTween;
    /// <summary>
    /// Banner sequence shared by ShowBoardWin and ShowBoardText. Each new banner first completes
    /// the previous sequence.
    /// </summary>
    Sequence BoardWinTween;
    /// <summary>
    /// Count-up on BoardWin for scrolling board wins. It is killed, not completed, when the next
    /// board win starts.
    /// </summary>
    Tweener BoardWinCountTween;
    Sequence BigWinTween;

    double credits = 0;
    /// <summary>
    /// HOTween drives this property by reflection using the name "Credits" in UpdateCredits.
    /// Renaming it breaks the roll-up, and the setter runs on every tweened frame.
    /// </summary>
    public double Credits {
        get {
            return credits;
        }
        set {
            credits = value;
            CreditDisplay.text = Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimalsOverMillion);
            
            // At or above ten million the text scale is capped at 5. Below that it is raised to at
            // least 6. Scales that already fit the range are left alone.
            if ((credits >= 10000000)) {//10M
                if (CreditDisplay.scale.x > 5) {
                    CreditDisplay.scale = new Vector3(5, 5, 5);
                }
            }
            else if (credits < 10000000) {
                if (CreditDisplay.scale.x < 6) {
                    CreditDisplay.scale = new Vector3(6, 6, 6);
                }
            }
            CreditDisplay.Commit();
        }
    }
    
    double boardWin = 0;
    /// <summary>
    /// Tweened by name as "BoardWin" in ShowBoardWin, so each step of a scrolling count-up passes
    /// through this setter and recommits the text.
    /// </summary>
    public double BoardWin {
        get {
            return boardWin;
        }
        set {
            boardWin = value;
            BoardWinDisplay.text = Util.CreditFormat(boardWin);
            BoardWinDisplay.Commit();
        }
    }

    double win = 0;
    public double Win {
        get {
            return win;
        }
        set {
            win = value;
            // Same sizing rule as Credits: above ten million the scale is capped at 5, below it is
            // raised to at least 6. This scale is the text mesh's own property, separate from the
            // transform localScale that UpdateWin pulses.
            WinDisplay.text = Util.CreditFormat(win);
            
            if ((win >= 10000000)) {//10M
                if (WinDisplay.scale.x > 5) {
                    WinDisplay.scale = new Vector3(5, 5, 5);
                }                
            }
            else if (win < 10000000) {
                if (WinDisplay.scale.x < 6) {
                    WinDisplay.scale = new Vector3(6, 6, 6);
                }
            }
            WinDisplay.Commit();
        }
    }

    /// <summary>
    /// Rewrites the current win text without changing its scale or the stored value.
    /// </summary>
    public void FinalizeWin() {
        WinDisplay.text = Util.CreditFormat(win);
        WinDisplay.Commit();
    }

    /// <summary>
    /// Write-only. The value is formatted with decimals shown only when needed. Any string longer
    /// than five characters caps the scale at 5, and shorter strings raise it to at least 6.
    /// </summary>
    public double Bet {
        set {
            string betString = Util.CreditFormat(value, true, true, Util.DecimalFormat.OptionalDecimals);

            if (betString.Length > 5) {//Anything over 100K
                if (BetDisplay.scale.x > 5) {
                    BetDisplay.scale = new Vector3(5, 5, 5);
                }
            }
            else if (betString.Length <= 5) {
                if (BetDisplay.scale.x < 6) {
                    BetDisplay.scale = new Vector3(6, 6, 6);
                }
            }
            BetDisplay.text = betString;
            BetDisplay.Commit();
        }
    }

    /// <summary>
    /// Wires every dialog and button to its handler. The two UserManager subscriptions here are the
    /// ones OnDestroy removes.
    /// </summary>
    void Start() {
        FlipCamera.transparencySortMode = TransparencySortMode.Orthographic;
        // The flip camera starts disabled. Its orthographic sort mode is set here so it is ready
        // whenever it is switched on.
        FlipCamera.gameObject.SetActive(false);

        MenuDialog.OnClick += MenuDialog_OnClick;
        MenuDialog.OnSoundSettingsChanged += MenuDialog_OnSoundSettingsChanged;

        LevelUpDialog.OnComplete += LevelUpDialog_OnComplete;
        LevelUpDialog.OnGotoNewMachine += LevelUpDialog_OnGotoNewMachine;

        LevelUpSpinDialog.OkButton.OnClick += OnLevelUpSpinDialogClose;
        LevelUpSpinDialog.OnGotoWheel += OnLevelUpSpinDialogLobby;

        OutOfCreditsDialog.OnClose += OutOfCreditsDialog_OnClose;
        OutOfCreditsDialog.OnBuy += OutOfCreditsDialog_OnBuy;

        PurchaseDialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
        PurchaseDialog.OnClose += PurchaseDialog_OnClose;

        BigWin.OnShakeScreen += BigWinShake;
        BigWin.OnMusicPlayed += BigWin_OnMusicPlayed;

        RateAppFlow.OnClose += RateAppFlow_OnClose;
        RateAppFlow.OnCreditUpdate += RateAppFlow_OnCreditUpdate;

        // Created here, before any QuestComplete event can arrive through the subscription a few
        // lines below.
        QuestCompletionDialogQueue = new List<Achievement>();
        QuestDialog.OnClose += QuestDialog_OnClose;
        QuestCompleteDialog.OnClose += QuestCompleteDialog_OnClose;
        QuestCompleteDialog.OnReward += QuestCompleteDialog_OnReward;

        DoubleOrNothingButton.OnClick += DoubleOrNothingButton_OnClick;
        SaleHUDButton.OnClick += SaleHUDButton_OnClick;
        WatchToEarnButton.OnClick += WatchToEarnButton_OnClick;
        RedeemedCreditsDialog.OnClose += RedeemedCreditsDialog_OnClose;
        WatchToEarnDialog.OnClose += WatchToEarnDialog_OnClose;
        UserManager.Instance.QuestComplete += Instance_QuestComplete;
        UserManager.Instance.OnRewardLink += Instance_OnRewardLink;

        // Blocked hides the modal backing just as Off does, but it keeps a mode distinct from Off
        // until a dialog first sets Modal.
        Modal = ModalMode.Blocked;

        if (ToasterPrefab != null) {
            this.Toaster = new ToasterManager(ToasterPrefab);
        }
    }

    void WatchToEarnDialog_OnClose() {
        Modal = ModalMode.Off;
    }

    void RedeemedCreditsDialog_OnClose() {
        UpdateCredits(UserManager.Instance.User.Credits, false);
        // Plays the roll-up sound alongside the animated credit update on the previous line.
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1, 0, -1);
        Modal = ModalMode.Off;
    }

    void WatchToEarnButton_OnClick() {
        Modal = ModalMode.Dialog;
        // Hides the button as soon as the dialog opens. It only reappears through another
        // ToggleWatchToEarn(true) call made while an ad is ready.
        WatchToEarnDialog.Open("megabet");
        ToggleWatchToEarn(false);
    }

    void SaleHUDButton_OnClick() {
        ShowSaleDialog();
    }

    void DoubleOrNothingButton_OnClick() {
        if (OnDoubleOrNothing != null) {
            OnDoubleOrNothing();
        }
    }

    public void ToggleDoubleOrNothing(bool visible) {
        DoubleOrNothingButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Only ever shows the button while an ad is ready; hiding it needs no ad.
    /// </summary>
    public void ToggleWatchToEarn(bool visible) {
        if (!visible || AdManager.Instance.HasFullScreenAdReady) {
            WatchToEarnButton.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Credits and XP both animate to the user's stored values. The null argument sets this reward
    /// apart from link rewards, which pass their mod message.
    /// </summary>
    void QuestCompleteDialog_OnReward() {
        UpdateCredits(UserManager.Instance.User.Credits, false);
        UpdateExp(UserManager.Instance.User.Exp, false);

        if (OnRewardRedeemed != null) {
            OnRewardRedeemed(null);
        }
    }

    /// <summary>
    /// Closing one quest dialog opens the next queued one. Only once the queue is empty does Modal
    /// go Off and OnDialogBlockComplete fire.
    /// </summary>
    void QuestCompleteDialog_OnClose() {
        Debug.Log("Quest complete close");
        if (!PumpQuestCompletionDialogQueue()) {
            Modal = ModalMode.Off;

            if (OnDialogBlockComplete != null) {
                OnDialogBlockComplete();
            }
        }
    }

    /// <summary>
    /// True while any quest completion is still queued or showing, or while the rate-app flow is
    /// open. Callers use this to hold other flow until OnDialogBlockComplete fires.
    /// </summary>
    public bool HasDialogBlock() {
        if (QuestCompletionDialogQueue.Count > 0 || 
            QuestCompleteDialog.IsOpen || 
            RateAppFlow.IsOpen) {
            return true;
        }

        return false;
    }

    void Instance_QuestComplete(Achievement obj) {
        Debug.Log("QUEsT COMPLETE");
        // A duplicate achievement is not queued twice while it is still waiting. One already
        // popped and shown can be queued again.
        if (!QuestCompletionDialogQueue.Contains(obj)) {
            QuestCompletionDialogQueue.Add(obj);
        }

        PumpQuestCompletionDialogQueue();
    }

    /// <summary>
    /// Opens the head of the queue only if the dialog is closed. It returns true when a dialog was
    /// opened, and false when one is already open or nothing is queued.
    /// </summary>
    public bool PumpQuestCompletionDialogQueue() {
        if (!QuestCompleteDialog.IsOpen && QuestCompletionDialogQueue.Count > 0) {
            Debug.Log("Quest complete open");
            Modal = ModalMode.Dialog;

            // The achievement is removed right after opening, so the queue holds only entries not
            // yet shown.
            QuestCompleteDialog.Open(QuestCompletionDialogQueue[0]);
            QuestCompletionDialogQueue.RemoveAt(0);

            if (OnQuestCompleteDialogOpen != null) {
                OnQuestCompleteDialogOpen();
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Switches the HUD to machine-level mode. It does nothing in scenes without a
    /// MachineLevelUIHolder. The player LevelUI is hidden, and later XP updates go to
    /// MachineLevelPlayerXPUI.
    /// </summary>
    public void EnableMachineLevelUI(int rarity) {
        if (MachineLevelUIHolder == null) {
            return;
        }
        MachineLevelUI.Rarity = rarity;
        ShowMachineLevelUI = true;
        MachineLevelUIHolder.SetActive(true);
        LevelUI.gameObject.SetActive(false);
        
        MachineHUD.SetSprite("ui_highroller_reel_bg");
    }

    /// <summary>
    /// Picks one of two fixed positions for the more-games button, depending on whether the layout
    /// is for a tablet.
    /// </summary>
    public void AdjustForAspectRatio(bool tablet) {
        if (tablet) {
            MoreGamesButton.transform.localPosition = new Vector3(136.8281f, -12.2243f, 0.0f);
        }
        else {
            MoreGamesButton.transform.localPosition = new Vector3(20.39435f, -84.22122f, 0.0f);
        }
    }

    void QuestDialog_OnClose() {
        Modal = ModalMode.Off;
        // Achievements finished while the quest list was open are checked for on close. Any that
        // complete then come back through Instance_QuestComplete.
        UserManager.Instance.CheckForCompletedAchievements();
    }

    void Instance_OnRewardLink(string rewardID) {
        StartCoroutine(RedeemReward(rewardID));
    }

    /// <summary>
    /// Downloads the reward file named by rewardID and parses it as a UserMod, then tries to apply
    /// it to the current user. A download error or a rejected mod ends the coroutine silently, with
    /// no credit update and no event.
    /// </summary>
    public IEnumerator RedeemReward(string rewardID) {
        WWW usermodwww = new WWW(PlatformConstants.S3_BASE + "/Rewards/" + rewardID + ".bytes");
        yield return usermodwww;

        if (String.IsNullOrEmpty(usermodwww.error)) {
            Stream s = new MemoryStream(usermodwww.bytes);
            UserMod userMod = new UserMod(s);

            if (userMod.TryExecuteMod(UserManager.Instance.User)) {
                StatsManager.Instance.LogEvent("Reward_Executed", new Dictionary<string, object>() { { "Version", userMod.Version } }, false, 0, true);
                // Not instant, so credits roll up from the shown value to the new balance.
                UpdateCredits(UserManager.Instance.User.Credits);

                if (OnRewardRedeemed != null) {
                    OnRewardRedeemed(userMod.Message);
                }
            }
        }

        yield return null;
    }

    void RateAppFlow_OnCreditUpdate() {
        UpdateCredits(UserManager.Instance.User.Credits);
    }

    void Update() {
        // Escape only acts while UI adjustments are allowed. It saves the user before leaving for
        // the lobby.
        if (UIAdjustmentsAllowed && Input.GetKeyDown(KeyCode.Escape)) {
            UserManager.Instance.Save(true);
            if (OnGotoLobby != null) {
                OnGotoLobby(this, EventArgs.Empty);
            }
        }

        if (Toaster != null)
            Toaster.Update();
    }

    /// <summary>
    /// The board, count-up, credit and win tweens are killed here, so none outlives the HUD.
    /// </summary>
    void OnDestroy() {
        if (BoardWinTween != null) {
            BoardWinTween.Kill();
        }
        if (BoardWinCountTween != null) {
            BoardWinCountTween.Kill();
        }
        if (CreditTween != null) {
            CreditTween.Kill();
        }
        if (WinTween != null) {
            WinTween.Kill();
        }
        // Only the two UserManager subscriptions from Start are removed here.
        UserManager.Instance.QuestComplete -= Instance_QuestComplete;
        UserManager.Instance.OnRewardLink -= Instance_OnRewardLink;
    }

    void BigWin_OnMusicPlayed(float obj) {
        if (OnMusicPlayed != null) {
            OnMusicPlayed(obj);
        }
    }

    public void BigWinShake() {
        if (OnShakeScreen != null) {
            OnShakeScreen();
        }
    }

    /// <summary>
    /// Besides re-enabling every slot UI object, it defers to the more-games button's own
    /// ShouldShow to decide whether that button is visible.
    /// </summary>
    public void ActivateUI() {
        foreach (GameObject obj in SlotUI) {
            obj.SetActive(true);
        }
        MoreGamesButton.gameObject.SetActive(MoreGamesButton.GetComponent<MoreGamesButton>().ShouldShow);
    }

    public void DeactivateUI() {
        foreach (GameObject obj in SlotUI) {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike the other UI forwarders, the menu click is ignored while UIAdjustmentsAllowed is
    /// false.
    /// </summary>
    public void UIMenu() {
        if (UIAdjustmentsAllowed && OnUIMenuClicked != null) {
            OnUIMenuClicked();
        }
    }

    /// <summary>
    /// Listeners are told first, then the quest list is refreshed and opened behind the dialog
    /// backing.
    /// </summary>
    public void UIQuests() {
        if (OnUIQuestsClicked != null) {
            OnUIQuestsClicked();
        }

        Modal = ModalMode.Dialog;
        QuestDialog.Refresh();
        QuestDialog.Open();
    }

    public void UISpin_Down() {
        if (OnUISpin_Down != null) {
            OnUISpin_Down();
        }
    }

    public void UISpin_Up() {
        if (OnUISpin_Up != null) {
            OnUISpin_Up();
        }
    }

    public void UISpin() {
        if (OnUISpin != null) {
            OnUISpin();
        }
    }

    public void UIAddBet() {
        if (OnUIAddBet != null) {
            OnUIAddBet();
        }
    }

    public void UISubBet() {
        if (OnUISubBet != null) {
            OnUISubBet();
        }
    }

    public void UITransitionConfirm() {
        if (OnUITransitionConfirm != null) {
            OnUITransitionConfirm();
        }
    }

    /// <summary>
    /// The menu is hidden before any action runs. Map and Help leave Modal as it is, so the handler
    /// that follows is what changes it.
    /// </summary>
    void MenuDialog_OnClick(object sender, MenuEventArgs e) {
        MenuDialog.gameObject.SetActive(false);
        switch (e.ClickAction) {
            case ClickAction.Close: Modal = ModalMode.Off; break;
            case ClickAction.Map:
                StatsManager.Instance.QuickEvent("UI_Menu_ReturnToMap");
                if (OnGotoLobby != null) {
                    OnGotoLobby(this, EventArgs.Empty);
                }
                break;
            case ClickAction.Purchase:
                // With a sale running, the sale dialog replaces the plain purchase dialog.
                if (SaleManager.Instance.ActiveSale != null) {
                    ShowSaleDialog();
                }
                else {
                    Modal = ModalMode.Dialog;
                    PurchaseDialog.Open("menu");
                }
                break;
            case ClickAction.Help:
                StatsManager.Instance.QuickEvent("UI_Menu_Help");
                HelpDialog.gameObject.SetActive(true);
                if (OnDisplayingHelp != null) {
                    OnDisplayingHelp();
                }
                break;
            case ClickAction.Support:
                Modal = ModalMode.Dialog;
                // The OK callback is null. The second action sends the support email, and the X
                // button is shown without a header or sound.
                ShowGenericTextDialog("Press OK to send a support email.\nSupport id: " + UserManager.Instance.User.UserID,
                     null,
                     delegate() {
                         StatsManager.Instance.QuickEvent("UI_Menu_Support", true);
                         UserManager.Instance.InvokeSupportEmail("Menu");
                     },
                     false, false, true
                );
                break;
        }
    }

    void MenuDialog_OnSoundSettingsChanged() {
        if (OnSoundSettingsChanged != null) {
            OnSoundSettingsChanged();
        }
    }

    /// <summary>
    /// Rises are animated speed-based, at one bet per second, capped so a rise of more than ten
    /// bets takes about ten seconds. Example: bet 100, credits 1,000 to 3,000 gives delta 2,000 and
    /// 20 bets, so the speed becomes 200 a second over ten seconds. A rise of 500 takes five
    /// seconds at 100 a second. Drops and instant updates are applied at once.
    /// </summary>
    public void UpdateCredits(double value, bool instant = false) {
        // Killing rather than completing the old roll-up means the new tween starts from whatever
        // value is currently shown.
        if (CreditTween != null) {
            CreditTween.Kill();
            CreditTween = null;
        }

        var speed = UserManager.Instance.User.BetAmount;
        var delta = value - Credits;
        var deltaBets = delta / speed;
        if (deltaBets > 10) {
            speed = delta / 10;
        }
        if (value < Credits || instant) {
            Credits = value;
        }
        else {
            CreditTween = HOTween.To(this, (float)speed, new TweenParms().Prop("Credits", new Holoville.HOTween.Plugins.Core.PlugDouble(value)).SpeedBased());
        }
    }

    /// <summary>
    /// With delta true the value is added to the current win instead of replacing it. The instant
    /// flag is not read here. Any nonzero result gets a 0.15 s grow and 0.15 s shrink pulse on the
    /// transform.
    /// </summary>
    public void UpdateWin(double value, bool delta = false, bool instant = false) {
        if (WinTween != null) {
            WinTween.Kill();
        }
        if (!delta) {
            Win = value;
        }
        else {
            Win = Win + value;
        }

        if (Win != 0) {
            WinTween = new Sequence();
            WinTween.Append(HOTween.To(WinDisplay.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.Linear)));
            WinTween.Append(HOTween.To(WinDisplay.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.Linear)));
            WinTween.Play();
        }
    }

    /// <summary>
    /// Shows the win over the reels, holds it, then flies it to the win counter and calls UpdateWin
    /// with the same value and delta flag. The timing budget is delay plus 0.2 s scale-in plus a 1
    /// s allowance. Example: time 3, not scrolling: delay 0.5, displayTime 1.3, and the sequence
    /// runs 0.5 + 0.2 + 1.3 + 0.5 = 2.5 s.
    /// </summary>
    public void ShowBoardWin(double value, float time, bool delta, bool scrolling, bool bigwinmode) {
        if (BoardWinTween != null) {
            BoardWinTween.Complete();
        }
        if (BoardWinCountTween != null) {
            BoardWinCountTween.Kill();
        }

        float delay = scrolling ? 0 : .5f;
        // In scrolling mode the count-up lasts displayTime from the start. The sequence adds a 0.2
        // s scale-in before the hold, so the count finishes before the fly-off.
        float displayTime = time - (delay + .2f + 1f);

        if (scrolling) {
            BoardWin = 0;
            // The count-up tween is not kept in BoardWinTween, so completing or killing the
            // sequence does not stop it, and it may still be running when the text moves off; the
            // next board win kills it.
            BoardWinCountTween = HOTween.To(this, displayTime, new TweenParms().Prop("BoardWin", new Holoville.HOTween.Plugins.Core.PlugDouble(value)).Delay(delay));
        }
        else {
            BoardWin = value;
        }

        if (bigwinmode) {
            // The extra half second only lengthens the hold. The scrolling count-up created above
            // keeps its original duration.
            displayTime = displayTime + .5f; //Bump it a little.
            
            BoardWinDisplay.transform.localPosition = new Vector3(15, 160, 0);
            BoardWinDisplay.transform.localScale = new Vector3(.5f, .5f, .5f);
            BoardWinDisplay.font = BigWinFont;
            BoardWinDisplay.useGradient = false;
            BoardWinDisplay.color = Color.white;
            BoardWinDisplay.renderer.material.shader = FlashingShader;
        }
        else {
            BoardWinDisplay.transform.localPosition = new Vector3(0, 280, 0);
            BoardWinDisplay.transform.localScale = new Vector3(3, 3, 3);
            BoardWinDisplay.font = NormalWinFont;
            BoardWinDisplay.useGradient = true;
            BoardWinDisplay.color = new Color(0xFE / 255f, 0xA3 / 255f, 0x1b / 255f);
            BoardWinDisplay.color2 = new Color(0xD1 / 255f, 0xC7 / 255f, 0x03 / 255f);
            BoardWinDisplay.renderer.material.shader = NormalShader;
        }

        // The banner is enabled by callback only after the delay, so the previous text settings
        // stay hidden until then.
        BoardWinTween = new Sequence();
        BoardWinTween.AppendInterval(delay);
        BoardWinTween.AppendCallback(() => {
            BoardWinDisplay.gameObject.SetActive(true);
        });
        BoardWinTween.Append(HOTween.To(BoardWinDisplay.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
        BoardWinTween.AppendInterval(displayTime);
        // The fly-off targets the win counter's world position, but localScale is tweened at the
        // same time.
        BoardWinTween.Append(HOTween.To(BoardWinDisplay.transform, .5f, new TweenParms().Prop("position", WinDisplay.transform.position).Prop("localScale", new Vector3(.5f, .5f, .5f))));
        BoardWinTween.AppendCallback(() => {
            BoardWinDisplay.gameObject.SetActive(false);
            // The win counter changes only when the banner lands. An earlier Complete() on this
            // sequence brings the sequence to its end.
            UpdateWin(value, delta);
        });
        BoardWinTween.Play();
    }

    public void ShowBoardBigWin(float time, BigWinType type, Action actionOnHit) {
        BigWin.gameObject.SetActive(true);
        BigWin.FireBigWin(time, type, actionOnHit);
    }

    public void CancelBigWin() {
        if (this.BigWin != null) {
            BigWin.CancelBigWin();
        }
    }

    /// <summary>
    /// Uses the same banner and sequence field as ShowBoardWin, but the text simply hides after the
    /// hold, with no fly-off and no win update.
    /// </summary>
    public void ShowBoardText(string text, float time) {
        if (BoardWinTween != null) {
            BoardWinTween.Complete();
        }

        BoardWinDisplay.text = text;
        BoardWinDisplay.Commit();

        // The position and scale are set here, but the font, gradient and shader are left as the
        // last ShowBoardWin set them.
        BoardWinDisplay.transform.localPosition = new Vector3(0, 280, 0);
        BoardWinDisplay.transform.localScale = new Vector3(3, 3, 3);


        BoardWinTween = new Sequence();
        BoardWinTween.AppendCallback(() => {
            BoardWinDisplay.gameObject.SetActive(true);
        });
        BoardWinTween.Append(HOTween.To(BoardWinDisplay.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
        BoardWinTween.AppendInterval(time);
        BoardWinTween.AppendCallback(() => {
            BoardWinDisplay.gameObject.SetActive(false);
        });
        BoardWinTween.Play();
    }

    /// <summary>
    /// Brings the current banner sequence to its end. It does not touch the separate count-up
    /// tween.
    /// </summary>
    public void StopShowBoardWin() {
        if (BoardWinTween != null) {
            BoardWinTween.Complete();
        }
    }

    public void UpdateNotif(string text) {
        NotifDisplay.text = text;
        NotifDisplay.Commit();
    }

    public void SetLargeNotifLocation(float y) {
        Vector3 pos = LargeNotifDisplay.transform.localPosition;
        pos.y = y;
        LargeNotifDisplay.transform.localPosition = pos;
    }

    /// <summary>
    /// Null or empty text hides the large notification instead of showing a blank one.
    /// </summary>
    public void UpdateLargeNotif(string text) {
        if (String.IsNullOrEmpty(text)) {
            LargeNotifDisplay.gameObject.SetActive(false);
        }
        else {
            LargeNotifDisplay.gameObject.SetActive(true);
            LargeNotifDisplay.text = text;
            LargeNotifDisplay.Commit();
        }
    }

    /// <summary>
    /// Writes to whichever player XP bar is active. Non-instant updates go through StartAnimation.
    /// </summary>
    public void UpdateExp(double value, bool instant = false) {
        LevelUI ui = LevelUI;
        if (ShowMachineLevelUI) {
            ui = MachineLevelPlayerXPUI;
        }
        if (instant) {
            ui.Exp = value;
        }
        else {
            ui.StartAnimation(value);
        }
    }

    /// <summary>
    /// Silently ignored in scenes without a MachineLevelUI.
    /// </summary>
    public void UpdateMachineExp(double value, bool instant = false) {
        if (MachineLevelUI == null) {
            return;
        }
        if (instant) {
            MachineLevelUI.Exp = value;
        }
        else {
            MachineLevelUI.StartAnimation(value);
        }
    }

    /// <summary>
    /// Modal is set before the dialog shows, and an anonymous close handler restores it to Off.
    /// </summary>
    public void ShowMachineLevelUpDialog(string machineName, int machineLevel, double grantedCredits, double dailyBonusAmount) {
        Modal = ModalMode.Dialog;
        MachineLevelUpDialog.Show(machineName, machineLevel, grantedCredits, dailyBonusAmount);
        MachineLevelUpDialog.OnClose += delegate() {
            Modal = ModalMode.Off;
        };
    }

    /// <summary>
    /// Accepting the dialog asks listeners to jump to the high roller machine by config id, with
    /// load type "Local" and simulate-spin set to true.
    /// </summary>
    public GenericTextDialog ShowHighRollerUnlockDialog(HighRollerConfig config) {
        var text = "Congratulations, you've unlocked the High Roller Machine! You can access it from the lobby.";
        return ShowGenericTextDialog(text, delegate() {
            if (OnJumpToMachine != null) {
                OnJumpToMachine(config.Id, "Local", true);
            }
        }
        );
    }

    public GenericTextDialog ShowGenericTextDialog(string text, Action actionCallback, Action action2Callback = null, bool showHeader = true, bool playSound = true, bool showXButton = false) {

        // These handlers last for this showing: the dialog takes them off when it closes.
        GenericTextDialog.OnClose     += delegate() { Modal = ModalMode.Off; };
        GenericTextDialog.OnAction    += delegate() { Modal = ModalMode.Off; };
        GenericTextDialog.Show(text, actionCallback, action2Callback, showHeader, playSound, showXButton);
        Modal = ModalMode.Dialog;

        return GenericTextDialog;
    }

    /// <summary>
    /// Each call makes a fresh clone of the sale dialog template. Modal is cleared one frame later
    /// instead of immediately.
    /// </summary>
    public SaleDialog ShowSaleDialog() {
        GameObject saleDialogObj = Util.InstantiateOnParent(SaleDialog.gameObject, transform.parent);
        SaleDialogInstance = saleDialogObj.GetComponent<SaleDialog>();
        SaleDialogInstance.Initialize(PurchaseDialog);
        SaleDialogInstance.OnClosed += SaleDialog_OnClosed;

        StartCoroutine(DelayedHideModal());

        return SaleDialogInstance;
    }

    /// <summary>
    /// Waits one frame, then clears the modal backing.
    /// </summary>
    IEnumerator DelayedHideModal() {
        yield return null;
        Modal = ModalMode.Off;
    }

    /// <summary>
    /// Unhooks from the current instance only, which is the one this handler was added to last.
    /// </summary>
    public void SaleDialog_OnClosed() {
        SaleDialogInstance.OnClosed -= SaleDialog_OnClosed;
    }

    public void ShowLevelUpDialog(Level newLevel, bool hasNewBet) {
        LevelUpDialog.DisplayLevelUp(newLevel, hasNewBet);
        Modal = ModalMode.Dialog;
    }

    public void ShowLevelUpSpinDialog(int level, int spinsGranted) {
        Modal = ModalMode.Dialog;
        LevelUpSpinDialog.Show(level, spinsGranted);
    }

    void OnLevelUpSpinDialogClose() {
        Modal = ModalMode.Off;
    }

    void OnLevelUpSpinDialogLobby() {
        LobbyFullLogic.StartOnWheel = true;
        if (OnGotoLobby != null) {
            OnGotoLobby(this, EventArgs.Empty);
        }
    }

    void LevelUpDialog_OnComplete(object sender, EventArgs e) {
        Modal = ModalMode.Off;
        // A level whose dialog type is "Bet" follows up with the bet reminder once the level-up
        // dialog is done.
        if (UserManager.Instance.User.Level.DialogType == "Bet") {
            ShowBetReminder();
        }

        if (OnLevelUpDialogClosed != null) {
            OnLevelUpDialogClosed();
        }
    }

    void LevelUpDialog_OnGotoNewMachine() {
        //Use the config, that was backed up before it was updated. The bundles loaded will be somewhat out of date, but that's good enough.
        var bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
            .Find(b => { return b.Level == UserManager.Instance.User.Level.LevelNum; });
        // If no bundle matches the new level, the player is sent to the lobby instead.
        if(bundle != null) {
            var machineId = bundle.Name;
            var loadType = bundle.LoadType;
            var simulateSpin = false;

            if (OnJumpToMachine != null) {
                OnJumpToMachine(machineId, loadType, simulateSpin);
            }
        }
        else if (OnGotoLobby != null) {
            OnGotoLobby(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Slides the summary down from y 400 to y 0 over 0.5 s with overshoot, holds for 1.75 s, then
    /// hides it. The whole run takes 2.25 s.
    /// </summary>
    public void DisplayFreeSpinDialog(double amount) {
        FreeSpinSummaryDialog.SetActive(true);

        FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().text = "You won " + Util.CreditFormat(amount) + " credits!";
        FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().Commit();

        FreeSpinSummaryDialog.transform.localPosition = new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 400, FreeSpinSummaryDialog.transform.localPosition.z);

        Sequence seq = new Sequence();

        seq.Append(HOTween.To(FreeSpinSummaryDialog.transform, .5f, new TweenParms().Prop("localPosition", new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 0, FreeSpinSummaryDialog.transform.localPosition.z)).Ease(EaseType.EaseOutBack)));

        seq.AppendInterval(1.75f);

        seq.AppendCallback(() => {
                FreeSpinSummaryDialog.SetActive(false);
            }
        );
        seq.Play();
    }

    /// <summary>
    /// During free spins the screen is kept awake, and any pending timer to restore sleep is
    /// cancelled.
    /// </summary>
    public void ShowFreeSpinCount(int count) {
        SetSpinButtonArt("slotmachine_button_freespin");
        SpinButtonText.gameObject.SetActive(true);
        SpinButtonText.text = count.ToString();
        SpinButtonText.Commit();

        CancelReenableSleep();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Autospin keeps the screen awake. Otherwise the 60 s restore timer starts.
    /// </summary>
    public void HideFreeSpinCount(bool autospinning = false) {
        if (autospinning) {
            SetSpinButtonArt("slotmachine_button_spin_auto");
            CancelReenableSleep();
        }
        else {
            SetSpinButtonArt("slotmachine_button_spin");
            StartReenableSleep();
        }
        SpinButtonText.gameObject.SetActive(false);
    }

    public void SpinExp(int count) {
        Vector3 origin = new Vector3(-60, 60, 0);
        StartCoroutine(DelayedDooberSpray(count));
    }

    /// <summary>
    /// Emission waits for the end of two frames before spraying count doobers over the given
    /// rectangle.
    /// </summary>
    IEnumerator DelayedDooberSpray(int count) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SpinDooberEmitter.Emit(count, .2f, Rect.MinMaxRect(-50, 100, 50, 40));
        yield return null;
    }

    public void SetSpinButtonArt(string name) {
        SpinButtonArt.SetSprite(name);
    }

    ModalMode modal;
    /// <summary>
    /// Off and Blocked both hide the backing. Dialog, UI and Machine each move it to their own
    /// depth. Any other visible mode keeps its current z.
    /// </summary>
    public ModalMode Modal {
        get {
            return modal;
        }
        set {
            modal = value;
            if (modal == ModalMode.Off || modal == ModalMode.Blocked)  {
                ModalBG.SetActive(false);
            }
            else {
                ModalBG.SetActive(true);
                Vector3 pos = ModalBG.transform.localPosition;
                switch(modal) {
                    case ModalMode.Dialog:
                        pos.z = -18.38f;
                        break;
                    case ModalMode.UI:
                        pos.z = 237.137f;
                        break;
                    case ModalMode.Machine:
                        pos.z = 998.077f;
                        break;
                }
                ModalBG.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Shows the dialog, plays the buy-credits voice line and fires the out-of-credits ad hook
    /// before the backing goes up.
    /// </summary>
    public void DisplayOutOfCreditsDialog() {
        this.OutOfCreditsDialog.gameObject.SetActive(true);
        SlotsAudioManager.Instance.PlaySound("VO_BuyCredits");
        AdManager.Instance.TriggerAdHook("sale_out_of_credits");
        Modal = ModalMode.Dialog;
    }

    /// <summary>
    /// Modal stays at Dialog while the purchase or sale flow takes over. The purchase dialog's own
    /// close handler clears it later.
    /// </summary>
    void OutOfCreditsDialog_OnBuy() {
        OutOfCreditsDialog.gameObject.SetActive(false);
        if (SaleManager.Instance.ActiveSale != null) {
            ShowSaleDialog();
        }
        else {
            PurchaseDialog.Open("ooCreditsDialog");
        }
    }

    void OutOfCreditsDialog_OnClose() {
        Modal = ModalMode.Off;
        OutOfCreditsDialog.gameObject.SetActive(false);
    }

    void PurchaseDialog_OnPurchaseComplete(object sender, EventArgs e) {
        UpdateCredits(UserManager.Instance.User.Credits);
    }

    void PurchaseDialog_OnClose(object sender, EventArgs e) {
        Modal = ModalMode.Off;
    }

    /// <summary>
    /// The block-complete event fires only if no quest dialog is open or queued once the rate-app
    /// flow closes.
    /// </summary>
    void RateAppFlow_OnClose() {
        Modal = ModalMode.Off;
        if (!HasDialogBlock() && OnDialogBlockComplete != null) {
            OnDialogBlockComplete();
        }
    }

    /// <summary>
    /// Started and stopped by name, because Unity's StopCoroutine(string) only stops coroutines
    /// that were started with a string. Each call restarts the three-second timer.
    /// </summary>
    public void ShowBetReminder() {
        StopCoroutine("TriggerBetReminder");
        StartCoroutine("TriggerBetReminder");
    }

    public void HideBetReminder() {
        StopCoroutine("TriggerBetReminder");
        BetReminderDialog.SetActive(false);
    }

    public IEnumerator TriggerBetReminder() {
        // The shown amount comes from the symbol pool's ExpValue at the time the reminder opens.
        BetReminderAmount.text = Util.CreditFormat(SymbolViewPool.Instance.ExpValue);
        BetReminderAmount.Commit();

        BetReminderDialog.SetActive(true);

        yield return new WaitForSeconds(3f);

        BetReminderDialog.SetActive(false);
    }

    /// <summary>
    /// Before a spin, credit and win tweens jump to their final values, so no roll-up carries over.
    /// The bet reminder is also hidden.
    /// </summary>
    public void ClearForSpin() {
        if (CreditTween != null && !CreditTween.isComplete) {
            CreditTween.Complete();
        }

        if (WinTween != null && !WinTween.isComplete) {
            WinTween.Complete();
        }

        HideBetReminder();
    }

    public void CancelReenableSleep() {
        StopCoroutine("ReenableSleep");
    }

    /// <summary>
    /// Restarts the timer, so the 60 seconds count from the latest call.
    /// </summary>
    public void StartReenableSleep() {
        StopCoroutine("ReenableSleep");
        StartCoroutine("ReenableSleep");
    }

    /// <summary>
    /// After 60 seconds without being cancelled, screen sleep goes back to the system setting.
    /// </summary>
    IEnumerator ReenableSleep() {
        yield return new WaitForSeconds(60);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        yield return null;
    }

    /// <summary>
    /// The backing goes up only when the rate-app flow actually fires for this win multiplier. Its
    /// close handler later clears it.
    /// </summary>
    public bool TryRateAppFlow(double winMultiplier) {
        if (RateAppFlow.TryFire(winMultiplier)) {
            Modal = ModalMode.Dialog;
            return true;
        }
        return false;
    }

    public void ShowTopToaster(ToasterConfig config) {
        if (Toaster == null || config == null)
            return;

        // The end position is fixed, and the start position is 170 units higher in y. Any
        // positions already set on the config are overwritten.
        config.EndPosition = new Vector3(0, 151.1f, 297.2f);
        config.StartPosition = config.EndPosition + new Vector3(0, 170, 0);
        Toaster.Queue(config);
    }
}
