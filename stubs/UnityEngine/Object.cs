// Stand-in of Unity's UnityEngine.Object for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastId;
        private static readonly List<(Object target, double at)> _toDestroy = new List<(Object, double)>();

        internal string _name = string.Empty;
        internal bool _destroyed;
        internal readonly int _id = ++_lastId;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value ?? string.Empty;

        public int GetInstanceID() => _id;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

        /// <summary>
        /// The hash comes from the reference here, unlike Unity, whose GetHashCode returns the
        /// instance ID.
        /// </summary>
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => _destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // Destroyed at the end of the frame (or after t seconds of scaled time).
        public static void Destroy(Object obj, float t = 0f)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            _toDestroy.Add((obj, Time.Now + Math.Max(0f, t)));
        }

        // Due to go at the end of this frame (itself or an object above it): Unity calls no Start on it.
        internal static bool Dying(Component c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (_toDestroy.Exists(d => d.at <= Time.Now && (d.target == t.gameObject || d.target == c)))
                {
                    return true;
                }
            }
            return false;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(Find<T>()).ToArray();
        }

        private static IEnumerable<T> Find<T>() where T : Object
        {
            foreach (GameObject go in StandIn.World.ActiveObjects())
            {
                if (go is T g)
                {
                    yield return g;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (c is T t && !c._destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return StandIn.Prefabs.Copy(original, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return StandIn.Prefabs.Copy(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return StandIn.Prefabs.Copy(original, null, (position, rotation));
        }

        // Called at the end of each frame: destroys what is due.
        internal static void DestroyDue()
        {
            if (_toDestroy.Count == 0)
            {
                return;
            }
            List<(Object target, double at)> due = _toDestroy.FindAll(d => d.at <= Time.Now);
            _toDestroy.RemoveAll(d => d.at <= Time.Now);
            foreach ((Object target, double _) in due)
            {
                DestroyNow(target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyHierarchy();
            }
            else if (obj is Component c)
            {
                c.gameObject.RemoveComponent(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    StandIn.Messages.Send(obj, "OnDisable");
                    StandIn.Messages.Send(obj, "OnDestroy");
                }
                obj._destroyed = true;
            }
        }
    }
}
