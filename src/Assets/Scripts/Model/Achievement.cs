using System.Collections.Generic;
using Engine;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Model
{
    /// <summary>
    /// A quest from Resources "Config/Quests": done when the user's resource reaches the target
    /// (UserManager.SetQuestResource sets it), rewarded with credits and EXP.
    /// </summary>
    public class Achievement
    {
        static List<Achievement> all;

        public string Id { get; set; }
        public string Title { get; set; }
        public string Resource { get; set; }
        public double Target { get; set; }
        public double RewardCredits { get; set; }
        public double RewardExp { get; set; }

        public static List<Achievement> All
        {
            get
            {
                // Parsed on first use only, then cached in the static field for every later
                // caller.
                if (all == null)
                {
                    all = JsonConvert.DeserializeObject<List<Achievement>>((Resources.Load("Config/Quests") as TextAsset).text);
                }
                return all;
            }
        }

        public double Progress(User user)
        {
            return user.GetResource(Resource).Count;
        }

        public bool IsComplete(User user)
        {
            // Progress at or above Target counts as complete.
            return Progress(user) >= Target;
        }

        /// <summary>
        /// Checks nothing and records nothing, so each call adds the reward again.
        /// </summary>
        public void GrantReward(User user)
        {
            user.Credits += RewardCredits;
            user.Exp += RewardExp;
            // Level-up is checked only after both credits and EXP are added.
            user.CheckLevelUp(true);
        }
    }
}
