/*
 * Works through a list of pending Facebook gift requests from the front. Populate stores the list
 * and both callbacks and shows the first gift. Each Open click adds GiftCredits to the user,
 * deletes the request locally and on Facebook, saves, reports how many remain and refreshes the
 * text. Populate must run before any button is clicked, because the handlers use the stored list
 * and callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Shows the Facebook gifts waiting for the player one at a time; opening one grants its credits.
/// </summary>
public class FBGiftInbox : MonoBehaviour
{
    public tk2dTextMesh GiftText;
    public tk2dUIItem OpenButton;
    public tk2dUIItem SendGiftsButton;
    public tk2dUIItem CloseButton;

    private List<FBRequest> Requests { get; set; }
    private Action OnSendGifts { get; set; }
    private Action<FBRequest, int> OnGiftOpened { get; set; }

    void Start()
    {
        OpenButton.OnClick += OpenButton_OnClick;
        SendGiftsButton.OnClick += () =>
        {
            gameObject.SetActive(false);
            OnSendGifts();
        };
        CloseButton.OnClick += () => gameObject.SetActive(false);
    }

    public void Populate(List<FBRequest> requests, List<FBFriend> friends, Action onSendGifts, Action<FBRequest, int> onGiftOpened)
    {
        Requests = requests;
        OnSendGifts = onSendGifts;
        OnGiftOpened = onGiftOpened;
        ShowGift();
    }

    private void ShowGift()
    {
        // Hiding Open on an empty list keeps clicks away from Requests[0].
        OpenButton.gameObject.SetActive(Requests.Count > 0);
        GiftText.text = Requests.Count == 0 ? "No more gifts." :
            string.Format("{0} sent you {1} credits! ({2} waiting)", Requests[0].From.Name, GameConfig.Instance.GiftCredits, Requests.Count);
        GiftText.Commit();
    }

    private void OpenButton_OnClick()
    {
        FBRequest request = Requests[0];
        User user = UserManager.Instance.User;
        double credits = GameConfig.Instance.GiftCredits;
        user.Credits += credits;
        user.Stats.TrackInflow("fbGift", credits);
        // Removed before ShowGift so the next request moves to index 0; the Count passed to
        // OnGiftOpened is what remains.
        Requests.Remove(request);
        FacebookManager.Instance.DeleteRequest(request);
        UserManager.Instance.Save();
        OnGiftOpened(request, Requests.Count);
        ShowGift();
    }
}
