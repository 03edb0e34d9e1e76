// Stands in for DOTween's Tweener and TweenerCore: a tween that moves one value from its start (read
// when the tween starts) to its end value with the ease, through a getter and a setter.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        /// <summary>The value at a progress between start and end; progress n + p is loop n of an incremental tween.</summary>
        private readonly Func<T, T, float, T> _evaluate;
        private T _startValue;

        public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> evaluate)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _evaluate = evaluate;
            this.duration = duration;
        }

        internal override void Startup()
        {
            base.Startup();
            _startValue = _getter();
            // Speed-based: the duration given was units per second.
            if (isSpeedBased && _startValue is float from && _endValue is float to)
                duration = duration > 0f ? Math.Abs(to - from) / duration : 0f;
        }

        internal override void Apply(int fromLoop, float fromPosition, int toLoop, float toPosition)
        {
            if (loopType == LoopType.Yoyo && toLoop % 2 == 1) toPosition = duration - toPosition;
            float progress = duration > 0f ? EaseManager.Evaluate(easeType, toPosition / duration) : 1f;
            if (loopType == LoopType.Incremental) progress += toLoop;
            _setter(_evaluate(_startValue, _endValue, progress));
        }
    }
}
