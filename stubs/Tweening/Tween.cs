// Small replacement for the DOTween tween library (DG.Tweening): the tween base and the value tweener.
// Written from what the game's scripts and framework call.
//
// Time model: every tween has a playhead `position`, the time since it started including its delay
// (-1 = not entered yet, or rewound). A root tween moves it by the frame's delta times its timeScale;
// a tween inside a sequence is moved by its sequence. Goto(position) renders the state for that
// playhead: which loop, where inside the loop, and for sequences which children and callbacks it
// passed on the way.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Base of value tweens (Tweener) and sequences (Sequence).</summary>
    public abstract class Tween
    {
        /// <summary>Set by SetId; any object.</summary>
        public object id;
        /// <summary>Speed multiplier of a root tween, read at every update. Ignored inside a sequence.</summary>
        public float timeScale = 1f;

        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.Unset;
        internal bool isIndependentUpdate;
        internal bool isRelative;
        internal TweenCallback onKill;

        internal bool active = true;   // false once killed
        internal bool started;         // had its first update (root) or was reached by its sequence
        internal bool startupDone;     // start values captured / sequence laid out (once)
        internal bool complete;        // all loops done (inside a sequence: until rewound)
        internal Sequence parent;      // the sequence driving it, null for a root tween
        internal float position = -1f;

        internal Tween() { }

        /// <summary>Length of one loop, without delay.</summary>
        internal abstract float LoopDuration { get; }

        /// <summary>Ease used when none was set.</summary>
        internal abstract Ease DefaultEase { get; }

        internal int LoopCount => loops < 0 ? 1 : loops;

        /// <summary>Delay plus all loops (infinite loops counted once: used for nested tweens).</summary>
        internal float FullSpan => delay + LoopDuration * LoopCount;

        internal float EndPosition => loops < 0 ? float.PositiveInfinity : FullSpan;

        /// <summary>Captures start values (tweener) or fixes the timeline (sequence), once.</summary>
        internal abstract void Startup();

        /// <summary>Renders loop `loop` at time `p` inside it.</summary>
        internal abstract void GotoState(int loop, float p, bool silent);

        /// <summary>Back to "not entered", showing the start values, firing nothing.</summary>
        internal abstract void Rewind();

        internal float EaseProgress(float p)
        {
            float d = LoopDuration;
            float f = d > 0f ? p / d : 1f;
            if (f < 0f) f = 0f;
            if (f > 1f) f = 1f;
            float e = EaseCurves.Evaluate(ease, f, DefaultEase);
            return e;
        }

        /// <summary>Moves the playhead to `to` (clamped to [0, end]) and renders it.</summary>
        internal void Goto(float to, bool silent)
        {
            if (!active) return;
            float end = EndPosition;
            if (to > end) to = end;
            if (to < 0f) to = 0f;

            float from = position;
            position = to;
            started = true;

            if (to < delay)
            {
                // Inside the delay: nothing yet, or (when moved back into it) the start values.
                if (startupDone && from > to)
                {
                    complete = false;
                    GotoState(0, 0f, silent);
                }
                return;
            }

            if (!startupDone)
            {
                startupDone = true;
                Startup();
                if (!active) return;
            }

            float d = LoopDuration;
            float t = to - delay;
            bool atEnd = loops >= 0 && to >= FullSpan;
            int loop;
            float p;

            if (d <= 0f)
            {
                // Instant tween: finite loops all pass at once; infinite ones pass one loop per move.
                if (loops >= 0) loop = loops - 1;
                else loop = from >= delay && to > from ? CurrentLoop + 1 : Math.Max(CurrentLoop, 0);
                p = 0f;
                atEnd = loops >= 0;
            }
            else if (atEnd)
            {
                loop = LoopCount - 1;
                p = d;
            }
            else
            {
                double l = Math.Floor(t / (double)d);
                if (l > int.MaxValue - 1) l = int.MaxValue - 1;
                loop = (int)l;
                if (loops >= 0 && loop > loops - 1) loop = loops - 1;
                p = (float)(t - (double)loop * d);
                if (p < 0f) p = 0f;
                if (p > d) p = d;
            }

            GotoState(loop, p, silent);
            if (!active) return;

            complete = atEnd;
        }

        /// <summary>Loop the last render was in (sequences keep it; tweeners just remember it).</summary>
        internal int CurrentLoop;

        /// <summary>One update of a root tween.</summary>
        internal void Advance(float deltaTime)
        {
            if (!active || parent != null) return;
            started = true;
            float now = position < 0f ? 0f : position;
            float next = now + deltaTime * timeScale;
            if (float.IsNaN(next)) next = now;
            Goto(next, false);
            if (active && complete && loops >= 0) DOTween.KillInternal(this);
        }
    }

    /// <summary>A tween of one value from its start to an end value.</summary>
    public class Tweener : Tween
    {
        internal float duration;

        internal Tweener() { }

        internal override float LoopDuration => duration;
        internal override Ease DefaultEase => Ease.OutQuad;

        internal override void Startup() { Capture(); }
        internal virtual void Capture() { }
        internal virtual void Apply(float eased) { }

        internal override void GotoState(int loop, float p, bool silent)
        {
            CurrentLoop = loop;
            Apply(EaseProgress(p));
        }

        internal override void Rewind()
        {
            if (startupDone) Apply(EaseProgress(0f));
            position = -1f;
            complete = false;
            CurrentLoop = 0;
        }
    }

    /// <summary>Tweener of one value type, with its own interpolation.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;   // a + (b - a) * t
        private readonly Func<T, T, T> add;
        private readonly T endValue;
        private T start;
        private T end;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0f ? 0f : duration;
            this.lerp = lerp;
            this.add = add;
        }

        internal override void Capture()
        {
            try
            {
                start = getter();
            }
            catch (Exception e)
            {
                DOTween.TargetFailed(this, e);
                return;
            }
            end = isRelative ? add(start, endValue) : endValue;
        }

        internal override void Apply(float eased)
        {
            T value = eased >= 1f ? end : eased <= 0f ? start : lerp(start, end, eased);
            try
            {
                setter(value);
            }
            catch (Exception e)
            {
                DOTween.TargetFailed(this, e);
            }
        }
    }
}
