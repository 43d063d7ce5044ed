// Small replacement for the DOTween tween library (DG.Tweening): sequences of tweens and callbacks.
// Written from what the game's scripts and framework call.
//
// A sequence keeps its items in call order and lays them out on a timeline when it starts (or when
// its duration is asked). Moving its playhead sweeps the timeline from the old local time to the new
// one, stopping at every item start, item end and callback time in between, so a big step passes
// through the children in order: tweens that end there are finished first, then the callbacks and
// the tweens that start there, in the order they were added.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private enum Kind { Append, Interval, Callback }

        private sealed class Item
        {
            public Kind kind;
            public Tween tween;
            public TweenCallback callback;
            public float at;      // interval length
            public float time;    // start on the timeline
            public float span;    // length on the timeline (tweens)
            public float end;     // time + span
        }

        private readonly List<Item> items = new List<Item>();
        private bool layoutDirty = true;
        private float duration;
        private float curP = -1f;   // time inside the current loop (before ease); -1 = not entered

        internal Sequence() { }

        internal override float LoopDuration
        {
            get { Layout(); return duration; }
        }

        internal override Ease DefaultEase => Ease.Linear;

        #region Building

        /// <summary>Adds the tween after the current end of the sequence.</summary>
        public Sequence Append(Tween t) => AddTween(Kind.Append, t, 0f);

        /// <summary>Calls the callback when the sequence reaches its current end.</summary>
        public Sequence AppendCallback(TweenCallback callback)
        {
            if (!active || callback == null) return this;
            items.Add(new Item { kind = Kind.Callback, callback = callback });
            layoutDirty = true;
            return this;
        }

        /// <summary>Extends the end of the sequence by the interval.</summary>
        public Sequence AppendInterval(float interval)
        {
            if (!active) return this;
            items.Add(new Item { kind = Kind.Interval, at = interval < 0f ? 0f : interval });
            layoutDirty = true;
            return this;
        }

        private Sequence AddTween(Kind kind, Tween t, float at)
        {
            if (!active || t == null || !t.active || t.parent != null) return this;
            for (Tween s = this; s != null; s = s.parent)
            {
                if (s == t) return this;
            }

            t.parent = this;
            DOTween.RemoveRoot(t);
            items.Add(new Item { kind = kind, tween = t, at = at });
            layoutDirty = true;
            return this;
        }

        private void Layout()
        {
            if (!layoutDirty) return;
            layoutDirty = false;

            float end = 0f;
            foreach (Item item in items)
            {
                switch (item.kind)
                {
                    case Kind.Append:
                        item.time = end;
                        break;
                    case Kind.Interval:
                        end += item.at;
                        continue;
                    case Kind.Callback:
                        item.time = end;
                        item.span = 0f;
                        item.end = end;
                        continue;
                }

                item.span = item.tween.FullSpan;
                item.end = item.time + item.span;
                if (item.end > end) end = item.end;
            }

            duration = end;
        }

        #endregion

        #region Playing

        internal override void Startup()
        {
            // Only the outermost tween may loop forever; nested ones play their loops once.
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.loops < 0) item.tween.loops = 1;
            }
            layoutDirty = true;
            Layout();
        }

        /// <summary>Local timeline time at time `p` inside a loop (ease applied).</summary>
        private float Local(float p) => EaseProgress(p) * duration;

        internal override void GotoState(int loop, float p, bool silent)
        {
            Layout();
            float d = duration;
            bool entering = curP < 0f;
            if (entering)
            {
                CurrentLoop = 0;
                curP = 0f;
            }

            if (entering || loop > CurrentLoop || (loop == CurrentLoop && p >= curP))
            {
                bool inclusive = entering;
                while (CurrentLoop < loop)
                {
                    float a = Local(curP), b = Local(d);
                    curP = d;
                    Sweep(a, b, inclusive, silent);
                    if (!active) return;

                    CurrentLoop++;
                    curP = 0f;
                    RewindChildren();
                    if (!active) return;
                    inclusive = true;
                }

                float from = Local(curP), to = Local(p);
                curP = p;
                Sweep(from, to, inclusive, silent);
            }
            else
            {
                while (CurrentLoop > loop)
                {
                    float a = Local(curP), b = Local(0f);
                    curP = 0f;
                    Sweep(a, b, false, silent);
                    if (!active) return;

                    CurrentLoop--;
                    curP = d;
                    EndChildren();
                    if (!active) return;
                }

                float from = Local(curP), to = Local(p);
                curP = p;
                Sweep(from, to, false, silent);
            }
        }

        internal override void Rewind()
        {
            RewindChildren();
            curP = -1f;
            CurrentLoop = 0;
            position = -1f;
            complete = false;
        }

        /// <summary>Children back to their start, last first, so the earliest start values win.</summary>
        private void RewindChildren()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t != null && t.active) t.Rewind();
                if (!active) return;
            }
        }

        /// <summary>Children silently to their end (a Restart loop entered backwards).</summary>
        private void EndChildren()
        {
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.active) item.tween.Goto(item.span, true);
                if (!active) return;
            }
        }

        /// <summary>
        /// Moves the local timeline from `from` to `to`. Forwards, callbacks in (from, to] fire
        /// ([from, to] when `inclusive`, the start of a loop); backwards, callbacks in [to, from).
        /// </summary>
        private void Sweep(float from, float to, bool inclusive, bool silent)
        {
            if (to > from || (inclusive && to == from)) SweepForward(from, to, inclusive, silent);
            else if (to < from) SweepBackward(from, to, silent);
        }

        private void SweepForward(float from, float to, bool inclusive, bool silent)
        {
            List<float> points = new List<float>();
            if (inclusive) points.Add(from);
            foreach (Item item in items)
            {
                if (item.kind == Kind.Interval) continue;
                if (item.time > from && item.time < to) points.Add(item.time);
                if (item.end > from && item.end < to) points.Add(item.end);
            }
            points.Add(to);
            points.Sort();

            float last = float.NaN;
            foreach (float p in points)
            {
                if (p == last) continue;
                last = p;

                // Tweens already running: move them on (those ending here reach their end first).
                foreach (Item item in items)
                {
                    if (item.tween == null || !item.tween.active || item.time >= p) continue;
                    float target = p >= item.end ? item.span : p - item.time;
                    if (item.tween.position != target)
                    {
                        item.tween.Goto(target, silent);
                        if (!active) return;
                    }
                }

                // Then what sits exactly here, in the order it was added.
                foreach (Item item in items)
                {
                    if (item.kind == Kind.Interval || item.time != p) continue;
                    if (item.callback != null)
                    {
                        if (!silent)
                        {
                            DOTween.Fire(item.callback);
                            if (!active) return;
                        }
                    }
                    else if (item.tween.active)
                    {
                        float target = p >= item.end ? item.span : 0f;
                        if (item.tween.position != target || !item.tween.started)
                        {
                            item.tween.Goto(target, silent);
                            if (!active) return;
                        }
                    }
                }
            }
        }

        private void SweepBackward(float from, float to, bool silent)
        {
            List<float> points = new List<float>();
            foreach (Item item in items)
            {
                if (item.kind == Kind.Interval) continue;
                if (item.time > to && item.time < from) points.Add(item.time);
                if (item.end > to && item.end < from) points.Add(item.end);
            }
            points.Add(to);
            points.Sort();
            points.Reverse();

            float last = float.NaN;
            foreach (float p in points)
            {
                if (p == last) continue;
                last = p;

                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item item = items[i];
                    if (item.tween == null || !item.tween.active || item.tween.position < 0f || item.end <= p && item.span > 0f) continue;
                    float target = p <= item.time ? 0f : p >= item.end ? item.span : p - item.time;
                    if (item.tween.position != target)
                    {
                        item.tween.Goto(target, silent);
                        if (!active) return;
                    }
                }

                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item item = items[i];
                    if (item.callback == null || item.time != p || silent) continue;
                    DOTween.Fire(item.callback);
                    if (!active) return;
                }
            }
        }

        #endregion

        internal IEnumerable<Tween> Children()
        {
            foreach (Item item in items)
            {
                if (item.tween != null) yield return item.tween;
            }
        }
    }
}
