using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Model;
using Engine;
using UnityEngine;

/// <summary>
/// Holds the player, loads it through PlatformConstants.Persistence and saves it to every
/// persistence. Lives on a DontDestroyOnLoad object made on first use.
/// </summary>
public class UserManager : MonoBehaviour
{
    private static UserManager instance;
    public static UserManager Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject go = new GameObject("UserManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UserManager>();
            }
            return instance;
        }
    }

    public User User { get; set; }

    public event Action OnFBInitialized;
    public event Action<Achievement> QuestComplete;
    public event Action<string> OnRewardLink;

    private List<IPersistence> addedPersistence = new List<IPersistence>();
    private List<Action> postInitActions = new List<Action>();
    private bool savePending = false;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Takes the first user a persistence answers; a persistence that throws or answers null
    /// passes to the next, and with none a new player is made.
    /// </summary>
    public void Load(Action onDone)
    {
        LoadFrom(0, onDone);
    }

    private void LoadFrom(int index, Action onDone)
    {
        if(index >= PlatformConstants.Persistence.Length)
        {
            User = new User { Credits = PlatformConstants.StartingCredits, GameVersion = PlatformConstants.GAME_VERSION };
            User.EnsureSetup();
            User.SetupNewUser();
            onDone();
            return;
        }

        User user = null;
        try
        {
            PlatformConstants.Persistence[index].LoadUser(u => user = u);
        }
        catch(Exception e)
        {
            Debug.Log("User load failed: " + e.Message);
        }
        if(user == null)
        {
            LoadFrom(index + 1, onDone);
            return;
        }
        user.EnsureSetup();
        Migration.Migrate(user.GameVersion, PlatformConstants.GAME_VERSION, user);
        user.GameVersion = PlatformConstants.GAME_VERSION;
        User = user;
        onDone();
    }

    /// <summary>
    /// Saves to every persistence now when immediate, otherwise once in the next frame.
    /// </summary>
    public void Save(bool immediate = false)
    {
        if(!immediate)
        {
            savePending = true;
            return;
        }
        savePending = false;
        foreach(IPersistence persistence in PlatformConstants.Persistence)
        {
            persistence.SaveUser(User, null);
        }
        foreach(IPersistence persistence in addedPersistence)
        {
            persistence.SaveUser(User, null);
        }
    }

    public void AddPersistence(IPersistence persistence)
    {
        addedPersistence.Add(persistence);
    }

    /// <summary>
    /// May be called from any thread; the action runs in a later Update on the main thread.
    /// </summary>
    public void AddPostInitAction(Action action)
    {
        lock(postInitActions)
        {
            postInitActions.Add(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock(postInitActions)
        {
            actions = postInitActions.ToArray();
            postInitActions.Clear();
        }
        foreach(Action action in actions)
        {
            action();
        }
        if(savePending && User != null)
        {
            Save(true);
        }
    }

    /// <summary>
    /// The player's variant of an experiment, drawn once from the variants the config lists.
    /// Unknown experiments, and any before a player is loaded, answer 0.
    /// </summary>
    public int GetExperiment(string name)
    {
        int variant = 0;
        int count;
        if(User != null && !User.Experiments.TryGetValue(name, out variant) && GameConfig.Instance.Experiments.TryGetValue(name, out count))
        {
            variant = UnityEngine.Random.Range(0, count);
            User.Experiments[name] = variant;
        }
        return variant;
    }

    public void SetQuestResource(string key, double value, bool saveImmediately)
    {
        User.Resources[key] = new Resource { Name = key, Count = value };
        CheckForCompletedAchievements();
        if(saveImmediately)
        {
            Save(true);
        }
    }

    /// <summary>
    /// Marks each newly completed quest done (resource "Quest_Id_Done") and raises QuestComplete.
    /// </summary>
    public void CheckForCompletedAchievements()
    {
        foreach(Achievement achievement in Achievement.All)
        {
            string doneKey = "Quest_" + achievement.Id + "_Done";
            if(User.GetResource(doneKey).Count == 0 && achievement.IsComplete(User))
            {
                User.UpdateResource(new Resource { Name = doneKey, Count = 1 });
                if(QuestComplete != null)
                {
                    QuestComplete(achievement);
                }
            }
        }
    }

    /// <summary>
    /// The device hands the app a link it was opened with; "<LINK_SCHEME>://reward/<id>" redeems
    /// that reward.
    /// </summary>
    public void OnOpenURL(string url)
    {
        string prefix = PlatformConstants.LINK_SCHEME + "://reward/";
        if(url.StartsWith(prefix) && OnRewardLink != null)
        {
            OnRewardLink(url.Substring(prefix.Length));
        }
    }

    public void RaiseFBInitialized()
    {
        if(OnFBInitialized != null)
        {
            OnFBInitialized();
        }
    }

    /// <summary>
    /// With a Facebook login, loads the cloud copy (raising local EXP from it) and from then on
    /// saves the EXP to the cloud as well. Gives up after about 10 seconds without an answer.
    /// </summary>
    public IEnumerator TryFacebookPersistenceSync()
    {
        if(!FB.IsLoggedIn)
        {
            yield break;
        }

        bool waiting = true;
        FBParseSyncPersistence sync = new FBParseSyncPersistence();
        sync.LoadUser(u => waiting = false);
        for(int tries = 0; waiting && tries < 20; tries++)
        {
            yield return new WaitForSeconds(0.5f);
        }
        if(waiting || sync.ParseUser == null)
        {
            yield break;
        }

        if(sync.FacebookUser == null)
        {
            sync.FacebookUser = new User { Credits = PlatformConstants.StartingCredits };
            sync.FacebookUser.EnsureSetup();
            sync.FacebookUser.SetupNewUser();
        }
        AddPersistence(sync);
        Save(true);
    }

    public void InvokeSupportEmail(string source)
    {
        string body = "Support id: " + User.UserID + "\nVersion: " + PlatformConstants.GAME_VERSION + "\nFAQ: " + PlatformConstants.SUPPORT_FAQ;
        Application.OpenURL("mailto:" + PlatformConstants.SUPPORT_EMAIL +
            "?subject=" + Uri.EscapeDataString("Support (" + source + ")") + "&body=" + Uri.EscapeDataString(body));
    }
}
