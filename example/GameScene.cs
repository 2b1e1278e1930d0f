// The host's part: builds the Game scene (the kicker, the ball, the ground chunks, coins, effects, cameras and the in-game UI).
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Parts = Build;

static class GameScene
{
    // The layer of the chunks' ground, the one SoccerCollision's downward raycast looks at.
    const int GroundLayer = 8;

    // One chunk's length along z (ChunkData.PerDistance), its ground's width between the walls, the ceiling's height.
    const float ChunkLength = 4019.315f;
    const float FieldWidth = 1200f;
    const float CeilingHeight = 1900f;
    /// <summary>
    /// 1900 + 200 = 2100, so the walls reach 200 above the ceiling.
    /// </summary>
    const float WallHeight = CeilingHeight + 200f;
    const float WallThickness = 20f;

    // Where Chunk1 starts, so the ball (at z 0) stands on it.
    const float FirstChunkZ = -100f;

    const float BallRadius = 0.5f;

    // The effect prefabs (templates in no scene), made once: EffectPool's SpawnPool instantiates them.
    static GameObject[] _effects;

    public static void Build()
    {
        // Scripts find the event system through EventSystem.current (SoccerKick asks it whether a touch is over the UI).
        var events = Parts.Go("EventSystem");
        Parts.Add<EventSystem>(events);
        Parts.Add<StandaloneInputModule>(events);

        var mainCamera = Parts.Go("Main Camera");
        mainCamera.tag = "MainCamera";
        // This is the same pose as StartCamera, so the view matches before and after the brain
        // applies it.
        mainCamera.transform.position = new Vector3(0f, 3f, -10f);
        mainCamera.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
        mainCamera.AddComponent<Camera>();
        var brain = Parts.Add<CinemachineBrain>(mainCamera);
        // A zero-length blend, so switching between the start and follow cameras cuts at once.
        brain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 0f);

        // The virtual camera behind the kicker; SoccerKick switches to the follow camera when the ball flies.
        var startCamera = Parts.Go("StartCamera");
        startCamera.transform.position = new Vector3(0f, 3f, -10f);
        startCamera.transform.rotation = Quaternion.Euler(10f, 0f, 0f);

        var ball = Ball(out GameObject chargeFx, out GameObject bombFx, out List<GameObject> soccerFx);

        // The kicker comes before every object that reads GameManager.instance.SoccerKick in its Start.
        var kicker = Parts.Go("Kicker");
        kicker.transform.position = new Vector3(0f, 0f, -1.5f);
        var character = Character(kicker.transform);
        var soccerKick = Parts.Add<SoccerKick>(kicker);

        var chunks = new ChunkData[3];
        for (int i = 0; i < 3; i++)
            chunks[i] = Chunk(i + 1);

        // 1 << 8 = 256, so the mask holds the ground layer only.
        Parts.Add<SoccerCollision>(ball,
            "_layerMask", (LayerMask)(1 << GroundLayer),
            "_chunkData1", chunks[0],
            "_chunkData2", chunks[1],
            "_chunkData3", chunks[2]);

        CoinGroups();
        EffectPoolObject();

        var followCamera = Parts.Go("FollowCamera");
        // With the ball at (0, 0.5, 0), this puts the camera at (0, 40.5, -120), above and behind
        // it.
        followCamera.transform.position = ball.transform.position + new Vector3(0f, 40f, -120f);
        followCamera.transform.rotation = Quaternion.Euler(17f, 0f, 0f);
        Parts.Add<CameraFollow>(followCamera);

        // The trail line; ShootLine reads the kick state from the object it calls "soccer" (the kicker's SoccerKick).
        var shootLine = Parts.Go("ShootLine");
        var line = Parts.Add<LineRenderer>(shootLine);
        line.widthMultiplier = 0.3f;
        Parts.Add<ShootLine>(shootLine, "soccer", kicker.transform, "numberLinePoint", 10);

        var canvas = Parts.Canvas("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        var powerSlider = PowerSlider(canvas.transform);
        var arrow = Arrow(canvas.transform);
        Score(canvas.transform);
        InGame(canvas.transform);

        // These fields are set here and not at the Add above, because they point at the power
        // slider, the arrow and the follow camera, which are built after it.
        Parts.Set(soccerKick,
            "_dev", false,
            "characterState", character.GetComponent<CharacterState>(),
            "_socRig", ball.GetComponent<Rigidbody>(),
            "_powerSliderControl", powerSlider,
            "_arrowUIControl", arrow,
            "_chargeFX", chargeFx,
            "_bombFX", bombFx,
            "_soccerFX", soccerFx,
            "_power", 0f,
            "_angle", 0f,
            "_heightToSpawnCoin", 1000f,
            "_heightMaxToStop", 20f,
            "_sensityOfOperate", 50f,
            "_brain", brain,
            "_startCamera", startCamera,
            "_followCamera", followCamera);
    }

    // ---- The ball and the kicker ----

    static GameObject Ball(out GameObject chargeFx, out GameObject bombFx, out List<GameObject> soccerFx)
    {
        var ball = Parts.Go("Soccer");
        ball.tag = "soccer";
        ball.transform.position = new Vector3(0f, BallRadius, 0f);
        ball.AddComponent<MeshRenderer>();
        var body = Parts.Add<Rigidbody>(ball);
        body.mass = 1f;
        body.useGravity = false;
        // SoccerKick switches the collider on at the kick and off again for the next round.
        var sphere = Parts.Add<SphereCollider>(ball);
        sphere.radius = BallRadius;
        sphere.enabled = false;
        // Coin and net triggers the ball has passed are switched off behind it.
        Parts.Add<SoccerDetectToToggleCollider>(ball);

        // The effects start inactive under the ball, so once switched on they move with it.
        chargeFx = Parts.Go("ChargeFX", ball.transform, false);
        bombFx = Parts.Go("BombFX", ball.transform, false);
        soccerFx = new List<GameObject>
        {
            Parts.Go("FireTrailFX", ball.transform, false),
            Parts.Go("SparkFX", ball.transform, false),
        };
        return ball;
    }

    static GameObject Character(Transform kicker)
    {
        var go = Parts.Go("Character", kicker);
        go.AddComponent<MeshRenderer>();
        var animator = Parts.Add<Animator>(go);
        // Placeholder clips: one state per clip, "idle1" first (the default state).
        var clips = new[]
        {
            new AnimationClip("idle1", 2f),
            new AnimationClip("idle2", 2.5f),
            new AnimationClip("idle3", 3f),
            new AnimationClip("normal_kick", 1f),
            new AnimationClip("medium_kick", 1.2f),
            new AnimationClip("strong_kick", 1.5f),
        };
        animator.runtimeAnimatorController = new RuntimeAnimatorController(clips,
            ScriptableObject.CreateInstance<CharacterAnimateState>());
        Parts.Add<CharacterState>(go);
        return go;
    }

    // ---- The ground: three chunks that leap forward under the ball ----

    static ChunkData Chunk(int number)
    {
        var chunk = Parts.Go("Chunk" + number);
        // Chunks abut end to end: Chunk1 at z -100, Chunk2 at 3919.315, Chunk3 at 7938.63.
        chunk.transform.position = new Vector3(0f, 0f, FirstChunkZ + (number - 1) * ChunkLength);
        var t = chunk.transform;

        var ground = Parts.Go("Ground", t);
        ground.tag = "Ground";
        ground.layer = GroundLayer;
        ground.AddComponent<MeshRenderer>();
        var box = Parts.Add<BoxCollider>(ground);
        // The box is 100 tall and centred 50 below the chunk, so its top face is at y 0, where the
        // ball (at y = BallRadius) rests. Along z it runs from 0 to ChunkLength ahead of the
        // chunk's origin.
        box.center = new Vector3(0f, -50f, ChunkLength / 2f);
        // The width is 1200 + 2 × 20 = 1240, so the ground runs under both walls out to x ±620.
        box.size = new Vector3(FieldWidth + 2f * WallThickness, 100f, ChunkLength);

        // The walls' distance apart is the width the kicks aim over (ChunkData.SetDropX); they stand just outside it,
        // higher than any flight, so a ball steered sideways stays over the ground.
        Wall(t, "wall left", -1f);
        Wall(t, "wall right", 1f);

        // The ceiling marks the highest flight (ChunkData.SetMaxY reads its height).
        var ceiling = Parts.Go("ceiling", t);
        ceiling.transform.localPosition = new Vector3(0f, CeilingHeight, ChunkLength / 2f);

        // Where the coin groups are placed.
        var content = Parts.Go("Content", t);

        // Two goal nets that stop the ball; ChunkData shows each at random.
        var nets = new List<GameObject>
        {
            Net(t, "Net1", new Vector3(-FieldWidth / 4f, 0f, ChunkLength * 0.3f)),
            Net(t, "Net2", new Vector3(FieldWidth / 4f, 0f, ChunkLength * 0.75f)),
        };

        // The cast to ChunkID expects members with the values 1, 2 and 3.
        return Parts.Add<ChunkData>(chunk,
            "_id", (ChunkID)number,
            "_content", content.transform,
            "_initialPos", chunk.transform.position,
            "_nets", nets);
    }

    static void Wall(Transform chunk, string name, float side)
    {
        var wall = Parts.Go(name, chunk);
        wall.tag = "Wall";
        wall.transform.localPosition = new Vector3(side * FieldWidth / 2f, 0f, 0f);
        wall.AddComponent<MeshRenderer>();
        var box = Parts.Add<BoxCollider>(wall);
        // The centre sits half a thickness outward, so the inner face lies exactly at x ±600 and
        // the wall reaches ±620, the ground's edge.
        box.center = new Vector3(side * WallThickness / 2f, WallHeight / 2f, ChunkLength / 2f);
        box.size = new Vector3(WallThickness, WallHeight, ChunkLength);
    }

    static GameObject Net(Transform chunk, string name, Vector3 localPosition)
    {
        var net = Parts.Go(name, chunk);
        net.transform.localPosition = localPosition;
        net.AddComponent<MeshRenderer>();
        var box = Parts.Add<BoxCollider>(net);
        box.isTrigger = true;
        box.center = new Vector3(0f, 15f, 0f);
        box.size = new Vector3(150f, 30f, 20f);
        Parts.Add<NetTrigger>(net);
        return net;
    }

    // ---- Coins ----

    static void CoinGroups()
    {
        var control = Parts.Go("CoinGroupControl");
        // Each group: two rows of coins across the whole field where a ball lands and rolls, and an arc in the air.
        const int perRow = 10;
        // 1200 / 10 = 120 per coin. Each trigger is that wide, so a row covers -600 to 600 with no
        // gap, with centres from -540 to 540.
        float spacing = FieldWidth / perRow;
        var groups = new List<GameObject>();
        for (int g = 0; g < 5; g++)
        {
            var group = Parts.Go("CoinGroup" + (g + 1), control.transform, false);
            Parts.Add<CoinGroup>(group);
            var places = new List<Vector3>();
            // Group g's rows sit at 0.2 + 0.08g and 0.6 + 0.08g of a chunk's length. Group index 4
            // gives 0.52 and 0.92, still inside the chunk.
            foreach (float z in new[] { 0.2f + 0.08f * g, 0.6f + 0.08f * g })
            {
                for (int c = 0; c < perRow; c++)
                    places.Add(new Vector3(-FieldWidth / 2f + spacing * (c + 0.5f), 2f, ChunkLength * z));
            }
            // The arc steps down and forward: heights 300, 180 and 60 at 0.3, 0.4 and 0.5 of a
            // chunk. Its x is (g - 2) × 240, from -480 for CoinGroup1 to 480 for CoinGroup5.
            for (int c = 0; c < 3; c++)
                places.Add(new Vector3((g - 2) * spacing * 2f, 300f - 120f * c, ChunkLength * (0.3f + 0.1f * c)));
            // 2 × 10 + 3 = 23 triggers per group, each with its coin as a child.
            for (int c = 0; c < places.Count; c++)
            {
                var trigger = Parts.Go("CoinTrigger" + (c + 1), group.transform);
                trigger.transform.localPosition = places[c];
                var box = Parts.Add<BoxCollider>(trigger);
                box.isTrigger = true;
                box.size = new Vector3(spacing, 20f, 40f);
                var coin = Parts.Go("Coin", trigger.transform);
                coin.AddComponent<MeshRenderer>();
                Parts.Add<CoinTrigger>(trigger, "_coin", coin);
            }
            groups.Add(group);
        }
        Parts.Add<CoinGroupControl>(control, "groups", groups);
    }

    // ---- Effects ----

    static void EffectPoolObject()
    {
        // The templates live in a static field, so building the scene again reuses them instead of
        // making another set.
        if (_effects == null)
        {
            // There is one template per EffectPool.Prefabs name, in declaration order, so
            // _effects[i] is named after the i-th member.
            var names = System.Enum.GetNames(typeof(EffectPool.Prefabs));
            _effects = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Each pass gets a fresh local, so each template's lambda keeps its own name.
                // Capturing i would read the index as it stands when the lambda runs, which may be
                // after the loop has ended.
                string name = names[i];
                _effects[i] = StandIn.Prefabs.Template(() =>
                {
                    var fx = new GameObject(name);
                    fx.AddComponent<MeshRenderer>();
                    Parts.Add<EffectDespawnSelf>(fx, "effectTime", 1f);
                    return fx;
                });
            }
        }
        // The pool is named without "Pool": SpawnPool names itself after its object "<poolName>Pool" minus "Pool".
        var go = Parts.Go("EffectPool");
        Parts.Add<EffectPool>(go,
            "poolName", "Effect",
            "_poolPrefabs", _effects,
            "_preloadAmount", 3,
            "_preloadInterval", 0.033203125f);
    }

    // ---- The in-game UI ----

    static PowerSliderControl PowerSlider(Transform canvas)
    {
        var go = Parts.Ui("PowerSliderControl", canvas);
        var sliderGo = Parts.Ui("PowerSlider", go.transform);
        var rt = (RectTransform)sliderGo.transform;
        // Both anchors sit at one point, giving a fixed 800 × 60 bar centred at 15% of the canvas
        // height.
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.15f);
        rt.sizeDelta = new Vector2(800f, 60f);
        Parts.Image(sliderGo.transform, "Background");
        var fillArea = Parts.Ui("Fill Area", sliderGo.transform);
        var fill = Parts.Image(fillArea.transform, "Fill");
        // The slider is added after Background and Fill exist, so fillRect can point at Fill. Its
        // value is set after fillRect, so the fill shows that value.
        var slider = sliderGo.AddComponent<Slider>();
        slider.fillRect = fill.rectTransform;
        // Not interactable, so the player cannot drag it.
        slider.interactable = false;
        slider.value = 0.5f;
        return Parts.Add<PowerSliderControl>(go, "powerSlider", slider, "powerSliderSpeed", 3f);
    }

    static ArrowUIControl Arrow(Transform canvas)
    {
        var go = Parts.Ui("Arrow", canvas);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.3f);
        rt.sizeDelta = new Vector2(80f, 300f);
        // The arrow points along the kick: it turns about the vertical axis, and its forward's sideways part is the angle.
        rt.localRotation = Quaternion.Euler(0f, -45f, 0f);
        go.AddComponent<Image>();
        // The arrow turns from -45 to 45 degrees in one second, then back again, forever (Yoyo, -1
        // loops). autoPlay false leaves it stopped until played, and autoKill false keeps it for
        // replays.
        var tween = Parts.Add<DOTweenAnimation>(go,
            "animationType", DOTweenAnimation.AnimationType.LocalRotate,
            "endValueV3", new Vector3(0f, 45f, 0f),
            "duration", 1f,
            "easeType", Ease.Linear,
            "loops", -1,
            "loopType", LoopType.Yoyo,
            "autoPlay", false,
            "autoKill", false);
        return Parts.Add<ArrowUIControl>(go, "_arrow", go, "_tween", tween);
    }

    static void Score(Transform canvas)
    {
        var text = Parts.Text(canvas, "Score", "0m");
        var rt = text.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.92f);
        rt.sizeDelta = new Vector2(600f, 100f);
        Parts.Add<ScoreManager>(text.gameObject, "scoreText", text);
    }

    static void InGame(Transform canvas)
    {
        var go = Parts.Ui("InGamePannel", canvas);
        // The panel's back button: nothing in the scripts handles it, so it stays hidden.
        var back = Button(go.transform, "BackBtn", "Back", LanguageLean.Button.Common.com_back);
        back.gameObject.SetActive(false);
        var countdown = Parts.Text(go.transform, "Countdown", string.Empty);
        var crt = countdown.rectTransform;
        crt.anchorMin = crt.anchorMax = new Vector2(0.5f, 0.8f);
        crt.sizeDelta = new Vector2(200f, 200f);

        var result = ResultDialogObject(go.transform);
        Parts.Add<InGamePannel>(go,
            "_back", back,
            "_resultDialog", result,
            "_reciprocalUI", countdown);
    }

    static ResultDialog ResultDialogObject(Transform panel)
    {
        var go = Parts.Ui("ResultDialog", panel);
        go.AddComponent<CanvasGroup>();
        Parts.Image(go.transform, "Background");

        // The match result: a cell per player, the pot counting down, the winner mark, leave and stay.
        var official = Parts.Ui("Official", go.transform);
        Label(official.transform, "Title", "Result", LanguageLean.System.InGame.game_result);
        var winner = Parts.Image(official.transform, "Winner");
        var pot = Parts.Text(official.transform, "Pot", "0");
        var officialCells = new Dictionary<int, PlayerResultCell>();
        // Keys 1 to 5 are the ranks shown, and the cells start inactive.
        for (int i = 1; i <= 5; i++)
        {
            var cell = Parts.Ui("Player" + i, official.transform, false);
            Parts.Text(cell.transform, "Rank", i.ToString());
            var name = Parts.Text(cell.transform, "Name");
            var score = Parts.Text(cell.transform, "Score");
            officialCells[i] = Parts.Add<PlayerResultCell>(cell, "_official", true, "_player", name, "_score", score);
        }
        var leaveOfficial = Button(official.transform, "LeaveBtn", "Leave", LanguageLean.Button.InGame.game_leavebtn_official);
        var stayOfficial = Button(official.transform, "StayBtn", "Stay", LanguageLean.Button.InGame.game_staybtn_official);

        // The practice result: a cell per round, the total, the plays left, leave and again.
        var practice = Parts.Ui("Practice", go.transform);
        Label(practice.transform, "Title", "Practice Result", LanguageLean.System.GamePractice.practice_resulttitle);
        var practiceCells = new Dictionary<int, PlayerResultCell>();
        for (int i = 1; i <= 3; i++)
        {
            var cell = Parts.Ui("Round" + i, practice.transform, false);
            // GamePractice must have members named practice_round1 to practice_round3, or
            // Enum.Parse throws ArgumentException.
            var label = Label(cell.transform, "Name", "Round " + i,
                (LanguageLean.System.GamePractice)System.Enum.Parse(typeof(LanguageLean.System.GamePractice), "practice_round" + i));
            var score = Parts.Text(cell.transform, "Score");
            practiceCells[i] = Parts.Add<PlayerResultCell>(cell, "_official", false, "_player", label, "_score", score);
        }
        Label(practice.transform, "TotalLabel", "Total", LanguageLean.System.GamePractice.practice_totalscore);
        var total = Parts.Text(practice.transform, "Total", "0");
        Label(practice.transform, "TrainingCountLabel", "Plays Left", LanguageLean.System.GamePractice.practice_round);
        var trainingCount = Parts.Text(practice.transform, "TrainingCount", string.Empty);
        var leavePractice = Button(practice.transform, "LeaveBtn", "Leave", LanguageLean.Button.InGame.game_leavebtn_training);
        var again = Button(practice.transform, "AgainBtn", "Again", LanguageLean.Button.InGame.game_staybtn_training);

        var dialog = Parts.Add<ResultDialog>(go,
            "_resultDialogOfficial", official,
            "_coinText", pot,
            "_leaveOfficial", leaveOfficial,
            "_stayOfficial", stayOfficial,
            "_resultDialogPractice", practice,
            "_leavePractice", leavePractice,
            "_stayPractice", again,
            "_totalScoreUI", total,
            "_trainingCount", trainingCount,
            "_winner", winner);
        // The cells go in after Add, because the field's type is private and has to be made
        // through reflection.
        SetCells(dialog, "cellsOfficial", officialCells);
        SetCells(dialog, "cellsPractice", practiceCells);
        return dialog;
    }

    // ---- Labels in the current language (TextController with its LanguageLean phrase, as the inspector sets it) ----

    static Button Button(Transform parent, string name, string label, System.Enum phrase)
    {
        var button = Parts.Button(parent, name, label);
        // Find("Text") relies on the child name Parts.Button gives the label.
        Say(button.transform.Find("Text").GetComponent<Text>(), label, phrase);
        return button;
    }

    static Text Label(Transform parent, string name, string label, System.Enum phrase)
    {
        var text = Parts.Text(parent, name, label);
        Say(text, label, phrase);
        return text;
    }

    // The phrase's kind (System, Button or Dialog) and page are the names of its enum's declaring class and of the enum.
    static void Say(Text text, string defaultText, System.Enum phrase)
    {
        LoginScene.Phrase(text, phrase, defaultText);
    }

    /// <summary>Fills a serialized JDictionary field (of a private type) with the cells, as Unity's loader fills it.</summary>
    static void SetCells(ResultDialog dialog, string field, Dictionary<int, PlayerResultCell> cells)
    {
        // A field name that is not on ResultDialog gives null here and a NullReferenceException on
        // the next line.
        FieldInfo f = typeof(ResultDialog).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        // Passing true allows a non-public constructor. The field's type must implement
        // IDictionary<int, PlayerResultCell>, or the cast throws.
        var dic = (IDictionary<int, PlayerResultCell>)System.Activator.CreateInstance(f.FieldType, true);
        foreach (var pair in cells)
            dic[pair.Key] = pair.Value;
        StandIn.Inspector.Set(dialog, field, dic);
    }
}
