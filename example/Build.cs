// The host's part: helpers that make the GameObjects a Unity scene or prefab would hold.
using UnityEngine;
using UnityEngine.UI;

static class Build
{
    /// <summary>A GameObject under parent (or a root of the scene being built).</summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        // Active is set before the caller adds any components, so with active false their Awake
        // waits until the object is switched on.
        go.SetActive(active);
        return go;
    }

    /// <summary>A UI GameObject (with a RectTransform) stretched over its parent.</summary>
    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        // Anchors at the parent's corners with a zero sizeDelta make the rect match the parent
        // exactly.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        go.SetActive(active);
        return go;
    }

    /// <summary>AddComponent, then the serialized fields as Unity's loader sets them: ("field", value) pairs.</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        // Because an existing component is reused, calling Add twice for one type sets fields on
        // the first component instead of adding a second.
        var c = go.GetComponent<T>();
        if (c == null) // Unity's == sees a missing component, ?? does not
            c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    public static void Set(object target, params object[] fields)
    {
        // Names and values alternate. A trailing name with no value is skipped, and a name that is
        // not a string throws InvalidCastException.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            StandIn.Inspector.Set(target, (string)fields[i], fields[i + 1]);
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(Transform parent, string name)
    {
        return Ui(name, parent).AddComponent<Image>();
    }

    /// <summary>A button with its label in a child "Text".</summary>
    public static Button Button(Transform parent, string name, string label = "")
    {
        var go = Ui(name, parent);
        // The Image is the graphic the raycaster hits, so the button can be clicked.
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        Text(go.transform, "Text", label);
        return b;
    }

    /// <summary>An input field with its "Text" and "Placeholder" children.</summary>
    public static InputField Input(Transform parent, string name, string placeholder = "")
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        var f = go.AddComponent<InputField>();
        f.textComponent = Text(go.transform, "Text");
        f.placeholder = Text(go.transform, "Placeholder", placeholder);
        return f;
    }

    public static Toggle Toggle(Transform parent, string name, string label = "", ToggleGroup group = null, bool isOn = false)
    {
        var go = Ui(name, parent);
        var t = go.AddComponent<Toggle>();
        Text(go.transform, "Label", label);
        // The group is set before isOn, so a toggle made on is reported to its group.
        t.group = group;
        t.isOn = isOn;
        return t;
    }

    /// <summary>A screen-space canvas (a root of the scene being built).</summary>
    public static Canvas Canvas(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var c = go.AddComponent<Canvas>();
        go.AddComponent<GraphicRaycaster>();
        return c;
    }
}
