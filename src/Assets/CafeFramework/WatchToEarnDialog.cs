using System;
using UnityEngine;

namespace Assets.CafeFramework
{
    /// <summary>
    /// Watch an ad to earn: plays the placement's ad when one is ready; without an ad it closes
    /// at once with no reward.
    /// </summary>
    public class WatchToEarnDialog : MonoBehaviour
    {
        public event Action OnClose;

        public void Open(string placement)
        {
            if (AdManager.Instance.HasFullScreenAdReady)
            {
                AdManager.Instance.TriggerAdHook(placement);
            }
            gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
