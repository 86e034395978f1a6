using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A level played in the GamePlay scene, from the lobby to its end, on the levels that ship with the game
// (level 1: colours, collect 10 red; 2: obstacles and specials, collect 3 wood and the teddy; 3: the tutorial level;
// 4: no move at the start and 3 moves for 40 blue), and level 8 of the server, the bunny under its grass.
public class PlayTests : IDisposable
{
    public void Dispose()
    {
        GameServerHost.Stop();
    }

    // ---- the way in: a player who has reached `level` logs in and starts it from its level ball ----

    static void Play(int level, Action beforeStart = null)
    {
        POPUP_DEFINE.Clear();
        POPUP_DEFINE.POPUP_STATE = 0;
        World.LoginAsGuest();
        // Earlier levels are cleared straight on the server with game_end. The client learns of it
        // only at its next start, hence the restart before looking for the ball.
        if (level > 1)
        {
            // the levels before it were cleared in an earlier session: the next start goes on from there
            for (int gid = 1; gid < level; gid++)
                Server("game_end", new JObject { ["gid"] = gid, ["score"] = 4000, ["result"] = "success" });
            World.Restart();
            SceneManager.LoadScene(Scenes.First);
            RunUntil(() => SceneManager.ActiveSceneName == "Lobby");
        }
        beforeStart?.Invoke();
        // Ball names end in the level as three digits, e.g. level 8 ends in "008". The ball must
        // also be interactable, so a locked one never matches. The search runs again on every poll
        // because the map builds its balls after the scene loads.
        Func<LevelBall> find = () => UnityEngine.Object.FindObjectsOfType<LevelBall>().FirstOrDefault(b => b.name.EndsWith(level.ToString("000")) && b.btnLevelBall.interactable);
        RunUntil(() => find() != null);
        LevelBall ball = find();
        // Press returns false when nothing was pressed, so a dead button fails here rather than
        // later.
        Assert.True(ball.btnLevelBall.Press());
        EngineLoop.RunFor(1f);
        Call("LevelInfoPopup.GameStartButton_Lobby");
        RunUntil(() => SceneManager.ActiveSceneName == "GamePlay");
        // A drag made before ReadyInput would be lost, so the level is started only once input is
        // taken.
        RunUntil(() => Event == TimelineManager.EventType.ReadyInput);
    }

    // a button's handler as the start's call command runs it: then half a second of frames
    static void Call(string target, params string[] args)
    {
        Commands.Call(target, args);
        EngineLoop.RunFor(0.5f);
    }

    /// <summary>
    /// Steps of a quarter second. Returns on timeout without failing; the asserts after it decide.
    /// </summary>
    static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float waited = 0f; !done() && waited < seconds; waited += 0.25f)
            EngineLoop.RunFor(0.25f);
    }

    /// <summary>
    /// One command goes straight to the server as a batch of one, [{cmd, params}], with the
    /// device's ca_uid added to p, and the first reply is returned. The client knows nothing of it
    /// until it asks the server again.
    /// </summary>
    static JObject Server(string cmd, JObject p)
    {
        p["ca_uid"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        return (JObject)JArray.Parse(GameServerHost.Server.Handle(new JArray(new JObject { ["cmd"] = cmd, ["params"] = p }).ToString()))[0];
    }

    static JObject User
    {
        get { return GameServerHost.Server.UserState(Singleton<LocalDataManager>.Instance.GetCAUID()); }
    }

    static TimelineManager.EventType Event
    {
        get { return TimelineManager.Instance.currentEventTypeRxProp.Value; }
    }

    /// <summary>
    /// x and y run from 1 to 7; an empty tile gives null.
    /// </summary>
    static HexaObject Block(int x, int y)
    {
        return CreateManager.Instance.SelectBlockData(x, y);
    }

    // "R", "O", ... for a normal block, the block type else; "." for an empty tile
    static string Cell(int x, int y)
    {
        HexaObject b = Block(x, y);
        if (b == null)
            return ".";
        HexaObjectAttribute a = b.hexaObjectAttribute;
        if (a.obstacleType != HexaObjectDefine.ObstacleType.None)
            return a.obstacleType.ToString();
        // The letter is picked by ColorType's int value, so the string must follow the enum's
        // order; a value over 7 throws.
        return a.blockType == HexaObjectDefine.BlockType.Normal ? "0ROYGBPK"[(int)a.colorType].ToString() : a.blockType.ToString();
    }

    static string Row(int y)
    {
        // Columns 1 to 7, left to right. An obstacle's name makes the row longer than 7
        // characters, as in row 3 of level 2.
        return string.Concat(Enumerable.Range(1, 7).Select(x => Cell(x, y)));
    }

    // a finger moved from one cell to another, as the start's drag command gives it
    static void Drag(int x1, int y1, int x2, int y2)
    {
        Commands.Touch(Block(x1, y1).transform.position, Block(x2, y2).transform.position);
        // Also stops when the game leaves GAME_PLAY, so a move that ends the level does not wait
        // the full 20 seconds.
        RunUntil(() => Event == TimelineManager.EventType.ReadyInput || GameGlobalData.INGAME_STATE != GameGlobalData.GAME_PLAY, 20f);
    }

    // waits for the game's hint and plays it
    static void PlayHint()
    {
        // If no hint shows within 15 seconds, nowHintList stays null and the next line throws.
        RunUntil(() => HintManager.Instance.nowHintList != null, 15f);
        HintList hint = HintManager.Instance.nowHintList;
        HexaObjectAttribute from = hint.moveBlock.hexaObjectAttribute, to = hint.targetBlock.hexaObjectAttribute;
        Drag(from.x, from.y, to.x, to.y);
    }

    static T Popup<T>() where T : PopupSingleton<T>
    {
        return PopupSingleton<T>.Instance;
    }

    static bool IsOpen<T>() where T : PopupSingleton<T>
    {
        T popup = Popup<T>();
        return popup != null && ((GameObject)typeof(T).GetField("Switch").GetValue(popup)).activeSelf;
    }

    /// <summary>
    /// Counts the tiles holding a block; a full board gives 49.
    /// </summary>
    static int BlockCount()
    {
        int count = 0;
        for (int x = 1; x <= 7; x++)
            for (int y = 1; y <= 7; y++)
                count += Block(x, y) != null ? 1 : 0;
        return count;
    }

    // ---- a level from its start to its end ----

    // The board, goals and moves of level 1 come from the shipped level data (the server's copy agrees).
    [Fact]
    public void TheBoardIsBuiltFromTheLevelData()
    {
        Play(1);

        Assert.Equal(49, GlobalDataManager.Instance.TileDataList.Count);
        Assert.Equal("ROYGROY", Row(1));
        Assert.Equal("ROYGRRY", Row(3));
        Assert.Equal("ROYGROY", Row(7));
        Assert.Equal("10", GoalManager.Instance.colT1.text);
        Assert.Equal(HexaObjectDefine.ColorType.Red, GoalManager.Instance.collectList[0].collectObjectType.colorType);
        Assert.Equal("20", MoveManager.Instance.MoveCountText.text);
        Assert.Contains("game_start", GameServerHost.Server.ReceivedCommands);
        Assert.Contains("board: level 1, moves 20, score 0", Commands.Show());
        Assert.False(TutorialManager.Instance.Switch.activeSelf || ItemUsePopup.Instance.Switch.activeSelf);
    }

    // A drag goes through InputManager's raycast to a swap; the match goes, blocks drop and refill; a drag that
    // makes no match swaps back and costs nothing.
    [Fact]
    public void ADragSwapsMatchesDropsAndRefills()
    {
        Play(1);

        // Swapping R and O in row 1 makes no match, so the blocks swap back: the row is unchanged
        // and no move is spent.
        Drag(1, 1, 2, 1);
        Assert.Equal("ROYGROY", Row(1));
        Assert.Equal(20, MoveManager.Instance.moveCount);

        Drag(7, 2, 7, 3);
        Assert.Equal(19, MoveManager.Instance.moveCount);
        Assert.NotEqual("ROYGRRY", Row(3));
        Assert.Equal(49, BlockCount());
        Assert.Equal(TimelineManager.EventType.ReadyInput, Event);
        // After the drop and refill, no match may be left on the board.
        Assert.False(Enumerable.Range(1, 7).Any(y => Enumerable.Range(1, 7).Any(x => ObjectUtils.Instance.isStreak_1(x, y))));
    }

    // Playing the hints to the goal: a move spends one, the red count goes down, the score goes up; the moves left
    // at the goal turn into score (finale).
    [Fact]
    public void MovesAreSpentGoalsCountDownAndTheScoreRises()
    {
        Play(1);

        int moves = 0, lastScore = 0;
        // This is capped at 15 moves so a level that will not finish cannot loop forever.
        while (GoalManager.Instance.colCount[0] > 0 && moves < 15)
        {
            int before = GoalManager.Instance.colCount[0];
            PlayHint();
            moves++;
            Assert.Equal(20 - moves, MoveManager.Instance.moveCount);
            Assert.True(GoalManager.Instance.colCount[0] <= before);
            Assert.True(ScoreManager.Instance.currentScore > lastScore);
            lastScore = ScoreManager.Instance.currentScore;
        }
        Assert.Equal(0, GoalManager.Instance.colCount[0]);
        RunUntil(() => Event == TimelineManager.EventType.GameSuccessEnd);
        Assert.Equal(0, MoveManager.Instance.moveCount);
        // Each move left at the goal adds at least 3000 points; e.g. 8 moves used leaves 12, at
        // least 36000 more.
        Assert.True(ScoreManager.Instance.currentScore >= lastScore + 3000 * (20 - moves));
    }

    // A flying special aims at what the goals still need: on level 1, the red blocks.
    [Fact]
    public void AFlyingSpecialAimsAtTheGoalColour()
    {
        Play(1);

        HexaObjectDefine.ColorType goal = GoalManager.Instance.collectList[0].collectObjectType.colorType;
        for (int i = 0; i < 5; i++)
        {
            // flyCount is set back to 0 before every pick so each of the five picks starts alike.
            DestroyManager.Instance.flyCount = 0;
            Assert.Equal(goal, ObjectUtils.Instance.GetRandomBlockByFly(Block(4, 4), new List<HexaObject>()).hexaObjectAttribute.colorType);
        }
    }

    // Obstacles act by their scripts: the boomerang and TNT set off together break the wood around them (a goal)
    // and the grass; the teddy stays under its slime until a blast clears the slime, which frees it (the other goal).
    [Fact]
    public void SpecialsBreakTheObstaclesAroundThem()
    {
        Play(2);
        Assert.Equal("ROWoodBlockWoodBlockWoodBlockOY", Row(3));
        Assert.Equal(HexaObjectDefine.ObstacleLayerType.Jandi_1, Block(6, 5).hexaObjectAttribute.obstacleLayerType);

        Drag(4, 4, 5, 4);

        Assert.Equal(0, GoalManager.Instance.colCount[0]);
        Assert.DoesNotContain("WoodBlock", Row(3));
        Assert.Equal(HexaObjectDefine.ObstacleLayerType.None, Block(6, 5).hexaObjectAttribute.obstacleLayerType);
        // The teddy at (2,7) is still under its slime after the first blast; only the second drag
        // frees it.
        Assert.Equal(HexaObjectDefine.ObstacleLayerType.Pack_1, Block(2, 7).hexaObjectAttribute.obstacleLayerType);
        Assert.Equal(1, GoalManager.Instance.colCount[1]);

        Drag(4, 5, 4, 6);
        RunUntil(() => GameGlobalData.INGAME_STATE == GameGlobalData.FINALE);

        Assert.Equal(0, GoalManager.Instance.colCount[1]);
        Assert.Equal(1, GameGlobalData.quest_bear_remove);
    }

    // The bunny of level 8 (a server level) hides under two layers of grass: a blast beside it shows it, two turns
    // later it runs under the thickest grass beside it, and clearing that grass catches it (the goal).
    [Fact]
    public void TheBunnyShowsRunsAndIsCaughtUnderTheGrass()
    {
        Play(8);
        Assert.Equal("Bunny", Cell(4, 5));

        Drag(5, 4, 4, 4);
        // jandiIndex 0 means the grass over the bunny is gone, so it shows; the two Line calls
        // pass the two turns before it runs.
        Assert.Equal(0, Block(4, 5).GetComponent<Jandi_Block>().jandiIndex);
        Line(2, 1);
        Line(2, 1);

        HexaObject bunny = Bunny();
        Assert.NotNull(bunny);
        Assert.NotEqual(Block(4, 5), bunny);
        Assert.True(bunny.GetComponent<Jandi_Block>().isBunny);
        Assert.Equal(1, GoalManager.Instance.colCount[0]);
        int x = bunny.hexaObjectAttribute.x, y = bunny.hexaObjectAttribute.y;
        for (int hit = 0; hit < 2; hit++)
        {
            // Row 6 is cleared by a line in row 7 from column 3. Any other row is cleared by a
            // line in row 4 over columns x-1 to x+1. Two hits clear the two layers.
            if (y == 6)
                Line(7, 3);
            else
                Line(4, x - 1);
        }
        Assert.Null(Bunny());
        Assert.Equal(0, GoalManager.Instance.colCount[0]);
        // game_end reaches the server only after the level ends, so the test waits for
        // clear_count.
        RunUntil(() => (int?)User["levels"]["8"]?["clear_count"] == 1);
        Assert.Equal(1, (int)User["levels"]["8"]["clear_count"]);
    }

    static HexaObject Bunny()
    {
        return Enumerable.Range(1, 7).SelectMany(x => Enumerable.Range(1, 7).Select(y => Block(x, y)))
            .FirstOrDefault(b => b != null && b.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Bunny);
    }

    // a line of three made by a swap in row y from column x on: two blue blocks, the third moved down from above it
    // (once the bunny has done running: no swap is taken before)
    static void Line(int y, int x)
    {
        // A swap made while the bunny is still running is not taken. The purple at x+2 keeps the
        // line from existing before the swap. Needs y of at least 2 and x of at most 5.
        RunUntil(() => !GameGlobalData.isCheckingTurn, 5f);
        SetColour(x, y, HexaObjectDefine.ColorType.Blue);
        SetColour(x + 1, y, HexaObjectDefine.ColorType.Blue);
        SetColour(x + 2, y, HexaObjectDefine.ColorType.Purple);
        SetColour(x + 2, y - 1, HexaObjectDefine.ColorType.Blue);
        Drag(x + 2, y - 1, x + 2, y);
    }

    // An in-game item: none left opens the shop, one bought for coins (item_buy), then used on a block (item_use)
    // without spending a move; too few coins leads to the coin shop.
    [Fact]
    public void AnItemIsBoughtAndUsedOnTheBoard()
    {
        Play(1);
        int coins = (int)User["coin"];

        Call("UIManager.UseItem", "2");
        Assert.True(IsOpen<ItemShopPopup>());
        Assert.Equal("Punch Gun", Popup<ItemShopPopup>().ItemNameText.text);
        Call("ItemShopPopup.BuyItem", "1");
        EngineLoop.RunFor(3f);
        // One Punch Gun costs 10 coins, on both the server and the client.
        Assert.Equal(coins - 10, (int)User["coin"]);
        Assert.Equal(coins - 10, NetworkManager.Instance.userInfo.coin);
        Assert.Equal(1, (int)User["items"]["2"]);

        Call("UIManager.UseItem", "2");
        Assert.True(GlobalDataManager.Instance.isPunchGunButton);
        HexaObject target = Block(4, 7);
        // Touching with the same start and end point is a tap on the target.
        Commands.Touch(target.transform.position, target.transform.position);
        RunUntil(() => Event == TimelineManager.EventType.ReadyInput);

        Assert.Contains("item_use", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(0, (int)User["items"]["2"]);
        // The item spends no move, and the board is refilled to 49.
        Assert.Equal(20, MoveManager.Instance.moveCount);
        Assert.Equal(49, BlockCount());
        Assert.False(GlobalDataManager.Instance.isPunchGunButton);

        // the bundle of 10 costs more than the coins left: the coin shop instead
        Call("UIManager.UseItem", "2");
        Call("ItemShopPopup.BuyItem", "3");
        EngineLoop.RunFor(2f);
        Assert.Equal(coins - 10, (int)User["coin"]);
        Assert.False(IsOpen<ItemShopPopup>());
        Assert.True(IsOpen<PackageCoinShop>());
        Assert.DoesNotContain(UnityEngine.Debug.Errors, e => e.Contains("IndexOutOfRange"));
    }

    // The tutorial of level 3: its first step waits for Next, its second lets only the shown swap through.
    [Fact]
    public void TheTutorialShowsItsStepsAndLimitsTheSwap()
    {
        // the tutorial rows of level 3 come from game_init_v2 (tutorialList)
        Play(3);

        Assert.True(GameGlobalData.isTutorial);
        Assert.True(TutorialManager.Instance.Switch.activeSelf);
        Assert.False(TutorialManager.Instance.isSwapAction);
        // The method name is used as it stands.
        Call("TutorialManager.CLoseNextStep");
        EngineLoop.RunFor(1f);
        Assert.True(TutorialManager.Instance.isSwapAction);

        // The first swap is not the shown one: it is refused and spends nothing, so the count
        // stays at 15. The second is let through and spends one, 15 to 14.
        Drag(5, 5, 6, 5);
        Assert.Equal(15, MoveManager.Instance.moveCount);
        Drag(3, 5, 4, 5);
        Assert.Equal(14, MoveManager.Instance.moveCount);
        Assert.False(GameGlobalData.isTutorial);
        Assert.False(TutorialManager.Instance.Switch.activeSelf);
    }

    // Level 2 cleared: the clear popup with its stars, game_end reaches the server, which opens the next level.
    [Fact]
    public void AClearedLevelShowsItsStarsAndTheServerOpensTheNextLevel()
    {
        Play(2);

        // At most 10 hints, played only while the level is in play.
        for (int i = 0; i < 10 && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY; i++)
            PlayHint();
        RunUntil(() => IsOpen<LevelClearPopup>());

        Assert.True(IsOpen<LevelClearPopup>());
        Assert.Equal(3, ScoreManager.Instance.TrophyIndex);
        // the score counts up on the popup
        RunUntil(() => Popup<LevelClearPopup>().socreText.text == ScoreManager.Instance.currentScore.ToString("#,0"), 10f);
        Assert.Equal(ScoreManager.Instance.currentScore.ToString("#,0"), Popup<LevelClearPopup>().socreText.text);
        Assert.Contains("game_end", GameServerHost.Server.ReceivedCommands);
        // Clearing level 2 raises game_level to 3 on the server.
        Assert.Equal(3, (int)User["game_level"]);
        Assert.Equal(3, (int)User["levels"]["2"]["stars"]);

        Call("LevelClearPopup.NextButton");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");
        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        // on the map the picture moves on to level 3: its ball opens and it is the level the lobby starts
        Func<bool> opened = () => UnityEngine.Object.FindObjectsOfType<LevelBall>().Any(b => b.name.EndsWith("003") && b.btnLevelBall.interactable);
        RunUntil(opened, 10f);
        Assert.True(opened());
        Assert.Equal(3, GameGlobalData.NowPlayLevel);
    }

    // ---- the rules under play ----

    // A line of three and a 2x2 square match (ObjectUtils.isStreak_1); two in a row do not.
    [Fact]
    public void ALineOfThreeOrASquareMatches()
    {
        Play(1);

        Assert.False(ObjectUtils.Instance.isStreak_1(5, 3));
        // The swap is made in the data only, checked, then reverted before the board is used
        // again.
        CreateManager.Instance.ConvertBlockData(7, 2, 7, 3);
        Assert.True(ObjectUtils.Instance.isStreak_1(7, 3));
        CreateManager.Instance.RevertBlockData();
        // the square: (1,1) O (2,1) O over (1,2) O (2,2) O
        foreach (var (x, y) in new[] { (1, 1), (2, 1), (1, 2), (2, 2) })
            Block(x, y).hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.Orange;
        Assert.True(ObjectUtils.Instance.isStreak_1(1, 1));
    }

    // Four in a row make a rocket (the moved block inside the line), a square a boomerang, five a UFO: rows 3-6 painted
    // blue and purple in turns, the listed cells red, then the red at (5,6) moved up to (5,5).
    [Theory]
    [InlineData("3,5 4,5 6,5", "Rocket")]
    [InlineData("4,4 5,4 4,5", "Boomerang")]
    [InlineData("1,5 2,5 3,5 4,5", "UFO")]
    public void BiggerMatchesMakeSpecials(string reds, string made)
    {
        Play(1);
        // Blue and purple alternate by x+y, so no two neighbours in a row or column match. Only
        // the reds and the moved red at (5,6) can make the shape; e.g. the Rocket case fills row 5
        // from x=3 to 6.
        for (int y = 3; y <= 6; y++)
            for (int x = 1; x <= 7; x++)
                SetColour(x, y, (x + y) % 2 == 0 ? HexaObjectDefine.ColorType.Blue : HexaObjectDefine.ColorType.Purple);
        foreach (string cell in (reds + " 5,6").Split(' '))
            SetColour(int.Parse(cell.Split(',')[0]), int.Parse(cell.Split(',')[1]), HexaObjectDefine.ColorType.Red);

        Drag(5, 6, 5, 5);

        List<string> specials = Enumerable.Range(1, 7).SelectMany(x => Enumerable.Range(1, 7).Select(y => Block(x, y)))
            .Where(b => b != null && b.hexaObjectAttribute.isSpecialBlock).Select(b => b.hexaObjectAttribute.blockType.ToString()).ToList();
        Assert.Contains(specials, t => t.EndsWith(made));
    }

    static void SetColour(int x, int y, HexaObjectDefine.ColorType colour)
    {
        Block(x, y).GetComponent<NormalBlockSelector>().SetColor(colour);
    }

    // No move on the board: ShuffleManager mixes the same blocks until there is one.
    [Fact]
    public void ABoardWithoutAMoveIsShuffled()
    {
        Play(4);

        Assert.True(SwapAbleManager.Instance.CheckRemoveAble());
        var colours = Enumerable.Range(1, 7).SelectMany(y => Row(y)).GroupBy(c => c).ToDictionary(g => g.Key, g => g.Count());
        // The counts sum to 49: the shuffle mixes the same blocks, while row 1 no longer reads as
        // the level's own layout.
        Assert.Equal(new Dictionary<char, int> { ['R'] = 10, ['O'] = 11, ['Y'] = 10, ['G'] = 9, ['B'] = 9 }, colours);
        Assert.NotEqual("ROYGBRO", Row(1));
    }

    // Out of moves: the continue popup sells 5 moves for coins; declined the second time, the level is lost.
    [Fact]
    public void OutOfMovesTheContinuePopupSellsMovesThenTheLevelFails()
    {
        Play(4);
        int coins = (int)User["coin"], lives = (int)User["life"];

        for (int i = 0; i < 6 && MoveManager.Instance.moveCount > 0; i++)
            PlayHint();
        RunUntil(() => IsOpen<ComtinuePopup>());
        EngineLoop.RunFor(1f);
        Call("ComtinuePopup.ContinueButton");
        // the five moves come in one by one
        RunUntil(() => MoveManager.Instance.moveCount == 5 && Event == TimelineManager.EventType.ReadyInput);
        Assert.Equal(5, MoveManager.Instance.moveCount);
        // The moves are paid in coins, and the client must show the server's new balance.
        Assert.True((int)User["coin"] < coins);
        Assert.Equal((int)User["coin"], NetworkManager.Instance.userInfo.coin);

        for (int i = 0; i < 10 && MoveManager.Instance.moveCount > 0; i++)
            PlayHint();
        RunUntil(() => IsOpen<ComtinuePopup>());
        EngineLoop.RunFor(1f);
        Call("ComtinuePopup.Close");
        RunUntil(() => IsOpen<LevelFailPopup>());

        Assert.True(IsOpen<LevelFailPopup>());
        // Declining the continue fails the level: one life and one fail_count on the server.
        Assert.Equal(lives - 1, (int)User["life"]);
        Assert.Equal(1, (int)User["levels"]["4"]["fail_count"]);
    }

    // Quitting goes through the pause popup; it counts as a lost level and goes back to the lobby.
    [Fact]
    public void QuittingAsksFirstAndCountsAsALoss()
    {
        Play(1);

        Call("UIManager.PauseButton");
        Assert.True(IsOpen<InGameOptionPopup>());
        Assert.Equal("GamePlay", SceneManager.ActiveSceneName);
        Call("InGameOptionPopup.GameQuit");
        RunUntil(() => SceneManager.ActiveSceneName == "Lobby");

        Assert.Equal("Lobby", SceneManager.ActiveSceneName);
        // Quitting from the pause popup is recorded on the server as a lost level.
        Assert.Equal(1, (int)User["game_fail_count"]);
    }
}
