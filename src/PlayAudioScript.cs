/*
 * At Start, plays the Audio clip once through SlotsAudioManager at Volume; with no clip nothing
 * plays.
 */
using UnityEngine;

public class PlayAudioScript : MonoBehaviour
{
    public AudioClip Audio;
    public float Volume = 1.0f;
    
    void Start()
    {
        if(Audio == null)
        {
            return;
        }
        
        SlotsAudioManager.Instance.Play(Audio, Volume, 0.0f, -1.0f);
    }
}
