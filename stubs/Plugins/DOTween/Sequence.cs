// Stands in for DOTween's Sequence: tweens and intervals laid on one timeline and played as one
// tween. A nested tween reads its start value when the timeline first reaches it.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();
        private float _lastInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        /// <summary>Adds the tween at the end of the timeline (after its own delay).</summary>
        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        /// <summary>Adds the tween where the last added one starts.</summary>
        public Sequence Join(Tween t)
        {
            return Insert(_lastInsertTime, t);
        }

        /// <summary>Adds an empty interval at the end of the timeline.</summary>
        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        private Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            atPosition += t.delay;
            _lastInsertTime = atPosition;
            t.sequenceParent = this;
            t.sequencedPosition = atPosition;
            t.delay = 0f;
            t.autoKill = false;
            t.isSpeedBased = false;
            if (t.loops < 0) t.loops = 1;
            float end = atPosition + t.duration * t.loops;
            if (end > duration) duration = end;
            _children.Add(t);
            return this;
        }

        internal override void Apply(int fromLoop, float fromPosition, int toLoop, float toPosition)
        {
            if (toLoop == fromLoop)
            {
                Run(Local(fromLoop, fromPosition), Local(toLoop, toPosition));
                return;
            }
            // Crossing into another loop: finish this one, go to the start of the next (rewinding
            // the nested tweens on Restart), then on to the new position.
            float leave = toLoop > fromLoop ? duration : 0f;
            float enter = toLoop > fromLoop ? 0f : duration;
            Run(Local(fromLoop, fromPosition), Local(fromLoop, leave));
            Run(Local(fromLoop, leave), Local(toLoop, enter));
            Run(Local(toLoop, enter), Local(toLoop, toPosition));
        }

        private float Local(int loop, float position)
        {
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position;
        }

        /// <summary>Moves the timeline from one time to another: forwards in order, backwards in reverse order.</summary>
        private void Run(float from, float to)
        {
            if (to > from)
            {
                foreach (Tween t in _children.ToArray())
                    if (!t.isComplete && to >= t.sequencedPosition) t.Goto(to - t.sequencedPosition);
            }
            else if (to < from)
            {
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    Tween t = _children[i];
                    if (t.fullPosition > 0f && to - t.sequencedPosition < t.fullPosition) t.Goto(to - t.sequencedPosition);
                }
            }
        }

        internal override bool TargetDestroyed()
        {
            foreach (Tween t in _children)
                if (t.TargetDestroyed()) return true;
            return false;
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Tween t in _children) t.Deactivate();
        }
    }
}
