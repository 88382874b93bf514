// Stand-in for DOTween (DG.Tweening) and LeanTween: only the calls the game's scripts make, eased
// frame by frame by the stand-in's player loop. It renders nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutBack, OutSine, InSine }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease;
        internal Action<float> apply;
        internal Action onComplete;
        internal bool killed;

        public Tween SetEase(Ease value)
        {
            ease = value;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// With complete, the end value is applied and OnComplete runs.
        /// </summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (!complete) return;
            apply(1f);
            onComplete?.Invoke();
        }

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed >= duration) Kill(true);
            else apply(Evaluate(elapsed / duration));
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                default:
                    // A tween never given SetEase eases by this OutBack curve here, because
                    // OutBack is the enum's first value and this is the default branch; DOTween's
                    // own default ease is OutQuad.
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Tween To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = getter();
            return Add(null, duration, k => setter(from + (endValue - from) * k));
        }

        internal static Tween Add(object target, float duration, Action<float> apply)
        {
            var tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
                if (!tween.killed) tween.Step(deltaTime);
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localScale;
            Vector3 to = new Vector3(endValue, endValue, endValue);
            return DOTween.Add(target, duration, k => target.localScale = from + (to - from) * k);
        }

        public static Tween DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = target.localScale.x;
            return DOTween.Add(target, duration, k =>
                target.localScale = new Vector3(from + (endValue - from) * k, target.localScale.y, target.localScale.z));
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = target.anchoredPosition;
            return DOTween.Add(target, duration, k => target.anchoredPosition = from + (endValue - from) * k);
        }

        /// <summary>
        /// Kills every tween of the target; with complete, each first jumps to its end.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in DOTween.tweens.ToArray())
            {
                if (tween.killed || tween.target != (object)target) continue;
                tween.Kill(complete);
                killed++;
            }
            return killed;
        }
    }
}

public class LTDescr
{
    public int uniqueId;
    internal double time;
    internal Action action;
}

public static class LeanTween
{
    static readonly List<LTDescr> calls = new List<LTDescr>();
    static int lastId;

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        var call = new LTDescr { uniqueId = ++lastId, time = PlayerLoop.time + delayTime, action = callback };
        calls.Add(call);
        return call;
    }

    public static void cancel(int uniqueId) => calls.RemoveAll(c => c.uniqueId == uniqueId);

    internal static void Step()
    {
        foreach (LTDescr call in calls.ToArray())
        {
            if (PlayerLoop.time < call.time - 1e-4 || !calls.Remove(call)) continue;
            call.action();
        }
    }

    internal static void Clear() => calls.Clear();
}
