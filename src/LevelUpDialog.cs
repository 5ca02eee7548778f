/*
 * Fills in and animates the level-up popup for a newly reached level. DisplayLevelUp first resets
 * the buttons, then turns the level's DialogType into a reward type and sets the reward art and
 * text. It then plays tweens and the level-up sound. The OK button fires an ad hook and
 * OnComplete; the go-to-machine button fires OnGotoNewMachine. Both buttons hide the dialog.
 */
using System;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class LevelUpDialog : MonoBehaviour
{
	public tk2dSprite RewardImage;
	public tk2dTextMesh RewardText;
	public tk2dTextMesh LevelText;
	public tk2dUIItem OKButton;
	public tk2dUIItem GotoMachineButton;

	public tk2dSprite FlairTL;
	public tk2dSprite FlairTR;
	public tk2dSprite FlairBL;
	public tk2dSprite FlairBR;

	public event EventHandler OnComplete;
	public event EventHandler OnGotoMap;
	public event Action OnGotoNewMachine;

	void Start()
	{
		OKButton.OnClick += OKButton_OnClick;
		GotoMachineButton.OnClick += GotoMachineButton_OnClick;
	}

	/// <summary>
	/// The dialog is hidden before OnGotoNewMachine listeners run.
	/// </summary>
	void GotoMachineButton_OnClick()
	{  
		gameObject.SetActive(false);
		
		if (OnGotoNewMachine != null)
			OnGotoNewMachine();
	}

	/// <summary>
	/// The ad hook fires first, then OnComplete listeners run, and the dialog is hidden last.
	/// </summary>
	private void OKButton_OnClick()
	{
		AdManager.Instance.TriggerAdHook("after_level_up");

		if (OnComplete != null)
			OnComplete(this, EventArgs.Empty);

		gameObject.SetActive(false);
	}

	public void DisplayLevelUp(Engine.Level newLevel, bool hasNewBet)
	{
		gameObject.SetActive(true);
		GotoMachineButton.gameObject.SetActive(false);
		// The OK button is moved back to its centred x every time, so a shift left over from an
		// earlier NewMachine display does not carry over.
		Vector3 pos = OKButton.transform.localPosition;
		pos.x = -4.153309f;
		OKButton.transform.localPosition = pos;

		// The level's DialogType can be downgraded to "Credits". For example, DialogType "Bet"
		// with hasNewBet false shows the credit grant instead.
		string type = newLevel.DialogType;

		// only allow new machine if we have one loaded
		if (newLevel.DialogType == "NewMachine")
		{
			// Looks up the bundle unlocked at this level number in the user's bundle config for
			// the "Bundles" experiment. If there is none, or it is named "ComingSoon", the credits
			// reward is shown instead.
			var bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
									.Find(m => m.Level == newLevel.LevelNum);
			if (bundle == null ||
				bundle.Name == "ComingSoon")
			{
				type = "Credits";
			}
		}
		else if (newLevel.DialogType == "Bet" && !hasNewBet)
		{
			type = "Credits";
		}

		// A type matching none of these cases leaves the reward image and text as they were.
		switch(type)
		{
		case "Credits":
			RewardImage.SetSprite("levelup_imageCredits");
			RewardText.text = "You have received\r\n" + newLevel.CreditGrant + " Credits!";
			break;
		case "Bet":
			RewardImage.SetSprite("levelup_imageMaxbet");
			RewardText.text = "Your Maximum bet\r\namount has increased!";
			break;
		case "XP":
			RewardImage.SetSprite("levelup_imageDiamond");
			RewardText.text = "Your bets will now\r\nyield more diamonds!";
			break;
		case "DailyBonus":
			RewardImage.SetSprite("levelup_imageCredits");
			RewardText.text = "Your Daily Bonus\r\nis now " + newLevel.DailyBonus + " Credits!";
			break;
		case "NewMachine":
			RewardImage.SetSprite("levelup_imageNewmachine");
			RewardText.text = "You have unlocked\r\na new slot machine!";
			// The go-to-machine button appears only when a bundle matches this level, and OK then
			// moves left to x = -83.34 to sit beside it.
			if (UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
				.Find(b => b.Level == newLevel.LevelNum) != null)
			{
				GotoMachineButton.gameObject.SetActive(true);
				pos.x = -83.33565f;
				OKButton.transform.localPosition = pos;
			}
			break;
		}

		RewardText.Commit();

		LevelText.text = "Level " + newLevel.LevelNum;
		LevelText.Commit();

		// animations
		HOTween.From(FlairTL.transform, .5f, 
			new TweenParms().Prop("localPosition", new Vector3(-91.54235f, 12.71515f, 7.016357f))
				.Delay(0.7f));

		HOTween.From(FlairBL.transform, .5f, 
			new TweenParms().Prop("localPosition", new Vector3(-133.8969f, -21.07611f, 3.7f))
				.Delay(0.9f));

		HOTween.From(FlairTR.transform, .5f, 
			new TweenParms().Prop("localPosition", new Vector3(88.20316f, 12.71515f, 7.016357f))
				.Delay(0.7f));

		HOTween.From(FlairBR.transform, .5f, 
			new TweenParms().Prop("localPosition", new Vector3(136.4521f, -21.07611f, 3.7f))
				.Delay(0.9f));

		HOTween.From(RewardImage.transform, .5f,
			new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
				.Delay(0.5f)
				.Ease(EaseType.EaseOutBounce));

		// HOTween.From starts each tween at the given value and runs to the current one. The whole
		// dialog bounces up from 0.3 scale, and the flairs and reward image follow after their
		// delays.
		HOTween.From(transform, 1f,
			new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
				.Ease(EaseType.EaseOutBounce));

		SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
	}

}
