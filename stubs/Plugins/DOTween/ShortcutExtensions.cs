// Stands in for DOTween's shortcut extensions (ShortcutExtensions and the UI module): the DO…
// methods the game calls on Transform, Camera, Graphic, Text and ScrollRect, and DOKill. Each
// tween has the object it moves as its target, reads its start value when it starts, and is
// killed by DOTween.Kill(target) or target.DOKill().
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        #region Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(() => target.position, x => target.position = x, endValue, duration, target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(() => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(() => target.localPosition, x => target.localPosition = x, endValue, duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(() => target.localScale, x => target.localScale = x, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Moves the local position along the path, which starts at the current local position.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            return new TweenerCore<Vector3>(() => target.localPosition, x => target.localPosition = x, path[path.Length - 1], duration,
                (start, end, t) => PathPoint(start, path, pathType, t)).SetTarget(target);
        }

        /// <summary>Turns the rotation to look at a point; a constrained axis keeps its direction component.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            Vector3 direction = towards - target.position;
            if ((axisConstraint & AxisConstraint.X) != 0) direction.x = 0f;
            if ((axisConstraint & AxisConstraint.Y) != 0) direction.y = 0f;
            if ((axisConstraint & AxisConstraint.Z) != 0) direction.z = 0f;
            // As Unity's LookRotation: a zero direction looks along identity.
            Quaternion end = direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(direction);
            return new TweenerCore<Quaternion>(() => target.rotation, x => target.rotation = x, end, duration,
                (a, b, t) => Quaternion.Slerp(a, b, t)).SetTarget(target);
        }

        /// <summary>
        /// Shakes the local rotation around its start by up to strength, vibrato times a second,
        /// and ends back at the start. The stand-in shakes along one sine wave: randomness is not used.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            float shakes = Math.Max(1, (int)(vibrato * duration));
            return new TweenerCore<Vector3>(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), Vector3.zero, duration,
                (start, end, t) =>
                {
                    float u = t - (float)Math.Floor(t);
                    float wave = (float)Math.Sin(u * shakes * Math.PI);
                    return start + strength * (wave * (fadeOut ? 1f - u : 1f));
                }).SetEase(Ease.Linear).SetTarget(target);
        }

        #endregion

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Float(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration, target);
        }

        /// <summary>Fades the alpha of an Image, Text or other Graphic.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, target);
        }

        /// <summary>Types endValue over the text, one more character each step, over what the text held.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return new TweenerCore<string>(() => target.text, x => target.text = x, endValue, duration, (start, end, t) =>
            {
                int shown = (int)Math.Round(end.Length * Mathf.Clamp01(t));
                return shown >= start.Length ? end.Substring(0, shown) : end.Substring(0, shown) + start.Substring(shown);
            }).SetTarget(target);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return Float(() => target.verticalNormalizedPosition, x => target.verticalNormalizedPosition = x, endValue, duration, target);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return Float(() => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration, target);
        }

        /// <summary>Kills the tweens whose target is this component; complete first sends them to their end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        private static Tweener Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target)
        {
            return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
        }

        private static Tweener Vector(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t).SetTarget(target);
        }

        /// <summary>The point at progress t along the path from start through the waypoints, at even speed over the chords.</summary>
        private static Vector3 PathPoint(Vector3 start, Vector3[] path, PathType pathType, float t)
        {
            Vector3[] p = new Vector3[path.Length + 1];
            p[0] = start;
            path.CopyTo(p, 1);
            float[] length = new float[p.Length - 1];
            float total = 0f;
            for (int i = 0; i < length.Length; i++)
            {
                length[i] = Vector3.Distance(p[i], p[i + 1]);
                total += length[i];
            }
            float d = Mathf.Clamp01(t) * total;
            for (int i = 0; i < length.Length; i++)
            {
                if (d > length[i] && i < length.Length - 1)
                {
                    d -= length[i];
                    continue;
                }
                float u = length[i] > 0f ? d / length[i] : 1f;
                if (pathType == PathType.Linear) return p[i] + (p[i + 1] - p[i]) * u;
                Vector3 a = p[Math.Max(i - 1, 0)], b = p[i], c = p[i + 1], e = p[Math.Min(i + 2, p.Length - 1)];
                return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - e) * (u * u) + (3f * b - a - 3f * c + e) * (u * u * u));
            }
            return p[p.Length - 1];
        }
    }
}
