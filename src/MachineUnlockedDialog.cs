/*
 * Shows the result of a lobby wheel award: Populate fills in and opens the dialog for the awarded
 * bundle, and the Play or Back button closes it. A newly unlocked machine gets a daily-bonus
 * message for its lobby tier and only the Play button, which hands the bundle to OnGotoMachine. An
 * already unlocked one gets a credit-bonus message and only the Back button, which calls OnClose.
 * Both buttons hide the blackout and deactivate the dialog.
 */
using System;
using UnityEngine;
using Engine;
using Machine = Engine.Machine;

public class MachineUnlockedDialog : MonoBehaviour
{
    public tk2dSprite TitleImage;
    public tk2dSprite MachineImage;
    public GameObject BlackoutBG;
    public tk2dTextMesh BodyText;
    public tk2dUIItem PlayButton;
    public tk2dUIItem BackButton;
    public tk2dTextMesh BackButtonText;
    public tk2dTextMesh BackButtonHighlightText;
    
    public Action OnClose { get; set; }

    public Action<BundleDescription> OnGotoMachine { get; set; }

    BundleDescription Bundle { get; set; }

    void Start()
    {
        if(BackButton != null)
        {
            BackButton.OnClick += BackButton_OnClick;
        }
        
        if(PlayButton != null)
        {
            PlayButton.OnClick += PlayButton_OnClick;
        }
    }

    void PlayButton_OnClick()
    {
        if(BlackoutBG != null)
        {
            this.BlackoutBG.SetActive(false);
        }
        
        if(OnGotoMachine != null)
        {
            this.OnGotoMachine(this.Bundle);
        }
        
        gameObject.SetActive(false);
    }
    
    private void BackButton_OnClick()
    {
        if(BlackoutBG != null)
        {
            this.BlackoutBG.SetActive(false);
        }
        
        if(this.OnClose != null)
        {
            this.OnClose();
        }
        
        gameObject.SetActive(false);
    }

    public void Populate(Machine.LobbyWheelResult result)
    {
        // Kept so the Play click can pass it to OnGotoMachine.
        this.Bundle = result.AwardedBundle;

        this.gameObject.SetActive(true);
        
        if(MachineImage != null)
        {
            MachineImage.SetSprite(Bundle.Name);
        }
        
        string title = string.Empty;
        string content = string.Empty;
        bool canPlay = false;
        bool cancelVisible = true;
        
        if(result.isNewMachine)
        {
            string prizeRegion = string.Empty;
            
            switch(Bundle.Lobby)
            {
                case 1:
                    prizeRegion = "Bronze";
                    break;
                case 2:
                    prizeRegion = "Silver";
                    break;
                case 3:
                    prizeRegion = "Gold";
                    break;
                case 4:
                    prizeRegion = "Platinum";
                    break;
                default:
                    prizeRegion = "Bronze";
                    break;
            }
            
            // The reward list is indexed from zero, so Lobby 3 reads entry 2 and the text reads
            // "Gold Game Daily Bonus starts at" that amount; Lobby must fall inside the list,
            // while the switch above accepts any value.
            double incentive = GameConfig.Instance.MachineLevels[0].DailyBonusCreditReward[Bundle.Lobby - 1];
            
            title = "RC_new_match";
            content = string.Format("{0} Game Daily Bonus starts at {1}.", prizeRegion, incentive);
            canPlay = true;
            cancelVisible = false;
        }
        else
        {
            title = "RC_old_match";
            content = string.Format("Since you've already unlocked this machine, you get a {0} credit bonus!", result.CreditGain);
        }
        
        // Unlike the click handlers, these lines need TitleImage, BodyText, both buttons and
        // BlackoutBG assigned.
        this.TitleImage.SetSprite(title);
        this.BodyText.text = content;
        
        this.BackButton.gameObject.SetActive(cancelVisible);
        this.PlayButton.gameObject.SetActive(canPlay);

        this.BlackoutBG.SetActive(true);
    }
}
