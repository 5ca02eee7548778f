using UnityEngine;

/// <summary>
/// One symbol on a reel. A symbol art may be cut into parts (part i of n shows sprite
/// "Symbol_i"); a swapped symbol is shown in place of the symbol when set.
/// </summary>
public class SymbolView : MonoBehaviour
{
    public tk2dSprite Sprite;

    public int CurrentReelIndex { get; set; }
    public int CurrentStickyPos { get; set; }
    public string Symbol { get; set; }
    public string SwappedSymbol { get; set; }
    public string SymbolBGName { get; set; }

    int Part, Parts, SwappedPart, SwappedParts;

    public void SetParts(int part, int parts)
    {
        Part = part;
        Parts = parts;
        Refresh();
    }

    public void SetSwappedParts(int part, int parts)
    {
        SwappedPart = part;
        SwappedParts = parts;
        Refresh();
    }

    void Refresh()
    {
        string name = SwappedSymbol ?? Symbol;
        if (Sprite == null || name == null)
        {
            return;
        }
        int part = SwappedSymbol != null ? SwappedPart : Part;
        int parts = SwappedSymbol != null ? SwappedParts : Parts;
        Sprite.SetSprite(parts > 1 ? name + "_" + part : name);
    }
}
