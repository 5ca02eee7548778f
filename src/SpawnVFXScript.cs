/*
 * At Start, clones VFX under this object, using the prefab's own world position as the clone's
 * local offset from this transform.
 */
using UnityEngine;

public class SpawnVFXScript : MonoBehaviour
{
    public GameObject VFX;

    void Start ()
    {
        if(VFX != null)
        {
            Vector3 pos = this.VFX.transform.position;

            GameObject newWinElement = GameObject.Instantiate(this.VFX) as GameObject;
            newWinElement.transform.parent = transform;
            newWinElement.transform.localPosition = pos;
        }
    }
}
