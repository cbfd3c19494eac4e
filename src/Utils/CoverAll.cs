/*
 * Keeps one full-screen cover canvas alive across scene loads and fades it with DOTween. Awake
 * keeps the first instance as Instance and destroys any later copy, and the cover starts fully
 * opaque. The FadeDown overloads go from opaque to clear and then disable the canvas. The FadeUp
 * overloads enable the canvas and fade it to opaque. The delayed FadeDown stores its speed and
 * callback in fields that performFade reads later.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Utils
{
    public class CoverAll : MonoBehaviour
    {
        private Canvas _canvas;
        private CanvasGroup _canvasGroup;
        private float _speed;
        private Action _callBack;

        public static CoverAll Instance;

        private void Awake()
        {
            if (Instance == null)
            {
                // Keeps this object across scene loads. Copies found in newly loaded scenes
                // destroy themselves in the branch below.
                DontDestroyOnLoad(gameObject);
                Instance = this;
                init();
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        private void init()
        {
            _canvas = GetComponent<Canvas>();
            _canvasGroup = GetComponent<CanvasGroup>();
            // Starts opaque, so the screen stays covered until something fades it down.
            _canvasGroup.alpha = 1.0f;
            _canvas.enabled = true;
        }
        
        public void TurnOnCoverAll()
        {
            _canvasGroup.alpha = 1.0f;
            _canvas.enabled = true;
        }

        public void FadeDown(float speed = .3f)
        {
            _canvasGroup.alpha = 1.0f;
            _canvas.enabled = true;
            _canvasGroup.DOFade(0, speed).OnComplete(() => { _canvas.enabled = false; });
        }

        /// <summary>
        /// A call with one float binds to the other overload, because C# prefers the candidate that
        /// fills no optional parameters from defaults. The float counts as the delay here only when
        /// more arguments are given.
        /// </summary>
        public void FadeDown(float delay = .1f, float speed = .3f, Action CallBack = null)
        {
            _canvasGroup.alpha = 1.0f;
            _canvas.enabled = true;
            _speed = speed;
            // These values are stored in fields, not captured by a lambda. A second call made
            // before the delay ends replaces the speed and callback that the first delayed fade
            // will use.
            _callBack = CallBack;
            DOVirtual.DelayedCall(delay, performFade);
        }

        private void performFade()
        {
            // SetUpdate(true) runs this tween on unscaled time, so it completes even while
            // Time.timeScale is 0.
            _canvasGroup.DOFade(0, _speed).SetUpdate(true).OnComplete(() =>
            {
                _canvas.enabled = false;
                _callBack?.Invoke();
            });
        }

        public void FadeUp(float speed = .3f)
        {
            // Alpha is not reset first, so the fade starts from whatever alpha is current.
            _canvas.enabled = true;
            _canvasGroup.DOFade(1.0f, speed);
        }

        public void FadeUp(float speed = .3f, Action CallBack = null)
        {
            _canvas.enabled = true;
            _canvasGroup.DOFade(1.0f, speed).OnComplete(() => { CallBack?.Invoke();} );
        }
    }
}
