using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds and music on AudioSources of its own object, which survives level loads. Loops are
/// music and follow User.MuteMusic (they keep running silently while muted); one-shot sounds are
/// skipped while User.MuteSound is set.
/// </summary>
public class SlotsAudioManager : MonoBehaviour
{
    private static SlotsAudioManager instance;
    private readonly HashSet<AudioSource> busy = new HashSet<AudioSource>();

    public static SlotsAudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SlotsAudioManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SlotsAudioManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Plays the clip once after delay seconds, fading in over fadeIn seconds when that is above 0.
    /// </summary>
    public void Play(AudioClip clip, float volume = 1, float delay = 0, float fadeIn = -1)
    {
        if (clip != null && !Muted(false))
        {
            StartCoroutine(Run(Source(clip, false), volume, delay, fadeIn));
        }
    }

    /// <summary>
    /// Plays Resources "Sounds/machine/name", or "Sounds/name" when the machine has no such sound.
    /// </summary>
    public void PlaySound(string name, string machine = null, float volume = 1, float delay = 0)
    {
        AudioClip clip = null;
        if (machine != null)
        {
            clip = Resources.Load("Sounds/" + machine + "/" + name) as AudioClip;
        }
        if (clip == null)
        {
            clip = Resources.Load("Sounds/" + name) as AudioClip;
        }
        Play(clip, volume, delay);
    }

    /// <summary>
    /// Loops the clip until the returned source is stopped; null for a null clip.
    /// </summary>
    public AudioSource Loop(AudioClip clip, float volume, float delay, float fadeIn)
    {
        if (clip == null)
        {
            return null;
        }
        AudioSource source = Source(clip, true);
        StartCoroutine(Run(source, volume, delay, fadeIn));
        return source;
    }

    private AudioSource Source(AudioClip clip, bool loop)
    {
        AudioSource source = null;
        foreach (AudioSource s in GetComponents<AudioSource>())
        {
            if (!busy.Contains(s))
            {
                source = s;
                break;
            }
        }
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        busy.Add(source);
        source.clip = clip;
        source.loop = loop;
        source.volume = 0;
        return source;
    }

    private IEnumerator Run(AudioSource source, float volume, float delay, float fadeIn)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        source.Play();
        for (float t = 0; source.isPlaying; t += Time.deltaTime)
        {
            float v = fadeIn > 0 && t < fadeIn ? volume * t / fadeIn : volume;
            source.volume = source.loop && Muted(true) ? 0 : v;
            yield return null;
        }
        busy.Remove(source);
    }

    // No player loaded yet: nothing is muted.
    private static bool Muted(bool music)
    {
        Engine.User user = UserManager.Instance.User;
        return user != null && (music ? user.MuteMusic : user.MuteSound);
    }
}
