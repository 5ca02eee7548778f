// The game's own HOTween plugin: tweens a double member.
namespace Holoville.HOTween.Plugins.Core
{
    public class PlugDouble : ABSTweenPlugin
    {
        public PlugDouble(double endValue) : base(endValue) { }

        protected override object Evaluate(object from, object to, float t)
        {
            return (double)from * (1.0 - t) + (double)to * t;
        }
    }
}
