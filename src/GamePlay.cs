using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the game scene: marks the scene, builds the level being played (board, sub boards, goals,
/// moves, stars) from the level data, starts the intro slide, and holds the scene objects that the managers and
/// popups share (popup parent, loading blocker, coin and medal counters, sale timer, obstacle tutorial button).
/// </summary>
public class GamePlay : Singleton<GamePlay>
{
    [Header("Scene")]
    public Transform PopupTr;
    public GameObject LoadingBlocker;
    public GameObject LoadingTextAni;
    public GameObject devObject;
    public BoardShaker boardShaker;
    public RectTransform topUI;

    [Header("EarnEffect")]
    public Transform CoinPos;
    public Transform MedalPos;

    [Header("Coin sale")]
    public GameObject SaleTimeObj;
    public Text SaleTimeText;

    [Header("Tutorial")]
    public GameObject ObstacleTutorialButtonObject;

    [Header("Dev")]
    public Text questText;

    // 0: first in-game music, 1: second one (chosen per play)
    public int ingameBGMIdx = 0;
    // sub boards of the level (played one after another)
    public int subLevelCount = 0;
    // most "bring down" objects on the board at once
    public int bringDownMaxCount = 0;
    // in-game items used during this play, for the app events
    public List<string> IngameItemUseList = new List<string>();

    // obstacle tutorials of treasure levels (TutorialPlayPopup.tutoIDX)
    private const int TUTO_SHIELD = 4;
    private const int TUTO_COLOR_PAPER = 5;
    private const int TUTO_SHIELD_COLOR_PAPER = 6;

    protected GamePlay()
    {
    }

    private void Awake()
    {
        GameGlobalData.CURRENT_SCENE = GameGlobalData.INGAME_SCENE;
        GameGlobalData.INGAME_STATE = GameGlobalData.GAME_START;
        POPUP_DEFINE.POPUP_STATE = 0;
        Time.timeScale = 1f;

        IngameItemUseList.Clear();

        SetActive(LoadingBlocker, false);
        SetActive(LoadingTextAni, false);
        SetActive(ObstacleTutorialButtonObject, false);
    }

    private void Start()
    {
        ingameBGMIdx = Random.Range(0, 2);

        LoadLevel();

        CheckSale();

        Singleton<SlideManager>.Instance.ShowSlide_GameStart();

        // earn effect targets of the item shop, skip button hidden
        Singleton<UIManager>.Instance.InitPositions();
    }

    private void Update()
    {
        if (SaleTimeObj != null && SaleTimeObj.activeSelf && SaleTimeText != null)
        {
            CoinSaleInfo_Json sale = Singleton<NetworkManager>.Instance.coinSaleInfo;
            int remain = sale != null ? Mathf.Max(0, sale.remain_time) : 0;
            SaleTimeText.text = string.Format("{0:00}:{1:00}:{2:00}", remain / 3600, remain / 60 % 60, remain % 60);
        }
    }

    #region Level
    /// <summary>
    /// Builds the level GameGlobalData.NowPlayLevel (or the treasure level NowPlayTreasureLevel) from the level list.
    /// </summary>
    void LoadLevel()
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;

        GameInfoBase_Json info = null;
        int moves = 0;
        bool isDrop = false;

        if (GameGlobalData.isTreauseLevel)
        {
            int index = GameGlobalData.NowPlayTreasureLevel - 1;
            if (network.tBoxlevelInfoList == null || index < 0 || index >= network.tBoxlevelInfoList.Count)
            {
                Debug.LogError("[GamePlay] no treasure level " + GameGlobalData.NowPlayTreasureLevel);
                return;
            }

            tBoxGameInfo_Json treasure = network.tBoxlevelInfoList[index];
            info = treasure;
            moves = treasure.moves;
            isDrop = treasure.is_drop;

            GameGlobalData.star_point_1 = treasure.star_point;
            GameGlobalData.star_point_2 = treasure.star_point;
            GameGlobalData.star_point_3 = treasure.star_point;
        }
        else
        {
            int index = GameGlobalData.NowPlayLevel - 1;
            bool mapTool = GameGlobalData.mapToolData != string.Empty;
            if (!mapTool && (network.levelInfoList == null || index < 0 || index >= network.levelInfoList.Count))
            {
                Debug.LogError("[GamePlay] no level " + GameGlobalData.NowPlayLevel);
                return;
            }

            // the map tool plays the level the server answered to get_game (TestStart)
            GameInfo_Json level = mapTool ? JsonUtility.FromJson<GameStart_Json>(new JSONObject(GameGlobalData.mapToolData).list[0].ToString()).gameInfo : network.levelInfoList[index];
            info = level;
            moves = GameGlobalData.isChallenge ? level.moves_crystal : level.moves;
            isDrop = level.is_drop;

            GameGlobalData.star_point_1 = level.star_point_1;
            GameGlobalData.star_point_2 = level.star_point_2;
            GameGlobalData.star_point_3 = level.star_point_3;
        }

        GameGlobalData.GAME_MODE = info.game_mode;
        Singleton<GlobalDataManager>.Instance.isStartDropBlock = isDrop;
        bringDownMaxCount = info.bringdown_count;

        Singleton<MoveManager>.Instance.moveCount = moves;
        GameGlobalData.remainMoveCount = moves;
        Singleton<MoveManager>.Instance.InitMoveCount();

        DataParsingManager parser = Singleton<DataParsingManager>.Instance;

        GameGlobalData.collectList = string.IsNullOrEmpty(info.collect_data) ? null : parser.ConvertCollectObjectString(info.collect_data);
        if (GameGlobalData.collectList == null)
        {
            GameGlobalData.collectList = new List<CollectObject>();
        }

        SetDropAddList(info.block_data_add);
        Singleton<GameManager>.Instance.SettingFenceData(info.fence_data);

        List<BlockDataObject> blocks = string.IsNullOrEmpty(info.block_data) ? null : parser.ConvertTextToBlockDataObjectList(info.block_data);
        List<TileDataObject> tiles = string.IsNullOrEmpty(info.tile_data) ? null : parser.ConvertTextToTileDataObjectList(info.tile_data);

        Singleton<GameManager>.Instance.GameStart(blocks, tiles, info.drop_rate);
        Singleton<GameManager>.Instance.SettingMiddleLayer(info.middle_data);

        // the goals read the board (the splash goal counts its tiles)
        Singleton<GoalManager>.Instance.Init(GameGlobalData.collectList);

        LoadSubLevels();

        Singleton<ScoreManager>.Instance.Init();
    }

    /// <summary>
    /// Builds the sub boards of the level beside the main one (GameManager.SubBlocks / SubTiles); GameManager moves
    /// to them one after another once a board is cleared.
    /// </summary>
    void LoadSubLevels()
    {
        NetworkManager network = Singleton<NetworkManager>.Instance;
        List<GameInfoBase_Json> subLevels = new List<GameInfoBase_Json>();
        List<int> orders = new List<int>();

        if (GameGlobalData.isTreauseLevel)
        {
            if (network.tBoxsubLevelInfo != null)
            {
                List<tBoxSubGameInfo_Json> found = network.tBoxsubLevelInfo.FindAll(item => item.gid == GameGlobalData.NowPlayTreasureLevel);
                found.Sort((a, b) => a.order.CompareTo(b.order));
                for (int i = 0; i < found.Count; i++)
                {
                    subLevels.Add(found[i]);
                    orders.Add(found[i].order);
                }
            }
        }
        else
        {
            if (network.subLevelInfo != null)
            {
                List<SubGameInfo_Json> found = network.subLevelInfo.FindAll(item => item.gid == GameGlobalData.NowPlayLevel);
                found.Sort((a, b) => a.order.CompareTo(b.order));
                for (int i = 0; i < found.Count; i++)
                {
                    subLevels.Add(found[i]);
                    orders.Add(found[i].order);
                }
            }
        }

        GameManager gameManager = Singleton<GameManager>.Instance;
        int boardCount = gameManager.SubBlocks != null ? gameManager.SubBlocks.Length : 0;
        if (gameManager.SubTiles != null)
        {
            boardCount = Mathf.Min(boardCount, gameManager.SubTiles.Length);
        }

        subLevelCount = Mathf.Min(subLevels.Count, boardCount);

        CreateManager createManager = Singleton<CreateManager>.Instance;
        createManager.subBlockDataList = new List<Dictionary<string, HexaObject>>();
        createManager.subTileDataList = new List<Dictionary<string, TileObject>>();

        for (int i = 0; i < subLevelCount; i++)
        {
            createManager.subBlockDataList.Add(new Dictionary<string, HexaObject>());
            createManager.subTileDataList.Add(new Dictionary<string, TileObject>());
        }

        DataParsingManager parser = Singleton<DataParsingManager>.Instance;
        for (int i = 0; i < subLevelCount; i++)
        {
            // sub board i is order i + 2 (the main board is order 1)
            int order = i + 2;
            GameInfoBase_Json sub = subLevels[i];

            if (!string.IsNullOrEmpty(sub.tile_data))
            {
                createManager.SetBackgroundTilesSub(parser.ConvertTextToTileDataObjectList(sub.tile_data), order);
            }
            if (!string.IsNullOrEmpty(sub.block_data))
            {
                createManager.SetSubBlocks(parser.ConvertTextToBlockDataObjectList(sub.block_data), order);
            }
        }
    }

    // Blocks that drop in per column once the board's own blocks are used (block_data_add: columns joined by '&').
    void SetDropAddList(string blockDataAdd)
    {
        GameManager gameManager = Singleton<GameManager>.Instance;

        if (string.IsNullOrEmpty(blockDataAdd))
        {
            gameManager.dropAddList = null;
            return;
        }

        gameManager.dropAddList = new List<List<DropObjectType>>();
        for (int i = 0; i < 9; i++)
        {
            gameManager.dropAddList.Add(new List<DropObjectType>());
        }

        List<List<BlockDataObject>> addList = Singleton<DataParsingManager>.Instance.ConvertTextToExtraBlockDataObjectList(blockDataAdd);
        for (int i = 0; i < addList.Count; i++)
        {
            for (int j = 0; j < addList[i].Count && j < gameManager.dropAddList.Count; j++)
            {
                BlockDataObject data = addList[i][j];
                if (data == null)
                {
                    continue;
                }

                DropObjectType drop = new DropObjectType();
                drop.blockType = (HexaObjectDefine.BlockType)data.blockType;
                drop.colorType = (HexaObjectDefine.ColorType)data.colorType;
                drop.obstacleType = (HexaObjectDefine.ObstacleType)data.obstacleType;
                drop.modeIndex = data.modeIndex;
                gameManager.dropAddList[j].Add(drop);
            }
        }
    }
    #endregion

    #region Scene objects
    /// <summary>
    /// Shakes the goal panel at the top (a goal was collected).
    /// </summary>
    public void ShakeTopUI()
    {
        if (topUI == null)
        {
            return;
        }

        topUI.DOComplete(true);
        topUI.DOShakePosition(0.3f, 8f, 10, 90f);
    }

    public void vibratePhone()
    {
        if (!GameGlobalData.isEffect)
        {
            return;
        }

#if UNITY_ANDROID || UNITY_IOS
        Handheld.Vibrate();
#endif
    }

    /// <summary>
    /// Shows the coin sale timer while a coin sale runs.
    /// </summary>
    public void CheckSale()
    {
        CoinSaleInfo_Json sale = Singleton<NetworkManager>.Instance.coinSaleInfo;
        SetActive(SaleTimeObj, sale != null && sale.remain_time > 0);
    }

    /// <summary>
    /// Treasure levels with shields and/or colour paper get a button that opens their tutorial;
    /// the first time, the tutorial opens by itself.
    /// </summary>
    public void CheckObstacleTutorialButton()
    {
        int tutoIndex = GetObstacleTutorialIndex();
        if (tutoIndex == 0)
        {
            SetActive(ObstacleTutorialButtonObject, false);
            return;
        }

        TutorialPlayPopup tutorial = PopupSingleton<TutorialPlayPopup>.Instance;
        tutorial.tutoIDX = tutoIndex;

        LocalDataManager localData = Singleton<LocalDataManager>.Instance;
        bool isSeen = tutoIndex == TUTO_SHIELD ? localData.GetShowSheildTutorial() != 0
            : tutoIndex == TUTO_COLOR_PAPER ? localData.GetShowColorPaperTutorial() != 0
            : localData.GetShowSheildColorPaperTutorial() != 0;

        SetActive(ObstacleTutorialButtonObject, true);

        if (!isSeen)
        {
            tutorial.isShowButton = false;
            tutorial.ShowPopup();
        }
    }

    int GetObstacleTutorialIndex()
    {
        bool hasShield = false;
        Dictionary<string, HexaObject> blocks = Singleton<GlobalDataManager>.Instance.BlockDataList;
        if (blocks != null)
        {
            foreach (HexaObject block in blocks.Values)
            {
                if (block != null && block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield)
                {
                    hasShield = true;
                    break;
                }
            }
        }

        bool hasColorPaper = GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH;
        if (!hasColorPaper && GameGlobalData.collectList != null)
        {
            hasColorPaper = GameGlobalData.collectList.Exists(item => item.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.SplashTile);
        }

        if (hasShield && hasColorPaper)
        {
            return TUTO_SHIELD_COLOR_PAPER;
        }
        if (hasShield)
        {
            return TUTO_SHIELD;
        }
        if (hasColorPaper)
        {
            return TUTO_COLOR_PAPER;
        }
        return 0;
    }
    #endregion

    #region Quest
    /// <summary>
    /// Clears the quest counts of this play (GameManager.quest_cnt_1..3).
    /// </summary>
    public void InitQuestCount()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        gameManager.quest_cnt_1 = 0;
        gameManager.quest_cnt_2 = 0;
        gameManager.quest_cnt_3 = 0;

        ShowQuestText();
    }

    /// <summary>
    /// Dev build: shows the quest counts of this play.
    /// </summary>
    public void ShowQuestText()
    {
        if (questText == null)
        {
            return;
        }

        GameManager gameManager = Singleton<GameManager>.Instance;
        questText.text = string.Format("Q1 : {0}  Q2 : {1}  Q3 : {2}", gameManager.quest_cnt_1, gameManager.quest_cnt_2, gameManager.quest_cnt_3);
    }
    #endregion

    static void SetActive(GameObject go, bool isActive)
    {
        if (go != null)
        {
            go.SetActive(isActive);
        }
    }
}
