using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Engine
{
    /// <summary>
    /// A machine's rules, read from its JSON config: reel strips, paylines (a row per reel),
    /// paytable (symbol -> multiplier of the line bet for 1..5 in a row from the left), the
    /// free-spin scatter and the bets with the player level that unlocks each.
    /// </summary>
    public class SlotConfig
    {
        public class Bet
        {
            public double Amount;
            public int Level;
        }

        public string Name;
        public string BetResource;
        public string StickyClearPattern;
        public int Rows;
        public string Wild;
        public List<List<string>> Reels;
        public List<int[]> Paylines;
        public Dictionary<string, double[]> Paytable;
        public string FreeSpinSymbol;
        public int FreeSpinCount;
        public int FreeSpins;
        public bool PickTransition;
        public List<int> PickSpins;
        public List<Bet> Bets;

        public SlotConfig(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
        }
    }
}
