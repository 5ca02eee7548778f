using UnityEngine;

using System;
using Engine;
using Holoville.HOTween;

public class LobbyFullCard : DownloadableLobbyCard
{
	public tk2dSprite BorderSprite;
	public tk2dSprite CardSprite;
	public tk2dSprite ArmSprite;
	public UIBadge LevelBadge;
	public tk2dSprite OverlayIcon;
	public DooberEmitter CreditEmitter;
	public GameObject LockBreakPrefab;
	
	/// <summary>
	/// User stat object reference (for bypassing it being private)
	/// </summary>
	private Engine.User User
	{
		get;
		set;
	}
	
	/// <summary>
	/// Level of the machine based off the user's stats
	/// </summary>
	public Engine.Config.MachineLevel Level
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Bundle description of the machine
	/// </summary>
	public BundleDescription Bundle
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Where the card should reset to.
	/// </summary>
	public Vector3 Origin
	{
		get;
		set;
	}
	
	/// <summary>
	/// Indicates whether the machine is unlocked for the user.  Lets us know what to show
	/// </summary>
	public bool IsUnlocked
	{
		get;
		private set;
	}
	
	public System.Action<LobbyFullCard> OnClick
	{
		get;
		set;
	}
	
	private bool CreditBonus = false;
	/// <summary>
	/// Determines if current machine should show daily credit animation
	/// </summary>
	public bool HasCreditBonus
	{
		get { return CreditBonus; }
		set
		{
			CreditBonus = value;
			// A locked card uses the overlay for the lock icon, so the bonus flag only toggles it
			// once unlocked.
			if (OverlayIcon != null && IsUnlocked)
			{
				OverlayIcon.gameObject.SetActive(CreditBonus);
			}
		}
	}
	
	/// <summary>
	/// Starting scale of the daily credit.  Needed since it bounces
	/// </summary>
	private Vector3 StartingOverlayScale
	{
		get;
		set;
	}
	
	/// <summary>
	/// Setups the class and initializes the UI
	/// </summary>
	void Start()
	{
		// Start this off as not downloading and not checked
		this.DownloadProgressBar.gameObject.SetActive(false);
		
		// Setup callbacks on the main buttons
		tk2dUIItem button = GetComponent<tk2dUIItem>();
		if (button != null)
		{
			button.OnClick += () => {
				if (OnClick != null)
				{
					OnClick(this);
				}
			};
		}
		
		if (OverlayIcon != null)
		{
			StartingOverlayScale = OverlayIcon.transform.localScale;
		}
	}
	
	/// <summary>
	/// Populates the card with the data from the machine and our info (e.g. stats)
	/// </summary>
	/// <param name='bundle'>
	/// Bundle to populate
	/// </param>
	/// <param name='user'>
	/// User info based off the server
	/// </param>
	public void Populate(BundleDescription bundle, Engine.User user)
	{
		Bundle = bundle;
		User = user;

		tk2dSpriteCollectionData CollectionData = LobbyLogic.LobbyCardData;
		if (CollectionData == null)
		{
			Debug.LogError("No Lobby Card data found");
			return;
		}

		if (this.CardSprite == null)
		{
			Debug.LogError("CardSprite not set in the LobbyFullCard");
			return;
		}

		if (CollectionData.GetSpriteIdByName(bundle.Name) < 0)
		{
			this.CardSprite.gameObject.SetActive(false);
		}
		else
		{
			this.CardSprite.SetSprite(CollectionData, bundle.Name);
			this.CardSprite.gameObject.SetActive(true);
		}
		
		if (BorderSprite != null)
		{
			BorderSprite.SetSprite(GetFrameSpriteNameForRarity(bundle.Lobby));
		}
		
		// Calculate the level based off the user's stats
		double xp = GameConfig.GetMachineXP(bundle, user);
		// Any XP at all counts as unlocked; zero or less shows the lock and a level 0 badge.
		this.IsUnlocked = (xp > 0.0);
		DimCard(this.IsUnlocked == false);
		
		if (this.IsUnlocked)
		{
			this.Level = GameConfig.Instance.GetMachineLevelForXP(xp, bundle.Lobby);
			
			// Show the level badge
			LevelBadge.Show(Level.Level);
			
			// Show the credit bonus for the user
			OverlayIcon.SetSprite("RC_bonus_coin");
		}
		else
		{
			// On this branch the overlay is forced visible; on the unlocked branch its visibility
			// is left to HasCreditBonus.
			this.OverlayIcon.gameObject.SetActive(true);
			// lock it
			this.OverlayIcon.SetSprite("RC_lock_copy");			
			
			this.LevelBadge.Show(0);
		}
	}
	
	/// <summary>
	/// Darkens the card to show that the machine isn't unlocked
	/// </summary>
	/// <param name='dim'>
	/// Determines if the card should be dimmed or immediately brightened
	/// </param>
	public void DimCard(bool dim)
	{
		Color dimColor;
		if (dim)
		{
			dimColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
		else
		{
			dimColor = new Color(1f, 1f, 1f, 1f);
		}
		
		BorderSprite.color = dimColor;
		CardSprite.color = dimColor;
		ArmSprite.color = dimColor;
	}
	
	/// <summary>
	/// Emits the credits daily bonus on the card
	/// </summary>
	public void EmitCredits(GameObject target)
	{
		int doobAmount = 0;
		switch (Bundle.Lobby)
		{
		case 1:
			doobAmount = 3;
			break;
		case 2:
			doobAmount = 7;
			break;
		case 3:
			doobAmount = 15;
			break;
		case 4:
			doobAmount = 30;
			break;
		default:
			// Lobbies past 4 scale linearly, e.g. lobby 5 emits 40 credits; lobby 0 or negative
			// gives 0 or fewer.
			doobAmount = Bundle.Lobby * 8;
			break;
		}
		
		CreditEmitter.Target = target;
		CreditEmitter.Emit(doobAmount, 1f, Rect.MinMaxRect(-3, -3, 3, 3));
		
		// Make the gold disappear
		OverlayIcon.gameObject.SetActive(true);
		OverlayIcon.transform.localScale = StartingOverlayScale;
		Holoville.HOTween.HOTween.To(OverlayIcon.transform, 0.5f,
		                                     new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(0.01f, 0.01f, 0.1f))
		                                     .OnComplete((t) => {
			// Stay hidden after the original coin screw
			OverlayIcon.transform.localScale = StartingOverlayScale;
			HasCreditBonus = false;
		}));
	}
	
	/// <summary>
	/// Resets the card after a download fails or a machine launches
	/// </summary>
	public void ResetPosition()
	{
		transform.localPosition = Origin;
	}
	
	public static string GetFrameSpriteNameForRarity(int rarity)
	{
		// Rarity 1 or less is bronze, 2 silver, and anything higher gold.
		if (rarity <= 1)
			return "RC_Bronze";
		if (rarity == 2)
			return "RC_Silver";
		return "RC_Gold";
	}
	
	public override void LaunchMachine()
	{
		if (OnClick != null)
		{
			OnClick(this);
		}
	}
	
	public void FireUnlockAnimation()
	{
		// The card is dimmed and shows the lock first so the unlock plays from the locked look,
		// even if Populate already showed it unlocked.
		DimCard(true);
		OverlayIcon.SetSprite("RC_lock_copy");
		OverlayIcon.gameObject.SetActive(true);
		Invoke("CreateUnlockPrefab", 1f);
	}
	
	public void CreateUnlockPrefab()
	{
		Instantiate(LockBreakPrefab, transform.position, Quaternion.identity);
		// The coin is set fully transparent so it stays unseen until brightening ends and restores
		// white.
		OverlayIcon.color = new Color(1f, 1f, 1f, 0f);
		OverlayIcon.SetSprite("RC_bonus_coin");
		
		if (!HasCreditBonus)
		{
			OverlayIcon.gameObject.SetActive(false);
		}
		
		// Dimmed again in case a colour tween touched the card during the 1 s wait before the lock
		// breaks.
		DimCard(true);
		
		Invoke("BrightenAfterUnlockAnimation", 1f);
	}
	
	public void BrightenAfterUnlockAnimation()
	{
		HOTween.To(BorderSprite, 0.5f, new Holoville.HOTween.TweenParms().Prop("color", Color.white));
		HOTween.To(CardSprite, 0.5f, new Holoville.HOTween.TweenParms().Prop("color", Color.white));
		HOTween.To(ArmSprite, 0.5f, new Holoville.HOTween.TweenParms()
		           .Prop("color", Color.white)
		           .OnComplete(() => {
			OverlayIcon.color = Color.white;
		}));
	}
}
