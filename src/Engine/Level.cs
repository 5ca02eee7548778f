namespace Engine
{
    /// <summary>
    /// One row of the player level table; CreditGrant and WheelSpins are given on reaching it.
    /// </summary>
    public class Level
    {
        public int LevelNum { get; set; }
        public double RequiredExp { get; set; }
        public string DialogType { get; set; }
        public double CreditGrant { get; set; }
        public double DailyBonus { get; set; }
        public int WheelSpins { get; set; }
    }
}
