// Stand-in of DOTween Pro's DOTweenAnimation (a tween set up in the inspector) for running the game's scripts outside Unity.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            None,
            LocalRotate,
            Scale,
        }

        public AnimationType animationType = AnimationType.None;
        /// <summary>What is tweened; null means this object's Transform.</summary>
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
                case AnimationType.LocalRotate: tween = t.DOLocalRotate(endValueV3, duration, optionalRotationMode); break;
                case AnimationType.Scale: tween = t.DOScale(endValueV3, duration); break;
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
    }
}
