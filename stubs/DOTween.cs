// A small working replacement for DOTween, which no registry serves: only what LogText calls.
// A tween is a script on its target's object, so the engine's frames move it. Not DOTween's code.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Moves localPosition.y to its end over the frames that pass, then runs OnComplete once.
    /// </summary>
    public class Tweener : MonoBehaviour
    {
        internal float startY, endY, duration, elapsed;
        private TweenCallback onComplete;

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        private void Update()
        {
            elapsed += Time.deltaTime;
            Vector3 p = transform.localPosition;
            p.y = startY + (endY - startY) * Math.Min(1, elapsed / duration);
            transform.localPosition = p;
            if (elapsed < duration)
                return;
            Destroy(this);
            if (onComplete != null)
                onComplete();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            Tweener t = target.gameObject.AddComponent<Tweener>();
            t.startY = target.localPosition.y;
            t.endY = endValue;
            t.duration = duration;
            return t;
        }
    }
}
