/*
 * Lays out a page of up to eight lobby cards in a two-row grid, fills them from the static Bundles
 * list for a given page, and slides the page in or out with staggered HOTween tweens. Cards are
 * created once, on the first PopulateCards call, and reused for later pages, so PopulateCards must
 * run before TransitionIn, TransitionOut, GetUncollectedCards or FireUnlockAnimation read Cards.
 * TransitionOut deactivates the page and resets card positions when its last tween finishes, ready
 * for the next TransitionIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class LobbyPage : MonoBehaviour
{
	/// <summary>
	/// Shared source for every page; PopulateCards indexes it directly, so it must be set before
	/// that call.
	/// </summary>
	public static List<BundleDescription> Bundles;
	
	private List<LobbyFullCard> Cards { get; set; }
	
    public static readonly int CardsPerPage = 8;
    
    public LobbyFullCard LobbyCardPrefab { get; set; }
    public tk2dUIItem CrossPromoPrefab { get; set; }
    
    //callbacks
    public System.Action<LobbyFullCard> OnCardClick { get; set; }
    public System.Action OnCrossPromoClick { get; set; }
	
    private static readonly float TransitionSpeedSeconds = 0.6f;
	
	/// <summary>
	/// Builds the eight cards in columns of two: even i goes in the top row, odd i in the bottom
	/// row, and the column moves right after each bottom card. cardWidth and cardHalfHeight are
	/// half sizes taken from the first card's collider. Example with half sizes 5 and 6: card 0 at
	/// (5,-7), card 1 at (5,-23), card 2 at (16,-7).
	/// </summary>
	private void CreateCards(int page)
	{
		bool hasCrossPromo = false;
		
		float cardWidth = 0;
		float cardHalfHeight = 0;
		
		float centerX = 0;
		float firstRowY = -1f;
		
		if (hasCrossPromo && CrossPromoPrefab != null)
        {
            tk2dUIItem crossPromo = Instantiate(CrossPromoPrefab) as tk2dUIItem;
            crossPromo.OnClick += OnCrossPromoClick;
            crossPromo.transform.parent = transform;
            
            Vector3 crossPromoPosition = crossPromo.transform.localPosition;
            crossPromoPosition.y = -crossPromo.collider.bounds.extents.y;
            crossPromoPosition.z = 0;
            crossPromoPosition.x = crossPromo.collider.bounds.extents.x;
            crossPromo.transform.localPosition = crossPromoPosition;
            
            // A cross-promo item takes the top-left slot and pushes the first card column right by
            // the item's full width.
            centerX = crossPromoPosition.x * 2 + 1; //1 for padding
        }
		
		Cards = new List<LobbyFullCard>();
        for (int i = 0; i < CardsPerPage; i++)
        {
            int rowIndex = i%2;
            LobbyFullCard card = Instantiate(LobbyCardPrefab) as LobbyFullCard;
            card.transform.parent = transform;
            card.OnClick += OnCardClick;
            Cards.Add(card);
            
            if (cardWidth == 0)
            {
                cardWidth = card.collider.bounds.extents.x;
                cardHalfHeight = card.collider.bounds.extents.y;
            }
            
            Vector3 cardPosition = card.transform.localPosition;
            cardPosition.x = centerX + cardWidth;
            cardPosition.y = firstRowY - cardHalfHeight - rowIndex*(cardHalfHeight*2 + 4);
            cardPosition.z = 0;
            card.transform.localPosition = cardPosition;
            card.Origin = cardPosition;
            
            if (rowIndex == 1)
            {
                centerX += cardWidth*2 + 1;
            }
        }
	}
	
    //page 0 is the first page
    public void PopulateCards(int page, bool showBonus)
    {
        if (Cards == null)
        {
            CreateCards(page);
        }
        // Fills the cards with bundles from page*8 onward; cards past the end of Bundles are
        // hidden and lose their bonus flag. Example: with 11 bundles, page 1 shows bundles 8 to 10
        // and hides five cards. The bonus flag is set only on unlocked cards.
        int startIndex = page*CardsPerPage;
        
        User user = UserManager.Instance.User;
        List<BundleDescription> bundles = Bundles;
        foreach (LobbyFullCard card in Cards)
        {
            if (startIndex < bundles.Count)
            {
                card.Populate(bundles[startIndex], user);
                card.HasCreditBonus = showBonus && card.IsUnlocked;
                card.gameObject.SetActive(true);
            }
            else
            {
                card.HasCreditBonus = false;
                card.gameObject.SetActive(false);
            }
            startIndex++;
        }
    }
	
	/// <summary>
	/// Each card jumps fromOffsetX away and tweens back to where it stood. rowIndex here is i/2,
	/// the column (0 to 3), used to stagger starts: with a negative offset column 3 starts at once
	/// and column 0 after 0.3 s, otherwise the reverse. The sound plays once per column, on its top
	/// card, and only when that card is active.
	/// </summary>
	public void TransitionIn(float fromOffsetX, AudioClip transitionSound)
	{
        gameObject.SetActive(true);
        for (int i = 0; i < Cards.Count; i++)
        {
            int rowIndex = i/2;
            bool playSound = i%2 == 0;
            
            LobbyFullCard card = Cards[i];
            Vector3 targetPosition = card.transform.localPosition;
            card.transform.localPosition = targetPosition + new Vector3(fromOffsetX, 0);
            
            TweenParms parms = new TweenParms()
						.Prop("localPosition", targetPosition)
						.Ease(EaseType.EaseOutQuad);
            
            if (playSound && card.gameObject.activeSelf)
            {
                parms = parms.OnStart(delegate(TweenEvent t) {
                    
                    SlotsAudioManager.Instance.Play(transitionSound);
                        
                });
            }
            
            if (fromOffsetX < 0)
            {
                parms.Delay(0.1f*(3-rowIndex));
            }
            else
            {
                parms.Delay(0.1f*rowIndex);
            }
            
            HOTween.To(card.transform, TransitionSpeedSeconds, parms);
        }
	}
	
	/// <summary>
	/// All tweens share one duration and no delay, so the last card's OnComplete does the page
	/// cleanup: deactivate, reset every card, then call onComplete, which must not be null.
	/// </summary>
	public void TransitionOut(float toOffsetX, Action onComplete)
	{
		for (int i = 0; i < Cards.Count; i++)
        {
            LobbyFullCard card = Cards[i];
            Vector3 targetPosition = card.transform.localPosition + new Vector3(toOffsetX, 0);
            
            TweenParms parms = new TweenParms()
						.Prop("localPosition", targetPosition);
            if (i == Cards.Count - 1)
            {
                parms.OnComplete(delegate(TweenEvent t) {
                    gameObject.SetActive(false);
                    foreach (LobbyFullCard pageCard in Cards)
                    {
                        pageCard.ResetPosition();
                    }
                    
                    onComplete();
                });
            }
            HOTween.To(card.transform, TransitionSpeedSeconds, parms);
        }
	}
    
    /// <summary>
    /// Only cards that PopulateCards flagged with a credit bonus are returned.
    /// </summary>
    public LobbyFullCard[] GetUncollectedCards()
    {
        return Cards.Where(c => c.HasCreditBonus).ToArray();
    }
    
    /// <summary>
    /// Ceiling division over the user's last bundle config rather than the static Bundles: 17 cards
    /// give 3 pages, 16 give 2, 0 give 0.
    /// </summary>
    public static int GetPageCount()
    {
        int numberOfCards = UserManager.Instance.User.LastBundleConfig.Bundles.Count;
        int leftOverCards = numberOfCards % CardsPerPage == 0 ? 0 : 1;
        return (numberOfCards/CardsPerPage) + leftOverCards;
    }
    
    /// <summary>
    /// The named machine must be on a card of this page; with no match Find returns null and the
    /// call throws.
    /// </summary>
    public void FireUnlockAnimation(string machineName)
    {
        Cards.Find(c => c.Bundle.Name == machineName).FireUnlockAnimation();
    }
}
