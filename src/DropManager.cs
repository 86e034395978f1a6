/*
 * Runs the board's refill phase and drives per-frame UI upkeep. Awake watches the timeline's event
 * type, and when it becomes Destroy_End, DropStart raises GameGlobalData.isDropStart. While that
 * flag is set, Update calls CheckTileList each frame, which asks droppable blocks above each empty
 * tile to find a route, or has CreateManager make a new block. CheckBlockState then ends the phase
 * once no droppable block is off Sit and no isStopToLint column flag is set, and hands over to the
 * match check. The same Update also refreshes league, coin and life texts, shows the next queued
 * popup and maps Escape to closing the current popup.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;

using PathologicalGames;

/// <summary>
/// One queued drop step: the target cell, a count, a direction flag and the freeze flag.
/// </summary>
public class DropData
{
    public DataPos dropPoint = new DataPos();
    public int dropCount;
    public bool isDown;
    public bool isFreeze; // 떨어질때 아이스블럭을 떨어트리는지 여부

    public DropData(DataPos _dropPoint, int _dropCount, bool _isdown, bool _isFreeze = false)
    {
        // The passed DataPos replaces the one made by the field initializer, so the caller's
        // instance is stored rather than a copy.
        this.dropPoint = _dropPoint;
        this.dropCount = _dropCount;
        this.isDown = _isdown;
        this.isFreeze = _isFreeze;
    }
}

public class DropDataList : MonoBehaviour
{
    public HexaObject blockdata;
    public List<DropData> dropdataList;

    public DropDataList()
    {
        // The list is created here rather than in init, so addDropData works even if init is never
        // called; init only sets blockdata.
        dropdataList = new List<DropData>();
    }

    public void init(HexaObject _blockdata)
    {
        this.blockdata = _blockdata;
    }

    public void addDropData(DataPos _point, int _drowCount, bool _isdown, bool _isfreeze = false)
    {
        DropData univ = new DropData(_point, _drowCount, _isdown, _isfreeze);
        // An entry is dropped when it lands on the same x and y as the last entry, unless it is a
        // freeze entry. For example, adding (3,4) twice in a row keeps one entry, while adding
        // (3,4) with _isfreeze true after (3,4) keeps both.
        if (dropdataList.Count > 0 && univ.dropPoint.x == dropdataList[dropdataList.Count - 1].dropPoint.x && univ.dropPoint.y == dropdataList[dropdataList.Count - 1].dropPoint.y && !_isfreeze)
        {

        }
        else
        {
            dropdataList.Add(univ);
        }
    }
}

public class DropManager : Singleton<DropManager>
{
    /// <summary>
    /// Nine flags, indexed by column x. A true entry stops CheckTileList from refilling that column
    /// and makes isEndDrop report the drop as unfinished.
    /// </summary>
    public bool[] isStopToLint = new bool[9];
    /// <summary>
    /// Seconds left until the league ends, kept between frames; it is only recomputed while
    /// leagueEndTime is nonzero.
    /// </summary>
    public int remainTime;
    public List<DataPos> blockDropStatPosition = new List<DataPos>();

    protected DropManager(){}

    void Awake()
    {
        // ObserveEveryValueChanged polls the value each frame and emits only on a change, so
        // DropStart runs once per transition into Destroy_End rather than every frame it stays
        // there.
        Singleton<TimelineManager>.Instance.currentEventTypeRxProp
            .ObserveEveryValueChanged(x => x.Value)
            .Subscribe(x =>
            {
                if (x == TimelineManager.EventType.Destroy_End)
                {
                    DropStart();
                }
            });
    }

    /// <summary>
    /// Formats a second count as HH:MM:SS, or as "&lt;days&gt;D HH:MM:SS" from 24 hours up, with
    /// each field zero-padded to two digits. For example, 3725 gives 5 s, then 62 minutes, giving 2
    /// min and 1 h, so "01:02:05"; 90061 gives 1 s, 1 min and 25 h, which becomes 1 day and 1 h, so
    /// "1D 01:01:01".
    /// </summary>
    public void RemainLeagueTimeCal(int time)
    {
        string _timeTxtSec = "";
        int _runningTime = time % 60;
        _timeTxtSec = _runningTime.ToString();
        if(_timeTxtSec.Length == 1)
        {
            _timeTxtSec = "0" + _timeTxtSec;
        }
        // Integer division drops the seconds already printed, so the next modulo yields whole
        // minutes.
        time /= 60;

        string _timeTxtMin = "";
        _runningTime = time % 60;
        _timeTxtMin = _runningTime.ToString();
        if (_timeTxtMin.Length == 1)
        {
            _timeTxtMin = "0" + _timeTxtMin;
        }
        time /= 60;

        if (time < 24)
        {
            string _timeTxtHour = time.ToString();
            if (_timeTxtHour.Length == 1)
            {
                _timeTxtHour = "0" + _timeTxtHour;
            }

            Singleton<GameManager>.Instance.LeagueTimeText.text = _timeTxtHour + ":" + _timeTxtMin + ":" + _timeTxtSec;
        }
        else
        {
            // From 24 hours up, only the hours left over within the day are shown, and the whole
            // days go into the day prefix.
            string _timeTxtHour = (time % 24).ToString();
            if (_timeTxtHour.Length == 1)
            {
                _timeTxtHour = "0" + _timeTxtHour;
            }

            time /= 24;
            string _timeTxtDay = time.ToString() + "D ";

            Singleton<GameManager>.Instance.LeagueTimeText.text = _timeTxtDay + _timeTxtHour + ":" + _timeTxtMin + ":" + _timeTxtSec;
        }
    }



    void Update()
    {
        // In dev builds the quest state is re-checked and its text redrawn on every frame.
        if (Singleton<Version_TP>.Instance.isDevVersion == true)
        {
            Singleton<GameManager>.Instance.CheckQuest();
            Singleton<GamePlay>.Instance.ShowQuestText();
        }

        // league end time text

        if (Singleton<NetworkManager>.Instance.includeLeague == true
            && Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.league_type != 0
            && Singleton<GameManager>.Instance.HonorUI.activeSelf == true)
        {
            Singleton<GameManager>.Instance.LeagueNumText.text = "# " + Singleton<NetworkManager>.Instance.userInfo.leagueRank;
            if (Singleton<NetworkManager>.Instance.leagueEndTime != 0)
            {
                // Remaining time is the league end timestamp minus the current UTC timestamp, both
                // from GameUtils.ConvertToTimestamp's scale.
                remainTime =  Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
            }

            
            // At zero or below the text is not rewritten, so the last drawn value stays on screen.
            if (remainTime > 0)
            {
                RemainLeagueTimeCal(remainTime);
            }
        }

        // CheckTileList runs before CheckBlockState in the same frame, so the end test sees any
        // routes the refill pass just requested.
        if (GameGlobalData.isDropStart == true)
        {
            CheckTileList();
            CheckBlockState();
        }

        if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.myItemList != null && Singleton<NetworkManager>.Instance.userInfo.myItemList.Count > 3)
        {
            // BotUIInit is called on every frame while the item list holds more than three
            // entries.
            Singleton<UIManager>.Instance.BotUIInit();
        }

        if (Singleton<GameManager>.Instance.CoinUI.activeSelf == true
            && Singleton<NetworkManager>.Instance.userInfo != null)
        {
            Singleton<GameManager>.Instance.CoinText.text = Singleton<NetworkManager>.Instance.userInfo.coin.ToString();
        }

        if (Singleton<GamePlay>.Instance.SaleTimeObj.activeSelf == true)
        {
            
        }

        if (Singleton<GameManager>.Instance.LifeUI.activeSelf == true)
        {
            // Each SetActive is guarded by an activeSelf check, so the objects only change state
            // when the free-life mode actually flips.
            if (Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                if (Singleton<GameManager>.Instance.LifeText.gameObject.activeSelf == true)
                {
                    Singleton<GameManager>.Instance.LifeText.gameObject.SetActive(false);
                }
                if (Singleton<GameManager>.Instance.infiniteLifeObj.activeSelf == false)
                {
                    Singleton<GameManager>.Instance.infiniteLifeObj.SetActive(true);
                }
            }
            else
            {
                if (Singleton<GameManager>.Instance.LifeText.gameObject.activeSelf == false)
                {
                    Singleton<GameManager>.Instance.LifeText.gameObject.SetActive(true);
                }
                if (Singleton<GameManager>.Instance.infiniteLifeObj.activeSelf == true)
                {
                    Singleton<GameManager>.Instance.infiniteLifeObj.SetActive(false);
                }
                Singleton<GameManager>.Instance.LifeText.text = Singleton<LifeManager>.Instance.life.ToString();
            }

            // Exactly one of the two life timer texts is visible; both read their string from
            // LifeManager.RefreshLifeTime.
            if (Singleton<LifeManager>.Instance.IsLifeFull() == true)
            {
                Singleton<GameManager>.Instance.LifeTimeText.gameObject.SetActive(false);
                Singleton<GameManager>.Instance.LifeTimeText_FULL.gameObject.SetActive(true);
                Singleton<GameManager>.Instance.LifeTimeText_FULL.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
            }
            else
            {
                Singleton<GameManager>.Instance.LifeTimeText.gameObject.SetActive(true);
                Singleton<GameManager>.Instance.LifeTimeText_FULL.gameObject.SetActive(false);
                Singleton<GameManager>.Instance.LifeTimeText.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
            }
        }

        // Only one popup is taken per frame, and only while none is displayed. Each ID is routed
        // to its popup by the chain below; an ID not listed leads to no popup call.
        if (!POPUP_DEFINE.IsDisplayed() && !POPUP_DEFINE.IsEmpty())
        {
            int _popup = POPUP_DEFINE.GetNextPopup();

            if (_popup == 18)
            {
                PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
            }
            else if (_popup == 1)
            {
                PopupSingleton<LevelInfoPopup>.Instance.ShowPopup(GameGlobalData.NowPlayLevel);
            }
            else if (_popup == 7)
            {
                PopupSingleton<InGameLifeShopPopup>.Instance.ShowPopup();
            }
            else if (_popup == 10)
            {
                PopupSingleton<InGameMessagePopup>.Instance.ShowPopup();
            }
            else if (_popup == 15)
            {
                PopupSingleton<InGameAskLifePopup>.Instance.ShowPopup();
            }
            else if (_popup == 3)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    PopupSingleton<InGameConnectionLostPopup>.Instance.ShowPopup(null);
                }
                else
                {
                    // 상점에서 아이템 선택시 동전구매의 경우 만수르 팩 보여주기.
                    if (GameGlobalData.showBeforeCoinshop.IsBeforePopupExist())
                    {
                        if (GameGlobalData.showBeforeCoinshop.IsBeforePopupsPushed == false)
                        {
                            GameGlobalData.showBeforeCoinshop.PushBeforePopups();
                            GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.COIN_STORE;
                        }
                        else
                        {
                            GameGlobalData.showBeforeCoinshop.ResetPushBeforePopupFlag();

                            PopupSingleton<PackageCoinShop>.Instance.ShowPopup(null);
                        }
                    }
                    else
                    {
                        PopupSingleton<PackageCoinShop>.Instance.ShowPopup(null);
                    }
                }
            }
            else if (_popup == 63)
            {
                PopupSingleton<CoinShopADPopup>.Instance.ShowPopup();
            }
            else if (_popup == 4)
            {
                PopupSingleton<InGameConnectionLostPopup>.Instance.ShowPopup(null);
            }
            else if (_popup == 21)
            {
                PopupSingleton<LevelFailPopup>.Instance.ShowPopup();
            }
            else if (_popup == 20)
            {
                PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
            }
            else if (_popup == 5)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    // Without a connection, the level info popup is closed through Close2, and IDs
                    // 1 and then 4 are queued in its place.
                    PopupSingleton<LevelInfoPopup>.Instance.Close2();
                    POPUP_DEFINE.Add(1);
                    POPUP_DEFINE.Add(4);
                }
                else
                {
                    PopupSingleton<InGameInvitePopup>.Instance.ShowPopup();
                }
            }
            else if (_popup == 16)
            {
                PopupSingleton<ComtinuePopup>.Instance.ShowPopup();
            }
            else if (_popup == 23)
            {
                PopupSingleton<InGameLifeFullPopup>.Instance.ShowPopup();
            }
            else if (_popup == 26)
            {
                PopupSingleton<InGameFreeLifePopup>.Instance.ShowPopup();
            }
            else if (_popup == 37)
            {
                // ID 37 is consumed even when IsNeedToShow is false; in that case nothing is
                // shown.
                if (PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow())
                {
                    PopupSingleton<QuestContinuePopup>.Instance.ShowPopup();
                }
            }
            else if (_popup == 39)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    PopupSingleton<InGameConnectionLostPopup>.Instance.ShowPopup(null);
                }
                else
                {
                    if (GameUtils.IgnoreStartPack() == false)
                    {
                        PopupSingleton<InGameStarterPackPopup>.Instance.ShowPopup();
                    }
                }
            }
            else if (_popup == 43)
            {
                PopupSingleton<AdRewardPopup>.Instance.ShowPopup();
            }
            else if (_popup == 44)
            {
                PopupSingleton<AdExhaustedPopup>.Instance.ShowPopup(null);
            }
            else if (_popup == 49)
            {
                PopupSingleton<InGameItemRecommedPopup>.Instance.ShowPopup();
            }
            else if (_popup == 51)
            {
                PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.ShowPopup();
            }
            else if (_popup == 53)
            {
                PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
            }
            else if (_popup == 54)
            {
                PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup();
            }
            else if (_popup == 66)
            {
                PopupSingleton<TreasureContinuePopup>.Instance.ShowPopup();
            }
            else if (_popup == 70)
            {
                PopupSingleton<AskPushPopup>.Instance.ShowPopup(null);
            }
            else if (_popup == 76)
            {
                PopupSingleton<InviteFriendsPopup>.Instance.ShowPopup();
            }
            else if (_popup == 78)
            {
                PopupSingleton<ShareRewardPopup>.Instance.ShowPopup();
            }
            else if (_popup == 85)
            {
                PopupSingleton<OptimoveTargetingPopup>.Instance.ShowPopup();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored entirely while a network request is in flight, so no popup can be
            // closed mid-request.
            if (Singleton<NetworkManager>.Instance.isNetWorking == true)
            {
                return;
            }

            if (POPUP_DEFINE.IsDisplayed())
            {
                // Closing is keyed on the displayed popup's ID. IDs 17, 57 and 69 are only handled
                // here, not in the show chain above. Some popups close through OnClose or
                // Close(false) instead of Close.
                int _popup = POPUP_DEFINE.GetNowPopupState();

                if (_popup == 18)
                {
                    PopupSingleton<ItemShopPopup>.Instance.Close();
                }
                else if (_popup == 1)
                {
                    PopupSingleton<LevelInfoPopup>.Instance.Close();
                }
                else if (_popup == 7)
                {
                    PopupSingleton<InGameLifeShopPopup>.Instance.Close();
                }
                else if (_popup == 10)
                {
                    PopupSingleton<InGameMessagePopup>.Instance.Close();
                }
                else if (_popup == 15)
                {
                    PopupSingleton<InGameAskLifePopup>.Instance.Close();
                }
                else if (_popup == 3)
                {
                    PopupSingleton<PackageCoinShop>.Instance.Close();
                }
                else if (_popup == 63)
                {
                    PopupSingleton<CoinShopADPopup>.Instance.Close();
                }
                else if (_popup == 4)
                {
                    PopupSingleton<InGameConnectionLostPopup>.Instance.Close();
                }
                else if (_popup == 21)
                {
                    PopupSingleton<LevelFailPopup>.Instance.Close();
                }
                else if (_popup == 20)
                {
                    PopupSingleton<LevelClearPopup>.Instance.Close();
                }
                else if (_popup == 5)
                {
                    PopupSingleton<InGameInvitePopup>.Instance.Close();
                }
                else if (_popup == 16)
                {
                    // 닫힐수 없는 팝업.
                }
                else if (_popup == 23)
                {
                    PopupSingleton<InGameLifeFullPopup>.Instance.Close();
                }
                else if (_popup == 26)
                {
                    PopupSingleton<InGameFreeLifePopup>.Instance.Close();
                }
                else if (_popup == 37)
                {
                    // 닫힐수 없는 팝업.
                }
                else if (_popup == 39)
                {
                    PopupSingleton<InGameStarterPackPopup>.Instance.Close(false);
                }
                else if (_popup == 43)
                {
                    PopupSingleton<AdRewardPopup>.Instance.Close();
                }
                else if (_popup == 44)
                {
                    PopupSingleton<AdExhaustedPopup>.Instance.Close();
                }
                else if (_popup == 17)
                {
                    PopupSingleton<InGameOptionPopup>.Instance.Close();
                }
                else if (_popup == 49)
                {
                    PopupSingleton<InGameItemRecommedPopup>.Instance.Close();
                }
                else if (_popup == 51)
                {
                    PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.Close();
                }
                else if (_popup == 53)
                {
                    PopupSingleton<LevelTreasureClearPopup>.Instance.Close();
                }
                else if (_popup == 54)
                {
                    PopupSingleton<LevelTreasureFailPopup>.Instance.Close();
                }
                else if (_popup == 57)
                {
                    PopupSingleton<TreasureConnectionPopup>.Instance.Close();
                }
                else if (_popup == 69)
                {
                    PopupSingleton<IAPFailPopup>.Instance.OnClose();
                }
                else if (_popup == 70)
                {
                    PopupSingleton<AskPushPopup>.Instance.OnClose();
                }
                else if (_popup == 76)
                {
                    PopupSingleton<InviteFriendsPopup>.Instance.Close();
                }
                else if (_popup == 78)
                {
                    PopupSingleton<ShareRewardPopup>.Instance.Close();
                }
                else if (_popup == 85)
                {
                    PopupSingleton<OptimoveTargetingPopup>.Instance.Close();
                }
            }
            else
            {
                // With no popup open, Escape opens the options popup only during play, when no
                // in-game item is in use and no turn check is running.
                if (GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY && GameGlobalData.isUseInGameItem == false
                    && GameGlobalData.isCheckingTurn == false)
                {
                    PopupSingleton<InGameOptionPopup>.Instance.ShowPopup();
                }
            }
        }
    }

    public void DropStart()
    {
        // The timeline moves to Drop_Start, and the flag makes Update run the refill and end
        // checks on every frame until CheckBlockState clears it.
        Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Drop_Start);
        GameGlobalData.isDropStart = true;
    }

    /// <summary>
    /// Returns true only when none of the nine column flags is set.
    /// </summary>
    bool isEndDrop()
    {
        int j = 0;
        bool isEnd = true;
        for (j = 0; j < 9; j++)
        {
            if (isStopToLint[j] == true)
            {
                isEnd = false;
            }
        }
        return isEnd;
    }

    /// <summary>
    /// The drop counts as settled when no droppable block with a move controller is in a state
    /// other than Sit, and isEndDrop holds. The flag is cleared before the match check coroutine
    /// starts, so the next frame does not run the end step a second time.
    /// </summary>
    void CheckBlockState()
    {
        //블럭이 있는가
        bool isBlockState = false;
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Loops run row i outer and column j inner, and cells are addressed as (x = j, y =
                // i).
                HexaObject tempBlockData = Singleton<CreateManager>.Instance.SelectBlockData(j, i);
                if (tempBlockData != null && tempBlockData.hexaObjectMoveController != null && tempBlockData.hexaObjectAttribute.isDropAble == true)
                {
                    if (tempBlockData.hexaObjectMoveController.currentStateType != HexaObjectMoveController.State.Sit)
                    {
                        isBlockState = true;
                    }
                }
            }
        }

        if (!isBlockState)
        {
            if (isEndDrop())
            {
                GameGlobalData.isDropStart = false;
                Singleton<CreateManager>.Instance.InitCreateTileVelocity();
                StartCoroutine(Singleton<MatchManager>.Instance.CheckMatchForDelay());
            }
        }
    }

    //떨어질 블럭이 있는지 확인한다.
    void CheckTileList()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // A cell needs refilling when it has a tile but no block, and its column is not
                // held by isStopToLint.
                TileObject tempTileData = Singleton<CreateManager>.Instance.SelectTileData(j, i);
                if (tempTileData != null)
                {
                    HexaObject tileLayerBlock = Singleton<CreateManager>.Instance.SelectBlockData(j, i);
                    if (tileLayerBlock == null && isStopToLint[j] == false)
                    {
                        ChangeBlockState(j, i, tempTileData);
                    }
                }
            }
        }
    }

    bool ChecjWarpStart(int warpIndex, int x, int y)
    {
        // StartWarp's coordinates are cast to int, which truncates them. On success the found
        // block gets (x, y) as a move target, a shrinking copy is played at the warp start, and
        // that tile's warp hole effect is switched on. Returns false and changes nothing when
        // there is no tile or no droppable block there.
        TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData((int)Singleton<GlobalDataManager>.Instance.StartWarp[warpIndex].x, (int)Singleton<GlobalDataManager>.Instance.StartWarp[warpIndex].y);
        if (tileData != null)
        {
            HexaObject blockData = Singleton<CreateManager>.Instance.SelectBlockData(tileData.tileObjectAttribute.x, tileData.tileObjectAttribute.y);
            if (blockData != null && blockData.hexaObjectAttribute.isDropAble == true)
            {
                HexaObjectMoveController tempHexaObjectMoveController = blockData.GetComponent<HexaObjectMoveController>();
                DataPos _p = new DataPos();
                _p.x = x;
                _p.y = y;
                tempHexaObjectMoveController.AddMovePosition(_p, true);
                CreateImitationBlock((int)Singleton<GlobalDataManager>.Instance.StartWarp[warpIndex].x, (int)Singleton<GlobalDataManager>.Instance.StartWarp[warpIndex].y, blockData);  // 블럭도 조정            
                tileData.TopLayerObj.GetComponentInChildren<WarpHole_2>().SetActive(true);
                return true;
            }
        }
        return false;
    }

    void CreateImitationBlock(int x, int y, HexaObject block)
    {
        if(block != null)
        {
            // Pooled objects keep state from earlier use, so running tweens are killed and the
            // scale is reset to 1 before reuse; the previous use ended shrunk to 0.1.
            Transform dummyblock = PoolManager.Pools["Ingame_Special"].Spawn(Singleton<GameUtils>.Instance.PREFAB_DUMMY_BLOCK);
            dummyblock.GetComponent<SpriteRenderer>().sprite = block.IdleObj.GetComponent<SpriteRenderer>().sprite;
            dummyblock.DOKill();
            dummyblock.localPosition = Singleton<ObjectUtils>.Instance.GetPos(x, y) + new Vector2(0f, 0.03f);
            dummyblock.localScale = new Vector3(1, 1, 1);
            // SetParent with worldPositionStays false keeps the localPosition set above, now
            // relative to CreateManager.Blocks.
            dummyblock.SetParent(Singleton<CreateManager>.Instance.Blocks, false);

            // Over 0.22 s the copy falls 0.5 units and scales down to 0.1. On completion it is
            // despawned and the warp hole at (x, y) is switched off. The IsSpawned check skips
            // both steps if the copy was already returned to the pool.
            dummyblock.DOLocalMoveY(dummyblock.localPosition.y - 0.5f, 0.22f).OnComplete(() =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(dummyblock))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(dummyblock);
                    TileObject targetTile = Singleton<CreateManager>.Instance.SelectTileData(x, y);
                    targetTile.TopLayerObj.GetComponentInChildren<WarpHole_2>().SetActive(false);
                }
            });

            dummyblock.DOScale(new Vector3(0.1f, 0.1f, 1), 0.22f);
        }
    }

    public void ChangeBlockState(int x, int y, TileObject tile)
    {
        DataPos _tileRetval;

        // A cell flagged by CreateManager as a spawn position gets a fresh block; any other empty
        // cell is refilled from its upper neighbours.
        if (Singleton<CreateManager>.Instance.CheckAddMakinBlockPosition(x, y) == true)
        {
            Singleton<CreateManager>.Instance.MakeNormalBlock_Re(x, y);
        }
        else
        {
            // The Top, LeftTop and RightTop neighbours are asked in that order. Each must hold a
            // droppable block with a move controller that is not already Moving before FindRoute
            // is called.
            _tileRetval = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Top);
            TileObject _tile = null;
            if (_tileRetval != null)
            {
                _tile = Singleton<CreateManager>.Instance.SelectTileData(_tileRetval.x, _tileRetval.y);
                HexaObject _block = Singleton<CreateManager>.Instance.SelectBlockData(_tileRetval.x, _tileRetval.y);
                if (_block != null && _block.hexaObjectAttribute.isDropAble == true && _block.hexaObjectMoveController != null && _block.hexaObjectMoveController.currentStateType != HexaObjectMoveController.State.Moving)
                {
                    _block.hexaObjectMoveController.FindRoute();
                }
            }

            _tileRetval = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.LeftTop);
            if (_tileRetval != null)
            {
                _tile = Singleton<CreateManager>.Instance.SelectTileData(_tileRetval.x, _tileRetval.y);
                HexaObject _block = Singleton<CreateManager>.Instance.SelectBlockData(_tileRetval.x, _tileRetval.y);
                if (_block != null && _block.hexaObjectAttribute.isDropAble == true && _block.hexaObjectMoveController != null && _block.hexaObjectMoveController.currentStateType != HexaObjectMoveController.State.Moving)
                {
                    _block.hexaObjectMoveController.FindRoute();
                }
            }

            _tileRetval = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.RightTop);
            if (_tileRetval != null)
            {
                _tile = Singleton<CreateManager>.Instance.SelectTileData(_tileRetval.x, _tileRetval.y);
                HexaObject _block = Singleton<CreateManager>.Instance.SelectBlockData(_tileRetval.x, _tileRetval.y);
                if (_block != null && _block.hexaObjectAttribute.isDropAble == true && _block.hexaObjectMoveController != null && _block.hexaObjectMoveController.currentStateType != HexaObjectMoveController.State.Moving)
                {
                    _block.hexaObjectMoveController.FindRoute();
                }
            }
        }
    }

    public void AddBlockDropStatPosition(int _x, int _y)
    {
        // Positions are appended as given, with no duplicate check.
        blockDropStatPosition.Add(new DataPos { x = _x, y = _y });
    }
}
