// Stand-in of DOTween Pro's DOTweenAnimation (a tween set up in the inspector) for running the game's scripts outside Unity.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            None,
            Move,
            LocalMove,
            Rotate,
            LocalRotate,
            Scale,
            Fade,
        }

        public AnimationType animationType = AnimationType.None;
        /// <summary>What is tweened; null means this object's Transform (or its CanvasGroup or Graphic for Fade).</summary>
        public Component target;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public LoopType loopType = LoopType.Restart;
        public int loops = 1;
        public bool isRelative;
        public bool isFrom;
        public bool autoPlay = true;
        public bool autoKill = true;
        public bool isActive = true;
        public bool isValid = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public RotateMode optionalRotationMode = RotateMode.Fast;

        public Tween tween;

        void Awake()
        {
            if (isActive && isValid)
                CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null && tween.IsActive())
                tween.Kill();
            tween = null;
        }

        /// <summary>Makes the tween from the fields, as the inspector set them (autoPlay plays it, else it waits paused).</summary>
        public void CreateTween()
        {
            Transform t = target != null ? target.transform : transform;
            switch (animationType)
            {
                case AnimationType.Move: tween = t.DOMove(endValueV3, duration); break;
                case AnimationType.LocalMove: tween = t.DOLocalMove(endValueV3, duration); break;
                case AnimationType.Rotate: tween = t.DORotate(endValueV3, duration, optionalRotationMode); break;
                case AnimationType.LocalRotate: tween = t.DOLocalRotate(endValueV3, duration, optionalRotationMode); break;
                case AnimationType.Scale: tween = t.DOScale(endValueV3, duration); break;
                case AnimationType.Fade:
                    CanvasGroup group = target as CanvasGroup ?? (target == null ? GetComponent<CanvasGroup>() : null);
                    Graphic graphic = target as Graphic ?? (target == null ? GetComponent<Graphic>() : null);
                    if (group != null)
                        tween = group.DOFade(endValueFloat, duration);
                    else if (graphic != null)
                        tween = graphic.DOFade(endValueFloat, duration);
                    break;
            }
            if (tween == null)
                return;

            if (isFrom)
                ((Tweener)tween).From(isRelative);
            else
                tween.SetRelative(isRelative);
            Tween created = tween;
            tween.SetTarget(gameObject).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill)
                .OnKill(() => { if (tween == created) tween = null; }).SetEase(easeType);
            if (autoPlay)
                tween.Play();
            else
                tween.Pause();
        }

        public void DOPlay()
        {
            tween?.Play();
        }

        public void DOPause()
        {
            tween?.Pause();
        }

        /// <summary>From the start again; fromHere makes a relative tween start from where the target is now.</summary>
        public void DORestart(bool fromHere = false)
        {
            if (tween == null)
                return;
            if (fromHere && isRelative)
            {
                tween.Kill();
                CreateTween();
            }
            tween.Restart();
        }

        public void DOPlayForward()
        {
            tween?.PlayForward();
        }

        public void DOPlayBackwards()
        {
            tween?.PlayBackwards();
        }

        public void DORewind()
        {
            tween?.Rewind();
        }

        public void DOComplete()
        {
            tween?.Complete();
        }

        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }
    }
}
