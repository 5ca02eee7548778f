using UnityEngine;

/// <summary>
/// A small badge showing a number (a level, a gift count).
/// </summary>
public class UIBadge : MonoBehaviour
{
    public tk2dTextMesh Text;

    public void Show(int count)
    {
        Text.text = count.ToString();
        Text.Commit();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
