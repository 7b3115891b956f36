// Stand-in for DOTween (not the real library): Tween, Tweener and Sequence with loops, eases and nested timing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration;            // one loop
        internal int loops = 1;             // -1: forever
        internal LoopType loopType;
        internal float position;            // time played over all loops
        internal bool active = true, playing = true, started, completed;
        internal Sequence owner;
        internal int incrementBase;         // loops done by an Incremental sequence holding this tween
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool hasTarget;

        internal Tween Root => owner == null ? this : owner.Root;

        // Length inside a sequence: an endless tween counts as one loop there.
        internal float Full => duration * Math.Max(loops, 1);

        internal virtual bool TargetGone() => hasTarget && target == null;

        internal virtual void Startup() { }

        // Draws loop k (0-based) at time local (0..duration) of that loop.
        internal abstract void Render(int k, float local);

        // Sends the tween to time t of its whole run; reads start values on the first call.
        internal void Goto(float t)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            int n = loops < 0 && owner != null ? 1 : loops;
            bool done = n >= 0 && t >= duration * n;
            if (done) t = duration * n;
            position = t;
            if (done) Render(Math.Max(n - 1, 0), duration);
            else if (duration <= 0f) Render(0, 0f);
            else
            {
                int k = (int)(t / duration);
                Render(k, t - k * duration);
            }
            if (done && !completed)
            {
                completed = true;
                DOTween.Fire(onComplete);
                if (owner == null) Die();
            }
        }

        // Back to the start values (if they were read) without reading them again.
        internal virtual void Rewind()
        {
            position = 0f;
            completed = false;
            if (started) Render(0, 0f);
        }

        internal virtual void Die() => active = false;
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float, int> apply;  // (eased fraction, loops to add for Incremental)
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float, int> apply)
        {
            this.target = target;
            hasTarget = target is not null;
            this.duration = Math.Max(duration, 0f);
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() => startup();

        internal override void Render(int k, float local)
        {
            if (loopType == LoopType.Yoyo && k % 2 == 1) local = duration - local;
            float f = duration > 0f ? local / duration : 1f;
            apply(Eased(f), incrementBase + (loopType == LoopType.Incremental ? k : 0));
        }

        float Eased(float f)
        {
            if (curve == null) return Easing.Apply(ease, f);
            int n = curve.length;
            return curve.Evaluate(f * (n > 0 ? curve[n - 1].time : 1f));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastAt;
        int loop;                           // loop being drawn

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(lastAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.owner != null || t == this) return this;
            t.owner = this;
            DOTween.Detach(t);
            items.Add((atPosition, t));
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastAt = duration;
            duration += Math.Max(interval, 0f);
            return this;
        }

        internal override bool TargetGone()
        {
            foreach (var (_, t) in items)
                if (t.active && t.TargetGone()) return true;
            return false;
        }

        internal override void Render(int k, float local)
        {
            while (loop < k)
            {
                Draw(loop, duration);
                loop++;
                NextLoop();
            }
            Draw(k, local);
        }

        // Restart loops send the held tweens back to their start values; Incremental ones go on from where they ended.
        void NextLoop()
        {
            if (loopType == LoopType.Restart)
                for (int i = items.Count - 1; i >= 0; i--) items[i].tween.Rewind();
            foreach (var (_, t) in items)
            {
                t.completed = false;
                if (loopType == LoopType.Incremental) t.incrementBase = loop;
            }
        }

        // A held tween starts (reads its start values) when the sequence reaches it, and is left alone once it has ended.
        void Draw(int k, float local)
        {
            bool back = loopType == LoopType.Yoyo && k % 2 == 1;
            float p = back ? duration - local : local;
            foreach (var (at, t) in items)
            {
                if (!t.active) continue;
                bool go = back ? t.started && t.position > 0f && p <= at + t.Full : !t.completed && p >= at;
                if (go) t.Goto(Math.Clamp(p - at, 0f, t.Full));
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].tween.incrementBase = 0;
                items[i].tween.Rewind();
            }
            loop = 0;
            position = 0f;
            completed = false;
        }

        internal override void Die()
        {
            active = false;
            foreach (var (_, t) in items) t.Die();
        }
    }

    static class Easing
    {
        internal static float Apply(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    float u = t - 1f;
                    return 1f + (s + 1f) * u * u * u + s * u * u;
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutSine: return 0.5f * (1f - (float)Math.Cos(Math.PI * t));
                default: return t;
            }
        }
    }
}
