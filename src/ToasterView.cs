using UnityEngine;
using Assets.SlotMachineLogic;

public class ToasterView : MonoBehaviour
{
	public tk2dTextMesh TitleText; //title text => "Level Up!"
	public tk2dTextMesh DescriptionText; //description text => "10K Diamonds!"
	public tk2dSprite ImageSprite;

	public const string DiamondImage = "xp_diamond";
	public const string MachineLevelImage = "ui_machine_level";

	// This function can popluate any toaster to display whatever we want
	// Title: "Title goes here"
	// Text: "Text goes here"
	// Image: "Sprite name"
	public void Populate(ToasterConfig config)
	{
		// Empty or null fields leave the prefab's existing text and sprite unchanged.
		if(this.TitleText != null && ! string.IsNullOrEmpty(config.Title))
		{
			this.TitleText.text = config.Title;
		}

		if(this.DescriptionText != null && ! string.IsNullOrEmpty(config.Description))
		{
			this.DescriptionText.text = config.Description;
		}

		if(this.ImageSprite != null && ! string.IsNullOrEmpty(config.Image))
		{
			this.ImageSprite.SetSprite(config.Image);
		}
	}
}
