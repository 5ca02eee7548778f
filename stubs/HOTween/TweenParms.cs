// Stands in for HOTween's TweenParms: the fluent description of a tween.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only these options exist here; HOTween's TweenParms also has loops, update callbacks and
    /// more.
    /// </summary>
    public class TweenParms
    {
        internal readonly List<(string name, object value, bool rel)> props = new List<(string, object, bool)>();
        internal float delay;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal bool speedBased;
        internal Action<ABSTweenComponent> onStart, onComplete;

        public TweenParms Prop(string prop, object endValue) { return Prop(prop, endValue, false); }
        public TweenParms Prop(string prop, ABSTweenPlugin plugin) { return Prop(prop, plugin, false); }

        public TweenParms Prop(string prop, object endValue, bool isRelative)
        {
            props.Add((prop, endValue, isRelative));
            return this;
        }

        public TweenParms Delay(float seconds)
        {
            delay = seconds;
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms SpeedBased()
        {
            speedBased = true;
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallback f)
        {
            onStart = c => f();
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallbackWParms f, params object[] p)
        {
            onStart = c => f(new TweenEvent(c, p));
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback f)
        {
            onComplete = c => f();
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms f, params object[] p)
        {
            onComplete = c => f(new TweenEvent(c, p));
            return this;
        }
    }
}
