// Stands in for Spine's TrackEntry (Spine runtime): one animation set on a track of an
// AnimationState, with how far it has played.
namespace Spine
{
    public class TrackEntry
    {
        internal readonly bool loop;
        internal readonly float duration;
        internal float trackTime;
        internal int completions;

        internal TrackEntry(bool loop, float duration)
        {
            this.loop = loop;
            this.duration = duration;
        }
    }
}
