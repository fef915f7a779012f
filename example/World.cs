/*
 * The engine's part of the game: the assets the code loads from Resources and the scenes it loads
 * by name, built in code in place of asset and scene files. The objects the jobs start from are
 * kept in static fields as each scene is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Field;
using MiniGame;

/// <summary>
/// Holds references that Program reads. The fields from AddAssets are set once, while the scene
/// fields are replaced every time that scene is built.
/// </summary>
public static class World
{
    public static Skin forest, snow;
    public static FloatingObject coinPrefab;
    public static EffectAnimator effectPrefab;
    public static Champion champion;
    public static Collider2D championBody;
    public static List<FieldObjectMark> marks;
    public static BossSpanwer jungle, boss;
    public static SceneLoader loader;
    public static LobbyMiniGamePanel lobby;
    public static Transform thumbnails, tickets;
    public static Text gameName, gameContent, waiting;
    public static TransText score;
    public static GameObject lockPanel;
    public static Image example;
    public static Button start;
    public static GameOverPanel gameOver;
    public static Text gold, gem, points, highScore, title;
    public static ToggleGuageBar ticketBar;
    public static Button retry;
    public static CanvasGroup[] panels;

    /// <summary>
    /// Makes Setup run only once. A repeat call returns before registering the assets or scenes a
    /// second time.
    /// </summary>
    static bool ready;

    /// <summary>
    /// Registers AddAssets with Engine and one builder per scene name, two from SceneLoader's
    /// constants and "jump". Each builder ends with AddLoader, so every scene has its own
    /// SceneLoader.
    /// </summary>
    public static void Setup()
    {
        if (ready) return;
        ready = true;
        Engine.Assets(AddAssets);
        Engine.AddScene(SceneLoader.STAGE, BuildStage);
        Engine.AddScene(SceneLoader.STORE_SCENE, BuildStore);
        Engine.AddScene("jump", BuildMiniGame);
    }

    /// <summary>
    /// The sprite is named by its path and registered under that same path, so a Resources load of
    /// the path finds it.
    /// </summary>
    static Sprite Blank(string path)
    {
        var sprite = new Sprite(path);
        Engine.AddAsset(path, sprite);
        return sprite;
    }

    /// <summary>
    /// Adds a SpriteRenderer before T, so every prefab made here can show a sprite. The pairs set
    /// T's fields by name, for example ("time", 0.5f) on the effect.
    /// </summary>
    static T Prefab<T>(string name, params (string, object)[] fields) where T : Component
    {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        return Engine.Set(go.AddComponent<T>(), fields);
    }

    /// <summary>
    /// Only two cells are filled: row 0 is "TL" and row 1 is "TR", in column 0. The remaining slots
    /// of the 8 by 3 arrays stay null. Sprite names follow "{skin}/Front/TL", so Forest gives
    /// "Forest/Front/TL".
    /// </summary>
    static Skin MakeSkin(string name)
    {
        var skin = ScriptableObject.CreateInstance<Skin>();
        skin.name = name;
        var ids = new string[8, 3];
        var front = new Sprite[8, 3];
        var back = new Sprite[8, 3];
        ids[0, 0] = "TL";
        ids[1, 0] = "TR";
        for (int i = 0; i < 2; i++) {
            front[i, 0] = new Sprite($"{name}/Front/{ids[i, 0]}");
            back[i, 0] = new Sprite($"{name}/Back/{ids[i, 0]}");
        }
        var decorators = new Dictionary<string, Sprite[]> { { "flower", new[] { new Sprite($"{name}/flower") } } };
        // Only Forest gets a "bush" set, holding two sprites for Decorator's random pick. Snow has
        // "flower" alone.
        if (name == "Forest") {
            decorators.Add("bush", new[] { new Sprite("Forest/bush_a"), new Sprite("Forest/bush_b") });
        }
        return Engine.Set(skin, ("cellTypes", ids), ("frontCells", front), ("backCells", back), ("decorators", decorators),
            ("backgrounds", new Dictionary<string, Sprite> { { "sky", new Sprite($"{name}/sky") } }),
            ("env", new AudioClip($"{name}/wind")), ("bgm", new AudioClip($"{name}/theme")));
    }

    /// <summary>
    /// Passed to Engine.Assets in Setup. It fills the Resources paths that the game code loads,
    /// such as "Monster/{id}", "Effect/{id}" and the table names.
    /// </summary>
    static void AddAssets()
    {
        forest = MakeSkin("Forest");
        snow = MakeSkin("Snow");
        foreach (var path in new[] { "Sprites/Monster/slime", "Sprites/Monster/golem", "Sprites/FloatingObject/Coin", "Sprites/Beacon", "Sprites/Wall",
            "Sprites/Speech/jx", "Sprites/MiniGame/example_jump", "Sprites/MiniGame/example_puzzle" }) {
            Blank(path);
        }
        // Three ids with an on and an off icon each make six sprites, named like
        // "Sprites/MiniGame/ui_icon_minigame_jump_on".
        foreach (var id in new[] { "jump", "run", "puzzle" }) {
            Blank($"Sprites/MiniGame/ui_icon_minigame_{id}_on");
            Blank($"Sprites/MiniGame/ui_icon_minigame_{id}_off");
        }

        var sound = new AudioClip("get_coin");
        var pickups = new Dictionary<FloatingObject.Type, FloatingObject>();
        // One prefab per pickup type, all sharing one sound. Only Potion has a non-zero value,
        // 0.25. Each prefab also gets a PoolableComponent.
        foreach (var (type, value) in new[] { (FloatingObject.Type.Coin, 0f), (FloatingObject.Type.Gem, 0f), (FloatingObject.Type.Potion, 0.25f) }) {
            var pickup = Prefab<FloatingObject>(type.ToString(), ("type", type), ("value", value), ("sound", sound));
            pickup.gameObject.AddComponent<PoolableComponent>();
            pickups.Add(type, pickup);
        }
        coinPrefab = pickups[FloatingObject.Type.Coin];

        // The keys match Monster.Load's "Monster/{id}" path. Wolf and golem are JungleMonster, so
        // JungleMonster.Generate's cast holds for them, and golem is doubled in scale.
        Engine.AddAsset("Monster/slime", Prefab<Monster>("slime").gameObject);
        Engine.AddAsset("Monster/wolf", Prefab<JungleMonster>("wolf").gameObject);
        var golem = Prefab<JungleMonster>("golem");
        golem.transform.localScale = Vector3.one * 2;
        Engine.AddAsset("Monster/golem", golem.gameObject);
        // Registered as "Effect/get" for EffectAnimator.Play. The 0.5 s time replaces the class
        // default of 1 s.
        effectPrefab = Prefab<EffectAnimator>("get", ("time", 0.5f));
        Engine.AddAsset("Effect/get", effectPrefab.gameObject);

        // The table's single row of cell ids is "TL" and "TR", with one front and one back Cell
        // prefab per id. Its pickup map is the same dictionary built above.
        var table = ScriptableObject.CreateInstance<FieldObjectTable>();
        Engine.Set(table, ("defaultSkin", forest), ("cellTypes", new[,] { { "TL", "TR" } }),
            ("frontCells", new FieldObject[,] { { Prefab<Cell>("Cell_Front_TL", ("type", Cell.Type.Front), ("id", "TL")), Prefab<Cell>("Cell_Front_TR", ("type", Cell.Type.Front), ("id", "TR")) } }),
            ("backCells", new FieldObject[,] { { Prefab<Cell>("Cell_Back_TL", ("type", Cell.Type.Back), ("id", "TL")), Prefab<Cell>("Cell_Back_TR", ("type", Cell.Type.Back), ("id", "TR")) } }),
            ("bush", Prefab<Bush>("Bush")), ("decorator", Prefab<Decorator>("Decorator")), ("spawner", Prefab<Spawner>("Spawner")),
            ("beacon", Prefab<Beacon>("Beacon")), ("wall", Prefab<FieldObject>("Wall")), ("floatingObjects", pickups));
        Engine.AddAsset("FieldObjectTable", table);

        var stages = ScriptableObject.CreateInstance<StageTable>();
        // Only Bronze has a pattern. BuildStage gives the stage Tier.Bronze, and the two ids match
        // the wolf and golem prefabs registered here.
        Engine.Set(stages, ("patterns", new Dictionary<Tier, StagePattern> { { Tier.Bronze, new StagePattern { jungleId = "wolf", bossId = "golem" } } }));
        Engine.AddAsset("StageTable", stages);

        var player = ScriptableObject.CreateInstance<Player>();
        // Exactly one card with id "knight", which Player.GetChampion's Single requires.
        Engine.Set(player, ("champions", new List<ChampionCard> { new ChampionCard { id = "knight", gold = new ObservableInt { value = 500 } } }));
        Engine.AddAsset("Player", player);

        var miniGames = ScriptableObject.CreateInstance<Player_MiniGame>();
        // Puzzle is the one game marked inactive and is given no high score. The other two have
        // 120 and 80.
        miniGames.miniGameInfos = new List<MiniGameInfo> {
            new MiniGameInfo { id = "jump", highScore = 120, isActived = true },
            new MiniGameInfo { id = "run", highScore = 80, isActived = true },
            new MiniGameInfo { id = "puzzle", isActived = false } };
        miniGames.maxTicket = 5;
        miniGames.ticket.value = 3;
        Engine.Set(miniGames, ("ticketRecoveryTime", 10f));
        Engine.AddAsset("Player_MiniGame", miniGames);

        var rows = ScriptableObject.CreateInstance<MiniGameTable>();
        // Has the same three ids, in the same order, as the mini-game info list above.
        Engine.Set(rows, ("datas", new List<MiniGameData> {
            new MiniGameData { id = "jump", name = "Jump", content = "Jump over the gaps." },
            new MiniGameData { id = "run", name = "Run", content = "Run as far as you can." },
            new MiniGameData { id = "puzzle", name = "Puzzle", content = "Match the tiles." } }));
        Engine.AddAsset("MiniGameTable", rows);
    }

    /// <summary>
    /// Adds T to a fresh object from Holder. With no parent given, the object stays at the scene
    /// root.
    /// </summary>
    static T Ui<T>(string name, Transform parent = null) where T : Component
    {
        return Holder(name, parent).gameObject.AddComponent<T>();
    }

    static Transform Holder(string name, Transform parent)
    {
        var holder = new GameObject(name).transform;
        holder.SetParent(parent);
        return holder;
    }

    /// <summary>
    /// The progress bar is a child of the loader, with an Image child as its fill. This replaces
    /// World.loader each time a scene is built.
    /// </summary>
    static void AddLoader()
    {
        loader = Ui<SceneLoader>("SceneLoader");
        var bar = Ui<ProgressBar>("ProgressBar", loader.transform);
        Engine.Set(bar, ("fill", Ui<Image>("Fill", bar.transform)));
        Engine.Set(loader, ("progressBar", bar), ("helpText", Ui<Text>("Help", loader.transform)));
    }

    /// <summary>
    /// Builds the stage's managers, champion, marks and spawners, and ends by adding a scene
    /// loader.
    /// </summary>
    static void BuildStage()
    {
        var manager = Ui<StageManager>("StageManager");
        champion = Ui<Champion>("Champion");
        // The champion starts at full health, 200 of 200.
        champion.maxHp = champion.hp = 200;
        championBody = Ui<Collider2D>("Body", champion.transform);
        // The "Champion" tag is set on the body collider, the one Program touches pickups with.
        championBody.gameObject.tag = "Champion";
        Engine.Set(manager, ("stageChampion", champion), ("stageTier", Tier.Bronze));
        // Pre-spawns two of the effect prefab, the same object that is registered as "Effect/get".
        Engine.Set(Ui<PoolingSystem>("PoolingSystem"), ("preSpawnCounts", new Dictionary<PoolableObject, int> { { effectPrefab, 2 } }));
        var audio = Ui<AudioManager>("AudioManager");
        // AudioManager.PlaySound uses this source through the static instance.
        Engine.Set(audio, ("source", audio.gameObject.AddComponent<AudioSource>()));

        // The list is rebuilt with each build of the stage. Program reaches marks by index: 0
        // front cell, 2 monster, 3 coin and 4 bush.
        marks = new List<FieldObjectMark>();
        var placed = new (FieldObjectMark.Type, string)[] { (FieldObjectMark.Type.Cell_Front, "tl"), (FieldObjectMark.Type.Cell_Back, "tr"),
            (FieldObjectMark.Type.Monster, "slime"), (FieldObjectMark.Type.FloatingObject, "Coin"), (FieldObjectMark.Type.Decorator, "bush"),
            (FieldObjectMark.Type.Decorator, "flower"), (FieldObjectMark.Type.Beacon, null), (FieldObjectMark.Type.Wall, "wall") };
        for (int i = 0; i < placed.Length; i++) {
            var mark = Ui<FieldObjectMark>("Mark");
            // Spaces the marks 1.5 apart along y = 1, so index 3 sits at (4.5, 1).
            mark.transform.position = new Vector3(i * 1.5f, 1);
            marks.Add(Engine.Set(mark, ("type", placed[i].Item1), ("id", placed[i].Item2)));
        }

        // Both spawners get their own SpriteRenderer as sr, which Program reads as the
        // placeholder.
        jungle = Engine.Set(Ui<BossSpanwer>("JungleSpawner"), ("type", BossSpanwer.Type.Jungle));
        boss = Engine.Set(Ui<BossSpanwer>("BossSpawner"), ("type", BossSpanwer.Type.Boss));
        foreach (var spawner in new[] { jungle, boss }) {
            Engine.Set(spawner, ("sr", spawner.gameObject.AddComponent<SpriteRenderer>()));
        }
        AddLoader();
    }

    /// <summary>
    /// Builds the lobby, its hidden panel, a thumbnail prefab and ticket parts, and ends by adding
    /// a scene loader.
    /// </summary>
    static void BuildStore()
    {
        lobby = Ui<LobbyMiniGamePanel>("Lobby");
        var panel = Ui<FloatingUI>("Panel", lobby.transform);
        // The panel starts inactive.
        panel.gameObject.SetActive(false);
        var thumbnail = Ui<MiniGameThumbnail>("Thumbnail", lobby.transform);
        thumbnail.gameObject.AddComponent<Image>();
        Engine.Set(thumbnail, ("thumbnailPath", "Sprites/MiniGame"), ("gamePanel", lobby), ("toggle", thumbnail.gameObject.AddComponent<Toggle>()));
        start = Ui<Button>("Start", panel.transform);
        // The Start button calls the lobby's StartSelectedGame, so invoking onClick is the same as
        // a press.
        start.onClick.AddListener(lobby.StartSelectedGame);
        // "{value}" is the placeholder inside the score template.
        score = Engine.Set(Ui<TransText>("Score", panel.transform), ("template", "High Score : {value}"));
        thumbnails = Holder("Thumbnails", panel.transform);
        tickets = Holder("Tickets", panel.transform);
        // The assignments inside the pairs also store the static references that Program prints
        // from.
        Engine.Set(lobby, ("exampleImagePath", "Sprites/MiniGame"), ("panel", panel), ("thumbNailHolder", thumbnails), ("thumbNailPrefab", thumbnail),
            ("gameNameText", gameName = Ui<Text>("Name", panel.transform)), ("gameContentText", gameContent = Ui<Text>("Content", panel.transform)),
            ("scoreText", score), ("lockPanel", lockPanel = Holder("Lock", panel.transform).gameObject), ("exampleImage", example = Ui<Image>("Example", panel.transform)),
            ("startButton", start), ("ticketWaitingTimeText", waiting = Ui<Text>("Waiting", panel.transform)), ("ticketHolder", tickets),
            ("ticketPrefab", Ui<Toggle>("Ticket", lobby.transform)));
        AddLoader();
    }

    /// <summary>
    /// Builds the game-over panel with its hidden FloatingUI, ticket bar, texts and two panels. The
    /// timing fields set here shape the animation that Program steps through.
    /// </summary>
    static void BuildMiniGame()
    {
        gameOver = Ui<GameOverPanel>("GameOver");
        var ui = Ui<FloatingUI>("Panel", gameOver.transform);
        ui.gameObject.SetActive(false);
        // The ticket bar gets a Toggle made under the game-over object as its toggle prefab.
        ticketBar = Engine.Set(Ui<ToggleGuageBar>("TicketBar", ui.transform), ("togglePrefab", Ui<Toggle>("Ticket", gameOver.transform)));
        // Program prints these two panels in this order, each with its x position and alpha.
        panels = new[] { Ui<CanvasGroup>("ScorePanel", ui.transform), Ui<CanvasGroup>("RewardPanel", ui.transform) };
        Engine.Set(gameOver, ("illustImage", Ui<Image>("Illust", ui.transform)), ("goldText", gold = Ui<Text>("Gold", ui.transform)),
            ("gemText", gem = Ui<Text>("Gem", ui.transform)), ("scoreText", points = Ui<Text>("Score", ui.transform)), ("highScoreText", highScore = Ui<Text>("HighScore", ui.transform)),
            ("ticketBar", ticketBar), ("retryButton", retry = Ui<Button>("Retry", ui.transform)), ("floatingUI", ui), ("sizingTime", 0.5f), ("initialSize", 3f),
            ("gameOverText", title = Ui<Text>("GameOverText", ui.transform)), ("sizingAfterDelay", 0.5f), ("tweeiningPreDelay", 0.2f), ("tweeningTime", 0.5f),
            ("tweeningInterval", 0.1f), ("panelDelay", 0.2f), ("panelOriginRight", 5f), ("panelMovingTime", 0.3f), ("panelMovingInterval", 0.2f), ("panels", panels));
        // Every scene builder ends the same way, so each scene has a loader.
        AddLoader();
    }
}
