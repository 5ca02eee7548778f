/*
 * Shows a credit sprite while IsReady is true, makes it hop every five seconds of level time, and
 * on a button click drops it out of view before clearing IsReady. Start records the sprite's
 * resting position, and both animations start from it and return to it.
 */
using UnityEngine;

using Holoville.HOTween;

public class CollectCreditButton : MonoBehaviour
{
	public tk2dSprite CreditSprite;
	
	public tk2dUIItem Button;
	
	private bool Ready;
	
	private Vector3 StartingCreditPosition
	{
		get;
		set;
	}
	
	/// <summary>
	/// Flag to prevent a new bounce from starting while one is still running
	/// </summary>
	private bool Bouncing
	{
		get;
		set;
	}
	
	/// <summary>
	/// Whole second at which the last hop began, so the five-second check fires once and not on
	/// every frame of that second. It starts at 0, so no hop happens during the first second after
	/// load.
	/// </summary>
	private int LastBounce
	{
		get;
		set;
	}
	
	public bool IsReady
	{
		get { return Ready; }
		set
		{
			// The setter also shows or hides the sprite, which is how the click animation hides it
			// when it finishes.
			Ready = value;
			if (CreditSprite != null)
			{
				CreditSprite.gameObject.SetActive(Ready);
			}
		}
	}
		
	// Use this for initialization
	void Start ()
	{
		if (Button != null)
		{
			Button.OnClick += Button_OnClick;
		}
		
		if (CreditSprite != null)
		{
			StartingCreditPosition = CreditSprite.transform.localPosition;
		}
	}

	void Update()
	{
		if (Ready == false || CreditSprite == null)
		{
			return;
		}
		
		int timeSinceLevelLoadInt = (int)Time.timeSinceLevelLoad;
		if (timeSinceLevelLoadInt % 5 == 0)
		{
			if (Bouncing == false && LastBounce != timeSinceLevelLoadInt)
			{
				LastBounce = timeSinceLevelLoadInt;
				Bouncing = true;

				// Snapping back to the resting point first means each hop starts from the same
				// place.
				CreditSprite.transform.localPosition = StartingCreditPosition;

				Vector3 upLocation = StartingCreditPosition + new Vector3(0f, 2f);
				// Up 2 units in 0.25s, then back with a bounce ease in 0.4s; the 0.65s total ends
				// well before the next multiple of five, when OnComplete has cleared Bouncing.
				Sequence seq = new Sequence(new SequenceParms()
				                            .OnComplete((t) =>
				             				{
					Bouncing = false;
				}));
				seq.Append(HOTween.To(CreditSprite.transform, 0.25f, new TweenParms().Prop("localPosition", upLocation)));
				seq.Append(HOTween.To(CreditSprite.transform, 0.4f, new TweenParms().Prop("localPosition", StartingCreditPosition).Ease(EaseType.EaseOutBounce)));

				seq.Play();
			}
		}
	}
	
	private void Button_OnClick ()
	{
		if (Ready == false)
		{
			return;
		}
		
		if (CreditSprite == null)
		{
			return;
		}
		
		CreditSprite.gameObject.SetActive(true);
		CreditSprite.transform.localPosition = StartingCreditPosition;
		
		// Drops 18 units below rest over 0.8s with EaseInBack; IsReady turns false, hiding the
		// sprite, only when the tween completes.
		Vector3 newPosition = StartingCreditPosition + new Vector3(0f, -18f);
		HOTween.To(CreditSprite.transform, 0.8f,
		                        new TweenParms().Prop("localPosition", newPosition)
		                        .Ease(EaseType.EaseInBack).OnComplete((t) =>
		{
			this.IsReady = false;
		}));
	}
}
