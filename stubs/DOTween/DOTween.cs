// Stand-in for DOTween (not the real library): the tween list stepped by the engine's frames, DOTween.To/ToAlpha/Sequence, enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InCubic, OutBack, OutExpo, InOutSine }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, WorldAxisAdd }

    public delegate void TweenCallback();

    public static class DOTween
    {
        // Root tweens (not owned by a sequence) that are alive; stepped once per engine frame.
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.OnTweenStep += Step;
            EngineHost.OnReset += Clear;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter(), (e, k) => setter(from + (endValue - from) * (k + e))));
        }

        // Only the alpha moves; the other channels are read back from the getter on each update.
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter().a, (e, k) =>
            {
                Color c = getter();
                c.a = from + (endValue - from) * (k + e);
                setter(c);
            }));
        }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Detach(Tween t) => tweens.Remove(t);

        static void Step(float dt)
        {
            if (tweens.Count == 0) return;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.owner != null) continue;
                if (t.TargetGone())
                {
                    Warn("target destroyed or null, tween killed");
                    t.Die();
                    continue;
                }
                Guard(t, () => t.Goto(t.position + dt));
            }
            tweens.RemoveAll(t => !t.active || t.owner != null);
        }

        // Safe mode: a getter or setter that throws kills the tween (a sequence with all it holds).
        internal static void Guard(Tween t, Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                Warn("tween killed after " + e.GetType().Name + ": " + e.Message);
                t.Root.Die();
            }
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Warn("error in a tween callback taken care of: " + e.GetType().Name + ": " + e.Message); }
        }

        static void Warn(string msg) => Console.Error.WriteLine("DOTWEEN ► Safe mode: " + msg);

        static void Clear()
        {
            foreach (Tween t in tweens.ToArray()) t.Die();
            tweens.Clear();
        }
    }
}
