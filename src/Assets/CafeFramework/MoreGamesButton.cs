using UnityEngine;

namespace Assets.CafeFramework
{
    /// <summary>
    /// Opens the publisher's other games; shown only when a link is set.
    /// </summary>
    public class MoreGamesButton : MonoBehaviour
    {
        public string Url;

        public bool ShouldShow { get { return !string.IsNullOrEmpty(Url); } }

        void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += () => Application.OpenURL(Url);
        }
    }
}
