// Stand-in for DOTween's Tween / Tweener (DG.Tweening): a value moved from its start to its end over a
// duration, eased.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal bool active = true;
        internal bool isIndependentUpdate;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;

        internal void Advance(float dt)
        {
            if (!active) return;
            elapsed += dt;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            Apply(Evaluate(ease, t));
            if (t >= 1f) active = false;
        }

        internal abstract void Apply(float eased);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default ease
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> setter;

        internal Tweener(float duration, Action<float> setter)
        {
            this.duration = duration;
            this.setter = setter;
            DOTween.Add(this);
        }

        internal override void Apply(float eased) => setter(eased);
    }

    /// <summary>Waits in a coroutine until the tween has completed or been killed.</summary>
    public class WaitForCompletionInstruction : CustomYieldInstruction
    {
        readonly Tween tween;
        internal WaitForCompletionInstruction(Tween tween) { this.tween = tween; }
        public override bool keepWaiting => tween.active;
    }
}
