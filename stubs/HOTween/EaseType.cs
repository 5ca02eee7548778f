// Stands in for HOTween's EaseType (the eases the game uses).
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInBack,
        EaseOutBack,
        EaseInQuad,
        EaseOutQuad,
        EaseOutCubic,
        EaseOutBounce
    }
}
