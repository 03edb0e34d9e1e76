// Stands in for Spine's Skeleton (Spine runtime): the posed bones. Nothing is drawn, so there is
// no pose to reset.
namespace Spine
{
    public class Skeleton
    {
        public void SetToSetupPose()
        {
        }
    }
}
