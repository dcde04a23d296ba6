// Stand-in for DOTween (DG.Tweening): the shortcut and settings extension methods the game's
// scripts call. Not the real library.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Make(object target, float duration, Func<Action<float>> begin)
        {
            Tweener t = new Tweener(target, duration, begin);
            DOTween.Add(t);
            return t;
        }

        // Exact at both ends, unclamped between and beyond (eases that overshoot, incremental loops).
        private static float Lerp(float a, float b, float t)
        {
            if (t == 0f)
                return a;
            if (t == 1f)
                return b;
            return a + (b - a) * t;
        }

        private static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        // Graphic (UI Image, Text, TextMeshProUGUI)

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return t =>
                {
                    Color c = target.color;
                    c.a = Lerp(from, endValue, t);
                    target.color = c;
                };
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Color from = target.color;
                return t => target.color = new Color(
                    Lerp(from.r, endValue.r, t), Lerp(from.g, endValue.g, t),
                    Lerp(from.b, endValue.b, t), Lerp(from.a, endValue.a, t));
            });
        }

        // SpriteRenderer

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return t =>
                {
                    Color c = target.color;
                    c.a = Lerp(from, endValue, t);
                    target.color = c;
                };
            });
        }

        // Transform

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = new Vector3(
                    Lerp(from.x, endValue, t), Lerp(from.y, endValue, t), Lerp(from.z, endValue, t));
            });
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.localScale.x;
                return t =>
                {
                    Vector3 s = target.localScale;
                    s.x = Lerp(from, endValue, t);
                    target.localScale = s;
                };
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.x;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    p.x = Snap(Lerp(from, endValue, t), snapping);
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    p.y = Snap(Lerp(from, endValue, t), snapping);
                    target.localPosition = p;
                };
            });
        }

        /// <summary>The stand-in does not shake: it holds the scale for the duration and ends
        /// where it began.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f,
            int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = from;
            });
        }

        // RectTransform

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.anchoredPosition.x;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = Snap(Lerp(from, endValue, t), snapping);
                    target.anchoredPosition = p;
                };
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.anchoredPosition.y;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.y = Snap(Lerp(from, endValue, t), snapping);
                    target.anchoredPosition = p;
                };
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever (the tween never completes); 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }
    }
}
