/*
 * Shows an experience bar. Setting Exp recomputes the level, clips both bar sprites to the
 * fraction of that level reached, resizes the glow bar and updates the texts. StartAnimation
 * tweens Exp with HOTween toward a value capped at the highest level's required experience, fading
 * the bright and glow bars in. The animating counter tracks overlapping Exp tweens, so only the
 * last one to finish fades the bars out and hides them. HOTween sets BarAlpha and Exp by name, so
 * those property names must stay as they are.
 */
using UnityEngine;
using Engine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class LevelUI : MonoBehaviour {
	public tk2dTextMesh LevelDisplay;
	public tk2dTextMesh NextLevel;
	public tk2dClippedSprite LevelBar;
	public tk2dClippedSprite LevelBrightBar;
	public tk2dSlicedSprite LevelGlowBar;
	public GameObject Diamonds;
	public tk2dTextMesh LevelText;
	
	public string MaxLevelText { get; set; }
	
	/// <summary>
	/// The number of Exp tweens still running.
	/// </summary>
	private int animating = 0;
	
	void Start() {
		LevelBrightBar.gameObject.SetActive(false);
		LevelGlowBar.gameObject.SetActive(false);
		
		BarAlpha = 0f;
	}
	
	/// <summary>
	/// The current fade-out tween. It is killed when a new animation starts, so it can't hide the
	/// bars partway through the new growth.
	/// </summary>
	private Tweener existingExpGrow = null;
	
	public void StartAnimation(double newExp, float delay = 0f) {
		// This check runs before the cap. A newExp above the cap while Exp already sits at the cap
		// reaches the else branch below.
		if(newExp == Exp) {
			return;
		}
		
		LevelBrightBar.gameObject.SetActive(true);
		LevelGlowBar.gameObject.SetActive(true);
		
		if(existingExpGrow != null) {
			HOTween.Kill(existingExpGrow);
			existingExpGrow = null;
		}
		
		HOTween.To(this, 0.2f, new TweenParms()
			.Delay(delay + 0.2f)
			.Prop("BarAlpha", 1f, false)
			.OnStart(() => {
				SlotsAudioManager.Instance.Play(Resources.Load("Audio/Diamonds_Collect") as AudioClip, 0.4f);
			})
		);

		var range = GameConfig.Instance.HighestLevel();
		// For example, if the highest level requires 50000, a newExp of 60000 is animated only to
		// 50000.
		if(newExp > range.RequiredExp) {
			newExp = range.RequiredExp;
		}
		if(newExp != Exp) {			
			animating++;
			HOTween.To(this, 1f, new TweenParms()
				.Delay(delay + 0.2f)
				.Prop("Exp", new PlugDouble(newExp))
				.OnComplete(() => {
					// Setting the exact target after the tween ends leaves the final value and
					// texts matching newExp.
					Exp = newExp;
					animating--;
					if(animating == 0) {
						FinalizeExp();
						existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
							.Prop("BarAlpha", 0f, false)
							.OnComplete(() => {
							LevelBrightBar.gameObject.SetActive(false);
							LevelGlowBar.gameObject.SetActive(false);
							existingExpGrow = null;
							}));
					}
				})
			);
		} else {
			if(animating == 0) {
				FinalizeExp();
				existingExpGrow = HOTween.To(this, 0.7f, new TweenParms()
					.Prop("BarAlpha", 0f, false)
					.Delay(delay + 0.2f)
					.OnComplete(() => {
						LevelBrightBar.gameObject.SetActive(false);
						LevelGlowBar.gameObject.SetActive(false);
						existingExpGrow = null;
					}));
			}
		}
	}
	
	private float barAlpha = 0f;
	public float BarAlpha {
		get {
			return barAlpha;
		}
		set {
			barAlpha = value;
			if(LevelGlowBar != null) {
				LevelGlowBar.color = new Color(1, 1, 1, value);
			}
			if(LevelBrightBar != null) {
				LevelBrightBar.color = new Color(1, 1, 1, value);
			}
		}
	}
	
	private double exp;
	public double Exp {
		get {
			return exp;
		}
		set {
			exp = value;
			var levelPercent = GameConfig.Instance.CalculateLevelForExp(value);
			var nextLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == levelPercent.Level.LevelNum + 1);
			
			var percent = levelPercent.Percent;
			LevelBar.ClipRect = new Rect(0, 0, percent, 1);
			LevelBrightBar.ClipRect = new Rect(0, 0, percent, 1);
			
			float start = 20;
			float end = 226;
			
			// The glow width runs from 20 to 226; for example, a percent of 0.5 gives 20 + 206 ×
			// 0.5 = 123. The check below keeps it at 20 or more.
			float size = start + (end - start) * percent;
			if(size < start) {
				size = start;
			}
			
			LevelGlowBar.dimensions = new Vector2(size, 57);
		
			
			if(LevelDisplay != null) {
				LevelDisplay.text = Util.CreditFormat(exp, false, false, Util.DecimalFormat.NoDecimals);
				LevelDisplay.Commit();
			}
			
			// MaxLevelText, or "MAX LEVEL!", is shown only when no level numbered one above the
			// current level exists.
			var nextText = MaxLevelText != null ? MaxLevelText : "MAX LEVEL!";
			if(nextLevel != null) {
				nextText = "Next: " + Util.CreditFormat(nextLevel.RequiredExp, true, true, Util.DecimalFormat.OptionalDecimals);
			}
			if(NextLevel != null) {
				NextLevel.text = nextText;
				NextLevel.Commit();
			}
			
			LevelText.text = levelPercent.Level.LevelNum.ToString();
		}
	}

	/// <summary>
	/// Reformats the value with optional decimals, where the per-frame Exp setter uses no decimals.
	/// </summary>
	public void FinalizeExp()
	{
		if(LevelDisplay != null)
		{
			LevelDisplay.text = Util.CreditFormat(exp, false, false, Util.DecimalFormat.OptionalDecimals);
			LevelDisplay.Commit();
		}
	}
}
