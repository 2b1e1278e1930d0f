// Stand-in of Unity's Animator and its state machine types for running the game's scripts outside Unity: one state per clip, no blending.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>A placeholder clip of that name and length in seconds (Unity computes the length from the curves).</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] _clips;
        internal readonly StateMachineBehaviour[] behaviours;

        /// <summary>A controller with one state per clip (named as the clip; the first is the default state) and
        /// the state machine behaviours that get every state's callbacks (Unity keeps both in the controller asset).</summary>
        public RuntimeAnimatorController(AnimationClip[] clips, params StateMachineBehaviour[] behaviours)
        {
            _clips = clips ?? new AnimationClip[0];
            this.behaviours = behaviours ?? new StateMachineBehaviour[0];
        }

        internal AnimationClip DefaultState
        {
            get { return _clips.Length > 0 ? _clips[0] : null; }
        }

        internal AnimationClip Find(int shortNameHash)
        {
            foreach (AnimationClip c in _clips)
            {
                if (c != null && Animator.StringToHash(c.name) == shortNameHash)
                    return c;
            }
            return null;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip _clip;

        public AnimationClip clip
        {
            get { return _clip; }
        }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> _all = new List<Animator>();
        static bool _hooked;

        readonly HashSet<int> _triggers = new HashSet<int>();

        RuntimeAnimatorController _controller;
        AnimationClip _state;
        float _normalizedTime;
        bool _entered;
        AnimationClip _pending;
        float _pendingTime;

        public float speed = 1f;

        public Animator()
        {
            _all.Add(this);
            if (!_hooked)
            {
                _hooked = true;
                StandIn.Player.Frame += UpdateAll;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                _controller = value;
                _state = _pending = null;
                _entered = false;
                _triggers.Clear();
            }
        }

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>Goes to that state at the animator's next update; an unknown state is reported as Unity does.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer argument is ignored in this stub, which has a single layer, unlike Unity,
            // which plays the state on the given layer.
            AnimationClip clip = _controller != null ? _controller.Find(stateNameHash) : null;
            if (clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            _pending = clip;
            _pendingTime = normalizedTime;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        /// <summary>Sets a trigger; a trigger leads to the state of the same name at the next update.</summary>
        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            // The layerIndex is ignored in this stub, which gives the one current clip without a
            // weight, unlike Unity, which returns that layer's clips and their weights.
            return _state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { _clip = _state } };
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
        {
            // This is always empty in this stub, which has no transitions, unlike Unity, which
            // returns the clips of the state being blended into during a transition.
            return new AnimatorClipInfo[0];
        }

        AnimatorStateInfo Info(AnimationClip clip, float normalizedTime)
        {
            if (clip == null)
                return default(AnimatorStateInfo);
            return new AnimatorStateInfo
            {
                shortNameHash = StringToHash(clip.name),
                fullPathHash = StringToHash("Base Layer." + clip.name),
                normalizedTime = normalizedTime,
            };
        }

        static void UpdateAll()
        {
            _all.RemoveAll(a => a == null);
            foreach (Animator a in _all.ToArray())
            {
                if (a != null && a.isActiveAndEnabled && !a.gameObject.Dormant)
                    a.Step(Time.deltaTime);
            }
        }

        /// <summary>One animator update: takes a Play or a trigger (entering that state), then advances the state's time.</summary>
        void Step(float deltaTime)
        {
            if (_controller == null)
                return;

            AnimationClip next = _pending;
            float nextTime = _pendingTime;
            _pending = null;
            if (next != null && next == _state && float.IsNegativeInfinity(nextTime))
                next = null;
            if (next == null && !_entered)
                next = _controller.DefaultState;
            if (next == null && _triggers.Count > 0)
            {
                foreach (int id in _triggers)
                {
                    next = _controller.Find(id);
                    if (next != null)
                    {
                        _triggers.Remove(id);
                        break;
                    }
                }
            }

            if (next != null)
            {
                if (_entered && _state != null)
                {
                    AnimatorStateInfo exiting = Info(_state, _normalizedTime);
                    foreach (StateMachineBehaviour b in _controller.behaviours)
                        b.OnStateExit(this, exiting, 0);
                }
                _state = next;
                _normalizedTime = float.IsNegativeInfinity(nextTime) ? 0f : nextTime;
                _entered = true;
                AnimatorStateInfo entering = Info(_state, _normalizedTime);
                foreach (StateMachineBehaviour b in _controller.behaviours)
                    b.OnStateEnter(this, entering, 0);
                return;
            }

            if (_state == null)
                return;
            if (_state.length > 0f)
                _normalizedTime += deltaTime * speed / _state.length;
            AnimatorStateInfo info = Info(_state, _normalizedTime);
            foreach (StateMachineBehaviour b in _controller.behaviours)
                b.OnStateUpdate(this, info, 0);
        }
    }
}
