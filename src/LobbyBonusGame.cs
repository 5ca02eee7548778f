/*
 * Runs a twelve-card matching bonus game. Populate fixes in advance the order in which bundles
 * will be revealed, with the awarded bundle in three slots. It then builds the grid once and
 * resets the cards. Each click reveals the next entry of that order on whichever card was clicked.
 * The click that reveals the third winning entry ends the game. OnFinishedGame then reveals the
 * remaining cards greyed out and opens the unlocked dialog with the wheel result.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Engine;
using Machine = Engine.Machine;
using Holoville.HOTween;

public class LobbyBonusGame : MonoBehaviour
{
	[System.Serializable]
	public class BonusSounds
	{
		public AudioClip[] RewardJingle;
		public AudioClip CardClickSound;
	}
	public BonusSounds Sounds;
	
	public GameObject CardHolder;
	public LobbyBonusGameCard BonusGameCardPrefab;
	public tk2dSpriteCollectionData CardCollectionData;
	public MachineUnlockedDialog UnlockedDialog;
	
	private tk2dSpriteCollectionData DefaultCollection;
	private int DefaultSpriteId;
	private float DefaultScale;
	
	/// <summary>
	/// Build uses CardsX as the column count (i % CardsX) and CardsY as the row count, giving 4
	/// columns by 3 rows.
	/// </summary>
	private const int CardsX = 4;			// Card rows
	private const int CardsY = 3;			// Card columns
	public const int TotalCards = 12;		// Total cards pulled from the server
	
	private const float CardSpaceX = 2f;	// Spacing add for cards
	private const float CardSpaceY = -0.5f;	// Spacing to remove due to art bottom alignment
	
	private const int CardPicksToWin = 3;	// How many people need to pick the same card to win
	
	public System.Action OnExitedGame
	{
		get;
		set;
	}
	
	public System.Action<BundleDescription> OnGotoMachine
	{
		get;
		set;
	}
	
	private List<LobbyBonusGameCard> Cards
	{
		get;
		set;
	}
	
	private List<LobbyBonusGameCard> ClickedCards
	{
		get;
		set;
	}
	
	private List<BundleDescription> CardOrder
	{
		get;
		set;
	}
	
	/// <summary>
	/// Next position in CardOrder to reveal; it counts clicks during play and carries on through
	/// the unclicked cards at the end, reaching 12.
	/// </summary>
	private int CurrentIndex
	{
		get;
		set;
	}
	
	private int WinningIndex
	{
		get;
		set;
	}
	
	private BundleDescription WinningBundle
	{
		get;
		set;
	}
	
	private Machine.LobbyWheelResult WheelResult
	{
		get;
		set;
	}
	
	private void Start()
	{
		if (this.UnlockedDialog != null)
		{
			// The delegate values are copied here at Start, so OnExitedGame and OnGotoMachine must
			// already be set by then to reach the dialog.
			this.UnlockedDialog.OnClose = this.OnExitedGame;
			this.UnlockedDialog.OnGotoMachine = this.OnGotoMachine;
		}
	}
	
	public void TransitionIn()
	{
		gameObject.SetActive(true);
		
		// Cards exists only after Populate has called Build, so Populate must come first.
		foreach (LobbyBonusGameCard card in Cards)
		{
			float delay = UnityEngine.Random.Range(0f, 1f);

			Vector3 origin = card.transform.localPosition;
			// HOTween.From animates from these values back to the card's current ones. For
			// example, a card at (2, 3, 0) flies in from (20, 30, -3) at ten times its scale,
			// after a random delay of up to 1s.
			origin.x *= 10f;
			origin.y *= 10f;
			origin.z -= 3f;
			HOTween.From(card.transform, 1f,
			             new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(10f, 10f, 1f))
			             .Prop("localPosition", origin)
			             .Delay(delay)
			             .Ease(Holoville.HOTween.EaseType.EaseOutCubic));
			
			// Tweens the card's Alpha property, so both the sprite and the frame fade in.
			HOTween.From(card, 0.5f,
			             new Holoville.HOTween.TweenParms().Prop("Alpha", 0)
			             .Delay(delay)
			             .Ease(Holoville.HOTween.EaseType.Linear));
		}
	}
	
	public void TransitionOut()
	{
		gameObject.SetActive(false);
	}
	
	public void Populate(
		Machine.LobbyWheelResult result,
		BundleDescription[] allBundles)
	{
		StatsManager.Instance.LogEvent("wheelBonusStart");
		
		// Based on the input, create a fixed number of cards
		WheelResult = result;
		WinningBundle = result.AwardedBundle;
		
		// Get the wheel items
		BundleDescription[] prepicked = result.PossibleBundles;
		
		// Fill the top 3 slots with winrars
		int firstSpot = UnityEngine.Random.Range(CardPicksToWin, 8);
		// Unity's integer Range excludes the maximum, so firstSpot is 3–7, secondSpot is 0 to
		// firstSpot-2, and lastSpot falls strictly between them. firstSpot is therefore always the
		// last winning slot. Example: firstSpot 5, secondSpot 1, lastSpot 3.
		int secondSpot = UnityEngine.Random.Range(0, firstSpot - 1);
		int lastSpot = UnityEngine.Random.Range(secondSpot + 1, firstSpot);

		// Duplicate the wheel items to the cards twice
		List<BundleDescription> wheelBundles = new List<BundleDescription>();
		List<BundleDescription> runnerUpBundles = new List<BundleDescription>();
		foreach (BundleDescription b in prepicked)
		{
			// The awarded bundle is skipped here because it fills exactly the three winning slots.
			if (b == WinningBundle)
			{
				continue;
			}

			for (int i = 0; i < 2; i++)
			{
				wheelBundles.Add(b);
			}
			
			runnerUpBundles.Add(b);
		}
		
		// Then fill the rest of the cards with random bundles up to 4 total bundles
		int totalBundles = 4;
		
		// Counting starts at prepicked.Length, which includes the winner, so non-winning bundles
		// are added until there are three. For example, a winner plus one other starts at 2 and
		// adds two random bundles. Each non-winner yields two wheel entries and one runner-up
		// entry: 3×3 + 3 winners = 12.
		int currentBundle = prepicked.Length;
		List<BundleDescription> randomBundles = allBundles.Where( b => prepicked.Contains( b ) == false ).ToList();
		while (currentBundle < totalBundles)
		{
			int randomIndex = UnityEngine.Random.Range(0, randomBundles.Count);
			for (int i = 0; i < 2; i++)
			{
				wheelBundles.Add(randomBundles[randomIndex]);
			}
			
			runnerUpBundles.Add(randomBundles[randomIndex]);

			randomBundles.RemoveAt(randomIndex);
			currentBundle ++;
		}
		
		// Reorder the list.
		wheelBundles = wheelBundles.OrderBy( b => UnityEngine.Random.Range( 0, int.MaxValue ) ).ToList();
		runnerUpBundles = runnerUpBundles.OrderBy( b => UnityEngine.Random.Range( 0, int.MaxValue ) ).ToList();
		
		// Sanity check
		if (wheelBundles.Count + runnerUpBundles.Count + CardPicksToWin != TotalCards)
		{
			// Reached when prepicked lacks the winner or holds more than four bundles, because the
			// counts then miss 12.
			throw new InvalidOperationException("Failed to fill the needed number of cards in the match bonus game.");
		}
		
		CardOrder = new List<BundleDescription>();
		for (int i = 0; i < TotalCards; i++)
		{
			// Winning slots take the awarded bundle. The duplicated wheel entries fill the earlier
			// non-winning slots, which players are most likely to reveal, and runner-ups fill the
			// rest.
			if (i == firstSpot || i == secondSpot || i == lastSpot)
			{
				CardOrder.Add(WinningBundle);
				continue;
			}

			if (wheelBundles.Count > 0)
			{
				CardOrder.Add(wheelBundles[0]);
				wheelBundles.RemoveAt(0);
				continue;
			}
			
			CardOrder.Add(runnerUpBundles[0]);
			runnerUpBundles.RemoveAt(0);
		}
		
		// The game ends on the click that reveals this slot, which is the third winner. With
		// firstSpot 5, that is the sixth click.
		WinningIndex = firstSpot;
		
		ResetCards();
	}
	
	private void Build()
	{
		if (Cards != null)
		{
			return;
		}
		
		Cards = new List<LobbyBonusGameCard>();
		
		float x = 0f, y = 0f;
		float unitsWidth = 0f, unitsHeight = 0f;
		for (int i = 0; i < TotalCards; i++)
		{
			// Calculate the cardBoard position
			int col = i % CardsX;
			int row = i / CardsX;
			
			LobbyBonusGameCard newCard = Instantiate(BonusGameCardPrefab) as LobbyBonusGameCard;
			Cards.Add(newCard);
			
			// Card extents and the default sprite are read only from the first card that has a
			// collider.
			if (x == 0 && newCard.collider != null)
			{
				x = newCard.collider.bounds.extents.x;
				y = newCard.collider.bounds.extents.y;

				// The spans between the first and last column and row centres are halved in the
				// position below to centre the grid. With extents (1, 1.5), the columns sit at -6,
				// -2, 2, 6 and the rows at -2.5, 0, 2.5.
				unitsWidth = (x * 2f + CardSpaceX) * (CardsX - 1);
				unitsHeight = (y * 2f + CardSpaceY) * (CardsY - 1);

				// NOTE, default sprite in collider is a small bronze, use that
				DefaultCollection = newCard.Sprite.Collection;
				DefaultSpriteId = newCard.Sprite.spriteId;
				DefaultScale = newCard.Sprite.scale.x;
			}
			
			newCard.Index = i;
			newCard.transform.parent = CardHolder.transform;
			newCard.transform.localPosition = new Vector3(col * (x * 2f + CardSpaceX) - unitsWidth / 2f, row * (y * 2f + CardSpaceY) - unitsHeight / 2f);
			newCard.OnClick = OnCardClick;
		}
	}
	
	private void OnCardClick(LobbyBonusGameCard card)
	{
		// Ignores clicks once the winning slot has been revealed.
		if (CurrentIndex >= WinningIndex + 1)
		{
			return;
		}
		
		// Prevent clicking the same card twice
		if (ClickedCards.Contains(card))
		{
			return;
		}
		
		SlotsAudioManager.Instance.Play(Sounds.CardClickSound, 1f, 0f, -1);
		ClickedCards.Add(card);
		
		BundleDescription cardBundle = CardOrder[CurrentIndex];
		card.UpdateCard(cardBundle, CardCollectionData, true);
		CurrentIndex ++;
		
		// Check for winrar
		if (CurrentIndex > WinningIndex)
		{
			StartCoroutine(OnFinishedGame());
		}
	}
	
	private void ResetCards()
	{
		Build();

		CurrentIndex = 0;

		ClickedCards = new List<LobbyBonusGameCard>();
		foreach (LobbyBonusGameCard card in Cards)
		{
			card.Overlay.gameObject.SetActive(false);
			card.Sprite.scale = new Vector3(DefaultScale, DefaultScale, DefaultScale);
			card.Sprite.SetSprite(DefaultCollection, DefaultSpriteId);
			card.Frame.gameObject.SetActive(false);
			card.DisableTint();
		}
	}

	private IEnumerator OnFinishedGame()
	{
		// Picks a jingle by the awarded bundle's Lobby value, wrapping around. With Lobby 3 and
		// two clips, index (3-1) % 2 = 0.
		int index = (WinningBundle.Lobby - 1) % Sounds.RewardJingle.Length;
		SlotsAudioManager.Instance.Play(Sounds.RewardJingle[index], 1f, 0f, -1);
		// This wait also lets each clicked card's 0.5s reveal delay finish, so card.Bundle is set
		// before the winner comparison below.
		yield return new WaitForSeconds(1f);
		
		// Populate the unclicked cards
		IEnumerable<LobbyBonusGameCard> unclickedCards = Cards.Where( c => ClickedCards.Contains(c) == false );
		// Exactly 12 minus the clicked count remain, so CurrentIndex ends at 12 without
		// overrunning CardOrder.
		foreach (LobbyBonusGameCard card in unclickedCards)
		{
			card.UpdateCard(CardOrder[CurrentIndex], CardCollectionData, false);
			card.EnableTint();
			CurrentIndex ++;
		}
		
		// Grey out clicked cards that aren't the winner
		foreach (LobbyBonusGameCard card in ClickedCards)
		{
			if (card.Bundle != WinningBundle)
			{
				card.EnableTint();
			}			
		}
		
		yield return new WaitForSeconds(2f);
		
		UnlockedDialog.Populate(WheelResult);	
	}
}
