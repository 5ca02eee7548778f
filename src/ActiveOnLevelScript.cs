/*
 * At Start only, shows its GameObject when the user's level number is at least Level; Invert
 * reverses that.
 */
using UnityEngine;

public class ActiveOnLevelScript : MonoBehaviour
{
    public int Level;
    public bool Invert;

    void Start()
    {
        bool isAtLevel = UserManager.Instance.User.Level.LevelNum >= Level;

        if(Invert)
        {
            isAtLevel = !isAtLevel;
        }

        this.gameObject.SetActive(isAtLevel);
    }
}
