// Stand-in of Unity's immediate-mode GUI (GUI, GUIContent, GUISkin) for running the game's scripts outside Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
    }

    /// <summary>
    /// Records what OnGUI draws each frame (the record restarts just before the frame's OnGUI calls), so the player
    /// can show it; a button press or a text typed by the player is handed to the next frame's matching call.
    /// </summary>
    public static class GUI
    {
        internal struct Drawn
        {
            public string Kind;
            public string Text;
            public int Field; // 1-based number of a TextField in the frame, else 0
        }

        internal static readonly List<Drawn> Drawing = new List<Drawn>();

        private static GUISkin _skin;
        private static int _fields;
        private static string _pressLabel;
        private static bool _pressed;
        private static int _typeField;
        private static string _typeText;
        private static bool _typed;

        static GUI()
        {
            StandIn.Player.BeforeGUI += () =>
            {
                Drawing.Clear();
                _fields = 0;
            };
        }

        public static GUISkin skin
        {
            get
            {
                if (_skin == null)
                {
                    _skin = ScriptableObject.CreateInstance<GUISkin>();
                }
                return _skin;
            }
            set { _skin = value; }
        }

        public static bool Button(Rect position, string text)
        {
            Record("Button", text, 0);
            if (_pressLabel != null && _pressLabel == (text ?? string.Empty))
            {
                _pressLabel = null;
                _pressed = true;
                return true;
            }
            return false;
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return Button(position, content?.text);
        }

        public static void Label(Rect position, string text)
        {
            Record("Label", text, 0);
        }

        public static void Label(Rect position, GUIContent content)
        {
            Label(position, content?.text);
        }

        public static string TextField(Rect position, string text)
        {
            int field = ++_fields;
            if (_typeText != null && _typeField == field)
            {
                text = _typeText;
                _typeText = null;
                _typed = true;
            }
            Record("TextField", text, field);
            return text;
        }

        public static string TextArea(Rect position, string text)
        {
            Record("TextArea", text, 0);
            return text;
        }

        private static void Record(string kind, string text, int field)
        {
            Drawing.Add(new Drawn { Kind = kind, Text = text ?? string.Empty, Field = field });
        }

        // The player's side.

        /// <summary>The next frame's GUI.Button call with this label returns true.</summary>
        internal static void Press(string label)
        {
            _pressLabel = label;
            _pressed = false;
        }

        /// <summary>The next frame's call of the Nth (1-based) TextField returns text.</summary>
        internal static void Type(int field, string text)
        {
            _typeField = field;
            _typeText = text;
            _typed = false;
        }

        /// <summary>After the frame: whether the press or the typing reached OnGUI; what did not is dropped.</summary>
        internal static bool Delivered()
        {
            bool delivered = _pressed || _typed;
            _pressLabel = null;
            _typeText = null;
            _pressed = _typed = false;
            return delivered;
        }
    }
}
