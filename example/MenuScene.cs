// The host's part: builds the Menu scene (main menu, lobby, room creation, game room and profile panels).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Parts = Build;

/// <summary>
/// Builds every object of the Menu scene in code. It caches a few shared assets in static fields,
/// each created on first use and reused by every later object that needs it: the room cell
/// template, the blank sprite, the font, and the avatar mesh and material.
/// </summary>
static class MenuScene
{
    // The RoomCell prefab: a template in no scene, made once and instantiated by GameListScrollController.
    static GameObject _roomCell;

    // Blank placeholder art.
    static Sprite _blankSprite;
    /// <summary>
    /// Created on the first call to Font(). It is shared by the TextMesh name labels and by every
    /// UI Text that Art finds without a font.
    /// </summary>
    static Font _font;
    /// <summary>
    /// Created together with _avatarMaterial inside Model, so the null check on the mesh alone
    /// decides whether both exist.
    /// </summary>
    static Mesh _avatarMesh;
    static Material _avatarMaterial;

    /// <summary>
    /// The order of steps matters. The four pooled panels must exist before NavController is given
    /// the pool. Art runs only after every panel is built, so its search also reaches the inactive
    /// pool. The EventSystem with its input module is what lets the UI buttons, toggles and inputs
    /// receive clicks.
    /// </summary>
    public static void Build()
    {
        var camera = Parts.Go("Main Camera");
        // The MainCamera tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0, 1, -10);

        var canvas = Parts.Canvas("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Parts.Add<NavCanvasScaler>(canvas.gameObject);
        // NavController sits on the canvas itself, beside the scaler, and both outlive every
        // panel.
        var nav = Parts.Add<NavController>(canvas.gameObject);

        var menu = MainMenu(canvas.transform);

        // The cache pool, inactive: NavController looks the panels up in it by name.
        var pool = Parts.Ui("CachePanelPool", canvas.transform, false);
        GameList(pool.transform);
        RoomCreate(pool.transform);
        GameRoom(pool.transform);
        Profile(pool.transform);

        // Pairs of field name and value. The root panel is the menu built above. An empty array
        // means no panel prefabs are preloaded.
        Parts.Set(nav,
            "m_RootPanel", menu,
            "m_CachePanelPool", pool.transform,
            "panelShrinkMode", NavController.PanelShrinkMode.None,
            "preloadPanelPrefabs", new GameObject[0]);

        // Run on the canvas, this covers the menu and all four pooled panels. The RoomCell
        // template lives under no canvas and gets its own Art call.
        Art(canvas.gameObject);

        var events = Parts.Go("EventSystem");
        events.AddComponent<EventSystem>();
        events.AddComponent<StandaloneInputModule>();
    }

    // ---- MainMenuPannel: the root panel ----

    static MainMenuPannel MainMenu(Transform canvas)
    {
        var go = Parts.Ui("MainMenuPannel", canvas);
        Parts.Image(go.transform, "Background");
        // The main menu has no top bar, so its content is offset only by the status bar.
        var content = Content(go.transform, false);
        Label(content, "Title", "Soccer Kick", LanguageLean.System.Login.logo);

        var buttons = Parts.Ui("Buttons", content);
        buttons.AddComponent<VerticalLayoutGroup>().spacing = 40;
        // The spacing given here (40) is the same value set on the layout group just above.
        Parts.Add<ResizeVertical>(buttons,
            "_defaultContentHeight", 1920f,
            "_defaultSpacing", 40f,
            "_top", 400f);

        var practice = Button(buttons.transform, "PracticeBtn", "Practice", LanguageLean.Button.Menu.menu_01btn);
        var lobby = Button(buttons.transform, "GameListBtn", "Lobby", LanguageLean.Button.Menu.menu_02btn);
        var profile = Button(buttons.transform, "ProfileBtn", "Profile", LanguageLean.Button.Menu.menu_03btn);
        var forum = Button(buttons.transform, "ForumBtn", "Forum", LanguageLean.Button.Menu.menu_04btn);

        // Practice and Forum are handed to the panel directly. Lobby and Profile go through
        // buttonOpens, whose destination strings must equal the GameObject names given in GameList
        // and Profile, because the panels are looked up in the pool by name.
        var panel = go.AddComponent<MainMenuPannel>();
        panel.practiceBtn = practice;
        panel.forumBtn = forum;
        panel.buttonOpens = new List<MainMenuPannel.ButtonOpen>
        {
            Opener(lobby, "GameListPannel"),
            Opener(profile, "ProfilePannel"),
        };
        return panel;
    }

    /// <summary>
    /// Builds one button-to-panel entry, setting its button and destination fields by name.
    /// </summary>
    static MainMenuPannel.ButtonOpen Opener(Button button, string destination)
    {
        var open = new MainMenuPannel.ButtonOpen();
        Parts.Set(open, "button", button, "destination", destination);
        return open;
    }

    // ---- GameListPannel: the lobby ----

    static void GameList(Transform pool)
    {
        var go = Parts.Ui("GameListPannel", pool);
        Parts.Image(go.transform, "Background");
        // Unlike most panels, the lobby gives its back button a phrase of its own instead of the
        // common back phrase.
        var navBar = Bar(go.transform, "Rooms", LanguageLean.System.GameList.gamelist_title, LanguageLean.Button.GameList.gamelist_backbtn);
        var content = Content(go.transform, true);

        // The bet category: L, M or H, one on at a time (GameListPannel writes the bets on the labels).
        var types = Parts.Ui("RoomTypes", content);
        Label(types.transform, "Title", "Bet", LanguageLean.System.GameList.gamelist_roomtype);
        var typeGroup = types.AddComponent<ToggleGroup>();
        // ToggleL starts on (the trailing true), in line with _currentPrice starting at ROOMTYPE.L
        // below. The group keeps at most one of the three on.
        var toggleL = Parts.Toggle(types.transform, "ToggleL", "L", typeGroup, true);
        var toggleM = Parts.Toggle(types.transform, "ToggleM", "M", typeGroup);
        var toggleH = Parts.Toggle(types.transform, "ToggleH", "H", typeGroup);

        // Search by room number, with a button that clears the input beside it.
        var search = Parts.Ui("Search", content);
        var searchInput = Input(search.transform, "SearchInput", "Room number", InputField.ContentType.Standard, LanguageLean.System.GameList.gamelist_search);
        var clear = Parts.Button(search.transform, "ClearBtn", "X");
        // InputFiledClear goes on the clear button itself, beside the search input.
        clear.gameObject.AddComponent<InputFiledClear>();

        // The room list, and the loading page shown instead of it until the lobby answers.
        var list = Parts.Ui("RoomList", content);
        list.AddComponent<Image>();
        // The list keeps a height of 1200 against a reference content height of 1920.
        Parts.Add<ResizeHeightInRatio>(list,
            "_defaultContentHeight", 1920f,
            "_defaultHeight", 1200f);
        var scroll = list.AddComponent<ScrollRect>();
        // Rooms scroll vertically only.
        scroll.horizontal = false;
        var viewport = Parts.Ui("Viewport", list.transform);
        var listContent = Parts.Ui("Content", viewport.transform);
        listContent.AddComponent<VerticalLayoutGroup>().spacing = 10;
        // ScrollRect moves this RectTransform. Without it the viewport would not scroll.
        scroll.content = (RectTransform)listContent.transform;
        // Created inactive inside the list content and handed to the controller as _emptyForSort.
        var emptyForSort = Parts.Ui("EmptyForSort", listContent.transform, false);

        // Built after the list, so it is a later sibling and draws above the list when both are
        // active.
        var loading = Loading(content);

        var random = Button(content, "RandomBtn", "Random Join", LanguageLean.Button.GameList.gamelist_randombtn);
        // Random Join starts hidden. The controller receives its GameObject and so can show it.
        random.gameObject.SetActive(false);
        var create = Button(content, "CreateRoomBtn", "New Room", LanguageLean.Button.GameList.gamelist_newroombtn);

        // RoomCellPrefab() is called here, so the template is built the first time the lobby is
        // built. The controller is told to pre-generate 20 cells.
        var controller = Parts.Add<GameListScrollController>(list,
            "_content", listContent.transform,
            "_rawPrefab", RoomCellPrefab(),
            "_random", random.gameObject,
            "_emptyForSort", emptyForSort,
            "_preGenerateAmount", 20);

        // The password box of a private room.
        var pwdDialog = Parts.Ui("PwdDialog", go.transform, false);
        // The password dialog hangs from the panel root rather than the content and is created
        // last among them, so its Mask covers the whole panel while the dialog is active.
        Parts.Image(pwdDialog.transform, "Mask");
        var box = Parts.Ui("Box", pwdDialog.transform);
        box.AddComponent<Image>();
        Label(box.transform, "Title", "Private Room", LanguageLean.System.GameList.gamelist_privacy);
        var pwdInput = Input(box.transform, "PwdInput", "Password", InputField.ContentType.Password, LanguageLean.System.GameList.gamelist_pwd);
        var pwdConfirm = Button(box.transform, "ConfirmBtn", "Join", LanguageLean.Button.GameList.gamelist_joinbtn);
        var pwdClose = Button(box.transform, "CloseBtn", "Cancel", LanguageLean.Button.GameList.cancel_btn);

        Parts.Add<GameListPannel>(go,
            "navBar", navBar,
            "_devOrNot", false,
            "_controller", controller,
            "_loadingPage", loading,
            "_content", list,
            "_searchInput", searchInput,
            "_createRoom", create,
            "_pwdDialog", pwdDialog,
            "_pwdConfirm", pwdConfirm,
            "_pwdClose", pwdClose,
            "_pwdInput", pwdInput,
            "_toggleL", toggleL,
            "_toggleM", toggleM,
            "_toggleH", toggleH,
            "_currentPrice", Definition.ROOMTYPE.L);
    }

    /// <summary>
    /// Returns the RoomCell template, built by the given function only while _roomCell is null.
    /// Unity's null check also treats a destroyed template as null, so the template would be
    /// rebuilt.
    /// </summary>
    static GameObject RoomCellPrefab()
    {
        if (_roomCell == null)
        {
            _roomCell = StandIn.Prefabs.Template(() =>
            {
                var go = new GameObject("RoomCell", typeof(RectTransform));
                go.AddComponent<Image>();
                var button = go.AddComponent<Button>();
                var roomId = Parts.Text(go.transform, "RoomID");
                var money = Parts.Text(go.transform, "Money");
                var people = Parts.Text(go.transform, "People");
                Parts.Add<RoomCell>(go,
                    "_roomIDText", roomId,
                    "_money", money,
                    "_people", people,
                    "_button", button);
                // The template is under no canvas, so Build's Art call never reaches it.
                Art(go);
                return go;
            });
        }
        return _roomCell;
    }

    /// <summary>
    /// Eight dots, Dot0 to Dot7, handed to LoadingAnimate in creation order together with an opaque
    /// dark grey start colour.
    /// </summary>
    static GameObject Loading(Transform parent)
    {
        var loading = Parts.Ui("Loading", parent);
        var images = new List<Image>();
        for (int i = 0; i < 8; i++)
            images.Add(Parts.Image(loading.transform, "Dot" + i));
        var animate = loading.AddComponent<LoadingAnimate>();
        animate.images = images;
        animate.fromColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        return loading;
    }

    // ---- RoomCreatePannel ----

    static void RoomCreate(Transform pool)
    {
        var go = Parts.Ui("RoomCreatePannel", pool);
        Parts.Image(go.transform, "Background");
        var navBar = Bar(go.transform, "New Room", LanguageLean.System.GameCreate.gamecreate_title);
        var content = Content(go.transform, true);

        var form = Parts.Ui("Form", content);
        form.AddComponent<VerticalLayoutGroup>().spacing = 30;
        // The same resize settings as the main menu, but starting at a top offset of 60 with 30
        // spacing.
        Parts.Add<ResizeVertical>(form,
            "_defaultContentHeight", 1920f,
            "_defaultSpacing", 30f,
            "_top", 60f);

        // Public or private room.
        var properties = Parts.Ui("Property", form.transform);
        Label(properties.transform, "Title", "Room", LanguageLean.System.GameCreate.gamecreate_category);
        var propertyGroup = properties.AddComponent<ToggleGroup>();
        var publicToggle = Parts.Toggle(properties.transform, "PublicToggle", "Public", propertyGroup, true);
        // Parts.Toggle gives the label its default text. Say then attaches the phrase to that
        // Text, and the true argument also finds a Text on an inactive child.
        Say(publicToggle.GetComponentInChildren<Text>(true), "Public", LanguageLean.Button.GameCreate.gamecreate_publicbtn);
        var privacyToggle = Parts.Toggle(properties.transform, "PrivacyToggle", "Private", propertyGroup);
        Say(privacyToggle.GetComponentInChildren<Text>(true), "Private", LanguageLean.Button.GameCreate.gamecreate_privacybtn);

        // The bet: a category for a public room (the toggles' group), a custom amount for a private one.
        var bet = Parts.Ui("Bet", form.transform);
        Label(bet.transform, "Title", "Bet", LanguageLean.System.GameCreate.gamecreate_bet);
        var bets = Parts.Ui("BetToggles", bet.transform);
        var betGroup = bets.AddComponent<ToggleGroup>();
        // L is on by default, as in the lobby.
        var low = Parts.Toggle(bets.transform, "BetL", "L", betGroup, true);
        var medium = Parts.Toggle(bets.transform, "BetM", "M", betGroup);
        var high = Parts.Toggle(bets.transform, "BetH", "H", betGroup);
        // The null phrase makes Say do nothing, so this placeholder stays empty. The field starts
        // hidden.
        var betInput = Input(bet.transform, "BetInput", "", InputField.ContentType.IntegerNumber, null);
        betInput.gameObject.SetActive(false);

        // The password, shown only for a private room.
        var privacy = Parts.Ui("PrivacyGroup", form.transform);
        // The group is hidden with alpha 0, no interaction and no raycasts, instead of
        // SetActive(false). An inactive child would be dropped by the form's VerticalLayoutGroup,
        // which would shift the rows below it when the password appears.
        var privacyGroup = privacy.AddComponent<CanvasGroup>();
        privacyGroup.alpha = 0;
        privacyGroup.interactable = false;
        privacyGroup.blocksRaycasts = false;
        // Say attaches the translated phrase to the title. The default English text states the
        // four-character minimum, but nothing here enforces it.
        Label(privacy.transform, "Title", "Password (4 or more characters)", LanguageLean.System.GameCreate.gamecreate_password);
        var pwdInput = Input(privacy.transform, "PwdInput", "", InputField.ContentType.Password, null);

        var createBtn = Button(content, "CreateBtn", "Create", LanguageLean.Button.GameCreate.gamecreate_confirmbtn);

        Parts.Add<RoomCreatePannel>(go,
            "navBar", navBar,
            "_devOrNot", false,
            "_betLowToggle", low,
            "_betMediumToggle", medium,
            "_betHighToggle", high,
            "_publicToggle", publicToggle,
            "_privacyToggle", privacyToggle,
            "_privacyGroup", privacyGroup,
            "_betInput", betInput,
            "_pwdInput", pwdInput,
            "_createBtn", createBtn);
    }

    // ---- GameRoomPannel: the room with its five seats ----

    static void GameRoom(Transform pool)
    {
        var go = Parts.Ui("GameRoomPannel", pool);
        Parts.Image(go.transform, "Background");
        // With a null title phrase the title stays plain "Room". The back button falls back to the
        // common back phrase.
        var navBar = Bar(go.transform, "Room", null);
        var content = Content(go.transform, true);

        var info = Parts.Ui("Info", content);
        Parts.Text(info.transform, "RoomLabel", "Room");
        var roomId = Parts.Text(info.transform, "RoomID");
        Parts.Text(info.transform, "PeopleLabel", "Players");
        var people = Parts.Text(info.transform, "People");
        Parts.Text(info.transform, "BetLabel", "Pot");
        var betAmount = Parts.Text(info.transform, "BetAmount");
        var reciprocal = Parts.Text(content, "Reciprocal");

        // The seats: 3D models under the avatar root, which slides in and out with the panel.
        var avator = Parts.Go("Avator", go.transform);
        // Both the game room and the profile place their avatar root at local x = 16.
        avator.transform.localPosition = new Vector3(16, 0, 0);
        // Both nested types are non-public and are reached by name. If either name stops matching,
        // GetNestedType returns null and Activator.CreateInstance throws.
        var cellType = typeof(GameRoomPannel).GetNestedType("GameRoomPlayerCell", BindingFlags.NonPublic);
        var cellsType = typeof(GameRoomPannel).GetNestedType("PlayerReady", BindingFlags.NonPublic);
        // The true argument permits a non-public constructor. The seat table is used only through
        // IDictionary, keyed by PlayerSit.
        var cells = (IDictionary)Activator.CreateInstance(cellsType, true);
        foreach (PlayerSit sit in Enum.GetValues(typeof(PlayerSit)))
        {
            // x = ((int)sit − 2) × 2.5. For example, seat values 0 to 4 give x = −5, −2.5, 0, 2.5
            // and 5, which centres the row on seat 2.
            var model = Model(avator.transform, sit.ToString(), new Vector3(((int)sit - 2) * 2.5f, 0, 0));
            model.SetActive(false);
            var ready = Parts.Go("Ready", model.transform); // a TextMesh makes its own mesh: no MeshFilter beside it
            ready.transform.localPosition = new Vector3(0, 2.5f, 0);
            // The floating Ready text sits 2.5 units above the model and starts hidden.
            ready.AddComponent<TextMesh>().text = "Ready";
            ready.SetActive(false);
            var name = Parts.Go("Name", model.transform);
            name.transform.localPosition = new Vector3(0, -0.5f, 0);
            var idLabel = name.AddComponent<TextMesh>();
            // Art only touches UI Text, so this TextMesh is given the shared font here.
            idLabel.font = Font();
            var cell = Activator.CreateInstance(cellType, true);
            // The cell's type is non-public, so its model, ready and idLabel fields are set by
            // name.
            Parts.Set(cell, "model", model, "ready", ready, "idLabel", idLabel);
            cells.Add(sit, cell);
        }

        var buttons = Parts.Ui("Buttons", content);
        var startBtn = Button(buttons.transform, "StartBtn", "Start", LanguageLean.Button.GameRoom.gameroom_gamestartbtn);
        // Start and Ready each get a ButtonStyleController.
        startBtn.gameObject.AddComponent<ButtonStyleController>();
        var readyBtn = Button(buttons.transform, "ReadyBtn", "Ready", LanguageLean.Button.GameRoom.gameroom_readybtn);
        readyBtn.gameObject.AddComponent<ButtonStyleController>();

        Parts.Add<GameRoomPannel>(go,
            "navBar", navBar,
            "_devOrNot", false,
            "_roomIDText", roomId,
            "_peopleAmountText", people,
            "_BetAmountText", betAmount,
            "_reciprocalText", reciprocal,
            "_startBtn", startBtn,
            "_readyBtn", readyBtn,
            "_avator", avator.transform,
            "_playerCells", cells);
    }

    // ---- ProfilePannel, with the level dialog ----

    static void Profile(Transform pool)
    {
        var go = Parts.Ui("ProfilePannel", pool);
        Parts.Image(go.transform, "Background");
        var navBar = Bar(go.transform, "Profile", LanguageLean.System.Profile.profile_title);
        var content = Content(go.transform, true);

        // The player's model (the avatar root's child 0), turned by dragging it.
        var avator = Parts.Go("Avator", go.transform);
        avator.transform.localPosition = new Vector3(16, 0, 0);
        var model = Model(avator.transform, "Model", Vector3.zero);
        // Turned 180 degrees about Y. The collider and RotateOperate are what let dragging turn
        // the model.
        model.transform.localEulerAngles = new Vector3(0, 180, 0);
        model.AddComponent<BoxCollider>();
        model.AddComponent<RotateOperate>();
        model.AddComponent<ModelPosition>();

        var info = Parts.Ui("Info", content);
        info.AddComponent<VerticalLayoutGroup>().spacing = 20;
        // Profile rows start 900 down, far lower than the menu's 400, which leaves room above
        // them.
        Parts.Add<ResizeVertical>(info,
            "_defaultContentHeight", 1920f,
            "_defaultSpacing", 20f,
            "_top", 900f);
        var id = Row(info.transform, "ID", "ID", LanguageLean.System.Login.id_input);
        var referer = Row(info.transform, "Referer", "Referer", LanguageLean.System.Profile.profile_referer);
        // With no phrase, this label stays the plain "Level".
        var level = Row(info.transform, "Level", "Level", null);
        var groupPeople = Row(info.transform, "GroupPeople", "Group people", LanguageLean.System.Profile.profile_refereree);
        var groupBet = Row(info.transform, "GroupBet", "Group bet", LanguageLean.System.Profile.profile_refereramount);

        var detail = Button(content, "DetailBtn", "Details", LanguageLean.Button.Profile.profile_details);
        var shop = Button(content, "ShopBtn", "Shop", LanguageLean.Button.Profile.profile_shopbtn);

        var controller = LevelDetail(go.transform);

        Parts.Add<ProfilePannel>(go,
            "navBar", navBar,
            "_avator", avator.transform,
            "_id", id,
            "_level", level,
            "_organizationPeople", groupPeople,
            "_organizationBet", groupBet,
            "_referer", referer,
            "_detail", detail,
            "_shop", shop,
            "_detailLevelController", controller);
    }

    // A row of the profile: its label and the Text the panel fills.
    static Text Row(Transform parent, string name, string label, Enum phrase)
    {
        var row = Parts.Ui(name, parent);
        Label(row.transform, "Label", label, phrase);
        return Parts.Text(row.transform, "Value");
    }

    // The level dialog: the total bet and, per level, its people and its bonus.
    static DetailLevelController LevelDetail(Transform panel)
    {
        // LevelDetail stays active and carries the controller. Only LevelDialog inside it starts
        // inactive, so the controller can show and hide the dialog while its own component keeps
        // running.
        var go = Parts.Ui("LevelDetail", panel);
        var dialog = Parts.Ui("LevelDialog", go.transform, false);
        Parts.Image(dialog.transform, "Mask");
        var box = Parts.Ui("Box", dialog.transform);
        box.AddComponent<Image>();
        Label(box.transform, "Title", "Details", LanguageLean.System.Profile.profile_detail_title);
        Parts.Text(box.transform, "TotalBetLabel", "Total");
        var totalBet = Parts.Text(box.transform, "TotalBet");

        var table = Parts.Ui("Levels", box.transform);
        table.AddComponent<VerticalLayoutGroup>();
        var header = Parts.Ui("Header", table.transform);
        Label(header.transform, "People", "People", LanguageLean.System.Profile.profile_detail_people);
        Label(header.transform, "Bet", "Bonus", LanguageLean.System.Profile.profile_detail_amount);
        // One table row per Level value, named after it. Each row holds a People cell and a Bet
        // cell, stored in two dictionaries keyed by that level.
        var peopleDic = new DetailLevelController.DetailLevelCellDic();
        var betDic = new DetailLevelController.DetailLevelCellDic();
        foreach (Level level in Enum.GetValues(typeof(Level)))
        {
            var row = Parts.Ui(level.ToString(), table.transform);
            peopleDic.Add(level, LevelCell(row.transform, "People", level));
            betDic.Add(level, LevelCell(row.transform, "Bet", level));
        }
        var confirm = Button(box.transform, "ConfirmBtn", "OK", LanguageLean.Button.Common.com_confirm);

        return Parts.Add<DetailLevelController>(go,
            "_dialog", dialog,
            "_confirm", confirm,
            "_totalBet", totalBet,
            "_peopleDic", peopleDic,
            "_betDic", betDic);
    }

    /// <summary>
    /// Each cell knows its level. Its Label starts empty, and its Value starts at "0" until filled.
    /// </summary>
    static DetailLevelCell LevelCell(Transform row, string name, Level level)
    {
        var go = Parts.Ui(name, row);
        var cell = go.AddComponent<DetailLevelCell>();
        cell.level = level;
        cell.label = Parts.Text(go.transform, "Label");
        cell.people = Parts.Text(go.transform, "Value", "0");
        return cell;
    }

    // ---- shared parts of the panels ----

    // The top bar of a panel: its title and back button.
    static NavBar Bar(Transform panel, string title, Enum titlePhrase, Enum backPhrase = null)
    {
        var go = Parts.Ui("NavBar", panel);
        go.AddComponent<Image>();
        Parts.Add<NavBarScaler>(go, "position", NavBarScaler.Position.Top);
        Label(go.transform, "Title", title, titlePhrase);
        var back = Button(go.transform, "BackBtn", "Back", backPhrase ?? LanguageLean.Button.Common.com_back);
        return Parts.Add<NavBar>(go, "backButton", back);
    }

    // The area of a panel below the status bar (and its top bar).
    static Transform Content(Transform panel, bool belowBar)
    {
        var go = Parts.Ui("Content", panel);
        var scaler = go.AddComponent<RectTransformNavScaler>();
        scaler.TopStatusHeight = true;
        scaler.TopBarHeight = belowBar;
        return go.transform;
    }

    // An input field (its "Text" and "Placeholder" children wired to it), the placeholder translated when a phrase is given.
    static InputField Input(Transform parent, string name, string placeholder, InputField.ContentType contentType, Enum placeholderPhrase)
    {
        var input = Parts.Input(parent, name, placeholder);
        input.contentType = contentType;
        Say((Text)input.placeholder, placeholder, placeholderPhrase);
        return input;
    }

    // A button whose label is a phrase (TextController), with its default text.
    static Button Button(Transform parent, string name, string label, Enum phrase)
    {
        var button = Parts.Button(parent, name, label);
        Say(button.transform.Find("Text").GetComponent<Text>(), label, phrase);
        return button;
    }

    /// <summary>
    /// The same as Button, for a fixed text: it creates the Text with its default and attaches the
    /// phrase if one is given.
    /// </summary>
    static Text Label(Transform parent, string name, string label, Enum phrase)
    {
        var text = Parts.Text(parent, name, label);
        Say(text, label, phrase);
        return text;
    }

    // A TextController on a fixed label, its LanguageLean selection set as the inspector sets it: the kind
    // (System, Button or Dialog) and the page are the names of the phrase enum's declaring class and of the enum.
    // It shows the phrase in the current language, else the default text.
    static void Say(Text text, string defaultText, Enum phrase)
    {
        if (phrase != null)
            LoginScene.Phrase(text, phrase, defaultText);
    }

    // A blank 3D model: a mesh with its renderer.
    static GameObject Model(Transform parent, string name, Vector3 position)
    {
        if (_avatarMesh == null)
        {
            _avatarMesh = new Mesh { name = "Avatar" };
            // Made on the same pass as the mesh, so the two are always created together.
            _avatarMaterial = new Material(Shader.Find("Standard")) { name = "Avatar" };
        }
        var go = Parts.Go(name, parent);
        go.transform.localPosition = position;
        go.AddComponent<MeshFilter>().sharedMesh = _avatarMesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = _avatarMaterial;
        return go;
    }

    static Font Font()
    {
        if (_font == null)
            _font = new Font("Arial");
        return _font;
    }

    // Blank placeholder art: a white sprite on every image and the default font on every text.
    static void Art(GameObject root)
    {
        if (_blankSprite == null)
        {
            // A 4 × 4 texture turned into one sprite that covers all of it, pivoted at its centre.
            var texture = new Texture2D(4, 4) { name = "Blank" };
            _blankSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            _blankSprite.name = "Blank";
        }
        foreach (var image in root.GetComponentsInChildren<Image>(true))
        {
            if (image.sprite == null)
                image.sprite = _blankSprite;
        }
        foreach (var text in root.GetComponentsInChildren<Text>(true))
        {
            if (text.font == null)
                text.font = Font();
        }
    }
}
