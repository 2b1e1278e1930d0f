// Stand-in of Unity's UnityEngine.Events (UnityEvent, UnityAction) for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>The runtime listeners of an event; Invoke calls the listeners present when it starts, in order.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void Add(Delegate listener)
        {
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        protected void Remove(Delegate listener)
        {
            // Unity removes every registration of the same target and method.
            _listeners.RemoveAll(d => d.Equals(listener));
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        protected List<Delegate> Snapshot()
        {
            return new List<Delegate>(_listeners);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// This stub gives two-argument events no RemoveListener, while Unity's UnityEvent&lt;T0,
        /// T1&gt; has one, so code that removes such a listener does not build against this stub.
        /// </summary>
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
