/*
 * One test a job of shared/jobs.md, through the game's classes as the start joins them, then the
 * rules and error paths those jobs rest on. The engine stand-in is static, so tests run one at a time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Field;
using MiniGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Rebuilds the world, empties the pooling registry and loads the scene, then steps one frame
    /// so the scene's start-up code runs before any assertion. Forest is selected last, so every
    /// test that uses Load starts from that skin; the skin test below relies on it when a new
    /// listener first hears forest.
    /// </summary>
    static void Load(string scene)
    {
        World.Setup();
        GameObjectPoolingSystem.Clear();
        SceneManager.LoadScene(scene);
        Engine.Step();
        World.forest.Use();
    }

    /// <summary>
    /// Submits the mark, steps one frame so the placed object can start, then reads it back as a
    /// Spawner. The cast throws InvalidCastException if the mark places anything else; the tests
    /// call this only with marks 2 and 3.
    /// </summary>
    static Spawner Submitted(int mark)
    {
        World.marks[mark].Submit();
        Engine.Step();
        return (Spawner)World.marks[mark].submitted;
    }

    [Fact]
    public void MarkPreviewComesFromTheSkinAndFollowsAChange()
    {
        Load(SceneLoader.STAGE);
        var cell = World.marks[0].GetComponent<SpriteRenderer>();
        var monster = World.marks[2].GetComponent<SpriteRenderer>();
        // Tuples compare several values in one assertion, so a failure prints all of them
        // together.
        Assert.Equal(("Cell_Front_tl", "Forest/Front/TL", "Platform Set", 0), (cell.name, cell.sprite.name, cell.sortingLayerName, cell.sortingOrder));
        Assert.Equal(("Sprites/Monster/slime", "Character", true), (monster.sprite.name, monster.sortingLayerName, monster.flipX));

        // The preview's sprite changes from Forest/Front/TL to Snow/Front/TL without the mark
        // being marked again, so the mark follows skin changes.
        World.snow.Use();
        Assert.Equal("Snow/Front/TL", cell.sprite.name);
        // Re-marking the same mark as a golem rescales its preview; the test expects an x scale of
        // 2.
        World.marks[2].Mark(FieldObjectMark.Type.Monster, "golem");
        Assert.Equal(2, World.marks[2].transform.localScale.x);
    }

    [Fact]
    public void SubmitPlacesThePrefabAndCharacterListenersReachTheSpawner()
    {
        Load(SceneLoader.STAGE);
        var mark = World.marks[2];
        int heard = 0;
        mark.AddCharacterSpawnEvent(c => heard++);
        FieldObject raised = null;
        mark.OnSubmit += spawn => raised = spawn;
        var spawner = mark.Submit<Spawner>();
        // This listener is added after Submit but before the step, yet the single Visit below
        // raises heard to 2, so both listeners reach the spawner.
        mark.AddCharacterSpawnEvent(c => heard++);
        Engine.Step();

        Assert.Same(spawner, raised);
        Assert.Same(mark.transform, spawner.transform.parent);
        // Once its object is placed, the mark's own preview renderer is expected to be disabled.
        Assert.Equal(("slime", Spawner.Type.Monster, false), (spawner.GetId(), spawner.GetSpawnType(), mark.GetComponent<SpriteRenderer>().enabled));
        spawner.Visit();
        Assert.Equal(2, heard);
        // The typed Submit casts whatever the mark places, so asking a monster mark for a Cell
        // throws.
        Assert.Throws<InvalidCastException>(() => mark.Submit<Cell>());
        var bush = World.marks[4].Submit<Bush>();
        Engine.Step();
        // The bush's sprite comes from the forest skin that Load selected.
        Assert.StartsWith("Forest/bush", bush.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void SpawnerGeneratesOnEachVisitAndReplacesItsPickup()
    {
        Load(SceneLoader.STAGE);
        var spawner = Submitted(3);
        // Before any visit the spawner has nothing spawned, and asking for its pickup throws.
        Assert.Throws<Exception>(() => spawner.GetSpanwed<FloatingObject>());
        FloatingObject raised = null;
        spawner.OnSpawnFloatingObject += pickup => raised = pickup;

        var first = spawner.Visit<FloatingObject>();
        var second = spawner.Visit<FloatingObject>();
        var holder = first.transform.parent;
        // Counts the active children of the pool holder. Only one is active after two visits, so
        // the second visit retires the first pickup rather than adding a second one.
        Assert.Equal(1, Enumerable.Range(0, holder.childCount).Count(i => holder.GetChild(i).gameObject.activeSelf));
        Assert.Same(second, raised);
        Assert.Same(second, spawner.GetSpanwed<FloatingObject>());
        // The new pickup is expected at the spawner's x position.
        Assert.Equal(spawner.transform.position.x, second.transform.position.x);
        Assert.Equal("slime(Clone)", Submitted(2).Visit<Monster>().name);
    }

    [Fact]
    public void BossSpawnerPlacesTheTiersMonster()
    {
        Load(SceneLoader.STAGE);
        // Only loading the stage is needed: the jungle and boss spawners place their monsters at
        // start-up, and the boss hides its own sprite.
        Assert.Equal("wolf(Clone)", World.jungle.transform.GetChild(0).name);
        Assert.Equal("golem(Clone)", World.boss.transform.GetChild(0).GetComponent<JungleMonster>().name);
        Assert.False(World.boss.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void PickupsRewardTheChampionOnlyAndGoOffScreen()
    {
        Load(SceneLoader.STAGE);
        var coin = FloatingObject.Generate(FloatingObject.Type.Coin);
        // The first Generate expects to find a pool of 50 coins under the coin's parent.
        Assert.Equal(50, coin.transform.parent.childCount);
        Engine.Send(coin.gameObject, "OnTriggerEnter2D", World.championBody);
        // The coin gives 1 gold and then deactivates itself.
        Assert.Equal(1, (int)StageManager.gold);
        Assert.False(coin.gameObject.activeSelf);

        World.champion.hp = 100;
        Engine.Send(FloatingObject.Generate(FloatingObject.Type.Potion).gameObject, "OnTriggerEnter2D", World.championBody);
        // The potion raises hp from 100 to 150.
        Assert.Equal(150, World.champion.hp);

        var other = FloatingObject.Generate(FloatingObject.Type.Gem);
        // This collider is a new one added to the champion's object, not championBody, and the gem
        // gives nothing for it. Only the champion's body collects rewards.
        Engine.Send(other.gameObject, "OnTriggerEnter2D", World.champion.gameObject.AddComponent<Collider2D>());
        Assert.Equal(0, StageManager.gem);
        Engine.Send(other.gameObject, "OnBecameInvisible");
        // After going off screen, the gem is still active after 50 steps and inactive after 52.
        // Deactivation is delayed, not immediate.
        Engine.Step(50);
        Assert.True(other.gameObject.activeSelf);
        Engine.Step(2);
        Assert.False(other.gameObject.activeSelf);
    }

    [Fact]
    public void SkinsNotifyListenersAndFallBackOnce()
    {
        Load(SceneLoader.STAGE);
        Skin heard = null;
        // AddEvent calls the new listener at once with the current skin, which is forest because
        // of Load.
        Skin.AddEvent(skin => heard = skin);
        Assert.Same(World.forest, heard);
        World.snow.Use();
        Assert.Same(World.snow, Skin.selected);
        Assert.Same(World.snow, heard);

        // Snow has no back cell with id "zz", and it returns null instead of throwing.
        Assert.Null(World.snow.GetCellSprite(Cell.Type.Back, "zz"));
        // Snow has no bush decorator, so the call returns forest's sprites (Forest/bush_a).
        Assert.Equal("Forest/bush_a", World.snow.GetDecorator("bush")[0].name);
        Assert.Equal("Snow/sky", World.snow.GetBackground("sky").name);
        // When neither skin has the decorator, the call throws with the id as its message.
        Assert.Equal("rock", Assert.Throws<Exception>(() => World.snow.GetDecorator("rock")).Message);
        // Forest's missing background throws as well, so the fallback runs only once.
        Assert.Throws<Exception>(() => World.forest.GetBackground("sea"));
        Assert.Equal("Skin(Snow)", World.snow.ToString());
    }

    [Fact]
    public void TableFindsCellsByUpperCaseIdAndThrowsOnUnknown()
    {
        World.Setup();
        // Lower-case "tr" still finds Cell_Back_TR, so ids are matched in upper case.
        Assert.Equal("Cell_Back_TR", FieldObjectTable.GetCell(FieldObjectMark.Type.Cell_Back, "tr").name);
        Assert.Equal("Cell_Front_TL", FieldObjectTable.GetCell(FieldObjectMark.Type.Cell_Front, "TL").name);
        Assert.Equal("xx", Assert.Throws<Exception>(() => FieldObjectTable.GetCell(FieldObjectMark.Type.Cell_Front, "xx")).Message);
        Assert.Equal("Coin", FieldObjectTable.GetFloatingObject(FloatingObject.Type.Coin).name);
        // Type None has no row, and the lookup throws.
        Assert.Throws<Exception>(() => FieldObjectTable.GetFloatingObject(FloatingObject.Type.None));
    }

    [Fact]
    public void GoldReviveSplitsTheCostAndIsRefusedPastGoldOrCount()
    {
        Load(SceneLoader.STAGE);
        var card = Player.instance.GetChampion("knight");
        card.gold.value = 80;
        StageManager.gold.value = 30;
        World.champion.hp = 0;
        // The cost delegate returns 100.
        var revive = new Resurrection("knight", 2, () => 100);
        revive.GoldRes();
        // Worked through: 30 stage gold plus 80 card gold covers the cost of 100. Stage gold is
        // spent first (30 to 0), and the other 70 comes from the card (80 to 10). The champion is
        // revived to 200 hp, and the count becomes 1.
        Assert.Equal((0, 10, 200f, 1), ((int)StageManager.gold, card.gold.value, World.champion.hp, revive.resCount));

        // Only 10 gold is left in total, so the revive is refused and nothing changes.
        revive.GoldRes();
        Assert.Equal((10, 1), (card.gold.value, revive.resCount));
        revive.AdRes();
        Assert.Equal(2, revive.resCount);
        // One ad revive uses up the ad option and brings the count to 2.
        Assert.False(revive.canAdRes);
        card.gold.value = 500;
        // The count is now 2, the constructor's second argument, so the revive is refused even
        // with 500 gold.
        revive.GoldRes();
        Assert.Equal((500, 2), (card.gold.value, revive.resCount));
    }

    [Fact]
    public void RegistryPreSpawnsAndHandsOutTheFirstFree()
    {
        Load(SceneLoader.STAGE);
        GameObjectPoolingSystem.TryAddPrefab(World.coinPrefab, 2);
        // The second registration of the same prefab is ignored, so the holder keeps 2 children,
        // not 4.
        GameObjectPoolingSystem.TryAddPrefab(World.coinPrefab, 2);
        var first = GameObjectPoolingSystem.GetPooledObject(World.coinPrefab);
        Assert.Equal(("Holder(Coin)", 2), (first.transform.parent.name, first.transform.parent.childCount));
        Assert.True(first.gameObject.activeSelf);
        GameObjectPoolingSystem.GetPooledObject(World.coinPrefab);
        var third = GameObjectPoolingSystem.GetPooledObject(World.coinPrefab);
        // With both pooled coins in use, a third request returns an object with no parent, outside
        // the holder.
        Assert.Null(third.transform.parent);
        first.gameObject.SetActive(false);
        // Once first is deactivated it is free again, and it is handed out before any new object
        // is made.
        Assert.Same(first, GameObjectPoolingSystem.GetPooledObject(World.coinPrefab));
    }

    [Fact]
    public void PlainPoolReusesTheFirstFreeAndGrowsByOne()
    {
        Load(SceneLoader.STAGE);
        int made = 0, handed = 0;
        // The pool starts with one monster. The delegates count creations (made) and hand-outs
        // (handed).
        var pool = new GameObjectPool<Monster>(Monster.Load("slime"), 1, m => made++, m => handed++);
        var a = pool.GetPooledObject(new Vector3(3, 0));
        var b = pool.GetPooledObject();
        // The second request finds no free monster and grows the pool by one, so made is 2.
        Assert.Equal((2, 2, 3f), (made, handed, a.transform.position.x));
        Assert.Equal(2, pool.holder.childCount);
        pool.DisableAll();
        // GetPooledObjects lists only active objects, so it is empty after DisableAll.
        Assert.Empty(pool.GetPooledObjects());
        Assert.Same(a, pool.GetPooledObject());
        // Reusing a creates nothing new.
        Assert.Equal(2, made);
    }

    [Fact]
    public void ScenePoolsGrowFromCountsAndAddPoolOnlyTopsUp()
    {
        Load(SceneLoader.STAGE);
        var effect = EffectAnimator.Play("get", new Vector3(1, 2));
        // The effect's pool is created on first use with 2 objects under PoolingSystem's object,
        // and the effect is the first sibling.
        Assert.Equal(("ObjectPool(get)", 2, 0), (effect.transform.parent.name, effect.transform.parent.childCount, effect.transform.GetSiblingIndex()));
        Assert.Same(PoolingSystem.instance.transform, effect.transform.parent.parent);
        Engine.Step(6);
        // The effect deactivates itself within 6 steps.
        Assert.False(effect.gameObject.activeSelf);

        var prefab = Resources.Load<Monster>("Monster/wolf").gameObject.AddComponent<PoolableObject>();
        var pool = PoolingSystem.GetPooledObject(prefab).transform.parent;
        // The first request for a new prefab creates a pool of 3.
        Assert.Equal(3, pool.childCount);
        PoolingSystem.AddPool(prefab, 2);
        // Asking for fewer than the pool holds leaves it alone, so AddPool only ever tops up.
        Assert.Equal(3, pool.childCount);
        PoolingSystem.AddPool(prefab, 5);
        Assert.Equal(5, pool.childCount);
    }

    static void OpenLobby(int tickets)
    {
        World.Setup();
        // The saved selection and the ticket count are set before the scene loads, so the lobby
        // opens with them.
        PlayerPrefs.SetInt("LobbyMiniGamePanel.SelectedGame", 1);
        Player_MiniGame.instance.ticket.value = tickets;
        Load(SceneLoader.STORE_SCENE);
    }

    [Fact]
    public void LobbyShowsTheSavedGameAndTicketsAndPlaysOnlyOpenGames()
    {
        OpenLobby(2);
        var player = Player_MiniGame.instance;
        Assert.Equal(3, World.thumbnails.childCount);
        Assert.Equal(("Run", "High Score : 80", false), (World.gameName.text, World.score.text, World.lockPanel.activeSelf));
        Assert.Equal(2, Enumerable.Range(0, 5).Count(i => World.tickets.GetChild(i).GetComponent<UnityEngine.UI.Toggle>().isOn));
        Assert.True(World.start.interactable);
        // With tickets below the maximum, the waiting text shows a parenthesised number.
        Assert.Matches(@"^\(\d+\)$", World.waiting.text);

        World.lobby.SelectGame(player.miniGameInfos[2]);
        Assert.True(World.lockPanel.activeSelf);
        // Selecting a locked game still saves it and shows the lock panel.
        Assert.Equal(2, PlayerPrefs.GetInt("LobbyMiniGamePanel.SelectedGame"));
        World.start.onClick.Invoke();
        Engine.Step(6);
        // Start does not leave the lobby for the locked game, and no ticket is spent.
        Assert.Equal((SceneLoader.STORE_SCENE, 2), (SceneManager.GetActiveScene().name, (int)player.ticket));

        player.ticket.value = 0;
        // Start becomes non-interactable as soon as tickets reach 0, without a step.
        Assert.False(World.start.interactable);
        player.ticket.value = 5;
        Engine.Step();
        // At 5 tickets nothing is being refilled, so the waiting text is empty.
        Assert.Equal(string.Empty, World.waiting.text);
        World.lobby.SelectGame(player.miniGameInfos[0]);
        World.start.onClick.Invoke();
        Engine.Step(6);
        // Playing an open game loads its scene and spends one ticket (5 to 4).
        Assert.Equal(("jump", 4), (SceneManager.GetActiveScene().name, (int)player.ticket));
    }

    [Fact]
    public void TicketsComeBackOnePerIntervalUpToTheMaximum()
    {
        OpenLobby(3);
        var player = Player_MiniGame.instance;
        player.UpdateTicketCount();
        int wait = player.ticketWaitingTime;
        // After ticketWaitingTime times ten steps, exactly one ticket has come back (3 to 4).
        Engine.Step(wait * 10);
        Assert.Equal(4, (int)player.ticket);
        Engine.Step(300);
        player.UpdateTicketCount();
        // After many more steps the count stops at 5, the number of ticket toggles in the lobby.
        Assert.Equal(5, (int)player.ticket);
    }

    [Fact]
    public void ThumbnailShowsLockAndHandsOnlyATrueSelectToTheLobby()
    {
        OpenLobby(1);
        var locked = World.thumbnails.GetChild(2).GetComponent<MiniGameThumbnail>();
        Assert.Equal("Sprites/MiniGame/ui_icon_minigame_puzzle_off", locked.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.False(locked.GetComponent<UnityEngine.UI.Toggle>().interactable);
        Assert.True(World.thumbnails.GetChild(1).GetComponent<UnityEngine.UI.Toggle>().isOn);
        // Select(false) leaves the lobby as it was. Select(true) switches to the locked Puzzle
        // game.
        locked.Select(false);
        Assert.Equal("Run", World.gameName.text);
        locked.Select(true);
        Assert.Equal("Puzzle", World.gameName.text);
    }

    [Fact]
    public void GameOverCountsUpThenFillsTicketsAndRetriesOnlyWithTickets()
    {
        Load("jump");
        // Time is frozen during the count-up, and the counts still finish within 60 steps.
        Time.timeScale = 0;
        World.gameOver.Float("jx", 40, 3, 250, 300, 5, 2);
        Engine.Step(60);
        Time.timeScale = 1;
        // The shown texts match the arguments 40, 3, 250 and 300, and the last argument, 2,
        // becomes the ticket bar's value.
        Assert.Equal(("40", "3", "250", "300", 2), (World.gold.text, World.gem.text, World.points.text, World.highScore.text, World.ticketBar.value));
        Assert.Equal((1f, 1f, 0f), (World.title.transform.localScale.x, World.panels[1].alpha, World.panels[1].transform.localPosition.x));
        var before = World.gameOver;
        World.retry.onClick.Invoke();
        Engine.Step();
        // Retry reloads the scene, which creates a new game-over object.
        Assert.NotSame(before, World.gameOver);

        World.gameOver.Float("jx", 1, 1, 1, 1, 5, 0);
        // With 0 tickets, retry cannot be pressed.
        Assert.False(World.retry.interactable);
        // ForceFloat shows the first panel at full alpha at once.
        Engine.Send(World.gameOver.gameObject, "ForceFloat");
        Assert.Equal(1f, World.panels[0].alpha);
        World.gameOver.Exit();
        Engine.Step();
        Assert.Equal(SceneLoader.STORE_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MiniGameTableFindsOneRowAndThrowsForNone()
    {
        World.Setup();
        Assert.Equal(3, MiniGameTable.GetDatas().Count);
        // Lookup by the lower-case id "run" returns the row named "Run".
        Assert.Equal("Run", MiniGameTable.GetMiniGameData("run").name);
        Assert.Throws<InvalidOperationException>(() => MiniGameTable.GetMiniGameData("chess"));
    }

    [Fact]
    public void SceneLoaderShowsProgressBehindTheCoverAndCompletes()
    {
        Load(SceneLoader.STAGE);
        var loader = World.loader;
        var bar = loader.GetComponentInChildren<ProgressBar>();
        bool completed = false;
        Time.timeScale = 0;
        // LoadScene sets timeScale back to 1 even though the game was paused.
        SceneLoader.LoadScene(SceneLoader.STORE_SCENE, () => completed = true);
        Assert.Equal(1, Time.timeScale);
        Engine.Step(4);
        // Four steps in, the bar has reached 90 while the dark cover is still visible.
        Assert.Equal(90, bar.value);
        Assert.True(DarkChange.instance.GetComponent<CanvasGroup>().alpha > 0);
        Engine.Step();
        Assert.True(completed);
        // On the next step the load completes: the bar reads 100, the callback has run, and the
        // new scene has its own loader.
        Assert.Equal((100, SceneLoader.STORE_SCENE), (bar.value, SceneManager.GetActiveScene().name));
        Assert.NotSame(loader, SceneLoader.instance);
        Engine.Step(20);
        // After 20 more steps the cover has faded out to alpha 0.
        Assert.Equal(0, DarkChange.instance.GetComponent<CanvasGroup>().alpha);
    }
}
