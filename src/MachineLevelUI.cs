/*
 * Setting Exp redraws the bar and level text from GameConfig's machine levels at Rarity.
 * StartAnimation tweens Exp through that setter with PlugDouble over one second.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

/// <summary>
/// The machine-XP bar: level and progress toward the next machine level at the machine's rarity.
/// </summary>
public class MachineLevelUI : MonoBehaviour
{
    public tk2dTextMesh LevelText;
    public tk2dClippedSprite LevelBar;

    public int Rarity { get; set; }

    double exp;
    public double Exp
    {
        get { return exp; }
        set
        {
            exp = value;
            var level = GameConfig.Instance.GetMachineLevelForXP(value, Rarity);
            var next = GameConfig.Instance.MachineLevels.Find(l => l.Level == level.Level + 1);
            float percent = 1f;
            if (next != null)
            {
                // RequiredXP is indexed by Rarity - 1, so Rarity must be set first and be at least
                // 1. With 100 needed for this level and 300 for the next, an Exp of 200 clips the
                // bar to 0.5. At the top level there is no next level, and the bar stays full.
                double from = level.RequiredXP[Rarity - 1];
                percent = (float)((value - from) / (next.RequiredXP[Rarity - 1] - from));
            }
            LevelBar.ClipRect = new Rect(0, 0, percent, 1);
            LevelText.text = level.Level.ToString();
            LevelText.Commit();
        }
    }

    public void StartAnimation(double newExp)
    {
        HOTween.To(this, 1f, new TweenParms().Prop("Exp", new PlugDouble(newExp)));
    }
}
