// Stand-in for the engine (UnityEngine): plain, written from how the game calls it.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Has no weight fields, so every curve here evaluates as if its tangents were unweighted,
    /// unlike the engine's Keyframe, which also carries inWeight, outWeight and weightedMode.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        // Cubic Hermite between the two keys around t, from the keys' tangents; clamped outside the keys.
        public float Evaluate(float t)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }
            if (t <= _keys[0].time)
            {
                return _keys[0].value;
            }
            Keyframe last = _keys[_keys.Length - 1];
            if (t >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (_keys[i].time < t)
            {
                i++;
            }
            Keyframe a = _keys[i - 1], b = _keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        private GradientColorKey[] _colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colors = colorKeys.OrderBy(k => k.time).ToArray();
            _alphas = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        // Linear between keys, clamped outside them; colour and alpha keys are separate.
        public Color Evaluate(float time)
        {
            Color c = Lerp(_colors, time, k => k.time, k => k.color, Color.Lerp, Color.white);
            c.a = Lerp(_alphas, time, k => k.time, k => k.alpha, (x, y, t) => x + (y - x) * t, 1f);
            return c;
        }

        private static TValue Lerp<TKey, TValue>(TKey[] keys, float time, Func<TKey, float> keyTime, Func<TKey, TValue> value,
            Func<TValue, TValue, float, TValue> lerp, TValue none)
        {
            if (keys.Length == 0)
            {
                return none;
            }
            if (time <= keyTime(keys[0]))
            {
                return value(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                float t0 = keyTime(keys[i - 1]), t1 = keyTime(keys[i]);
                if (time <= t1)
                {
                    return lerp(value(keys[i - 1]), value(keys[i]), t1 > t0 ? (time - t0) / (t1 - t0) : 1f);
                }
            }
            return value(keys[keys.Length - 1]);
        }
    }
}
