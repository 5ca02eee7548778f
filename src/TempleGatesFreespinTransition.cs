/*
 * Runs a pick-one screen. Init resets every option button to full colour with its first child
 * hidden. The first click dims the others, reveals the picked value on the chosen button and plays
 * a coin sound. It then reports completion to the dialog data three seconds later.
 */
using UnityEngine;

public class TempleGatesFreespinTransition : MonoBehaviour {

	public tk2dUIItem[] OptionButtons;
	private System.Collections.Generic.List<GameObject> TempAssets;
	private bool done;
	private PickRewardTransitionDialog Data;
	// Use this for initialization
	void Start () {
		foreach(tk2dUIItem button in this.OptionButtons)
		{
			// Copied into a local so each handler captures its own button rather than the shared
			// loop variable.
			tk2dUIItem curButton = button;		
			button.OnClick += delegate { Clicked(curButton); };
		}
	}

	public void Init(PickRewardTransitionDialog data)
	{
		this.Data = data;
		this.done = false;
		this.TempAssets = new System.Collections.Generic.List<GameObject>();
		foreach(tk2dUIItem button in this.OptionButtons)
		{
			button.GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
			button.transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	private void Clicked(tk2dUIItem button)
	{
		// done ignores further clicks until Init is called again.
		if(!done)	
		{
			foreach(tk2dUIItem otherbutton in this.OptionButtons)
			{
				otherbutton.GetComponentInChildren<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
			button.GetComponentInChildren<tk2dSprite>().color = new Color(1f,1f, 1f, 1f);
			button.transform.GetChild(0).gameObject.SetActive(true);
			button.GetComponentInChildren<tk2dTextMesh>().text = Data.PickedValue;
			button.GetComponentInChildren<tk2dTextMesh>().Commit();
			SlotsAudioManager.Instance.PlaySound("GetCoin", SlotLoader.LatestMachine, 1f, 0f);
			Invoke("RaiseComplete",3.0f);
			done = true;
		}
	}

	void RaiseComplete()
	{
		Data.RaiseComplete ();
	}
}
