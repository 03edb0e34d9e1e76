// Stands in for Spine's AnimationState (Spine runtime): the animations playing on each track. No
// skeleton data is loaded, so every animation lasts a stand-in second of game time; a looping one
// completes at the end of every loop, a one-shot one once, and Complete is raised each time.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>How long an animation lasts when no skeleton data gives its duration.</summary>
        internal const float StandInDuration = 1f;

        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Complete;

        /// <summary>Plays the animation on the track at once, replacing what the track played.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            TrackEntry entry = new TrackEntry(loop, StandInDuration);
            _tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTracks()
        {
            _tracks.Clear();
        }

        /// <summary>Advances every track by delta seconds and raises Complete for each animation that reaches its end.</summary>
        internal void Update(float delta)
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry entry = _tracks[i];
                if (entry == null) continue;
                entry.trackTime += delta;
                // A handler may set another animation on the track; the old entry then stops.
                while (_tracks.Count > i && _tracks[i] == entry && entry.trackTime >= entry.duration * (entry.completions + 1)
                       && (entry.loop || entry.completions == 0))
                {
                    entry.completions++;
                    Complete?.Invoke(entry);
                }
            }
        }
    }
}
