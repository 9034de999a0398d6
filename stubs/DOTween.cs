// Stand-in for DOTween, which can't be had here: only the members that src/ calls, written from
// those callers. Tweens play in PlayerLoop.Frame on scaled time, from the frame after they are made.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal static List<Tween> playing = new List<Tween>();
        internal float duration, elapsed;
        internal System.Action begin;
        internal System.Action<float> apply;
        bool begun;

        internal Tween()
        {
            playing.Add(this);
        }
        /// <summary>
        /// Plays the tween on by deltaTime; returns the time left over, below zero while it plays.
        /// </summary>
        internal virtual float Play(float deltaTime)
        {
            if (!begun && begin != null)
                begin();
            begun = true;
            elapsed += deltaTime;
            apply(elapsed >= duration ? 1.0f : elapsed / duration);
            return elapsed - duration;
        }
        internal static void PlayAll(float deltaTime)
        {
            foreach (Tween tween in playing.ToArray())
            {
                if (tween.Play(deltaTime) >= 0)
                    playing.Remove(tween);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    /// <summary>
    /// Plays its tweens in turn.
    /// </summary>
    public class Sequence : Tween
    {
        List<Tween> tweens = new List<Tween>();

        public Sequence Append(Tween t)
        {
            playing.Remove(t);
            tweens.Add(t);
            return this;
        }
        internal override float Play(float deltaTime)
        {
            while (tweens.Count > 0 && (deltaTime = tweens[0].Play(deltaTime)) >= 0)
                tweens.RemoveAt(0);
            return tweens.Count > 0 ? -1.0f : deltaTime;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Types endValue in over the duration.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return new Tweener { duration = duration, apply = t => target.text = endValue.Substring(0, (int)(endValue.Length * t)) };
        }
        /// <summary>
        /// Moves from where the transform stands when the tween begins to endValue.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = endValue;
            return new Tweener { duration = duration, begin = () => from = target.position, apply = t => target.position = from + (endValue - from) * t };
        }
    }
}
