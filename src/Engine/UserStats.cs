/*
 * Adds up per-source totals in two dictionaries; each Track call adds its amount to the sum stored
 * for that source.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Running totals of credits and wheel spins the player received, by source.
    /// </summary>
    public class UserStats
    {
        public Dictionary<string, double> Inflows = new Dictionary<string, double>();
        public Dictionary<string, int> WheelSpinInflows = new Dictionary<string, int>();

        public void TrackInflow(string source, double amount)
        {
            double total;
            // A missing source leaves total at 0, so the first call just stores amount; e.g. 500
            // then 250 for "levelUp" gives 750.
            Inflows.TryGetValue(source, out total);
            Inflows[source] = total + amount;
        }

        public void TrackWheelSpinInflow(string source, int amount)
        {
            int total;
            WheelSpinInflows.TryGetValue(source, out total);
            WheelSpinInflows[source] = total + amount;
        }
    }
}
