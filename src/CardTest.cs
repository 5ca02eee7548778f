/*
 * Turns the assigned card face down on start, then draws a button that flips it to the face it is
 * not showing.
 */
using UnityEngine;

public class CardTest : MonoBehaviour
{
	public PlayingCard Card;

	private void Start()
	{
        Card.FlipTo(false, () => { }, true, 0.5f);
	}

	private void OnGUI()
	{
		// Square button, both sides a tenth of the screen height.
		if (GUILayout.Button("Flip", new GUILayoutOption[]
		{
			GUILayout.Height(Screen.height / 10),
			GUILayout.Width(Screen.height / 10)
		}))
		{
			if (this.Card.FaceUp)
			{
                this.Card.FlipTo(false, () => { }, false, 5f);
			}
			else
			{
                Card.FlipTo(true, () => { }, false, 5f);
			}
		}
	}
}
