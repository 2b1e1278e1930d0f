using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    // ---- through the program ----

    [Fact] // job 14: labels and dialogs show their phrases
    public void PhrasesOnScreen()
    {
        using var server = new Server();
        using var game = new Game(server);
        Assert.Contains("LoginPannel/Login/Text [Text] \"Log In\"", game.WaitScreen("Register"));
        game.Run("type LoginPannel/ID someone12");
        game.Run("type LoginPannel/Password wrongpass1");
        game.Run("click LoginPannel/Login");
        var s = game.WaitScreen("Wrong Password");
        Assert.Contains("DialogBox/Close/Text [Text] \"OK\"", s);
    }

    [Fact] // job 16: a panel slides in, the back button and Escape close it, Escape on the root quits
    public void PanelsBackAndEscape()
    {
        using var server = new Server();
        using var game = new Game(server);
        game.WaitScreen("LoginPannel/Register");
        for (int i = 0; i < 2; i++)
        {
            game.Run("click LoginPannel/Register");
            game.Run("wait 0.6");
            var s = game.Screen();
            Assert.Contains("RegisterPannel/NavBar/Back [Button] enabled", s);
            Assert.DoesNotContain("LoginPannel", s);
            game.Run(i == 0 ? "click RegisterPannel/NavBar/Back" : "key Escape");
            game.Run("wait 0.6");
            s = game.Screen();
            Assert.DoesNotContain("RegisterPannel", s);
            Assert.Contains("LoginPannel/Register [Button] enabled", s);
        }
        Assert.Contains("Application.Quit", game.Run("key Escape"));
    }

    // ---- in the test process, scenes built here ----

    static void Load(Action build)
    {
        StandIn.Scenes.Register("Parts", build);
        SceneManager.LoadScene("Parts");
        Run(0.05f);
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f) StandIn.Player.Step(1 / 60f);
    }

    static RectTransform Ui(string name, Transform parent, float w = 0, float h = 0)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        if (w == 0) { rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; }
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static T Add<T>(Component at, params object[] fields) where T : Component
    {
        var c = at.gameObject.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) StandIn.Inspector.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    [Fact] // job 14: phrase in the current language and its font, default text, ChangeText
    public void TextControllerRules()
    {
        var fl = ScriptableObject.CreateInstance<FontLanguage>();
        fl.fLDictionary[LanguageLean.Language.English] = new FontLanguage.FL { mainFont = new Font("Main"), dialogTitleFont = new Font("Title") };
        typeof(DB).GetField("_fl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, fl);
        Text title = null, plain = null;
        Load(() =>
        {
            var root = Ui("Root", null, 100, 100);
            title = Ui("Title", root).gameObject.AddComponent<Text>();
            var lean = new LanguageLean { currentType = LanguageLean.Type.Button, currentPage = LanguageLean.Page.Login };
            lean.button.login = LanguageLean.Button.Login.login_btn;
            Add<TextController>(title, "languageLean", lean, "_defaultText", "Default", "_dialogTitle", true);
            plain = Ui("Plain", root).gameObject.AddComponent<Text>();
            Add<TextController>(plain, "_defaultText", "Default");
        });
        Assert.Equal(("Log In", "Title"), (title.text, title.font.name));
        Assert.Equal(("Default", "Main"), (plain.text, plain.font.name));
        var tc = plain.GetComponent<TextController>();
        tc.ChangeText("com_cancel");
        Assert.Equal("Cancel", plain.text);
        tc.ChangeText("");
        Assert.Equal("Default", plain.text);
    }

    [Fact] // job 15
    public void AudioManagerPlaysFadesStops()
    {
        AudioManager.instanse = null;
        PlayerPrefs.SetFloat("musicVol", -10f);
        var mixer = new AudioMixer("Mixer");
        AudioManager am = null;
        AudioSource ui = null, music = null;
        Load(() =>
        {
            var go = new GameObject("Audio");
            AudioManager.AudioClass Source(Type clips)
            {
                var c = new AudioManager.AudioClass { audioSource = new GameObject(clips.Name).AddComponent<AudioSource>(), audioClipDic = new AudioManager.AudioClass.AudioClipClass() };
                foreach (var n in Enum.GetNames(clips)) c.audioClipDic[n] = AudioClip.Create(n, 44100, 1, 44100, false);
                return c;
            }
            var dic = new AudioManager.JDic { { AudioManager.AudioType.UI, Source(typeof(UI)) }, { AudioManager.AudioType.Sound, Source(typeof(Sound)) }, { AudioManager.AudioType.Music, Source(typeof(Music)) } };
            am = Add<AudioManager>(go.transform, "audioDic", dic, "audioMixer", mixer);
            ui = dic[AudioManager.AudioType.UI].audioSource;
            music = dic[AudioManager.AudioType.Music].audioSource;
        });
        Assert.Same(am, AudioManager.instanse);
        Assert.True(mixer.GetFloat("musicVol", out float mv) && mv == -10f && mixer.GetFloat("fxVol", out float fv) && fv == -40f);
        am.Play(UI.com_back, 0.5f);
        Assert.Equal((0.5f, "com_back"), (ui.volume, ui.lastOneShot.name));
        am.Play(Sound.soccer_kick, 0.3f);
        Assert.Equal("soccer_kick", am.audioDic[AudioManager.AudioType.Sound].audioSource.lastOneShot.name);

        music.clip = am.audioDic[AudioManager.AudioType.Music].audioClipDic["mainmenu"];
        music.Play();
        am.Play(Music.in_game);
        Run(1f);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Assert.Equal("mainmenu", music.clip.name);
        Run(1.5f);
        Assert.Equal("in_game", music.clip.name);
        Assert.True(music.isPlaying && music.volume < 1f);
        Run(2f);
        Assert.Equal(1f, music.volume);

        ui.clip = music.clip;
        ui.Play();
        am.Stop(AudioManager.AudioType.Music);
        Assert.True(ui.isPlaying && !music.isPlaying);
        am.Stop();
        Assert.False(ui.isPlaying);
    }

    class Panel : NavPanel { }

    [Fact] // job 16: every effect, close, close all, reset root, Resize of the resizers, the bar scalers
    public void NavControllerEffects()
    {
        NavController nav = null;
        RectTransform root = null, pool = null, a = null, list = null, bar = null, content = null;
        Load(() =>
        {
            var canvas = Ui("Canvas", null, 1080, 960);
            nav = Add<NavController>(canvas);
            Add<NavCanvasScaler>(canvas);
            root = Ui("Root", canvas);
            Add<Panel>(root);
            pool = Ui("Pool", canvas);
            pool.gameObject.SetActive(false);
            foreach (var n in new[] { "A", "B", "C" }) Add<Panel>(Ui(n, pool));
            a = (RectTransform)pool.Find("A");
            list = Ui("List", a);
            list.gameObject.AddComponent<VerticalLayoutGroup>();
            Add<ResizeVertical>(list, "_defaultContentHeight", 1920f, "_defaultSpacing", 40f, "_top", 400f);
            var item = Ui("Item", list);
            Add<ResizeHeightInRatio>(item, "_defaultContentHeight", 1920f, "_defaultHeight", 1200f);
            bar = Ui("Bar", a);
            Add<NavBarScaler>(bar, "position", NavBarScaler.Position.Top);
            content = Ui("Content", a);
            Add<RectTransformNavScaler>(content, "TopBarHeight", true);
            StandIn.Inspector.Set(nav, "m_RootPanel", root.GetComponent<Panel>());
            StandIn.Inspector.Set(nav, "m_CachePanelPool", pool);
            StandIn.Inspector.Set(nav, "panelShrinkMode", NavController.PanelShrinkMode.ShrinkAllPanels);
            nav.preloadPanelPrefabs = new GameObject[0];
        });
        NavPanel P(string n) => (nav.transform.Find(n) ?? pool.Find(n)).GetComponent<NavPanel>();
        bool Shown(string n) => nav.transform.Find(n) != null && nav.IsNowPannel(P(n));

        nav.OpenPanelAsFade("A");
        Run(0.1f);
        Assert.InRange(a.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Run(0.4f);
        Assert.True(Shown("A") && root.parent == pool && a.GetComponent<CanvasGroup>() == null);
        Assert.Equal(150f, a.offsetMin.y); // the bottom bar, panels shrunk
        Assert.Equal((20f, 200), (list.GetComponent<VerticalLayoutGroup>().spacing, list.GetComponent<VerticalLayoutGroup>().padding.top));
        Assert.Equal(600f, list.Find("Item").GetComponent<RectTransform>().sizeDelta.y);
        Assert.Equal((150f, -75f), (bar.sizeDelta.y, bar.anchoredPosition.y));
        Assert.Equal(-150f, content.offsetMax.y);

        nav.OpenPanelAsPopup("B");
        Run(0.5f);
        Assert.True(Shown("B") && a.parent == nav.transform); // a popup leaves the panel under it in place
        nav.OpenPanelAsModel("C"); // closes the popup first
        Run(0.4f);
        Assert.True(Shown("C") && P("B").transform.parent == pool);
        nav.ClosePanel();
        Run(0.1f);
        Assert.True(P("C").rectTransform.anchoredPosition.y < -10f); // slides down
        Run(0.5f);
        Assert.True(Shown("A") && P("C").transform.parent == pool);

        nav.OpenPanel("B");
        Run(0.1f);
        Assert.InRange(P("B").rectTransform.anchoredPosition.x, 10f, 1070f); // slides in from the right
        Run(0.5f);
        nav.CloseAllPanels();
        Run(1f);
        Assert.True(Shown("Root") && a.parent == pool && P("B").transform.parent == pool);

        nav.OpenPanel("A");
        Run(0.5f);
        nav.ResetRootPanel("C");
        Run(0.5f);
        Assert.True(Shown("C") && root.parent == pool && a.parent == pool);
        nav.ClosePanel(); // nothing under the root
        Run(0.5f);
        Assert.True(Shown("C"));
    }

    [Fact] // job 16: tabs load their scenes additively; a persistent tab is only hidden
    public void TabGroupScenes()
    {
        NavTabGroup.currentTab = null;
        foreach (var n in new[] { "TabA", "TabB" }) StandIn.Scenes.Register(n, () => { new GameObject(n + "Page"); new GameObject("_" + n); });
        Toggle ta = null, tb = null;
        Load(() =>
        {
            var group = new GameObject("Tabs").AddComponent<NavTabGroup>();
            Toggle Item(string view, bool keep)
            {
                var t = Ui(view, group.transform, 10, 10).gameObject.AddComponent<Toggle>();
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
        Assert.True(S("TabB").isLoaded && !S("TabA").isLoaded);
        var page = S("TabB").GetRootGameObjects()[0];
        ta.isOn = true;
        Run(0.5f);
        Assert.True(S("TabA").isLoaded && S("TabB").isLoaded && !page.activeSelf && S("TabB").GetRootGameObjects()[1].activeSelf);
        tb.isOn = true;
        Run(0.5f);
        Assert.True(page.activeSelf && page == S("TabB").GetRootGameObjects()[0] && !S("TabA").isLoaded);
    }

    class Rows : ITableViewDataSource
    {
        public int N;
        public int GetNumberOfRows() => N;
    }

    [Fact] // job 16: TableView fills its cells from a data source and recycles them as it scrolls
    public void TableViewRecycles()
    {
        TableView table = null;
        RectTransform content = null;
        Load(() =>
        {
            var rt = Ui("Table", null, 100, 300);
            content = Ui("Content", rt, 100, 0);
            var cell = StandIn.Prefabs.Template(() =>
            {
                var c = Ui("Cell", null, 100, 100);
                c.gameObject.AddComponent<Text>();
                return c.gameObject;
            });
            table = Add<TableView>(rt, "m_cellPrefab", cell.transform, "m_scrollContent", content);
            table.onRowItemIndexChanged.AddListener((i, go) => go.GetComponent<Text>().text = "row" + i);
        });
        string Cells() => string.Join(",", Array.ConvertAll(content.GetComponentsInChildren<Text>(), t => t.name + "=" + t.text));
        table.DataSource = new Rows { N = 3 };
        Run(0.2f);
        Assert.Equal("0=row0,1=row1,2=row2", Cells());
        table.DataSource = new Rows { N = 8 };
        Run(0.2f);
        Assert.Equal("0=row0,1=row1,2=row2,3=row3,4=row4", Cells());
        Assert.Equal(800f, content.sizeDelta.y);
        content.anchoredPosition = new Vector2(0, 250);
        table.GetComponent<ScrollRect>().onValueChanged.Invoke(content.anchoredPosition);
        Run(0.05f);
        Assert.Equal("0=row5,1=row1,2=row2,3=row3,4=row4", Cells());
        Assert.Equal(-500f, content.Find("0").GetComponent<RectTransform>().anchoredPosition.y);
    }
}
