/*
 * A reward type and its pick weight; LobbyWheelMachine drops weights of zero or less.
 */
namespace Engine.Config
{
    public class WheelReward
    {
        public WheelRewardType RewardType;
        public int Weight;
    }
}
