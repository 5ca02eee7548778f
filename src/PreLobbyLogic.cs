using System.IO;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The first scene: loads the player, the machine list (the copy the lobby saved on disk, else the
/// shipped one) and the card sprites, starts the incentives and Facebook, then loads the lobby
/// loader.
/// </summary>
public class PreLobbyLogic : MonoBehaviour
{
    public static string DISK_BUNDLE_BYTES_NAME = "Bundles.bytes";

    void Start()
    {
        UserManager.Instance.Load(OnUserLoaded);
    }

    private void OnUserLoaded()
    {
        User user = UserManager.Instance.User;
        user.LastBundleConfig = LoadBundleConfig();
        // Unlocks the machines up to the player's level.
        user.CheckLevelUp(false);
        LobbyLogic.LobbyCardData = BuildCardData(user.LastBundleConfig);

        IncentiveManager.Instance.Init(user);
        // Install incentives are built once per player; the resource remembers it.
        if (user.GetResource("InstallIncentives").Count == 0)
        {
            IncentiveManager.Instance.BuildInstallIncentives();
            user.UpdateResource(new Resource { Name = "InstallIncentives", Count = 1 });
        }

        FB.Init(() => UserManager.Instance.RaiseFBInitialized());
        Application.LoadLevel("LobbyLoader");
    }

    private static BundleConfig LoadBundleConfig()
    {
        string diskPath = Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME;
        if (File.Exists(diskPath))
        {
            return new BundleConfig(File.OpenRead(diskPath));
        }

        TextAsset shipped = (TextAsset)Resources.Load("Config/Bundles");
        return new BundleConfig(new MemoryStream(shipped.bytes));
    }

    /// <summary>
    /// The card sprites are named after the machines; the collection outlives the scene.
    /// </summary>
    private static tk2dSpriteCollectionData BuildCardData(BundleConfig config)
    {
        GameObject go = new GameObject("LobbyCardData");
        DontDestroyOnLoad(go);
        tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
        data.spriteDefinitions = config.Bundles.Select(b => new tk2dSpriteDefinition { name = b.Name }).ToArray();
        return data;
    }
}
