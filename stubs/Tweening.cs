// Stand-in for the game engine's tween add-on (DOTween): a tween sets its end value once its
// duration has passed in the frame loop, then calls its OnComplete. Nothing is eased in between.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum PathType { CatmullRom }
    public enum PathMode { Sidescroller2D }
    public enum RotateMode { FastBeyond360 }
    public enum Ease { OutBack }

    public class Tweener
    {
        private static readonly List<Tweener> running = new List<Tweener>();
        private readonly Transform target;
        private readonly Action end;
        private float timeLeft;
        private Action complete;

        internal Tweener(Transform target, float duration, Action end)
        {
            this.target = target;
            this.end = end;
            timeLeft = duration;
            running.Add(this);
        }

        /// <summary>
        /// This stub ignores the ease, unlike DOTween, which applies it.
        /// </summary>
        public Tweener SetEase(Ease ease) => this;

        public Tweener OnComplete(Action action)
        {
            complete = action;
            return this;
        }

        /// <summary>A tween whose target is destroyed is dropped.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Tweener tween in running.ToList())
            {
                tween.timeLeft -= deltaTime;
                if (tween.target && tween.timeLeft > 0f)
                {
                    continue;
                }
                running.Remove(tween);
                if (tween.target)
                {
                    tween.end();
                    tween.complete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            return new Tweener(target, duration, () => target.position = path[path.Length - 1]);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // This stub sets the world rotation and ignores the rotate mode, unlike DOTween's
            // DOLocalRotate, which animates the local rotation.
            return new Tweener(target, duration, () => target.rotation = new Quaternion { eulerAngles = endValue });
        }
    }
}
