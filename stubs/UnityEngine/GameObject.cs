// Stand-in of Unity's UnityEngine.GameObject for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        // Objects made while a scene or prefab builder runs wait here for Awake/OnEnable until it returns.
        internal static int DeferDepth;
        internal static int TemplateDepth;
        internal static GameObject Constructing;
        private static readonly List<GameObject> _pendingList = new List<GameObject>();

        internal Transform _transform;
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;
        internal bool _template;
        internal bool _pending;
        internal Func<GameObject> _prefabBuild;
        private string _tag = "Untagged";

        public GameObject(string name)
        {
            _name = name ?? string.Empty;
            _transform = (Transform)Attach(typeof(Transform));
            if (TemplateDepth > 0)
            {
                _template = true;
                return;
            }
            _scene = SceneManager.SceneForNewObject();
            _scene.Roots.Add(this);
            if (DeferDepth > 0)
            {
                _pending = true;
                _pendingList.Add(this);
            }
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;

        /// <summary>
        /// Any int is kept as the layer in this stub; Unity only accepts layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => _tag;
            // Any string is stored as the tag here, and null becomes Untagged; Unity throws for a
            // tag that is not defined in the project's tag list.
            set => _tag = value ?? "Untagged";
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            HierarchyChanged(was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransform();
                }
                return componentType.IsInstanceOfType(_transform) ? _transform : null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first two types that a RequireComponent names are added here; Unity's
                // RequireComponent can name a third type, which Unity adds as well.
                foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Adding component failed. The component " + componentType.Name + " can't be added because " + name + " already contains the same component.");
                return null;
            }
            Component added = Attach(componentType);
            if (added is MonoBehaviour mb && !Dormant && activeInHierarchy)
            {
                AwakeAndEnable(mb);
            }
            return added;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), false, false, true));

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = Collect(type, true, includeInactive, false);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Cast<T>(Collect(typeof(T), true, includeInactive, true));

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject.activeInHierarchy)
                {
                    Component c = t._gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        // Calls the method on every MonoBehaviour of this object (not on inactive objects, as Unity).
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            int receivers = 0;
            if (activeInHierarchy)
            {
                foreach (Component c in _components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb._destroyed && StandIn.Messages.Send(mb, methodName, value))
                    {
                        receivers++;
                    }
                }
            }
            if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        private static T[] Cast<T>(List<Component> found)
        {
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)(object)found[i];
            }
            return result;
        }

        private List<Component> Collect(Type type, bool children, bool includeInactive, bool all)
        {
            List<Component> found = new List<Component>();
            CollectInto(this, type, children, includeInactive, all, found);
            return found;
        }

        private static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, bool all, List<Component> found)
        {
            if (children && !includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                    if (!all)
                    {
                        return;
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in go._transform._children)
                {
                    CollectInto(child._gameObject, type, true, includeInactive, all, found);
                    if (!all && found.Count > 0)
                    {
                        return;
                    }
                }
            }
        }

        // ---- engine internals ----

        // true for templates and for objects whose builder has not returned yet: they get no life cycle
        internal bool Dormant
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (t._gameObject._template || t._gameObject._pending)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private Component Attach(Type type)
        {
            GameObject previous = Constructing;
            Constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Constructing = previous;
            }
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        private void ReplaceTransform()
        {
            Transform old = _transform;
            GameObject previous = Constructing;
            Constructing = this;
            RectTransform rt;
            try
            {
                rt = new RectTransform();
            }
            finally
            {
                Constructing = previous;
            }
            rt._gameObject = this;
            rt._parent = old._parent;
            rt._children.AddRange(old._children);
            foreach (Transform child in rt._children)
            {
                child._parent = rt;
            }
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = rt;
            }
            rt._localRotation = old._localRotation;
            rt._localScale = old._localScale;
            rt.localPosition = old.localPosition;
            _components[_components.IndexOf(old)] = rt;
            _transform = rt;
            old._destroyed = true;
        }

        internal void MoveToScene(SceneData target)
        {
            if (_scene == target || _template)
            {
                return;
            }
            _scene?.Roots.Remove(this);
            _scene = target;
            target.Roots.Add(this);
        }

        // Runs Awake/OnEnable or OnDisable after activeInHierarchy may have changed.
        internal void HierarchyChanged(bool wasActive)
        {
            bool now = activeInHierarchy;
            if (!wasActive && now && !Dormant)
            {
                AwakenTree(this);
            }
            else if (wasActive && !now)
            {
                DisableTree(this, true);
            }
        }

        internal static void AwakenTree(GameObject go)
        {
            if (go._destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed)
                {
                    AwakeAndEnable(mb);
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                AwakenTree(child._gameObject);
            }
        }

        private static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                StandIn.Messages.Send(mb, "Awake");
            }
            if (!mb._destroyed && mb._enabled && !mb._enabledCalled && mb.gameObject.activeInHierarchy)
            {
                mb.CallOnEnable();
            }
        }

        private static void DisableTree(GameObject go, bool top)
        {
            if (!top && !go._activeSelf)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb._enabledCalled)
                    {
                        mb._enabledCalled = false;
                        StandIn.Messages.Send(mb, "OnDisable");
                    }
                    StandIn.Scheduler.StopCoroutines(mb);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                DisableTree(child._gameObject, false);
            }
        }

        internal static void BeginDefer() => DeferDepth++;

        internal static void EndDefer()
        {
            if (--DeferDepth > 0)
            {
                return;
            }
            while (_pendingList.Count > 0)
            {
                List<GameObject> batch = new List<GameObject>(_pendingList);
                _pendingList.Clear();
                HashSet<GameObject> inBatch = new HashSet<GameObject>(batch);
                foreach (GameObject go in batch)
                {
                    go._pending = false;
                }
                foreach (GameObject go in batch)
                {
                    GameObject top = go;
                    for (Transform t = go._transform._parent; t != null; t = t._parent)
                    {
                        if (inBatch.Contains(t._gameObject))
                        {
                            top = t._gameObject;
                        }
                    }
                    if (!top.Dormant)
                    {
                        AwakenTree(top);
                    }
                }
            }
        }

        internal void DestroyHierarchy()
        {
            if (_destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                DisableTree(this, true);
            }
            List<GameObject> all = new List<GameObject>();
            Gather(this, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed)
                    {
                        StandIn.Messages.Send(mb, "OnDestroy");
                    }
                }
            }
            if (_transform._parent != null)
            {
                _transform._parent._children.Remove(_transform);
                _transform._parent = null;
            }
            else
            {
                _scene?.Roots.Remove(this);
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go._components)
                {
                    c._destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StandIn.Scheduler.Forget(mb);
                    }
                }
                go._destroyed = true;
            }
        }

        private static void Gather(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go._transform._children)
            {
                Gather(child._gameObject, all);
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb._enabledCalled)
                {
                    mb._enabledCalled = false;
                    StandIn.Messages.Send(mb, "OnDisable");
                }
                if (mb._awoken)
                {
                    StandIn.Messages.Send(mb, "OnDestroy");
                }
                StandIn.Scheduler.Forget(mb);
            }
            _components.Remove(c);
            c._destroyed = true;
        }
    }
}
