// Stand-in of Unity's UnityEngine.MonoBehaviour (coroutines, Invoke, messages) for running the game's scripts outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _enabledCalled;
        internal bool _started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return StandIn.Scheduler.Start(this, routine);
        }

        /// <summary>
        /// Only a Coroutine handle is taken here, while Unity's StopCoroutine also has overloads
        /// that take the IEnumerator or the method's name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) => StandIn.Scheduler.Stop(this, routine);

        public void StopAllCoroutines() => StandIn.Scheduler.StopCoroutines(this);

        // Calls the (private or public) method by name after time seconds of scaled time.
        public void Invoke(string methodName, float time)
        {
            MethodInfo method = StandIn.Messages.Find(GetType(), methodName, false);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            StandIn.Scheduler.AddInvoke(this, method, time);
        }

        public void CancelInvoke() => StandIn.Scheduler.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => StandIn.Scheduler.CancelInvoke(this, methodName);

        internal void CallOnEnable()
        {
            _enabledCalled = true;
            StandIn.Messages.Send(this, "OnEnable");
            if (!_started)
            {
                StandIn.Player.QueueStart(this);
            }
        }

        internal void EnabledChanged()
        {
            if (_enabled)
            {
                if (_awoken && !_enabledCalled && gameObject.activeInHierarchy && !gameObject.Dormant)
                {
                    CallOnEnable();
                }
            }
            else if (_enabledCalled)
            {
                _enabledCalled = false;
                StandIn.Messages.Send(this, "OnDisable");
            }
        }
    }
}

namespace StandIn
{
    // Finds and calls Unity's messages (Awake, Update, OnCollisionEnter...) by reflection, private or public, through base classes.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> _cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            (Type, string, bool) key = (type, name, withArgument);
            if (_cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && !IsEngineBase(t); t = t.BaseType)
            {
                found = Declared(t, name, withArgument ? 1 : 0) ?? (withArgument ? Declared(t, name, 0) : null);
            }
            _cache[key] = found;
            return found;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(UnityEngine.Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        private static MethodInfo Declared(Type t, string name, int parameters)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
                {
                    return m;
                }
            }
            return null;
        }

        internal static bool Has(UnityEngine.Object target, string name) => Find(target.GetType(), name, false) != null;

        // Calls a parameterless message; false when the target has none.
        internal static bool Send(UnityEngine.Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, false);
            if (method == null)
            {
                return false;
            }
            Call(target, method, null);
            return true;
        }

        // Calls a message that takes the value (or takes nothing); false when the target has none.
        internal static bool Send(UnityEngine.Object target, string name, object value)
        {
            MethodInfo method = Find(target.GetType(), name, true);
            if (method == null)
            {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = null;
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                if (value == null ? type.IsValueType : !type.IsInstanceOfType(value))
                {
                    Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the parameter does not match");
                    return true;
                }
                args = new[] { value };
            }
            Call(target, method, args);
            return true;
        }

        internal static void Call(UnityEngine.Object target, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // Any method called here that returns an IEnumerator on a MonoBehaviour is started as
            // a coroutine, Update included, unlike Unity, which does so only for messages such as
            // Start and reports an error for a coroutine Update.
            if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
        }
    }
}
