// Stands in for HOTween's ABSTweenComponent: the common part of Tweener and Sequence.
namespace Holoville.HOTween
{
    public abstract class ABSTweenComponent
    {
        bool killed;

        public bool isComplete { get; protected set; }
        internal bool IsDone { get { return isComplete || killed; } }

        // Advances by dt; returns the time left over once complete.
        internal abstract float Step(float dt);
        public abstract void Complete();

        public void Kill()
        {
            killed = true;
            HOTween.Remove(this);
        }
    }
}
