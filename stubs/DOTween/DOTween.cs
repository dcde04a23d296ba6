// Stand-in for DOTween (DG.Tweening): the static DOTween class that runs the tweens. Not the
// real library; the engine stand-in calls Tick once a frame and Clear on Engine.Reset.
using System.Collections.Generic;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _running = new List<Tween>();

        internal static void Add(Tween t)
        {
            _running.Add(t);
        }

        /// <summary>A new, empty sequence; it starts on the next frame's tick.</summary>
        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        /// <summary>Kills every running tween whose target is the given object, with complete
        /// first jumping it to its end (an endless loop just stops); returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in _running.ToArray())
            {
                if (!t.nested && !t.killed && !t.done && t.target != null && ReferenceEquals(t.target, target))
                {
                    if (complete && t.loops >= 0)
                        t.Step(float.PositiveInfinity);
                    t.killed = true;
                    count++;
                }
            }
            return count;
        }

        /// <summary>Advances every tween not driven by a sequence by dt seconds (engine stand-in, once a frame).</summary>
        internal static void Tick(float dt)
        {
            Tween[] snapshot = _running.ToArray();
            foreach (Tween t in snapshot)
            {
                if (t.nested || t.Step(dt))
                    _running.Remove(t);
            }
        }

        /// <summary>Forgets every tween (engine stand-in, on Engine.Reset).</summary>
        internal static void Clear()
        {
            _running.Clear();
        }
    }
}
