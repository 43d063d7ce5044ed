// Small replacement for the DOTween tween library (DG.Tweening): creating tweens, the list of running
// tweens and the hidden behaviour that advances them every frame.
// Written from what the game's scripts and framework call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// When true (the default, as in the real library) an exception thrown by a getter, a setter
        /// or a callback is caught and logged; a failing getter/setter kills its tween. Set it to
        /// false to let such exceptions through (tests).
        /// </summary>
        public static bool useSafeMode = true;

        private static readonly List<Tween> roots = new List<Tween>();
        private static GameObject host;
        private static DOTweenUpdater updater;

        #region Creating

        /// <summary>An empty sequence, playing at once (from the next update).</summary>
        public static Sequence Sequence() => Register(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Register(new ValueTweener<float>(getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Register(new ValueTweener<Vector3>(getter, setter, endValue, duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t),
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z)));

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Register(new ValueTweener<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a)));

        private static T Register<T>(T tween) where T : Tween
        {
            EnsureUpdater();
            roots.Add(tween);
            return tween;
        }

        #endregion

        #region Killing

        /// <summary>Kills every tween; returns how many were killed.</summary>
        public static int KillAll()
        {
            int count = 0;
            foreach (Tween t in roots.ToArray())
            {
                if (!t.active) continue;
                count++;
                t.Kill();
            }
            return count;
        }

        internal static void RemoveRoot(Tween t) => roots.Remove(t);

        /// <summary>Marks the tween and everything nested in it dead, then calls their OnKill (nested first).</summary>
        internal static void KillInternal(Tween t)
        {
            if (!t.active) return;
            List<Tween> dead = new List<Tween>();
            MarkDead(t, dead);
            foreach (Tween d in dead) Fire(d.onKill);
        }

        private static void MarkDead(Tween t, List<Tween> dead)
        {
            if (!t.active) return;
            t.active = false;
            if (t.parent == null) roots.Remove(t);
            if (t is Sequence s)
            {
                foreach (Tween child in s.Children()) MarkDead(child, dead);
            }
            dead.Add(t);
        }

        #endregion

        #region Updating

        /// <summary>Creates the hidden "[DOTween]" object with its updater, again if it was destroyed.</summary>
        private static void EnsureUpdater()
        {
            if (updater != null && host != null && updater.gameObject == host) return;

            host = new GameObject("[DOTween]");
            updater = host.AddComponent<DOTweenUpdater>();
        }

        internal static bool IsCurrent(DOTweenUpdater u) => u == updater;

        /// <summary>One frame: every root tween alive at its start moves by its delta time.</summary>
        internal static void UpdateAll()
        {
            if (roots.Count == 0) return;
            Tween[] snapshot = roots.ToArray();
            float scaled = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in snapshot)
            {
                if (!t.active || t.parent != null) continue;
                t.Advance(t.isIndependentUpdate ? unscaled : scaled);
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            if (!useSafeMode)
            {
                callback();
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("DOTween: an error inside a tween callback was caught: " + e);
            }
        }

        internal static void TargetFailed(Tween t, Exception e)
        {
            if (!useSafeMode) throw new InvalidOperationException("DOTween: the tween's getter or setter failed", e);
            Console.Error.WriteLine("DOTween: a tween's target failed, the tween is killed: " + e.Message);
            KillInternal(t);
        }

        #endregion
    }

    /// <summary>The hidden behaviour on "[DOTween]" that advances the tweens once per frame.</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            if (DOTween.IsCurrent(this)) DOTween.UpdateAll();
        }
    }
}
