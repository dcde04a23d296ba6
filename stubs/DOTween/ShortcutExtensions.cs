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

        /// <summary>A tween of one float read from get when the tween starts and written through set.</summary>
        private static Tweener Float(object target, float duration, float endValue, Func<float> get, Action<float> set)
        {
            return Make(target, duration, () =>
            {
                float from = get();
                return t => set(Lerp(from, endValue, t));
            });
        }

        // Graphic (UI Image, Text, TextMeshProUGUI)

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, duration, endValue, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; });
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
            return Float(target, duration, endValue, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; });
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
            return Float(target, duration, endValue, () => target.localScale.x, x => { Vector3 v = target.localScale; v.x = x; target.localScale = v; });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, endValue, () => target.localPosition.x, x => { Vector3 v = target.localPosition; v.x = x; target.localPosition = v; });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, endValue, () => target.localPosition.y, y => { Vector3 v = target.localPosition; v.y = y; target.localPosition = v; });
        }

        /// <summary>The stand-in does not shake: it holds the scale for the duration and ends
        /// where it began.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = from;
            });
        }

        // RectTransform (the scripts never snap)

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping)
        {
            // The snapping argument is ignored, so the position passes through fractional values;
            // in DOTween, snapping set to true rounds the tweened value to whole numbers.
            return Float(target, duration, endValue, () => target.anchoredPosition.x, x => { Vector2 v = target.anchoredPosition; v.x = x; target.anchoredPosition = v; });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping)
        {
            // As in DOAnchorPosX, snapping has no effect here.
            return Float(target, duration, endValue, () => target.anchoredPosition.y, y => { Vector2 v = target.anchoredPosition; v.y = y; target.anchoredPosition = v; });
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
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            t.loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }
    }
}
