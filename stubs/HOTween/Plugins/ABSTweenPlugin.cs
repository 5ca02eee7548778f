// Stands in for HOTween's Plugins.Core.ABSTweenPlugin: the base of plugins that tween a member's value.
namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        protected internal readonly object endValue;

        protected ABSTweenPlugin(object endValue) { this.endValue = endValue; }

        // The value between from and to at eased time t (0..1, beyond for back eases).
        protected internal abstract object Evaluate(object from, object to, float t);
    }
}
