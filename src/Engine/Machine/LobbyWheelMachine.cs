using System.Collections.Generic;
using System.Linq;
using Engine.Config;

namespace Engine.Machine
{
    /// <summary>
    /// The lobby prize wheel's rules: a spin costs one wheel spin, picks a reward by weight and applies it to the user.
    /// </summary>
    public class LobbyWheelMachine
    {
        public const string SpinAmountKey = "LobbyWheelSpins";

        /// <summary>
        /// The rewards the wheel art has a segment for (LobbyWheel.WheelOrder); no other reward may be picked.
        /// </summary>
        private static readonly WheelRewardType[] WheelSegments = {
            WheelRewardType.Bonus, WheelRewardType.PaylineCorrect, WheelRewardType.PaylineWrong,
            WheelRewardType.Charity, WheelRewardType.Jackpot };

        /// <summary>
        /// The bonus game deals cards for at most this many machines.
        /// </summary>
        private const int BonusGameBundles = 4;

        private List<WheelReward> Rewards { get; set; }
        private Dictionary<WheelRewardType, double> Payouts { get; set; }
        private User User { get; set; }
        public List<BundleDescription> Bundles { get; private set; }

        public LobbyWheelMachine(List<WheelReward> rewards, Dictionary<WheelRewardType, double> payouts, List<BundleDescription> bundles, User user)
        {
            Rewards = rewards.Where(r => WheelSegments.Contains(r.RewardType) && r.Weight > 0).ToList();
            Payouts = payouts;
            Bundles = bundles;
            User = user;
        }

        public static int GetNumberOfSpins(User user)
        {
            return (int)user.GetResource(SpinAmountKey).Count;
        }

        public int NumberOfSpins
        {
            get { return GetNumberOfSpins(User); }
        }

        public bool CanSpin()
        {
            return NumberOfSpins > 0 && Rewards.Count > 0;
        }

        public Dictionary<WheelRewardType, double> GetPayoutMap()
        {
            return Payouts;
        }

        /// <summary>
        /// Null when no spin is left.
        /// </summary>
        public LobbyWheelResult Spin()
        {
            if (!CanSpin())
            {
                return null;
            }
            User.UpdateResource(new Resource { Name = SpinAmountKey, Count = -1 });

            int roll = UnityEngine.Random.Range(0, Rewards.Sum(r => r.Weight));
            WheelReward reward = Rewards.First(r => (roll -= r.Weight) < 0);
            LobbyWheelResult result = new LobbyWheelResult { WheelReward = reward };
            double payout;
            Payouts.TryGetValue(reward.RewardType, out payout);

            if (reward.RewardType == WheelRewardType.BonusGame)
            {
                List<BundleDescription> shuffled = Bundles.OrderBy(b => UnityEngine.Random.Range(0, int.MaxValue)).ToList();
                result.AwardedBundle = shuffled[0];
                result.PossibleBundles = shuffled.Take(BonusGameBundles).ToArray();
                result.isNewMachine = GameConfig.GetMachineXP(result.AwardedBundle, User) <= 0;
                if (result.isNewMachine)
                {
                    // Machine level 1's XP unlocks it.
                    User.UpdateResource(new Resource { Name = GameConfig.GetMachineXPResourceKey(result.AwardedBundle), Count = GameConfig.Instance.MachineLevels[0].RequiredXP[result.AwardedBundle.Lobby - 1] });
                    return result;
                }
            }
            result.CreditGain = payout;
            User.Credits += payout;
            return result;
        }
    }
}
