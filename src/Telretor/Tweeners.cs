using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Telretor
{
    // Tweens of a node, to be put in node.Sequence(...). Each is written once, on the node; the node
    // form (node.Scale) is the same method. Moves, scales and rotations are local.

    public static class Tweener_Scale
    {
        public static Tweener Scale(this Node node, double duration, double x, double y, double z)
        {
            return DOTween.To(() => node.transform.localScale, value => node.transform.localScale = value, new Vector3((float)x, (float)y, (float)z), (float)duration);
        }

        public static Tweener Scale(this Node node, double duration, double scale) => Scale(node, duration, scale, scale, 1);
        public static Tweener Scale(this Node node, double duration, double x, double y) => Scale(node, duration, x, y, 1);
    }

    public static class Tweener_Move
    {
        public static Tweener Move(this Node node, double duration, double x, double y, double z = 0)
        {
            return DOTween.To(() => node.transform.localPosition, value => node.transform.localPosition = value, new Vector3((float)x, (float)y, (float)z), (float)duration);
        }

        /// <summary>
        /// Measured from where the node is when the move starts, not when it is built. What another
        /// tween of the node (a shake, a bob) moves meanwhile is kept, not undone.
        /// </summary>
        public static Tweener MoveBy(this Node node, double duration, double x, double y, double z = 0)
        {
            Vector3 origin = Vector3.zero, written = Vector3.zero;

            return DOTween.To(() =>
            {
                origin = written = node.transform.localPosition;
                return Vector3.zero;
            }, value =>
            {
                origin += node.transform.localPosition - written;
                written = origin + value;
                node.transform.localPosition = written;
            }, new Vector3((float)x, (float)y, (float)z), (float)duration);
        }

        /// <summary>
        /// Shakes the node sideways around the place it had when the shake started, by a random
        /// offset of up to strength that dies away, and leaves it there at the end.
        /// </summary>
        public static Tweener Shake(this Node node, double duration, double strength = 10, int vibrato = 10, double randomness = 90, bool snapping = false)
        {
            float? origin = null;

            return DOTween.To(() => 0f, time =>
            {
                if (origin == null) origin = Node_Position.GetPositionX(node);

                double offset = UnityEngine.Random.Range(-1f, 1f) * strength * (1 - time);
                Node_Position.SetPositionX(node, origin.Value + (snapping ? System.Math.Round(offset) : offset));
            }, 1f, (float)duration).SetEase(Ease.Linear);
        }
    }

    public static class Tweener_Rotate
    {
        public static Tweener RotateBy(this Node node, double duration, double angle)
        {
            return DOTween.To(() => Node_Rotation.GetRotation(node), value => Node_Rotation.SetRotation(node, value), (float)angle, (float)duration).SetRelative();
        }
    }

    public static class Tweener_Color
    {
        public static Tweener Fade(this Node node, double duration, double alpha)
        {
            return DOTween.To(() => Node_Color.GetFade(node), value => Node_Color.SetFade(node, value), (float)alpha, (float)duration);
        }

        public static Tweener Color(this Node node, double duration, double r, double g, double b, double a)
        {
            return DOTween.To(() => Node_Color.GetColor(node), value => Node_Color.SetColor(node, value), new UnityEngine.Color((float)r, (float)g, (float)b, (float)a), (float)duration);
        }
    }

    public static class Tweener_Delay
    {
        public static Tween Delay(this Node node, double duration)
        {
            return DOTween.Sequence().AppendInterval((float)duration);
        }
    }

    public static class Tweener_Misc
    {
        /// <summary>
        /// Name and Loops items are not played: each sets its value on the sequence it is put in.
        /// </summary>
        private static readonly Dictionary<Tween, System.Action<Sequence>> settings = new Dictionary<Tween, System.Action<Sequence>>();

        public static Tween Finish(this Node node, TweenCallback action)
        {
            return DOTween.Sequence().AppendCallback(action);
        }

        public static Tween Complete(this Node node, TweenCallback action) => Finish(node, action);

        public static Tween Name(this Node node, string name)
        {
            return Setting(sequence => sequence.SetId(name));
        }

        public static Tween Loops(this Node node, int loops = -1, LoopType type = LoopType.Restart)
        {
            return Setting(sequence => sequence.SetLoops(loops, type));
        }

        private static Tween Setting(System.Action<Sequence> setting)
        {
            Sequence item = DOTween.Sequence();
            settings.Add(item, setting);
            return item;
        }

        /// <summary>
        /// Sets a Name or Loops item's value on the sequence and reports whether the item was one.
        /// </summary>
        public static bool Apply(Tween item, Sequence sequence)
        {
            System.Action<Sequence> setting;
            if (!settings.Remove(item, out setting)) return false;

            setting(sequence);
            item.Kill();
            return true;
        }
    }
}
