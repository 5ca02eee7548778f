using UnityEngine;

/// <summary>
/// Slot HUD achievement detail panel (kept on UILogic; the game shows quests through QuestDialog).
/// </summary>
public class AchievementInfoDialog : MonoBehaviour
{
}
