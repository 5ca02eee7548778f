/*
 * Runs the lobby scene: Start moves the game state machine into the lobby state when coming from
 * loading or the lobby, builds the prize-wheel machine, orders the machine cards, fills the UI and
 * two card pages, wires the button events, and starts a once-a-second sale poll and a network
 * refresh coroutine. A card click either explains that the machine is locked, collects the daily
 * bonus and then enters the machine, or downloads a remote bundle first. Entering a machine always
 * ends in GotoMachine, which fills a scene-surviving LoadTarget and loads the "Slot" scene. The
 * wheel, bonus game and Facebook flows share per-instance state (Page, CurrentPage/NextPage,
 * DisableSpin, lastClick) and the static TriedFBSync and StartOnWheel flags, which outlive any one
 * lobby instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Engine.Machine;
using Engine;
using System.IO;
using Engine.Config;

public class LobbyFullLogic : MonoBehaviour
{    
    /// <summary>
    /// Horizontal slide offset for page turns: Next brings the new page in from +80 while the old
    /// one leaves toward -80, and Prev mirrors both signs.
    /// </summary>
    private static float TransitionDistance = 80f;
    /// <summary>
    /// Read and cleared by Start, so one request opens the wheel on exactly one lobby load.
    /// </summary>
    public static bool StartOnWheel { get; set; }
    /// <summary>
    /// Static, so it holds across lobby reloads; once set, UpdateFacebookState starts no further
    /// persistence sync.
    /// </summary>
    private static bool TriedFBSync = false;

    /// <summary>
    /// Created in Start before AttachListeners, which reads its spin count for the wheel display.
    /// </summary>
    private LobbyWheelMachine WheelMachine { get; set; }

    // Editor-set variables
    public tk2dUIScrollableArea CardScrollArea;
    public LobbyFullCard LobbyCardPrefab;
    public tk2dUIItem CrossPromoPrefab;
    public tk2dUIItem NextPageButton;
    public tk2dUIItem PrevPageButton;
    public tk2dUIItem MoreCreditsButton;
    public tk2dUIItem OptionsButton;
    public CollectCreditButton CollectAllButton;
    public tk2dUIItem GiftButton;
    public tk2dUIItem BonusGameButton;
    public tk2dUIItem FacebookButton;
    public tk2dUIItem SaleButton;
    public tk2dTextMesh SaleTimer;
    public tk2dUIItem BackToLobbyButton;
    public GameObject BonusReadyArrow;
    public FlyupText FlyupTextPrefab;
    public DooberEmitter CoinEmitter;
    public DooberEmitter SpinEmitter;
    public CreditView CreditView;
    public CreditView WheelCreditView;
    public tk2dTextMesh BonusGameButtonText;
    public tk2dTextMesh CreditButtonText;
    public tk2dTextMesh PlayerLevelText;
    public tk2dTextMesh WheelPlayerLevelText;
    public PrizeWheelElements PrizeWheel;
    public LobbyElements LobbyElements;
    public LobbyBonusGame BonusGame;
    public LobbyMusic Music;

    // Modal stuff
    public GameObject ModalBG;
    public Transform SaleRoot;
    public SaleDialog SaleDialog;
    /// <summary>
    /// Points at the most recently created sale dialog; each ShowSaleDialog call replaces it.
    /// </summary>
    public SaleDialog SaleDialogInstance;
    public PurchaseDialog PurchaseDialog;
    public GenericTextDialog GenericTextDialog;
    public MFSDialog MFSDialog;
    public FBGiftInbox GiftInbox;
    public FBLoginPrompt LoginDialog;
    public UIBadge GiftBadge;
    public UserModNotif ModNotif;
    public SingleButtonDialog HelpUnlockDialog;
    public SingleButtonDialog OutOfSpinsDialog;

    // State for rendering
    private LobbyPage CurrentPage { get; set; }
    /// <summary>
    /// Off-screen page that is refilled before each slide and swapped with CurrentPage when the old
    /// page finishes leaving.
    /// </summary>
    private LobbyPage NextPage { get; set; }
    /// <summary>
    /// Zero-based index of the page being shown; page turns and ShowMachineUnlock change it.
    /// </summary>
    private int Page { get; set; }
    /// <summary>
    /// Time.time of the last accepted page turn; page clicks less than one second after it are
    /// ignored.
    /// </summary>
    private float lastClick = 0f;  // hacktastic!
    /// <summary>
    /// True while SpinWheel runs, so a second spin click cannot start a spin over the first.
    /// </summary>
    private bool DisableSpin { get; set; }
    /// <summary>
    /// Looping source returned by SlotsAudioManager.Loop; PlayMusic stops it before starting
    /// another clip.
    /// </summary>
    private AudioSource CurrentMusic{ get; set; }

    /// <summary>
    /// SortAllCards must set LobbyPage.Bundles before CreatePages builds the pages, and
    /// LobbyElements.Active is set only at the end, so the Escape-to-quit check in Update does
    /// nothing until setup is finished.
    /// </summary>
    private void Start()
    {
        StatsManager.Instance.QuickEvent("Lobby_Started");
        Application.targetFrameRate = 60;

        // Any other current state is left alone; coming from loading or an existing lobby state, a
        // fresh LobbyGameState is entered.
        if (GameStateMachine.Instance.CurrentState is InitLoadingGameState || 
            GameStateMachine.Instance.CurrentState is LobbyGameState)
        {
            GameStateMachine.Instance.TransitionTo(new LobbyGameState());
        }

        User user = UserManager.Instance.User;

        WheelMachine = new LobbyWheelMachine(GameConfig.Instance.WheelRewards, GameConfig.Instance.WheelRewardPayouts, user.LastBundleConfig.Bundles, user);

        LobbyElements.Lobby = this;
        SortAllCards();
        PopulateUI();
        CreatePages();
        AttachListeners();
        UpdateFacebookState();
        CheckIncentives();
        // StartCoroutine runs the sale poll up to its first wait right away, so it may already
        // have shown the sale button.
        StartCoroutine(SaleCheckCoroutine());
        StartCoroutine(DoNetworkUpdates());

        StatsManager.Instance.ForceUpload();
        PlayMusic(Music.Lobby);

        // Sales system transition to production
        SaleButton.gameObject.SetActive(false);
        if (SaleManager.Instance.ActiveSale != null)
        {
            // With a sale already active, the sale incentive is rebuilt and the dialog opens
            // without waiting for a click.
            IncentiveManager.Instance.FlushAndCreateSaleIncentive();
            ShowSaleDialog();
        }

        // Programatically open the wheel
        if (LobbyFullLogic.StartOnWheel)
        {
            // Cleared before opening the wheel, so later lobby loads start on the card pages.
            LobbyFullLogic.StartOnWheel = false;
            this.BonusGameButton_OnClick();
        }

        StatsManager.Instance.QuickEvent("Lobby_StartCompleted");
        this.LobbyElements.Active = true;
    }

    private void Update()
    {
        // Escape quits the application only while LobbyElements.Active is true, which Start sets
        // as its last step.
        if (Input.GetKeyDown(KeyCode.Escape) && this.LobbyElements.Active)
        {
            UnityEngine.Debug.Log("Quitting");
            UnityEngine.Application.Quit();
        }
    }

    /// <summary>
    /// Polls once a second for as long as the lobby lives. The sale button is toggled only when its
    /// state differs from the sale state, and the timer text is replaced and committed only when
    /// the formatted string changes, so an unchanged timer is not rebuilt each second.
    /// </summary>
    private IEnumerator SaleCheckCoroutine()
    {
        while (true)
        {
            if (SaleManager.Instance.ActiveSale != null)
            {
                if (!SaleButton.gameObject.activeSelf)
                {
                    SaleButton.gameObject.SetActive(true);
                }

                string timeRemaining = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);                
                if (timeRemaining != SaleTimer.text)
                {
                    SaleTimer.text = timeRemaining;
                    SaleTimer.Commit();
                }
            }
            else
            {
                if (SaleButton.gameObject.activeSelf)
                {
                    SaleButton.gameObject.SetActive(false);
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Splits machines into played (XP above zero) and unplayed, sorts played by XP from high to
    /// low and unplayed by Lobby number from high to low, then puts played first. Example: A XP
    /// 120, B XP 0 Lobby 1, C XP 300, D XP 0 Lobby 3 gives C, A, D, B. List.Sort is not stable, so
    /// machines with equal keys may come out in any order.
    /// </summary>
    private void SortAllCards()
    {
        // Saw a weird bug where UserManager.User.LastBundleConfig.Bundles somehow got mutated during the Comparison
        // to contain eleven machines instead of six or seven, so let's suss out all the bundles here and avoid weirdness.
        List<BundleDescription> bundles = UserManager.Instance.User.LastBundleConfig.Bundles;
        User user = UserManager.Instance.User;

        List<BundleDescription> machinesPlayed = new List<BundleDescription>();
        List<BundleDescription> machinesNotPlayed = new List<BundleDescription>();
        foreach (BundleDescription bundle in bundles)
        {
            if (GameConfig.GetMachineXP(bundle, user) > 0)
            {
                machinesPlayed.Add(bundle);
            }
            else
            {
                machinesNotPlayed.Add(bundle);
            }
        }

        // Played ones are sorted by level descending
        machinesPlayed.Sort((BundleDescription a, BundleDescription b) =>
        {
            double xpA = GameConfig.GetMachineXP(a, user);
            double xpB = GameConfig.GetMachineXP(b, user);

            if (xpA == xpB)
            {
                return 0;
            }
            else if (xpA < xpB)
            {
                // A positive result when a has less XP places a after b, which gives the
                // high-to-low order.
                return 1;
            }

            return -1;
        });

        // Non-played ones are sorted by lobby descending
        machinesNotPlayed.Sort((BundleDescription a, BundleDescription b) =>
        {
            if (a.Lobby == b.Lobby)
            {
                return 0;
            }
            else if (a.Lobby < b.Lobby)
            {
                // Same rule on Lobby: higher Lobby numbers come first among unplayed machines.
                return 1;
            }

            return -1;
        });

        List<BundleDescription> sorted = new List<BundleDescription>();
        sorted.AddRange(machinesPlayed);
        sorted.AddRange(machinesNotPlayed);

        // Static list shared by every LobbyPage, and later searched by ShowMachineUnlock to find a
        // machine's page.
        LobbyPage.Bundles = sorted;
    }

    /// <summary>
    /// Called once from Start, so each handler is subscribed once. Each subscription is skipped
    /// when its editor reference is null. The collect button is hooked through its inner Button
    /// item.
    /// </summary>
    private void AttachListeners()
    {
        // Attach events
        if (NextPageButton != null)
        {
            NextPageButton.OnClick += NextPageButton_OnClick;
        }
        if (PrevPageButton != null)
        {
            PrevPageButton.OnClick += PrevPageButton_OnClick;
        }
        if (GiftButton != null)
        {
            GiftButton.OnClick += GiftButton_OnClick;
        }
        if (FacebookButton != null)
        {
            FacebookButton.OnClick += FacebookButton_OnClick;
        }
        if (MoreCreditsButton != null)
        {
            MoreCreditsButton.OnClick += MoreCreditsButton_OnClick;
        }
        if (BonusGameButton != null)
        {
            BonusGameButton.OnClick += BonusGameButton_OnClick;
        }
        if (BonusGame != null)
        {
            BonusGame.OnExitedGame += OnBonusGameExited;
            BonusGame.OnGotoMachine += ShowMachineUnlock;
        }
        if (CollectAllButton != null)
        {
            CollectAllButton.Button.OnClick += CollectAllButton_OnClick;
        }
        if (BackToLobbyButton != null)
        {
            BackToLobbyButton.OnClick += BackToLobbyButton_OnClick;
        }
        if (SaleButton != null)
        {
            SaleButton.OnClick += SaleButton_OnClick;
        }
        if (PrizeWheel != null && PrizeWheel.PrizeWheel != null)
        {
            // Seeds the wheel's spin display from the machine before spin clicks are handled.
            PrizeWheel.PrizeWheel.SetWheelSpinCount(WheelMachine.NumberOfSpins);
            PrizeWheel.PrizeWheel.OnSpinClick += OnPrizeWheelSpinClick;
        }
    }

    private void UpdateFacebookState()
    {
        // The login and gift buttons show only when FB is ready and the experiment is on; the login
        // button also needs the login bonus not granted, so the bonus resource hides it for good.
        bool fbEnabled = FB.IsInitialized && !UserManager.Instance.User.Resources.ContainsKey("FBLoginBonus") &&
            UserManager.Instance.GetExperiment("FacebookLogin") > 0;

        FacebookButton.gameObject.SetActive(fbEnabled);
        // The gift button ignores the login bonus, so it stays visible after the login button is
        // hidden.
        GiftButton.gameObject.SetActive(FB.IsInitialized && UserManager.Instance.GetExperiment("FacebookLogin") > 0);

        // Runs at most once per run of the app for an existing Facebook user, because the static
        // flag is set before the sync starts.
        if (UserManager.Instance.User.IsFBUser && !TriedFBSync)
        {
            TriedFBSync = true;
            
            if (FB.IsInitialized)
            {
                StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
            }
            else
            {
                // If Facebook is not ready yet, the sync is deferred to the OnFBInitialized event;
                // any exception while starting it there is logged instead of thrown.
                UserManager.Instance.OnFBInitialized += () => 
                {
                    try
                    {
                        StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
                    }
                    catch
                    {
                        UnityEngine.Debug.Log("FB didnt initialize while user was in the lobby");
                    }
                };
            }
        }

        // Try to handle requests.  Typically this should be handled during the loading but
        // it's pretty likely the user is navigating back into the lobby from a machine endgame or similar.
        GiftBadge.Hide();
        // A logged-in user gets the pending request count on the gift badge; anyone else may see
        // the login prompt.
        if (FB.IsLoggedIn)
        {
            FacebookManager.Instance.GetRequests(requests =>
            {
                GiftBadge.Show(requests.Count);
            }, false);
        }
        else
        {
            this.TryShowFBLogin();
        }
    }

    /// <summary>
    /// Collects rewards from due incentives, then rebuilds the noon incentive and refreshes the
    /// list. The roll-up sounds and stat event fire once if any granted incentive contains a
    /// "Credits" resource. The inner break and the outer check stop the search at the first such
    /// reward. The user is saved whether or not anything was granted.
    /// </summary>
    public void CheckIncentives()
    {
        List<Incentive> granted = IncentiveManager.Instance.CollectRewards();
        IncentiveManager.Instance.FlushAndCreateNoonIncentive();
        IncentiveManager.Instance.RefreshIncentives();

        bool playSound = false;
        foreach (Incentive inc in granted)
        {
            if (inc.Reward != null && inc.Reward.Count > 0)
            {
                foreach (Resource reward in inc.Reward)
                {
                    if (reward.Name == "Credits")
                    {
                        playSound = true;
                        break;
                    }
                }

                if (playSound)
                {
                    break;
                }
            }
        }

        if (playSound)
        {
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
            StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
        }

        UserManager.Instance.Save();
    }

    /// <summary>
    /// Runs the lobby's network work in a fixed order: fetch the bundle config, fetch a per-user
    /// mod file, send experiment stats, start asset preloading, fire an ad hook, and queue new
    /// machine data downloads. The second request is made whatever happened to the first.
    /// </summary>
    private IEnumerator DoNetworkUpdates()
    {
        // Look up the bundles file
        WWW bundlewww = new WWW(PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles.bytes");
        yield return bundlewww;

        // An empty error string means the request succeeded; on failure the current config and the
        // cached file stay as they were.
        if (string.IsNullOrEmpty(bundlewww.error))
        {
            try
            {
                Stream stream = new MemoryStream(bundlewww.bytes);
                // Parsing comes before the assignment and the disk write, so bytes that fail to
                // parse are neither used nor cached.
                BundleConfig bundle = new BundleConfig(stream);
                // Pages were already sorted from the old config in Start; the new config only
                // affects code that reads LastBundleConfig from here on.
                UserManager.Instance.User.LastBundleConfig = bundle;
                UnityEngine.Debug.Log("Bundle file loaded from Net");

                // Save it to file for use next session
                File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_BUNDLE_BYTES_NAME, bundlewww.bytes);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(("Exception while retrieving bundle file from net:\n" + e.ToString()));
            }
        }

        // Check the network for a usermod file
        UnityEngine.Debug.Log("Checking network for user " + UserManager.Instance.User.UserID);
        // The mod file is looked up under the user's ID.
        WWW usermodwww = new WWW(PlatformConstants.S3_BASE + "/Users/" + UserManager.Instance.User.UserID + "/UserMod.bytes");
        yield return usermodwww;
        if (string.IsNullOrEmpty(usermodwww.error))
        {
            try
            {
                StatsManager.Instance.QuickEvent("UserMod_Found", true);
                Stream stream = new MemoryStream(usermodwww.bytes);
                UserMod userMod = new UserMod(stream);
                // Version is logged and a message shown only when the mod actually executed; an
                // empty message shows nothing, and a message also turns on the modal background.
                if (userMod.TryExecuteMod(UserManager.Instance.User))
                {
                    StatsManager.Instance.LogEvent("UserMod_Executed", new Dictionary<string, object>()
                    {
                        { "Version", userMod.Version }
                    }, false, 0L, true);

                    if (!string.IsNullOrEmpty(userMod.Message))
                    {
                        ModNotif.Text.text = userMod.Message;
                        ModNotif.Text.Commit();
                        ModNotif.gameObject.SetActive(true);
                        ModalBG.SetActive(true);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(("Exception while retrieving usermod file from net:\n" + e.ToString()));
            }
        }
        else
        {
            // Any request error, a missing file included, ends up here.
            UnityEngine.Debug.Log("No UserMod found!");
        }

        // Send any pending experiment stats since basically everything is done with the net here
        StatsManager.Instance.SendExperimentStats();

        StartCoroutine(AssetBundleManager.Instance.PreloadLoop(0f, 5f));

        // The first lobby load of the session fires "session_start" and sets the flag; every later
        // load fires "return_to_lobby".
        if (AdManager.Instance.LoadedLobbyOnce)
        {
            AdManager.Instance.TriggerAdHook("return_to_lobby");
        }
        else
        {
            AdManager.Instance.TriggerAdHook("session_start");
            AdManager.Instance.LoadedLobbyOnce = true;
        }

        // Add this to the end of the coroutine to download data for new machines
        AssetBundleManager.Instance.DownloadNewData();
    }

    /// <summary>
    /// Logs the attempt, then opens the login dialog, whose handler does the actual login.
    /// </summary>
    private void FacebookButton_OnClick()
    {
        StatsManager.Instance.LogEvent("FacebookAttemptAuth", new Dictionary<string, object>(), false);
        this.ShowFacebookLoginDialog();
    }

    /// <summary>
    /// Shows the login prompt for users not yet on Facebook who are in the FacebookLogin
    /// experiment, based on the stored "FBLoginPrompt" count. With a count of 0 no dialog is shown,
    /// with 1 it is shown, and from 2 up the method returns before touching the resource. Each call
    /// that reaches the end passes a count of 1 to UpdateResource.
    /// </summary>
    public void TryShowFBLogin()
    {
        User user = UserManager.Instance.User;
        if (user.IsFBUser || FB.IsLoggedIn)
        {
            return;
        }

        if (UserManager.Instance.GetExperiment("FacebookLogin") == 0)
        {
            return;
        }

        Resource res = user.GetResource("FBLoginPrompt");

        int attempts = (int)res.Count;
        if (attempts >= 2)
        {
            return;
        }

        if (attempts == 1)
        {
            this.ShowFacebookLoginDialog();
        }

        user.UpdateResource(new Resource()
        {
            Name = "FBLoginPrompt",
            Count = 1
        });
    }

    /// <summary>
    /// Merges the local user with the user stored through ParsePersistence and grants the login
    /// bonus. The load is polled every half second for up to 20 tries, about ten seconds; on
    /// timeout an error dialog is shown and no bonus is given. XP moves to whichever side has less,
    /// the local user gets 2500 credits and the "FBLoginBonus" resource, and the success dialog
    /// waits for both the three-second coin animation and any remote save.
    /// </summary>
    private IEnumerator TryGrantFacebookBonus()
    {
        bool waiting = true;
        bool waitForSave = false;
        User facebookUser = null;
        User localUser = UserManager.Instance.User;
        ParsePersistence parse = new ParsePersistence();
        parse.LoadUser((User user) =>
        {
            facebookUser = user;
            waiting = false;
        });

        int tries = 0;
        while (waiting && tries < 20)
        {
            yield return new WaitForSeconds(0.5f);
            tries++;
        }

        // Still waiting after the polling means the load callback never ran; the method stops
        // here.
        if (waiting)
        {
            StatsManager.Instance.LogEvent("ParseLoadUserTimeout", new Dictionary<string, object>(), false);
            this.GenericTextDialog.Show("There was an error synchronizing your progress. Please check your connection or try again later.", null, null);
            yield break;
        }

        bool forceSave = false;
        // No stored user: a new one starting with 25000 credits is set up, and forceSave makes
        // sure it gets written.
        if (facebookUser == null)
        {
            StatsManager.Instance.LogEvent("ParseNewUser", new Dictionary<string, object>(), false);
            facebookUser = new User()
            {
                Credits = 25000
            };

            facebookUser.EnsureSetup();
            facebookUser.SetupNewUser();
            forceSave = true;
        }
        else
        {
            StatsManager.Instance.LogEvent("ParseExistingUser", new Dictionary<string, object>(), false);
        }

        // Check for persistence syncing
        if (facebookUser.Exp < localUser.Exp || forceSave)
        {
            facebookUser.Exp = localUser.Exp;
            facebookUser.CheckLevelUp(true);

            waitForSave = true;
            StatsManager.Instance.LogEvent("FBSyncTryUpdateFBExp", new Dictionary<string, object>(), false);
            parse.SaveUser(facebookUser, () =>
            {
                StatsManager.Instance.LogEvent("FBSyncSavedFBExp", new Dictionary<string, object>(), false);
                waitForSave = false;
            });
        }
        else if (localUser.Exp < facebookUser.Exp)
        {
            localUser.Exp = facebookUser.Exp;
            localUser.CheckLevelUp(true);

            StatsManager.Instance.LogEvent("FBSyncSavedMobileExp", new Dictionary<string, object>(), false);
        }
        else
        {
            waitForSave = false;
            StatsManager.Instance.LogEvent("FBSyncNotNeeded", new Dictionary<string, object>(), false);
        }

        // Update user credits
        double rewardCredits = 2500;
        // This resource is what makes UpdateFacebookState hide the login button on later loads.
        localUser.Resources.Add("FBLoginBonus", new Resource()
        {
            Name = "FBLoginBonus",
            Count = 1
        });
        localUser.Credits += rewardCredits;
        localUser.IsFBUser = true;

        // Save immediately
        UserManager.Instance.Save();
        StatsManager.Instance.LogEvent("FBSyncCreditsGranted", new Dictionary<string, object>(), false);
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

        float durationSeconds = 3f;
        // Credit display resumes after the same three seconds the coins take to fly.
        StartCoroutine(this.DelayedCreditUpdate(durationSeconds));
        this.CoinEmitter.Emit(60, durationSeconds, Rect.MinMaxRect(-150f, 100f, -50f, 40f));
        FlyupText flyup = GameObject.Instantiate(this.FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
        flyup.Fire("+" + rewardCredits + " Credits", new Vector3(240f, -164.8704f, 412f));
        yield return new WaitForSeconds(durationSeconds);

        // Polls each frame until the remote save callback clears the flag.
        while (waitForSave)
        {
            yield return null;
        }

        this.GenericTextDialog.Show("You've successfully connected! Enjoy your free credits! You can now exchange gifts and play on anything!", null, null);
        // The remote user is added as an extra persistence target only after the success dialog.
        UserManager.Instance.AddPersistence(FBParseSyncPersistence.FromParsePersistence(parse, facebookUser));

        TriedFBSync = true;
    }

    /// <summary>
    /// Checks run in order: no spins left shows the out-of-spins dialog even mid-spin; then a busy
    /// wheel or a running SpinWheel ignores the click. The displayed count drops by one right away
    /// from the count taken before Spin; a free-spin reward is corrected when the wheel stops.
    /// </summary>
    private void OnPrizeWheelSpinClick(LobbyWheel wheel)
    {
        if (!this.WheelMachine.CanSpin())
        {
            // Set, not added, so repeated attempts still go back to the lobby once.
            this.OutOfSpinsDialog.OnClicked = this.BackToLobbyButton_OnClick;
            this.OutOfSpinsDialog.Show();
            return;
        }

        if (!wheel.IsIdle)
        {
            return;
        }

        if (DisableSpin)
        {
            return;
        }

        // Paused so the wheel's credit counter doesn't show the win before the wheel stops;
        // SpinWheel resumes it.
        WheelCreditView.PauseUpdates();
        int spins = this.WheelMachine.NumberOfSpins;
        LobbyWheelResult result = this.WheelMachine.Spin();
        if (result != null)
        {
            if (result.CreditGain > 0)
            {
                if (result.AwardedBundle != null)
                {
                    // Credits that come with an awarded machine are tracked under their own inflow
                    // name.
                    UserManager.Instance.User.Stats.TrackInflow("wheelDuplicateMachine", result.CreditGain);
                }
                else
                {
                    UserManager.Instance.User.Stats.TrackInflow("wheel", result.CreditGain);
                }
            }

            if (result.FreeSpinGain > 0)
            {
                UserManager.Instance.User.Stats.TrackWheelSpinInflow("wheel", result.FreeSpinGain);
            }

            Dictionary<WheelRewardType, double> payouts = this.WheelMachine.GetPayoutMap();
            // A reward type missing from the payout map is logged with a value of 1.
            double probability = 1;
            if (payouts.ContainsKey(result.WheelReward.RewardType))
            {
                probability = payouts[result.WheelReward.RewardType];
            }

            StatsManager.Instance.LogEvent("wheelReward", new Dictionary<string, object>()
            {
                { result.WheelReward.RewardType.ToString(), probability }
            }, false);

            // Log the awarded bundle name seperately for each lobby
            if (result.AwardedBundle != null)
            {
                int lobby = result.AwardedBundle.Lobby;
                string lobbyStr = lobby.ToString();

                // Lobby 1, 2 and 3 are logged as bronze, silver and gold; any other number is
                // logged as its digits, so Lobby 4 gives "4".
                if (lobby == 1)
                {
                    lobbyStr = "bronze";
                }
                else if (lobby == 2)
                {
                    lobbyStr = "silver";
                }
                else if (lobby == 3)
                {
                    lobbyStr = "gold";
                }

                StatsManager.Instance.LogEvent("matchBonus", new Dictionary<string, object>
                {
                    { "rarity", lobbyStr },
                    { "id", result.AwardedBundle.Name }
                });
            }

            this.StartCoroutine(this.SpinWheel(wheel, result));
        }

        // Example: with 3 spins before the click, the wheel shows 2 right away.
        wheel.SetWheelSpinCount(spins - 1);
        UserManager.Instance.Save();
    }

    /// <summary>
    /// Drives one spin: blocks new spins, waits for the wheel's start phase, tells it to stop on
    /// the result's reward type, then waits until it is idle. A bonus-game reward with a machine
    /// waits 3 seconds and opens the bonus game with every wheel bundle; anything else waits 1
    /// second. The credit view and spin input are restored only at the end.
    /// </summary>
    private IEnumerator SpinWheel(LobbyWheel wheel, LobbyWheelResult result)
    {        
        this.DisableSpin = true;

        wheel.StartSpin();

        while (wheel.IsStarting)
        {
            yield return null;
        }

        // Stop at the reward
        wheel.StopAtReward(result.WheelReward.RewardType);

        // Wait for idle state
        while (!wheel.IsIdle)
        {
            yield return null;
        }

        Engine.Config.WheelRewardType rewardType = result.WheelReward.RewardType;

        // A bonus-game reward with no awarded machine takes the one-second path instead.
        if (rewardType == WheelRewardType.BonusGame && result.AwardedBundle != null)
        {
            yield return new WaitForSeconds(3f);
            this.BonusGame.Populate(result, this.WheelMachine.Bundles.ToArray());
            this.BonusGame.TransitionIn();
            this.PlayMusic(Music.BonusGame);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            if (rewardType == WheelRewardType.FreeSpin)
            {
                // A free spin changed the machine's count after the click set the display, so the
                // display is read back from the machine.
                wheel.SetWheelSpinCount(this.WheelMachine.NumberOfSpins);
            }
        }

        WheelCreditView.ResumeUpdates();
        this.DisableSpin = false;
    }

    /// <summary>
    /// The bonus game is closed and the wheel music comes back.
    /// </summary>
    private void OnBonusGameExited()
    {
        this.BonusGame.TransitionOut();
        this.PlayMusic(Music.Wheel);
    }

    /// <summary>
    /// Clicks are ignored while the wheel is not idle. The current page is refilled inside the
    /// wheel's exit callback, so it shows fresh card and bonus state when the lobby slides back in.
    /// </summary>
    private void BackToLobbyButton_OnClick()
    {
        // Dont handle this while post-spin stuff is going on
        if (!this.PrizeWheel.PrizeWheel.IsIdle)
        {
            return;
        }

        this.PrizeWheel.TransitionOut(() =>
        {
            this.CurrentPage.PopulateCards(this.Page, this.IsDailyBonusCollectable());
            this.LobbyElements.TransitionIn();
        });
        this.PlayMusic(Music.Lobby);
    }

    private void SaleButton_OnClick()
    {
        this.ShowSaleDialog();
    }

    /// <summary>
    /// Each call instantiates a new dialog from the prefab under SaleRoot, hands it the purchase
    /// dialog, and listens for its close.
    /// </summary>
    private SaleDialog ShowSaleDialog()
    {
        GameObject go = Util.InstantiateOnParent(SaleDialog.gameObject, SaleRoot);
        this.SaleDialogInstance = go.GetComponent<SaleDialog>();
        this.SaleDialogInstance.Initialize(this.PurchaseDialog);
        this.SaleDialogInstance.OnClosed += SaleDialog_OnClosed;
        return this.SaleDialogInstance;
    }

    /// <summary>
    /// Unsubscribes from whichever dialog SaleDialogInstance points at now, which is the most
    /// recently created one.
    /// </summary>
    public void SaleDialog_OnClosed()
    {
        this.SaleDialogInstance.OnClosed -= SaleDialog_OnClosed;
    }

    /// <summary>
    /// Does nothing unless the bonus is due. It sums each played machine's daily reward for its
    /// level, grants that with a flyup, card credit rain and a delayed counter update, adds wheel
    /// spins for the time since the last collection, rebuilds the daily bonus incentive, saves, and
    /// restarts the countdown.
    /// </summary>
    private void CollectAllButton_OnClick()
    {        
        if (!IsDailyBonusCollectable())
        {
            return;
        }

        User user = UserManager.Instance.User;

        // Track the time difference
        TimeSpan timeDiff = DateTime.Now - user.LastCollection;
        // The gap is measured before the timestamp is reset, because the spin grant below is based
        // on it.
        user.LastCollection = DateTime.Now;

        // Grant credits to the user based on their machine levels
        List<BundleDescription> bundles = user.LastBundleConfig.Bundles;

        var queryPlayedBundles =
            from b in bundles
            where GameConfig.GetMachineXP(b, user) > 0
            select b;

        double creditToGive = 0;
        foreach (BundleDescription bundle in queryPlayedBundles)
        {
            double xp = GameConfig.GetMachineXP(bundle, user);
            MachineLevel level = GameConfig.Instance.GetMachineLevelForXP(xp, bundle.Lobby);
            // Lobby numbers start at 1, so the reward table is indexed with Lobby - 1. Example: a
            // Lobby 1 machine whose level pays 100 at index 0 plus a Lobby 2 machine paying 250 at
            // index 1 gives 350.
            creditToGive += level.DailyBonusCreditReward[bundle.Lobby - 1];
        }

        UnityEngine.Debug.Log("Granting " + creditToGive + " Credits");

        // Track the credits as an inflow
        user.Stats.TrackInflow("machineDailyBonus", creditToGive);

        if (creditToGive > 0)
        {
            //Fire a flyup at the collect button for the sum of the machine rewards.
            Vector3 position = this.CollectAllButton.transform.position;
            FlyupText flyup = GameObject.Instantiate(this.FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
            flyup.SmallMode = true;
            flyup.gameObject.layer = 5;
            flyup.transform.localScale = new Vector3(3f, 3f, 3f);
            flyup.Fire("+" + creditToGive, position + new Vector3(0f, 5f, -0.5f));

            //Then do credit rain on the cards.
            LobbyFullCard[] uncollected = this.CurrentPage.GetUncollectedCards();
            foreach (LobbyFullCard card in uncollected)
            {
                card.EmitCredits(this.CreditView.gameObject);
            }

            //Finally, update the credit counter since there's probably a huge change.
            this.CreditView.PauseUpdates();
            user.Credits += creditToGive;
            StartCoroutine(DelayedCreditUpdate(1f));
        }

        // Check for spin credit
        int hours = (int)timeDiff.TotalHours;

        // 4 hours per credit, and you can't get more than 3 at a time
        hours = hours / 4;
        if (hours > 3) hours = 3;
        if (hours > 0)
        {
            UserManager.Instance.User.Stats.TrackWheelSpinInflow("dailyBonus", hours);
            user.UpdateResource(new Resource()
            {
                Name = Engine.Machine.LobbyWheelMachine.SpinAmountKey,
                Count = hours
            });

            // Emit the spins
            if (this.SpinEmitter != null)
            {
                this.SpinEmitter.Emit(hours, 1f, Rect.MinMaxRect(-1f, 1f, 1f, -1f));
            }
        }

        // Do incentive refreshing and saving
        IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
        UserManager.Instance.Save();

        // Restart the collection timer
        StartCoroutine(UpdateCollectionTimer());
    }

    /// <summary>
    /// Waits, plays the collect sound, lets the credit view update again, and refreshes the spin
    /// label; both credit grants use it.
    /// </summary>
    private IEnumerator DelayedCreditUpdate(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        SlotsAudioManager.Instance.Play(this.Music.CollectBonus);
        this.CreditView.ResumeUpdates();
        RefreshBonusGameButtonText();
    }

    /// <summary>
    /// Hides the ready arrow, swaps the lobby for the wheel, and refreshes the wheel's payouts from
    /// the machine's payout map.
    /// </summary>
    private void BonusGameButton_OnClick()
    {
        this.BonusReadyArrow.SetActive(false);
        this.LobbyElements.TransitionOut();
        this.PrizeWheel.TransitionIn();
        this.PrizeWheel.PrizeWheel.UpdatePayouts(this.WheelMachine.GetPayoutMap());
        this.PlayMusic(Music.Wheel);
    }

    /// <summary>
    /// Picks a random machine, passes a 500-count resource under its XP key to UpdateResource, and
    /// refills the current page.
    /// </summary>
    private void DEBUG_GrantRandomMachine()
    {
        User user = UserManager.Instance.User;
        List<BundleDescription> bundles = user.LastBundleConfig.Bundles;

        int index = UnityEngine.Random.Range(0, bundles.Count);
        BundleDescription grantTarget = bundles[index];
        UnityEngine.Debug.Log("Leveling up " + grantTarget.Name);

        string gameXPKey = GameConfig.GetMachineXPResourceKey(grantTarget);
        user.UpdateResource(new Resource()
        {
            Name = gameXPKey,
            Count = 500
        });

        this.CurrentPage.PopulateCards(Page, IsDailyBonusCollectable());
    }

    /// <summary>
    /// Opens the purchase dialog from the lobby with the modal background behind it; the background
    /// is hidden when the dialog closes.
    /// </summary>
    private void MoreCreditsButton_OnClick()
    {
        this.PurchaseDialog.Open("lobby", false);
        this.PurchaseDialog.OnClose += (object o, EventArgs e) =>
        {
            ModalBG.SetActive(false);
        };
        ModalBG.SetActive(true);
    }

    /// <summary>
    /// A logged-in user needs both gift dialogs assigned; pending requests open the inbox, and no
    /// requests (or null) open the send-gifts view. A user who isn't logged in gets a message first
    /// and then the login dialog.
    /// </summary>
    private void GiftButton_OnClick()
    {
        if (FB.IsLoggedIn)
        {
            if (this.MFSDialog == null)
            {
                return;
            }

            if (GiftInbox == null)
            {
                return;
            }

            FacebookManager.Instance.GetRequests(requests =>
            {
                if (requests == null || requests.Count == 0)
                {
                    this.ShowSendGifts();
                }
                else
                {
                    this.ShowGiftInbox(requests);
                }
            }, true);
        }
        else
        {
            // This handler lasts for this showing: the dialog takes it off when it closes.
            this.GenericTextDialog.OnClose += () => { this.ShowFacebookLoginDialog(); };
            this.GenericTextDialog.Show("You need to be logged into Facebook to send and receive gifts.", null, null);
        }
    }

    private void ShowFacebookLoginDialog()
    {
        // The handler is added each time the dialog is shown; the dialog takes it off when it
        // closes, so one login press runs it once.
        this.LoginDialog.OnLoginFacebook += () =>
        {
            // Already logged in: only logs success and hides the button; no bonus is granted on
            // this path.
            if (FB.IsLoggedIn)
            {
                StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>(), false);
                FacebookButton.gameObject.SetActive(false);
            }
            else
            {
                // Logs in with the "user_friends" permission; only a successful login starts the
                // bonus grant.
                FB.Login("user_friends", (FBResult r) =>
                {
                    if (FB.IsLoggedIn)
                    {
                        StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>(), false);
                        FacebookButton.gameObject.SetActive(false);
                        StartCoroutine(this.TryGrantFacebookBonus());
                    }
                    else
                    {
                        StatsManager.Instance.LogEvent("FacebookAuthFailed", new Dictionary<string, object>(), false);
                    }
                });
            }
        };

        this.LoginDialog.Show();
    }

    /// <summary>
    /// Fetches friends before showing the inbox. The inbox's send-gifts action opens the send
    /// dialog, and each opened gift updates the badge.
    /// </summary>
    private void ShowGiftInbox(List<FBRequest> requests)
    {
        if (GiftInbox == null)
        {
            return;
        }

        FacebookManager.Instance.GetFriends(friends =>
        {
            GiftInbox.gameObject.SetActive(true);
            GiftInbox.Populate(requests, friends, () =>
            {
                this.ShowSendGifts();
            }, 
            this.OnGiftOpened);
        });
    }

    /// <summary>
    /// The badge shows the count of requests that are still unopened.
    /// </summary>
    private void OnGiftOpened(FBRequest request, int remaining)
    {
        if (GiftBadge != null)
        {
            GiftBadge.Show(remaining);
        }
    }

    /// <summary>
    /// The send-gifts dialog is shown only after the friend list arrives.
    /// </summary>
    private void ShowSendGifts()
    {
        FacebookManager.Instance.GetFriends(friends =>
        {
            this.MFSDialog.gameObject.SetActive(true);
            this.MFSDialog.Populate(friends);
        });
    }

    /// <summary>
    /// Hooks the credit views to the user, writes the level labels, and sets the collect button's
    /// ready state. A countdown starts only when the bonus isn't due and the button label exists.
    /// With spins available, the ready arrow starts 30 units higher and bounces back to where it
    /// was over 2 seconds after a 0.1-second delay. Ends by setting the page buttons and hiding the
    /// wheel.
    /// </summary>
    private void PopulateUI()
    {
        User user = UserManager.Instance.User;

        if (this.CreditView != null)
        {
            this.CreditView.ListenForChanges(user);
        }

        if (WheelCreditView != null)
        {
            WheelCreditView.ListenForChanges(user);
        }

        if (PlayerLevelText != null)
        {
            this.PlayerLevelText.text = string.Format("Level {0}", user.Level.LevelNum);
        }

        if (WheelPlayerLevelText != null)
        {
            WheelPlayerLevelText.text = string.Format("Level {0}", user.Level.LevelNum);
        }

        // Setup and update the button text
        bool isPlayerMachineLoaded = IsDailyBonusCollectable();
        this.CollectAllButton.IsReady = isPlayerMachineLoaded;
        if (!isPlayerMachineLoaded && CreditButtonText != null)
        {
            StartCoroutine(UpdateCollectionTimer());
        }

        // Show/hide bonus game timer
        int spinCount = LobbyWheelMachine.GetNumberOfSpins(user);
        if (this.BonusReadyArrow != null && spinCount > 0)
        {
            this.RefreshBonusGameButtonText();

            Vector3 originalPos = this.BonusReadyArrow.transform.localPosition;
            this.BonusReadyArrow.transform.localPosition = originalPos + new Vector3(0, 30f);
            HOTween.To(
                this.BonusReadyArrow.transform,
                2,
                new TweenParms().Delay(0.1f).Prop("localPosition", originalPos).Ease(EaseType.EaseOutBounce));

            this.BonusReadyArrow.SetActive(true);
        }

        this.SetButtonsBasedOnPage();
        PrizeWheel.Hide();
    }

    /// <summary>
    /// The first page hides Prev, the last page hides Next, and every page in between shows both.
    /// </summary>
    private void SetButtonsBasedOnPage()
    {
        // Show/hide page buttons
        if (this.Page == 0)
        {
            this.PrevPageButton.gameObject.SetActive(false);
            this.NextPageButton.gameObject.SetActive(true);
        }
        else if (this.Page == LobbyPage.GetPageCount() - 1)
        {
            this.PrevPageButton.gameObject.SetActive(true);
            this.NextPageButton.gameObject.SetActive(false);
        }
        else
        {
            this.PrevPageButton.gameObject.SetActive(true);
            this.NextPageButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The hidden page is built up front so page turns can reuse it. Example: with Page 0 and three
    /// pages it starts as page 1; page turns refill it before it slides in.
    /// </summary>
    private void CreatePages()
    {
        this.CurrentPage = this.BuildPage(this.Page);

        // Create a next page, but it's not visible
        this.NextPage = this.BuildPage((this.Page + 1) % (LobbyPage.GetPageCount() + 1));
        this.NextPage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: 1 spin gives "1 Spin", 4 gives "4 Spins", and 0 gives "Spin". The wheel's own count
    /// is synced from the machine too.
    /// </summary>
    public void RefreshBonusGameButtonText()
    {
        int spinCount = LobbyWheelMachine.GetNumberOfSpins(UserManager.Instance.User);
        if (this.BonusGameButtonText != null && spinCount > 0)
        {
            if (spinCount == 1)
            {
                this.BonusGameButtonText.text = string.Format("{0} Spin", spinCount);
            }
            else
            {
                this.BonusGameButtonText.text = string.Format("{0} Spins", spinCount);
            }
        }
        else
        {
            BonusGameButtonText.text = "Spin";
        }

        if (PrizeWheel.PrizeWheel != null)
        {
            PrizeWheel.PrizeWheel.SetWheelSpinCount(WheelMachine.NumberOfSpins);
        }
    }

    /// <summary>
    /// Creates a page object at the origin of the scroll area's content container, with this
    /// lobby's card and cross-promo handlers subscribed once, and fills it for the given index.
    /// </summary>
    private LobbyPage BuildPage(int pageIndex)
    {
        GameObject pageGO = new GameObject("LobbyPage");
        pageGO.transform.parent = this.CardScrollArea.contentContainer.transform;
        pageGO.transform.localPosition = Vector3.zero;
        LobbyPage lobby = pageGO.AddComponent<LobbyPage>();

        // Initialize
        lobby.LobbyCardPrefab = LobbyCardPrefab;
        lobby.CrossPromoPrefab = CrossPromoPrefab;
        lobby.OnCardClick += OnCardClick;
        lobby.OnCrossPromoClick += OnCrossPromoClick;
        lobby.PopulateCards(pageIndex, this.IsDailyBonusCollectable());

        return lobby;
    }

    /// <summary>
    /// The ready time is fixed when the coroutine starts; the label is updated once a second until
    /// the bonus is due. Example: 1 h 5 min 9 s left shows "1:05:09". The label then reads "Collect
    /// All" and the button becomes ready.
    /// </summary>
    private IEnumerator UpdateCollectionTimer()
    {
        User user = UserManager.Instance.User;
        DateTime readyTime = user.LastCollection + TimeSpan.FromMinutes(user.DailyBonusMinuteDuration);
        while (!IsDailyBonusCollectable())
        {
            TimeSpan remaining = readyTime - DateTime.Now;
            this.CreditButtonText.text = string.Format(
                "{0}:{1:00}:{2:00}", 
                remaining.Hours, 
                remaining.Minutes, 
                remaining.Seconds);
            yield return new WaitForSeconds(1f);
        }

        this.CreditButtonText.text = "Collect All";
        this.CollectAllButton.IsReady = true;
    }

    /// <summary>
    /// A machine with zero XP only gets the help dialog. If the daily bonus is due, it is collected
    /// first and the machine is entered 2 seconds later. Otherwise a "Remote" machine is downloaded
    /// before entry, and any other machine is entered at once.
    /// </summary>
    private void OnCardClick(LobbyFullCard card)
    {
        if (card == null)
        {
            return;
        }

        // Special level 0 handling, not available to play
        double xp = GameConfig.GetMachineXP(card.Bundle, UserManager.Instance.User);
        if (xp == 0)
        {
            HelpUnlockDialog.Show();
            return;
        }

        if (this.IsDailyBonusCollectable())
        {
            // The button is marked not ready before collecting, so its ready look is removed as
            // soon as the card is clicked.
            this.CollectAllButton.IsReady = false;
            this.CollectAllButton_OnClick();

            //Wait some reasonable amount of time and then transition to the selected game.
            this.StartCoroutine(this.DelayedMachineEntry(2f, card.Bundle, card));
        }
        else
        {
            if (card.Bundle.LoadType == "Remote")
            {
                this.StartCoroutine(this.LoadSlotAsync(card.Bundle.Name, card));
                return;
            }

            this.GotoMachine(card.Bundle);
        }
    }

    /// <summary>
    /// Ignores the click if the card is already downloading. It looks up the bundle by name under
    /// the user's "Bundles" experiment value and stops with a log if it is not found. Otherwise it
    /// shows download progress on the card and waits for the loader to finish before entering the
    /// machine.
    /// </summary>
    private IEnumerator LoadSlotAsync(string machineName, LobbyFullCard card)
    {
        if (card.IsRemoteDownloading())
        {
            UnityEngine.Debug.Log("Lobby already downloading");
            yield break;
        }

        BundleDescription bundle = 
            UserManager.Instance.User.LastBundleConfig.GetBundle(machineName, UserManager.Instance.GetExperiment("Bundles"));

        if (bundle == null)
        {
            UnityEngine.Debug.Log("Couldnt find bundle description for slot " + machineName);
            yield break;
        }

        AssetBundleLoader loader = new AssetBundleLoader();
        loader.warmCache = true;
        card.ShowDownloadProgress(loader);

        string url = AssetBundleManager.GetBundleUrl(bundle);
        yield return StartCoroutine(loader.LoadBundle(url, bundle.Version, machineName + "Machine"));

        // Get this off, not sure if our loader infers it
        card.EndDownloadProgress();

        // Entry uses the card's own bundle, not the description looked up above.
        this.GotoMachine(card.Bundle);
    }

    /// <summary>
    /// The delay lets the collect effects play before the scene changes; remote machines still go
    /// through the download path.
    /// </summary>
    private IEnumerator DelayedMachineEntry(float seconds, BundleDescription bundle, LobbyFullCard card)
    {
        yield return new WaitForSeconds(seconds);

        if (bundle.LoadType == "Remote")
        {
            this.StartCoroutine(this.LoadSlotAsync(bundle.Name, card));
            yield break;
        }

        this.GotoMachine(bundle);
    }

    private void OnCrossPromoClick()
    {
        UnityEngine.Debug.Log("Clicked on the cross promo game card");
    }

    /// <summary>
    /// Does nothing on the first page, and debounces clicks to one per second. The hidden page is
    /// filled with the new index and slides in from the left while the current one slides out to
    /// the right. The references swap only in the exit callback, and the buttons update at once.
    /// </summary>
    private void PrevPageButton_OnClick()
    {
        if (this.Page == 0)
        {
            return;
        }

        // hack to kill double-clicking
        if (Time.time - this.lastClick > 1f)
        {
            this.Page--;
            this.NextPage.PopulateCards(this.Page, IsDailyBonusCollectable());

            this.NextPage.TransitionIn(-TransitionDistance, this.Music.CardSlide);
            this.CurrentPage.TransitionOut(TransitionDistance, () =>
            {
                LobbyPage temp = this.CurrentPage;
                this.CurrentPage = this.NextPage;
                this.NextPage = temp;
            });

            this.SetButtonsBasedOnPage();
            this.lastClick = Time.time;
        }
    }

    /// <summary>
    /// Mirror of the Prev handler: ignored on the last page, and the new page slides in from the
    /// right.
    /// </summary>
    private void NextPageButton_OnClick()
    {
        if (this.Page == LobbyPage.GetPageCount() - 1)
        {
            return;
        }

        // hack to kill double-clicking
        if (Time.time - this.lastClick > 1f)
        {
            this.Page++;
            this.NextPage.PopulateCards(this.Page, IsDailyBonusCollectable());

            this.NextPage.TransitionIn(TransitionDistance, this.Music.CardSlide);
            this.CurrentPage.TransitionOut(-TransitionDistance, () =>
            {
                LobbyPage temp = this.CurrentPage;
                this.CurrentPage = this.NextPage;
                this.NextPage = temp;
            });

            this.SetButtonsBasedOnPage();
            this.lastClick = Time.time;
        }
    }

    /// <summary>
    /// Strictly greater than the duration. Example: with 240 minutes and a collection at 10:00, the
    /// bonus is due just after 14:00.
    /// </summary>
    private bool IsDailyBonusCollectable()
    {
        User user = UserManager.Instance.User;
        return DateTime.Now - user.LastCollection > TimeSpan.FromMinutes(user.DailyBonusMinuteDuration);
    }

    // The lobby's music ends with the lobby.
    private void OnDestroy()
    {
        this.PlayMusic(null);
    }

    /// <summary>
    /// Stops any current track; a null clip only stops, which is how OnDestroy silences the lobby.
    /// </summary>
    private void PlayMusic(AudioClip clip)
    {
        if (this.CurrentMusic != null)
        {
            this.CurrentMusic.Stop();
            this.CurrentMusic = null;
        }

        if (clip == null)
        {
            return;
        }

        this.CurrentMusic = SlotsAudioManager.Instance.Loop(clip, 1f, 0f, 5f);
    }

    /// <summary>
    /// Leaves the bonus game and wheel, then, in the wheel's exit callback, jumps to the page
    /// holding the unlocked machine and plays its unlock animation. Example: index 7 with 6 cards
    /// per page gives page 1; a machine not in the list gives -1, and -1 / 6 is 0 in C#, so page 0.
    /// </summary>
    private void ShowMachineUnlock(BundleDescription bundle)
    {
        this.BonusGame.TransitionOut();
        this.PrizeWheel.TransitionOut(() =>
        {
            int index = LobbyPage.Bundles.IndexOf(bundle);
            this.Page = index / LobbyPage.CardsPerPage;

            this.SetButtonsBasedOnPage();
            this.CurrentPage.PopulateCards(this.Page, this.IsDailyBonusCollectable());
            this.LobbyElements.TransitionIn();

            this.CurrentPage.FireUnlockAnimation(bundle.Name);
        });

        this.PlayMusic(Music.Lobby);
    }

    /// <summary>
    /// Logs the selection with the machine's level, then reuses an existing LoadTarget or creates
    /// one marked DontDestroyOnLoad so it survives the scene change. The target's high-roller flag
    /// is true only when some HighRollerConfig Id equals the machine name, and false when there are
    /// no configs. Loading "Slot" replaces the lobby, and its OnDestroy then stops the music.
    /// </summary>
    private void GotoMachine(BundleDescription bundle)
    {        
        double xp = GameConfig.GetMachineXP(bundle, UserManager.Instance.User);
        MachineLevel level = GameConfig.Instance.GetMachineLevelForXP(xp, bundle.Lobby);

        StatsManager.Instance.LogEvent("selectMachine", new Dictionary<string, object>
            {
                { "machine", bundle.Name },
                { "level", level.Level }
            },
        false);

        LoadTarget target = GameObject.FindObjectOfType<LoadTarget>();
        if (target == null)
        {
            GameObject machineObj = new GameObject("LoadTarget");
            GameObject.DontDestroyOnLoad(machineObj);
            target = machineObj.AddComponent<LoadTarget>();
        }
        UnityEngine.Debug.Log("TRANSITIONING TO " + bundle.Name);
        target.MachineName = bundle.Name;
        target.LoadType = bundle.LoadType;
        List<HighRollerConfig> configs = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs;
        if (configs != null)
        {
            HighRollerConfig hr = configs.Find(c => c.Id == bundle.Name);
            if (hr != null)
            {
                target.IsHighRoller = true;
            }
            else
            {
                target.IsHighRoller = false;
            }
        }
        else
        {
            target.IsHighRoller = false;
        }
        target.Rarity = bundle.Lobby;

        Application.LoadLevel("Slot");
    }
}
