using System;
using Engine;
using UnityEngine;

/// <summary>
/// Level-up notice for a single machine, showing its image, new level and bonus amounts.
/// </summary>
public class MachineLevelUpDialog : MonoBehaviour
{
	public tk2dSprite MachineImage;
	public tk2dUIItem OkButton;
	public tk2dTextMesh MachineLevelText;
	public tk2dTextMesh LevelUpBonusText;
	public tk2dTextMesh DailyBonusText;

	public Action OnClose { get; set; }

	public void Show(string machineName, int machineLevel, double levelUpBonus, double dailyBonus)
	{
		gameObject.SetActive(true);
		gameObject.transform.localScale = Vector3.zero;
		Holoville.HOTween.HOTween.To(gameObject.transform, .5f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1f,1f,1f)));
		MachineImage.SetSprite(machineName);
		MachineLevelText.text = machineLevel.ToString();
		// "n0" rounds to whole numbers with group separators, so 1234.6 displays as "1,235".
		LevelUpBonusText.text = string.Format("{0:n0}", levelUpBonus);
		DailyBonusText.text = string.Format("{0:n0}", dailyBonus);
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);

	}

	void Start()
	{
		OkButton.OnClick += OnOkClick;
	}

	void OnOkClick()
	{
		gameObject.SetActive(false);

		// Cleared before firing so a callback from an earlier showing cannot run again, while one
		// that the callback sets for the next Show stays; set it again before each Show.
		Action onClose = OnClose;
		OnClose = null;
		if (onClose != null)
			onClose();
	}
}
