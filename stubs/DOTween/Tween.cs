// Stand-in for DOTween (DG.Tweening): the tween classes. Not the real library; a small
// frame-driven imitation with only the members the game's scripts use.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { InQuad, OutQuad, InOutQuad, OutCirc, InBack, OutBounce, OutElastic }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Base of every tween: timing, delay, loops, completion and kill.</summary>
    public abstract class Tween
    {
        /// <summary>Called once when the tween completes (never when it is killed).</summary>
        public TweenCallback onComplete;

        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool nested;      // appended to a Sequence, which drives it
        internal bool killed;
        internal bool done;
        internal bool started;
        internal float elapsed;    // time fed so far, delay included

        /// <summary>Stops the tween where it is; onComplete is not called.</summary>
        public void Kill()
        {
            killed = true;
        }

        /// <summary>Length of one loop, in seconds.</summary>
        internal abstract float Duration { get; }

        /// <summary>Delay plus all loops (infinite for endless loops).</summary>
        internal float TotalTime
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; }
        }

        internal abstract void OnStart();
        internal abstract void Render(float position);   // position within the loops, after the delay
        internal abstract void RenderEnd();

        /// <summary>Advances the tween by dt seconds; returns true once it is over (completed or killed).</summary>
        internal bool Step(float dt)
        {
            if (done || killed)
                return true;
            if (IsTargetDestroyed())
            {
                killed = true;
                return true;
            }
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (!started)
            {
                started = true;
                OnStart();
            }
            float position = elapsed - delay;
            if (loops >= 0 && position >= Duration * loops)
            {
                RenderEnd();
                done = true;
                if (onComplete != null)
                    onComplete();
                return true;
            }
            Render(position);
            return false;
        }

        private bool IsTargetDestroyed()
        {
            if (target == null)
                return false;
            UnityEngine.Object o = target as UnityEngine.Object;
            return (object)o != null && o == null;
        }
    }

    /// <summary>A tween of one value, driven by a setter taking the (eased, unclamped) progress.</summary>
    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Func<Action<float>> _begin;
        private Action<float> _set;

        /// <param name="begin">Called when the tween starts (after its delay): reads the current
        /// value and returns a setter mapping progress (0 = start, 1 = end, beyond for
        /// incremental loops) to the value.</param>
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            _duration = duration;
            _begin = begin;
        }

        internal override float Duration { get { return _duration; } }

        internal override void OnStart()
        {
            _set = _begin();
        }

        internal override void Render(float position)
        {
            if (_duration <= 0f)
            {
                _set(1f);
                return;
            }
            int loop = (int)Math.Floor(position / _duration);
            float p = (position - loop * _duration) / _duration;
            float t = Easing.Evaluate(ease, p);
            switch (loopType)
            {
                case LoopType.Yoyo:
                    _set(loop % 2 == 0 ? t : 1f - t);
                    break;
                case LoopType.Incremental:
                    _set(loop + t);
                    break;
                default:
                    _set(t);
                    break;
            }
        }

        internal override void RenderEnd()
        {
            int n = Math.Max(loops, 1);
            switch (loopType)
            {
                case LoopType.Yoyo:
                    _set(n % 2 == 1 ? 1f : 0f);
                    break;
                case LoopType.Incremental:
                    _set(n);
                    break;
                default:
                    _set(1f);
                    break;
            }
        }
    }

    /// <summary>Tweens played in turn (Append) or together with the step before (Join).
    /// The stand-in plays a sequence once; loops set on a Sequence are not supported.</summary>
    public class Sequence : Tween
    {
        private readonly List<Tween> _steps = new List<Tween>();
        private readonly List<float> _starts = new List<float>();
        private float _lastStart;
        private float _end;

        internal Sequence() { }

        internal override float Duration { get { return _end; } }

        public Sequence Append(Tween t)
        {
            _lastStart = _end;
            Add(t, _lastStart);
            return this;
        }

        public Sequence Join(Tween t)
        {
            Add(t, _lastStart);
            return this;
        }

        private void Add(Tween t, float start)
        {
            if (t == null)
                return;
            t.nested = true;
            _steps.Add(t);
            _starts.Add(start);
            _end = Math.Max(_end, start + t.TotalTime);
        }

        internal override void OnStart() { }

        internal override void Render(float position)
        {
            for (int i = 0; i < _steps.Count; i++)
            {
                Tween t = _steps[i];
                float local = position - _starts[i];
                if (local >= 0f && !t.done && !t.killed)
                    t.Step(local - t.elapsed);
            }
        }

        internal override void RenderEnd()
        {
            for (int i = 0; i < _steps.Count; i++)
            {
                Tween t = _steps[i];
                if (t.loops >= 0 && !t.done && !t.killed)
                    t.Step(float.PositiveInfinity);
            }
        }
    }

    /// <summary>The ease curves the scripts name, as plain functions of progress 0..1.</summary>
    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return p * p;
                case Ease.OutQuad:
                    return p * (2f - p);
                case Ease.InOutQuad:
                    return p < 0.5f ? 2f * p * p : 1f - (2f - 2f * p) * (2f - 2f * p) / 2f;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - (p - 1f) * (p - 1f));
                case Ease.InBack:
                    {
                        const float s = 1.70158f;
                        return (s + 1f) * p * p * p - s * p * p;
                    }
                case Ease.OutBounce:
                    return Bounce(p);
                case Ease.OutElastic:
                    if (p <= 0f) return 0f;
                    if (p >= 1f) return 1f;
                    return (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return p;
            }
        }

        private static float Bounce(float p)
        {
            const float k = 7.5625f;
            if (p < 1f / 2.75f)
                return k * p * p;
            if (p < 2f / 2.75f)
            {
                p -= 1.5f / 2.75f;
                return k * p * p + 0.75f;
            }
            if (p < 2.5f / 2.75f)
            {
                p -= 2.25f / 2.75f;
                return k * p * p + 0.9375f;
            }
            p -= 2.625f / 2.75f;
            return k * p * p + 0.984375f;
        }
    }
}
