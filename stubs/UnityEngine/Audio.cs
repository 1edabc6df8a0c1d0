// Stands in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio.AudioMixerGroup):
// nothing is heard; a source keeps its clip, settings and whether it plays.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        // Plays until stopped: with no sound there is no end of the clip to reach.
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
