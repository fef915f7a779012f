/*
 * The start: sets up the engine's part (World), then runs every job the game's code offers as the
 * game would, stepping frames between, and prints what comes back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Field;
using MiniGame;

/// <summary>
/// Runs the numbered jobs in one fixed order against the scenes and assets that World registers.
/// Later jobs read state left by earlier ones, such as the stage gold, the selected skin and the
/// current scene, so reordering or removing a job changes what later jobs print.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every output line has the form "[job] result". The job tag groups lines by job number, and
    /// the result is formatted with its ToString.
    /// </summary>
    static void Print(string job, object result)
    {
        Console.WriteLine($"[{job}] {result}");
    }

    /// <summary>
    /// Reads the mark's SpriteRenderer, so it needs a mark that has one. The null-conditional on
    /// sprite makes a mark with no sprite print an empty name instead of throwing.
    /// </summary>
    static string Show(FieldObjectMark mark)
    {
        var sr = mark.GetComponent<SpriteRenderer>();
        return $"{mark.name}: sprite={sr.sprite?.name} layer={sr.sortingLayerName} order={sr.sortingOrder} flip={sr.flipX} scale={mark.transform.localScale.x}";
    }

    /// <summary>
    /// Keeps a job that throws from ending the run. Success prints "no exception"; a failure prints
    /// only the exception's type name and message.
    /// </summary>
    static void Try(string job, Action action)
    {
        try {
            action();
            Print(job, "no exception");
        }
        catch (Exception e) {
            Print(job, $"{e.GetType().Name}: {e.Message}");
        }
    }

    /// <summary>
    /// Returns 0 once every job has run. An exception outside Try stops the program at that job.
    /// </summary>
    public static int Main()
    {
        // Must come before any scene load, because the scene names are only registered with Engine
        // inside Setup.
        World.Setup();
        // Building the stage fills World.marks, champion, championBody, jungle and boss, which the
        // first jobs read.
        SceneManager.LoadScene(SceneLoader.STAGE);
        // Steps once so the stage objects built by World are in place before their marks are read.
        Engine.Step();

        // 1. Mark preview
        World.marks.ForEach(mark => Print("1 mark", Show(mark)));
        // Switches to Snow and then reads the first mark, which World places as a front cell with
        // id "tl".
        World.snow.Use();
        Print("1 mark", "after Snow.Use: " + Show(World.marks[0]));
        // Goes back to Forest, the table's default skin, so later jobs see the same skin as at
        // start.
        World.forest.Use();

        // 2. Mark submit
        var monsterMark = World.marks[2];
        monsterMark.AddCharacterSpawnEvent(c => Print("2 submit", $"listener added before Submit saw {c.name}"));
        monsterMark.OnSubmit += spawn => Print("2 submit", $"OnSubmit {spawn.name}");
        // Submits every mark, not only the monster mark. The loop that follows then reads
        // submitted on each of them.
        World.marks.ForEach(mark => mark.Submit());
        monsterMark.AddCharacterSpawnEvent(c => Print("2 submit", $"listener added after Submit saw {c.name}"));
        World.marks.ForEach(mark => Print("2 submit", $"{mark.name} -> {mark.submitted.name} under {mark.submitted.transform.parent.name} at {mark.submitted.transform.position}, preview shown={mark.GetComponent<SpriteRenderer>().enabled}"));
        // Wrapped in Try, so asking a monster mark for a Cell prints an exception, if there is
        // one, instead of ending the run.
        Try("2 submit<Cell> on a monster mark", () => monsterMark.Submit<Cell>());
        // Steps before reading the bush sprite, because a FieldObject only subscribes to the skin
        // in Start and Decorator sets its sprite in SetSkin.
        Engine.Step();
        Print("2 submit", $"bush sprite={World.marks[4].submitted.GetComponent<SpriteRenderer>().sprite.name}");

        // 3. Spawner
        var monsterSpawner = (Spawner)monsterMark.submitted;
        var coinSpawner = (Spawner)World.marks[3].submitted;
        // Calls GetSpanwed before any Visit, inside Try, so the empty-spawner case is printed
        // whatever it does.
        Try("3 GetSpanwed before Visit", () => coinSpawner.GetSpanwed<FloatingObject>());
        var slime = monsterSpawner.Visit<Monster>();
        Print("3 spawner", $"{monsterSpawner.name} made {slime.name} at {slime.transform.position}");
        var first = coinSpawner.Visit<FloatingObject>();
        var second = coinSpawner.Visit<FloatingObject>();
        // The first pickup's parent is taken as its holder. The count covers only children that
        // are active, after two visits to the same spawner.
        var holder = first.transform.parent;
        Print("3 spawner", $"{coinSpawner.name}: live pickups after two visits={Enumerable.Range(0, holder.childCount).Count(i => holder.GetChild(i).gameObject.activeSelf)}, latest at {second.transform.position}");

        // 4. Boss and jungle spawners
        foreach (var spawner in new[] { World.jungle, World.boss }) {
            Print("4 boss", $"{spawner.name}: child {spawner.transform.GetChild(0).name}, placeholder shown={spawner.GetComponent<SpriteRenderer>().enabled}");
        }

        // 5. Pickups
        Engine.Send(second.gameObject, "OnTriggerEnter2D", World.championBody);
        Print("5 pickup", $"coin: gold={(int)StageManager.gold}, active={second.gameObject.activeSelf}");
        var gem = FloatingObject.Generate(FloatingObject.Type.Gem);
        Engine.Send(gem.gameObject, "OnTriggerEnter2D", World.championBody);
        // Drops hp from 200 to 100 so the potion has room to heal. Champion.Heal caps the result
        // at maxHp, which is 200.
        World.champion.hp = 100;
        var potion = FloatingObject.Generate(FloatingObject.Type.Potion);
        Engine.Send(potion.gameObject, "OnTriggerEnter2D", World.championBody);
        Print("5 pickup", $"gem: gems={StageManager.gem}; potion: hp={World.champion.hp}/{World.champion.maxHp}");
        var ignored = FloatingObject.Generate(FloatingObject.Type.Coin);
        // The added collider sits on the first mark's own object and has no tag. This tests a
        // touch by something other than the champion.
        Engine.Send(ignored.gameObject, "OnTriggerEnter2D", World.marks[0].GetComponent<SpriteRenderer>().gameObject.AddComponent<Collider2D>());
        Print("5 pickup", $"untagged collider: gold={(int)StageManager.gold}, active={ignored.gameObject.activeSelf}");
        Engine.Send(ignored.gameObject, "OnBecameInvisible");
        // The labels count one step as 0.1 s. Fifty steps are printed as 5 s, and two more as 5.2
        // s, so the output falls on each side of a 5 s wait.
        Engine.Step(50);
        Print("5 pickup", $"after 5 s off screen active={ignored.gameObject.activeSelf}");
        Engine.Step(2);
        Print("5 pickup", $"after 5.2 s off screen active={ignored.gameObject.activeSelf}");

        // 6. Skins
        Print("6 skin", $"selected {Skin.selected}; front TL={Skin.selected.GetCellSprite(Cell.Type.Front, "tl").name}; unknown={Skin.selected.GetCellSprite(Cell.Type.Front, "zz")?.name ?? "null"}");
        // MakeSkin gives a "bush" set only to Forest, so this asks Snow for a set it lacks.
        Print("6 skin", $"Snow bush falls back to {World.snow.GetDecorator("bush")[0].name}; sky={World.snow.GetBackground("sky").name}; bgm={World.snow.GetBgm().name}; env={World.snow.GetEnv().name}");
        // "rock" is in neither skin's decorators, so the call runs inside Try.
        Try("6 skin unknown decorator", () => World.snow.GetDecorator("rock"));
        // Added after the earlier skin switches, so only the two Use calls that follow can reach
        // this listener.
        Skin.AddEvent(skin => Print("6 skin", $"listener got {skin}"));
        World.snow.Use();
        World.forest.Use();

        // 7. Field object table
        Print("7 table", $"back tr={FieldObjectTable.GetCell(FieldObjectMark.Type.Cell_Back, "tr").name}; default skin={FieldObjectTable.GetDefaultSkin()}; coin={FieldObjectTable.GetFloatingObject(FloatingObject.Type.Coin).name}");
        // "xx" is not among the table's cell ids.
        Try("7 table unknown cell", () => FieldObjectTable.GetCell(FieldObjectMark.Type.Cell_Front, "xx"));
        // The table's pickup map holds only Coin, Gem and Potion, so None has no entry.
        Try("7 table unmapped pickup", () => FieldObjectTable.GetFloatingObject(FloatingObject.Type.None));

        // 8. Revive
        var card = Player.instance.GetChampion("knight");
        var revive = new Resurrection("knight", 2, () => 100);
        // Sets hp to 0 so the champion is down when the revives run. Champion.Resurrection sets hp
        // back to maxHp.
        World.champion.hp = 0;
        Print("8 revive", $"stage gold={(int)StageManager.gold}, card gold={card.gold.value}, canGoldRes={revive.canGoldRes}");
        revive.GoldRes();
        Print("8 revive", $"gold revive: stage gold={(int)StageManager.gold}, card gold={card.gold.value}, hp={World.champion.hp}, count={revive.resCount}");
        revive.AdRes();
        Print("8 revive", $"ad revive: count={revive.resCount}, canAdRes={revive.canAdRes}");
        // A third revive, after one gold revive and one ad revive; the print labels this state as
        // the cap.
        revive.GoldRes();
        Print("8 revive", $"at the cap: count={revive.resCount}, card gold={card.gold.value}");

        // 9. Static pool registry
        GameObjectPoolingSystem.Clear();
        GameObjectPoolingSystem.TryAddPrefab(World.coinPrefab, 2);
        var pooled = GameObjectPoolingSystem.GetPooledObject(World.coinPrefab);
        var pooled2 = GameObjectPoolingSystem.GetPooledObject(World.coinPrefab);
        // A third request against two pre-added coins. The print uses "scene root" when this
        // object has no parent.
        var pooled3 = GameObjectPoolingSystem.GetPooledObject(World.coinPrefab);
        Print("9 registry", $"{pooled.name} under {pooled.transform.parent?.name}, third {pooled3.name} under {pooled3.transform.parent?.name ?? "scene root"}, all active={pooled.gameObject.activeSelf && pooled2.gameObject.activeSelf && pooled3.gameObject.activeSelf}");

        // 10. Plain pool
        var pool = new GameObjectPool<Monster>(Monster.Load("slime"), 1, m => Print("10 pool", $"Constructor {m.name}"), m => Print("10 pool", $"OnSpawn {m.name}"));
        var a = pool.GetPooledObject(new Vector3(3, 0));
        var b = pool.GetPooledObject();
        Print("10 pool", $"{pool.holder.name}: {pool.GetPooledObjects().Count()} handed out, a at {a.transform.position}");
        // After DisableAll, the handed-out count is printed again, and a new request is compared
        // with the first object to check for reuse.
        pool.DisableAll();
        Print("10 pool", $"after DisableAll {pool.GetPooledObjects().Count()} handed out; reused first={pool.GetPooledObject() == a}");

        // 11. Scene pools
        var effect = EffectAnimator.Play("get", new Vector3(1, 2));
        Print("11 scene pool", $"{effect.transform.parent.name} holds {effect.transform.parent.childCount}, first sibling={effect.transform.GetSiblingIndex() == 0}, at {effect.transform.position}");
        // Adds PoolableObject to the slime prefab that Resources.Load returns. Later loads of
        // "Monster/slime" therefore carry the component too.
        var monsterPoolable = Monster.Load("slime").gameObject.AddComponent<PoolableObject>();
        // Asks for an object before any AddPool for this prefab. The two AddPool calls then show
        // how the pool's size responds to 2 and then to 5.
        var fromNew = PoolingSystem.GetPooledObject(monsterPoolable);
        PoolingSystem.AddPool(monsterPoolable, 2);
        Print("11 scene pool", $"unknown prefab got {fromNew.transform.parent.name} of {fromNew.transform.parent.childCount}; AddPool(2) keeps {fromNew.transform.parent.childCount}");
        PoolingSystem.AddPool(monsterPoolable, 5);
        Print("11 scene pool", $"AddPool(5) tops up to {fromNew.transform.parent.childCount}");
        // At the labels' 0.1 s per step, six steps come to 0.6 s, past the effect's 0.5 s time.
        Engine.Step(6);
        Print("11 scene pool", $"effect back in its pool after its time: active={effect.gameObject.activeSelf}");

        // 16. Scene loader, 12/13. Lobby and thumbnails
        SceneLoader.LoadStoreScene();
        // World.loader is whatever SceneLoader was built last. The next six steps print the
        // progress bar and the cover alpha.
        var bar = World.loader.GetComponentInChildren<ProgressBar>();
        for (int i = 0; i < 6; i++) {
            Engine.Step();
            Print("16 loader", $"scene={SceneManager.GetActiveScene().name} progress={bar.value} cover={DarkChange.instance.GetComponent<CanvasGroup>().alpha:F1}");
        }
        // Ten more steps, then the cover alpha is printed once more.
        Engine.Step(10);
        Print("16 loader", $"cover={DarkChange.instance.GetComponent<CanvasGroup>().alpha:F1}");

        // The mini-game player asset starts with 3 of 5 tickets and a recovery time of 10.
        var player = Player_MiniGame.instance;
        LobbyMiniGamePanel.Float();
        // Lists every thumbnail under the holder, along with its icon and its toggle's state.
        for (int i = 0; i < World.thumbnails.childCount; i++) {
            var thumb = World.thumbnails.GetChild(i);
            Print("13 thumbnail", $"{thumb.name}: icon={thumb.GetComponent<Image>().sprite.name}, toggle interactable={thumb.GetComponent<Toggle>().interactable}, on={thumb.GetComponent<Toggle>().isOn}");
        }
        // Local helpers, so the same lobby and ticket state can be printed again after each
        // change. saved reads the PlayerPrefs key "LobbyMiniGamePanel.SelectedGame".
        void ShowLobby() => Print("12 lobby", $"{World.gameName.text}: {World.gameContent.text} / {World.score.text}, locked={World.lockPanel.activeSelf}, example={World.example.sprite?.name ?? "none"}, saved={PlayerPrefs.GetInt("LobbyMiniGamePanel.SelectedGame")}");
        void ShowTickets() => Print("12 lobby", $"tickets {(int)player.ticket}/{player.maxTicket}: lit={Enumerable.Range(0, World.tickets.childCount).Count(i => World.tickets.GetChild(i).GetComponent<Toggle>().isOn)}, start enabled={World.start.interactable}, wait=\"{World.waiting.text}\"");
        ShowLobby();
        ShowTickets();
        // Selects the third thumbnail. The print after Start labels it the locked game, so the
        // scene name shows whether the start went through.
        World.thumbnails.GetChild(2).GetComponent<MiniGameThumbnail>().Select(true);
        ShowLobby();
        World.start.onClick.Invoke();
        Engine.Step();
        Print("12 lobby", $"locked game: scene={SceneManager.GetActiveScene().name}, tickets={(int)player.ticket}");
        Engine.Step(25);
        ShowTickets();
        // Setting tickets to 0 and then to the maximum of 5, with a step after each, shows the
        // start button and waiting text at both ends.
        player.ticket.value = 0;
        Engine.Step();
        ShowTickets();
        player.ticket.value = 5;
        Engine.Step();
        ShowTickets();
        // Selects the first thumbnail and presses Start again, then gives the load six steps
        // before printing the scene.
        World.thumbnails.GetChild(0).GetComponent<MiniGameThumbnail>().Select(true);
        World.start.onClick.Invoke();
        Engine.Step(6);
        Print("12 lobby", $"open game: scene={SceneManager.GetActiveScene().name}, tickets={(int)player.ticket}");

        // 14. Game-over panel
        World.gameOver.Float("jx", 40, 3, 250, 300, player.maxTicket, (int)player.ticket);
        for (int i = 0; i < 8; i++) {
            Engine.Step(5);
            Print("14 game over", $"gold={World.gold.text} gem={World.gem.text} score={World.points.text} high={World.highScore.text} tickets={World.ticketBar.value} title scale={World.title.transform.localScale.x:F1} alpha={World.title.color.a:F1} panels={string.Join(",", World.panels.Select(p => $"{p.transform.localPosition.x:F1}/{p.alpha:F1}"))}");
        }
        Print("14 game over", $"retry enabled={World.retry.interactable}");
        // Retry reloads the scene, and World.BuildMiniGame reassigns gameOver when it builds the
        // scene again. A reference that differs from this one shows the scene was rebuilt.
        var before = World.gameOver;
        World.retry.onClick.Invoke();
        Engine.Step();
        Print("14 game over", $"retry reloaded {SceneManager.GetActiveScene().name}: new panel={World.gameOver != before}");
        World.gameOver.DebugFloat();
        // ForceFloat is sent by name as a message, and the title and panels are printed straight
        // after it.
        Engine.Send(World.gameOver.gameObject, "ForceFloat");
        Print("14 game over", $"ForceFloat: title scale={World.title.transform.localScale.x:F1}, panels={string.Join(",", World.panels.Select(p => $"{p.transform.localPosition.x:F1}/{p.alpha:F1}"))}");
        World.gameOver.Exit();
        Engine.Step();
        Print("14 game over", $"Exit -> {SceneManager.GetActiveScene().name}");

        // 15. Mini-game table
        Print("15 table", string.Join(", ", MiniGameTable.GetDatas().Select(d => $"{d.id}={d.name}")));
        Print("15 table", $"run: {MiniGameTable.GetMiniGameData("run").content}");
        // "chess" is not in the table, so the lookup runs inside Try.
        Try("15 table unknown id", () => MiniGameTable.GetMiniGameData("chess"));

        // 16. Scene loader with a completion callback
        SceneLoader.LoadScene(SceneLoader.STAGE, () => Print("16 loader", $"OnComplete in {SceneManager.GetActiveScene().name}"));
        // Six steps give the load and its callback time to finish before Main returns.
        Engine.Step(6);
        return 0;
    }
}
