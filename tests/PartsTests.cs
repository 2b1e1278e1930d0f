/*
 * Tests the game's parts: the first two tests drive a running game client, and the rest build a
 * scene in code and step it frame by frame. Load registers a builder for the scene "Parts", loads
 * it and runs a few frames so the built components get going. Run advances the player loop in 1/60
 * s steps, so the timings in the assertions are game seconds. Ui makes RectTransforms, and Add
 * attaches a component and sets its fields by name through Set. Static state such as
 * AudioManager.instanse, NavTabGroup.currentTab and Time.timeScale is reset before use.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static StandIn.Inspector;

public class PartsTests
{
    [Fact] // job 14: labels and dialog texts are their phrases
    public void PhrasesOnScreen()
    {
        using var server = new Server();
        using var game = new Game(server);
        Assert.Contains("Login/Text [Text] \"Log In\"", game.WaitScreen("Register"));
        game.Run("type LoginPannel/ID someone12");
        game.Run("type LoginPannel/Password wrongpass1");
        game.Run("click LoginPannel/Login");
        Assert.Contains("Close/Text [Text] \"OK\"", game.WaitScreen("Wrong Password"));
    }

    [Fact] // job 16: a panel opens, the back button and Escape close it, Escape on the root quits
    public void PanelsBackAndEscape()
    {
        using var server = new Server();
        using var game = new Game(server);
        // Both ways of closing are tried in turn on the same game, and each must bring back the
        // login panel alone.
        foreach (var close in new[] { "click NavBar/Back", "key Escape" })
        {
            game.Run("click LoginPannel/Register");
            // 0.6 s lets the panel transition finish before the screen is read.
            game.Run("wait 0.6");
            var s = game.Screen();
            Assert.True(s.Contains("RegisterPannel/NavBar/Back [Button] enabled") && !s.Contains("LoginPannel"), s);
            game.Run(close);
            game.Run("wait 0.6");
            s = game.Screen();
            Assert.True(s.Contains("LoginPannel/Register [Button] enabled") && !s.Contains("RegisterPannel"), s);
        }
        // With only the root panel left, Escape quits the application.
        Assert.Contains("Application.Quit", game.Run("key Escape"));
    }

    static void Load(Action build)
    {
        // Registering before LoadScene makes the builder run as the scene loads.
        StandIn.Scenes.Register("Parts", build);
        SceneManager.LoadScene("Parts");
        Time.timeScale = 1;
        // Time.timeScale is static, so it is set back to 1; 0.05 s of steps, about three frames,
        // lets the new components run their first frames.
        Run(0.05f);
    }

    static void Run(float seconds)
    {
        // t adds up float steps, so a call runs about seconds x 60 frames, e.g. about 30 for
        // Run(0.5f); rounding can add one frame.
        for (float t = 0; t < seconds; t += 1 / 60f) StandIn.Player.Step(1 / 60f);
    }

    static RectTransform Ui(string name, Transform parent, float h = 0)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        // With h of 0 the rect stretches to its parent with a zero size delta; otherwise it keeps
        // the default anchors and is 100 wide and h high.
        if (h == 0) { rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; }
        rt.sizeDelta = new Vector2(h == 0 ? 0 : 100, h);
        return rt;
    }

    static T Add<T>(Component at, params object[] fields) where T : Component
    {
        var c = at.gameObject.AddComponent<T>();
        // fields alternate name and value, e.g. "_top", 400f, and each pair goes to Set.
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    [Fact] // job 14: the phrase in the current language with its font, else the default text; ChangeText
    public void TextControllerRules()
    {
        var fl = ScriptableObject.CreateInstance<FontLanguage>();
        fl.fLDictionary[LanguageLean.Language.English] = new FontLanguage.FL { mainFont = new Font("Main"), dialogTitleFont = new Font("Title") };
        // Putting it in DB's private static _fl supplies the English fonts whose names, Main and
        // Title, the asserts below expect.
        typeof(DB).GetField("_fl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, fl);
        Text title = null, plain = null;
        Load(() =>
        {
            var lean = new LanguageLean { currentType = LanguageLean.Type.Button };
            lean.button.login = LanguageLean.Button.Login.login_btn;
            title = Ui("Title", null, 50).gameObject.AddComponent<Text>();
            // Marked as a dialog title, this label takes the Title font along with the login
            // button's phrase.
            Add<TextController>(title, "languageLean", lean, "_defaultText", "Default", "_dialogTitle", true);
            // This lean names a page but no phrase, so the label falls back to its default text
            // and the main font.
            var none = new LanguageLean { currentPage = LanguageLean.Page.Menu };
            none.system.page = LanguageLean.Page.Menu;
            plain = Ui("Plain", null, 50).gameObject.AddComponent<Text>();
            Add<TextController>(plain, "languageLean", none, "_defaultText", "Default");
        });
        Assert.Equal(("Log In", "Title"), (title.text, title.font.name));
        Assert.Equal(("Default", "Main"), (plain.text, plain.font.name));
        var tc = plain.GetComponent<TextController>();
        tc.ChangeText("com_cancel");
        Assert.Equal("Cancel", plain.text);
        // An empty key restores the default text.
        tc.ChangeText("");
        Assert.Equal("Default", plain.text);
    }

    [Fact] // job 15
    public void AudioManagerPlaysFadesStops()
    {
        // instanse is static, so it is cleared to let the new manager take it.
        AudioManager.instanse = null;
        // The saved musicVol reaches the mixer; fxVol has no value saved here and ends at -40.
        PlayerPrefs.SetFloat("musicVol", -10f);
        var mixer = new AudioMixer("Mixer");
        AudioManager am = null;
        Load(() =>
        {
            var dic = new AudioManager.JDic();
            foreach (var (kind, clips) in new[] { (AudioManager.AudioType.UI, typeof(UI)), (AudioManager.AudioType.Sound, typeof(Sound)), (AudioManager.AudioType.Music, typeof(Music)) })
            {
                // Each audio type gets its own source and one clip per name in its enum, keyed by
                // that name, e.g. com_back.
                var c = dic[kind] = new AudioManager.AudioClass { audioSource = new GameObject(clips.Name).AddComponent<AudioSource>(), audioClipDic = new AudioManager.AudioClass.AudioClipClass() };
                foreach (var n in Enum.GetNames(clips)) c.audioClipDic[n] = AudioClip.Create(n, 44100, 1, 44100, false);
            }
            am = Add<AudioManager>(new GameObject("Audio").transform, "audioDic", dic, "audioMixer", mixer);
        });
        AudioSource ui = am.audioDic[AudioManager.AudioType.UI].audioSource, music = am.audioDic[AudioManager.AudioType.Music].audioSource;
        Assert.Same(am, AudioManager.instanse);
        Assert.True(mixer.GetFloat("musicVol", out float mv) && mv == -10f && mixer.GetFloat("fxVol", out float fv) && fv == -40f);
        // UI and Sound clips play as one-shots on their own source at the given volume.
        am.Play(UI.com_back, 0.5f);
        Assert.Equal((0.5f, "com_back"), (ui.volume, ui.lastOneShot.name));
        am.Play(Sound.soccer_kick, 0.3f);
        var sound = am.audioDic[AudioManager.AudioType.Sound].audioSource;
        Assert.Equal((0.3f, "soccer_kick"), (sound.volume, sound.lastOneShot.name));

        music.clip = am.audioDic[AudioManager.AudioType.Music].audioClipDic["mainmenu"];
        music.Play();
        // Changing the music crossfades: after 1 s the old clip is at about half volume, by 2.5 s
        // in_game plays still below full volume, and by 4.5 s it is at 1.
        am.Play(Music.in_game);
        Run(1f);
        Assert.Equal("mainmenu", music.clip.name);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Run(1.5f);
        Assert.True(music.clip.name == "in_game" && music.isPlaying && music.volume < 1f);
        Run(2f);
        Assert.Equal(1f, music.volume);

        ui.clip = music.clip;
        ui.Play();
        // Stop with a type halts only that source; Stop with no argument halts the UI source as
        // well.
        am.Stop(AudioManager.AudioType.Music);
        Assert.True(ui.isPlaying && !music.isPlaying);
        am.Stop();
        Assert.False(ui.isPlaying);
    }

    class Panel : NavPanel { }

    [Fact] // job 16: each effect, close, close all, reset root; the scalers and resizers
    public void NavControllerEffects()
    {
        NavController nav = null;
        RectTransform root = null, pool = null, a = null, list = null, bar = null, content = null;
        Load(() =>
        {
            var canvas = Ui("Canvas", null, 1); // a root canvas is the 1080 x 1920 screen
            // No prefabs are preloaded, so the panels opened by name come out of the pool.
            nav = Add<NavController>(canvas, "panelShrinkMode", NavController.PanelShrinkMode.ShrinkAllPanels, "preloadPanelPrefabs", new GameObject[0]);
            Add<NavCanvasScaler>(canvas);
            root = Ui("Root", canvas);
            pool = Ui("Pool", canvas);
            pool.gameObject.SetActive(false);
            foreach (var n in new[] { "A", "B", "C" }) Add<Panel>(Ui(n, pool));
            pool.Find("B").gameObject.AddComponent<CanvasGroup>(); // B's own
            a = (RectTransform)pool.Find("A");
            list = Ui("List", a);
            list.gameObject.AddComponent<VerticalLayoutGroup>();
            // Against a 3540 design height the layout is halved here: spacing 40 to 20, top 400 to
            // 200 and the item's 1200 to 600, as asserted below.
            Add<ResizeVertical>(list, "_defaultContentHeight", 3540f, "_defaultSpacing", 40f, "_top", 400f);
            Add<ResizeHeightInRatio>(Ui("Item", list), "_defaultContentHeight", 3540f, "_defaultHeight", 1200f);
            bar = Ui("Bar", a);
            Add<NavBarScaler>(bar, "position", NavBarScaler.Position.Top);
            content = Ui("Content", a);
            Add<RectTransformNavScaler>(content, "TopBarHeight", true);
            // The root panel and the pool are private fields, set by name once the panels exist.
            Set(nav, "m_RootPanel", Add<Panel>(root));
            Set(nav, "m_CachePanelPool", pool);
        });
        // P finds a panel under the controller first, then in the pool; Shown also needs it to be
        // the current panel.
        NavPanel P(string n) => (nav.transform.Find(n) ?? pool.Find(n)).GetComponent<NavPanel>();
        bool Shown(string n) => nav.transform.Find(n) != null && nav.IsNowPannel(P(n));
        bool Pooled(params string[] ns) => Array.TrueForAll(ns, n => pool.Find(n) != null);

        nav.OpenPanelAsFade("A");
        Run(0.1f);
        // Midway through the fade, A's added CanvasGroup is partly transparent; once the fade is
        // done the group is removed and the old root goes back to the pool.
        Assert.InRange(a.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Run(0.4f);
        Assert.True(Shown("A") && Pooled("Root") && a.GetComponent<CanvasGroup>() == null);
        Assert.Equal(150f, a.offsetMin.y); // above the bottom bar
        var layout = list.GetComponent<VerticalLayoutGroup>();
        Assert.Equal((20f, 200, 600f), (layout.spacing, layout.padding.top, list.GetChild(0).GetComponent<RectTransform>().sizeDelta.y));
        // The top bar is 150 high and centred at -75, and the content's top is pushed down by the
        // same 150.
        Assert.Equal((150f, -75f, -150f), (bar.sizeDelta.y, bar.anchoredPosition.y, content.offsetMax.y));

        nav.OpenPanelAsPopup("B");
        Run(0.5f);
        Assert.True(Shown("B") && a.parent == nav.transform); // the panel under a popup stays
        nav.OpenPanelAsModel("C"); // closes the popup first
        Run(0.6f);
        Assert.True(Shown("C") && Pooled("B"));
        nav.ClosePanel();
        Run(0.1f);
        Assert.True(P("C").rectTransform.anchoredPosition.y < -10f); // slides down
        Run(0.5f);
        Assert.True(Shown("A") && Pooled("C"));

        nav.OpenPanel("B");
        Run(0.1f);
        Assert.InRange(P("B").rectTransform.anchoredPosition.x, 10f, 1070f); // slides in from the right
        Run(0.5f);
        // CloseAllPanels returns to Root and pools both open panels.
        nav.CloseAllPanels();
        Run(1f);
        Assert.True(Shown("Root") && Pooled("A", "B"));

        nav.OpenPanel("A");
        Run(0.5f);
        // C replaces Root as the root, and both A and the old Root end up in the pool.
        nav.ResetRootPanel("C");
        Run(0.5f);
        nav.ClosePanel(); // nothing under the new root
        Run(0.5f);
        Assert.True(Shown("C") && Pooled("Root", "A"));

        // B's CanvasGroup was there from the start, so it is kept and must end at full alpha,
        // unlike the fade group that was removed from A.
        var own = P("B").GetComponent<CanvasGroup>();
        nav.OpenPanel("B"); // its own group, faded out as B slid away before, fades in again
        Run(0.5f);
        Assert.True(Shown("B") && own.alpha == 1f);
        nav.OpenPanel("A");
        Run(0.5f);
        nav.ClosePanel(); // B, faded out under A, fades in again
        Run(0.5f);
        Assert.True(Shown("B") && own.alpha == 1f);
        nav.OpenPanel("Nope"); // no such panel: B stays and going back still works
        Run(0.1f);
        nav.ClosePanel();
        Run(0.5f);
        Assert.True(Shown("C") && Pooled("B"));

        foreach (var n in new[] { "A", "B" }) { nav.OpenPanel(n); Run(0.5f); }
        nav.ClosePanel(); // back twice at once: one panel after the other
        nav.ClosePanel();
        Run(1f);
        // A closed panel no longer accepts raycasts.
        Assert.True(Shown("C") && Pooled("A", "B") && !P("A").IsRaycastLocationValid(Vector2.zero, null));
        foreach (var n in new[] { "A", "B" }) { nav.OpenPanel(n); Run(0.5f); }
        nav.ResetRootPanel("Root"); // both panels above the old root close
        Run(1f);
        nav.ClosePanel();
        Run(0.5f);
        Assert.True(Shown("Root") && Pooled("A", "B", "C"));
    }

    [Fact] // job 16: a tab loads its scene additively and unloads the last; a persistent tab is only hidden
    public void TabGroupScenes()
    {
        // currentTab is static, so it is cleared before the group is built.
        NavTabGroup.currentTab = null;
        // Each tab scene holds two root objects: one named after the tab and one with an
        // underscore prefix.
        foreach (var n in new[] { "TabA", "TabB" }) StandIn.Scenes.Register(n, () => { new GameObject(n); new GameObject("_" + n); });
        Toggle ta = null, tb = null;
        Load(() =>
        {
            var group = new GameObject("Tabs").AddComponent<NavTabGroup>();
            group.GetComponent<ToggleGroup>().allowSwitchOff = true;
            Toggle Item(string view, bool keep)
            {
                var t = Ui(view, group.transform, 10).gameObject.AddComponent<Toggle>();
                t.group = group.GetComponent<ToggleGroup>();
                Add<NavTabItem>(t, "view", view, "persistence", keep, "group", group);
                return t;
            }
            ta = Item("TabA", false);
            tb = Item("TabB", true);
        });
        Scene S(string n) => SceneManager.GetSceneByName(n);
        ta.isOn = true;
        Run(0.5f);
        Assert.True(S("TabA").isLoaded);
        tb.isOn = true;
        Run(0.5f);
        // TabA is not persistent, so switching away unloads its scene.
        Assert.True(S("TabB").isLoaded && !S("TabA").isLoaded);
        var page = S("TabB").GetRootGameObjects();
        ta.isOn = true;
        Run(0.5f);
        // The persistent TabB stays loaded when left: its first root object is hidden and the
        // second stays active.
        Assert.True(S("TabA").isLoaded && S("TabB").isLoaded && !page[0].activeSelf && page[1].activeSelf);
        tb.isOn = true;
        Run(0.5f);
        // Going back shows the same objects again rather than a new load, and TabA is unloaded.
        Assert.True(page[0].activeSelf && page[0] == S("TabB").GetRootGameObjects()[0] && !S("TabA").isLoaded);
        ta.isOn = true; // and back again before the switch is done: only the last tab stays
        Run(0.05f);
        tb.isOn = true;
        Run(0.5f);
        Assert.True(page[0].activeSelf && !S("TabA").isLoaded);
    }

    class Rows : ITableViewDataSource
    {
        public int N;
        public int GetNumberOfRows() => N;
    }

    [Fact] // job 16: TableView fills its cells from the data source handed in and recycles them as it scrolls
    public void TableViewRecycles()
    {
        TableView table = null;
        RectTransform content = null;
        Load(() =>
        {
            // The table is 300 high and each cell 100, so about three rows fit the view.
            var rt = Ui("Table", null, 300);
            content = Ui("Content", rt, 1);
            var cell = StandIn.Prefabs.Template(() => Ui("Cell", null, 100).gameObject.AddComponent<Text>().gameObject);
            table = Add<TableView>(rt, "m_cellPrefab", cell.transform, "m_scrollContent", content);
            table.onRowItemIndexChanged.AddListener((i, go) => go.GetComponent<Text>().text = "" + i);
            table.DataSource = new Rows { N = 3 }; // before its Start: the cells are filled once they are made
        });
        string Cells() => string.Join(",", Array.ConvertAll(content.GetComponentsInChildren<Text>(), t => t.name + "=" + t.text));
        Run(0.2f);
        Assert.Equal("0=0,1=1,2=2", Cells());
        table.DataSource = new Rows { N = 8 };
        Run(0.2f);
        // Eight rows make the content 8 x 100 = 800 high, but only five cells are made and reused.
        Assert.Equal(("0=0,1=1,2=2,3=3,4=4", 800f), (Cells(), content.sizeDelta.y));
        content.anchoredPosition = new Vector2(0, 250); // scrolled down two and a half rows
        // The scroll handler is called by hand with the new position.
        table.GetComponent<ScrollRect>().onValueChanged.Invoke(content.anchoredPosition);
        Run(0.05f);
        // Scrolled by 250, row 0 is out of view, so cell 0 is reused for row 5 at y = -5 x 100 =
        // -500, while cells 1 to 4 keep rows 1 to 4.
        Assert.Equal(("0=5,1=1,2=2,3=3,4=4", -500f), (Cells(), content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y));
    }
}
