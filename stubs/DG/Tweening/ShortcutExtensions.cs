// Stand-in for DOTween's shortcut and settings extensions (DG.Tweening): DOMove, DOSizeDelta, SetEase,
// SetUpdate, Kill, IsActive, WaitForCompletion.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tweener(duration, t => { if (target != null) target.position = Vector3.LerpUnclamped(start, endValue, t); });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = target.sizeDelta;
            return new Tweener(duration, t => { if (target != null) target.sizeDelta = Vector2.LerpUnclamped(start, endValue, t); });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, so it moves while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;

        /// <summary>Stops the tween where it is; with complete, it jumps to its end.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete)
            {
                t.elapsed = t.duration;
                t.Advance(0f);
            }
            t.active = false;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForCompletionInstruction(t);
    }
}
