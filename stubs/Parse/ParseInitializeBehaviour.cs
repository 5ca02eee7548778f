// Stands in for the Parse SDK's ParseInitializeBehaviour: initializes the client with the app's keys and stays across scenes.
using UnityEngine;

namespace Parse
{
    public class ParseInitializeBehaviour : MonoBehaviour
    {
        public string applicationID;
        public string dotnetKey;

        public static string ApplicationId { get; private set; }
        public static string DotnetKey { get; private set; }

        public virtual void Awake()
        {
            Initialize(applicationID, dotnetKey);
            DontDestroyOnLoad(gameObject);
        }

        public static void Initialize(string applicationId, string key)
        {
            ApplicationId = applicationId;
            DotnetKey = key;
        }
    }
}
