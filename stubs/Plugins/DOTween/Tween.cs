// Stands in for DOTween's Tween: what tweeners and sequences share. Its timing (delay, loops,
// direction, completion) runs on the engine stand-in's game time, driven once a frame by DOTween.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        public TweenCallback onRewind;

        /// <summary>True until the tween is killed.</summary>
        public bool active { get; internal set; } = true;

        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool isSpeedBased;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;

        internal Sequence sequenceParent;
        internal float sequencedPosition;

        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsedDelay;
        /// <summary>Time played over all loops, from 0 to duration × loops.</summary>
        internal float fullPosition;

        protected Tween()
        {
            DOTween.Add(this);
        }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        /// <summary>Runs before the first step: a tweener reads its start value here.</summary>
        internal virtual void Startup()
        {
            startupDone = true;
        }

        /// <summary>Moves the tweened values from one point (loop, position in loop) to another.</summary>
        internal abstract void Apply(int fromLoop, float fromPosition, int toLoop, float toPosition);

        /// <summary>True when the object the tween moves has been destroyed.</summary>
        internal virtual bool TargetDestroyed()
        {
            return target is UnityEngine.Object o && o == null;
        }

        /// <summary>One frame of a tween that is not inside a sequence.</summary>
        internal void Update(float deltaTime)
        {
            if (!isPlaying) return;
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
            }
            Goto(isBackwards ? fullPosition - deltaTime : fullPosition + deltaTime);
            if (!active) return;
            if (isBackwards ? fullPosition <= 0f : isComplete)
            {
                isPlaying = false;
                if (!isBackwards && autoKill) this.Kill();
            }
        }

        /// <summary>Goes to a point of the whole play time and fires the callbacks that passing it calls for.</summary>
        internal void Goto(float to)
        {
            if (!startupDone) Startup();
            float full = FullDuration;
            if (to < 0f) to = 0f;
            if (to > full) to = full;
            float from = fullPosition;
            Split(from, out int fromLoop, out float fromPosition);
            Split(to, out int toLoop, out float toPosition);
            bool wasComplete = isComplete;
            fullPosition = to;
            isComplete = loops >= 0 && to >= full;
            Apply(fromLoop, fromPosition, toLoop, toPosition);
            if (onUpdate != null) onUpdate();
            if (isComplete && !wasComplete && onComplete != null) onComplete();
            if (to <= 0f && from > 0f && onRewind != null) onRewind();
        }

        private void Split(float time, out int loop, out float position)
        {
            if (duration <= 0f)
            {
                loop = Math.Max(loops, 1) - 1;
                position = 0f;
            }
            else if (loops >= 0 && time >= duration * loops)
            {
                loop = loops - 1;
                position = duration;
            }
            else
            {
                loop = (int)(time / duration);
                position = time - loop * duration;
            }
        }

        internal virtual void Deactivate()
        {
            active = false;
            isPlaying = false;
        }
    }
}
