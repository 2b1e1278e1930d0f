// Stand-in of Unity's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitUntil, AsyncOperation...) for running the game's scripts outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal readonly Stack<IEnumerator> Nested = new Stack<IEnumerator>();
        internal object Waiting;
        internal int YieldFrame;
        internal long YieldTick;
        internal double Until;
        internal bool Done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this stub has no completed event and no priority.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        // Marks the operation done (progress 1).
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

namespace StandIn
{
    // Runs coroutines and Invoke calls at the points of the frame where Unity runs them.
    internal static class Scheduler
    {
        private sealed class Invocation
        {
            internal MonoBehaviour Owner;
            internal MethodInfo Method;
            internal double At;
            internal long Tick;
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();
        private static readonly List<Invocation> _invokes = new List<Invocation>();
        private static long _tick;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { Owner = owner, Routine = routine };
            c.Nested.Push(routine);
            _running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine until it waits on something, or ends.
        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Nested.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!more)
                {
                    c.Nested.Pop();
                    if (c.Nested.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.Nested.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other && other.Done)
                {
                    continue;
                }
                c.Waiting = yielded;
                c.YieldFrame = Time.frameCount;
                c.YieldTick = _tick;
                if (yielded is WaitForSeconds wait)
                {
                    c.Until = Time.Now + wait.Seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            _running.Remove(c);
            // a coroutine that waits on this one goes on at once
            foreach (Coroutine waiter in _running.ToArray())
            {
                if (waiter.Waiting == c && !waiter.Done)
                {
                    waiter.Waiting = null;
                    Advance(waiter);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.Owner == owner)
            {
                c.Done = true;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _running)
            {
                if (c.Owner == owner)
                {
                    c.Done = true;
                }
            }
        }

        // The owner is destroyed: its coroutines and invokes end.
        internal static void Forget(MonoBehaviour owner)
        {
            StopCoroutines(owner);
            CancelInvoke(owner, null);
        }

        internal static void AddInvoke(MonoBehaviour owner, MethodInfo method, float delay)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.Now + Math.Max(0f, delay), Tick = _tick });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            _invokes.RemoveAll(i => i.Owner == owner && (methodName == null || i.Method.Name == methodName));
        }

        // After Update: due Invoke calls, then coroutines waiting on null, WaitForSeconds, WaitUntil, AsyncOperation, Coroutine.
        internal static void RunAfterUpdate()
        {
            long tick = ++_tick;
            foreach (Invocation invocation in _invokes.ToArray())
            {
                if (invocation.Tick < tick && invocation.At <= Time.Now && _invokes.Remove(invocation) && invocation.Owner != null)
                {
                    Messages.Call(invocation.Owner, invocation.Method, null);
                }
            }
            foreach (Coroutine c in _running.ToArray())
            {
                if (!c.Done && c.YieldTick < tick && IsReady(c))
                {
                    Advance(c);
                }
            }
            _running.RemoveAll(c => c.Done);
        }

        internal static void RunEndOfFrame()
        {
            long tick = ++_tick;
            foreach (Coroutine c in _running.ToArray())
            {
                if (!c.Done && c.YieldTick < tick && c.Waiting is WaitForEndOfFrame)
                {
                    Advance(c);
                }
            }
            _running.RemoveAll(c => c.Done);
        }

        private static bool IsReady(Coroutine c)
        {
            switch (c.Waiting)
            {
                case WaitForSeconds _:
                    return c.YieldFrame < Time.frameCount && Time.Now >= c.Until;
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return c.YieldFrame < Time.frameCount;
            }
        }
    }
}
