// The host's part: builds the Login scene (the persistent objects, then LoginPannel with RegisterPannel in the cache pool).
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Parts = Build;

/// <summary>
/// Builds the Login scene's objects in code, with each component's serialized fields filled in the
/// order Awake and Start read them, and makes placeholder assets and sprites wherever Resources
/// holds none.
/// </summary>
static class LoginScene
{
    public static void Build()
    {
        // The persistent objects come first, so DB, the managers and DialogManager exist before
        // any panel or TextController below is created.
        Persistent();

        var events = Parts.Go("EventSystem");
        events.AddComponent<EventSystem>();
        events.AddComponent<StandaloneInputModule>();

        var canvas = Parts.Canvas("Canvas");
        // NavController is added with no fields here because the root panel and the pool it refers
        // to are made only below; its fields are set once both exist.
        var nav = Parts.Add<NavController>(canvas.gameObject);

        var login = Login(canvas.transform);

        // The cache pool: inactive, NavController finds the panels in it by name.
        var pool = Parts.Ui("CachePanelPool", canvas.transform, false);
        // Built under the inactive pool, RegisterPannel stays active itself but inactive in the
        // hierarchy until it is moved out of the pool.
        Register(pool.transform);

        Parts.Set(nav,
            "m_RootPanel", login,
            "m_CachePanelPool", pool.transform,
            "panelShrinkMode", NavController.PanelShrinkMode.None,
            "preloadPanelPrefabs", new GameObject[0]);
    }

    // ---- the persistent objects (DontDestroy keeps the first of each name and drops later copies) ----

    /// <summary>
    /// The objects that live through every scene, in the order their Awake and Start need: DB first (TextController
    /// and every panel read DB.GetData() and DB.GetFL()), the managers whose static instances the others use,
    /// then the dialog, whose buttons' TextControllers translate as soon as they are enabled.
    /// </summary>
    public static void Persistent()
    {
        // DB is the first persistent object made, ahead of every component that reads DB.GetData()
        // or DB.GetFL().
        var db = Keep("DB");
        Parts.Add<DB>(db,
            "db", UserDataAsset(),
            "fl", FontLanguageAsset());

        Parts.Add<LeanLocalization>(Keep("LeanLocalization"));
        Parts.Add<ServerAPI>(Keep("ServerAPI"));
        Parts.Add<SocketIO.WebSocketComponent>(Keep("WebSocketComponent"),
            "_reconnectDelay", 5f);
        Parts.Add<SceneLoader>(Keep("SceneLoader"));

        Parts.Add<GameManager>(Keep("GameManager"),
            "_currentState", GameManager.State.Finish,
            "_inGameData", Asset<InGameData>("InGameData"),
            "_practiceOrNot", false);

        Audio();

        Parts.Add<ButtonStyleManager>(Keep("ButtonStyleManager"),
            "_setting", ButtonStyleAsset());

        Dialog();
    }

    /// <summary>A persistent root with the project's DontDestroy on it first.</summary>
    static GameObject Keep(string name, bool ui = false)
    {
        // With ui set, the root gets a RectTransform from the start, so the UI children Parts.Ui
        // puts under it can stretch over it.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // DontDestroy goes on before any other component, ahead of everything the caller then
        // adds.
        go.AddComponent<DontDestroy>();
        return go;
    }

    // ---- data assets ----

    /// <summary>The "Data" asset DB keeps the user in (DB.Awake then overwrites it from the saved file).</summary>
    static UserData UserDataAsset()
    {
        // A Data asset from Resources is used as it is; only when there is none is an empty one
        // made, under the same name.
        var data = Resources.Load<UserData>("Data");
        if (data == null)
        {
            data = ScriptableObject.CreateInstance<UserData>();
            data.name = "Data";
        }
        // Both the loaded and the new asset pass through Serialized, so nested serializable
        // objects the asset left null exist before DB reads them.
        Serialized(data);
        return data;
    }

    /// <summary>A placeholder main font and dialog title font for every language.</summary>
    static FontLanguage FontLanguageAsset()
    {
        var fl = Resources.Load<FontLanguage>("FontLanguage");
        if (fl == null)
        {
            fl = ScriptableObject.CreateInstance<FontLanguage>();
            fl.name = "FontLanguage";
        }
        // Only languages with no entry, or a null one, get placeholder fonts; entries already in
        // the asset are kept. For a language X the fonts are named "X Main" and "X Title".
        // fLDictionary must already exist, because this asset does not go through Serialized.
        foreach (LanguageLean.Language language in Enum.GetValues(typeof(LanguageLean.Language)))
        {
            if (!fl.fLDictionary.ContainsKey(language) || fl.fLDictionary[language] == null)
            {
                fl.fLDictionary[language] = new FontLanguage.FL
                {
                    mainFont = new Font(language + " Main"),
                    dialogTitleFont = new Font(language + " Title"),
                };
            }
        }
        return fl;
    }

    static ButtonStyleSetting ButtonStyleAsset()
    {
        var setting = Resources.Load<ButtonStyleSetting>("ButtonStyleSetting");
        if (setting == null)
        {
            setting = ScriptableObject.CreateInstance<ButtonStyleSetting>();
            setting.name = "ButtonStyleSetting";
        }
        // Each Goal with no style in the list gets one. Red gets a red colour and every other goal
        // the same green; null entries in the list match no goal.
        foreach (ButtonStyleManager.Goal goal in Enum.GetValues(typeof(ButtonStyleManager.Goal)))
        {
            if (!setting.buttonStyles.Exists(s => s != null && s.goal == goal))
            {
                setting.buttonStyles.Add(new ButtonStyle
                {
                    goal = goal,
                    color = goal == ButtonStyleManager.Goal.Red ? new Color(0.85f, 0.2f, 0.2f) : new Color(0.2f, 0.7f, 0.3f),
                });
            }
        }
        return setting;
    }

    /// <summary>
    /// Loads any ScriptableObject from Resources by name, or makes an empty one with that name,
    /// then fills its null nested objects the same way the Data asset gets them.
    /// </summary>
    static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = Resources.Load<T>(name);
        if (asset == null)
        {
            asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
        }
        Serialized(asset);
        return asset;
    }

    /// <summary>
    /// Unity never leaves a serialized field of a [Serializable] class null in an asset: it makes the object.
    /// The same here for the fields the JSON did not name.
    /// </summary>
    static void Serialized(object target)
    {
        // Walks the type and its base types, stopping before ScriptableObject, so fields the
        // asset's own classes declare are covered but Unity's base fields are not.
        for (Type type = target.GetType(); type != null && type != typeof(ScriptableObject); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // The same fields Unity would serialize: public ones, or private ones marked
                // [SerializeField].
                bool serialized = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
                Type t = field.FieldType;
                // Fields that are skipped: readonly ones, ones already set, value types, strings,
                // UnityEngine.Object references (which may stay null), types without
                // [Serializable], and types without a public parameterless constructor that
                // Activator could call.
                if (!serialized || field.IsInitOnly || field.GetValue(target) != null
                    || !t.IsClass || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)
                    || t.GetCustomAttribute<SerializableAttribute>() == null || t.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }
                // One level deep only: the new object's own null fields are left as its
                // constructor and field initializers leave them.
                field.SetValue(target, Activator.CreateInstance(t));
            }
        }
    }

    // ---- AudioManager: a source and a placeholder clip per member of UI, Sound and Music ----

    static void Audio()
    {
        var go = Keep("AudioManager");
        // The mixer goes to AudioManager alongside the three sources; nothing else here routes the
        // sources through it.
        var mixer = new AudioMixer("AudioMixer");
        // One entry per AudioType. UI and Sound play once, while Music loops.
        var dic = new AudioManager.JDic
        {
            { AudioManager.AudioType.UI, Source(go.transform, "UI", typeof(UI), false) },
            { AudioManager.AudioType.Sound, Source(go.transform, "Sound", typeof(Sound), false) },
            { AudioManager.AudioType.Music, Source(go.transform, "Music", typeof(Music), true) },
        };
        Parts.Add<AudioManager>(go,
            "audioDic", dic,
            "audioMixer", mixer);
    }

    static AudioManager.AudioClass Source(Transform parent, string name, Type clips, bool loop)
    {
        // Each source sits on its own child of AudioManager. playOnAwake is off so nothing sounds
        // until AudioManager plays a clip.
        var source = Parts.Go(name, parent).AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loop;
        var audio = new AudioManager.AudioClass
        {
            audioSource = source,
            audioClipDic = new AudioManager.AudioClass.AudioClipClass(),
        };
        // One clip per member name of the given enum, so a key can be any name from UI, Sound or
        // Music. Each clip has 44100 samples at 44100 Hz in one channel, which is one second of
        // mono.
        foreach (string clip in Enum.GetNames(clips))
        {
            audio.audioClipDic[clip] = AudioClip.Create(clip, 44100, 1, 44100, false);
        }
        return audio;
    }

    // ---- DialogManager: the dialog box (child 0/0, scaled from 0 by its DOTweenAnimation) and the loading overlay ----

    static void Dialog()
    {
        // The root needs a RectTransform because it is the Canvas for the dialog and the loading
        // overlay.
        var root = Keep("DialogManager", true);
        root.AddComponent<Canvas>();
        root.AddComponent<GraphicRaycaster>();

        // The holder has to be the root's first child and the box its first child; Loading is
        // created after both, so it does not take index 0.
        var holder = Parts.Ui("Dialog", root.transform);
        var box = Parts.Ui("DialogBox", holder.transform);
        var boxRt = (RectTransform)box.transform;
        boxRt.anchorMin = boxRt.anchorMax = new Vector2(0.5f, 0.5f);
        boxRt.sizeDelta = new Vector2(900, 600);
        // At scale zero the box is invisible. The scale tween below, set not to autoplay, grows it
        // to one over 0.3 s with an OutBack overshoot when it is played.
        box.transform.localScale = Vector3.zero;
        box.AddComponent<Image>().sprite = Sprite("dialog_box");

        var title = Parts.Text(box.transform, "DialogTitle");
        Size(title.gameObject, 800, 100);
        var message = Parts.Text(box.transform, "DialogMessage");
        Size(message.gameObject, 800, 240);

        var input = Field(box.transform, "Input", "");
        Size(input.gameObject, 800, 100);
        // The input row starts hidden; its placeholder is left untranslated because Field gets no
        // phrase.
        input.gameObject.SetActive(false);
        var clear = Parts.Button(input.transform, "Clear", "X");
        clear.gameObject.AddComponent<InputFiledClear>();

        var other = StyledButton(box.transform, "Other", LanguageLean.Button.Common.com_yes, "Yes");
        Size(other.gameObject, 600, 110);
        var close = StyledButton(box.transform, "Close", LanguageLean.Button.Common.com_confirm, "OK");
        Size(close.gameObject, 600, 110);

        // ResizeDialog is given the message's RectTransform, so changes it makes to the layout
        // start from the 800 by 240 message area.
        Parts.Add<ResizeDialog>(box,
            "_dialogMessage", (RectTransform)message.transform,
            "_heightHeight", 90f);
        Parts.Add<DOTweenAnimation>(box,
            "animationType", DOTweenAnimation.AnimationType.Scale,
            "endValueV3", Vector3.one,
            "duration", 0.3f,
            "easeType", Ease.OutBack,
            "autoPlay", false,
            "autoKill", false);

        // The loading overlay: shown while a request or a scene load runs.
        var loading = Parts.Ui("Loading", root.transform, false);
        var shade = loading.AddComponent<Image>();
        shade.sprite = Sprite("loading_shade");
        shade.color = new Color(0, 0, 0, 0.5f);
        var dots = new List<Image>();
        // Eight dot images in a list, in child order, handed to LoadingAnimate together with a
        // dark grey fromColor.
        for (int i = 1; i <= 8; i++)
        {
            var dot = Parts.Image(loading.transform, "Dot" + i);
            dot.sprite = Sprite("loading_dot");
            dots.Add(dot);
        }
        Parts.Add<LoadingAnimate>(loading,
            "images", dots,
            "fromColor", new Color(0.25f, 0.25f, 0.25f, 1f));

        Parts.Add<DialogManager>(root,
            "dialogTitle", title,
            "dialogText", message,
            "input", input,
            "other", other,
            "close", close,
            "_loading", loading);
    }

    /// <summary>A dialog button: ButtonStyleController on it, its label a TextController.</summary>
    static Button StyledButton(Transform parent, string name, Enum phrase, string defaultText)
    {
        // The button is made with an empty label; Phrase then writes defaultText into the label
        // before the TextController is added, so the default shows until a translation replaces
        // it.
        var button = Parts.Button(parent, name);
        Phrase(button.transform.Find("Text").GetComponent<Text>(), phrase, defaultText);
        // ButtonStyleController is added after the label's TextController exists.
        button.gameObject.AddComponent<ButtonStyleController>();
        return button;
    }

    // ---- LoginPannel: the root panel ----

    static LoginPannel Login(Transform canvas)
    {
        var go = Parts.Ui("LoginPannel", canvas);
        var logo = Parts.Image(go.transform, "Logo");
        logo.sprite = Sprite("logo");

        var id = Field(go.transform, "ID", "ID", LanguageLean.System.Login.id_input);
        var pwd = Field(go.transform, "Password", "Password", LanguageLean.System.Login.pwd_input);
        // Switching the content type to Password masks what is typed; the ID field stays plain
        // text.
        pwd.contentType = InputField.ContentType.Password;

        var remember = Parts.Toggle(go.transform, "RememberID_PWD");
        // Parts.Toggle names its label child "Label", which is the name Find looks up here.
        Phrase(remember.transform.Find("Label").GetComponent<Text>(), LanguageLean.System.Login.remember_idpwd, "Remember ID and password");

        var login = PhraseButton(go.transform, "Login", LanguageLean.Button.Login.login_btn, "Login");
        var register = PhraseButton(go.transform, "Register", LanguageLean.Button.Login.register_btn, "Register");

        // As the root panel it has no NavBar and autoDestroy is off.
        return Parts.Add<LoginPannel>(go,
            "navBar", null,
            "autoDestroy", false,
            "id", id,
            "pwd", pwd,
            "rememberID_PWD", remember,
            "login", login,
            "register", register);
    }

    // ---- RegisterPannel: waits in the cache pool under its exact name ----

    static RegisterPannel Register(Transform pool)
    {
        // Made under the pool with this exact name, because NavController looks panels up in the
        // pool by name.
        var go = Parts.Ui("RegisterPannel", pool);

        var barGo = Parts.Ui("NavBar", go.transform);
        var back = PhraseButton(barGo.transform, "Back", LanguageLean.Button.Login.register_back_btn, "Back");
        Phrase(Parts.Text(barGo.transform, "Title"), LanguageLean.System.Login.register_title, "Register");
        // The bar's back button and title are built first so that NavBar and the panel can refer
        // to them.
        var bar = Parts.Add<NavBar>(barGo, "backButton", back);

        var id = Field(go.transform, "ID", "ID (8+ characters)", LanguageLean.System.Login.register_id);
        var email = Field(go.transform, "Email", "Email", LanguageLean.System.Login.email_input);
        email.contentType = InputField.ContentType.EmailAddress;
        var pwd = Field(go.transform, "Password", "Password (8+ characters)", LanguageLean.System.Login.register_pwd);
        pwd.contentType = InputField.ContentType.Password;
        var pwdCon = Field(go.transform, "ConfirmPassword", "Confirm password", LanguageLean.System.Login.confirm_pwd_input);
        pwdCon.contentType = InputField.ContentType.Password;
        var referrer = Field(go.transform, "Referrer", "Referrer ID", LanguageLean.System.Login.refererid_input);

        var register = PhraseButton(go.transform, "Register", LanguageLean.Button.Login.register_btn, "Register");

        return Parts.Add<RegisterPannel>(go,
            "navBar", bar,
            "autoDestroy", false,
            "id", id,
            "email", email,
            "pwd", pwd,
            "referrer", referrer,
            "pwdCon", pwdCon,
            "register", register);
    }

    // ---- parts ----

    /// <summary>An input field, its placeholder translated when a phrase is given.</summary>
    static InputField Field(Transform parent, string name, string placeholder, Enum phrase = null)
    {
        var input = Parts.Input(parent, name, placeholder);
        // Parts.Input gives the placeholder a Text, so this cast holds for every field made here.
        // Without a phrase the placeholder keeps its fixed text.
        if (phrase != null)
            Phrase((Text)input.placeholder, phrase, placeholder);
        return input;
    }

    /// <summary>
    /// Unlike StyledButton, the label text goes into Parts.Button and no ButtonStyleController is
    /// added.
    /// </summary>
    static Button PhraseButton(Transform parent, string name, Enum phrase, string defaultText)
    {
        var button = Parts.Button(parent, name, defaultText);
        Phrase(button.transform.Find("Text").GetComponent<Text>(), phrase, defaultText);
        return button;
    }

    /// <summary>
    /// A TextController on the text, its LanguageLean selection set as the inspector sets it: the phrase's kind
    /// (System, Button or Dialog) and page are the names of the enum's declaring class and of the enum.
    /// </summary>
    public static TextController Phrase(Text text, Enum phrase, string defaultText, bool dialogTitle = false)
    {
        Type enumType = phrase.GetType();
        // For example, LanguageLean.System.Login.id_input has the enum Login declared inside the
        // class System, giving kind System and page Login. If either name is not a member of Type
        // or Page, Enum.Parse throws.
        var kind = (LanguageLean.Type)Enum.Parse(typeof(LanguageLean.Type), enumType.DeclaringType.Name);
        var page = (LanguageLean.Page)Enum.Parse(typeof(LanguageLean.Page), enumType.Name);
        var lean = new LanguageLean { currentType = kind, currentPage = page };
        // Picks the LanguageLean part that matches the kind: system, button, or dialog for any
        // other kind.
        object part = kind == LanguageLean.Type.System ? lean.system : kind == LanguageLean.Type.Button ? (object)lean.button : lean.dialog;
        // Each public field of that part whose type is exactly the phrase's enum gets the phrase,
        // and a field named page gets the page; every other field keeps its default.
        foreach (FieldInfo field in part.GetType().GetFields())
        {
            if (field.FieldType == enumType)
                field.SetValue(part, phrase);
            else if (field.Name == "page")
                field.SetValue(part, page);
        }
        // The text shows the default before TextController is added, so the label is never empty
        // before a translation arrives.
        text.text = defaultText;
        return Parts.Add<TextController>(text.gameObject,
            "languageLean", lean,
            "_defaultText", defaultText,
            "_dialogTitle", dialogTitle);
    }

    /// <summary>A fixed size, centred in the parent.</summary>
    static void Size(GameObject go, float width, float height)
    {
        var rt = (RectTransform)go.transform;
        // With both anchors at the centre, sizeDelta is the exact width and height, not an amount
        // added to the parent's size.
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(width, height);
    }

    /// <summary>A blank placeholder sprite.</summary>
    public static Sprite Sprite(string name)
    {
        // The texture is 4 by 4 and the sprite covers all of it with a centred pivot. Texture and
        // sprite share the name so each placeholder can be told apart.
        var texture = new Texture2D(4, 4) { name = name };
        var sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
