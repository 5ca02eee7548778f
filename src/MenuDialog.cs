/*
 * Turns the menu's navigation buttons into one OnClick event tagged with a ClickAction. The two
 * mute toggles flip the user's saved settings, raise OnSoundSettingsChanged and redraw the toggle
 * sprites. UpdateButtonStates syncs the sprites and the sale sticker with the current user and
 * sale state. It runs at Start and after each toggle, and callers may also invoke it.
 */
using System;
using Engine;
using UnityEngine;

public class MenuDialog : MonoBehaviour
{
	public tk2dUIItem MapButton;
    public tk2dUIItem PurchaseButton;
	public GameObject SaleSticker;
	public tk2dTextMesh SalePercentageDiscount;
	public tk2dUIItem HelpButton;
	public tk2dUIItem CloseButton;
	public tk2dUIItem SupportButton;
	public tk2dUIItem MoreGamesButton;
	public tk2dUIItem MuteSound;
	public tk2dUIItem MuteMusic;

    public event EventHandler<MenuEventArgs> OnClick;

	public event Action OnSoundSettingsChanged;

	void Start()
    {
        MapButton.OnClick += MapButton_OnClick;
        PurchaseButton.OnClick += PurchaseButton_OnClick;
		HelpButton.OnClick += HelpButton_OnClick;
		CloseButton.OnClick += CloseButton_OnClick;
		SupportButton.OnClick += SupportButton_OnClick;
		MuteSound.OnClick += MuteSound_OnClick;
		MuteMusic.OnClick += MuteMusic_OnClick;

		UpdateButtonStates();
	}

	/// <summary>
	/// An off setting shows the "off" sprite. The sticker is visible only while a sale is active.
	/// </summary>
	public void UpdateButtonStates()
	{
		if (UserManager.Instance.User.MuteMusic)
			MuteMusic.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_music_off");
		else MuteMusic.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_music_on");

		if (UserManager.Instance.User.MuteSound)
			MuteSound.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_effects_off");
		else MuteSound.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_effects_on");

		SaleSticker.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
		// The discount is a fraction scaled by 100. For example, 0.25 shows "25%" above "OFF".
		// With no sale, "0%" is written to the hidden sticker.
		SalePercentageDiscount.text = string.Format("{0}%\nOFF", SaleManager.Instance.ActiveSale != null ? SaleManager.Instance.ActiveSale.PercentageDiscount*100f : 0f);
		SalePercentageDiscount.Commit();
	}

	void MuteMusic_OnClick ()
	{
		// Listeners are told of the change before the sprites refresh, the reverse of the order in
		// MuteSound_OnClick.
		UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
		var sources = FindObjectsOfType<AudioSource>();

		if (OnSoundSettingsChanged != null)
			OnSoundSettingsChanged();

		UpdateButtonStates();
	}

	void MuteSound_OnClick ()
	{
		UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;

		UpdateButtonStates();
		if (OnSoundSettingsChanged != null)
			OnSoundSettingsChanged();
	}

	void SupportButton_OnClick ()
	{
		RaiseClick(ClickAction.Support);
	}

	void MapButton_OnClick()
    {
        RaiseClick(ClickAction.Map);
    }

    void PurchaseButton_OnClick()
    {
        RaiseClick(ClickAction.Purchase);
    }

	void HelpButton_OnClick ()
	{
		RaiseClick(ClickAction.Help);
	}

	void CloseButton_OnClick ()
	{
		RaiseClick(ClickAction.Close);
	}

	/// <summary>
	/// Each click builds a fresh MenuEventArgs; with no subscribers it does nothing.
	/// </summary>
	private void RaiseClick(ClickAction action)
	{
		if (OnClick != null)
		{
			OnClick(this, new MenuEventArgs { ClickAction = action });
		}
	}
}
