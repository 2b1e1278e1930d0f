// Stand-in of Unity's UnityEngine.Component and Behaviour for running the game's scripts outside Unity.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        /// <summary>
        /// Outside GameObject.AddComponent a component takes whatever GameObject.Constructing holds
        /// and nothing is logged, unlike Unity, which warns when a MonoBehaviour is created with
        /// new.
        /// </summary>
        public Component()
        {
            // components are made by GameObject.AddComponent, which names the object being built
            _gameObject = GameObject.Constructing;
        }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?._transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        internal override string GetName() => _gameObject != null ? _gameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb && !mb._destroyed)
                {
                    mb.EnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }
}
