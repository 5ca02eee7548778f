namespace Engine
{
    /// <summary>
    /// Keeps a symbol at one board cell (reel, row) across spins.
    /// </summary>
    public class StickySymbolBuff : Buff
    {
        public int Reel;
        public int Row;
        public string Symbol;
    }
}
