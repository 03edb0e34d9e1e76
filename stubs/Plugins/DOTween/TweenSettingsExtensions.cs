// Stands in for DOTween's TweenSettingsExtensions: the chained settings and callbacks the game sets
// on a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Tags the tween, so that DOTween.Kill(id) finds it.</summary>
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        /// <summary>Loops the tween; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>The duration given becomes units per second.</summary>
        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            t.isSpeedBased = true;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            t.autoKill = true;
            return t;
        }

        /// <summary>False keeps the tween after it completes, so it can be played again.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>True runs the tween on unscaled time, so it moves while the game's time scale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        /// <summary>Called when the tween gets back to its start playing backwards.</summary>
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onRewind = action;
            return t;
        }

        internal static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }
    }
}
