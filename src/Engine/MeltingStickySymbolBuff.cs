namespace Engine
{
    /// <summary>
    /// A sticky symbol that melts away after a number of spins.
    /// </summary>
    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
        public int Spins;
    }
}
