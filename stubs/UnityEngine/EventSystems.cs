// Stand-in of Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem) for running the game's scripts outside Unity.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Only these three hooks are declared; Unity's UIBehaviour also gives virtual Awake,
        /// OnDestroy and others to override.
        /// </summary>
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    /// <summary>The scene's event system; the player's clicks and typing reach the UI directly, touches come from Input.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        /// <summary>The enabled event system, null when no scene holds one (as in Unity).</summary>
        public static EventSystem current
        {
            get { return _systems.Count > 0 ? _systems[0] : null; }
        }

        protected override void OnEnable()
        {
            _systems.Add(this);
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
        }

        /// <summary>True while the pointer (a touch of that finger, or the mouse for -1) is over a UI element.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return Input.PointerOverUI(pointerId);
        }
    }

    /// <summary>The event system's input module; the player's commands stand for the pointer and keyboard that it reads.</summary>
    public class StandaloneInputModule : UIBehaviour
    {
    }
}
