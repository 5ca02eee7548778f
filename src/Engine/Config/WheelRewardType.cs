/*
 * Lobby wheel reward kinds.
 */
namespace Engine.Config
{
    public enum WheelRewardType
    {
        Bonus,
        PaylineCorrect,
        PaylineWrong,
        Charity,
        Jackpot,
        XP,
        LargeXP,
        ExtraSpin,
        /// <summary>
        /// Aliases with the same values as Bonus and ExtraSpin, so they compare equal.
        /// </summary>
        BonusGame = Bonus,
        FreeSpin = ExtraSpin
    }
}
