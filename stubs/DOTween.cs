/*
 * Stand-in for DOTween (DG.Tweening), which no registry serves: sequences, int tweens, fades, scale
 * and local move, interpolating linearly as the engine stand-in steps frames. A tween not in a
 * sequence starts at once; SetUpdate(true) runs it on unscaled time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration, elapsed;
        internal bool unscaled, started, complete;
        Action begin;
        Action<float> apply;

        internal Tween(float duration, Action begin, Action<float> apply)
        {
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            DOTween.active.Add(this);
        }

        /// <summary>
        /// The start value is read when the tween begins, not when it is made.
        /// </summary>
        internal virtual void Goto(float time)
        {
            if (!started) {
                started = true;
                begin();
            }
            elapsed = time;
            // Progress is linear here, while DOTween's default ease is OutQuad, so a tween's
            // midway values differ from the real library's.
            apply(duration <= 0 ? 1 : Math.Min(1, time / duration));
            complete = time >= duration;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration, Action begin, Action<float> apply) : base(duration, begin, apply)
        {
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() : base(0, null, null)
        {
        }

        public Sequence Append(Tween tween)
        {
            DOTween.active.Remove(tween);
            items.Add((duration, tween));
            duration += tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Goto(float time)
        {
            elapsed = time;
            foreach (var (at, tween) in items.Where(item => !item.tween.complete && item.at <= time)) {
                tween.Goto(time - at);
            }
            complete = time >= duration && items.All(item => item.tween.complete);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int from = 0;
            return new Tweener(duration, () => from = getter(), ratio => setter((int)Math.Round(from + (endValue - from) * ratio)));
        }

        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var tween in active.ToList()) {
                tween.Goto(tween.elapsed + (tween.unscaled ? unscaledDeltaTime : deltaTime));
                if (tween.complete) {
                    active.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.unscaled = isIndependentUpdate;
            return tween;
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(duration, () => from = target.color.a, ratio =>
            {
                var color = target.color;
                color.a = from + (endValue - from) * ratio;
                target.color = color;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(duration, () => from = target.alpha, ratio => target.alpha = from + (endValue - from) * ratio);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(duration, () => from = target.localScale, ratio => target.localScale = from + (endValue - from) * ratio);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(duration, () => from = target.localPosition.x, ratio => target.localPosition.x = from + (endValue - from) * ratio);
        }
    }
}
