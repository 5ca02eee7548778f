/*
 * Open stores the quest, marks the dialog open and shows the quest's title and reward. Collect
 * grants that quest's reward to the current player, raises OnReward, hides the dialog and then
 * raises OnClose. Open must run before Collect, because Collect reads the stored quest.
 */
using System;
using Assets.Scripts.Model;
using UnityEngine;

/// <summary>
/// Announces a completed quest; Collect grants its reward and closes.
/// </summary>
public class QuestCompleteDialog : MonoBehaviour
{
    public tk2dTextMesh Text;
    public tk2dUIItem CollectButton;

    public event Action OnClose;
    public event Action OnReward;

    public bool IsOpen { get; private set; }

    Achievement Quest;

    void Start()
    {
        CollectButton.OnClick += Collect;
    }

    public void Open(Achievement quest)
    {
        Quest = quest;
        IsOpen = true;
        gameObject.SetActive(true);
        Text.text = quest.Title + " complete!\nReward: " + Util.CreditFormat(quest.RewardCredits) + " credits";
        Text.Commit();
    }

    void Collect()
    {
        Quest.GrantReward(UserManager.Instance.User);
        if (OnReward != null)
        {
            OnReward();
        }
        // IsOpen is cleared before OnClose runs, so OnClose handlers see the dialog as closed.
        IsOpen = false;
        gameObject.SetActive(false);
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
