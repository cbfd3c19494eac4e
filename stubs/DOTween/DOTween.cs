// Stand-in for the tween library (DG.Tweening): a small working tween engine written from how the game calls it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InCubic,
        OutBack,
        OutExpo
    }

    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;
    }

    public class Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly bool _hasTarget;
        private readonly float _duration;
        private readonly Action _begin;
        private readonly Action<float> _apply;
        private readonly TweenCallback _done;
        private TweenCallback _onComplete;
        /// <summary>
        /// Starts as Linear here, while DOTween's default ease is OutQuad, a value this Ease enum
        /// lacks.
        /// </summary>
        private Ease _ease = Ease.Linear;
        private float _delay;
        private float _elapsed;
        private bool _started;
        private bool _killed;
        internal bool Independent = DOTween.defaultTimeScaleIndependent;

        internal Tween(UnityEngine.Object target, float duration, Action begin, Action<float> apply, TweenCallback done = null)
        {
            _target = target;
            _hasTarget = !ReferenceEquals(target, null);
            _duration = duration;
            _begin = begin;
            _apply = apply;
            _done = done;
            if (_duration <= 0f)
            {
                // Applied at once; completes (and calls OnComplete) on the next runner tick.
                _started = true;
                _begin?.Invoke();
                _apply?.Invoke(1f);
            }
            TweenRunner.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public Tween SetUpdate(bool isIndependentUpdate)
        {
            Independent = isIndependentUpdate;
            return this;
        }

        // Stops the tween where it is, without OnComplete.
        public void Kill()
        {
            // DOTween's Kill also takes a complete flag that can fire OnComplete first. Here the
            // tween is only marked, and the runner drops it on its next tick.
            _killed = true;
        }

        // Returns true once the tween is finished (or killed, or its target is gone).
        internal bool Tick(float dt)
        {
            if (_killed || (_hasTarget && _target == null))
            {
                return true;
            }
            _elapsed += dt;
            if (!_started)
            {
                if (_elapsed < _delay)
                {
                    return false;
                }
                _elapsed -= _delay;
                _started = true;
                _begin?.Invoke();
            }
            float t = _duration > 0f ? Math.Min(_elapsed / _duration, 1f) : 1f;
            if (_duration > 0f)
            {
                _apply?.Invoke(Evaluate(_ease, t));
            }
            if (t < 1f)
            {
                return false;
            }
            _done?.Invoke();
            _onComplete?.Invoke();
            return true;
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default:
                    return t;
            }
        }
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate)
        {
            return new Tween(null, duration, null, e => onVirtualUpdate(from + (to - from) * e));
        }

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var tween = new Tween(null, delay, null, null, callback);
            tween.Independent = ignoreTimeScale;
            return tween;
        }
    }

    // Hidden behaviour that advances every tween once a frame.
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenRunner _instance;

        static TweenRunner()
        {
            EngineLoop.OnReset += () =>
            {
                Tweens.Clear();
                _instance = null;
                DOTween.defaultTimeScaleIndependent = false;
            };
        }

        internal static void Add(Tween tween)
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
            Tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (!Tweens.Contains(tween))
                {
                    continue;
                }
                if (tween.Tick(tween.Independent ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    Tweens.Remove(tween);
                }
            }
        }
    }
}
