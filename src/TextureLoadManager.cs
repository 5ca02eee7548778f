/*
 * Reloads the listed sprites' textures on start and unloads each sprite's collection textures when
 * destroyed, skipping empty slots.
 */
using UnityEngine;

public class TextureLoadManager : MonoBehaviour {

	public tk2dSprite[] ManagedSprites;
	// Use this for initialization
	void Start () {

		foreach(tk2dSprite sprite in ManagedSprites)
		{
			if (sprite != null) 
			{
				sprite.ReloadTextures();
			}
		}
	}

	void OnDestroy()
	{
		foreach (tk2dSprite sprite in ManagedSprites) 
		{
			if (sprite != null) 
			{
				sprite.Collection.UnloadTextures ();
			}
		}
	}
}
