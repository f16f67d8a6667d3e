// Part of the Unity engine stand-in: AudioSource (no sound; isPlaying follows the clip's length in game time).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;
        bool playing;
        float startTime;

        /// <summary>True from Play until the clip's length has passed (always, when looping) or Stop.</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && Engine.time - startTime >= (clip != null ? clip.len : 0f)) playing = false;
                return playing;
            }
        }

        public void Play() { if (clip == null) return; playing = true; startTime = Engine.time; }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        internal override void EngineAwake()
        {
            if (playOnAwake && clip != null && enabled) Play();
        }
    }
}
