using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays the animations of the SkeletonGraphic on the same object by name.
/// </summary>
public class SpineAnimation : MonoBehaviour
{
    private SkeletonGraphic skeletonGraphic;

    void Awake()
    {
        skeletonGraphic = GetComponent<SkeletonGraphic>();
    }

    /// <summary>
    /// Without exit time the pose is reset and the tracks cleared, so the animation starts from
    /// the setup pose instead of mixing from the current one.
    /// </summary>
    public void Play(string name, bool loop, bool hasExitTime)
    {
        if (!hasExitTime)
        {
            skeletonGraphic.Skeleton.SetToSetupPose();
            skeletonGraphic.AnimationState.ClearTracks();
        }
        skeletonGraphic.AnimationState.SetAnimation(0, name, loop);
    }
}
