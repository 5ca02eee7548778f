using System;
using Engine;
using UnityEngine;

namespace Assets.CafeFramework
{
    /// <summary>
    /// Asks once, after a big enough win, to rate the app; Rate opens the store page.
    /// </summary>
    public class RateAppFlow : MonoBehaviour
    {
        /// <summary>
        /// Non-zero once the dialog has been shown for this user; it is a user resource, not a
        /// field.
        /// </summary>
        const string ShownKey = "RateAppShown";
        const double MinWinMultiplier = 10;

        public tk2dUIItem RateButton;
        public tk2dUIItem LaterButton;

        public event Action OnClose;
        public event Action OnCreditUpdate;

        public bool IsOpen { get; private set; }

        void Start()
        {
            RateButton.OnClick += () => {
                Application.OpenURL(PlatformConstants.GetConfig<RateAppConfig>().Url);
                Close();
            };
            LaterButton.OnClick += Close;
        }

        /// <summary>
        /// Returns true only when this call opened the dialog. A multiplier below 10 never opens
        /// it.
        /// </summary>
        public bool TryFire(double winMultiplier)
        {
            var user = UserManager.Instance.User;
            if (IsOpen || winMultiplier < MinWinMultiplier || user.GetResource(ShownKey).Count > 0)
            {
                return false;
            }
            // The flag is set before showing, so closing with Later still counts as shown.
            user.UpdateResource(new Resource { Name = ShownKey, Count = 1 });
            IsOpen = true;
            gameObject.SetActive(true);
            return true;
        }

        void Close()
        {
            IsOpen = false;
            gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
