// Stand-in of Unity's UI (UnityEngine.UI, Canvas, CanvasGroup) for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int targetDisplay;
        public float scaleFactor = 1f;
        public float referencePixelsPerUnit = 100f;

        /// <summary>Nothing waits to be laid out here: layout values are set directly.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>A component that may stop clicks from reaching the UI under it (and itself).</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>Fades and locks its whole subtree; the screen hides what is under alpha 0.</summary>
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        private float _alpha = 1f;

        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return blocksRaycasts;
        }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    [Serializable]
    public class RectOffset
    {
        /// <summary>
        /// Unity's RectOffset also has left, right and bottom. Only top exists in this stub.
        /// </summary>
        public int top;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    /// <summary>Base of the controls; interactable as in Unity: its own flag and every CanvasGroup above it.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable && StandIn.Screen.GroupsAllow(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>A click as the event system delivers it: only when active and interactable.</summary>
        internal bool Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return false;
            }
            m_OnClick.Invoke();
            return true;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            EmailAddress,
            Password,
            Pin
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The old name of onValueChanged: the same event.</summary>
        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange
        {
            get { return onValueChanged; }
            set { onValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; }
        }

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; UpdateLabel(); }
        }

        /// <summary>Setting a different text validates it for the content type, then fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value)
                {
                    return;
                }
                value = value.Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                string kept = string.Empty;
                for (int i = 0; i < value.Length; i++)
                {
                    if (Allows(kept, value[i]))
                    {
                        kept += value[i];
                    }
                }
                m_Text = kept;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        protected override void OnEnable()
        {
            UpdateLabel();
        }

        /// <summary>The end of an edit, as when the field loses focus.</summary>
        internal void EndEdit()
        {
            m_OnEndEdit.Invoke(m_Text);
        }

        private bool Allows(string kept, char c)
        {
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                case ContentType.Pin:
                    return (c >= '0' && c <= '9') || (c == '-' && kept.Length == 0);
                case ContentType.DecimalNumber:
                    return (c >= '0' && c <= '9') || (c == '-' && kept.Length == 0) || (c == '.' && !kept.Contains("."));
                case ContentType.Alphanumeric:
                    // Unity's Alphanumeric check keeps only ASCII letters and digits.
                    // char.IsLetterOrDigit here also keeps other Unicode letters and digits.
                    return char.IsLetterOrDigit(c);
                // EmailAddress falls here and takes any character in this stub. Unity limits it to
                // the characters allowed in an email address.
                default:
                    return true;
            }
        }

        private void UpdateLabel()
        {
            if ((object)m_TextComponent != null && m_TextComponent != null)
            {
                // Only Password is masked here. Unity also masks Pin, so a Pin field's label shows
                // its digits in this stub but asterisks in Unity.
                m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            }
            if ((object)m_Placeholder != null && m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        /// <summary>Setting a different value tells the group (which turns the others off, or keeps this one on) and fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        protected override void OnEnable()
        {
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
            }
            if (newGroup != null && m_IsOn && IsActive())
            {
                newGroup.NotifyToggleOn(this);
            }
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }
    }

    /// <summary>Keeps at most one of its registered (active) toggles on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        protected override void Start()
        {
            EnsureValidState();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (toggle == null || !_toggles.Contains(toggle))
            {
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
            }
            foreach (Toggle other in _toggles.ToArray())
            {
                if (other == toggle)
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Find(t => t.isOn) != null;
        }

        /// <summary>Without switch-off one toggle must be on; never more than one.</summary>
        public void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && _toggles.Count != 0)
            {
                _toggles[0].isOn = true;
                NotifyToggleOn(_toggles[0]);
            }
            List<Toggle> on = _toggles.FindAll(t => t.isOn);
            for (int i = 1; i < on.Count; i++)
            {
                on[i].isOn = false;
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] protected float m_Value;
        [SerializeField] private RectTransform m_FillRect;

        /// <summary>Clamped to 0..1.</summary>
        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); UpdateVisuals(); }
        }

        /// <summary>The fill, stretched from the left to the value as Unity's left-to-right slider does.</summary>
        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set { m_FillRect = value; UpdateVisuals(); }
        }

        void UpdateVisuals()
        {
            if (m_FillRect == null)
                return;
            m_FillRect.anchorMin = Vector2.zero;
            m_FillRect.anchorMax = new Vector2(m_Value, 1f);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// Unity's enum starts with Unrestricted, before Elastic and Clamped. It is absent here, so
        /// Elastic is 0 and Clamped 1 instead of 1 and 2.
        /// </summary>
        public enum MovementType
        {
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
