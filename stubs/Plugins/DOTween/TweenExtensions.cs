// Stands in for DOTween's TweenExtensions: the controls the game calls on a tween (kill, play,
// play forwards, play backwards).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Kills the tween; complete first sends it to its end, firing OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0) t.Goto(t.FullDuration);
            t.Deactivate();
            DOTween.Remove(t);
        }

        /// <summary>Plays the tween in the direction it was going.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active) t.isPlaying = true;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (!t.active) return;
            t.isBackwards = false;
            if (!t.isComplete) t.isPlaying = true;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (!t.active) return;
            t.isBackwards = true;
            if (t.fullPosition > 0f) t.isPlaying = true;
        }
    }
}
