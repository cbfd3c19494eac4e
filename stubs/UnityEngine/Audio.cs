// Stand-in for the engine (UnityEngine): sound that plays for its clip's length, no output; plain, written from how the game calls it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        float _delay, _remaining;
        bool _playing;

        public bool isPlaying => _playing;

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            _playing = true;
            _delay = delay;
            _remaining = clip.length / Mathf.Abs(pitch);
        }

        public void Stop() => _playing = false;

        // Audio runs on real time, so it carries on while the game is paused.
        internal void Advance()
        {
            if (!_playing) return;
            float dt = Time.unscaledDeltaTime;
            if (_delay > 0f)
            {
                _delay -= dt;
                return;
            }
            _remaining -= dt;
            if (_remaining > 0f) return;
            if (loop) _remaining += clip.length / Mathf.Abs(pitch);
            else _playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
