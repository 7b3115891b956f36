// Stand-in for DOTween (not the real library): settings and control extensions, and the transform shortcuts the scripts use.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Only Tweeners take an ease in this stub, while DOTween's SetEase accepts any Tween,
        /// Sequences included.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            if (t != null)
            {
                t.ease = ease;
                t.curve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tweener
        {
            if (t != null) t.curve = curve;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }
    }

    // Play, Pause, Restart and Kill do nothing on null, on killed tweens and on tweens held by a sequence.
    public static class TweenExtensions
    {
        static bool Usable(Tween t) => t != null && t.active && t.owner == null;

        public static T Play<T>(this T t) where T : Tween
        {
            if (Usable(t)) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Usable(t)) t.playing = false;
            return t;
        }

        // No delays exist here, so includeDelay and changeDelayTo change nothing.
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!Usable(t)) return;
            DOTween.Guard(t, t.Rewind);
            t.playing = true;
        }

        // complete: jump to the end value and run OnComplete first (not for endless loops).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Usable(t)) return;
            if (complete && t.loops >= 0) DOTween.Guard(t, () => t.Goto(t.duration * t.loops));
            t.Die();
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(UnityEngine.Object target, float duration, Action startup, Action<float, int> apply)
            => DOTween.Add(new Tweener(target, duration, startup, apply));

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return Make(t, duration, () => from = t.position, (e, k) => t.position = from + (endValue - from) * (k + e));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            float from = 0f;
            return Make(t, duration, () => from = t.position.y, (e, k) =>
            {
                Vector3 p = t.position;
                p.y = from + (endValue - from) * (k + e);
                t.position = p;
            });
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            float from = 0f;
            return Make(t, duration, () => from = t.localScale.y, (e, k) =>
            {
                Vector3 s = t.localScale;
                s.y = from + (endValue - from) * (k + e);
                t.localScale = s;
            });
        }

        // Fast: the shortest turn to the rotation endValue names. WorldAxisAdd: turns by endValue (degrees, may pass 360) about world axes.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue);
            return Make(t, duration, () => from = t.rotation, (e, k) =>
            {
                if (mode == RotateMode.WorldAxisAdd) t.rotation = Quaternion.Euler(endValue * (k + e)) * from;
                else t.rotation = Quaternion.SlerpUnclamped(from, to, e);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = default;
            return Make(t, duration, () => from = t.anchoredPosition, (e, k) =>
            {
                Vector2 v = from + (endValue - from) * (k + e);
                t.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
            });
        }

        // Scale goes out along punch and swings back, vibrato half-swings, shrinking to nothing; elasticity scales the backward swings.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = default;
            Tweener tw = Make(t, duration, () => from = t.localScale, (e, k) =>
            {
                float s = e >= 1f ? 0f : (float)Math.Sin(Math.PI * Math.Max(vibrato, 1) * e);
                if (s < 0f) s *= Mathf.Clamp01(elasticity);
                t.localScale = from + punch * (s * (1f - e));
            });
            tw.ease = Ease.Linear;
            return tw;
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = default;
            Vector3[] points = null;
            Tweener tw = Make(t, duration, () =>
            {
                from = t.localPosition;
                points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            }, (e, k) =>
            {
                Vector3 v = from + Sample(points, e);
                t.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
            });
            tw.ease = Ease.Linear;
            return tw;
        }

        // strength in degrees; the offset turns about the transform's own axes.
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            Quaternion from = Quaternion.identity;
            Vector3[] points = null;
            Tweener tw = Make(t, duration, () =>
            {
                from = t.rotation;
                points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            }, (e, k) => t.rotation = from * Quaternion.Euler(Sample(points, e)));
            tw.ease = Ease.Linear;
            return tw;
        }

        // Zero, then about vibrato offsets per second (at least two), each turned from the opposite of the last by up to
        // randomness degrees, shrinking when fadeOut, then zero again: the shake ends where it began.
        static Vector3[] ShakePoints(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            var points = new Vector3[n + 2];
            float r = Mathf.Clamp(randomness, 0f, 180f);
            Vector3 dir = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
            for (int i = 1; i <= n; i++)
            {
                float amp = fadeOut ? 1f - (i - 1) / (float)n : 1f;
                points[i] = dir * (strength * amp);
                dir = Quaternion.Euler(UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r)) * -dir;
            }
            return points;
        }

        static Vector3 Sample(Vector3[] points, float f)
        {
            float x = Mathf.Clamp01(f) * (points.Length - 1);
            int i = Math.Min((int)x, points.Length - 2);
            return Vector3.LerpUnclamped(points[i], points[i + 1], x - i);
        }
    }
}
