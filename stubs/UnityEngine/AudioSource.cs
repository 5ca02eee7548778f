// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource, a sound device that records what plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        // Every clip started on any source, in order (clip names).
        public static readonly List<string> Played = new List<string>();
        bool playing;
        float started;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - started < clip.length); } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            started = Time.time;
            Played.Add(clip.name);
        }

        public void Stop() { playing = false; }
    }
}
