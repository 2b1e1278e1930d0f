// Stand-in of Unity's UnityEngine.Input (touches, keys, mouse) for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// The input of the frame. The player feeds touches and keys between frames; they take effect at the start of
    /// the next frame: a key is down for one frame and up on the next, a touch goes Began, Moved or Stationary, Ended,
    /// and the first touch also drives mouse button 0 and mousePosition (as touches simulate the mouse in Unity).
    /// </summary>
    public static class Input
    {
        private static readonly List<(TouchPhase phase, Vector2 position, bool overUI)> _pendingTouches = new List<(TouchPhase, Vector2, bool)>();
        private static readonly List<KeyCode> _pendingKeys = new List<KeyCode>();
        private static readonly List<Action> _afterInput = new List<Action>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static Touch _touch;
        private static bool _hasTouch;
        private static bool _touchOverUI;
        private static bool _mouseDown;
        private static bool _mouseUp;
        private static Vector3 _mousePosition;

        static Input()
        {
            StandIn.Player.PreFrame += Advance;
        }

        public static int touchCount => _hasTouch ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return _touch;
        }

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;

        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;

        public static Vector3 mousePosition => _mousePosition;

        // The player's side: input for the next frame.

        internal static void FeedTouch(TouchPhase phase, Vector2 position, bool overUI = false)
        {
            _pendingTouches.Add((phase, position, overUI));
        }

        internal static void FeedKey(KeyCode key)
        {
            _pendingKeys.Add(key);
        }

        /// <summary>Runs once the next frame's input is in place, before its Update (as Unity sends OnMouseDown/Up).</summary>
        internal static void AfterInput(Action action)
        {
            _afterInput.Add(action);
        }

        internal static bool PointerOverUI(int pointerId)
        {
            return _hasTouch && _touchOverUI && (pointerId == -1 || pointerId == _touch.fingerId);
        }

        private static void Advance()
        {
            _up.Clear();
            foreach (KeyCode key in _down)
            {
                _up.Add(key);
            }
            _down.Clear();
            foreach (KeyCode key in _pendingKeys)
            {
                _down.Add(key);
            }
            _pendingKeys.Clear();

            _mouseDown = _mouseUp = false;
            if (_hasTouch)
            {
                if (_touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled)
                {
                    _hasTouch = false;
                }
                else
                {
                    _touch.phase = TouchPhase.Stationary;
                    _touch.deltaPosition = Vector2.zero;
                }
            }
            foreach ((TouchPhase phase, Vector2 position, bool overUI) in _pendingTouches)
            {
                if (phase == TouchPhase.Began)
                {
                    _touch = new Touch { fingerId = 0, position = position, phase = TouchPhase.Began };
                    _hasTouch = true;
                    _mouseDown = true;
                }
                else if (_hasTouch)
                {
                    _touch.deltaPosition = position - _touch.position;
                    _touch.position = position;
                    _touch.phase = phase;
                    if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                    {
                        _mouseUp = true;
                    }
                }
                _touchOverUI = overUI;
                _mousePosition = position;
            }
            _pendingTouches.Clear();

            Action[] actions = _afterInput.ToArray();
            _afterInput.Clear();
            foreach (Action action in actions)
            {
                action();
            }
        }
    }
}
