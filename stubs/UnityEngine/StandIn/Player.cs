// The player loop of the engine stand-in: runs one frame the way the Unity player orders it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Player
    {
        private static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
        private static bool _quitSent;

        public static event Action PreFrame;
        public static event Action<float> FixedStep;
        public static event Action Frame;
        public static event Action BeforeGUI;

        public static bool QuitRequested;

        // Runs exactly one frame; deltaTime is unscaled seconds.
        public static void Step(float deltaTime)
        {
            deltaTime = Math.Max(0f, deltaTime);
            Time.Frame++;
            Time.UnscaledDelta = deltaTime;
            Time.UnscaledNow += deltaTime;
            Time.Delta = deltaTime * Time.timeScale;
            Time.Now += Time.Delta;

            SceneManager.ProcessRequests();
            Raise(PreFrame);
            RunStarts();
            double step = Time.fixedDeltaTime;
            // Frame time is not clamped to Time.maximumDeltaTime, so one long step runs every
            // fixed step it has fallen behind, whereas Unity caps how far a single frame may
            // advance and so how many FixedUpdate calls it makes.
            while (Time.FixedNow + step <= Time.Now + 1e-7)
            {
                Time.FixedNow += step;
                Time.InFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    if (FixedStep != null)
                    {
                        foreach (Action<float> handler in FixedStep.GetInvocationList())
                        {
                            Guard(() => handler(Time.fixedDeltaTime));
                        }
                    }
                }
                finally
                {
                    Time.InFixedStep = false;
                }
            }
            RunStarts();
            Broadcast("Update");
            Scheduler.RunAfterUpdate();
            Raise(Frame);
            Broadcast("LateUpdate");
            Raise(BeforeGUI);
            Broadcast("OnGUI");
            Scheduler.RunEndOfFrame();
            UnityEngine.Object.DestroyDue();
        }

        // OnApplicationQuit to every behaviour (once), OnDisable as the scenes close, then PlayerPrefs are written.
        public static void Quit()
        {
            QuitRequested = true;
            if (_quitSent)
            {
                return;
            }
            _quitSent = true;
            Send("OnApplicationQuit", null);
            foreach (GameObject root in World.Roots())
            {
                // Roots are only deactivated, so behaviours get OnDisable but not OnDestroy,
                // unlike Unity, which destroys every object as the player quits.
                Guard(() => root.SetActive(false));
            }
            Guard(PlayerPrefs.Save);
        }

        internal static void QueueStart(MonoBehaviour behaviour)
        {
            if (!_startQueue.Contains(behaviour))
            {
                _startQueue.Add(behaviour);
            }
        }

        private static void RunStarts()
        {
            MonoBehaviour[] batch = _startQueue.ToArray();
            _startQueue.Clear();
            foreach (MonoBehaviour mb in batch)
            {
                if (!mb._destroyed && !mb._started && mb._enabled && mb._enabledCalled && mb.gameObject.activeInHierarchy && !UnityEngine.Object.Dying(mb))
                {
                    mb._started = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        // The message to every started, enabled behaviour on an active object, in hierarchy order.
        private static void Broadcast(string message)
        {
            List<MonoBehaviour> receivers = new List<MonoBehaviour>();
            foreach (GameObject go in World.ActiveObjects())
            {
                foreach (Component c in go._components)
                {
                    if (c is MonoBehaviour mb && mb._started && mb._enabledCalled && Messages.Has(mb, message))
                    {
                        receivers.Add(mb);
                    }
                }
            }
            foreach (MonoBehaviour mb in receivers)
            {
                if (!mb._destroyed && mb._enabled && mb._enabledCalled && mb.gameObject.activeInHierarchy)
                {
                    Messages.Send(mb, message);
                }
            }
        }

        private static void Send(string message, object value)
        {
            foreach (GameObject go in World.ActiveObjects())
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed)
                    {
                        if (value == null)
                        {
                            Messages.Send(mb, message);
                        }
                        else
                        {
                            Messages.Send(mb, message, value);
                        }
                    }
                }
            }
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action handler in handlers.GetInvocationList())
            {
                Guard(handler);
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
