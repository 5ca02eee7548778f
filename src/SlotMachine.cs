using System.Collections.Generic;
using Engine;

/// <summary>
/// The reels of one machine: random stops, the visible board and the line pays.
/// </summary>
public class SlotMachine
{
    public SlotConfig Config { get; private set; }
    public int[] Stops { get; private set; }
    public string[,] Board { get; private set; }

    public SlotMachine(SlotConfig config)
    {
        Config = config;
        Stops = new int[config.Reels.Count];
        Board = new string[config.Reels.Count, config.Rows];
        Fill();
    }

    /// <summary>
    /// Stops every reel at a random position; sticky symbols keep their cells and melting ones
    /// lose a spin.
    /// </summary>
    public void Spin(List<StickySymbolBuff> stickies)
    {
        for (int r = 0; r < Stops.Length; r++)
        {
            Stops[r] = UnityEngine.Random.Range(0, Config.Reels[r].Count);
        }
        Fill();
        foreach (var sticky in stickies)
        {
            Board[sticky.Reel, sticky.Row] = sticky.Symbol;
        }
        stickies.RemoveAll(s => s is MeltingStickySymbolBuff && --((MeltingStickySymbolBuff)s).Spins <= 0);
    }

    public void Fill()
    {
        for (int r = 0; r < Stops.Length; r++)
        {
            var strip = Config.Reels[r];
            for (int row = 0; row < Config.Rows; row++)
            {
                Board[r, row] = strip[(Stops[r] + row) % strip.Count];
            }
        }
    }

    /// <summary>
    /// Pays each payline for its run from the left reel (wilds stand in for the run's symbol) and
    /// adds the index of each paying line to winningLines.
    /// </summary>
    public double Evaluate(double lineBet, List<int> winningLines)
    {
        double total = 0;
        for (int l = 0; l < Config.Paylines.Count; l++)
        {
            var line = Config.Paylines[l];
            string symbol = null;
            int count = 0, wilds = 0;
            for (; count < line.Length; count++)
            {
                string s = Board[count, line[count]];
                if (symbol == null && s != Config.Wild)
                {
                    symbol = s;
                    wilds = count;
                }
                else if (s != Config.Wild && s != symbol)
                {
                    break;
                }
            }
            double[] pays;
            double pay = Config.Paytable.TryGetValue(symbol ?? Config.Wild, out pays) ? pays[count - 1] : 0;
            if (wilds > 0 && Config.Paytable.TryGetValue(Config.Wild, out pays)) pay = System.Math.Max(pay, pays[wilds - 1]);
            if (pay > 0)
            {
                total += pay * lineBet;
                winningLines.Add(l);
            }
        }
        return total;
    }

    /// <summary>
    /// Free spins won by the scatter symbol anywhere on the board.
    /// </summary>
    public int FreeSpinsWon()
    {
        int count = 0;
        foreach (var s in Board)
        {
            if (s == Config.FreeSpinSymbol)
            {
                count++;
            }
        }
        return Config.FreeSpinSymbol != null && count >= Config.FreeSpinCount ? Config.FreeSpins : 0;
    }
}
