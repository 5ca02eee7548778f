using Engine.Config;

namespace Engine.Machine
{
    /// <summary>
    /// What one spin of the lobby wheel gave the player.
    /// </summary>
    public class LobbyWheelResult
    {
        public WheelReward WheelReward { get; set; }
        public double CreditGain { get; set; }
        public int FreeSpinGain { get; set; }
        /// <summary>
        /// The machine won in the bonus game, or null; it and PossibleBundles are the machine list's own objects.
        /// </summary>
        public BundleDescription AwardedBundle { get; set; }
        public BundleDescription[] PossibleBundles { get; set; }
        public bool isNewMachine { get; set; }
    }
}
