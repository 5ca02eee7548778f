// Stands in for HOTween's SequenceParms.
using System;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only OnComplete exists here, unlike HOTween's SequenceParms.
    /// </summary>
    public class SequenceParms
    {
        internal Action<ABSTweenComponent> onComplete;

        public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms f, params object[] p)
        {
            onComplete = c => f(new TweenEvent(c, p));
            return this;
        }
    }
}
