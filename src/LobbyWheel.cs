/*
 * Drives the lobby prize wheel: builds twelve reward symbols and 48 rim lights, and runs a spin as
 * a small state machine from Idle through Starting, Spinning and Ending back to Idle. StartSpin
 * winds the wheel back then forward by tween, Update turns it at Speed while Spinning, and
 * StopAtReward picks a matching slot, eases the wheel onto it and plays the reward effect. The
 * Rotation setter moves the wheel image and symbols and records how far the wheel turned since the
 * last set; UpdateArrow uses that delta to flick the pointer at each peg. GetWinSpotIndex reads
 * back from Rotation which slice sits under the pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Config = Engine.Config;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class LobbyWheel : MonoBehaviour
{
    public LobbyWheelSymbol SymbolPrefab;
    public tk2dSprite WheelLightPrefab;
    
    public GameObject SymbolHolder;
    public GameObject RimLightHolder;
    
    public tk2dSprite WheelImage;
    public tk2dSprite WheelRim;
    
    public tk2dUIItem SpinButton;
    public tk2dUIItem SpinAlternateButton;
    
    public tk2dSprite PrizeResultDisplay;
    public tk2dTextMesh SpinWheelAmountText;
    public tk2dTextMesh PrizeAmountText;
    
    public GameObject ArrowPointer;
    
    public DooberEmitter CreditEmitter;
    public DooberEmitter DiamondEmitter;

    public WheelSound Sound;

    /// <summary>
    /// Clips played by this wheel: a peg tick while turning and one clip per reward group when a
    /// spin ends.
    /// </summary>
    [Serializable]
    public class WheelSound
    {
        public AudioClip PegHit;
        public AudioClip CreditReward;
        public AudioClip XPReward;
        public AudioClip ExtraSpinReward;
        public AudioClip BonusGame;
    }
    
    /// <summary>
    /// Effect prefabs spawned when StopAtReward's tween completes, all placed at CreditEmitter's
    /// position.
    /// </summary>
    public GameObject CreditWinPrefab;
    public GameObject ExpWinPrefab;
    public GameObject BonusWinPrefab;
    public GameObject SpinWinPrefab;

    private const float TwoPI = Mathf.PI*2f;
    private const float HalfPI = Mathf.PI/2f;
    private const int NumSymbols = 12;
    private const float MaxSpeed = 4f;
    private const float DividerRads = 0.5235f;//30 degrees
    private const float SymbolRads = 0.2617f; //15 degrees
    private const float LightRads = 0.1308f; //7.5 degrees;
    /// <summary>
    /// Used with Rotation to find the slice under the pointer; changing it moves both which slice
    /// counts as won and where StopAtReward stops.
    /// </summary>
    private const float WinningRotationPosition = 6.0202003f;
    private const float PegSizeRadians = 0.10470001f; //6 degrees
    /// <summary>
    /// StopAtReward adds a random value in this range to its target and GetWinSpotIndex adds the
    /// same value back, so the stop point varies within the slice while the read-back slice stays
    /// the chosen one.
    /// </summary>
    private const float WinningRotationOffsetMin = 0.0655f; //3.75 degrees
    private const float WinningRotationOffsetMax = 0.4635f; //26.5625 degrees
    private const float LightRadius = 21f;
    private const float ArrowRotationSpeed = 0.01f;
    private const float MaxArrowRotation = 20f*Mathf.Deg2Rad;

    /// <summary>
    /// Radius, in the holder's local space, of the circle the symbols are placed on.
    /// </summary>
    private static readonly float SymbolDistance = 16f;
        
    /// <summary>
    /// Reward in each of the twelve slices, index i covering i*DividerRads up to (i+1)*DividerRads;
    /// Symbols[i] shows WheelOrder[i]. A type may appear more than once and StopAtReward picks
    /// among its slots at random; a type not listed here cannot be stopped on.
    /// </summary>
    private static Config.WheelRewardType[] WheelOrder = new Config.WheelRewardType[] {
        Config.WheelRewardType.Bonus,
        Config.WheelRewardType.PaylineCorrect,
        Config.WheelRewardType.PaylineWrong,
        Config.WheelRewardType.Charity,
        Config.WheelRewardType.PaylineWrong,
        Config.WheelRewardType.PaylineCorrect,
        Config.WheelRewardType.Jackpot,
        Config.WheelRewardType.PaylineCorrect,
        Config.WheelRewardType.PaylineWrong,
        Config.WheelRewardType.Charity,
        Config.WheelRewardType.PaylineWrong,
        Config.WheelRewardType.PaylineCorrect
    };

    private SpinState State { get; set; }
    private List<LobbyWheelSymbol> Symbols { get; set; }
    private List<tk2dSprite> WheelLights { get; set; }
    private Dictionary<Config.WheelRewardType, double> PayoutMap { get; set; }
    
    /// <summary>
    /// Radians per second while Spinning; also scales the StartSpin and StopAtReward durations.
    /// Start sets it to MaxSpeed.
    /// </summary>
    public float Speed { get; set; }
    
    private float ArrowRotationRads { get; set; }
    /// <summary>
    /// Results of UpdateArrow's peg test, kept between frames.
    /// </summary>
    private float PegFloat { get; set; }
    private int PegIndex { get; set; }
    private float PegDecimal { get; set; }
    
    public Action<LobbyWheel> OnSpinClick { get; set; }

    private enum SpinState
    {
        Idle,
        Starting,
        Spinning,
        Ending
    }

    /// <summary>
    /// Builds the wheel once. Returns before setting anything up if the symbol prefab or holder is
    /// missing, leaving Symbols and WheelLights null.
    /// </summary>
    private void Start()
    {
        if (SymbolPrefab == null || SymbolHolder == null)
        {
            return;
        }
        
        if (PrizeResultDisplay != null)
        {
            PrizeResultDisplay.gameObject.SetActive(false);
        }
        
        State = SpinState.Idle;
        Speed = MaxSpeed;
        
        Symbols = new List<LobbyWheelSymbol>();
        
        for (int i = 0; i < NumSymbols; i++)
        {
            LobbyWheelSymbol symbol = Instantiate(SymbolPrefab) as LobbyWheelSymbol;
            symbol.transform.parent = SymbolHolder.transform;
            // Each symbol sits half a slice into its slice, e.g. symbol 2 at 2*0.5235+0.2617 =
            // 1.3087 rad, the point StopAtReward aims at.
            symbol.OffsetRadians = (i * DividerRads) + SymbolRads;
            symbol.Index = i;
            
            symbol.Sprite.SetSprite(GetSpriteNameForReward(WheelOrder[i]));
            // With no PayoutMap yet the label is hidden; UpdatePayouts fills and shows it later.
            // ExtraSpin and Jackpot slots never get an amount label.
            if (PayoutMap != null && PayoutMap.ContainsKey(WheelOrder[i]) && WheelOrder[i] != Config.WheelRewardType.ExtraSpin && WheelOrder[i] != Config.WheelRewardType.Jackpot)
            {
                symbol.Text.text = Util.CreditFormat(PayoutMap[WheelOrder[i]], true, false, Util.DecimalFormat.OptionalDecimals);
                symbol.TextDark.text = symbol.Text.text;
            }
            else
            {
                symbol.Text.gameObject.SetActive(false);
            }
            symbol.transform.localPosition = GetPosition(symbol.OffsetRadians);
            Symbols.Add(symbol);
        }
        
        WheelLights = new List<tk2dSprite>();
        // i*0.1308997 spreads the 48 lights over one turn; lights 0 to 3 and 45 to 47 are
        // deactivated but stay in WheelLights, so each index keeps its angle.
        for (int i = 0; i < 48; i++)
        {
            WheelLights.Add(CreateWheelLight(i*0.1308997f));
            if (i < 4 || i > 44)
            {
                WheelLights[WheelLights.Count-1].gameObject.SetActive(false);
            }
        }
        
        // Shows the reward under the pointer at the starting rotation.
        SetPrizeDisplay(GetRewardAtCurrentPosition());
        
        SpinButton.OnClick += SpinButton_OnClick;
        // Both buttons only raise OnSpinClick; starting the spin is left to the handler.
        if (SpinAlternateButton != null) { SpinAlternateButton.OnClick += SpinButton_OnClick; }
    }
    
	private void Update()
    {
        switch (State)
        {
            case SpinState.Spinning:
                // Rotation decreases, so LastRotationDelta is positive and UpdateArrow sees
                // motion; the setter wraps the value back above zero.
                Rotation -= Speed*Time.deltaTime;
                SetPrizeDisplay(GetRewardAtCurrentPosition());
                break;
            case SpinState.Ending:
                // Lights two adjacent lights at three points a third of a turn apart, following
                // the wheel. Example: RotationInRadians = pi gives (pi/2pi)*48 = 24, so lights 24
                // and 25, 40 and 41, and 56 and 57, which the modulo turns into 8 and 9. The
                // modulo matters because StopAtReward pushes the rotation several turns past 2pi.
                int[] firstLightSegmentIndicies = new int[6];
                for (int i = 0; i < 3; i++)
                {
                    int wheelLightIndex = (int)(((RotationInRadians + (i*2.0943952f))/TwoPI)*WheelLights.Count);
                    firstLightSegmentIndicies[(i*2)] = wheelLightIndex;
                    firstLightSegmentIndicies[(i*2)+1] = wheelLightIndex + 1;
                }
                firstLightSegmentIndicies = firstLightSegmentIndicies.Select(i=>i % WheelLights.Count).ToArray();
                UpdateLights(firstLightSegmentIndicies);
                SetPrizeDisplay(GetRewardAtCurrentPosition());
                break;
            case SpinState.Starting:
                SetPrizeDisplay(GetRewardAtCurrentPosition());
                break;
            case SpinState.Idle:
                // Flips between 0 and 1 each whole second, so odd and even lights take turns being
                // on.
                int lightEven = (((int)Time.timeSinceLevelLoad) % 2);
                for (int i = 0; i < WheelLights.Count; i++)
                {
                    SetLight(i, i%2 ==lightEven);
                }
                break;
        }
        
        UpdateArrow();
    }
    
    /// <summary>
    /// Last peg that triggered a tick, so a peg the wheel is still near does not tick again on the
    /// next frame.
    /// </summary>
    private int LastPegIndex = -1;
    
    /// <summary>
    /// Runs every frame after the state update. Does nothing when Idle or when the last rotation
    /// step was zero or backward, such as the wind-back part of StartSpin's EaseInBack.
    /// </summary>
    private void UpdateArrow()
    {
        if (State == SpinState.Idle)
        {
            return;
        }
        
        if (LastRotationDelta <= 0) { return; }
        
        bool cross = false;
        // Splits the frame's turn into steps no larger than one peg width. Example: a delta of
        // 0.25 rad gives ceil(0.25/0.1047) = 3 checks 0.0833 rad apart.
        int numChecks = (int)Mathf.Ceil(LastRotationDelta / PegSizeRadians);
        if(numChecks < 1) { numChecks = 1; }
        float rotationDeltaCheck = LastRotationDelta / numChecks;
        for (int i = 0; i < numChecks; i++) //ensure that we don't miss a single peg crossing based on the amount of rotation this object went through from the last update to the current one
        {
            PegFloat = (Rotation - (i*rotationDeltaCheck))/DividerRads; //Where in the radial distribution of the symbols we are now
            PegIndex = (int)PegFloat; //Index rounded down
            PegDecimal = PegFloat-PegIndex; //The offset due to rounding down
            if (PegDecimal < 0.1f) //We are 10% in, so almost
            {
                cross = true; //almost hitting a peg
                break;
            }
        }
        
        if (cross)
        {
            // Wraps to 0 to 11 because Rotation can be several turns above 2pi during Ending.
            PegIndex = PegIndex%NumSymbols;
            if (LastPegIndex == PegIndex) { return; } //Don't play the same peg twice
            LastPegIndex = PegIndex;
            SlotsAudioManager.Instance.Play(Sound.PegHit);
            
            float duration = 0.05f;
            // Smaller steps give a slower flick: a delta of 0.01 rad gives 0.05 + 0.02*3 = 0.11 s
            // up, then 0.1 s back.
            if (LastRotationDelta < 0.03f)
            {
                duration += (0.03f - LastRotationDelta) * 3f;
            }
            
            Sequence sequence = new Sequence();
            // Both tweens target the public ArrowRotation property by its name string, so renaming
            // the property breaks them.
            sequence.Append(HOTween.To(this, duration, new TweenParms().Prop("ArrowRotation", MaxArrowRotation).Ease(EaseType.Linear)));
            sequence.Append(HOTween.To(this, 0.1f, new TweenParms().Prop("ArrowRotation", 0).Ease(EaseType.Linear))); //Fall back to position
            sequence.Play();
        }
    }
    
    /// <summary>
    /// The setter applies the value to the pointer as a rotation about z, converted to degrees.
    /// </summary>
    public float ArrowRotation
    {
        get { return ArrowRotationRads; }
        set
        {
            ArrowRotationRads = value;
            ArrowPointer.transform.localRotation = Quaternion.AngleAxis(ArrowRotationRads*Mathf.Rad2Deg, Vector3.forward);
        }
    }
    
    /// <summary>
    /// Stores the map for Start and SetPrizeDisplay and, when symbols exist, relabels each slot by
    /// its WheelOrder index. Slots whose type is missing from the map keep their old text and
    /// visibility.
    /// </summary>
    public void UpdatePayouts(Dictionary<Config.WheelRewardType, double> payoutMap)
    {
        PayoutMap = payoutMap;
        if (Symbols != null && Symbols.Count > 0)
        {
            for (int i = 0; i < WheelOrder.Length; i++)
            {
                if (payoutMap.ContainsKey(WheelOrder[i]) && WheelOrder[i] != Config.WheelRewardType.ExtraSpin && WheelOrder[i] != Config.WheelRewardType.Jackpot)
                {
                    Symbols[i].Text.text = Util.CreditFormat(PayoutMap[WheelOrder[i]], true, false, Util.DecimalFormat.OptionalDecimals);
                    Symbols[i].TextDark.text = Symbols[i].Text.text;
                    Symbols[i].Text.gameObject.SetActive(true);
                }
            }
        }
    }
    
    public bool IsStarting { get { return State == SpinState.Starting; } }
    public bool IsIdle { get { return State == SpinState.Idle; } }
    
    /// <summary>
    /// Tweened by name from StartSpin and StopAtReward, and decreased every frame while Spinning.
    /// </summary>
    public float Rotation
    {
        get { return RotationInRadians; }
        set
        {
            // Old minus new, so a positive value means the wheel turned in its spin direction;
            // UpdateArrow reads it.
            LastRotationDelta = RotationInRadians - value;
            RotationInRadians = value;
            // Only a value at or below zero is wrapped, by one turn; values above 2pi are left as
            // they are.
            if (RotationInRadians <= 0) { RotationInRadians += TwoPI; }
            WheelImage.transform.localRotation = Quaternion.AngleAxis(RotationInRadians*Mathf.Rad2Deg, Vector3.forward);
            for (int i = 0; i < Symbols.Count; i++)
            {
                // Symbols are moved around the circle rather than rotated with the image, so their
                // own rotation is not changed.
                Symbols[i].transform.localPosition = GetPosition(Symbols[i].OffsetRadians);
            }
        }
    }
    
    /// <summary>
    /// Turns on exactly the lights whose indices are in onLights and turns every other one off; an
    /// empty array turns all off.
    /// </summary>
    private void UpdateLights(int[] onLights)
    {
        bool on = false;
        for (int i = 0; i < WheelLights.Count; i++)
        {
            on = Radical.IndexOf(onLights, i) >= 0;
            SetLight(i, on);
        }
    }
    
    private void SetLight(int index, bool on)
    {
        index = index%WheelLights.Count;
        if (on)
        {
            WheelLights[index].SetSprite("RC_edge_light_on");
        }
        else
        {
            WheelLights[index].SetSprite("RC_edge_light_off");
        }
    }
    
    private float RotationInRadians = 0;
    private float LastRotationDelta = 0;
    
    private void SpinButton_OnClick()
    {
        if(OnSpinClick != null) { OnSpinClick.Invoke(this); }
    }
    
    /// <summary>
    /// Point on a circle of radius SymbolDistance at the current rotation plus the symbol's offset.
    /// </summary>
    private Vector3 GetPosition(float radianOffset)
    {
        return new Vector3(SymbolDistance*Mathf.Cos(RotationInRadians+radianOffset), SymbolDistance*Mathf.Sin(RotationInRadians+radianOffset));
    }
    
    /// <summary>
    /// Types not listed here return null.
    /// </summary>
    private string GetSpriteNameForReward(Config.WheelRewardType rewardType)
    {
        switch (rewardType)
        {
            case Config.WheelRewardType.PaylineCorrect:
            case Config.WheelRewardType.PaylineWrong:
            case Config.WheelRewardType.Charity:
                return "RC_coin_large";
            case Config.WheelRewardType.Bonus:
                return "RC_unlock_large";
            case Config.WheelRewardType.XP:
            case Config.WheelRewardType.LargeXP:
                return "RC_Diamond_Large";
            case Config.WheelRewardType.ExtraSpin:
                return "RC_respin";
            case Config.WheelRewardType.Jackpot:
                return "RC_coin_jackpot";
            default:
                break;
        }
        return null;
    }
    
    private tk2dSprite CreateWheelLight(float radianOffset)
    {
        tk2dSprite light = Instantiate(WheelLightPrefab) as tk2dSprite;
        light.transform.parent = RimLightHolder.transform;
        // Placed on a circle of radius LightRadius, set off by -0.1 on z.
        light.transform.localPosition = new Vector3(LightRadius*Mathf.Cos(radianOffset), LightRadius*Mathf.Sin(radianOffset), -0.1f);
        return light;
    }
    
    /// <summary>
    /// Must run before StopAtReward. Eases the wheel a quarter turn forward with EaseInBack, which
    /// swings it back first, then switches to Spinning in the tween's OnComplete. Duration is
    /// HalfPI/(Speed/PI); at Speed 4 that is about 1.23 s.
    /// </summary>
    public void StartSpin()
    {
        State = SpinState.Starting;
        // Clears the previous stop's offset so readings while spinning use the raw rotation.
        WinRotationOffset = 0f;
        float duration = HalfPI / (Speed / Mathf.PI);
        float startPos = RotationInRadians-HalfPI;
        // Adding a full turn to the field keeps the same angle on screen while keeping the tween
        // target above zero, e.g. 0.5 rad becomes 6.783 and the target 5.212.
        if (startPos < 0)
        {
            RotationInRadians += TwoPI;
            startPos = RotationInRadians-HalfPI;
        }
        HOTween.To(this, duration, new TweenParms().Prop("Rotation", startPos).Ease(EaseType.EaseInBack).OnComplete(delegate(TweenEvent t) {
            State = SpinState.Spinning;
        }));
        UpdateLights(new int[] {});
        if (PrizeResultDisplay != null)
        {
            PrizeResultDisplay.gameObject.SetActive(false);
        }
    }
    
    private float WinRotationOffset = 0;
    
    /// <summary>
    /// Call after StartSpin, while the wheel turns. With no slot for rewardType it logs an error
    /// and returns, leaving the state unchanged.
    /// </summary>
    public void StopAtReward(Config.WheelRewardType rewardType)
    {
        int [] rangeIndices = Enumerable.Range(0, WheelOrder.Count()).Where(i => WheelOrder[i] == rewardType).ToArray();
        if (rangeIndices.Count() == 0)
        {
            Debug.LogError("Reward type "+rewardType+" not found on the wheel.");
            return;
        }
        
        int selectedIndex = UnityEngine.Random.Range(0, rangeIndices.Count());
        int selectedRewardIndex = rangeIndices[selectedIndex];
        float selectedRewardPosition = Symbols[selectedRewardIndex].OffsetRadians;
        
        // Rotation that puts the symbol's centre under the pointer; the random offset then moves
        // the stop within the slice. Example for Jackpot at index 6: its offset is 6*0.5235+0.2617
        // = 3.4027, 6.0202-3.4027 = 2.6175, plus 0.2 gives a target of 2.8175, and GetWinSpotIndex
        // reads 6.0202-2.8175+0.2 = 3.4027, slice 6.
        float targetPositionUnweighted = WinningRotationPosition - selectedRewardPosition;
        WinRotationOffset = UnityEngine.Random.Range(WinningRotationOffsetMin, WinningRotationOffsetMax);
        float targetRotation = targetPositionUnweighted + WinRotationOffset;
        if (targetRotation < 0) { targetRotation += TwoPI; }
        State = SpinState.Ending;
        
        // Adds at least two full turns before the stop; turns added to the field leave the angle
        // on screen unchanged. Example: 1.0 becomes 13.566, already above 2.8175, so the loop adds
        // nothing.
        RotationInRadians += TwoPI*2f;
        while (RotationInRadians < targetRotation)
        {
            RotationInRadians += TwoPI;
        }
        
        // Duration scales with the distance left: (13.566-2.8175)/(4/HalfPI) is about 4.2 s at
        // Speed 4, and EaseOutQuad slows the wheel to a stop.
        float duration = (RotationInRadians - targetRotation) / (Speed / HalfPI);
        HOTween.To(this, duration, new TweenParms().Prop("Rotation", targetRotation).Ease(EaseType.EaseOutQuad).OnComplete(delegate(TweenEvent t) {
            // On arrival the wheel is Idle again, one effect prefab and sound chosen by reward
            // group is played, and the display shows the reward. Jackpot counts as a credit
            // reward.
            State = SpinState.Idle;
            if (IsCreditReward(rewardType) && CreditEmitter != null)
            {
                GameObject.Instantiate(CreditWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                SlotsAudioManager.Instance.Play(Sound.CreditReward);
            }
            else if (IsXPReward(rewardType) && DiamondEmitter != null)
            {
                GameObject.Instantiate(ExpWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                SlotsAudioManager.Instance.Play(Sound.XPReward);
            }
            else if (rewardType == Config.WheelRewardType.ExtraSpin)
            {
                GameObject.Instantiate(SpinWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                SlotsAudioManager.Instance.Play(Sound.ExtraSpinReward);
            }
            else if (rewardType == Config.WheelRewardType.Bonus)
            {
                GameObject.Instantiate(BonusWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
                SlotsAudioManager.Instance.Play(Sound.BonusGame);
            }
            
            SetPrizeDisplay(rewardType);
        }));
    }
    
    /// <summary>
    /// Activates the display on every call, so the per-frame calls from Update keep it shown during
    /// a spin.
    /// </summary>
    private void SetPrizeDisplay(Engine.Config.WheelRewardType rewardType)
    {
        if (PrizeResultDisplay == null) { return; }
        PrizeResultDisplay.SetSprite(GetSpriteNameForReward(rewardType));
        PrizeResultDisplay.gameObject.SetActive(true);
        // The amount is replaced only when the map has one for this type; otherwise the previous
        // amount stays.
        if (PrizeAmountText != null && PayoutMap != null && PayoutMap.ContainsKey(rewardType))
        {
            PrizeAmountText.text = Util.CreditFormat(PayoutMap[rewardType], true, false, Util.DecimalFormat.OptionalDecimals);
        }
    }
    
    private bool IsCreditReward(Engine.Config.WheelRewardType rewardType)
    {
        switch (rewardType)
        {
            case Config.WheelRewardType.PaylineCorrect:
            case Config.WheelRewardType.PaylineWrong:
            case Config.WheelRewardType.Charity:
            case Config.WheelRewardType.Jackpot:
                return true;
        }
        return false;
    }
    
    private bool IsXPReward(Engine.Config.WheelRewardType rewardType)
    {
        if (rewardType == Config.WheelRewardType.XP || rewardType == Config.WheelRewardType.LargeXP)
        { return true; }
        return false;
    }
    
    private Engine.Config.WheelRewardType GetRewardAtCurrentPosition()
    {
        return WheelOrder[GetWinSpotIndex()];
    }
    
    /// <summary>
    /// Maps the rotation to the slice under the pointer. The loop lifts negative values into 0 to
    /// 2pi, which happens while Rotation is several turns up. A value past the last slice end, e.g.
    /// 6.4 when Rotation is near zero, matches no slice and returns 0, the slice it reaches one
    /// turn later (6.4-6.283 = 0.117).
    /// </summary>
    private int GetWinSpotIndex()
    {
        float wheelWinPosition = WinningRotationPosition - Rotation;
        wheelWinPosition += WinRotationOffset;
        while (wheelWinPosition < 0)
        {
            wheelWinPosition += TwoPI;
        }
        
        float unitMin = 0;
        float unitMax = 0;
        
        for (int i = 0; i < NumSymbols; i++)
        {
            unitMin = (i*DividerRads);
            unitMax = ((i+1)*DividerRads);
            if(wheelWinPosition >= unitMin && wheelWinPosition < unitMax)
            {
                return i;
            }
        }
        
        return 0;
    }
    
    
    /// <summary>
    /// Writes the amount with plain ToString, without the credit formatting used for payouts.
    /// </summary>
    public void SetWheelSpinCount(double amount)
    {
        if(SpinWheelAmountText != null)
        {
            SpinWheelAmountText.text = amount.ToString();
        }
    }
    
    
}
