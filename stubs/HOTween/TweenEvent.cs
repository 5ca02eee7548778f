// Stands in for HOTween's TweenEvent, handed to TweenCallbackWParms callbacks.
namespace Holoville.HOTween
{
    public class TweenEvent
    {
        public readonly ABSTweenComponent tween;
        public readonly object[] parms;

        internal TweenEvent(ABSTweenComponent tween, object[] parms)
        {
            this.tween = tween;
            this.parms = parms;
        }
    }
}
