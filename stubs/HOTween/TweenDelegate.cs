// Stands in for HOTween's Core.TweenDelegate: the callback delegate types.
namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent e);
    }
}
