/*
 * A single bonus-game card. It forwards its button click to OnClick with itself, tints or fades
 * its sprite and frame together, and UpdateCard reveals a bundle. The reveal optionally spawns a
 * select effect, waits half a second, then swaps in the bundle's art at a fixed scale and a frame
 * chosen by its Lobby value.
 */
using UnityEngine;
using System.Collections;

using Engine;

public class LobbyBonusGameCard : MonoBehaviour
{
	private const float LobbyCardScale = 1.7f;
	public tk2dSprite Sprite;
	public tk2dSprite Frame;
	public tk2dUIItem Button;
	public tk2dSprite Overlay;
	public GameObject SelectEffectPrefab;
	
	public int Index
	{
		get;
		set;
	}
	
	public System.Action<LobbyBonusGameCard> OnClick
	{
		get;
		set;
	}
	
	public BundleDescription Bundle
	{
		get;
		set;
	}
	
	private void Start()
	{
		if (Button != null)
		{
			Button.OnClick += () => {
				if (OnClick != null)
				{
					OnClick(this);
				}
			};
		}
	}
	
	public void EnableTint()
	{
		// Half-grey tint marks cards that are not the player's win; DisableTint restores white.
		Color tint = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		Sprite.color = tint;
		Frame.color = tint;
	}
	
	public void DisableTint()
	{
		Color tint =  Color.white;
		Sprite.color = tint;
		Frame.color = tint;
	}
	
	public void UpdateCard(BundleDescription bundle, tk2dSpriteCollectionData cardCollectionData, bool clicked)
	{
		StartCoroutine(RunCardAnimation(bundle, cardCollectionData, clicked));
	}
	
	public IEnumerator RunCardAnimation(BundleDescription bundle, tk2dSpriteCollectionData cardCollectionData, bool clicked)
	{
		if (clicked)
		{
			GameObject.Instantiate(SelectEffectPrefab, this.transform.position, Quaternion.identity);
		}

		yield return new WaitForSeconds(0.5f);
		// Bundle is assigned only after the 0.5s delay, so it holds the previous value until then.
		Bundle = bundle;
		
		Sprite.scale = new Vector3(LobbyCardScale, LobbyCardScale, LobbyCardScale);
		// The sprite is looked up by the bundle's name in the given collection, with the frame
		// sprite chosen by rarity from the Lobby value.
		Sprite.SetSprite(cardCollectionData, bundle.Name);
		Frame.SetSprite(LobbyFullCard.GetFrameSpriteNameForRarity(bundle.Lobby));
		Frame.gameObject.SetActive(true);
		yield return null;
	}
	
	public float Alpha
	{
		get { return Sprite.color.a; }
		set 
		{ 
			// The sprite's full colour, not just its alpha, is copied to the frame, so any frame
			// tint is replaced.
			Color newColor = Sprite.color;
			newColor.a = value;
			Sprite.color = newColor;
			Frame.color = newColor;
		}
	}
}
