/*
 * Holds a clipped sprite and a text mesh reference for other code to use.
 */
using UnityEngine;
using Engine;

public class LoadingPanelEntry: MonoBehaviour 
{
	public tk2dClippedSprite Sprite;
	public tk2dTextMesh Text;
}
