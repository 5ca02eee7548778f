/*
 * At Start, spawns one copy of flashVFX at a fixed world position; nothing spawns if it is
 * unassigned.
 */
using UnityEngine;

public class LobbyVFXScript : MonoBehaviour
{
    public GameObject flashVFX;

    void Start ()
    {
        Vector3 pos = new Vector3(61f, 50f, 586f);

        if(flashVFX != null)
        {
            GameObject newWinElement = GameObject.Instantiate(this.flashVFX) as GameObject;
            newWinElement.transform.position = pos;
        }
    }
}
