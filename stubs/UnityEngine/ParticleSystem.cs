// Stand-in for the Unity engine (UnityEngine): ParticleSystem, alive for `duration` seconds after it starts playing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        bool awake, playing;
        float started;

        internal override void Enable()
        {
            if (!awake) Play();
            awake = true;
        }

        public void Play()
        {
            playing = true;
            started = Time.time;
        }

        public void Stop() { playing = false; }
        public bool IsAlive() { return playing && Time.time - started < duration; }
    }
}
