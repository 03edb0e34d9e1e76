// Stands in for DOTween's DOTween class and its hidden updater: creates tweens and sequences, kills
// them by target or id, and steps every playing tween once a frame from a hidden MonoBehaviour, so
// tweens run on the engine stand-in's frames and game time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenComponent _component;

        /// <summary>Tweens a float from the getter's value to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>Tweens an int from the getter's value to endValue, rounded at each step.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        }

        /// <summary>Tweens a value that lives only in the tween, from startValue to endValue, handing each step to the setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(v); }, endValue, duration);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the tweens whose target or id is targetOrId; complete first sends them to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.active && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween t)
        {
            // The updater is made on first use; made again when the engine's objects were reset,
            // and then the tweens of the old objects go too.
            if (_component == null)
            {
                _tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _component = go.AddComponent<DOTweenComponent>();
            }
            _tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            _tweens.Remove(t);
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.active) continue;
                // As DOTween's safe mode: a tween whose target is gone, or whose callback throws,
                // is killed and the others go on.
                if (t.TargetDestroyed())
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Update(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }
    }

    /// <summary>The hidden behaviour that steps the tweens each frame.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
