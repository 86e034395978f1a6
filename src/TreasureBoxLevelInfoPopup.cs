/*
 * Shows the start popup for a treasure-box level and lets the player pick boosters before entering
 * it. ShowPopup records the level and raises the scene's popup blocker. It then builds the view
 * with InitPopup and plays the open tween through PopupTween; TweenComp hands the item-slot
 * positions to the scene's shop popup. Selections live in shared GameGlobalData flags. Close
 * clears them; the start path reads them for analytics, and the ad path can add a booster flag.
 * Every exit pushes follow-up popup ids onto POPUP_DEFINE, and isTween blocks input while a tween
 * runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton popup whose visible state is driven by the Switch root object; Update does nothing
/// while Switch is inactive.
/// </summary>
public class TreasureBoxLevelInfoPopup : PopupSingleton<TreasureBoxLevelInfoPopup>
{
    /// <summary>
    /// Root object of the popup, turned on in ShowPopup and off by each of the three
    /// close-completion callbacks.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Set when an open or close tween starts and cleared in its completion callback (or on a
    /// failed ad); every button handler returns early while it is true, so double taps cannot start
    /// two tweens.
    /// </summary>
    private bool isTween = false;
    public Text levelText;
    public Text GoalText;
    /// <summary>
    /// Count badge for the extra-moves item, shown only when the owned count is above zero and the
    /// item is not selected.
    /// </summary>
    public GameObject MoveObject;
    public GameObject UFOObject;
    public GameObject TurtleObject;
    public RectTransform trADButton;
    public RectTransform trMoveButton;
    public RectTransform trUFOButton;
    public RectTransform trTuttleButton;
    public GameObject goADButton_bottom;
    public Text MoveText;
    public Text UfoText;
    public Text TurtleText;
    /// <summary>
    /// Shown in place of the count badge when the extra-moves item is unlocked but the owned count
    /// is zero.
    /// </summary>
    public GameObject MoveObjectPlus;
    public GameObject UFOObjectPlus;
    public GameObject TurtleObjectPlus;
    /// <summary>
    /// Selection marker; ClickMoveItemButton reads its activeSelf as the current toggle state, so
    /// it must stay in step with GameGlobalData.use3Moves.
    /// </summary>
    public GameObject MoveCheck;
    public GameObject UfoCheck;
    public GameObject TurtleCheck;
    /// <summary>
    /// Goal groups for one to four collect targets; InitPopup hides all four and then shows only
    /// the one matching the goal count.
    /// </summary>
    public GameObject Collect_1;
    public GameObject Collect_2;
    public GameObject Collect_3;
    public GameObject Collect_4;
    public GameObject IconMove;
    public GameObject IconUFO;
    public GameObject IconTuttle;
    /// <summary>
    /// Sprite slots inside the goal groups, named by group size and position; the colT texts below
    /// hold the matching counts.
    /// </summary>
    public Image col1;
    public Image col2_1;
    public Image col2_2;
    public Image col3_1;
    public Image col3_2;
    public Image col3_3;
    public Image col4_1;
    public Image col4_2;
    public Image col4_3;
    public Image col4_4;
    public Text colT1;
    public Text colT2_1;
    public Text colT2_2;
    public Text colT3_1;
    public Text colT3_2;
    public Text colT3_3;
    public Text colT4_1;
    public Text colT4_2;
    public Text colT4_3;
    public Text colT4_4;
    /// <summary>
    /// Lock overlays for the three items, shown when the player's game_level is below the item's
    /// unlock_level; the click handlers return early while the overlay is active.
    /// </summary>
    public GameObject itemUnLock1;
    public GameObject itemUnLock2;
    public GameObject itemUnLock3;
    public Image moveBackGroundImage;
    public Image ufoBackGroundImage;
    public Image turtleBackGroundImage;
    /// <summary>
    /// Selection effects for the move, UFO and turtle buttons, on while the item is selected.
    /// </summary>
    public GameObject SelectFX1;
    public GameObject SelectFX2;
    public GameObject SelectFX3;

    [Header("EarnItems")]
    public Transform move3Pos;
    public Transform ufoPos;
    public Transform turtlePos;

    [Header("STRING_ID"), SerializeField]
    private string strID_LevelID;

    [Header("AD")]
    public GameObject adCheck;
    public GameObject SelectFX0;
    public Image boosterIcon;
    public Image boosterBG;
    /// <summary>
    /// Free-turtle and free-UFO widgets; Update shows the Free*Obj objects and their countdown
    /// texts while the matching LifeManager buff equals 1.
    /// </summary>
    public GameObject FreeItem3Object;
    public GameObject FreeTurtleFX;
    public GameObject FreeTurtleObj;
    public Text FreeTurtleText;

    public GameObject FreeItem2Object;
    public GameObject FreeUFOObj;
    public Text FreeUFOText;

    /// <summary>
    /// Progress-ball arrays indexed 0 to 4 by SetCheckUI, so each must hold at least five entries.
    /// </summary>
    public GameObject[] ClearBallObject;
    public GameObject[] NoneClearBallObject;
    public GameObject[] ClearCheckObject;

    /// <summary>
    /// Minimum game_level for the ad booster offer; 28 unless Awake finds an R_TREASURE_BOOSTER
    /// entry in the server ad list.
    /// </summary>
    private int unlockLevel = 28;
    /// <summary>
    /// Full button size in the three-button layout; the ad layout scales it by 0.9 to 117 x 117.9.
    /// </summary>
    private readonly Vector2 defaultButtonSize = new Vector2(130f, 131f);
    /// <summary>
    /// Level captured in ShowPopup so that Update's rebuilds use the same level the popup opened
    /// with.
    /// </summary>
    private int nowLevel;
    /// <summary>
    /// Blocks repeated ad taps; set when an ad is shown and cleared two seconds later by
    /// TweenComple.
    /// </summary>
    private bool isShowAd = false;

    /// <summary>
    /// Protected so instances come only through the PopupSingleton base.
    /// </summary>
    protected TreasureBoxLevelInfoPopup()
    {
    }

    /// <summary>
    /// Reads the server ad list once when the component wakes; a missing list or missing entry
    /// keeps the default unlockLevel.
    /// </summary>
    void Awake()
    {
        if (Singleton<NetworkManager>.Instance.adList != null)
        {
            // The second Find below repeats this search and returns the same entry, so adUnlock
            // already holds the value it reads.
            ADList_Json adUnlock = Singleton<NetworkManager>.Instance.adList.Find((item) => item.ad_type == (int)GameConstant.ADType.R_TREASURE_BOOSTER);
            if (adUnlock != null)
            {
                unlockLevel = Singleton<NetworkManager>.Instance.adList.Find((item) => item.ad_type == (int)GameConstant.ADType.R_TREASURE_BOOSTER).unlock_level;
            }
        }
    }

    /// <summary>
    /// Lights the five progress balls for a 1-based level. For level 3, indices 0 and 1 (i &lt;= 1)
    /// get a check and a cleared ball, index 2 gets only the cleared ball, and indices 3 and 4 get
    /// the uncleared ball. Level 1 marks index 0 as current and the rest uncleared. Level 0 marks
    /// all five uncleared.
    /// </summary>
    private void SetCheckUI(int level)
    {
        // Clears every ball first, because the second loop only turns objects on and InitPopup can
        // run again while the popup is open.
        for (int i = 0; i < 5; i++)
        {
            ClearBallObject[i].SetActive(false);
            NoneClearBallObject[i].SetActive(false);
            ClearCheckObject[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++)
        {
            if (i <= level - 2)
            {
                ClearCheckObject[i].SetActive(true);
                ClearBallObject[i].SetActive(true);
            }
            if (i == level - 1)
            {
                ClearBallObject[i].SetActive(true);
            }
            if (i > level - 1)
            {
                NoneClearBallObject[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole view for a 1-based treasure level: progress balls, ad or no-ad layout,
    /// goal icons, title and the three item buttons. The level indexes tBoxlevelInfoList as level -
    /// 1, so it must lie between 1 and that list's count.
    /// </summary>
    private void InitPopup(int level)
    {
        // TryGetValue leaves 0 when the level has no entry; a nonzero value is the reward kind
        // already earned from an ad for this level.
        int lastFailedAdIdx = 0;
        GameGlobalData.dicFailedBoosterID_Treasure.TryGetValue(GameGlobalData.NowPlayTreasureLevel, out lastFailedAdIdx);

        SetCheckUI(level);
		// The ad layout is used when a booster was already earned here, or when all of these hold:
		// no purchases, ads not blocked, game_level at least unlockLevel, the last failed treasure
		// level is this one, the failure count has reached continueFailRewardCount, either
		// unlimited fail boosts or a positive remaining ad count, and an ad is loaded.
		if (lastFailedAdIdx != 0 || ((Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 && !Singleton<AdManager>.Instance.IsAdBlocked() && Singleton<NetworkManager>.Instance.userInfo.game_level >= unlockLevel && GameGlobalData.lastFailedLevel_Treasure == level && GameGlobalData.lastFailedCount_Treasure >= GameGlobalData.continueFailRewardCount && (GameGlobalData.ad_failBoost_unlimit || Singleton<NetworkManager>.Instance.ad_game_fail_tbox_available_cnt > 0) && Singleton<AdManager>.Instance.IsAdLoaded())))
        {
            // 연패
            SetADButtonFrame();
        }
        else
        {
            // 기본
            SetNoADButtonFrame();
        }

        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
        }

        // All groups are hidden up front so a rebuild with a different goal count cannot leave an
        // old group visible.
        Collect_1.SetActive(false);
        Collect_2.SetActive(false);
        Collect_3.SetActive(false);
        Collect_4.SetActive(false);

        // Parses the level's collect_data string into goal entries, each with a block, color and
        // obstacle type plus a count.
        System.Collections.Generic.List<CollectObject> t_collectObjectList = Singleton<DataParsingManager>.Instance.ConvertCollectObjectString(Singleton<NetworkManager>.Instance.tBoxlevelInfoList[level - 1].collect_data);
        // On a null result the method stops here, so the title and item buttons keep whatever
        // state they had before.
        if (t_collectObjectList == null)
        {
            return;
        }

        // Only counts of 1 to 4 show a group; an empty list or more than four goals leaves every
        // group hidden. Each inner Count check always passes once the outer equality holds.
        if (t_collectObjectList.Count == 1)
        {
            Collect_1.SetActive(true);
            if (t_collectObjectList.Count > 0)
            {
                col1.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[0].collectObjectType.blockType, t_collectObjectList[0].collectObjectType.colorType, t_collectObjectList[0].collectObjectType.obstacleType);
                colT1.text = t_collectObjectList[0].collectCount.ToString();
            }
        }

        if (t_collectObjectList.Count == 2)
        {
            Collect_2.SetActive(true);
            if (t_collectObjectList.Count > 1)
            {
                col2_1.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[0].collectObjectType.blockType, t_collectObjectList[0].collectObjectType.colorType, t_collectObjectList[0].collectObjectType.obstacleType);
                col2_2.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[1].collectObjectType.blockType, t_collectObjectList[1].collectObjectType.colorType, t_collectObjectList[1].collectObjectType.obstacleType);
                colT2_1.text = t_collectObjectList[0].collectCount.ToString();
                colT2_2.text = t_collectObjectList[1].collectCount.ToString();
            }
        }

        if (t_collectObjectList.Count == 3)
        {
            Collect_3.SetActive(true);
            if (t_collectObjectList.Count > 2)
            {
                col3_1.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[0].collectObjectType.blockType, t_collectObjectList[0].collectObjectType.colorType, t_collectObjectList[0].collectObjectType.obstacleType);
                col3_2.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[1].collectObjectType.blockType, t_collectObjectList[1].collectObjectType.colorType, t_collectObjectList[1].collectObjectType.obstacleType);
                col3_3.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[2].collectObjectType.blockType, t_collectObjectList[2].collectObjectType.colorType, t_collectObjectList[2].collectObjectType.obstacleType);
                colT3_1.text = t_collectObjectList[0].collectCount.ToString();
                colT3_2.text = t_collectObjectList[1].collectCount.ToString();
                colT3_3.text = t_collectObjectList[2].collectCount.ToString();
            }
        }

        if (t_collectObjectList.Count == 4)
        {
            Collect_4.SetActive(true);
            if (t_collectObjectList.Count > 3)
            {
                col4_1.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[0].collectObjectType.blockType, t_collectObjectList[0].collectObjectType.colorType, t_collectObjectList[0].collectObjectType.obstacleType);
                col4_2.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[1].collectObjectType.blockType, t_collectObjectList[1].collectObjectType.colorType, t_collectObjectList[1].collectObjectType.obstacleType);
                col4_3.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[2].collectObjectType.blockType, t_collectObjectList[2].collectObjectType.colorType, t_collectObjectList[2].collectObjectType.obstacleType);
                col4_4.sprite = Singleton<ImageManager>.Instance.GetImageName(t_collectObjectList[3].collectObjectType.blockType, t_collectObjectList[3].collectObjectType.colorType, t_collectObjectList[3].collectObjectType.obstacleType);
                colT4_1.text = t_collectObjectList[0].collectCount.ToString();
                colT4_2.text = t_collectObjectList[1].collectCount.ToString();
                colT4_3.text = t_collectObjectList[2].collectCount.ToString();
                colT4_4.text = t_collectObjectList[3].collectCount.ToString();
            }
        }

        // Applies the locale font before the text is set.
        Singleton<LocaleManager>.Instance.UpdateFont(levelText);
        // The title counts down: level 1 shows 5, level 5 shows 1.
        levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_LevelID), (6 - level).ToString());

        // Resets the checks, locks, effects, icons and background tints to the unselected default
        // before the item loop sets them per item.
        MoveCheck.SetActive(false);
        UfoCheck.SetActive(false);
        TurtleCheck.SetActive(false);
        itemUnLock1.SetActive(false);
        itemUnLock2.SetActive(false);
        itemUnLock3.SetActive(false);
        SelectFX1.SetActive(false);
        SelectFX2.SetActive(false);
        SelectFX3.SetActive(false);
        IconMove.SetActive(true);
        IconUFO.SetActive(true);
        IconTuttle.SetActive(true);
        FreeTurtleFX.SetActive(false);
        moveBackGroundImage.color = new Color(1f, 1f, 1f);
        ufoBackGroundImage.color = new Color(1f, 1f, 1f);
        turtleBackGroundImage.color = new Color(1f, 1f, 1f);

        // Walks the owned items; for each of the three booster types it finds the matching catalog
        // entry to compare game_level with that item's unlock_level. An item missing from
        // myItemList or from itemList leaves its count and plus objects as they were.
        for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == (int)GameConstant.ItemType.MOVE_3MORE)
            {
                for (int j = 0; j < Singleton<NetworkManager>.Instance.itemList.Count; j++)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == Singleton<NetworkManager>.Instance.itemList[j].iid)
                    {
                        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.itemList[j].unlock_level)
                        {
                            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                            {
                                MoveObject.SetActive(true);
                                MoveText.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                                MoveObjectPlus.SetActive(false);

                                // A selection carried over through is_use_move_item or use3Moves
                                // is shown as selected, and use3Moves is set so the choice reaches
                                // the level start.
                                if (GameGlobalData.is_use_move_item || GameGlobalData.use3Moves)
                                {
                                    MoveCheck.SetActive(true);
                                    // This teal tint marks a selected item; white marks an
                                    // unselected one, and the same pair is used for every item
                                    // button.
                                    moveBackGroundImage.color = new Color(0f, 1f, 0.709f);
                                    MoveObject.SetActive(false);
                                    MoveObjectPlus.SetActive(false);
                                    SelectFX1.SetActive(true);
                                    GameGlobalData.use3Moves = true;
                                }
                            }
                            else
                            {
                                MoveObject.SetActive(false);
                                MoveObjectPlus.SetActive(true);
                            }
                        }
                        else
                        {
                            IconMove.SetActive(false);
                            itemUnLock1.SetActive(true);
                            MoveObject.SetActive(false);
                            MoveObjectPlus.SetActive(false);
                        }
                    }
                }
            }
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == (int)GameConstant.ItemType.UFO_BONUS)
            {
                for (int j = 0; j < Singleton<NetworkManager>.Instance.itemList.Count; j++)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == Singleton<NetworkManager>.Instance.itemList[j].iid)
                    {
                        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.itemList[j].unlock_level)
                        {
                            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                            {
                                UFOObject.SetActive(true);
                                UfoText.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                                UFOObjectPlus.SetActive(false);

                                if (GameGlobalData.is_use_ufo_item || GameGlobalData.useUFO)
                                {
                                    UfoCheck.SetActive(true);
                                    ufoBackGroundImage.color = new Color(0f, 1f, 0.709f);
                                    UFOObject.SetActive(false);
                                    UFOObjectPlus.SetActive(false);
                                    GameGlobalData.useUFO = true;
                                    SelectFX2.SetActive(true);
                                }
                            }
                            else
                            {
                                UFOObject.SetActive(false);
                                UFOObjectPlus.SetActive(true);
                            }

                            // An active UFO buff forces the selected state after the count branch,
                            // even when the owned count is zero, and hides the free-item object.
                            if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
                            {
                                UfoCheck.SetActive(true);
                                FreeItem2Object.SetActive(false);
                                UFOObjectPlus.SetActive(false);
                                UFOObject.SetActive(false);
                                ufoBackGroundImage.color = new Color(0f, 1f, 0.709f);
                                GameGlobalData.useUFO = true;
                                SelectFX2.SetActive(true);
                            }
                        }
                        else
                        {
                            IconUFO.SetActive(false);
                            itemUnLock2.SetActive(true);
                            UFOObject.SetActive(false);
                            UFOObjectPlus.SetActive(false);
                        }
                    }
                }
            }
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == (int)GameConstant.ItemType.TURTLE_BONUS)
            {
                for (int j = 0; j < Singleton<NetworkManager>.Instance.itemList.Count; j++)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == Singleton<NetworkManager>.Instance.itemList[j].iid)
                    {
                        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.itemList[j].unlock_level)
                        {
                            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                            {
                                TurtleObject.SetActive(true);
                                TurtleText.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                                TurtleObjectPlus.SetActive(false);

                                if (GameGlobalData.is_use_turtle_item || GameGlobalData.useTurtles)
                                {
                                    TurtleCheck.SetActive(true);
                                    TurtleObject.SetActive(false);
                                    TurtleObjectPlus.SetActive(false);
                                    turtleBackGroundImage.color = new Color(0f, 1f, 0.709f);
                                    GameGlobalData.useTurtles = true;
                                    SelectFX3.SetActive(true);
                                }
                            }
                            else
                            {
                                TurtleObject.SetActive(false);
                                TurtleObjectPlus.SetActive(true);
                            }

                            // An active turtle buff likewise forces the turtle selection and plays
                            // the free-turtle effect.
                            if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
                            {
                                TurtleCheck.SetActive(true);
                                FreeItem3Object.SetActive(false);
                                TurtleObjectPlus.SetActive(false);
                                TurtleObject.SetActive(false);
                                turtleBackGroundImage.color = new Color(0f, 1f, 0.709f);
                                GameGlobalData.useTurtles = true;
                                SelectFX3.SetActive(true);
                                // Started by method name, so renaming ShowFreeTurtleFX would make
                                // this call fail to start it.
                                StartCoroutine("ShowFreeTurtleFX");
                            }
                        }
                        else
                        {
                            itemUnLock3.SetActive(true);
                            IconTuttle.SetActive(false);
                            TurtleObject.SetActive(false);
                            TurtleObjectPlus.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the free-turtle effect over 2.6 seconds: after 1 s the effect appears and the icon
    /// hides, after another 0.6 s the icon returns, and after 1 s more the effect is turned off.
    /// </summary>
    System.Collections.IEnumerator ShowFreeTurtleFX()
    {
        yield return new WaitForSeconds(1f);
        FreeTurtleFX.SetActive(true);
        IconTuttle.SetActive(false);
        yield return new WaitForSeconds(0.6f);
        IconTuttle.SetActive(true);
        yield return new WaitForSeconds(1f);
        FreeTurtleFX.SetActive(false);
    }

    /// <summary>
    /// Entry point for opening the popup; ignored while a tween is running.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        nowLevel = GameGlobalData.NowPlayTreasureLevel;

        // Marks this popup as the active one; each close callback sets POPUP_STATE back to 0.
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TreausreLevelInfo;

        // The lobby uses its own blocker and also lowers the top UI depth to 0; any other scene
        // uses the GameManager blocker.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
            Singleton<Lobby>.Instance.SetTopUIDepth(0);
        }
        else
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        }

        // With level 0, InitPopup is skipped and the popup opens with the content from its last
        // build.
        if (GameGlobalData.NowPlayTreasureLevel != 0)
        {
            InitPopup(GameGlobalData.NowPlayTreasureLevel);
        }

        // isTween stays true until PopupTween invokes TweenComp.
        isTween = true;
        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    /// <summary>
    /// Runs after the open tween: clears isTween, then gives the three item-slot world positions to
    /// the shop popup of the current scene. Scenes other than lobby and in-game get nothing.
    /// </summary>
    public void TweenComp()
    {
        isTween = false;

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            PopupSingleton<LobbyItemShopPopup>.Instance.move3Pos = move3Pos.position;
            PopupSingleton<LobbyItemShopPopup>.Instance.ufoPos = ufoPos.position;
            PopupSingleton<LobbyItemShopPopup>.Instance.turtlePos = turtlePos.position;
        }
        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
        {
            PopupSingleton<ItemShopPopup>.Instance.move3Pos = move3Pos.position;
            PopupSingleton<ItemShopPopup>.Instance.ufoPos = ufoPos.position;
            PopupSingleton<ItemShopPopup>.Instance.turtlePos = turtlePos.position;
        }
    }

    /// <summary>
    /// Plain close: drops the three item selections so they do not carry into a later opening. The
    /// is_use_*_item flags are left as they are.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;

        GameGlobalData.use3Moves = false;
        GameGlobalData.useUFO = false;
        GameGlobalData.useTurtles = false;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Finishes a plain close. The blocker and scene UI are restored only when POPUP_DEFINE has
    /// nothing queued. In game it also hides the life and coin UI and shows the loading popup with
    /// (false, true).
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;

        if (POPUP_DEFINE.IsEmpty())
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
                Singleton<Lobby>.Instance.SetTopUIDepth(1);
            }
            else
            {
                Singleton<GameManager>.Instance.LifeUI.SetActive(false);
                Singleton<GameManager>.Instance.CoinUI.SetActive(false);
                Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
                PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, true);
            }
        }
    }

    /// <summary>
    /// Start button: with a life or the free-life flag set it closes toward play. Otherwise it
    /// closes normally and queues this popup followed by either the zero-life or the plus-life
    /// popup.
    /// </summary>
    public void LevelStartButton()
    {
        if (isTween)
            return;

        if (Singleton<LifeManager>.Instance.life > 0 || Singleton<LifeManager>.Instance.isFreeLife == 1)
        {
            isTween = true;
            GetComponent<PopupTween>().ClosePopup(TweenCompCloseToPlay);
        }
        else
        {
            // Close is safe to call here because isTween was false at the guard, so it always
            // starts its tween.
            Close();

            // The plus-life popup is queued only when the first-zero-life free reward applies; the
            // app event below is sent in both cases.
            if (!Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_ZeroLife);
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_PlusLifePopup);
            }

            Singleton<FacebookManager>.Instance.SendAppEventFirstZeroLife();
        }
    }

    /// <summary>
    /// Finishes the play close: removes one life, marks the run as a treasure level, records the
    /// play count, then opens the scene's loading popup. Selections are not cleared here, so the
    /// level start reads the use3Moves, useUFO and useTurtles flags as chosen.
    /// </summary>
    public void TweenCompCloseToPlay()
    {
        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = false;
        Switch.SetActive(false);

        Singleton<LifeManager>.Instance.RemoveOneLife();

        GameGlobalData.isTreauseLevel = true;

        Singleton<LocalDataManager>.Instance.SetTreasureLevelPlayCount(GameGlobalData.NowPlayTreasureLevel);

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            PopupSingleton<LoadingPopup>.Instance.ShowPopup(true);

            // The second argument reports whether the start came from in game: false from the
            // lobby, true in the else branch.
            Singleton<FacebookManager>.Instance.SendAppEventTreasureLevelStart(GameGlobalData.NowPlayTreasureLevel, false, GameGlobalData.use3Moves, GameGlobalData.useUFO, GameGlobalData.useTurtles);
        }
        else
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true, true);

            Singleton<FacebookManager>.Instance.SendAppEventTreasureLevelStart(GameGlobalData.NowPlayTreasureLevel, true, GameGlobalData.use3Moves, GameGlobalData.useUFO, GameGlobalData.useTurtles);
        }

        Singleton<FacebookManager>.Instance.SendAppEventLevelStart(GameGlobalData.collectList);
    }

    /// <summary>
    /// Toggles the extra-moves selection when the player owns some. With none owned it queues this
    /// popup and the item shop for MOVE_3MORE, then closes. Close clears use3Moves, so a toggle
    /// made before the shop trip is lost.
    /// </summary>
    public void ClickMoveItemButton()
    {
        if (isTween)
            return;
        // A locked item ignores taps.
        if (itemUnLock1.activeSelf)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        for (int j = 0; j < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; j++)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].iid == (int)GameConstant.ItemType.MOVE_3MORE)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].item_cnt > 0)
                {
                    if (!MoveCheck.activeSelf)
                    {
                        MoveCheck.SetActive(true);
                        moveBackGroundImage.color = new Color(0f, 1f, 0.709f);
                        MoveObject.SetActive(false);
                        MoveObjectPlus.SetActive(false);
                        SelectFX1.SetActive(true);
                        GameGlobalData.use3Moves = true;
                    }
                    else
                    {
                        MoveObject.SetActive(true);
                        MoveObjectPlus.SetActive(false);
                        MoveCheck.SetActive(false);
                        moveBackGroundImage.color = new Color(1f, 1f, 1f);
                        GameGlobalData.use3Moves = false;
                        // Clearing is_use_move_item too keeps a later InitPopup from reselecting
                        // the item.
                        GameGlobalData.is_use_move_item = false;
                        SelectFX1.SetActive(false);
                    }
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);

                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = (int)GameConstant.ItemType.MOVE_3MORE;
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LobbyItemShop);
                    }
                    else
                    {
                        PopupSingleton<ItemShopPopup>.Instance.CurrentItem = (int)GameConstant.ItemType.MOVE_3MORE;
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_ItemShop);
                    }

                    Close();
                }
            }
        }
    }

    /// <summary>
    /// Same toggle-or-shop flow for the UFO item. Taps are ignored while the UFO buff is active, so
    /// a buff-forced selection cannot be turned off here.
    /// </summary>
    public void ClickUFOItemButton()
    {
        if (isTween)
            return;
        if (itemUnLock2.activeSelf)
            return;
        if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        for (int j = 0; j < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; j++)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].iid == (int)GameConstant.ItemType.UFO_BONUS)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].item_cnt > 0)
                {
                    if (!UfoCheck.activeSelf)
                    {
                        UfoCheck.SetActive(true);
                        ufoBackGroundImage.color = new Color(0f, 1f, 0.709f);
                        UFOObject.SetActive(false);
                        UFOObjectPlus.SetActive(false);
                        GameGlobalData.useUFO = true;
                        SelectFX2.SetActive(true);
                    }
                    else
                    {
                        UFOObject.SetActive(true);
                        UFOObjectPlus.SetActive(false);
                        UfoCheck.SetActive(false);
                        ufoBackGroundImage.color = new Color(1f, 1f, 1f);
                        GameGlobalData.useUFO = false;
                        GameGlobalData.is_use_ufo_item = false;
                        SelectFX2.SetActive(false);
                    }
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);

                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = (int)GameConstant.ItemType.UFO_BONUS;
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LobbyItemShop);
                    }
                    else
                    {
                        PopupSingleton<ItemShopPopup>.Instance.CurrentItem = (int)GameConstant.ItemType.UFO_BONUS;
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_ItemShop);
                    }

                    Close();
                }
            }
        }
    }

    /// <summary>
    /// Same toggle-or-shop flow for the turtle item; taps are ignored while the turtle buff is
    /// active.
    /// </summary>
    public void ClickTurtleItemButton()
    {
        if (isTween)
            return;
        if (itemUnLock3.activeSelf)
            return;
        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        for (int j = 0; j < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; j++)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].iid == (int)GameConstant.ItemType.TURTLE_BONUS)
            {
                if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
                {
                    if (!TurtleCheck.activeSelf)
                    {
                        TurtleCheck.SetActive(true);
                        FreeItem3Object.SetActive(false);
                        TurtleObjectPlus.SetActive(false);
                        turtleBackGroundImage.color = new Color(0f, 1f, 0.709f);
                        GameGlobalData.useTurtles = true;
                        SelectFX3.SetActive(true);
                    }
                    else
                    {
                        FreeItem3Object.SetActive(true);
                        TurtleObjectPlus.SetActive(false);
                        TurtleCheck.SetActive(false);
                        turtleBackGroundImage.color = new Color(1f, 1f, 1f);
                        GameGlobalData.useTurtles = false;
                        GameGlobalData.is_use_turtle_item = false;
                        SelectFX3.SetActive(false);
                    }
                }
                else
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].item_cnt > 0)
                    {
                        if (!TurtleCheck.activeSelf)
                        {
                            TurtleCheck.SetActive(true);
                            TurtleObject.SetActive(false);
                            TurtleObjectPlus.SetActive(false);
                            turtleBackGroundImage.color = new Color(0f, 1f, 0.709f);
                            GameGlobalData.useTurtles = true;
                            SelectFX3.SetActive(true);
                        }
                        else
                        {
                            TurtleObject.SetActive(true);
                            TurtleObjectPlus.SetActive(false);
                            TurtleCheck.SetActive(false);
                            // Deselecting restores the count badge and refreshes its number from
                            // the owned count.
                            TurtleText.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[j].item_cnt.ToString();
                            turtleBackGroundImage.color = new Color(1f, 1f, 1f);
                            GameGlobalData.useTurtles = false;
                            GameGlobalData.is_use_turtle_item = false;
                            SelectFX3.SetActive(false);
                        }
                    }
                    else
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);

                        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                        {
                            PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = (int)GameConstant.ItemType.TURTLE_BONUS;
                            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LobbyItemShop);
                        }
                        else
                        {
                            PopupSingleton<ItemShopPopup>.Instance.CurrentItem = (int)GameConstant.ItemType.TURTLE_BONUS;
                            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_ItemShop);
                        }

                        Close();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles the rewarded video result. Unsubscribing first means each ShowAd triggers this
    /// handler once. On success it picks a booster, records it for the level, sets its flag,
    /// reports to the server, and closes with AdReward queued. On failure it logs a FAILED
    /// statistic and leaves the popup open.
    /// </summary>
    private void RewardVideoResult(bool result)
    {
        Singleton<AdManager>.Instance.OnAdResult -= RewardVideoResult;

        if (result)
        {
            var scenes = new System.Collections.Generic.Dictionary<string, string>();
            scenes.Add("ca_scene", "Treasure Level Start Popup");
            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", scenes);

            // A result of -1 from the reward table falls back to BOOMERANG, so rewardKind is
            // always a usable reward type.
            int rewardKind = GameGlobalData.adRewardTableForContinueFail.GetRandomBooster();
            if (rewardKind == -1)
                rewardKind = (int)AdRewardPopup.RewardType.BOOMERANG;

            // Resetting the failure count stops the streak condition in InitPopup from matching
            // again unless boosts are unlimited.
            if (!GameGlobalData.ad_failBoost_unlimit)
                GameGlobalData.lastFailedCount_Treasure = 0;

            PopupSingleton<AdRewardPopup>.Instance.reward = (AdRewardPopup.RewardType)rewardKind;
            // Storing the kind per level lets SetADButtonFrame show the earned booster and disable
            // the ad button on later openings of this level.
            if (GameGlobalData.dicFailedBoosterID_Treasure.ContainsKey(GameGlobalData.NowPlayTreasureLevel))
                GameGlobalData.dicFailedBoosterID_Treasure[GameGlobalData.NowPlayTreasureLevel] = rewardKind;
            else
                GameGlobalData.dicFailedBoosterID_Treasure.Add(GameGlobalData.NowPlayTreasureLevel, rewardKind);
            if (PopupSingleton<AdRewardPopup>.Instance.reward == AdRewardPopup.RewardType.BOOMERANG)
            {
                GameGlobalData.useBoomerang = true;
            }
            else if (PopupSingleton<AdRewardPopup>.Instance.reward == AdRewardPopup.RewardType.ROCKET)
            {
                GameGlobalData.useRocket = true;
            }
            else if (PopupSingleton<AdRewardPopup>.Instance.reward == AdRewardPopup.RewardType.TNT)
            {
                GameGlobalData.useTNT = true;
            }

            // No success callback is passed; a failed report runs OnReportToServerFail, which
            // queues the ad-fail popup and closes.
            Singleton<NetworkManager>.Instance.WatchingAdForBooster_Treasure(rewardKind, null, OnReportToServerFail);

            // This popup's id is queued before the reward popup's.
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_AdReward);

            CloseAfterAD();
        }
        else
        {
            // Clears the tween guard so the popup's buttons respond again after a failed or
            // skipped ad.
            isTween = false;

            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_TREASURE_BOOSTER, GameConstant.ADActionType.FAILED, GameGlobalData.NowPlayTreasureLevel);
        }
    }

    private void OnReportToServerSuccess()
    {
    }

    /// <summary>
    /// Queues this popup and the ad-fail popup, then closes through the ad close path.
    /// </summary>
    private void OnReportToServerFail()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_AdFail);

        CloseAfterAD();
    }

    /// <summary>
    /// Ad button: blocked ads go to the ad-block popup. A loaded ad is logged, subscribed to,
    /// shown, and followed by a two-second tap cooldown. When the ad is neither blocked nor loaded,
    /// the tap does nothing.
    /// </summary>
    public void OnShowAdButtonClick()
    {
        if (isTween)
            return;

        if (isShowAd)
            return;

        if (Singleton<AdManager>.Instance.IsAdBlocked())
        {
            OnAdBlocked();
        }
        else if (Singleton<AdManager>.Instance.IsAdLoaded())
        {
            var scenes = new System.Collections.Generic.Dictionary<string, string>();
            scenes.Add("ca_scene", "Treasure Level Start Popup");
            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", scenes);

            // The handler is attached before ShowAd so a result delivered during the call is not
            // missed.
            Singleton<AdManager>.Instance.OnAdResult += RewardVideoResult;
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_TREASURE_BOOSTER, GameConstant.ADActionType.START, GameGlobalData.NowPlayTreasureLevel);

            isShowAd = true;
            Singleton<AdManager>.Instance.ShowAd();
            StartCoroutine(TweenComple());
        }
    }

    /// <summary>
    /// Clears isShowAd after two seconds, whatever the ad outcome.
    /// </summary>
    System.Collections.IEnumerator TweenComple()
    {
        yield return new WaitForSeconds(2f);
        isShowAd = false;
    }

    /// <summary>
    /// Queues this popup and the ad-block popup, then closes.
    /// </summary>
    private void OnAdBlocked()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TreausreLevelInfo);
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_AdBlock);

        CloseAfterAD();
    }

    /// <summary>
    /// Close used by the ad paths. Unlike Close it leaves use3Moves, useUFO and useTurtles set, so
    /// the item choices survive until the popup reopens.
    /// </summary>
    public void CloseAfterAD()
    {
        if (isTween)
            return;

        isTween = true;
        Debug.Log("CloseAfterAD");
        GetComponent<PopupTween>().ClosePopup(TweenCompCloseAfterAD);
    }

    /// <summary>
    /// Finishes the ad close. In the lobby the top UI depth is restored every time, but each
    /// scene's blocker is dropped only when no popup is queued.
    /// </summary>
    public void TweenCompCloseAfterAD()
    {
        Debug.Log("TweenCompCloseAfterAD");
        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = false;

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            if (POPUP_DEFINE.IsEmpty())
            {
                Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            }
        }
        else
        {
            if (POPUP_DEFINE.IsEmpty())
            {
                Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
            }
        }
        POPUP_DEFINE.POPUP_STATE = 0;
        Switch.SetActive(false);
    }

    /// <summary>
    /// Builds the four-button layout with the ad button. When no booster is recorded for the level,
    /// or the recorded kind is RELOADING, it offers the ad and logs an impression. Otherwise it
    /// shows the earned booster as selected, disables the button, and sets that booster's flag.
    /// </summary>
    private void SetADButtonFrame()
    {
        trADButton.gameObject.SetActive(true);

        int lastFailedAdIdx = 0;
        GameGlobalData.dicFailedBoosterID_Treasure.TryGetValue(GameGlobalData.NowPlayTreasureLevel, out lastFailedAdIdx);

        if (lastFailedAdIdx == 0 || lastFailedAdIdx == (int)AdRewardPopup.RewardType.RELOADING)
        {
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_TREASURE_BOOSTER, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayTreasureLevel);

            goADButton_bottom.SetActive(true);
            trADButton.GetComponent<Button>().enabled = true;

            // The bounce restarts on every rebuild, including rebuilds triggered from Update.
            StartCoroutine(bouncingButton(goADButton_bottom.transform));

            SelectFX0.SetActive(false);
            boosterBG.color = new Color(1f, 1f, 1f);
            adCheck.SetActive(false);
            boosterIcon.sprite = Singleton<ImageManager>.Instance.rewardBox;
        }
        else
        {
            goADButton_bottom.gameObject.SetActive(false);
            trADButton.GetComponent<Button>().enabled = false;
            SelectFX0.SetActive(true);
            boosterBG.color = new Color(0f, 1f, 0.709f);
            adCheck.SetActive(true);
            // adRewardImage is indexed by reward kind, so it needs an entry for every kind that
            // can be stored.
            boosterIcon.sprite = Singleton<ImageManager>.Instance.adRewardImage[lastFailedAdIdx];
            if (lastFailedAdIdx == (int)AdRewardPopup.RewardType.BOOMERANG)
            {
                GameGlobalData.useBoomerang = true;
            }
            else if (lastFailedAdIdx == (int)AdRewardPopup.RewardType.ROCKET)
            {
                GameGlobalData.useRocket = true;
            }
            else if (lastFailedAdIdx == (int)AdRewardPopup.RewardType.TNT)
            {
                GameGlobalData.useTNT = true;
            }
        }

        // All four buttons shrink to 0.9 of the default size; the three item buttons sit at x -74,
        // 58 and 192 on the same row.
        trADButton.sizeDelta = defaultButtonSize * 0.9f;

        trMoveButton.anchoredPosition = new Vector2(-74f, -72f);
        trMoveButton.sizeDelta = defaultButtonSize * 0.9f;

        trUFOButton.anchoredPosition = new Vector2(58f, -72f);
        trUFOButton.sizeDelta = defaultButtonSize * 0.9f;

        trTuttleButton.anchoredPosition = new Vector2(192f, -72f);
        trTuttleButton.sizeDelta = defaultButtonSize * 0.9f;
    }

    /// <summary>
    /// Pops the ad button in: its scale drops to 0.001, then after 0.5 s it grows to full size over
    /// 0.3 s with a bounce ease.
    /// </summary>
    System.Collections.IEnumerator bouncingButton(Transform button)
    {
        goADButton_bottom.transform.localScale = Vector3.one * 0.001f;
        yield return new WaitForSeconds(0.5f);
        goADButton_bottom.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce);
    }

    /// <summary>
    /// Three-button layout without the ad button: items at x -170, -2.9 and 163 at full size.
    /// </summary>
    private void SetNoADButtonFrame()
    {
        trADButton.gameObject.SetActive(false);

        trMoveButton.anchoredPosition = new Vector2(-170f, -72f);
        trMoveButton.sizeDelta = defaultButtonSize;

        trUFOButton.anchoredPosition = new Vector2(-2.9f, -72f);
        trUFOButton.sizeDelta = defaultButtonSize;

        trTuttleButton.anchoredPosition = new Vector2(163f, -72f);
        trTuttleButton.sizeDelta = defaultButtonSize;
    }

    /// <summary>
    /// While the popup is shown, refreshes the buff countdown texts every frame. When a buff ends
    /// while its free widget is still visible, it hides the widget, drops that item's selection,
    /// and rebuilds the view with InitPopup(nowLevel). The widget check makes the rebuild happen
    /// once per buff end rather than every frame.
    /// </summary>
    private void Update()
    {
        if (Switch.activeSelf)
        {
            if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
            {
                if (!FreeTurtleObj.activeSelf)
                {
                    FreeTurtleObj.SetActive(true);
                }
                FreeTurtleText.text = Singleton<LifeManager>.Instance.RefreshTurtleTime();
            }
            else
            {
                if (FreeTurtleObj.activeSelf)
                {
                    FreeTurtleObj.SetActive(false);
                    GameGlobalData.useTurtles = false;
                    InitPopup(nowLevel);
                }
            }

            if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
            {
                if (!FreeUFOObj.activeSelf)
                {
                    FreeUFOObj.SetActive(true);
                }
                FreeUFOText.text = Singleton<LifeManager>.Instance.RefreshUFOTime();
            }
            else
            {
                if (FreeUFOObj.activeSelf)
                {
                    FreeUFOObj.SetActive(false);
                    GameGlobalData.useUFO = false;
                    InitPopup(nowLevel);
                }
            }
        }
    }
}
