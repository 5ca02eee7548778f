/*
 * Builds one row per friend under FriendHolder, and each row's click toggles that friend in the
 * selection whose count is shown. Populate destroys earlier rows and clears the selection before
 * rebuilding. Send passes a copy of the selection to Facebook and hides the dialog only when the
 * send reports success.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend selector: each friend's button toggles them, Send sends them a gift request.
/// </summary>
public class MFSDialog : MonoBehaviour
{
    private const float RowHeight = 6f;

    public tk2dUIItem FriendPrefab;
    public GameObject FriendHolder;
    public tk2dTextMesh SelectedText;
    public tk2dUIItem SendButton;
    public tk2dUIItem CloseButton;

    private List<FBFriend> Selected = new List<FBFriend>();
    private List<GameObject> Rows = new List<GameObject>();

    void Start()
    {
        SendButton.OnClick += SendButton_OnClick;
        CloseButton.OnClick += () => gameObject.SetActive(false);
    }

    public void Populate(List<FBFriend> friends)
    {
        foreach (GameObject old in Rows)
        {
            Destroy(old);
        }
        Rows.Clear();
        Selected.Clear();

        foreach (FBFriend friend in friends)
        {
            tk2dUIItem row = Instantiate(FriendPrefab) as tk2dUIItem;
            row.gameObject.name = friend.Name;
            row.transform.parent = FriendHolder.transform;
            // Rows.Count is read before the add, so it is this row's index: the third row sits at
            // y -12.
            row.transform.localPosition = new Vector3(0f, -Rows.Count * RowHeight);
            row.OnClick += () => Toggle(friend);
            Rows.Add(row.gameObject);
        }
        UpdateSelectedText();
    }

    private void Toggle(FBFriend friend)
    {
        // Remove returns false when the friend is absent, so one call adds new friends and drops
        // selected ones.
        if (!Selected.Remove(friend))
        {
            Selected.Add(friend);
        }
        UpdateSelectedText();
    }

    private void UpdateSelectedText()
    {
        SelectedText.text = Selected.Count + " friends selected";
        SelectedText.Commit();
    }

    private void SendButton_OnClick()
    {
        // Nothing is sent with an empty selection.
        if (Selected.Count == 0)
        {
            return;
        }

        // A copy is handed over, so toggles made while the send is pending do not change it. On
        // failure the dialog stays open with the selection kept.
        FacebookManager.Instance.SendGifts(new List<FBFriend>(Selected), sent =>
        {
            if (sent)
            {
                gameObject.SetActive(false);
            }
        });
    }
}
