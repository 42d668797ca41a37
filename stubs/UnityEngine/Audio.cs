// Stand-in for the Unity engine's AudioSource and AudioListener: they keep their settings and playing state;
// nothing sounds.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        [field: SerializeField]
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        /// <summary>From Play until Stop, or until a looped-off clip of known length has played through.</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing)
                {
                    return false;
                }
                if (!loop && clip != null && clip.length > 0f && Time.time >= _startTime + clip.length)
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        /// <summary>A one-shot plays over the current clip and leaves the source's own state alone.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
