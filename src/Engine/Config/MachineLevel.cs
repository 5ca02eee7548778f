using System.Collections.Generic;

namespace Engine.Config
{
    /// <summary>
    /// A machine XP level. Both lists hold one entry per rarity tier, index tier - 1.
    /// </summary>
    public class MachineLevel
    {
        public int Level;
        public List<double> RequiredXP;
        public List<double> DailyBonusCreditReward;
    }
}
