// Stand-in of the DOTween plug-in (tweens, easing, loops, shortcuts) for running the game's scripts outside Unity: tweens run over the player's frames in scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public enum RotateMode
    {
        /// <summary>The shortest way to each end angle.</summary>
        Fast,
    }

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        OutCubic,
        OutBack,
        OutBounce,
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static bool _hooked;

        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        internal static void Add(Tween t)
        {
            active.Add(t);
            if (!_hooked)
            {
                _hooked = true;
                StandIn.Player.Frame += () => Update(Time.deltaTime);
            }
        }

        static void Update(float deltaTime)
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.active)
                    t.Update(deltaTime);
            }
            active.RemoveAll(t => !t.active);
        }

        static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.active && Equals(t.target, target))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// This stub matches the argument only against each tween's target, unlike DOTween, which
        /// also matches a tween's id.
        /// </summary>
        public static int Pause(object targetOrId)
        {
            return ForTarget(targetOrId, t => t.DoPause());
        }

        /// <summary>The eased fraction at time over duration (Penner's equations, as DOTween uses them).</summary>
        internal static float Evaluate(Ease ease, float time, float duration, float overshoot = 1.70158f)
        {
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.OutBack: t -= 1f; return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
                return 7.5625f * t * t;
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public abstract class Tween
    {
        internal bool active = true;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = DOTween.defaultEaseType;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool isRelative;
        internal bool isFrom;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool startedUp;
        internal bool creationLocked;
        internal float elapsedDelay;
        internal float position;     // 0 .. duration * loops
        internal TweenCallback onKill;

        internal Tween()
        {
            DOTween.Add(this);
        }

        public bool IsActive()
        {
            return active;
        }

        float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>Reads the target's start value and works out the end value (relative, from).</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to the value at this eased fraction of the way.</summary>
        internal abstract void Apply(float eased);

        internal void Update(float deltaTime)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                Kill(false);
                return;
            }
            if (!isPlaying)
                return;
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                    return;
                deltaTime = elapsedDelay - delay;
            }
            Goto(position + (isBackwards ? -deltaTime : deltaTime));
        }

        /// <summary>Moves to a place on the timeline and sets the target; at either end the tween stops (and completes going forward).</summary>
        internal void Goto(float to)
        {
            creationLocked = true;
            if (!startedUp)
            {
                startedUp = true;
                Startup();
            }
            position = Mathf.Clamp(to, 0f, FullDuration);
            Apply(Eased());
            if (!isBackwards && position >= FullDuration)
            {
                isPlaying = false;
                if (autoKill)
                    Kill(false);
            }
            else if (isBackwards && position <= 0f)
            {
                isPlaying = false;
            }
        }

        float Eased()
        {
            if (duration <= 0f)
                return loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f;
            int loop = Mathf.FloorToInt(position / duration);
            float inLoop = position - loop * duration;
            if (loop > 0 && inLoop <= 0f && (loops > 0 && position >= FullDuration))
            {
                loop--;
                inLoop = duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                inLoop = duration - inLoop;
            return DOTween.Evaluate(ease, inLoop, duration);
        }

        public void Kill(bool complete = false)
        {
            if (!active)
                return;
            if (complete && loops > 0)
            {
                isBackwards = false;
                Goto(FullDuration);
            }
            active = false;
            onKill?.Invoke();
        }

        internal void DoPause()
        {
            isPlaying = false;
        }

        internal void DoPlay()
        {
            if (active)
                isPlaying = true;
        }

        public void PlayForward()
        {
            if (!active)
                return;
            isBackwards = false;
            isPlaying = position < FullDuration;
        }

        public void PlayBackwards()
        {
            if (!active)
                return;
            isBackwards = true;
            isPlaying = position > 0f;
        }

        public void Restart(bool includeDelay = true)
        {
            if (!active)
                return;
            isBackwards = false;
            elapsedDelay = includeDelay ? 0f : delay;
            Goto(0f);
            isPlaying = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyFrom();
    }

    /// <summary>A tween of one value (float, Vector3...) read and written through a getter and a setter.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        readonly Func<T, T, T> _adjust;
        T _start;
        T _end;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> adjust = null)
        {
            this.target = target;
            this.duration = duration;
            _getter = getter;
            _setter = setter;
            _end = endValue;
            _lerp = lerp;
            _add = add;
            _adjust = adjust;
        }

        internal override void Startup()
        {
            if (isFrom)
                return;
            _start = _getter();
            if (isRelative)
                _end = _add(_start, _end);
            if (_adjust != null)
                _end = _adjust(_start, _end);
        }

        /// <summary>From(): the end value becomes the start, the current value the end, and the target jumps to the start at once.</summary>
        internal override void ApplyFrom()
        {
            T current = _getter();
            _start = isRelative ? _add(current, _end) : _end;
            _end = current;
            if (_adjust != null)
                _start = _adjust(_end, _start);
            startedUp = true;
            Apply(0f);
        }

        internal override void Apply(float eased)
        {
            _setter(_lerp(_start, _end, eased));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.creationLocked)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (!t.startedUp)
                t.isRelative = isRelative;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.creationLocked)
                t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        /// <summary>Plays from the given end value to the current one (jumping there at once); relative adds it to the current value.</summary>
        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            if (t.active && !t.isFrom)
            {
                t.isFrom = true;
                if (isRelative)
                    t.isRelative = true;
                t.ApplyFrom();
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            t.DoPause();
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.DoPlay();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly Func<float, float, float, float> LerpFloat = (a, b, t) => a + (b - a) * t;
        static readonly Func<float, float, float> AddFloat = (a, b) => a + b;
        static readonly Func<Vector3, Vector3, float, Vector3> LerpV3 = (a, b, t) => a + (b - a) * t;
        static readonly Func<Vector3, Vector3, Vector3> AddV3 = (a, b) => a + b;

        /// <summary>For RotateMode.Fast: moves each end angle to within 180 degrees of the start angle.</summary>
        static readonly Func<Vector3, Vector3, Vector3> ShortestAngles = (start, end) =>
            new Vector3(start.x + Delta(start.x, end.x), start.y + Delta(start.y, end.y), start.z + Delta(start.z, end.z));

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
                d -= 360f;
            else if (d < -180f)
                d += 360f;
            return d;
        }

        static TweenerCore<float> Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return new TweenerCore<float>(target, get, set, end, duration, LerpFloat, AddFloat);
        }

        static TweenerCore<Vector3> V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, Func<Vector3, Vector3, Vector3> adjust = null)
        {
            return new TweenerCore<Vector3>(target, get, set, end, duration, LerpV3, AddV3, adjust);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<float> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(snapping ? Mathf.Round(x) : x, p.y, p.z);
            }, endValue, duration);
        }

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, snapping ? Mathf.Round(y) : y, p.z);
            }, endValue, duration);
        }

        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return V3(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration,
                mode == RotateMode.Fast ? ShortestAngles : null);
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration);
        }

        /// <summary>Pauses the tweens whose target is this component; returns how many.</summary>
        public static int DOPause(this Component target)
        {
            return DOTween.Pause(target);
        }
    }
}
