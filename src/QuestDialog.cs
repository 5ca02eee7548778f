/*
 * Refresh rewrites the list with one line per quest in Achievement.All. Open only shows the
 * dialog, so the numbers are current only after Refresh.
 */
using System;
using System.Text;
using Assets.Scripts.Model;
using UnityEngine;

/// <summary>
/// Lists the quests with the player's progress on each.
/// </summary>
public class QuestDialog : MonoBehaviour
{
    public tk2dTextMesh ListText;
    public tk2dUIItem CloseButton;

    public event Action OnClose;

    void Start()
    {
        CloseButton.OnClick += () => {
            gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
        };
    }

    public void Refresh()
    {
        var user = UserManager.Instance.User;
        var text = new StringBuilder();
        foreach (var quest in Achievement.All)
        {
            // A quest not yet complete shows progress over target in credit format, such as a
            // title followed by progress " / " target.
            text.AppendLine(quest.Title + ": " + (quest.IsComplete(user) ? "Complete" : Util.CreditFormat(quest.Progress(user)) + " / " + Util.CreditFormat(quest.Target)));
        }
        ListText.text = text.ToString();
        ListText.Commit();
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }
}
