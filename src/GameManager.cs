/*
 * Runs one level session of a hexagonal match-3 board: it reacts to timeline events, settles the
 * board after every turn, and drives the success flow (clear text, finale cannon, sub-level
 * slides) and the fail flow. It also turns server option strings into drop pools, spawn rates and
 * finale counts, queues start boosters that turn random normal blocks into special blocks, and
 * steps obstacle behaviours such as bunnies, bubble fish, middle-layer tiles, button chains and
 * pogo hops. Most state is shared through static GameGlobalData flags and the CreateManager block
 * and tile lookups, which every scan walks over coordinates 0 to 8 on both axes. GameStart or
 * MoveLevel must build the board and drop pools before ReadyToStart fires. initGames is then
 * re-entered on every settle, after shuffles and after the finale.
 */
#pragma warning disable 0169

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

/// <summary>
/// Public fields are scene-wired references (boards, effects, UI texts, combo banners) plus session
/// state that other managers read or write. The item counters item1Cnt to item5Cnt and addMoveCnt
/// are zeroed in Awake and passed unchanged into every result report sent from this class.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Pocket blocks on the board. SetPoketIndex activates the ones whose modeIndex equals the
    /// newly advanced poketIndex.
    /// </summary>
    public List<HexaObject> PocketList;
    /// <summary>
    /// GameStart and MoveLevel reset this to 0, so the first SetPoketIndex call after a board is
    /// built activates the pockets with modeIndex 1, the next call modeIndex 2, and so on.
    /// </summary>
    private int poketIndex;
    /// <summary>
    /// Per-column drop tables parsed by DataParsingManager.ParseDropBlockString. SettingDropRate
    /// replaces it on every board build, and AddDropColoList appends extra colour entries to each
    /// column.
    /// </summary>
    public List<List<DropRateObject>> dropPointList;
    /// <summary>
    /// Nine per-column lists of extra drop blocks. MoveLevel clears them, or creates them when
    /// null, and refills them from a sub-level's block_data_add text, appending entry [i][j] of the
    /// parsed grid to column j.
    /// </summary>
    public List<List<DropObjectType>> dropAddList;
    public GameObject movePos;
    public GameObject popUpBlocker;
    private bool isShowSuceesSlide = false;

    public GameObject BlocksObject;
    public GameObject TilesObject;
    public GameObject[] SubBlocks;
    public GameObject[] SubTiles;
    public GameObject EffectObject1;
    public GameObject EffectObject2;
    public GameObject ScoreParent;

    /// <summary>
    /// Reset to 0 in Awake and again each time the timeline reaches ReadyInput, so a combo never
    /// carries over from one player move to the next.
    /// </summary>
    public int ComboCount;
    public GameObject combo3;
    public GameObject combo5;
    public GameObject combo7;
    public GameObject combo9;

    public LevelClearText levelClearObject;

    public GameObject CoinUI;
    public Text CoinText;
    public GameObject LifeUI;
    public Text LifeText;
    public Text LifeTimeText;
    public Text LifeTimeText_FULL;
    public GameObject infiniteLifeObj;
    /// <summary>
    /// Starts at 3 as a serialized default.
    /// </summary>
    public int missCount = 3;

    /// <summary>
    /// Use counters that are zeroed in Awake and sent unchanged as the item arguments of GameResult
    /// and GameResulttBox.
    /// </summary>
    public int item1Cnt;
    public int item2Cnt;
    public int item3Cnt;
    public int item4Cnt;
    public int item5Cnt;
    public int addMoveCnt;
    public int resultReasonId;
    /// <summary>
    /// Stamped with the local clock when SuccessProcess starts the level-clear text for the first
    /// time.
    /// </summary>
    public System.DateTime finaleTime;

    public int jackBlockDeleteCount;
    /// <summary>
    /// Jack blocks currently on the board. It is cleared at each GameStart or MoveLevel, all
    /// entries play their idle animation on the first settle, and ShowJackIdle later picks one at
    /// random.
    /// </summary>
    public List<HexaObject> JackBlockList;

    /// <summary>
    /// Count of sub-levels already slid into view. 0 means the main board is active; otherwise
    /// SubBlocks[showedSubLevelCount - 1] and SubTiles[showedSubLevelCount - 1] hold the active
    /// board, which is why SetScale subtracts one.
    /// </summary>
    public int showedSubLevelCount = 0;

    public AnimationCurve anim;

    /// <summary>
    /// ':' separates an id from its value in the option strings, for example "3:60" in
    /// ParseOptionData or "1:70" in ParseBunnyMoveAblity.
    /// </summary>
    private readonly char[] SEPARATOR_WITH_DROPBLOCKS = { ':' };
    /// <summary>
    /// ',' separates the entries of the boomerang_rate option and the three counts in finale_drop.
    /// </summary>
    private readonly char[] SEPARATOR_OF_DROPBLOCKTYPE = { ',' };
    /// <summary>
    /// '_' separates the two entries of GameGlobalData.bunny_move_probability.
    /// </summary>
    private readonly char[] SEPARATOR_OF_BUNNY = { '_' };

    /// <summary>
    /// Defaults of 5, 10 and 15 for the first three counts. ParseOptionData_finale overwrites those
    /// three from the finale_drop option, or restores these same values when the level is above
    /// finaleLevel. finaleCount4 is not touched there.
    /// </summary>
    public int finaleCount1 = 5;
    public int finaleCount2 = 10;
    public int finaleCount3 = 15;
    public int finaleCount4 = 20;

    /// <summary>
    /// These three thresholds keep their defaults unless Awake finds fast_hint_level,
    /// all_fast_hint_level or fast_special_hint_level among the server options.
    /// </summary>
    public int fastHintLevel = 30;
    public int allFastHintLevel = 10;
    public int specialFastHintLevel = 30;

    /// <summary>
    /// Progress values for up to three active quests, filled by CheckQuest through CheckCountQuest
    /// in the order of NetworkManager.questInfoList.
    /// </summary>
    public int quest_cnt_1;
    public int quest_cnt_2;
    public int quest_cnt_3;

    public GameObject HonorUI;
    public Text LeagueTimeText;
    public Text LeagueNumText;

    public GameObject clearBlocker;

    public Transform cannon;
    public Transform cannonPivot;
    public Animator animatorCannon;

    public GameObject JoyceTray;
    public Text JoyceTrayText;

    /// <summary>
    /// Weighted drop pool per column. Each DropObjectType appears once per unit of its drop rate,
    /// so a uniform pick over the list reproduces the configured odds; SettingFinaleDropMode
    /// rewrites these pools when the mission succeeds.
    /// </summary>
    public List<List<DropObjectType>> GetRandomBlockList;

    /// <summary>
    /// One flag per column (nine in all). SettingDropRate sets a column's flag to true when any of
    /// its drop entries is a BringDown_1 obstacle.
    /// </summary>
    public List<bool> isBringLineDown;

    /// <summary>
    /// Bunny-carrying jandi blocks that CheckBunnyMove tries to move on each settled turn.
    /// </summary>
    public List<HexaObject> BunnyObjects;
    /// <summary>
    /// Bubble fish blocks. SleepBubbleFishBlock puts every one to sleep and empties the list, so
    /// later CheckBubbleFish calls do nothing.
    /// </summary>
    public List<HexaObject> BubbleFishObject;

    /// <summary>
    /// Zeroed in Awake and after every CheckBubbleFish pass.
    /// </summary>
    public int makeBubbleCount = 0;
    public bool needToBubbleFishSleep;

    private bool isShowFunMinssion = false;
    public int bringdownObjectCount = 0;

    /// <summary>
    /// Percent chances compared against Random.Range(0, 100). FindBunnyRoute picks an adjacent
    /// target when the roll is below bunnyOneMoveProba and a two-step target otherwise.
    /// ParseBunnyMoveAblity overwrites both values.
    /// </summary>
    private int bunnyOneMoveProba = 50;
    private int bunnyTwoMoveProba = 50;
    /// <summary>
    /// Spawn rates filled by ParseOptionData from ids 1 to 6 (jack, po, top, sand, lego, tick, in
    /// that order). A rate whose id is absent keeps its previous value, 0 on first use.
    /// </summary>
    public int jackRate = 0;
    public int poRate = 0;
    public int topRate = 0;
    public int sandRate = 0;
    public int legoRate = 0;
    public int tickRate = 0;

    /// <summary>
    /// Highest level that uses the server's finale_drop counts; set by ParseOptionData_finale.
    /// </summary>
    public int finaleLevel = 0;

    /// <summary>
    /// Latch that plays the automatic punch-gun hint only once per manager lifetime, the first time
    /// ReadyInput arrives with 5 or fewer moves left.
    /// </summary>
    private bool isShowPunchAni = false;

    private Transform ChampTray;
    private bool isShowChampTray = false;

    public bool isOffTreasure = false;

    /// <summary>
    /// False until the first settle in initGames, which performs the initial full match check and
    /// jack idle display. The drop-start path in initGames also sets it, so a board that begins
    /// with a refill skips that pass.
    /// </summary>
    private bool isFirstCheck;
    private bool isLevelClear;
    /// <summary>
    /// Seconds spent idle in ReadyInput, summed by ShowJackIdle and cleared by resetJackIdle.
    /// </summary>
    private float HINT_TIME;
    private float HINT_TIME_POGO;
    /// <summary>
    /// Cleared once the jack idle hint fires, so it fires only once per resetJackIdle.
    /// </summary>
    private bool isShow = true;
    private bool isShowPogo = true;

    /// <summary>
    /// Middle-layer pieces parsed by SettingMiddleLayer. CheckMiddleTile removes each piece once
    /// its area has been cleared.
    /// </summary>
    private List<MiddleObject> middleObjects;
    /// <summary>
    /// Every tile covered by a middle-layer piece, expanded from each piece's anchor and size by
    /// SetMiddleDatas.
    /// </summary>
    public List<TileObject> midddleLayerDatas;
    /// <summary>
    /// Anchor tiles of middle-layer pieces. SetItemUse hides their MiddleObj during item type 3 in
    /// tile mode and shows it again when items are switched off.
    /// </summary>
    private List<TileObject> middleTile;

    private List<TileObject> PogoTileList;
    private TileObject PogoEndTile;
    private int pogoCurrentIdx;
    public HexaObject pogoObject;
    private HexaObject pogoGoalObject;
    private bool isPogoClear;
    public int pogoMoveCount;
    public int pogoTileCount;
    private bool isPogoMove;
    /// <summary>
    /// Queue of blocks the pogo still has to hop onto. MoveAnimationPogo removes the head after
    /// each landing.
    /// </summary>
    private List<HexaObject> pogoMoveAbleList = new List<HexaObject> ();
    /// <summary>
    /// Blocks the pogo has landed on. It is emptied when the hop chain ends without reaching the
    /// goal, and after the final hop to the goal.
    /// </summary>
    private List<HexaObject> matchList = new List<HexaObject> ();

    /// <summary>
    /// Cascade delay for button blocks. CheckButton adds to it at most once per call and does not
    /// reset it, so each block later in a chain gets a later destroy time.
    /// </summary>
    private float buttonDelayTime;

    /// <summary>
    /// Move count captured at GameStart and raised by CheckingBoostItems when move boosters are
    /// granted.
    /// </summary>
    public int givenMoveCount;
    /// <summary>
    /// Booster effect currently shown. DoSpawn reuses a leftover instance and otherwise spawns one,
    /// then sets the field to null after sending it toward a block, so each conversion gets a fresh
    /// effect.
    /// </summary>
    private FxOneTryBooster fx;
    /// <summary>
    /// True while DoSpawn runs, so CheckingBoostItems never starts a second spawn loop over the
    /// same queue.
    /// </summary>
    private bool nowSpawning;
    /// <summary>
    /// Reset to true by InitBooster and consumed by the next CheckingBoostItems call, which passes
    /// the old value to DoSpawn.
    /// </summary>
    private bool isFirstSpawnTime = true;

    protected GameManager ()
    {
    }

    /// <summary>
    /// Counts BringDown_1 obstacles over all 81 coordinates, but only in bringdown mode. In other
    /// modes the previous count is left as it was. initGames calls this each time the board settles
    /// into ReadyInput.
    /// </summary>
    public void SetBringDownCount ()
    {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_BRINGDOWN)
        {
            this.bringdownObjectCount = 0;
            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    HexaObject blockData = CreateManager.Instance.SelectBlockData(y, x);
                    if (blockData != null && blockData.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1) {
                        bringdownObjectCount ++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fun mission 2 is shown only once for the lifetime of this manager: the latch is set on the
    /// first request, and later idx 2 calls return before anything is shown. Other indices show
    /// every time.
    /// </summary>
    public void ShowJoyceTray (int idx)
    {
        if (idx == 2)
        {
            if (isShowFunMinssion)
            {
                return;
            }
            else
            {
                isShowFunMinssion = true;
            }
        }

        StartCoroutine(ShowJoyceTrayFX (idx));
    }

    /// <summary>
    /// Fills the tray text from the localized template for idx 1, 2 or 3, formatted with that
    /// mission's target count and followed by a literal "(n/n)" tally. The tray is then shown for
    /// 2.5 seconds. Any other idx shows the tray with its previous text.
    /// </summary>
    IEnumerator ShowJoyceTrayFX (int idx)
    {
        if (idx == 1)
        {
            LocaleManager.Instance.UpdateFont (JoyceTrayText);
            JoyceTrayText.text = string.Format(LocaleManager.Instance.GetStr("Outgame_Description_Joyce_DMisson_1"), 1) + "(1/1)";
        }
        else if (idx == 2)
        {
            LocaleManager.Instance.UpdateFont (JoyceTrayText);
            JoyceTrayText.text = string.Format(LocaleManager.Instance.GetStr("Outgame_Description_Joyce_DMisson_2"), 2) + "(2/2)";
        }
        else if (idx == 3)
        {
            LocaleManager.Instance.UpdateFont (JoyceTrayText);
            JoyceTrayText.text = string.Format(LocaleManager.Instance.GetStr("Outgame_Description_Joyce_DMisson_3"), 1) + "(1/1)";
        }

        JoyceTray.SetActive(true);
        AudioManager.PlayEffect(SoundCommon.DAILY_MISSION_SLIDE);
        yield return new WaitForSeconds (2.5f);
        JoyceTray.SetActive(false);
    }

    /// <summary>
    /// Only the first three quests are read, in list order, into quest_cnt_1 to quest_cnt_3; any
    /// further entries are ignored. An empty or missing quest list leaves the three counters
    /// unchanged.
    /// </summary>
    public void CheckQuest ()
    {
        if (NetworkManager.Instance.questInfoList != null && NetworkManager.Instance.questInfoList.Count > 0)
        {
            for (int i = 0; i < NetworkManager.Instance.questInfoList.Count; i++)
            {
                if (i == 0)
                {
                    quest_cnt_1 = CheckCountQuest(NetworkManager.Instance.questInfoList[i].q_goal);
                } else if (i == 1) {
                    quest_cnt_2 = CheckCountQuest(NetworkManager.Instance.questInfoList[i].q_goal);
                } else if (i == 2) {
                    quest_cnt_3 = CheckCountQuest(NetworkManager.Instance.questInfoList[i].q_goal);
                }
            }
        }
    }

    /// <summary>
    /// Maps a quest goal id to the matching GameGlobalData counter. Ids 1 and 52 count 1 only when
    /// the mission succeeded on the player's current progress level (NowPlayLevel equal to
    /// userInfo.game_level), id 31 counts 1 for any successful level, and an id not listed here
    /// yields 0.
    /// </summary>
    public int CheckCountQuest (int idx)
    {
        int count = 0;

        // Id 1 fails both when the level being replayed is not the progress level and when the
        // mission is still open.
        if (idx == 1)
        {
            if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
            {
                if (GoalManager.Instance.isMissionSuccess ())
                {
                    count = 1;
                }
                else
                {
                    count = 0;
                }
            }
            else
            {
				count = 0;
            }
        }

        else if (idx == 2)
        {
            count = GameGlobalData.quest_red_block_remove;
        }
        else if (idx == 3)
        {
            count = GameGlobalData.quest_orange_block_remove;
        }
        else if (idx == 4)
        {
            count = GameGlobalData.quest_yellow_block_remove;
        }
        else if (idx == 5)
        {
            count = GameGlobalData.quest_green_block_remove;
        }
        else if (idx == 6)
        {
            count = GameGlobalData.quest_blue_block_remove;
        }
        else if (idx == 7)
        {
            count = GameGlobalData.quest_purple_block_remove;
        }
        else if (idx == 8)
        {
            count = GameGlobalData.quest_rocket_create;
        }
        else if (idx == 9)
        {
            count = GameGlobalData.quest_boomerang_create;
        }
        else if (idx == 10)
        {
            count = GameGlobalData.quest_tnt_create;
        }
        else if (idx == 11)
        {
            count = GameGlobalData.quest_turtle_create;
        }
        else if (idx == 12)
        {
            count = GameGlobalData.quest_ufo_create;
        }
        else if (idx == 13)
        {
            count = GameGlobalData.quest_rocket_rocket_create;
        }
        else if (idx == 14)
        {
            count = GameGlobalData.quest_rocket_boomerang_create;
        }
        else if (idx == 15)
        {
            count = GameGlobalData.quest_rocket_tnt_create;
        }
        else if (idx == 16)
        {
            count = GameGlobalData.quest_rocket_turtle_create;
        }
        else if (idx == 17)
        {
            count = GameGlobalData.quest_rocket_ufo_create;
        }
        else if (idx == 18)
        {
            count = GameGlobalData.quest_boomerang_boomerang_create;
        }
        else if (idx == 19)
        {
            count = GameGlobalData.quest_boomerang_tnt_create;
        }
        else if (idx == 20)
        {
            count = GameGlobalData.quest_boomerang_turtle_create;
        }
        else if (idx == 21)
        {
            count = GameGlobalData.quest_boomerang_ufo_create;
        }
        else if (idx == 22)
        {
            count = GameGlobalData.quest_tnt_tnt_create;
        }
        else if (idx == 23)
        {
            count = GameGlobalData.quest_tnt_turtle_create;
        }
        else if (idx == 24)
        {
            count = GameGlobalData.quest_tnt_ufo_create;
        }
        else if (idx == 25)
        {
            count = GameGlobalData.quest_turtle_turtle_create;
        }
        else if (idx == 26)
        {
            count = GameGlobalData.quest_turtle_ufo_create;
        }
        else if (idx == 27)
        {
            count = GameGlobalData.quest_ufo_ufo_create;
        }
        else if (idx == 28)
        {
            count = GameGlobalData.quest_topspin_remove;
        }
        else if (idx == 29)
        {
            count = GameGlobalData.quest_jack_remove;
        }
        else if (idx == 30)
        {
            count = GameGlobalData.quest_pocketball_remove;
        }
        else if (idx == 31)
        {
            // Unlike ids 1 and 52, this id ignores which level is being played.
            if (GoalManager.Instance.isMissionSuccess())
            {
                count = 1;
            }
            else
            {
                count = 0;
            }
        }
        else if (idx == 32)
        {
            count = GameGlobalData.quest_paperflight_remove;
        }
        else if (idx == 33)
        {
            count = GameGlobalData.quest_colorpaperflight_remove;
        }
        else if (idx == 34)
        {
            count = GameGlobalData.quest_tick_remove;
        }
        else if (idx == 35)
        {
            count = GameGlobalData.quest_legoblock_remove;
        }
        else if (idx == 36)
        {
            count = GameGlobalData.quest_pack_remove;
        }
        else if (idx == 37)
        {
            count = GameGlobalData.quest_bear_remove;
        }
        else if (idx == 38)
        {
            count = GameGlobalData.quest_3move_use;
        }
        else if (idx == 39)
        {
            count = GameGlobalData.quest_ufo_use;
        }
        else if (idx == 40)
        {
            count = GameGlobalData.quest_turtle_use;
        }
        else if (idx == 41)
        {
            count = GameGlobalData.quest_punchgun_use;
        }
        else if (idx == 42)
        {
            count = GameGlobalData.quest_sandshovel_use;
        }
        else if (idx == 43)
        {
            count = GameGlobalData.quest_crossdart_use;
        }
        else if (idx == 44)
        {
            count = GameGlobalData.quest_netgun_use;
        }
        else if (idx == 45)
        {
            count = GameGlobalData.quest_over_mypoint;
        }
        else if (idx == 46)
        {
            count = GameGlobalData.quest_over_friends_point;
        }
        else if (idx == 47)
        {
            count = GameGlobalData.quest_random_remove;
        }
        else if (idx == 48)
        {
            count = GameGlobalData.quest_shiled_remove;
        }
        else if (idx == 49)
        {
            count = GameGlobalData.quest_gold_trophy;
        }
        else if (idx == 50)
        {
            count = GameGlobalData.quest_cristal_trophy;
        }
        else if (idx == 51)
        {
            count = GameGlobalData.quest_bubble_remove;
        }
        else if (idx == 52)
        {
            // Same condition as id 1, written as a single combined test.
            if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level && GoalManager.Instance.isMissionSuccess())
            {
                count = 1;
            }
            else
            {
                count = 0;
            }
        }
        else if (idx == 53)
        {
            count = GameGlobalData.quest_scissors_use;
        }
        else if (idx == 54)
        {
            count = GameGlobalData.quest_bunny_remove;
        }
        else if (idx == 55)
        {
            count = GameGlobalData.quest_jandi_remove;
        }
        else if (idx == 56)
        {
            count = GameGlobalData.quest_rocket_remove;
        }
        else if (idx == 57)
        {
            count = GameGlobalData.quest_boomerang_remove;
        }
        else if (idx == 58)
        {
            count = GameGlobalData.quest_tnt_remove;
        }
        else if (idx == 59)
        {
            count = GameGlobalData.quest_turtle_remove;
        }
        else if (idx == 60)
        {
            count = GameGlobalData.quest_ufo_remove;
        }
        else if (idx == 61)
        {
            count = GameGlobalData.quest_pink_block_remove;
        }

        return count;
    }

    /// <summary>
    /// Each branch checks one in-game popup state. While that popup is still tweening, the press is
    /// ignored entirely. Otherwise the popup is closed, its own id and then id 3 are added to
    /// POPUP_DEFINE, the shop location is reset to 0, and players with at least one payment get the
    /// full package shop.
    /// </summary>
    public void OnPressCoinButton()
    {
        if (POPUP_DEFINE.IsDisplayed())
        {
            // The branches are independent ifs, so each later test sees POPUP_STATE as it stands
            // after the previous branch has closed its popup.
            if (POPUP_DEFINE.POPUP_STATE == 16) // comtinuePopup
            {
                if (PopupSingleton<ComtinuePopup>.Instance.isTween) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<ComtinuePopup>.Instance.Close2();
                POPUP_DEFINE.Add(16);
                GameGlobalData.CoinShopLocation = 0;
                POPUP_DEFINE.Add(3);
                if (NetworkManager.Instance.userInfo.pay_count > 0)
                {
                    PackageCoinShop.Instance.isShowAll = true;
                }
            }

            if (POPUP_DEFINE.POPUP_STATE == 1) // LevelInfoPopup
            {
                if (PopupSingleton<LevelInfoPopup>.Instance.IsTweening) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<LevelInfoPopup>.Instance.Close2();
                POPUP_DEFINE.Add(1);
                GameGlobalData.CoinShopLocation = 0;
                POPUP_DEFINE.Add(3);
                if (NetworkManager.Instance.userInfo.pay_count > 0)
                {
                    PackageCoinShop.Instance.isShowAll = true;
                }
            }

            if (POPUP_DEFINE.POPUP_STATE == 18) // ItemShopPopup
            {
                if (PopupSingleton<ItemShopPopup>.Instance.isTween) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<ItemShopPopup>.Instance.Close();
                POPUP_DEFINE.Add(18);
                GameGlobalData.CoinShopLocation = 0;
                POPUP_DEFINE.Add(3);
                if (NetworkManager.Instance.userInfo.pay_count > 0)
                {
                    PackageCoinShop.Instance.isShowAll = true;
                }
            }

            if (POPUP_DEFINE.POPUP_STATE == 7) // LifeShopPopup
            {
                if (PopupSingleton<InGameLifeShopPopup>.Instance.isTween) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<InGameLifeShopPopup>.Instance.Close();
                POPUP_DEFINE.Add(7);
                GameGlobalData.CoinShopLocation = 0;
                POPUP_DEFINE.Add(3);
                if (NetworkManager.Instance.userInfo.pay_count > 0)
                {
                    PackageCoinShop.Instance.isShowAll = true;
                }
            }

            if (POPUP_DEFINE.POPUP_STATE == 37) // questPopup
            {
                if (PopupSingleton<QuestContinuePopup>.Instance.isTween) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<QuestContinuePopup>.Instance.Close2();
                POPUP_DEFINE.Add(37);
                GameGlobalData.CoinShopLocation = 0;
                POPUP_DEFINE.Add(3);
                if (NetworkManager.Instance.userInfo.pay_count > 0)
                {
                    PackageCoinShop.Instance.isShowAll = true;
                }
            }

            if (POPUP_DEFINE.POPUP_STATE == 49) // continueMorePopup
            {
                if (PopupSingleton<InGameItemRecommedPopup>.Instance.isTween) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<InGameItemRecommedPopup>.Instance.Close1();
                POPUP_DEFINE.Add(49);
                GameGlobalData.CoinShopLocation = 0;
                POPUP_DEFINE.Add(3);
                if (NetworkManager.Instance.userInfo.pay_count > 0)
                {
                    PackageCoinShop.Instance.isShowAll = true;
                }
            }

        }
        // This runs whether or not a popup was displayed. Whenever the popup state is not 3 once
        // the branches finish, the starter pack check runs with argument 1.
        if (POPUP_DEFINE.POPUP_STATE != 3)
        {
            Singleton<NetworkManager>.Instance.CheckStarterPack(1);
        }
    }

    /// <summary>
    /// Only the level-info popup (queues 1, then 7) and the continue-more popup (queues 49, then 3)
    /// react to the life button. Any other state, or a popup still tweening, makes the press do
    /// nothing.
    /// </summary>
    public void OnPressLifeButton()
    {
        if (POPUP_DEFINE.IsDisplayed())
        {
            if (POPUP_DEFINE.POPUP_STATE == 1) // LevelInfoPopup
            {
                if (PopupSingleton<LevelInfoPopup>.Instance.IsTweening) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<LevelInfoPopup>.Instance.Close2();
                POPUP_DEFINE.Add(1);
                POPUP_DEFINE.Add(7);
            }

            if (POPUP_DEFINE.POPUP_STATE == 49) // continueMorePopup
            {
                if (PopupSingleton<InGameItemRecommedPopup>.Instance.isTween) return;

                AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
                PopupSingleton<InGameItemRecommedPopup>.Instance.Close1();
                POPUP_DEFINE.Add(49);
                POPUP_DEFINE.Add(3);
            }
        }
    }

    /// <summary>
    /// Item selection mode. Activating moves the blocks the chosen item can act on to z = -500 and
    /// marks their tiles with SetItemTile; deactivating puts every block back at z = 0, resets
    /// every tile, re-shows hidden middle-layer objects and deletes the fake blocks. It also sets
    /// isCheckItemTurn, which makes the next settle skip CheckBunnyMove.
    /// </summary>
    public void SetItemUse(bool isActive = false, int type = -1)
    {
        if (isActive)
        {
            GameGlobalData.isCheckItemTurn = true;

            // For item types 2, 4 and 5, a block is eligible when it is removable, is a wood,
            // jack, button or shield obstacle, or carries a pack, clay or jandi layer. Empty paper
            // tiles that are not colour tiles get a fake block, so they can be marked too.
            if (type == 2 || type == 4 || type == 5)
            {
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        HexaObject block = CreateManager.Instance.SelectBlockData(j, i);
                        if (block != null  && (block.hexaObjectAttribute.isRemoveAble || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield))
                        {
                            block.gameObject.transform.localPosition = new Vector3 (block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, -500);
                            TileObject tile = CreateManager.Instance.SelectTileData (j, i);
                            if (tile != null)
                            {
                                tile.SetItemTile();
                            }
                        }
                        // This is a separate if rather than an else, so a block that passes both
                        // tests is raised and marked twice. Setting the same z again has no
                        // further effect.
                        if (block != null && (block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 ||
                                             block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5))
                        {
                            block.gameObject.transform.localPosition = new Vector3 (block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, -500);
                            TileObject tile = CreateManager.Instance.SelectTileData (j, i);
                            if (tile != null)
                            {
                                tile.SetItemTile();
                            }
                        }
                        if (block == null)
                        {
                            TileObject tile = CreateManager.Instance.SelectTileData(j, i);
                            if (tile != null && tile.isPaperTile && !tile.isColorTile)
                            {
                                CreateManager.Instance.MakeFakeBlock (j, i);
                                tile.SetItemTile();
                            }
                        }
                    }
                }
            }
            else if (type == 3)
            {
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        HexaObject block = CreateManager.Instance.SelectBlockData(j, i);
                        if (block != null  && block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None && (block.hexaObjectAttribute.isRemoveAble || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1))
                        {
                            block.gameObject.transform.localPosition = new Vector3 (block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, -500);
                            TileObject tile = CreateManager.Instance.SelectTileData (j, i);
                            if (tile != null)
                            {
                                tile.SetItemTile();
                            }
                        }
                    }
                }

                if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
                {
                    if (middleTile != null)
                    {
                        for (int j = 0; j < middleTile.Count; j++)
                        {
                            if (middleTile[j].MiddleObj != null)
                            {
                                middleTile[j].MiddleObj.SetActive(false);
                            }
                        }
                    }
                }
            }
            else if (type == 15)
            {
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        HexaObject block = CreateManager.Instance.SelectBlockData (j, i);
                        if (block != null)
                        {
                            if (block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None) {
                                if (block.hexaObjectAttribute.isRemoveAble) {
                                    TileObject tile = CreateManager.Instance.SelectTileData (j, i);
                                    if (tile != null && tile.isPaperTile)
                                    {
                                        block.gameObject.transform.localPosition = new Vector3 (block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, -500);
                                        tile.SetItemTile();
                                    }
                                }
                            }
                        } else if (block == null) {
                            TileObject tile = CreateManager.Instance.SelectTileData(j, i);
                            if (tile != null && tile.isPaperTile) {
                                CreateManager.Instance.MakeFakeBlock (j, i);
                                tile.SetItemTile();
                            }
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    HexaObject block = CreateManager.Instance.SelectBlockData(j, i);
                    if (block != null)
                    {
                        block.gameObject.transform.localPosition = new Vector3 (block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);
                        TileObject tile = CreateManager.Instance.SelectTileData (j, i);
                        if (tile != null)
                        {
                            tile.initItemTile();
                        }
                    } else if (block == null) {
                        TileObject tile = CreateManager.Instance.SelectTileData (j, i);
                        if (tile != null) {
                            tile.initItemTile();
                        }
                    }
                }
            }
            // Middle-layer objects are re-shown only in tile mode, which is the only mode where
            // type 3 hides them.
            if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
            {
                if (middleTile != null)
                {
                    for (int j = 0; j < middleTile.Count; j++)
                    {
                        if (middleTile[j].MiddleObj != null)
                        {
                            middleTile[j].MiddleObj.SetActive(true);
                        }
                    }
                }
            }
            // Fake blocks made during activation are removed last, after every tile has been
            // reset.
            CreateManager.Instance.DeleteFakeBlocks();
        }
    }

    /// <summary>
    /// Parses "id:value,id:value" pairs into the six spawn rates. An entry without exactly two
    /// parts is skipped and an unknown id is ignored. A non-numeric value makes int.Parse throw.
    /// For example, "1:100,2:50" sets jackRate 100 and poRate 50 and leaves the other rates as they
    /// were.
    /// </summary>
    private void ParseOptionData(string str)
    {
        string[] rates = str.Split(SEPARATOR_OF_DROPBLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries);

        for (int j = 0; j < rates.Length; j++)
        {
            string[] datas = rates[j].Split(SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries);
            if (datas.Length == 2)
            {
                if (datas[0] == "1")
                {
                    jackRate = int.Parse(datas[1]);
                } else if (datas[0] == "2") {
                    poRate = int.Parse(datas[1]);
                } else if (datas[0] == "3") {
                    topRate = int.Parse(datas[1]);
                } else if (datas[0] == "4") {
                    sandRate = int.Parse(datas[1]);
                } else if (datas[0] == "5") {
                    legoRate = int.Parse(datas[1]);
                } else if (datas[0] == "6") {
                    tickRate = int.Parse(datas[1]);
                }

            }
        }
    }

    /// <summary>
    /// Expects "level:c1,c2,c3", for example "20:3,6,9". At NowPlayLevel 12 the counts become 3, 6
    /// and 9; at level 25, which is above 20, they return to 5, 10 and 15. A value missing the ':'
    /// part or holding fewer than three counts throws IndexOutOfRangeException.
    /// </summary>
    private void ParseOptionData_finale(string str)
    {
        string[] _count = str.Split(SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries);

        finaleLevel = int.Parse(_count[0]);
        string[] datas = _count[1].Split(SEPARATOR_OF_DROPBLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries);

        if (GameGlobalData.NowPlayLevel <= finaleLevel)
        {
            finaleCount1 = int.Parse(datas[0]);
            finaleCount2 = int.Parse(datas[1]);
            finaleCount3 = int.Parse(datas[2]);
        }
        else
        {
            finaleCount1 = 5;
            finaleCount2 = 10;
            finaleCount3 = 15;
        }

    }


    /// <summary>
    /// Resets the per-session counters and latches, loads server options (or a fixed option string
    /// in map-tool mode), reads the bunny odds, and subscribes to timeline events. Every later
    /// phase of the level is driven from that subscription.
    /// </summary>
    private void Awake()
    {
		GameGlobalData.ClearItemUseHistory();

        BunnyObjects = new List<HexaObject> ();
        BubbleFishObject = new List<HexaObject> ();

		item1Cnt = 0;
		item2Cnt = 0;
		item3Cnt = 0;
		item4Cnt = 0;
		item5Cnt = 0;
        addMoveCnt = 0;

        // Captures the coin UI's original sibling position before ShowCoinUI can move it above the
        // popup blocker.
        coinUISibilingIndex = CoinUI.transform.GetSiblingIndex ();

        resultReasonId = 0;

        makeBubbleCount = 0;
        needToBubbleFishSleep = false;

        clearBlocker.SetActive(false);

        GamePlay.Instance.InitQuestCount();

        // When map-tool data is present, the server options are bypassed: the fixed string gives
        // jack 100, po 50, top 60, sand 80 and lego 100, tickRate stays at its previous value, and
        // the finale counts and hint thresholds keep their defaults.
        if (GameGlobalData.mapToolData != string.Empty)
        {
            ParseOptionData("1:100,2:50,3:60,4:80,5:100");
        }
        else
        {

            // Options are matched by id, and any id not listed here is ignored. An option that
            // appears twice is applied twice, so the later one wins.
            if (NetworkManager.Instance.gameOptionList.Count > 0)
            {
                for (int i = 0; i < NetworkManager.Instance.gameOptionList.Count; i++)
                {
                    if (NetworkManager.Instance.gameOptionList[i].option_id == ("boomerang_rate"))
                    {
                        ParseOptionData(NetworkManager.Instance.gameOptionList[i].option_value);
                    } else if (NetworkManager.Instance.gameOptionList[i].option_id == ("finale_drop")) {
                        ParseOptionData_finale (NetworkManager.Instance.gameOptionList[i].option_value);
                    } else if (NetworkManager.Instance.gameOptionList[i].option_id == ("fast_hint_level")) {
                        fastHintLevel = int.Parse(NetworkManager.Instance.gameOptionList[i].option_value);
                    } else if (NetworkManager.Instance.gameOptionList[i].option_id == ("all_fast_hint_level")) {
                        allFastHintLevel = int.Parse(NetworkManager.Instance.gameOptionList[i].option_value);
                    } else if (NetworkManager.Instance.gameOptionList[i].option_id == ("fast_special_hint_level")) {
                        specialFastHintLevel = int.Parse(NetworkManager.Instance.gameOptionList[i].option_value);
                    }
                }
            }
        }

        ParseBunnyMoveAblity();

        // ObserveEveryValueChanged checks the property once per frame and emits only when the
        // value differs from the previous frame. Two event changes within one frame therefore
        // deliver only the last, and setting the event it already holds delivers nothing.
        TimelineManager.Instance.currentEventTypeRxProp.ObserveEveryValueChanged(x => x.Value).Subscribe(x =>
        {

            // ReadyToStart runs the first settle of a new board (or sub-board) through initGames.
            // On treasure levels it also refreshes the obstacle tutorial button.
            if (x == TimelineManager.EventType.ReadyToStart)
            {
                initGames();
                if (GameGlobalData.isTreauseLevel)
                {
                    Singleton<GamePlay>.Instance.CheckObstacleTutorialButton();
                }
            }
            else if (x == TimelineManager.EventType.ReadyInput)
            {
                ComboCount = 0;

                if (GameGlobalData.mapToolData != string.Empty)
                {
                }
                else
                {
                    if (!GameGlobalData.isTreauseLevel)
                    {
                        // On boards with sub-levels, the main board (showedSubLevelCount 0) and
                        // each sub-board check their own tutorial. Only levels without sub-levels
                        // mark the tutorial as finished here and release queued boosters.
                        if (Singleton<GamePlay>.Instance.subLevelCount > 0)
                        {
                            if (showedSubLevelCount == 0)
                            {
                                if (!TutorialManager.Instance.CheckInGameTutotrial(GameGlobalData.NowPlayLevel))
                                {
                                    GameGlobalData.isTutorial = false;
                                }
                            }
                            else
                            {
                                if (!TutorialManager.Instance.CheckInGameTutotrialSubLevel(GameGlobalData.NowPlayLevel, showedSubLevelCount))
                                {
                                    GameGlobalData.isTutorial = false;
                                }
                            }
                        }
                        else
                        {
                            if (!TutorialManager.Instance.CheckInGameTutotrial(GameGlobalData.NowPlayLevel))
                            {
                                GameGlobalData.isTutorial = false;
                                GameGlobalData.isTutorialFinished = true;

                                // DoSpawn stops while the tutorial is unfinished and leaves those
                                // boosters queued; this call spends them once the tutorial check
                                // clears.
                                if (IsBoosterQueued())
                                {
                                    CheckingBoostItems();
                                }
                            }
                        }
                    }

                    // The automatic punch-gun animation needs at most 5 moves left, a player
                    // progress level at or above the inducement level, and the once-only latch
                    // still clear.
                    if (MoveManager.Instance.moveCount <= 5 && !isShowPunchAni && NetworkManager.Instance.userInfo.game_level >= GameGlobalData.Ingame_Item_inducement_level)
                    {
                        isShowPunchAni = true;
                        UIManager.Instance.ShowPunchGunAnimation ();
                    }
                    // The second call keeps the animation playing on every later ReadyInput while
                    // UIManager reports it is showing; Swap_Start stops it.
                    if (UIManager.Instance.isShowAni)
                    {
                        UIManager.Instance.ShowPunchGunAnimation ();
                    }
                }

                if (HintManager.Instance.isFirstSpecialXSpecail)
                {
                    HintManager.Instance.CheckSpecialXSpecial ();
                }
            }
            else if (x == TimelineManager.EventType.Swap_Start)
            {
                if (UIManager.Instance.isShowAni)
                {
                    UIManager.Instance.StopPunchGunAnimation ();
                }
            }
            else if (x == TimelineManager.EventType.Shuffle_End)
            {
                initGames();
            }
            else if (x == TimelineManager.EventType.Shuffle_Fail)
            {
                // The state is set to GAME_FAIL before the no-more-match sequence starts, which
                // keeps initGames from raising GameFailEnd on top of it.
                GameGlobalData.INGAME_STATE = GameGlobalData.GAME_FAIL;

                StartCoroutine("ShowNoMoreMatch");
            }
            else if (x == TimelineManager.EventType.GameSuccessEnd)
            { 
                // Treasure levels skip the trophy quest counters and report through the treasure
                // result call.
                if (GameGlobalData.isTreauseLevel)
                {
                    StartCoroutine("ShowClearPopup");
                    LifeManager.Instance.AddLife1();
                    NetworkManager.Instance.GameResulttBox(true, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel, GameGlobalData.remainMoveCount, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0);
                }
                else
                {
                    // On challenge levels, reaching the third star score adds a crystal trophy
                    // only when the stored star value is below 4. On normal levels, a gold trophy
                    // is added on the first clear of the progress level, or on a replay whose
                    // stored star value is below 3.
                    if (GameGlobalData.isChallenge)
                    {
                        if (ScoreManager.Instance.currentScore >= GameGlobalData.star_point_3)
                        {
                            int starPoint = GameDataManager.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);
                            if (starPoint < 4)
                            {
                                GameGlobalData.quest_cristal_trophy++;
                            }
                        }
                    }
                    else
                    {
                        if (ScoreManager.Instance.currentScore >= GameGlobalData.star_point_3)
                        {
                            if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
                            {
                                GameGlobalData.quest_gold_trophy++;
                            }
                            else
                            {
                                int starPoint = GameDataManager.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);
                                if (starPoint < 3)
                                {
                                    GameGlobalData.quest_gold_trophy++;
                                }
                            }
                        }
                    }

                    // The clear popup coroutine starts before the result is sent, and it first
                    // waits 0.5 seconds.
                    StartCoroutine("ShowClearPopup");
                    LifeManager.Instance.AddLife1();
                    NetworkManager.Instance.GameResult(true, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel, GameGlobalData.remainMoveCount, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0, 0);
                }

            }
            else if (x == TimelineManager.EventType.GameFailEnd)
            {
                StartCoroutine("ShowContinuePopup");
            }

        });

        // Combo banners and the level-clear text start hidden until gameplay turns them on.
        ComboCount = 0;
        combo3.SetActive(false);
        combo5.SetActive(false);
        combo7.SetActive(false);
        combo9.SetActive(false);

        levelClearObject.SetActive(false);

        LocaleManager.Instance.UpdateFont(LifeTimeText_FULL);
        LocaleManager.Instance.UpdateFont(LifeText);
    }

    /// <summary>
    /// Booster counts must be rebuilt before ReadyToStart fires, because the first settle in
    /// initGames already calls CheckingBoostItems.
    /// </summary>
    public void OnReadyToStartComplet ()
    {
        InitBooster();

        if (IsBoosterQueued())
        {
            CheckingBoostItems();
        }

        TimelineManager.Instance.SetEventType(TimelineManager.EventType.ReadyToStart);
    }
    

    /// <summary>
    /// Waits 2.383 seconds (1.233 + 1.15) before returning the champion tray to its pool. The null
    /// check and the reset stop the same transform from being despawned twice.
    /// </summary>
    IEnumerator DestroyChampTrayObject ()
    {
        yield return new WaitForSeconds (1.233f + 1.15f);

        if (ChampTray != null)
        {
            PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Despawn(ChampTray);
            ChampTray = null;
        }
    }

    /// <summary>
    /// Fires only the fish whose isReadyToShot is set, then clears makeBubbleCount whether or not
    /// any fish shot.
    /// </summary>
    private void CheckBubbleFish ()
    {
        if (BubbleFishObject.Count > 0)
        {
            for (int i = 0; i < BubbleFishObject.Count; i++)
            {
                if (BubbleFishObject[i].GetComponent<BubbleFish_Block>().isReadyToShot) {
                    BubbleFishObject[i].GetComponent<BubbleFish_Block>().ShootBubble();
                }
            }
        }

        makeBubbleCount = 0;
    }

    public int GetBubbleCount ()
    {
        int count = 0;

        return count;
    }

    /// <summary>
    /// Turns up to idx random eligible blocks into bubbles, each launched from startBlock with its
    /// shoot animation. Each pick is removed from the candidate list, so no block is chosen twice
    /// in one call.
    /// </summary>
    public void ChangeBubble (int idx, HexaObject startBlock)
    {
        List<HexaObject> list = GetChanageBubbleAbleBlocks ();

        if (list.Count > 0)
        {
            for (int i = 0; i < idx; i++)
            {
                if (i < list.Count) {
                    // When bubbles are a collect goal, conversion continues only while the goal
                    // count is above GetBubbleCount(). Otherwise every bubble fish is put to
                    // sleep, which also empties the fish list.
                    if (GoalManager.Instance.hasBubbleCollect)
                    {
                        if (GoalManager.Instance.bubbleCollectCount > GetBubbleCount())
                        {
                            HexaObject idxBlock = list[UnityEngine.Random.Range (0, list.Count)];
                            idxBlock.ChangeBubble (startBlock);
                            list.Remove (idxBlock);

                            startBlock.GetComponent<BubbleFish_Block>().ShootAnimation();

                        }
                        else
                        {
                            SleepBubbleFishBlock ();
                        }


                    }
                    else
                    {
                        HexaObject idxBlock = list[UnityEngine.Random.Range (0, list.Count)];
                        idxBlock.ChangeBubble (startBlock);
                        list.Remove (idxBlock);

                        startBlock.GetComponent<BubbleFish_Block>().ShootAnimation();

                    }
                }

            }

        }
    }

    public void SleepBubbleFishBlock ()
    {
        for (int i = 0; i < BubbleFishObject.Count; i++)
        {
            BubbleFishObject[i].GetComponent<BubbleFish_Block>().SetSleep ();
        }
        BubbleFishObject.Clear ();
    }

    /// <summary>
    /// Sleeps all bubble fish once the bubble collect goal is no longer above GetBubbleCount().
    /// </summary>
    public void CheckBubbleFishSleep ()
    {
        if (GoalManager.Instance.bubbleCollectCount <= GetBubbleCount ())
        {
            SleepBubbleFishBlock ();
        }
    }


    /// <summary>
    /// Candidates are normal or special blocks without any obstacle layer. Obstacles and layered
    /// blocks can never become bubbles.
    /// </summary>
    List<HexaObject> GetChanageBubbleAbleBlocks ()
    {
        List<HexaObject> list = new List<HexaObject> ();

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                HexaObject block = CreateManager.Instance.SelectBlockData(j, i);
                if (block != null) {

                    if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal && block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                    {
                        list.Add(block);
                    }
                    else if (block.hexaObjectAttribute.isSpecialBlock && block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                    {
                        list.Add(block);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Two-phase bunny step: on a bunny's first eligible settle only isAbleToReady is set, and on a
    /// later settle with the flag already set it tries to hop. Before a hop starts, isCheckingTurn
    /// is set and both the out and in animations play.
    /// </summary>
    private void CheckBunnyMove ()
    {
        if (BunnyObjects.Count > 0)
        {
            for (int i = 0; i < BunnyObjects.Count; i++)
            {
                if (BunnyObjects[i].GetComponent<Jandi_Block>().isAbleMoveBunny)
                {
                    if (!BunnyObjects[i].GetComponent<Jandi_Block>().isAbleToReady)
                    {
                        BunnyObjects[i].GetComponent<Jandi_Block>().isAbleToReady = true;
                    }
                    else
                    {
                        HexaObject resultBlock = FindBunnyRoute(BunnyObjects[i]);
                        if (resultBlock != null)
                        {
                            GameGlobalData.isCheckingTurn = true;
                            BunnyObjects[i].GetComponent<Jandi_Block>().ShowBunnyOutAnimation();
                            resultBlock.GetComponent<Jandi_Block>().ShowBunnyInAnimation();
                        }
                        else
                        {
                            Debug.Log ("no route!");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks in the six hex directions. An adjacent jandi block without a bunny becomes a one-step
    /// candidate. The cell two steps away in the same direction is checked whenever the adjacent
    /// cell is a jandi block, even one holding a bunny, so a bunny can hop over another bunny.
    /// Returns null when there is no adjacent candidate, even if two-step candidates exist.
    /// </summary>
    private HexaObject FindBunnyRoute (HexaObject block)
    {
        HexaObject resultBlock = null;

        List<HexaObject> listRouter_0 = new List<HexaObject> ();

        List<HexaObject> listRouter_1 = new List<HexaObject> ();
        DataPos pos;
        TileObject tile;
        TileObject targetTile;

        pos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        tile = CreateManager.Instance.SelectTileData (block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (pos != null)
        {

            HexaObject selectObject = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            targetTile = CreateManager.Instance.SelectTileData (pos.x, pos.y);
            if (selectObject != null) {
                // Only jandi layers 1 to 5 count as bunny ground; any other block, or an empty
                // cell, stops the search in this direction.
                if (selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                    if (!selectObject.GetComponent<Jandi_Block>().isBunny)
                    {
                        listRouter_0.Add(selectObject);
                    }

                    DataPos pos2;
                    TileObject tile2;
                    TileObject targetTile2;

                    pos2 = ObjectUtils.Instance.GetPositionType(selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
                    tile2 = CreateManager.Instance.SelectTileData (selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y);
                    if (pos2 != null)
                    {

                        HexaObject selectObject2 = CreateManager.Instance.SelectBlockData(pos2.x, pos2.y);
                        targetTile2 = CreateManager.Instance.SelectTileData (pos2.x, pos2.y);
                        if (selectObject2 != null) {
                            if (selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                                if (!selectObject2.GetComponent<Jandi_Block>().isBunny)
                                {
                                    listRouter_1.Add(selectObject2);
                                }
                            }
                        }
                    }

                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
        tile = CreateManager.Instance.SelectTileData (block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (pos != null)
        {

            HexaObject selectObject = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            targetTile = CreateManager.Instance.SelectTileData (pos.x, pos.y);
            if (selectObject != null) {
                if (selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                    if (!selectObject.GetComponent<Jandi_Block>().isBunny)
                    {
                        listRouter_0.Add(selectObject);
                    }

                    DataPos pos2;
                    TileObject tile2;
                    TileObject targetTile2;

                    pos2 = ObjectUtils.Instance.GetPositionType(selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
                    tile2 = CreateManager.Instance.SelectTileData (selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y);
                    if (pos2 != null)
                    {

                        HexaObject selectObject2 = CreateManager.Instance.SelectBlockData(pos2.x, pos2.y);
                        targetTile2 = CreateManager.Instance.SelectTileData (pos2.x, pos2.y);
                        if (selectObject2 != null) {
                            if (selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                                if (!selectObject2.GetComponent<Jandi_Block>().isBunny)
                                {
                                    listRouter_1.Add(selectObject2);
                                }
                            }
                        }
                    }

                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
        tile = CreateManager.Instance.SelectTileData (block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (pos != null)
        {

            HexaObject selectObject = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            targetTile = CreateManager.Instance.SelectTileData (pos.x, pos.y);
            if (selectObject != null) {
                if (selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                    if (!selectObject.GetComponent<Jandi_Block>().isBunny)
                    {
                        listRouter_0.Add(selectObject);
                    }

                    DataPos pos2;
                    TileObject tile2;
                    TileObject targetTile2;

                    pos2 = ObjectUtils.Instance.GetPositionType(selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
                    tile2 = CreateManager.Instance.SelectTileData (selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y);
                    if (pos2 != null)
                    {

                        HexaObject selectObject2 = CreateManager.Instance.SelectBlockData(pos2.x, pos2.y);
                        targetTile2 = CreateManager.Instance.SelectTileData (pos2.x, pos2.y);
                        if (selectObject2 != null) {
                            if (selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                                if (!selectObject2.GetComponent<Jandi_Block>().isBunny)
                                {
                                    listRouter_1.Add(selectObject2);
                                }
                            }
                        }
                    }

                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        tile = CreateManager.Instance.SelectTileData (block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (pos != null)
        {

            HexaObject selectObject = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            targetTile = CreateManager.Instance.SelectTileData (pos.x, pos.y);
            if (selectObject != null) {
                if (selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                    if (!selectObject.GetComponent<Jandi_Block>().isBunny)
                    {
                        listRouter_0.Add(selectObject);
                    }

                    DataPos pos2;
                    TileObject tile2;
                    TileObject targetTile2;

                    pos2 = ObjectUtils.Instance.GetPositionType(selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
                    tile2 = CreateManager.Instance.SelectTileData (selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y);
                    if (pos2 != null)
                    {

                        HexaObject selectObject2 = CreateManager.Instance.SelectBlockData(pos2.x, pos2.y);
                        targetTile2 = CreateManager.Instance.SelectTileData (pos2.x, pos2.y);
                        if (selectObject2 != null) {
                            if (selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                                if (!selectObject2.GetComponent<Jandi_Block>().isBunny) {
                                    listRouter_1.Add(selectObject2);
                                }
                            }
                        }
                    }

                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
        tile = CreateManager.Instance.SelectTileData (block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (pos != null)
        {

            HexaObject selectObject = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            targetTile = CreateManager.Instance.SelectTileData (pos.x, pos.y);
            if (selectObject != null) {
                if (selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                    if (!selectObject.GetComponent<Jandi_Block>().isBunny)
                    {
                        listRouter_0.Add(selectObject);
                    }

                    DataPos pos2;
                    TileObject tile2;
                    TileObject targetTile2;

                    pos2 = ObjectUtils.Instance.GetPositionType(selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
                    tile2 = CreateManager.Instance.SelectTileData (selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y);
                    if (pos2 != null)
                    {

                        HexaObject selectObject2 = CreateManager.Instance.SelectBlockData(pos2.x, pos2.y);
                        targetTile2 = CreateManager.Instance.SelectTileData (pos2.x, pos2.y);
                        if (selectObject2 != null) {
                            if (selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                                if (!selectObject2.GetComponent<Jandi_Block>().isBunny)
                                {
                                    listRouter_1.Add(selectObject2);
                                }
                            }
                        }
                    }

                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
        tile = CreateManager.Instance.SelectTileData (block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (pos != null)
        {

            HexaObject selectObject = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            targetTile = CreateManager.Instance.SelectTileData (pos.x, pos.y);
            if (selectObject != null) {
                if (selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                    if (!selectObject.GetComponent<Jandi_Block>().isBunny)
                    {
                        listRouter_0.Add(selectObject);
                    }

                    DataPos pos2;
                    TileObject tile2;
                    TileObject targetTile2;

                    pos2 = ObjectUtils.Instance.GetPositionType(selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
                    tile2 = CreateManager.Instance.SelectTileData (selectObject.hexaObjectAttribute.x, selectObject.hexaObjectAttribute.y);
                    if (pos2 != null)
                    {

                        HexaObject selectObject2 = CreateManager.Instance.SelectBlockData(pos2.x, pos2.y);
                        targetTile2 = CreateManager.Instance.SelectTileData (pos2.x, pos2.y);
                        if (selectObject2 != null) {
                            if (selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || selectObject2.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5) {
                                if (!selectObject2.GetComponent<Jandi_Block>().isBunny)
                                {
                                    listRouter_1.Add(selectObject2);
                                }
                            }
                        }
                    }

                }
            }
        }

        // When both rings have candidates, a roll below bunnyOneMoveProba picks the adjacent ring
        // and any other roll picks the two-step ring. With only adjacent candidates, the adjacent
        // ring is used without a roll.
        if (listRouter_0.Count > 0)
        {
            List<HexaObject> TmpListRouter = new List<HexaObject> ();
            if (listRouter_1.Count > 0)
            {
                int randN = UnityEngine.Random.Range(0, 100);
                if (randN < bunnyOneMoveProba)
                {
                    // Keeps only candidates that share the highest jandiIndex seen so far: an
                    // equal index is appended, a higher index restarts the list, and a lower one
                    // is skipped. For example, indices 2, 3, 3, 1 leave the two blocks with index
                    // 3.
                    for (int i = 0; i < listRouter_0.Count; i++)
                    {
                        if (TmpListRouter.Count == 0)
                        {
                            TmpListRouter.Add (listRouter_0[i]);
                        }
                        else
                        {
                            if (TmpListRouter[TmpListRouter.Count-1].GetComponent<Jandi_Block>().jandiIndex == listRouter_0[i].GetComponent<Jandi_Block>().jandiIndex)
                            {
                                TmpListRouter.Add (listRouter_0[i]);
                            }
                            else if (TmpListRouter[TmpListRouter.Count-1].GetComponent<Jandi_Block>().jandiIndex < listRouter_0[i].GetComponent<Jandi_Block>().jandiIndex)
                            {
                                TmpListRouter.Clear ();
                                TmpListRouter.Add (listRouter_0[i]);
                            }
                        }
                    }

                }
                else
                {

                    for (int i = 0; i < listRouter_1.Count; i++)
                    {
                        if (TmpListRouter.Count == 0)
                        {
                            TmpListRouter.Add (listRouter_1[i]);
                        }
                        else
                        {
                            if (TmpListRouter[TmpListRouter.Count-1].GetComponent<Jandi_Block>().jandiIndex == listRouter_1[i].GetComponent<Jandi_Block>().jandiIndex)
                            {
                                TmpListRouter.Add (listRouter_1[i]);
                            }
                            else if (TmpListRouter[TmpListRouter.Count-1].GetComponent<Jandi_Block>().jandiIndex < listRouter_1[i].GetComponent<Jandi_Block>().jandiIndex)
                            {
                                TmpListRouter.Clear ();
                                TmpListRouter.Add (listRouter_1[i]);
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < listRouter_0.Count; i++)
                {
                    if (TmpListRouter.Count == 0)
                    {
                        TmpListRouter.Add (listRouter_0[i]);
                    }
                    else
                    {
                        if (TmpListRouter[TmpListRouter.Count-1].GetComponent<Jandi_Block>().jandiIndex == listRouter_0[i].GetComponent<Jandi_Block>().jandiIndex)
                        {
                            TmpListRouter.Add (listRouter_0[i]);
                        }
                        else if (TmpListRouter[TmpListRouter.Count-1].GetComponent<Jandi_Block>().jandiIndex < listRouter_0[i].GetComponent<Jandi_Block>().jandiIndex)
                        {
                            TmpListRouter.Clear ();
                            TmpListRouter.Add (listRouter_0[i]);
                        }
                    }
                }
            }

            // A random choice among the tied highest-index candidates.
            resultBlock = TmpListRouter[UnityEngine.Random.Range(0, TmpListRouter.Count)];
        }

        return resultBlock;
    }

    /// <summary>
    /// Expects "1:NN_2:MM", for example "1:70_2:30", which sets the one-step odds to 70 and the
    /// two-step odds to 30. A pair with any other id is ignored. The inner loop applies the same
    /// assignment once per part of the pair, which leaves the same result.
    /// </summary>
    private void ParseBunnyMoveAblity ()
    {
        string[] OneRates = GameGlobalData.bunny_move_probability.Split(SEPARATOR_OF_BUNNY, System.StringSplitOptions.RemoveEmptyEntries);

        for (int j = 0; j < OneRates.Length; j++)
        {
            string[] datas = OneRates[j].Split(SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < datas.Length; i++)
            {
                if (datas[0] == "1")
                {
                    bunnyOneMoveProba = int.Parse(datas[1]);
                }
                else if (datas[0] == "2")
                {
                    bunnyTwoMoveProba = int.Parse(datas[1]);
                }
            }
        }
    }

	/// <summary>
	/// Resends a treasure-box result. When offline data exists, the locally stored results are
	/// sent; otherwise the current score and counters are reported again. Both paths set
	/// isOffTreasure first.
	/// </summary>
	public void ReTryTBoxResult()
	{
        if (OfflineDataManager.Instance.IsOfflineDataExist())
        {
            isOffTreasure = true;
            NetworkManager.Instance.SendLocalDataTreasue();
        }
        else
        {
            isOffTreasure = true;
            NetworkManager.Instance.GameResulttBox(true, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel, GameGlobalData.remainMoveCount, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0);
        }
        
	}

    /// <summary>
    /// Stops all audio, waits 0.7 seconds, plays the out-of-moves sound, logs an OutOfMoves
    /// analytics event with the player and level context, and then opens the continue popup.
    /// </summary>
    IEnumerator ShowContinuePopup()
    {
        AudioManager.StopAll();
        yield return new WaitForSeconds (0.7f);
        AudioManager.PlayEffect(SoundCommon.INGAME_OUTFOMOVE);

        Dictionary<string, object> _eventPayload = new Dictionary<string, object>
        {
            {"PLAYER_LEVEL", NetworkManager.Instance.userInfo.game_level},
            {"LEVEL", GameGlobalData.NowPlayLevel},
            {"CURRENT_COINS", NetworkManager.Instance.userInfo.coin},
            {"CURRENT_LIVES", NetworkManager.Instance.userInfo.life},
            {"LEVEL_PLAY_TYPE", GameGlobalData.isTreauseLevel? "Treasure Level": GameGlobalData.isChallenge? "Crystal Level": "Normal"},
            {"MOVE_HANDLE", GameGlobalData.gameLevelMoveHandle},
            {"LEVEL_OBJECTIVE_LEFT", GoalManager.Instance.GetLeftObjectCount(GameGlobalData.GAME_MODE)},
            {"LEVEL_OBJECTIVE_LEFT_PROGRESS", GoalManager.Instance.GetProgressRatioPercentile(GameGlobalData.GAME_MODE, GameGlobalData.collectList)}
        };

        // Treasure takes precedence over challenge, matching LEVEL_PLAY_TYPE above; only treasure
        // levels also add TREASURE_LEVEL.
        string _levelType = "Normal";
        if (GameGlobalData.isTreauseLevel)
        {
            _levelType = "Treasure";
            _eventPayload.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
        }
        else if (GameGlobalData.isChallenge)
            _levelType = "Challenge";
        _eventPayload.Add("LEVEL_TYPE", _levelType);

        AppEventManager.Instance.LogFirebaseEvent("OutOfMoves", _eventPayload, true);

        PopupSingleton<ComtinuePopup>.Instance.ShowPopup();
    }

    /// <summary>
    /// Spends one life and opens the in-game loading popup with true.
    /// </summary>
    void StartCallbakc()
    {
		LifeManager.Instance.RemoveOneLife();
        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true);
    }

    /// <summary>
    /// The wait lets the success timeline finish before time scale is forced back to 1 and the skip
    /// button is hidden.
    /// </summary>
    IEnumerator ShowClearPopup()
    {
        yield return new WaitForSeconds(0.5f);
        Time.timeScale = 1;
        UIManager.Instance.HideSkipButton();

        // On the player's progress level, if the skip_success_popup_level option exists and the
        // level is at or below its value, the clear popup is skipped: analytics and rank are
        // updated, both level counters advance, a life is spent and loading starts. Every other
        // case plays the clear music and shows the treasure or normal clear popup.
        if (NetworkManager.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel)
        {
			if(NetworkManager.Instance.gameOptionList != null) 
			{
				if (NetworkManager.Instance.gameOptionList.Find(Item => Item.option_id == "skip_success_popup_level") != null)
				{
					// A non-numeric option value makes int.Parse throw here.
					if (NetworkManager.Instance.userInfo.game_level <= int.Parse(NetworkManager.Instance.gameOptionList.Find(Item => Item.option_id == "skip_success_popup_level").option_value)) 
					{

						string levelTxt = string.Empty;

						// The funnel label is NowPlayLevel + 3, zero-padded to two digits. Level 4
						// gives "07-2. Level 4 Cleared" and level 8 gives "11-2. Level 8 Cleared".
						if (GameGlobalData.NowPlayLevel + 3 < 10) {
							levelTxt = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
						} else {
							levelTxt = (GameGlobalData.NowPlayLevel + 3).ToString();
						}

                        FacebookManager.Instance.SendAppEventInitialLaunchFunnel(levelTxt + "-2. Level " + GameGlobalData.NowPlayLevel.ToString() + " Cleared", InitialLaunchFunnelParameter.Null, 0);

                        NetworkManager.Instance.RefreshRankData (GameGlobalData.NowPlayLevel, ScoreManager.Instance.currentScore, ScoreManager.Instance.TrophyIndex);

                        GameGlobalData.NowPlayLevel++;
						NetworkManager.Instance.userInfo.game_level++;
						LifeManager.Instance.RemoveOneLife();
                        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true);
					}
					else
					{
						AudioManager.StopAll();
                        AudioManager.PlayBGM(SoundCommon.INGAME_CLEAR_POPUP);
                        if (GameGlobalData.isTreauseLevel)
						{
							PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
						}
						else
						{
							PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
						}
					}
				}
				else
				{
					AudioManager.StopAll();
                    AudioManager.PlayBGM(SoundCommon.INGAME_CLEAR_POPUP);
                    if (GameGlobalData.isTreauseLevel)
					{
						PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
					}
					else
					{
						PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
					}
				}
			}
			else
			{
				AudioManager.StopAll();
                AudioManager.PlayBGM(SoundCommon.INGAME_CLEAR_POPUP);
                if (GameGlobalData.isTreauseLevel)
				{
					PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
				}
				else
				{
					PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
				}
			}
            
        }
        else
        {
            AudioManager.StopAll();
            AudioManager.PlayBGM(SoundCommon.INGAME_CLEAR_POPUP);
            if (GameGlobalData.isTreauseLevel)
            {
                PopupSingleton<LevelTreasureClearPopup>.Instance.ShowPopup();
            }
            else
            {
                PopupSingleton<LevelClearPopup>.Instance.ShowPopup();
            }
        }
    }


    /// <summary>
    /// Slides the shuffle text in from x = -1000 over 0.3 seconds, starts the slide-out to +1000 at
    /// the 1-second mark, and hides it 0.3 seconds later. Then the fail music, the fail popup and a
    /// failed result report follow.
    /// </summary>
    IEnumerator ShowNoMoreMatch()
    {
        Singleton<ShuffleManager>.Instance.ShuffleText.SetActive(true);
        Singleton<ShuffleManager>.Instance.ShuffleText.transform.localPosition = new Vector3 (-1000, 0, 0);
        Singleton<ShuffleManager>.Instance.ShuffleText.transform.DOLocalMoveX (0f, 0.3f).SetEase (Ease.InCirc);

        yield return new WaitForSeconds(1.0f);
        Singleton<ShuffleManager>.Instance.ShuffleText.transform.DOLocalMoveX (1000f, 0.3f).SetEase (Ease.OutCirc);

        yield return new WaitForSeconds(0.3f);

        Singleton<ShuffleManager>.Instance.ShuffleText.SetActive(false);

        AudioManager.StopAll();
        AudioManager.PlayBGM(SoundCommon.INGAME_FAIL_POPUP);
        if (GameGlobalData.isTreauseLevel)
        {
            PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup();
            // The report uses MoveManager's live move count, not GameGlobalData.remainMoveCount,
            // and passes 2 where the success reports pass 0.
            NetworkManager.Instance.GameResulttBox(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayTreasureLevel, MoveManager.Instance.moveCount, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 2);

        }
        else
        {
            PopupSingleton<LevelFailPopup>.Instance.ShowPopup();
            NetworkManager.Instance.GameResult(false, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel, MoveManager.Instance.moveCount, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 2, 0);

        }
    }

    /// <summary>
    /// Sets the active board's scale to 1.1 (true) or 1.0 (false) on x and y. When a sub-level is
    /// active, the sub-board at showedSubLevelCount - 1 is scaled instead of the main one; both
    /// effect layers are always scaled.
    /// </summary>
    public void SetScale(bool isScale)
    {
        if (isScale)
        {
            if (showedSubLevelCount == 0)
            {
                BlocksObject.transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
                TilesObject.transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
                EffectObject1.transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
                EffectObject2.transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
            }
            else
            {
                SubBlocks[showedSubLevelCount - 1].transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
                SubTiles[showedSubLevelCount - 1].transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
                EffectObject1.transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
                EffectObject2.transform.localScale = new Vector3 (1.1f, 1.1f, 1.0f);
            }
        }
        else
        {
            if (showedSubLevelCount == 0)
            {
                BlocksObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
                TilesObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
                EffectObject1.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
                EffectObject2.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
            }
            else
            {
                SubBlocks[showedSubLevelCount - 1].transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
                SubTiles[showedSubLevelCount - 1].transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
                EffectObject1.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
                EffectObject2.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
            }
        }
    }

    private void ShowSuccessSlide()
    {
    }

    private void ShowFinale()
    {
        SlideManager.Instance.ShowFinaleEffect();
    }

    /// <summary>
    /// Starts the finale cannon sequence by coroutine name.
    /// </summary>
    public void ShowFinaleReal()
    {
        StartCoroutine ("FinaleRoutine");
    }

    /// <summary>
    /// Spends each remaining move on a cannon shot. While shuffled normal blocks remain, each shot
    /// turns one into a horizontal rocket worth 3000 points that is then set to delete; after they
    /// run out, each move just adds 3000 points. Input stays blocked by BlockBlocker from the
    /// start, and initGames runs once the cannon is back at IDLE.
    /// </summary>
    IEnumerator FinaleRoutine()
    {
        DestroyManager.Instance.BlockBlocker.SetActive(true);

        List<HexaObject> normalBlock = GetSortedNormal();

        if (normalBlock.Count > 0)
        {
            // Shuffling before the loop makes the shots hit blocks in random order instead of scan
            // order.
            shuffleNormal(normalBlock);
        }

        // The count is captured before the loop because the shots themselves decrement
        // MoveManager's count.
        int tmpCount = MoveManager.Instance.moveCount;
        GameGlobalData.remainMoveCount = MoveManager.Instance.moveCount;

        List<HexaObject> _matchList = new List<HexaObject>();

        float delayShot = 0.45f;
        Vector3 tempLineFxLocalPos = ObjectUtils.Instance.GetPosFX(2, -4, 0f);

        animatorCannon.SetTrigger("MoveIn");

        // Firing starts only after the move-in animation reaches the IDLE_SHOOT state, checked
        // once per frame.
        while (!animatorCannon.GetCurrentAnimatorStateInfo(0).IsName("IDLE_SHOOT")) {
            yield return null;
        }


        for (int i = 0; i < tmpCount; i++)
        {
            AudioManager.PlayEffect(SoundCommon.FINALE_MOVE_COUNT);

            // The shot delay shrinks by 0.09 each shot and is clamped at 0.1: 0.36, 0.27, 0.18,
            // then 0.1 from the fourth shot on. The clamp assigns exactly 0.1f, which is what lets
            // the equality test below match.
            delayShot -= 0.09f;
            if (delayShot < 0.1f) {
                delayShot = 0.1f;
            }


            if (i >= normalBlock.Count)
            {
                ScoreManager.Instance.AddScore(3000, null, true);
                MoveManager.Instance.MoveCount();
            }
            else
            {
                HexaObject tmpBlock = normalBlock[i];


                HexaObjectDefine.BlockType blockType = HexaObjectDefine.BlockType.HorizontalRocket;

                Transform tempLineFX = PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_ClrearBonus");
                tempLineFX.position = cannonPivot.position;
                Vector3 tempLineFxLocalPos2 = ObjectUtils.Instance.GetPosFX(tmpBlock.hexaObjectAttribute.x, tmpBlock.hexaObjectAttribute.y, 0f);

                // Animator speed is 0.1 divided by the delay, so the shoot clip runs at about 0.28
                // speed at a delay of 0.36 and at speed 1 once the delay reaches 0.1.
                float dur = 0.1f / delayShot;
                animatorCannon.speed = dur;
                animatorCannon.SetTrigger("Shoot");
                // The move is spent and the block converted only when the projectile arrives,
                // after delayShot. The projectile is despawned 0.7 seconds after launch if it is
                // still spawned.
                tempLineFX.DOLocalMove(tempLineFxLocalPos2, delayShot).OnComplete(()=>
                {
                    MoveManager.Instance.MoveCount();
                    tmpBlock = ObjectUtils.Instance.ChangeBlock(tmpBlock, blockType);
                    _matchList.Add(tmpBlock);
                    ScoreManager.Instance.AddScore(3000, tmpBlock, true);
                });
                Observable.Timer(System.TimeSpan.FromSeconds(0.7f)).Subscribe(_ =>
                {
                    if (tempLineFX != null && PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(tempLineFX))
                    {
                        PathologicalGames.PoolManager.Pools["PoolManager_CollectEffect"].Despawn(tempLineFX);

                    }
                }).AddTo(this.gameObject);
            }

            // The wait is the delay plus 0.1 seconds, or 0.125 seconds once the delay has reached
            // its 0.1 floor. Either way it outlasts the flight, so the converted block is normally
            // in _matchList before the deletion check runs.
            float waitTime = delayShot + 0.1f;
            if (delayShot == 0.1f) {
                waitTime = 0.125f;
            }

            yield return new WaitForSeconds(waitTime);

            // Deletes the block converted on this shot. When the shot had no target, the list is
            // shorter than i and nothing is deleted.
            if (i < _matchList.Count) {
                _matchList[i].SetDeleteBlock();
            }
        }

        animatorCannon.SetTrigger("MoveOut");
        while (!animatorCannon.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
        {
            yield return null;
        }

        initGames();
    }

    /// <summary>
    /// In-place Fisher-Yates shuffle. Random.Range(int, int) excludes its upper bound, so each swap
    /// index is drawn from i to Count - 1.
    /// </summary>
    void shuffleNormal(List<HexaObject> _list)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            var tmp = _list[i];
            var randomIndex = UnityEngine.Random.Range(i, _list.Count);
            _list[i] = _list[randomIndex];
            _list[randomIndex] = tmp;
        }
    }

    /// <summary>
    /// Collects removable normal blocks with no obstacle layer, in scan order; nothing is sorted.
    /// These are the only blocks the finale cannon and the start boosters convert.
    /// </summary>
    List<HexaObject> GetSortedNormal()
    {
        List<HexaObject> list = new List<HexaObject> ();

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                HexaObject block = CreateManager.Instance.SelectBlockData(j, i);

                if (block != null)
                {
                    if (block.hexaObjectAttribute.isRemoveAble)
                    {
                        if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal && block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None) {
                            list.Add (block);
                        }
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Resets the popup state to 0 and opens the loading popup with false.
    /// </summary>
    public void GameSuccessClose()
    {
        POPUP_DEFINE.POPUP_STATE = 0;
        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false);
    }

    /// <summary>
    /// Counts every tile present and subtracts those still of type Splash_Tile, so the value
    /// returned is the number of tiles that are not splash tiles. For example, 60 tiles with 12
    /// splash tiles gives 48.
    /// </summary>
    public int GetSplashRemainCount()
    {
        int totalCount = 0;
        int remainCount = 0;

        for (int y = 0; y < 9; y++)
        {
            for (int x = 0; x < 9; x++)
            {
                TileObject tile = CreateManager.Instance.SelectTileData(y, x);
                if (tile != null)
                {
                    totalCount++;
                    if (tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                    {
                        remainCount++;
                    }
                }
            }
        }

        Debug.Log ("splash count " + remainCount);

        return totalCount - remainCount;
    }

    /// <summary>
    /// Adds Time.deltaTime on each call while the jack goal is active, play is idle at ReadyInput,
    /// and no item, tutorial or popup is open. After 4.2 seconds, one random jack plays its idle
    /// animation, and the hint stays off until resetJackIdle.
    /// </summary>
    public void ShowJackIdle()
    {
        if (GoalManager.Instance.hasJackCollect)
        {
            if (GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY && isShow && TimelineManager.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !GameGlobalData.isUseInGameItem && !GameGlobalData.isTutorial && POPUP_DEFINE.POPUP_STATE == 0)
            {
                HINT_TIME += Time.deltaTime;

                if (HINT_TIME > 4.2f && JackBlockList != null)
                {
                    isShow = false;
                    if (JackBlockList.Count > 0)
                    {
                        JackBlockList[UnityEngine.Random.Range(0 , JackBlockList.Count)].GetComponent<PierotBlock>().ShowIDleAni();
                    }
                }
            }
        }
    }

    public void ShowBallRoadFX ()
    {
    }

    /// <summary>
    /// Restarts the jack idle timer and allows the hint to fire again.
    /// </summary>
    public void resetJackIdle()
    {
        HINT_TIME = 0f;
        isShow = true;
    }

    /// <summary>
    /// Clears the pogo hint timer and re-enables it; ShowLoadEffect calls this after its road
    /// effects finish.
    /// </summary>
    public void resetPogoFX()
    {
        HINT_TIME_POGO = 0f;
        isShowPogo = true;
    }

    /// <summary>
    /// Blocks input while the clear banner drops in from y = 1000 and grows from 0.01 to full size
    /// over about a second. It holds, exits to y = -1000, and hides 2.7 seconds after it appeared.
    /// The super-clear look is chosen when no moves remain.
    /// </summary>
    IEnumerator ShowLevelClearText()
    {
        yield return new WaitForSeconds(0.6f);

        AudioManager.PlayEffect(SoundCommon.LEVEL_CLEAR);

        DestroyManager.Instance.BlockBlocker.SetActive(true);
        clearBlocker.SetActive(true);

        levelClearObject.SetSuperClear (MoveManager.Instance.moveCount == 0);

        levelClearObject.SetActive(true);
        isLevelClear = true;

        levelClearObject.transform.localPosition = new Vector3 (0, 1000, 0);
        levelClearObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        levelClearObject.transform.DOLocalMoveY (0f, 1.0f).SetEase (Ease.OutQuart);
        levelClearObject.transform.DOScale (Vector3.one, 0.9f).SetEase (Ease.OutQuad);

        yield return new WaitForSeconds (1.6f);

        levelClearObject.transform.DOLocalMoveY (-1000, 0.3f).SetEase (Ease.OutQuart);

        yield return new WaitForSeconds (0.3f + 0.5f);
        levelClearObject.SetActive(false);

        clearBlocker.SetActive(false);
        DestroyManager.Instance.BlockBlocker.SetActive(false);

        isLevelClear = false;

        // On the progress level, if the skip_finale_level option exists and the level is at or
        // below its value, the finale is skipped: the result and rank are sent and the level
        // advances, after the push permission popup closes when one is due. Every other case
        // continues through initGames, which leads into the finale.
        if (NetworkManager.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel)
        {
            if(NetworkManager.Instance.gameOptionList != null)
            {
                if (NetworkManager.Instance.gameOptionList.Find(Item => Item.option_id == "skip_finale_level") != null)
                {
                    if (NetworkManager.Instance.userInfo.game_level <= int.Parse(NetworkManager.Instance.gameOptionList.Find(Item => Item.option_id == "skip_finale_level").option_value)) 
                    {
                        NetworkManager.Instance.GameResult(true, ScoreManager.Instance.currentScore, GameGlobalData.NowPlayLevel, GameGlobalData.remainMoveCount, addMoveCnt, item1Cnt, item2Cnt, item3Cnt, item4Cnt, item5Cnt, 0, 0);
                        string levelTxt = string.Empty;

                        if (GameGlobalData.NowPlayLevel + 3 < 10)
                        {
                            levelTxt = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
                        } else {
                            levelTxt = (GameGlobalData.NowPlayLevel + 3).ToString();
                        }

                        NetworkManager.Instance.RefreshRankData (GameGlobalData.NowPlayLevel, ScoreManager.Instance.currentScore, ScoreManager.Instance.TrophyIndex);

                        
                        if (IosPushManager.Instance.CheckEarlyLevelClearPushAsking(GameGlobalData.NowPlayLevel))
                        {
                            PopupSingleton<AskPushPopup>.Instance.popupType = AskPushPopup.Type.LEVEL_CLEAR;
                            PopupSingleton<AskPushPopup>.Instance.ShowPopup(() =>
                            {
                                ClearSkipFinaleLevels();
                            });
                        }
                        else
                        {
                            ClearSkipFinaleLevels();
                        }
                    }
                    else
                    {
                        initGames();
                    }
                }
                else
                {
                    initGames();
                }
            }
            else
            {
                initGames();				
            }
        }
        else
        {
            initGames();
        }
    }

    /// <summary>
    /// For levels 1 to 3 this sends a funnel event with NowPlayLevel + 3 behind a literal "0", so
    /// level 2 gives "05-3. Level 2 : Cleared". Both level counters then advance and loading
    /// starts.
    /// </summary>
    void ClearSkipFinaleLevels()
    {
        if (1 <= GameGlobalData.NowPlayLevel && GameGlobalData.NowPlayLevel <= 3)
        {
            InitialLaunchFunnelManager.SendAppEvent(string.Format("0{0}-3. Level {1} : Cleared", GameGlobalData.NowPlayLevel + 3, GameGlobalData.NowPlayLevel));
        }

        GameGlobalData.NowPlayLevel++;
        NetworkManager.Instance.userInfo.game_level++;
        PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true);
    }

    /// <summary>
    /// Slides the next sub-board into view and swaps the live data to it. idx 0 is the first
    /// sub-level, and its server record is looked up with order idx + 2. A missing record makes
    /// Find return null and throw. The first part runs synchronously inside StartCoroutine, so the
    /// tutorial check still sees the count before SuccessProcess increments it.
    /// </summary>
    IEnumerator MoveLevel (int idx)
    {
        if (!GameGlobalData.isTreauseLevel)
        {
            TutorialManager.Instance.firstCheckTutorialSubLevel (GameGlobalData.NowPlayLevel, showedSubLevelCount + 1);
        }

        TimelineManager.Instance.SetEventType(TimelineManager.EventType.GameStart);

        yield return new WaitForSeconds (0.3f);
        float delay = 1.5f;

        // The main board moves to (idx + 1) * -10, so -10 for the first sub-level and -20 for the
        // second, while every sub-board moves 10 further left from where it is. All use the custom
        // curve over 1.5 seconds.
        CreateManager.Instance.Blocks.transform.DOLocalMoveX ((idx + 1) * -10, delay).SetEase (anim);
        CreateManager.Instance.backgroundTiles.transform.DOLocalMoveX ((idx + 1) * -10, delay).SetEase (anim);

        for (int i = 0; i < SubBlocks.Length; i++)
        {
            SubBlocks[i].transform.DOLocalMoveX (SubBlocks[i].transform.localPosition.x - 10, delay).SetEase (anim);
            SubTiles[i].transform.DOLocalMoveX (SubTiles[i].transform.localPosition.x - 10, delay).SetEase (anim);
        }

        // Clearing empties the dictionaries the globals point to at this moment, and then the
        // globals are pointed at the prebuilt dictionaries for this sub-level.
        GlobalDataManager.Instance.BlockDataList.Clear();
        GlobalDataManager.Instance.TileDataList.Clear();

        GlobalDataManager.Instance.BlockDataList = CreateManager.Instance.subBlockDataList[idx];
        GlobalDataManager.Instance.TileDataList = CreateManager.Instance.subTileDataList[idx];

        List<List<BlockDataObject>> resultBlockAddDataList = null;

        if (GameGlobalData.isTreauseLevel)
        {
            if (NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).block_data_add != string.Empty)
            {
                if (GameManager.Instance.dropAddList != null)
                {
                    GameManager.Instance.dropAddList.Clear();
                }
                else
                {
                    GameManager.Instance.dropAddList = new List<List<DropObjectType>>();
                }

                // Nine columns are created before the parsed grid is copied in, because entry
                // [i][j] is appended to column j.
                for (int i = 0; i < 9; i++)
                {
                    GameManager.Instance.dropAddList.Add(new List<DropObjectType>());
                }

                resultBlockAddDataList = DataParsingManager.Instance.ConvertTextToExtraBlockDataObjectList(NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).block_data_add);

                for (int i = 0; i < resultBlockAddDataList.Count; i++)
                {
                    for (int j = 0; j < resultBlockAddDataList[i].Count; j++)
                    {

                        if (resultBlockAddDataList[i][j] != null)
                        {
                            DropObjectType tmp = new DropObjectType();
                            tmp.blockType = (HexaObjectDefine.BlockType)resultBlockAddDataList[i][j].blockType;
                            tmp.colorType = (HexaObjectDefine.ColorType)resultBlockAddDataList[i][j].colorType;
                            tmp.obstacleType = (HexaObjectDefine.ObstacleType)resultBlockAddDataList[i][j].obstacleType;
                            tmp.modeIndex = resultBlockAddDataList[i][j].modeIndex;
                            GameManager.Instance.dropAddList[j].Add(tmp);

                        }
                    }
                }
            }

            // From here the setup mirrors GameStart: reset the jack and colour lists, rebuild drop
            // positions, load the goals, then rebuild the drop pools. SettingDropRate must follow
            // the colour list clears because it appends to them, and SettingDoNotMatch must follow
            // SettingDropRate because it draws from randomColorList.
            GlobalDataManager.Instance.isStartDropBlock = NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).is_drop;
            GameGlobalData.GAME_MODE = NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).game_mode;

            if (JackBlockList != null)
            {
                JackBlockList.Clear();
            }
            else
            {
                JackBlockList = new List<HexaObject>();
            }

            if (GameGlobalData.dropAbleColor != null)
            {
                GameGlobalData.dropAbleColor.Clear();
            }
            else
            {
                GameGlobalData.dropAbleColor = new List<List<int>>();
            }

            if (GameGlobalData.randomColorList != null)
            {
                GameGlobalData.randomColorList.Clear();
            }
            else
            {
                GameGlobalData.randomColorList = new List<HexaObjectDefine.ColorType>();
            }

            CreateManager.Instance.ResetMakeBlockPosition();
            CreateManager.Instance.ReMakeDropPosition(DataParsingManager.Instance.ConvertTextToTileDataObjectList(NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).tile_data));

            GameGlobalData.collectList = DataParsingManager.Instance.ConvertCollectObjectString(NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).collect_data);

            // A sub-level without goals gets an empty list, so GoalManager.Init and CheckIsText
            // never see null.
            if (GameGlobalData.collectList == null)
            {
                GameGlobalData.collectList = new List<CollectObject>();
            }

            GoalManager.Instance.Init(GameGlobalData.collectList);
            poketIndex = 0;
            SettingMode();
            SettingDropRate(NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).drop_rate);
            SettingDoNotMatch();
            CreateManager.Instance.ResetMakeBlockPosition();
            CreateManager.Instance.ReMakeDropPosition(DataParsingManager.Instance.ConvertTextToTileDataObjectList(NetworkManager.Instance.tBoxsubLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayTreasureLevel && (Item.order == (idx + 2)))).tile_data));

        }
        else
        {
            if (NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).block_data_add != string.Empty)
            {
                if (GameManager.Instance.dropAddList != null)
                {
                    GameManager.Instance.dropAddList.Clear();
                }
                else
                {
                    GameManager.Instance.dropAddList = new List<List<DropObjectType>>();
                }

                for (int i = 0; i < 9; i++)
                {
                    GameManager.Instance.dropAddList.Add(new List<DropObjectType>());
                }

                resultBlockAddDataList = DataParsingManager.Instance.ConvertTextToExtraBlockDataObjectList(NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).block_data_add);

                for (int i = 0; i < resultBlockAddDataList.Count; i++)
                {
                    for (int j = 0; j < resultBlockAddDataList[i].Count; j++)
                    {

                        if (resultBlockAddDataList[i][j] != null)
                        {
                            DropObjectType tmp = new DropObjectType();
                            tmp.blockType = (HexaObjectDefine.BlockType)resultBlockAddDataList[i][j].blockType;
                            tmp.colorType = (HexaObjectDefine.ColorType)resultBlockAddDataList[i][j].colorType;
                            tmp.obstacleType = (HexaObjectDefine.ObstacleType)resultBlockAddDataList[i][j].obstacleType;
                            tmp.modeIndex = resultBlockAddDataList[i][j].modeIndex;
                            GameManager.Instance.dropAddList[j].Add(tmp);

                        }
                    }
                }
            }

            GameGlobalData.GAME_MODE = NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).game_mode;

            GlobalDataManager.Instance.isStartDropBlock = NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).is_drop;

            if (JackBlockList != null)
            {
                JackBlockList.Clear();
            }
            else
            {
                JackBlockList = new List<HexaObject>();
            }

            if (GameGlobalData.dropAbleColor != null)
            {
                GameGlobalData.dropAbleColor.Clear();
            }
            else
            {
                GameGlobalData.dropAbleColor = new List<List<int>>();
            }

            if (GameGlobalData.randomColorList != null)
            {
                GameGlobalData.randomColorList.Clear();
            }
            else
            {
                GameGlobalData.randomColorList = new List<HexaObjectDefine.ColorType>();
            }

            CreateManager.Instance.ResetMakeBlockPosition();
            CreateManager.Instance.ReMakeDropPosition(DataParsingManager.Instance.ConvertTextToTileDataObjectList(NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).tile_data));

            GameGlobalData.collectList = DataParsingManager.Instance.ConvertCollectObjectString(NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).collect_data);

            if (GameGlobalData.collectList == null)
            {
                GameGlobalData.collectList = new List<CollectObject>();
            }

            GoalManager.Instance.Init(GameGlobalData.collectList);
            poketIndex = 0;
            SettingMode();
            SettingDropRate(NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).drop_rate);
            SettingDoNotMatch();
            CreateManager.Instance.ResetMakeBlockPosition();
            CreateManager.Instance.ReMakeDropPosition(DataParsingManager.Instance.ConvertTextToTileDataObjectList(NetworkManager.Instance.subLevelInfo.Find(Item => (Item.gid == GameGlobalData.NowPlayLevel && (Item.order == (idx + 2)))).tile_data));

        }

        HintManager.Instance.isShowFirstFastHintLevel = false;
        // The 0.3-second and 1.7-second waits add up to 2 seconds, which outlasts the 1.5-second
        // slide before ReadyToStart runs the first settle.
        yield return new WaitForSeconds (1.7f);

        TimelineManager.Instance.SetEventType(TimelineManager.EventType.ReadyToStart);
    }

    /// <summary>
    /// True when every goal counter label for the current number of goals (1 to 4) is empty. Any
    /// other goal count returns false.
    /// </summary>
    bool CheckIsText ()
    {
        bool result = false;

        if (GameGlobalData.collectList.Count == 1)
        {
            if (GoalManager.Instance.colT1.text == string.Empty)
            {
                result = true;
            }
        }
        else if (GameGlobalData.collectList.Count == 2)
        {
            if (GoalManager.Instance.colT2_1.text == string.Empty && GoalManager.Instance.colT2_2.text == string.Empty)
            {
                result = true;
            }
        }
        else if (GameGlobalData.collectList.Count == 3)
        {
            if (GoalManager.Instance.colT3_1.text == string.Empty && GoalManager.Instance.colT3_2.text == string.Empty && GoalManager.Instance.colT3_3.text == string.Empty)
            {
                result = true;
            }
        }
        else if (GameGlobalData.collectList.Count == 4)
        {
            if (GoalManager.Instance.colT4_1.text == string.Empty && GoalManager.Instance.colT4_2.text == string.Empty && GoalManager.Instance.colT4_3.text == string.Empty && GoalManager.Instance.colT4_4.text == string.Empty)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Polls every 0.5 seconds until the goal labels are empty and no drop is in progress, then
    /// hands over to SuccessProcess.
    /// </summary>
    IEnumerator SuccessProcessRoutine()
    {
        while (true)
        {
            if (CheckIsText() && !GameGlobalData.isDropStart)
            {
                break;
            }
            yield return new WaitForSeconds (0.5f);
        }
        SuccessProcess ();
    }

    /// <summary>
    /// Either moves to the next sub-level or advances the clear sequence. The first call shows the
    /// clear text; later calls, made through initGames, destroy leftover special blocks during the
    /// finale, end the level when no moves remain, or start the finale while moves remain and the
    /// clear text is no longer showing.
    /// </summary>
    void SuccessProcess()
    {
        if (GamePlay.Instance.subLevelCount > 0 && showedSubLevelCount < GamePlay.Instance.subLevelCount)
        {
            GameGlobalData.INGAME_STATE = GameGlobalData.GAME_PLAY;

            // MoveLevel receives the count before the increment, so showedSubLevelCount 0 moves to
            // sub-level index 0 and then becomes 1.
            StartCoroutine (MoveLevel (showedSubLevelCount));

            showedSubLevelCount++;
        }
        else
        {

            GamePlay.Instance.ObstacleTutorialButtonObject.SetActive(false);

            // The skip button is offered only above progress level 3 and only when it is not
            // already shown.
            if (NetworkManager.Instance.userInfo.game_level > 3)
            {
                if (!UIManager.Instance.SkipObject.activeSelf)
                {
                    UIManager.Instance.ShowSkipButton();
                }
            }

            GameGlobalData.recommed_retry_count = 0;

            if (!isShowSuceesSlide)
            {
                if (GameGlobalData.INGAME_STATE != GameGlobalData.GAME_PLAY)
                {
                    if (MoveManager.Instance.tr1 != null)
                    {
                        MoveManager.Instance.tr1.Pause();
                        MoveManager.Instance.MoveObj_5LEft.GetComponent<RectTransform>().transform.localScale = new Vector3 (1, 1, 1);
                    }
                }

                isShowSuceesSlide = true;
                StartCoroutine(ShowLevelClearText());

                finaleTime = System.DateTime.Now;

            }
            else
            {

                // During the finale, each settle destroys the special blocks still on the board
                // through isGetSpecialBlock. GameSuccessEnd fires only on a settle that finds none
                // left.
                if (GameGlobalData.isFinale)
                {
                    if (isGetSpecialBlock())
                    {
                        Debug.Log ("destroy specual");
                    }
                    else
                    {
                        GameGlobalData.isFinale = false;
                        TimelineManager.Instance.SetEventType(TimelineManager.EventType.GameSuccessEnd);
                    }
                }
                else
                {
                    if (MoveManager.Instance.moveCount <= 0)
                    {
                        TimelineManager.Instance.SetEventType(TimelineManager.EventType.GameSuccessEnd);
                    }
                    else
                    {
                        if (!isLevelClear)
                        {
                            ShowFinale();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The central settle handler. It returns while a drop is running. When a pending drop-start
    /// flag is set, it clears the flag and either starts the refill or, with no empty tile, falls
    /// through by calling itself once. Otherwise a met mission starts the success flow, and an
    /// unmet one performs the first full match check, the regular turn upkeep, or a shuffle, and
    /// then checks for running out of moves.
    /// </summary>
    public void initGames()
    {
        if (GameGlobalData.isDropStart) { return; }

        if (GlobalDataManager.Instance.isStartDropBlock)
        {
            GlobalDataManager.Instance.isStartDropBlock = false;

            // Setting isDropStart marks a refill as running, and isFirstCheck is set so the
            // one-time full match check is skipped.
            if (isDropBlock())
            {
                GameGlobalData.isDropStart = true;
                Debug.Log ("cdc");
                isFirstCheck = true;
                GameGlobalData.INGAME_STATE = GameGlobalData.GAME_PLAY;
            }
            else
            {
                // The flag was cleared above, so this nested call takes the regular branch and
                // cannot recurse again.
                initGames();
            }
        }
        else
        {
            if ((GoalManager.Instance.isMissionSuccess()))
            {
                // On success, bubble fish stop, the state becomes FINALE, hints stop, and the drop
                // pools switch to the finale mix before SuccessProcessRoutine waits for the goal
                // labels to empty.
                SleepBubbleFishBlock ();

                GameGlobalData.INGAME_STATE = GameGlobalData.FINALE;

                HintManager.Instance.StopHint();

                SettingFinaleDropMode();

                StartCoroutine("SuccessProcessRoutine");

                // A quit popup still open at this point (popup state 45) is closed.
                if (POPUP_DEFINE.GetNowPopupState() == 45)
                {
                    PopupSingleton<QuitPopup>.Instance.Close();	
                }

            }
            else
            {
                // The first settle of a board only runs the full match check and starts the jack
                // idle animations. Turn upkeep waits until a later settle.
                if (!isFirstCheck)
                {
                    GameGlobalData.INGAME_STATE = GameGlobalData.GAME_PLAY;
                    isFirstCheck = true;
                    MatchManager.Instance.AllMatchCheck();

                    if (GoalManager.Instance.hasJackCollect)
                    {
                        if (GameManager.Instance.JackBlockList != null)
                        {
                            if (GameManager.Instance.JackBlockList.Count > 0) {
                                for (int i = 0; i < GameManager.Instance.JackBlockList.Count; i++) {
                                    JackBlockList[i].GetComponent<PierotBlock>().ShowIDleAni();
                                }
                            }
                        }
                    }

                }
                else if (SwapAbleManager.Instance.CheckRemoveAble())
                {

                    TimelineManager.Instance.SetEventType(TimelineManager.EventType.ReadyInput);
                    SetBringDownCount ();

                    CheckingBoostItems();

                    if (!GameGlobalData.isCheckItemTurn)
                    {
                        CheckBunnyMove ();
                    }

                    GameGlobalData.isCheckItemTurn = false;
                    CheckBubbleFish ();

                    DestroyManager.Instance.ResetDeleteList();
                }
                else
                {
                    ShuffleManager.Instance.InitShuffle();
                }

                // Out of moves: if the shuffle manager reports a shuffle, GameFailEnd is raised
                // only while the state is not already GAME_FAIL, and the state is then set to
                // GAME_FAIL. Otherwise Shuffle_Fail is raised.
                if (MoveManager.Instance.moveCount <= 0)
                {
                    if (ShuffleManager.Instance.isShuffle())
                    {
                        if (GameGlobalData.INGAME_STATE != GameGlobalData.GAME_FAIL)
                        {
                            TimelineManager.Instance.SetEventType(TimelineManager.EventType.GameFailEnd);
                        }

                        GameGlobalData.INGAME_STATE = GameGlobalData.GAME_FAIL;
                    }
                    else
                    {
                        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Shuffle_Fail);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Despite the query-style name, this also acts: when any special block exists, hints are reset
    /// and all of them are destroyed in one drop pass. The return value says whether any were
    /// found.
    /// </summary>
    public bool isGetSpecialBlock()
    {
        bool result = false;

        List<HexaObject> specialBlockArray = new List<HexaObject> ();

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                HexaObject block = CreateManager.Instance.SelectBlockData(j, i);

                if (block != null) {
                    if (block.hexaObjectAttribute.isSpecialBlock) {
                        result = true;
                        specialBlockArray.Add (block);
                    }
                }
            }
        }

        if (result)
        {
            HintManager.Instance.ResetHintList ();
            DestroyManager.Instance.DestroyBlocks_All_Drop(specialBlockArray);
        }

        return result;
    }

    /// <summary>
    /// True when at least one tile position has no block, which means a refill has to run.
    /// </summary>
    public bool isDropBlock()
    {
        bool result = false;

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (CreateManager.Instance.SelectTileData(j, i) != null)
                {
                    HexaObject hexaObject = CreateManager.Instance.SelectBlockData(j, i);
                    if (hexaObject == null)
                    {
                        result = true;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a fresh board. Each null argument keeps the current tiles or blocks. Drop pools are
    /// built before SettingDoNotMatch, because that recolours colourless blocks from
    /// randomColorList, which SettingDropRate fills.
    /// </summary>
    public void GameStart (List<BlockDataObject> resultBlockDataList = null, List<TileDataObject> resultTileDataList = null, string dropRateData = null)
    {
		// Taken before any booster is applied; CheckingBoostItems raises it later as move boosters
		// are granted.
		givenMoveCount = MoveManager.Instance.moveCount;
        if (JackBlockList != null)
        {
            JackBlockList.Clear();
        }
        else
        {
            JackBlockList = new List<HexaObject>();
        }

        if (GameGlobalData.dropAbleColor != null)
        {
            GameGlobalData.dropAbleColor.Clear();
        }
        else
        {
            GameGlobalData.dropAbleColor = new List<List<int>>();
        }

        if (GameGlobalData.randomColorList != null)
        {
            GameGlobalData.randomColorList.Clear();
        }
        else
        {
            GameGlobalData.randomColorList = new List<HexaObjectDefine.ColorType>();
        }

        if (resultTileDataList != null)
        {
            if (GlobalDataManager.Instance.TileDataList != null)
            {
                GlobalDataManager.Instance.TileDataList.Clear();
            }
            else
            {
                GlobalDataManager.Instance.TileDataList = new Dictionary<string, TileObject>();
            }
            // Tiles are created and drop start positions set before any blocks are placed.
            CreateManager.Instance.SetBackgroundTiles(resultTileDataList);
            CreateManager.Instance.SetBlockDropStatPositions (resultTileDataList);
        }

        if (resultBlockDataList != null)
        {
            if (GlobalDataManager.Instance.BlockDataList != null)
            {
                GlobalDataManager.Instance.BlockDataList.Clear();
            }
            else
            {
                GlobalDataManager.Instance.BlockDataList = new Dictionary<string, HexaObject>();
            }
            CreateManager.Instance.SetBlocks(resultBlockDataList);
        }

        poketIndex = 0;

        SettingMode();

        SettingDropRate(dropRateData);

        SettingDoNotMatch();

        SettingFendeDataDetail();

        if (!GameGlobalData.isTreauseLevel)
        {
            TutorialManager.Instance.firstCheckTutorial(GameGlobalData.NowPlayLevel);
        }
    }

    /// <summary>
    /// Parses "x_y_type" entries separated by '/', for example "2_3_4/5_1_1". An entry without
    /// exactly three parts is skipped. Each piece whose anchor tile exists gets its layer set and
    /// its covered tiles recorded. A null or empty string returns at once and keeps the previous
    /// data.
    /// </summary>
    public void SettingMiddleLayer (string middleStr)
    {
        if (middleStr == null || middleStr == string.Empty)
        {
            return;
        }

        if (middleObjects != null)
        {
            middleObjects.Clear ();
        }
        else
        {
            middleObjects = new List<MiddleObject> ();
        }

        if (midddleLayerDatas != null)
        {
            midddleLayerDatas.Clear ();
        }
        else
        {
            midddleLayerDatas = new List<TileObject> ();
        }

        if (middleTile != null)
        {
            middleTile.Clear ();
        }
        else
        {
            middleTile = new List<TileObject> ();
        }

        Debug.Log ("middle La");

        string[] datas = middleStr.Split (SEPARATOR_MIDDLE_IN, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < datas.Length; i++)
        {
            string[] values = datas[i].Split (SEPARATOR_BLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries);

            if (values.Length == 3)
            {
                MiddleObject middleObject = new MiddleObject ();
                middleObject.x = int.Parse (values[0]);
                middleObject.y = int.Parse (values[1]);
                middleObject.type = int.Parse (values[2]);
                middleObjects.Add (middleObject);
            }
        }

        for (int i = 0; i < middleObjects.Count; i++)
        {
            Debug.Log ("middle La");
            TileObject tile = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
            if (tile != null)
            {
                tile.SetMiddleLayer (middleObjects[i].type);
                SetMiddleDatas (tile, middleObjects[i].type);
                middleTile.Add (tile);
            }
        }
    }

    /// <summary>
    /// Maps a piece type to its width and height: 1 is 1x1, 2 is 2x2, 3 is 3x3, 4 is 1x2, 5 is 2x1,
    /// 6 is 2x4, 7 is 4x2, 8 is 3x6 and 9 is 6x3. Any other type gives 0x0 and records nothing. For
    /// example, type 4 anchored at (2,3) records the tiles at (2,3) and (2,4).
    /// </summary>
    void SetMiddleDatas (TileObject tile, int type)
    {
        int width = 0;
        int height = 0;

        if (type == 1)
        {
            width = 1;
            height = 1;
        }
        else if (type == 2)
        {
            width = 2;
            height = 2;
        }
        else if (type == 3)
        {
            width = 3;
            height = 3;
        }
        else if (type == 4)
        {
            width = 1;
            height = 2;
        }
        else if (type == 5)
        {
            width = 2;
            height = 1;
        }
        else if (type == 6)
        {
            width = 2;
            height = 4;
        }
        else if (type == 7)
        {
            width = 4;
            height = 2;
        }
        else if (type == 8)
        {
            width = 3;
            height = 6;
        }
        else if (type == 9)
        {
            width = 6;
            height = 3;
        }

        for (int x = tile.tileObjectAttribute.x; x < tile.tileObjectAttribute.x + width; x++)
        {
            for (int y = tile.tileObjectAttribute.y; y < tile.tileObjectAttribute.y + height; y++)
            {
                TileObject layerTile = CreateManager.Instance.SelectTileData (x, y);
                midddleLayerDatas.Add (layerTile);
            }
        }
    }

    /// <summary>
    /// Checks each piece with the same type-to-size table as SetMiddleDatas. Cleared pieces are
    /// collected first and removed after the loop, so the list is not changed while it is being
    /// walked. Requires SettingMiddleLayer to have created middleObjects.
    /// </summary>
    public void CheckMiddleTile ()
    {
        List<MiddleObject> clearObjects = new List<MiddleObject> ();
        for (int i = 0; i < middleObjects.Count; i++)
        {
            if (middleObjects[i].type == 1)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 1, 1))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 2)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 2, 2))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 3)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 3, 3))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 4)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 1, 2))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 5)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 2, 1))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 6)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 2, 4))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 7)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 4, 2))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 8)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 3, 6))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
            else if (middleObjects[i].type == 9)
            {
                TileObject targetT = CreateManager.Instance.SelectTileData (middleObjects[i].x, middleObjects[i].y);
                if (CheckMiddleTileForClass (targetT, 6, 3))
                {
                    targetT.ClearMiddleTile ();
                    clearObjects.Add (middleObjects[i]);
                    GoalManager.Instance.CollectCheck (HexaObjectDefine.BlockType.None, HexaObjectDefine.ColorType.None, HexaObjectDefine.ObstacleType.MiddleLayerObstacle, null, targetT, middleObjects[i].type);
                }
            }
        }

        if (clearObjects != null && clearObjects.Count > 0)
        {
            for (int i = 0; i < clearObjects.Count; i++)
            {
                middleObjects.Remove (clearObjects[i]);
            }
        }
    }

    /// <summary>
    /// A piece counts as cleared when every existing tile in its rectangle is Tile_Normal;
    /// positions with no tile are skipped. Each successful check adds 150 points at the anchor
    /// tile, so the caller must clear the piece to keep it from scoring again.
    /// </summary>
    bool CheckMiddleTileForClass (TileObject tile, int widthSize, int HeightSize)
    {
        if (tile == null)
        {
            return false;
        }

        int tmpX = tile.tileObjectAttribute.x;
        int tmpY = tile.tileObjectAttribute.y;

        for (int j = 0; j < HeightSize; j++)
        {
            for (int i = 0; i < widthSize; i++)
            {
                TileObject checkTile = CreateManager.Instance.SelectTileData (tmpX + i, tmpY + j);
                if (checkTile != null)
                {
                    if (checkTile.tileObjectAttribute.tileType != TileObjectDefine.TileType.Tile_Normal)
                    {
                        return false;
                    }
                }
            }
        }

        ScoreManager.Instance.AddScore (150, null, false, tile);

        return true;
    }

    /// <summary>
    /// Splits on ':' and then on '&amp;' and stores the pieces as one flat list. For example,
    /// "a&amp;b:c" gives a, b, c. A null or empty string keeps the previous list.
    /// </summary>
    public void SettingFenceData (string fenceData)
    {
        if (fenceData != null)
        {
            if (fenceData != string.Empty)
            {
                if (fenceDataList != null)
                {
                    fenceDataList.Clear ();
                }
                else
                {
                    fenceDataList = new List<string> ();
                }

                string[] datas = fenceData.Split (SEPARATOR_BETWEEN_BLOCKTYPE_AND_DROPRATE, System.StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < datas.Length; i++)
                {
                    string[] stirngdatas = datas[i].Split (SEPARATOR_FENCE_IN, System.StringSplitOptions.RemoveEmptyEntries);

                    for (int j = 0; j < stirngdatas.Length; j++)
                    {
                        fenceDataList.Add (stirngdatas[j]);
                    }
                }
            }
        }
    }

    void SettingFendeDataDetail ()
    {
    }

    /// <summary>
    /// Builds the random-box pools from "group_group_group", where groups are split by '_' into
    /// block, obstacle and layer groups, entries by '^', and each entry is "type:count". For
    /// example, "1:3^2:1_5-2:2_3:4" gives three type-1 blocks, one type-2 block, two entries for
    /// obstacle 5 with mode 2, and four layer-3 entries padded with 96 None entries.
    /// </summary>
    void SettingRandomRate(string rateString)
    {
        // A missing string falls back to the stored default. If that is empty too, the method
        // returns and the previous pools stay as they were.
        if (rateString == null || rateString == string.Empty)
        {
            rateString = GameGlobalData.randombox_default_string;
        }

        if (rateString == null || rateString == string.Empty)
        {
            rateString = GameGlobalData.randombox_default_string;
            return;
        }

        if (randomBlockList != null)
        {
            randomBlockList.Clear();
        }
        else
        {
            randomBlockList = new List<RandomObject>();
        }
        if (randomLayerList != null)
        {
            randomLayerList.Clear();
        }
        else
        {
            randomLayerList = new List<HexaObjectDefine.ObstacleLayerType>();
        }

        string[] typeRes = rateString.Split(SEPARATOR_BLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries);

        for (int j = 0; j < typeRes.Length; j++)
        {
            string[] rateRes = typeRes[j].Split(SEPARATOR_BLOCKTYPE_IN, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < rateRes.Length; i++)
            {
                string[] datas = rateRes[i].Split(SEPARATOR_BETWEEN_BLOCKTYPE_AND_DROPRATE, System.StringSplitOptions.RemoveEmptyEntries);

                if (j == 0) // block
                {
                    if (datas.Length > 1)
                    {
                        if (int.Parse(datas[1]) > 0)
                        {
                            // Each entry is repeated count times, so a uniform pick from
                            // randomBlockList is weighted by count. Blocks and obstacles share one
                            // list.
                            for (int k = 0; k < int.Parse(datas[1]); k++)
                            {
                                RandomObject tmp = new RandomObject();
                                tmp.blockType = (HexaObjectDefine.BlockType)int.Parse(datas[0]);
                                randomBlockList.Add(tmp);
                            }
                        }
                    }
                }
                else if (j == 1) // obstacle
                {
                    if (datas.Length > 1)
                    {
                        if (int.Parse(datas[1]) > 0)
                        {
                            // The obstacle type text is "obstacle-modeIndex" split on '-'; an
                            // entry without a '-' part makes obstacleData[1] throw.
                            string[] obstacleData = datas[0].Split(SEPARATOR_OBSTACLETYPE_IN, System.StringSplitOptions.RemoveEmptyEntries);
                            for (int k = 0; k < int.Parse(datas[1]); k++)
                            {
                                RandomObject tmp = new RandomObject();
                                tmp.blockType = HexaObjectDefine.BlockType.None;
                                tmp.obstacleType = (HexaObjectDefine.ObstacleType)int.Parse (obstacleData[0]);
                                tmp.modeIndex = int.Parse (obstacleData[1]);
                                randomBlockList.Add(tmp);
                            }
                        }
                    }
                }
                else if (j == 2)
                {
                    if (datas.Length > 1)
                    {
                        if (int.Parse(datas[1]) > 0)
                        {
                            for (int k = 0; k < int.Parse(datas[1]); k++)
                            {
                                HexaObjectDefine.ObstacleLayerType _layerType = (HexaObjectDefine.ObstacleLayerType)int.Parse (datas[0]);
                                randomLayerList.Add(_layerType);
                            }
                        }
                    }
                }
            }
        }

        if (randomLayerList != null)
        {
        
            // Padding with None up to 100 entries turns the layer counts into percentages when
            // they total less than 100. Totals of 100 or more get no padding.
            if (randomLayerList.Count < 100)
            {
                for (int i = randomLayerList.Count; i < 100; i++)
                {
                    HexaObjectDefine.ObstacleLayerType _layerType =  HexaObjectDefine.ObstacleLayerType.None;
                    randomLayerList.Add(_layerType);
                }
            }
        }
    }

    /// <summary>
    /// Leaves an empty tile dictionary, reused when one already exists, for the next map to fill.
    /// </summary>
    public void SetNextMapInit()
    {
        if (GlobalDataManager.Instance.TileDataList != null)
        {
            GlobalDataManager.Instance.TileDataList.Clear();	
        }
        else
        {
            GlobalDataManager.Instance.TileDataList = new Dictionary<string, TileObject>();
        }
    }

    /// <summary>
    /// Same Fisher-Yates shuffle as shuffleNormal, over colour values.
    /// </summary>
    void shuffleList(List<HexaObjectDefine.ColorType> _list)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            var tmp = _list[i];
            var randomIndex = UnityEngine.Random.Range(i, _list.Count);
            _list[i] = _list[randomIndex];
            _list[randomIndex] = tmp;
        }
    }

    /// <summary>
    /// Gives every colourless block a random colour from randomColorList, redrawing until
    /// isStreak_1 reports no streak at that position. It needs randomColorList to be non-empty,
    /// which holds once SettingDropRate has found at least one colour.
    /// </summary>
    void SettingDoNotMatch()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                HexaObject block = CreateManager.Instance.SelectBlockData(i, j);

                if (block != null)
                {
                    if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None)
                    {
                        bool flag = true;
                        HexaObjectDefine.ColorType colorType;
                        while (flag)
                        {
                            colorType = GameGlobalData.randomColorList[UnityEngine.Random.Range(0, GameGlobalData.randomColorList.Count)];
                            block.hexaObjectAttribute.colorType = colorType;
                            block.ChangeColor(colorType);
                            flag = ObjectUtils.Instance.isStreak_1(i, j);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the weighted per-column pools. Each drop entry is added dropRate times, so a column
    /// with Red at rate 3 and Blue at rate 2 pools [R, R, R, B, B]. Bringdown columns are flagged,
    /// and each colour seen is added to that column's dropAbleColor once per rate unit and once to
    /// randomColorList. The column-indexed lists assume at most nine columns.
    /// </summary>
    void SettingDropRate (string dropRateData)
    {
        if (dropPointList != null)
        {
            dropPointList.Clear();
            dropPointList = null;
        }

        dropPointList = DataParsingManager.Instance.ParseDropBlockString (dropRateData);

        if (GetRandomBlockList != null)
        {
            GetRandomBlockList.Clear();
        }
        else
        {
            GetRandomBlockList = new List<List<DropObjectType>>();
        }

        if (isBringLineDown != null)
        {
            isBringLineDown.Clear();
            for (int i = 0; i < 9; i++)
            {
                isBringLineDown.Add (false);
            }
        }
        else
        {
            isBringLineDown = new List<bool>();
            for (int i = 0; i < 9; i++)
            {
                isBringLineDown.Add (false);

            }
        }

        // GameGlobalData.dropAbleColor is appended to, not reset, so callers clear it first, as
        // GameStart and MoveLevel do.
        for (int i = 0; i < dropPointList.Count; i++)
        {
            GameGlobalData.dropAbleColor.Add(new List<int> ());

            GetRandomBlockList.Add(new List<DropObjectType>());
            for (int c = 0; c < dropPointList[i].Count; c++)
            {
                for (int d = 0; d < dropPointList[i][c].dropRate; d++)
                {
                    GetRandomBlockList[i].Add(dropPointList[i][c].dropObjectType);

                    if (dropPointList[i][c].dropObjectType.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
                    {
                        isBringLineDown[i] = true;
                    }

                    if (dropPointList[i][c].dropObjectType.colorType != HexaObjectDefine.ColorType.None)
                    {
                        GameGlobalData.dropAbleColor[i].Add ((int)dropPointList[i][c].dropObjectType.colorType);

                        if (GameGlobalData.randomColorList.IndexOf(dropPointList[i][c].dropObjectType.colorType) == -1 && (int)dropPointList[i][c].dropObjectType.colorType != 0)
                        {
                            GameGlobalData.randomColorList.Add(dropPointList[i][c].dropObjectType.colorType);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Adds the first of the seven colours, in the listed order, that is not yet in use. For
    /// example, with Red, Blue and Green in use, Orange is added and every column's pools get 20
    /// Normal Orange entries. Does nothing once all seven are in use.
    /// </summary>
    public void AddDropColoList ()
    {
        if (GameGlobalData.randomColorList.Count == 7)
        {
            return;
        }

        List<HexaObjectDefine.ColorType> tmpColorList = new List<HexaObjectDefine.ColorType> ();
        tmpColorList.Add (HexaObjectDefine.ColorType.Red);
        tmpColorList.Add (HexaObjectDefine.ColorType.Orange);
        tmpColorList.Add (HexaObjectDefine.ColorType.Yellow);
        tmpColorList.Add (HexaObjectDefine.ColorType.Green);
        tmpColorList.Add (HexaObjectDefine.ColorType.Blue);
        tmpColorList.Add (HexaObjectDefine.ColorType.Purple);
        tmpColorList.Add (HexaObjectDefine.ColorType.Pink);

        for (int i = 0; i < GameGlobalData.randomColorList.Count; i++)
        {
            tmpColorList.Remove (GameGlobalData.randomColorList[i]);
        }

        GameGlobalData.randomColorList.Add (tmpColorList[0]);

        for (int i = 0; i < dropPointList.Count; i++)
        {
            for (int c = 0; c < 20; c++)
            {
                DropRateObject tmp = new DropRateObject ();
                tmp.dropObjectType = new DropObjectType ();
                tmp.dropObjectType.blockType = HexaObjectDefine.BlockType.Normal;
                tmp.dropObjectType.colorType = tmpColorList[0];
                tmp.dropObjectType.obstacleType = HexaObjectDefine.ObstacleType.None;
                dropPointList[i].Add (tmp);
                GetRandomBlockList[i].Add (tmp.dropObjectType);
            }
        }
    }

    /// <summary>
    /// Finale drop mix: each column pool keeps only its distinct obstacle entries and then gets one
    /// Normal block of each of the seven colours. With no obstacles, every colour drops with equal
    /// odds.
    /// </summary>
    void SettingFinaleDropMode()
    {

        int i = 0;
        int j = 0;

        List<HexaObjectDefine.ColorType> tmpColorList = new List<HexaObjectDefine.ColorType> ();
        tmpColorList.Add (HexaObjectDefine.ColorType.Red);
        tmpColorList.Add (HexaObjectDefine.ColorType.Orange);
        tmpColorList.Add (HexaObjectDefine.ColorType.Yellow);
        tmpColorList.Add (HexaObjectDefine.ColorType.Green);
        tmpColorList.Add (HexaObjectDefine.ColorType.Blue);
        tmpColorList.Add (HexaObjectDefine.ColorType.Purple);
        tmpColorList.Add (HexaObjectDefine.ColorType.Pink);

        if (GetRandomBlockList.Count > 0)
        {
            for (i = 0; i < GetRandomBlockList.Count; i++)
            {
                CheckObastacleDrop (GetRandomBlockList[i]);

                for (j = 0; j < tmpColorList.Count; j++)
                {
                    DropObjectType tmp = new DropObjectType ();
                    tmp.blockType = HexaObjectDefine.BlockType.Normal;
                    tmp.colorType = tmpColorList[j];
                    tmp.obstacleType = HexaObjectDefine.ObstacleType.None;
                    GetRandomBlockList[i].Add (tmp);
                }
            }
        }
    }

    /// <summary>
    /// Rewrites the list in place to hold only obstacle entries, and each entry only once under the
    /// type's equality. The repeats produced by rate expansion collapse to a single entry, and all
    /// plain blocks are dropped.
    /// </summary>
    private void CheckObastacleDrop (List<DropObjectType> dropDatas)
    {
        List<DropObjectType> removeList = new List<DropObjectType> ();

        for (int i = 0; i < dropDatas.Count; i++)
        {
            if (dropDatas[i].obstacleType != HexaObjectDefine.ObstacleType.None)
            {
                if (!removeList.Contains (dropDatas[i]))
                {
                    removeList.Add (dropDatas[i]);
                }
            }
        }
        dropDatas.Clear ();
        if (removeList.Count > 0)
        {
            for (int i = 0; i < removeList.Count; i++)
            {
                dropDatas.Add (removeList[i]);
            }
        }
    }

    void SettingMode()
    {

    }

    /// <summary>
    /// Advances to the next pocket stage and activates every pocket tagged with it; any number of
    /// pockets can share a stage.
    /// </summary>
    public void SetPoketIndex()
    {
        poketIndex++;
        for (int i = 0; i < PocketList.Count; i++)
        {
            if (PocketList[i].hexaObjectAttribute.modeIndex == poketIndex)
            {
                PocketList[i].GetComponent<Pocket_Block>().isActive = true;
                PocketList[i].GetComponent<Pocket_Block>().SetActive();
            }
        }
    }

    /// <summary>
    /// Calls InitTile on every tile that exists.
    /// </summary>
    public void InitTile()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                TileObject tile = CreateManager.Instance.SelectTileData(j, i);
                if (tile != null)
                {
                    tile.InitTile();
                }
            }
        }
    }

    /// <summary>
    /// Resets the pogo tile list and the tile count taken from it.
    /// </summary>
    private void SettingPogoTile ()
    {
        if (PogoTileList != null)
        {
            PogoTileList.Clear();
        }
        else
        {
            PogoTileList = new List<TileObject>();
        }

        pogoTileCount = PogoTileList.Count;
        for (int i = 0; i < PogoTileList.Count; i++)
        {
            int beforIdx = -1;
            int afterIdx = -1;

            if (PogoTileList.Count == PogoTileList[i].tileObjectAttribute.tileIndex)
            {
                beforIdx = FindBeforTile (PogoTileList[i]);
                afterIdx = FindAfterTile (PogoTileList[i], true);
                SetPogoTileImage (PogoTileList[i], beforIdx, afterIdx);

            }
            else
            {
                beforIdx = FindBeforTile (PogoTileList[i]);
                afterIdx = FindAfterTile (PogoTileList[i]);
                SetPogoTileImage (PogoTileList[i], beforIdx, afterIdx);
            }
        }
    }

    /// <summary>
    /// Only the before-direction is stored on the tile; ShowLoadEffect reads it to rotate the road
    /// effect.
    /// </summary>
    private void SetPogoTileImage (TileObject tile, int beforIdx, int AfterIdx)
    {
        tile.pogoBeforIDX = beforIdx;
    }



    int FindBeforTile (TileObject tile)
    {
        int result = 0;

        return result;
    }

    int FindAfterTile (TileObject tile, bool isEnd = false)
    {
        int result = 0;

        return result;
    }

    bool CheckFenceBypogo (HexaObject block, int x, int y)
    {
        return false;
    }

    void CheckPogoStick ()
    {
    }

    /// <summary>
    /// Chains pogo hops through timers. A first hop crouches, jumps at 0.083 seconds and lands at
    /// 0.483; later hops jump at once and land at 0.4 seconds. Each landing dequeues the target and
    /// starts the next hop. When the queue is empty, a timer 0.2 seconds after the last landing
    /// calls back with isFirst false, which reaches the else branch and either makes the final goal
    /// hop or clears matchList.
    /// </summary>
    void MoveAnimationPogo(bool isFirst)
    {
        if (pogoMoveAbleList.Count > 0)
        {
            // Pulled to z = -120 while hopping; MoveLastPosition sets the same depth.
            pogoObject.transform.localPosition = new Vector3 (pogoObject.transform.localPosition.x, pogoObject.transform.localPosition.y, -120);
            if (isFirst)
            {
                pogoObject.GetComponent<PogoStart_Block>().MovePogo (1);
                Observable.Timer(System.TimeSpan.FromSeconds(0.083f)).Subscribe(_ =>
                {
                    AudioManager.PlayEffect(SoundCommon.POGO_BOUNCE);
                    pogoObject.GetComponent<PogoStart_Block>().MovePogo(2);
                    pogoObject.transform.DOMove(new Vector3 (pogoMoveAbleList[0].transform.position.x, pogoMoveAbleList[0].transform.position.y, pogoObject.transform.position.z), 0.4f);
                }).AddTo (this.gameObject);

                // 0.483 seconds is the 0.083-second crouch plus the 0.4-second flight, so this
                // runs at the landing.
                Observable.Timer(System.TimeSpan.FromSeconds(0.483f)).Subscribe(_ =>
                {
                    isPogoMove = true;
                    matchList.Add (pogoMoveAbleList[0]);
                    pogoMoveAbleList[0].StartWildAni (true);
                    pogoMoveAbleList.RemoveAt (0);
                    if (pogoMoveAbleList.Count > 0)
                    {

                        pogoObject.GetComponent<PogoStart_Block>().InitPogo();
                        MoveAnimationPogo(false);
                    }
                    else
                    {
                        pogoObject.GetComponent<PogoStart_Block>().MovePogo(3);
                    }

                }).AddTo (this.gameObject);
                // This check is skipped while targets remain. With two targets, the second hop
                // lands at 0.883 seconds and its own 36/60-second timer performs the wrap-up at
                // about 1.083.
                Observable.Timer(System.TimeSpan.FromSeconds(0.683f)).Subscribe(_ =>
                {
                    if (pogoMoveAbleList.Count == 0)
                    {

                        pogoObject.GetComponent<PogoStart_Block>().InitPogo();
                        MoveAnimationPogo(false);
                    }
                }).AddTo (this.gameObject);
            }
            else
            {
                AudioManager.PlayEffect(SoundCommon.POGO_BOUNCE);
                pogoObject.GetComponent<PogoStart_Block>().MovePogo(2);
                pogoObject.transform.DOMove(new Vector3 (pogoMoveAbleList[0].transform.position.x, pogoMoveAbleList[0].transform.position.y, pogoObject.transform.position.z), 0.4f);
                // 24/60 seconds equals the 0.4-second flight, so the dequeue happens at the
                // landing.
                Observable.Timer(System.TimeSpan.FromSeconds(24f / 60f)).Subscribe(_ =>
                {
                    isPogoMove = true;
                    matchList.Add (pogoMoveAbleList[0]);

                    pogoMoveAbleList[0].StartWildAni (true);
                    pogoMoveAbleList.RemoveAt (0);
                    if (pogoMoveAbleList.Count > 0)
                    {
                        pogoObject.GetComponent<PogoStart_Block>().InitPogo();
                        MoveAnimationPogo(false);
                    }
                    else
                    {
                        pogoObject.GetComponent<PogoStart_Block>().MovePogo(3);
                    }
                }).AddTo (this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(36f / 60f)).Subscribe(_ =>
                {
                    if (pogoMoveAbleList.Count == 0)
                    {
                        pogoObject.GetComponent<PogoStart_Block>().InitPogo();
                        MoveAnimationPogo(false);
                    }
                }).AddTo (this.gameObject);
            }
        }
        else
        {
            // The final hop to the goal happens only when isPogoClear is set, and the flag is
            // cleared first so it happens once.
            if (isPogoClear)
            {
                isPogoClear = false;
                MoveLastPosition();
            }
            else
            {

                matchList.Clear();
            }
        }
    }

    /// <summary>
    /// Final hop onto the goal block, after which the pogo flies to the stored destination and is
    /// removed. Timers: jump at 0.083 seconds, landing 0.4 seconds later; goal effect and quest
    /// counter at 0.3; 1000 points, reset and fly-off at 0.683.
    /// </summary>
    void MoveLastPosition ()
    {
        pogoObject.transform.localPosition = new Vector3 (pogoObject.transform.localPosition.x, pogoObject.transform.localPosition.y, -120);

        pogoObject.GetComponent<PogoStart_Block>().MovePogo (1);

        AudioManager.PlayEffect(SoundCommon.POGO_BOUNCE);

        Observable.Timer(System.TimeSpan.FromSeconds(0.083f)).Subscribe(_ =>
        {
            AudioManager.PlayEffect(SoundCommon.POGO_BOUNCE);

            pogoObject.GetComponent<PogoStart_Block>().MovePogo(2);
            pogoObject.transform.DOMove(new Vector3 (pogoGoalObject.transform.position.x, pogoGoalObject.transform.position.y, pogoObject.transform.position.z), 0.4f).OnComplete(() =>
            {
                AudioManager.PlayEffect(SoundCommon.POGO_FINISH);

                pogoObject.GetComponent<PogoStart_Block>().MovePogo(3);
            });

        }).AddTo (this.gameObject);

        Observable.Timer(System.TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
        {
            GameGlobalData.quest_ballpool_remove++;
            pogoGoalObject.GetComponent<PogoEnd_Block>().SuccessEffectShow();
        }).AddTo (this.gameObject);

        Observable.Timer(System.TimeSpan.FromSeconds(0.683f)).Subscribe(_ =>
        {
            ScoreManager.Instance.AddScore(1000, pogoGoalObject);
            pogoObject.GetComponent<PogoStart_Block>().InitPogo();
            pogoObject.SetTutorialBlock ();

            // When the 0.7-second flight ends, the pogo is despawned only if the pool still has it
            // spawned, its board data is deleted, matchList is cleared and the pogo goal is
            // checked.
            pogoObject.transform.DOMove(GameGlobalData.PogoDestinationPosition.position, 0.7f).OnComplete(()=>
            {
                if (PoolManager.Pools["PoolManager_GameBlock"].IsSpawned(pogoObject.transform))
                {
                    PoolManager.Pools["PoolManager_GameBlock"].Despawn(pogoObject.transform);
                }
                CreateManager.Instance.DeleteBlockData(pogoObject, true);
                matchList.Clear();
                GoalManager.Instance.CheckPogoMode();
            });


        }).AddTo (this.gameObject);
    }

    public void ShowPogoLoad()
    {
        StartCoroutine ("ShowLoadEffect");
    }

    /// <summary>
    /// Lights the road tile by tile in tileIndex order 1 to Count, 0.05 seconds apart, and finishes
    /// at the end tile. After 1 second every effect is despawned. A tileIndex missing from that
    /// range leaves Find returning null and throws.
    /// </summary>
    IEnumerator ShowLoadEffect()
    {
        List<Transform> trList = new List<Transform>();
        for(int i = 0; i < PogoTileList.Count; i++)
        {
            TileObject tile = PogoTileList.Find(Item => Item.GetComponent<TileObjectAttribute>().tileIndex == (i + 1));
            Transform trFx = PoolManager.Pools["PoolManager_GameBlock"].Spawn("FX_BallPoolRoad");
            trFx.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX_Tile(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, 0f);

            // pogoBeforIDX 1 to 6 selects a rotation in 60-degree steps: 0, -60, -120, 180, 120
            // and 60 degrees. Any other value leaves the effect unrotated.
            if (tile.pogoBeforIDX == 1)
            {
                trFx.Rotate (0, 0, 0);
            }
            else if (tile.pogoBeforIDX == 2)
            {
                trFx.Rotate (0, 0, -60);
            }
            else if (tile.pogoBeforIDX == 3)
            {
                trFx.Rotate (0, 0, -120);
            }
            else if (tile.pogoBeforIDX == 4)
            {
                trFx.Rotate (0, 0, 180);
            }
            else if (tile.pogoBeforIDX == 5)
            {
                trFx.Rotate (0, 0, 120);
            }
            else if (tile.pogoBeforIDX == 6)
            {
                trFx.Rotate (0, 0, 60);
            }
            trList.Add(trFx);
            yield return new WaitForSeconds(0.05f);
        }

        Transform trFxEnd = PoolManager.Pools["PoolManager_GameBlock"].Spawn("FX_BallPoolRoad");
        trFxEnd.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX_Tile(PogoEndTile.tileObjectAttribute.x, PogoEndTile.tileObjectAttribute.y, 0f);

        if (PogoEndTile.pogoBeforIDX == 1)
        {
            trFxEnd.Rotate (0, 0, 0);
        }
        else if (PogoEndTile.pogoBeforIDX == 2)
        {
            trFxEnd.Rotate (0, 0, -60);
        }
        else if (PogoEndTile.pogoBeforIDX == 3)
        {
            trFxEnd.Rotate (0, 0, -120);
        }
        else if (PogoEndTile.pogoBeforIDX == 4)
        {
            trFxEnd.Rotate (0, 0, 180);
        }
        else if (PogoEndTile.pogoBeforIDX == 5)
        {
            trFxEnd.Rotate (0, 0, 120);
        }
        else if (PogoEndTile.pogoBeforIDX == 6)
        {
            trFxEnd.Rotate (0, 0, 60);
        }
        trList.Add(trFxEnd);
        yield return new WaitForSeconds(1.0f);
        resetPogoFX();

        for (int i = 0; i < trList.Count; i++)
        {
            if (PoolManager.Pools["PoolManager_GameBlock"].IsSpawned(trList[i]))
            {
                PoolManager.Pools["PoolManager_GameBlock"].Despawn(trList[i]);
            }
        }
    }

    /// <summary>
    /// When shown over the blocker, the coin UI is placed right after popUpBlocker among its
    /// siblings, which in Unity UI draws it above the blocker. Hiding, or showing without that
    /// flag, leaves the order as it is.
    /// </summary>
    public void ShowCoinUI(bool bShow, bool overBlocker = false)
    {
        if (CoinUI == null)
            return;
        CoinUI.SetActive(bShow);
        if (bShow)
        {
            if (overBlocker)
                CoinUI.transform.SetSiblingIndex(popUpBlocker.transform.GetSiblingIndex() + 1);
        }
    }

    /// <summary>
    /// Sibling position of CoinUI captured in Awake, before any reordering.
    /// </summary>
    int coinUISibilingIndex;


    /// <summary>
    /// Weighted random-box pool of block and obstacle entries built by SettingRandomRate, with each
    /// entry repeated by its count.
    /// </summary>
    public List<RandomObject> randomBlockList = new List<RandomObject> ();

    /// <summary>
    /// Layer pool built by SettingRandomRate, padded with None to at least 100 entries.
    /// </summary>
    public List<HexaObjectDefine.ObstacleLayerType> randomLayerList = new List<HexaObjectDefine.ObstacleLayerType> ();

    /// <summary>
    /// Separators for SettingRandomRate: '_' between groups (also used between middle-layer
    /// fields), ':' between type and count (also used by SettingFenceData), '^' between entries,
    /// and '-' between an obstacle type and its mode index.
    /// </summary>
    private readonly char[] SEPARATOR_BLOCKTYPE = { '_' };
    private readonly char[] SEPARATOR_BETWEEN_BLOCKTYPE_AND_DROPRATE = { ':' };
    private readonly char[] SEPARATOR_BLOCKTYPE_IN = { '^' };
    private readonly char[] SEPARATOR_OBSTACLETYPE_IN = { '-' };

    /// <summary>
    /// Splits each ':' piece of fence data into its individual entries.
    /// </summary>
    private readonly char[] SEPARATOR_FENCE_IN = { '&' };

    /// <summary>
    /// Separates middle-layer entries in SettingMiddleLayer.
    /// </summary>
    private readonly char[] SEPARATOR_MIDDLE_IN = { '/' };

    public List<string> fenceDataList = new List<string> ();

    /// <summary>
    /// Chain-destroys every button block connected to buttonBlock through its Top, Right, Down and
    /// Left neighbours, recursing into each one found. The isDestory check keeps the recursion from
    /// revisiting a block once that flag is set.
    /// </summary>
    public void CheckButton (HexaObject buttonBlock)
    {
        DataPos pos = null;

        HexaObject foundNode = null;
        bool isNoDelay = false;

        pos = ObjectUtils.Instance.GetPositionType(buttonBlock.hexaObjectAttribute.x, buttonBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        if (pos != null) {
            foundNode = Singleton<CreateManager>.Instance.SelectBlockData (pos.x, pos.y);
            if (foundNode != null) {
                if (foundNode.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock && !foundNode.GetComponent<ButtonBlock>().isDestory) {
                    // isNoDelay is local to the call, so each call adds to buttonDelayTime at most
                    // once: 0.01 when its first find is Top, 0.02 otherwise. For a straight chain
                    // to the right starting at 0, the blocks get delays 0.02, 0.04, 0.06, which
                    // staggers the cascade.
                    if (!isNoDelay) {
                        buttonDelayTime += 0.01f;
                        isNoDelay = true;
                    }
                    foundNode.GetComponent<ButtonBlock>().DestroyButtonBlock (buttonDelayTime);
                    CheckButton (foundNode);
                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(buttonBlock.hexaObjectAttribute.x, buttonBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
        if (pos != null) {
            foundNode = Singleton<CreateManager>.Instance.SelectBlockData (pos.x, pos.y);
            if (foundNode != null) {
                if (foundNode.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock && !foundNode.GetComponent<ButtonBlock>().isDestory) {
                    if (!isNoDelay) {
                        buttonDelayTime += 0.02f;
                        isNoDelay = true;
                    }
                    foundNode.GetComponent<ButtonBlock>().DestroyButtonBlock (buttonDelayTime);
                    CheckButton (foundNode);
                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(buttonBlock.hexaObjectAttribute.x, buttonBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if (pos != null) {
            foundNode = Singleton<CreateManager>.Instance.SelectBlockData (pos.x, pos.y);
            if (foundNode != null) {
                if (foundNode.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock && !foundNode.GetComponent<ButtonBlock>().isDestory) {
                    if (!isNoDelay) {
                        buttonDelayTime += 0.02f;
                        isNoDelay = true;
                    }
                    foundNode.GetComponent<ButtonBlock>().DestroyButtonBlock (buttonDelayTime);
                    CheckButton (foundNode);
                }
            }
        }

        pos = ObjectUtils.Instance.GetPositionType(buttonBlock.hexaObjectAttribute.x, buttonBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
        if (pos != null) {
            foundNode = Singleton<CreateManager>.Instance.SelectBlockData (pos.x, pos.y);
            if (foundNode != null) {
                if (foundNode.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock && !foundNode.GetComponent<ButtonBlock>().isDestory) {
                    if (!isNoDelay) {
                        buttonDelayTime += 0.02f;
                        isNoDelay = true;
                    }
                    foundNode.GetComponent<ButtonBlock>().DestroyButtonBlock (buttonDelayTime);
                    CheckButton (foundNode);
                }
            }
        }
    }


    
    /// <summary>
    /// Start-of-level booster queue: counts per booster type collected from start items, one-clear
    /// rewards and ad rewards. CheckingBoostItems and DoSpawn spend them.
    /// </summary>
    [Header ("BoosterQueue")]
    [SerializeField]
    Transform fxPivot;
    /// <summary>
    /// Declaration order sets the array indices, and InitOneClearBooster relies on it by mapping
    /// reward id N to index N - 1; MAX is the array size.
    /// </summary>
    enum BoosterType
    {
        BOOMERANG = 0,
        ROCKET,
        TNT,
        TURTLE,
        UF0,
        MOVE3,
        MOVE1,
        MAX
    }
    int[] waitingBoosters = new int[(int)BoosterType.MAX];
    /// <summary>
    /// Zeroes every count and refills from the three sources in a fixed order. Development builds
    /// log each count.
    /// </summary>
    void InitBooster()
    {
        isFirstSpawnTime = true;
        for(int i = 0; i < (int)BoosterType.MAX; i++)
        {
            waitingBoosters[i] = 0;
        }

        InitStartItems();
        InitOneClearBooster();
        InitAdBooster();

        if(Version_TP.Instance.isDevVersion)
        {
            Debug.Log(">> BOOSTER <<");
            for(int i = 0; i < (int)BoosterType.MAX; i++)
            {
                Debug.LogFormat("{0} : {1}", (BoosterType)i, waitingBoosters[i]);
            }
        }
    }
    /// <summary>
    /// Spends an earned ad booster once by clearing it before mapping it. Id 0 maps to MOVE3, 1 to
    /// BOOMERANG, 2 to ROCKET, 3 to TNT and 4 to MOVE1. -1 means none, and any other id is dropped.
    /// </summary>
    void InitAdBooster()
    {
        var bossterID = Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.EarnedBoosterID;
        if (bossterID == -1)
            return;

        Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.ClearBooster();
        switch (bossterID)
        {
            case 0:
                waitingBoosters[(int)BoosterType.MOVE3]++;
                break;
            case 1:
                waitingBoosters[(int)BoosterType.BOOMERANG]++;
                break;
            case 2:
                waitingBoosters[(int)BoosterType.ROCKET]++;
                break;
            case 3:
                waitingBoosters[(int)BoosterType.TNT]++;
                break;
            case 4:
                waitingBoosters[(int)BoosterType.MOVE1]++;
                break;
        }
    }
    /// <summary>
    /// Converts the start-item flags into queued boosters, resetting each flag so it applies only
    /// once, and records quest, analytics and history counters. A start item and an ad reward of
    /// the same kind stack, so TNT can be queued twice.
    /// </summary>
    void InitStartItems()
    {
        // The use history is written before the flags are reset below, because this call reads
        // them.
        if (GameGlobalData.use3Moves || GameGlobalData.useUFO || GameGlobalData.useTurtles)
        {
            LocalDataManager.Instance.UpdateStartItemUseHistory (GameGlobalData.NowPlayLevel, GameGlobalData.use3Moves, GameGlobalData.useUFO, GameGlobalData.useTurtles);
        }

        if (GameGlobalData.use3Moves)
        {
            GameGlobalData.use3Moves = false;
            GameGlobalData.quest_3move_use++;
            waitingBoosters[(int)BoosterType.MOVE3]++;
            if (NetworkManager.Instance.userInfo.game_level != 17)
            {
                FacebookManager.Instance.SendAppEventBoosterUSED ("Booster - 3Move", 8);
            }
            GameGlobalData.startItemUseCount++;
            GameGlobalData.startBoosterCount++;
            GameGlobalData.AddItemUseHistory (ITEM_USE_HISTORY_TYPE.MOVE3);
        }
        // The one-move buff is read without being reset here.
        if(Singleton<LifeManager>.Instance.isOneMoveBuff == 1)
        {
            waitingBoosters[(int)BoosterType.MOVE1]++;
            FacebookManager.Instance.SendAppEventItemSpend("Start Plus1");
            GameGlobalData.startItemUseCount++;
        }
        if (GameGlobalData.useUFO)
        {
            GameGlobalData.useUFO = false;
            GameGlobalData.quest_ufo_use++;
            waitingBoosters[(int)BoosterType.UF0]++;
            // A free UFO through the buff is logged as a spend. A paid UFO is logged as a booster
            // use and adds history and startBoosterCount, except at progress level 37, where only
            // the booster event is sent.
            if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
            {
                FacebookManager.Instance.SendAppEventItemSpend ("Free Start Ufo");
            }
            else if (NetworkManager.Instance.userInfo.game_level != 37)
            {
                FacebookManager.Instance.SendAppEventBoosterUSED ("Booster - UFO", 6);
                GameGlobalData.AddItemUseHistory (ITEM_USE_HISTORY_TYPE.UFO);
                GameGlobalData.startBoosterCount++;
            }
            else
            {
                FacebookManager.Instance.SendAppEventBoosterUSED ("Booster - UFO", 6);
            }
            GameGlobalData.startItemUseCount++;
        }
        if (GameGlobalData.useTurtles)
        {
            GameGlobalData.useTurtles = false;
            GameGlobalData.quest_turtle_use++;
            waitingBoosters[(int)BoosterType.TURTLE]++;
            // Same split as the UFO: free through the buff, paid with history, or at progress
            // level 39 only the booster event.
            if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
            {
                FacebookManager.Instance.SendAppEventItemSpend ("Free Start Turtle");
            }
            else if (NetworkManager.Instance.userInfo.game_level != 39)
            {
                FacebookManager.Instance.SendAppEventBoosterUSED ("Booster - Turtle", 7);
                GameGlobalData.AddItemUseHistory (ITEM_USE_HISTORY_TYPE.TURTLE);
                GameGlobalData.startBoosterCount++;
            }
            else
            {
                FacebookManager.Instance.SendAppEventBoosterUSED ("Booster - Turtle", 7);
            }
            GameGlobalData.startItemUseCount++;
        }
        if (GameGlobalData.useTNT)
        {
            GameGlobalData.useTNT = false;
            AddBoosterTNT();
        }
        if(GameGlobalData.adRewardBooster == AdRewardPopup.RewardType.TNT)
        {
            GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.NONE;
            AddBoosterTNT();
        }

        if (GameGlobalData.useRocket)
        {
            GameGlobalData.useRocket = false;
            AddBoosterRocket();
        }
        if(GameGlobalData.adRewardBooster == AdRewardPopup.RewardType.ROCKET)
        {
            GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.NONE;
            AddBoosterRocket();
        }

        if (GameGlobalData.useBoomerang)
        {
            GameGlobalData.useBoomerang = false;
            AddBoosterBoomerang();
        }
        if(GameGlobalData.adRewardBooster == AdRewardPopup.RewardType.BOOMERANG)
        {
            GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.NONE;
            AddBoosterBoomerang();
        }
    }
    /// <summary>
    /// Resets the failed-booster entry for the current level (treasure or normal) to 0 and queues
    /// one TNT. The rocket and boomerang methods below follow the same pattern.
    /// </summary>
    void AddBoosterTNT()
    {
        if (GameGlobalData.isTreauseLevel)
        {
            GameGlobalData.dicFailedBoosterID_Treasure[GameGlobalData.NowPlayTreasureLevel] = 0;
        }
        else
        {
            GameGlobalData.dicFailedBoosterID[GameGlobalData.NowPlayLevel] = 0;
        }
        waitingBoosters[(int)BoosterType.TNT]++;
        FacebookManager.Instance.SendAppEventItemSpend("Start Tnt");
        GameGlobalData.startItemUseCount++;
    }
    void AddBoosterRocket()
    {
        if (GameGlobalData.isTreauseLevel)
        {
            GameGlobalData.dicFailedBoosterID_Treasure[GameGlobalData.NowPlayTreasureLevel] = 0;
        }
        else
        {
            GameGlobalData.dicFailedBoosterID[GameGlobalData.NowPlayLevel] = 0;
        }
        waitingBoosters[(int)BoosterType.ROCKET]++;
        FacebookManager.Instance.SendAppEventItemSpend("Start Rocket");
        GameGlobalData.startItemUseCount++;
    }
    void AddBoosterBoomerang()
    {
        if (GameGlobalData.isTreauseLevel)
        {
            GameGlobalData.dicFailedBoosterID_Treasure[GameGlobalData.NowPlayTreasureLevel] = 0;
        }
        else
        {
            GameGlobalData.dicFailedBoosterID[GameGlobalData.NowPlayLevel] = 0;
        }
        waitingBoosters[(int)BoosterType.BOOMERANG]++;
        FacebookManager.Instance.SendAppEventItemSpend("Start Boomerang");
        GameGlobalData.startItemUseCount++;
    }
    /// <summary>
    /// Applies only on a valid non-treasure level with a positive step. The reward entry for the
    /// current step lists parallel booster ids and counts. Id 0 is skipped and id N adds to index N
    /// - 1, so ids [1, 6] with counts [2, 1] add two boomerangs and one MOVE3.
    /// </summary>
    void InitOneClearBooster()
    {
        if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel()
            && !GameGlobalData.isTreauseLevel
            && GameGlobalData.oneClearInfo.step.Value > 0)
        {
            OneClearBoosterRewardInfo info = GameGlobalData.oneClearInfo.rewardInfo.FirstOrDefault(reward => reward.step == GameGlobalData.oneClearInfo.step.Value);
            if (info != null)
            {
                var itemID = 0;
                var itemCount = 0;
                for (int i = 0; i < info.listID.Count; i++)
                {
                    itemID = info.listID[i];
                    itemCount = info.listCount[i];
                    if (itemID == 0) continue;

                    waitingBoosters[itemID - 1] += itemCount;
                }
            }
            else
            {
                Debug.LogErrorFormat("[ERROR] OneClareBooster Can't find reward booster info - Step {0}", GameGlobalData.oneClearInfo.step.Value);
            }
        }
    }
    /// <summary>
    /// Applies move boosters at once and starts DoSpawn for the block boosters when none is
    /// running. Moves must be cleared here before DoSpawn, because its loop runs while any count is
    /// positive and a pass with only move boosters left would have no spawner.
    /// </summary>
    void CheckingBoostItems()
    {
        bool bFirstTime = isFirstSpawnTime;

        if(isFirstSpawnTime)
        {
            isFirstSpawnTime = false;
        }


        if(!IsBoosterQueued())
        {
            return;
        }

        if(waitingBoosters[(int)BoosterType.MOVE3] > 0)
        {
            // MOVE3 adds three moves per queued unit and MOVE1 adds one per unit, and both entries
            // are then emptied.
            MoveManager.Instance.AddMoveCount(waitingBoosters[(int)BoosterType.MOVE3] * 3);
            waitingBoosters[(int)BoosterType.MOVE3] = 0;
            givenMoveCount += 3;
        }
        if(waitingBoosters[(int)BoosterType.MOVE1] > 0)
        {
            MoveManager.Instance.AddMoveCount(waitingBoosters[(int)BoosterType.MOVE1] * 1);
            waitingBoosters[(int)BoosterType.MOVE1] = 0;
            givenMoveCount += 1;
        }

        if(!nowSpawning)
        {
            StartCoroutine(DoSpawn(bFirstTime));
        }
    }

    /// <summary>
    /// Turns queued block boosters into special blocks on random normal blocks, one every 0.1
    /// seconds, in the priority UFO, turtle, TNT, rocket, boomerang. Each booster's effect flies to
    /// its target, and the conversion happens on arrival. isCheckingTurn stays set until the loop
    /// ends.
    /// </summary>
    IEnumerator DoSpawn(bool isFirst)
    {
        nowSpawning = true;
        
        List<HexaObject> listNormalBlocks = new List<HexaObject>();
        listNormalBlocks = GetSortedNormal();

        while(IsBoosterQueued())
        {
            GameGlobalData.isCheckingTurn = true;
            if(fx == null)
            {   
                fx = PoolManager.Pools["PoolManager_GameEffect"].Spawn(Singleton<GameUtils>.Instance.PREFAB_ONE_TRY_IN_GAME).GetComponent<FxOneTryBooster>();
                fx.transform.SetParent(fxPivot);
                fx.transform.localPosition = Vector3.zero;
                fx.transform.localScale = Vector3.one;

                BoosterType icon = GetTopBoosteType();
                fx.SetIcon((int)icon);
            }

            // An unfinished tutorial, or no normal blocks left, stops the loop with the remaining
            // boosters still queued. The effect spawned above stays in fx for the next run.
            if(!GameGlobalData.isTutorialFinished)
            {
                break;
            }

            // finish conditions
            if(listNormalBlocks.Count == 0)
            {
                break;
            }

            // Each target is removed from the candidate list, so no block receives two boosters in
            // one run.
            HexaObject changeBlock = listNormalBlocks[Random.Range(0, listNormalBlocks.Count)];
            listNormalBlocks.Remove(changeBlock);

            System.Action<HexaObject> spawner = null;
            if(waitingBoosters[(int)BoosterType.UF0] > 0)
            {
                waitingBoosters[(int)BoosterType.UF0]--;
                spawner = ChangeWildBlock;
            }
            else if(waitingBoosters[(int)BoosterType.TURTLE] > 0)
            {
                waitingBoosters[(int)BoosterType.TURTLE]--;
                spawner = ChangeTrutleBlock;
            }
            else if(waitingBoosters[(int)BoosterType.TNT] > 0)
            {
                waitingBoosters[(int)BoosterType.TNT]--;
                spawner = ChangeTNTBlock;
            }
            else if(waitingBoosters[(int)BoosterType.ROCKET] > 0)
            {
                waitingBoosters[(int)BoosterType.ROCKET]--;
                spawner = ChangeRocketBlock;
            }
            else if(waitingBoosters[(int)BoosterType.BOOMERANG] > 0)
            {
                waitingBoosters[(int)BoosterType.BOOMERANG]--;
                spawner = ChangeBoomerangBlock;
            }

            Vector3 targetWorldPos = changeBlock.transform.position;
            targetWorldPos.z = fx.transform.position.z;
            fx.MoveToPosition(targetWorldPos, 10f, () => 
            { 
                spawner(changeBlock);
            });
            fx = null;

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);
        GameGlobalData.isCheckingTurn = false;
        nowSpawning = false;
    }


    /// <summary>
    /// True when any count is positive, including move boosters.
    /// </summary>
    bool IsBoosterQueued()
    {
        int sum = 0;
        for(int i = 0; i < (int)BoosterType.MAX; i++)
        {
            sum += waitingBoosters[i];
        }
        return sum > 0;
    }
    /// <summary>
    /// Same priority as DoSpawn; returns MAX when only move boosters or none remain.
    /// </summary>
    BoosterType GetTopBoosteType() 
    {
        if(waitingBoosters[(int)BoosterType.UF0] > 0) return BoosterType.UF0;
        if(waitingBoosters[(int)BoosterType.TURTLE] > 0) return BoosterType.TURTLE;
        if(waitingBoosters[(int)BoosterType.TNT] > 0) return BoosterType.TNT;
        if(waitingBoosters[(int)BoosterType.ROCKET] > 0) return BoosterType.ROCKET;
        if(waitingBoosters[(int)BoosterType.BOOMERANG] > 0) return BoosterType.BOOMERANG;
        return BoosterType.MAX;
    }


    /// <summary>
    /// Plays the UFO creation effect at the block for 0.75 seconds and turns the block into a UFO
    /// at once.
    /// </summary>
    void ChangeWildBlock(HexaObject changeBlock)
    {
        Transform createFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn ("FX_BlockWild");
        createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildCreation3");
        createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX (changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y, 0f);
        createFX.localScale = new Vector3 (1f, 1f, 1f);
        Observable.Timer(System.TimeSpan.FromSeconds(1.5f / 2)).Subscribe(_ =>
        {
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(createFX);
            }
        }).AddTo (this.gameObject);
        changeBlock = Singleton<ObjectUtils>.Instance.ChangeBlock(changeBlock, HexaObjectDefine.BlockType.UFO);
    }
    void ChangeTrutleBlock(HexaObject changeBlock)
    {
    }
    /// <summary>
    /// The block is converted before the effect is set up, so SetImage receives the new TNT type
    /// and the block's colour and position. The effect is despawned after 0.75 seconds.
    /// </summary>
    void ChangeTNTBlock(HexaObject changeBlock)
    {
        AudioManager.PlayEffect(SoundCommon.START_BOOSTER);
        changeBlock = ObjectUtils.Instance.ChangeBlock(changeBlock, HexaObjectDefine.BlockType.TNT);
        Transform createFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn ("FX_BlockTNT");
        createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTCreation2");
        createFX.GetComponent<SpecialAniControl>().SetImage(changeBlock.hexaObjectAttribute.blockType, changeBlock.hexaObjectAttribute.colorType, changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y);
        createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX (changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y, 0f);
        createFX.localScale = new Vector3 (1f, 1f, 1f);
        AudioManager.PlayEffect(SoundCommon.TNT_ACTION);
        Observable.Timer(System.TimeSpan.FromSeconds(1.5f / 2)).Subscribe(_ =>
                                                                          {
            if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
            {
                PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(createFX);
            }
        }).AddTo (this.gameObject);
    }
    /// <summary>
    /// Converts to a boomerang and despawns the effect after 0.5 seconds.
    /// </summary>
    void ChangeBoomerangBlock(HexaObject changeBlock)
    {
        AudioManager.PlayEffect(SoundCommon.START_BOOSTER);
        changeBlock = Singleton<ObjectUtils>.Instance.ChangeBlock(changeBlock, HexaObjectDefine.BlockType.Boomerang);
        Transform createFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn ("FX_Block2x2");
        createFX.GetComponent<SpecialAniControl>().SetAnimation("Block2x2Creation2");
        createFX.GetComponent<SpecialAniControl>().SetImage(changeBlock.hexaObjectAttribute.blockType, changeBlock.hexaObjectAttribute.colorType, changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y);
        createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX (changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y, 0f);
        createFX.localScale = new Vector3 (1f, 1f, 1f);
        Observable.Timer(System.TimeSpan.FromSeconds(1.0f / 2)).Subscribe(_ =>
                                                                          {
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(createFX);
            }
        }).AddTo (this.gameObject);
    }
    /// <summary>
    /// Chooses vertical or horizontal at random. The new rocket stays hidden for 0.5 seconds while
    /// the creation effect plays, and the effect is despawned at 1 second.
    /// </summary>
    void ChangeRocketBlock(HexaObject changeBlock)
    {
        AudioManager.PlayEffect(SoundCommon.START_BOOSTER);
        int randomType = Random.Range(0, 2);
        if (randomType == 0)         
        {
			changeBlock = Singleton<ObjectUtils>.Instance.ChangeBlock(changeBlock, HexaObjectDefine.BlockType.VerticalRocket, false, false);            
        } 
        else if (randomType == 1)        
        {
			changeBlock = Singleton<ObjectUtils>.Instance.ChangeBlock(changeBlock, HexaObjectDefine.BlockType.HorizontalRocket, false, false); 
        }
        Transform createFX = null;

        createFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
        createFX.GetComponent<SpecialAniControl>().SetImage(changeBlock.hexaObjectAttribute.blockType, changeBlock.hexaObjectAttribute.colorType, changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y);
        if (randomType == 0)         
        {
            createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketCreationH_2");
        } 
        else if (randomType == 1)        
        {
            createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketCreationV_2");
        }
        createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX (changeBlock.hexaObjectAttribute.x, changeBlock.hexaObjectAttribute.y, 0f);
        createFX.localScale = new Vector3 (1f, 1f, 1f);
        changeBlock.SetActive (false);
        Observable.Timer (System.TimeSpan.FromSeconds (1.0f / 2)).Subscribe (_ =>
                                                                             {
            changeBlock.SetActive (true);
        }).AddTo (this.gameObject);

        Observable.Timer(System.TimeSpan.FromSeconds(2.0f / 2)).Subscribe(_ =>
                                                                          {
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(createFX);
            }
        }).AddTo (this.gameObject);
    }
}
