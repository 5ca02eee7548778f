/*
 * Groups the prize wheel's holder, wheel and arrow so they are shown or hidden together. Showing
 * activates the holder and slides the wheel and arrow in from 100 units right of where they stand,
 * over 0.8 s and 1 s.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

[Serializable]
public class PrizeWheelElements
{
    public GameObject Holder;
    public LobbyWheel PrizeWheel;
    public GameObject GiantArrow;
    
    public void Hide()
    {
        if (Holder != null)
        {
            Holder.SetActive(false);
        }
    }
    
    public void TransitionIn()
    {
        if (Holder != null)
        {
            Holder.SetActive(true);
        }
        
        if (PrizeWheel != null)
        {
            // The current spot is the tween target, so calling again mid-slide starts from that
            // mid position.
            Vector3 position = PrizeWheel.transform.localPosition;
            PrizeWheel.transform.localPosition = position + new Vector3(100, 0);
            HOTween.To(PrizeWheel.transform, 0.8f, new TweenParms().Prop("localPosition", position));
        }
        
        if (GiantArrow != null)
        {
            Vector3 position = GiantArrow.transform.localPosition;
            GiantArrow.transform.localPosition = position + new Vector3(100, 0);
            HOTween.To(GiantArrow.transform, 1f, new TweenParms().Prop("localPosition", position));
        }
    }
    
    public void TransitionOut(Action onComplete)
    {
        if (Holder != null)
        {
            Holder.SetActive(false);
        }
        
        // Hiding is immediate and onComplete runs at once; it must not be null.
        onComplete();
    }
}
