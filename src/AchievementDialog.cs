using UnityEngine;

/// <summary>
/// Slot HUD achievement panel (kept on UILogic; the game shows quests through QuestDialog).
/// </summary>
public class AchievementDialog : MonoBehaviour
{
}
