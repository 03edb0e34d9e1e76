// Stands in for Spine's SkeletonGraphic (Spine.Unity): the UI component that plays a skeleton's
// animations. It draws nothing; each frame it advances its AnimationState by the game's frame time
// unless frozen.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        /// <summary>While true, the animations do not advance.</summary>
        public bool freeze;

        private readonly AnimationState _animationState = new AnimationState();
        private readonly Skeleton _skeleton = new Skeleton();

        public AnimationState AnimationState { get { return _animationState; } }

        public Skeleton Skeleton { get { return _skeleton; } }

        private void Update()
        {
            if (!freeze) _animationState.Update(Time.deltaTime);
        }
    }
}
