/*
 * Pops a level-up dialog showing the level and spin count. It scales up from zero and plays the
 * level-up sound. OK closes it; Spin closes it and then calls OnGotoWheel.
 */
using System;
using UnityEngine;
using Engine;

public class LevelUpSpinDialog : MonoBehaviour
{
	public tk2dTextMesh LevelText;
	public tk2dTextMesh SpinText;
	public tk2dUIItem OkButton;
	public tk2dUIItem SpinButton;

	public Action OnClose { get; set; }
	public Action OnGotoWheel { get; set; }


	public void Show(int level, int spins)
	{
        gameObject.SetActive(true);
        gameObject.transform.localScale = Vector3.zero;
        Holoville.HOTween.HOTween.To(gameObject.transform, .5f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1f,1f,1f)));
		LevelText.text = level.ToString();
		SpinText.text = spins.ToString();
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);

	}

	void Start()
	{
		// Either button may be left unassigned.
		if (OkButton != null)
			OkButton.OnClick += CloseDialog;
		if (SpinButton != null)
			SpinButton.OnClick += OnSpinClick;
	}

	void OnSpinClick()
	{
		// Closing first means OnClose runs before OnGotoWheel.
		CloseDialog();
        if (OnGotoWheel != null)
            OnGotoWheel();
	}

	void CloseDialog()
	{
		gameObject.SetActive(false);

		if (OnClose != null)
			OnClose();

		// OnClose is cleared after one use, so the caller must set it again before each Show.
		// OnGotoWheel is kept.
		OnClose = null;
	}
}
