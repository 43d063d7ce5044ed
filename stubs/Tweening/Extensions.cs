// Small replacement for the DOTween tween library (DG.Tweening): the chained settings, the controls
// and the shortcuts the scripts call (Transform.DOLocalMoveY, Image.DOFade).
// Written from what the game's scripts and framework call.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>Number of loops (-1 = forever, 0 counts as 1). Inside a sequence -1 plays once.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>Waits this long before starting (inside a sequence the wait is part of its slot).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.delay = delay < 0f ? 0f : delay;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) t.id = id;
            return t;
        }

        /// <summary>True: advanced by Time.unscaledDeltaTime instead of Time.deltaTime (root tweens).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>The end value is added to the start value captured when the tween starts (tweeners).</summary>
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null) t.isRelative = true;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is.</summary>
        public static void Kill(this Tween t)
        {
            if (t == null || !t.active) return;
            DOTween.KillInternal(t);
        }

        /// <summary>Active, had its first update (or was reached by its sequence), not complete.</summary>
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.started && !t.complete;
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the transform's local y to endValue.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        /// <summary>Fades the alpha of the image's color to endValue.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }
    }
}
