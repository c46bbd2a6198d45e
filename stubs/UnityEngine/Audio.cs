// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        static AudioListener() { EngineHost.Cleared += () => volume = 1f; }
    }

    // No audio device: a played clip counts as playing until Time.time passes its length (scaled by pitch).
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        bool started;
        float startTime;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public float spatialBlend;
        public bool loop;

        public AudioClip clip { get { return _clip; } set { _clip = value; started = false; } }

        public float time
        {
            get
            {
                if (!started || _clip == null || _clip.length <= 0f) return 0f;
                float t = (Time.time - startTime) * pitch;
                return loop ? t % _clip.length : Mathf.Min(t, _clip.length);
            }
        }

        public bool isPlaying
        {
            get
            {
                return started && _clip != null && enabled && gameObject.activeInHierarchy
                    && (loop || (Time.time - startTime) * pitch < _clip.length);
            }
        }

        public void Play()
        {
            // Unity also refuses to play a disabled or inactive source, but it logs a warning when
            // it does; this stub returns silently.
            if (_clip == null || !enabled || !gameObject.activeInHierarchy) return;
            started = true;
            startTime = Time.time;
        }

        public void Stop() { started = false; }
    }
}
