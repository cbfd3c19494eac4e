// Stand-in for the tween library's shortcut extensions (DG.Tweening): the DOFade/DOScale/DOAnchorPos calls the game makes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tween DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = 0f;
            return new Tween(target, duration, () => from = target.volume, e => target.volume = from + (endValue - from) * e);
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return new Tween(target, duration, () => from = target.alpha, e => target.alpha = from + (endValue - from) * e);
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return new Tween(target, duration, () => from = target.color.a, e =>
            {
                var c = target.color;
                c.a = from + (endValue - from) * e;
                target.color = c;
            });
        }

        public static Tween DOScale(this TMP_Text target, float endValue, float duration)
        {
            float from = 0f;
            return new Tween(target, duration, () => from = target.transform.localScale.x, e =>
            {
                float v = from + (endValue - from) * e;
                target.transform.localScale = new Vector3(v, v, v);
            });
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            var from = Vector2.zero;
            return new Tween(target, duration, () => from = target.anchoredPosition, e =>
                target.anchoredPosition = new Vector2(from.x + (endValue.x - from.x) * e, from.y + (endValue.y - from.y) * e));
        }
    }
}
