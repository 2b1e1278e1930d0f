// The player's `screen` for running the game's scripts outside Unity: the loaded scenes, the visible UI and what OnGUI drew, as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StandIn
{
    /// <summary>
    /// One line a thing, in hierarchy order:
    ///   scene NAME
    ///   PATH [Button] enabled|disabled[ blocked]
    ///   PATH [Toggle] on|off[ disabled][ blocked]
    ///   PATH [InputField] "TEXT"[ disabled][ blocked]
    ///   PATH [Slider] VALUE[ disabled][ blocked]
    ///   PATH [Text]|[TextMesh] "TEXT"
    ///   PATH [Image] SPRITE|none        (only on objects without a control)
    ///   gui Button|Label|TextArea "TEXT"
    ///   gui TextField N "TEXT"
    /// "disabled": not interactable (its own flag or a CanvasGroup above); "blocked": a raycast filter above (a
    /// CanvasGroup not blocking raycasts, a panel that refuses them) keeps clicks from reaching it.
    /// PATH is the names from the root down joined by '/'; texts are quoted with \" \\ \n \r \t escaped.
    /// </summary>
    public static class Screen
    {
        public static List<string> Lines()
        {
            var lines = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                lines.Add("scene " + SceneManager.GetSceneAt(i).name);
            }
            foreach (GameObject root in World.Roots())
            {
                Walk(root.transform, root.name, false, lines);
            }
            foreach (GUI.Drawn drawn in GUI.Drawing)
            {
                lines.Add("gui " + drawn.Kind + (drawn.Field > 0 ? " " + drawn.Field : string.Empty) + " " + Quote(drawn.Text));
            }
            return lines;
        }

        private static void Walk(Transform t, string path, bool faded, List<string> lines)
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy || Flat(t))
            {
                return;
            }
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return;
            }
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled)
            {
                faded = (faded && !group.ignoreParentGroups) || group.alpha <= 0f;
            }
            if (!faded)
            {
                Describe(go, path, lines);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                Walk(child, path + "/" + child.name, faded, lines);
            }
        }

        private static void Describe(GameObject go, string path, List<string> lines)
        {
            bool control = false;
            foreach (Selectable s in go.GetComponents<Selectable>())
            {
                if (!s.enabled)
                {
                    continue;
                }
                control = true;
                string off = (s.IsInteractable() ? string.Empty : " disabled") + (Reachable(go) ? string.Empty : " blocked");
                switch (s)
                {
                    case Button b:
                        lines.Add(path + " [Button] " + (b.IsInteractable() ? "enabled" : "disabled") + (Reachable(go) ? string.Empty : " blocked"));
                        break;
                    case Toggle toggle:
                        lines.Add(path + " [Toggle] " + (toggle.isOn ? "on" : "off") + off);
                        break;
                    case InputField input:
                        lines.Add(path + " [InputField] " + Quote(input.text) + off);
                        break;
                    case Slider slider:
                        lines.Add(path + " [Slider] " + slider.value.ToString("0.###", CultureInfo.InvariantCulture) + off);
                        break;
                }
            }
            foreach (Text text in go.GetComponents<Text>())
            {
                if (text.enabled)
                {
                    lines.Add(path + " [Text] " + Quote(text.text));
                }
            }
            foreach (TextMesh mesh in go.GetComponents<TextMesh>())
            {
                lines.Add(path + " [TextMesh] " + Quote(mesh.text));
            }
            if (!control)
            {
                foreach (Image image in go.GetComponents<Image>())
                {
                    if (image.enabled)
                    {
                        lines.Add(path + " [Image] " + (image.sprite != null ? image.sprite.name : "none"));
                    }
                }
            }
        }

        // ---- shared with the commands ----

        /// <summary>Shown on the screen: active in the hierarchy, no scale 0, no CanvasGroup at alpha 0, no disabled Canvas above.</summary>
        internal static bool Visible(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            bool groupsCount = true;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Flat(t))
                {
                    return false;
                }
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (groupsCount && group != null && group.enabled)
                {
                    if (group.alpha <= 0f)
                    {
                        return false;
                    }
                    groupsCount = !group.ignoreParentGroups;
                }
            }
            return true;
        }

        /// <summary>Every enabled CanvasGroup above (up to one that ignores its parents) lets it be used.</summary>
        internal static bool GroupsAllow(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                {
                    continue;
                }
                if (!group.interactable)
                {
                    return false;
                }
                if (group.ignoreParentGroups)
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>A click reaches it as Unity's raycaster lets it: every raycast filter on it and above (CanvasGroups
        /// up to one that ignores its parents) lets the ray through.</summary>
        internal static bool Reachable(GameObject go)
        {
            Vector2 point = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            bool ignoreParentGroups = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (!(c is ICanvasRaycastFilter filter) || (c is Behaviour b && !b.isActiveAndEnabled))
                    {
                        continue;
                    }
                    if (c is CanvasGroup group)
                    {
                        if (ignoreParentGroups)
                        {
                            continue;
                        }
                        ignoreParentGroups = group.ignoreParentGroups;
                    }
                    if (!filter.IsRaycastLocationValid(point, null))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        internal static string Quote(string text)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.Append('"').ToString();
        }

        private static bool Flat(Transform t)
        {
            Vector3 s = t.localScale;
            return s.x == 0f || s.y == 0f || s.z == 0f;
        }
    }
}
