// Part of the Unity engine stand-in: audio. Plain: sources keep their settings; nothing plays.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Linear = 1
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get { return false; } }

        public void Play() { }
        public void Stop() { }
    }
}
