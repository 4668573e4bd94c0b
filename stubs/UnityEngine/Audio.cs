// Stand-in for UnityEngine's audio: AudioClip, AudioSource and, in UnityEngine.Audio, AudioMixer.
// Nothing is heard: a source keeps time while it plays and stops when its clip's length has
// passed; a mixer keeps named floats.
//
// Host face: AudioClip.Create(name, lengthSamples, channels, frequency, stream) makes a clip of
// lengthSamples / frequency seconds; new AudioMixer() makes a mixer; AudioSource.loop and
// playOnAwake (true by default; the source plays each time it is enabled) are the scene's
// settings; AudioSource.LastOneShot is the clip last given to PlayOneShot.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public float length { get; private set; }
        internal int Frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, Frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };

        /// <summary>Nothing is loaded, so there is nothing to free.</summary>
        public bool UnloadAudioData() => true;
    }

    /// <summary>Plays in real time: positions advance by the unscaled frame step, as Unity's audio
    /// ignores Time.timeScale.</summary>
    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> Live = new List<AudioSource>();

        static AudioSource()
        {
            Engine.AfterUpdate += () =>
            {
                foreach (var s in Live.ToArray())
                    if (s.isActiveAndEnabled) s.Advance(Time.unscaledDeltaTime);
            };
            Engine.OnReset += Live.Clear;
        }

        [SerializeField] private AudioClip _clip;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private float _maxDistance = 500f;
        private readonly List<float> _oneShotsLeft = new List<float>();
        private bool _playing;
        private float _time;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        public float maxDistance { get => _maxDistance; set => _maxDistance = value; }
        public AudioClip LastOneShot { get; private set; }

        /// <summary>True from Play until the clip's length has passed (never, when looping), and
        /// while a one-shot sound lasts.</summary>
        public bool isPlaying => _playing || _oneShotsLeft.Count > 0;

        /// <summary>The play position of the clip in samples.</summary>
        public int timeSamples
        {
            get => _clip == null ? 0 : (int)(_time * _clip.Frequency);
            set => _time = _clip == null || _clip.Frequency <= 0 ? 0f : Mathf.Clamp((float)value / _clip.Frequency, 0f, _clip.length);
        }

        public void Play()
        {
            if (!CanPlay()) return;
            _time = 0f;
            _playing = _clip != null;
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
            _oneShotsLeft.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !CanPlay()) return;
            LastOneShot = clip;
            _oneShotsLeft.Add(clip.length);
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private void Advance(float dt)
        {
            for (int i = _oneShotsLeft.Count - 1; i >= 0; i--)
                if ((_oneShotsLeft[i] -= dt) <= 0f) _oneShotsLeft.RemoveAt(i);
            if (!_playing) return;
            if (_clip == null)
            {
                _playing = false;
                return;
            }
            _time += dt;
            if (_time < _clip.length) return;
            if (_loop && _clip.length > 0f) _time %= _clip.length;
            else
            {
                _playing = false;
                _time = 0f;
            }
        }

        private void OnEnable()
        {
            if (!Live.Contains(this)) Live.Add(this);
            if (_playOnAwake) Play();
        }

        private void OnDisable()
        {
            Live.Remove(this);
            Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            return true;
        }

        /// <summary>False, with 0, for a name never set.</summary>
        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);
    }
}
