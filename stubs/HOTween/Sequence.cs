// Stands in for HOTween's Sequence: tweens, intervals and callbacks run one after another once played.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();
        readonly SequenceParms parms;
        int index;

        public Sequence() : this(null) { }
        public Sequence(SequenceParms p) { parms = p; }

        /// <summary>
        /// Only a Tweener can be appended here, while HOTween's Append also takes a Sequence.
        /// </summary>
        public void Append(Tweener t)
        {
            HOTween.Remove(t);
            items.Add(t);
        }

        public void AppendInterval(float duration) { items.Add(new Tweener(null, duration, null, false)); }

        public void AppendCallback(TweenDelegate.TweenCallback f) { items.Add(new Tweener(null, 0f, new TweenParms().OnComplete(f), false)); }

        public void Play()
        {
            if (!IsDone) HOTween.Add(this);
        }

        internal override float Step(float dt)
        {
            for (; index < items.Count; index++)
            {
                if (IsDone) return dt;
                dt = items[index].Step(dt);
                if (!items[index].IsDone) return 0f;
            }
            End();
            return dt;
        }

        public override void Complete()
        {
            if (IsDone) return;
            for (; index < items.Count; index++)
                items[index].Complete();
            End();
        }

        void End()
        {
            if (IsDone) return;
            isComplete = true;
            if (parms != null && parms.onComplete != null) parms.onComplete(this);
        }
    }
}
