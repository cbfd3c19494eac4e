// Stand-in for the engine (UnityEngine): the animator controller asset's stand-in, plain, written from how the game calls it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    // Stand-in: the int parameter "Action" picks the clip; a clip's events are sent to the animator's object as time passes them.
    public class Animator : Behaviour
    {
        class Clip
        {
            public float Length;
            public bool Loop;
            public AnimationEvent[] Events;
        }

        static readonly int ActionHash = StringToHash("Action");
        Dictionary<int, int> _ints = new Dictionary<int, int>();
        Dictionary<int, float> _floats = new Dictionary<int, float>();
        Dictionary<int, Clip> _clips = new Dictionary<int, Clip>();
        Clip _clip;
        float _time;
        public float speed = 1f;

        // Deterministic across runs (FNV-1a), unlike string.GetHashCode.
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        // Stand-in only: the clip that plays while "Action" holds actionValue.
        public void AddClip(int actionValue, float length, bool loop, params AnimationEvent[] events) =>
            _clips[actionValue] = new Clip { Length = length, Loop = loop, Events = events };

        internal override void OnCloned()
        {
            _ints = new Dictionary<int, int>(_ints);
            _floats = new Dictionary<int, float>(_floats);
        }

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value)
        {
            bool changed = !_ints.TryGetValue(id, out var old) || old != value;
            _ints[id] = value;
            if (id == ActionHash && changed)
            {
                // A value with no added clip leaves no clip playing, so no events fire, and a
                // switch takes effect at once; in Unity the controller's transitions decide when
                // and whether the state changes.
                _clips.TryGetValue(value, out _clip);
                _time = 0f;
            }
        }

        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _ints.TryGetValue(id, out var v) ? v : 0;
        public void SetFloat(string name, float value) => _floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out var v) ? v : 0f;

        /// <summary>
        /// This stub ignores stateName and layer and only moves the current clip's time to
        /// normalizedTime; Unity's Play switches to the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            if (_clip != null) _time = normalizedTime * _clip.Length;
        }

        internal void Advance()
        {
            var clip = _clip;
            if (clip == null || !isActiveAndEnabled || speed == 0f) return;
            float from = _time;
            float to = from + Time.deltaTime * speed;
            if (to >= clip.Length && !clip.Loop) to = clip.Length;
            _time = to;
            if (!Fire(clip, from, to)) return;
            if (clip.Loop && to >= clip.Length && clip.Length > 0f)
            {
                _time = to % clip.Length;
                Fire(clip, -1f, _time);
            }
        }

        // Sends each event with from < time <= to; stops when an event switched the clip.
        bool Fire(Clip clip, float from, float to)
        {
            foreach (var e in clip.Events)
            {
                if (e.time > from && e.time <= to) gameObject.SendMessage(e.functionName);
                if (_clip != clip || _destroyed) return false;
            }
            return true;
        }
    }
}
