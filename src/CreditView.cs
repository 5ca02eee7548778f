/*
 * Shows a user's credit balance as text and animates it toward each new balance the tracked user
 * reports. ListenForChanges moves the OnCreditsChanged subscription to a new user, and each change
 * starts a three-second linear HOTween on the CreditValue property, whose setter rewrites the text
 * every step. Between PauseUpdates and ResumeUpdates changes are ignored; resuming tweens to the
 * current balance if it moved.
 */
using UnityEngine;
using Engine;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween;

public class CreditView : MonoBehaviour
{
    public tk2dTextMesh CreditText;
    
    User TrackedUser { get; set; }
    double credits;
    bool PauseUpdate { get; set; }

    public double CreditValue
    {
        get
        {
            return credits;
        }
        set
        {
            credits = value;
            CreditText.text = FormatCurrency(value);
        }
    }

    string FormatCurrency(double amount)
    {
        // At least one integer digit and two decimals with digit grouping, e.g. 1234567.5 becomes
        // "1,234,567.50" under a comma-grouping culture.
        return string.Format("{0:#,###0.00}", amount);
    }

    public void ListenForChanges(User user)
    {
        // The old user is unsubscribed first, so passing null just detaches.
        if(TrackedUser != null)
        {
            TrackedUser.OnCreditsChanged -= OnCreditsChanged;
            TrackedUser = null;
        }

        if(user == null)
        {
            return;
        }

        if(CreditText == null)
        {
            Debug.LogError("Credit TextMesh not setup in CreditView");
            return;
        }

        CreditValue = user.Credits;
        
        TrackedUser = user;

        TrackedUser.OnCreditsChanged += OnCreditsChanged;

    }

    public void PauseUpdates()
    {
        PauseUpdate = true;
    }

    public void ResumeUpdates()
    {
        PauseUpdate = false;
        if(TrackedUser.Credits != CreditValue)
        {
            OnCreditsChanged(CreditValue, TrackedUser.Credits);
        }
    }

    void OnCreditsChanged(double oldValue, double newValue)
    {
        if(PauseUpdate)
        {
            return;
        }
        HOTween.To(this, 3, new TweenParms().Prop("CreditValue", new PlugDouble(newValue)).Ease(EaseType.Linear));
    }
}
