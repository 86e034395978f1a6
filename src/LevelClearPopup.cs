/*
 * Runs the level-clear popup. ShowPopup reports and then clears the per-level item histories,
 * raises the popup blocker and calls InitPopup. InitPopup picks the medal frame, builds and
 * auto-scrolls the cleared-quest slots, sets starPoint (1 to 3 from the score thresholds, 4 for a
 * challenge clear), spawns a pooled trophy effect, reports rank data and works out league honor
 * points. ShowScore then counts the score up on screen while ShowFX or ShowFX2 plays sounds and
 * shakes, flies medal icons and replaces fx1 with a final fx2 effect. The isTween flag ignores
 * button presses while a PopupTween opens or closes the popup, and the close callbacks reset the
 * shared state before moving on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorteria.UnityEngine.UI.Ext;
using FX2D;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UniRx;
/// <summary>
/// Popup singleton that passes itself to dynamicScrollRect.Init as the IEventDynamicScrollRect
/// receiver, so the scroll rect calls back into GetReplaceObject.
/// </summary>
public class LevelClearPopup : PopupSingleton<LevelClearPopup>, IEventDynamicScrollRect
{
    /// <summary>
    /// Root that is switched on when the popup opens and off in the close callbacks. ShowMedalAni
    /// checks whether it is active before it clears the honor values.
    /// </summary>
    public GameObject Switch;
    /// <summary>
    /// Transform that DOShakePosition shakes in ShowFX and ShowFX2 each time a trophy stage lands.
    /// </summary>
    public GameObject Main;

    /// <summary>
    /// League variant of the result panel. InitPopup reads child index 2 as the score Text and
    /// child index 5 as the honor-point Text, so reordering its children breaks both lookups.
    /// </summary>
    public Transform frameInlcudeLeague;
    /// <summary>
    /// Panel without league data. Its child index 2 becomes socreText whenever this frame is the
    /// one shown.
    /// </summary>
    public Transform frameNoLeague;
    
    /// <summary>
    /// Set when an open or close tween starts and cleared by that tween's completion callback.
    /// Every button handler returns early while it is true, so a double tap cannot start a second
    /// tween.
    /// </summary>
    bool isTween;

    public Text levelText;
    /// <summary>
    /// Starts as an Inspector reference, but InitPopup points it at child 2 of whichever result
    /// frame it shows, so ShowScore writes into the visible frame.
    /// </summary>
    public Text socreText;
    /// <summary>
    /// ShowScore updates this in step with socreText, so the medal and no-medal score displays show
    /// the same number.
    /// </summary>
    public Text noMedalScoreText;

    /// <summary>
    /// InitPopup leaves exactly one of GoldFrame and DefaultFrame active. ShowPopup hides both
    /// first, so a frame from a previous clear cannot stay visible.
    /// </summary>
    public GameObject GoldFrame;
    public GameObject DefaultFrame;

    public GameObject Parents;

    public ScrollFriendRankView friendRankView;

    /// <summary>
    /// Medal animation objects. InitPopup hides both, and their y positions follow the quest or
    /// no-quest layout.
    /// </summary>
    public GameObject MedalAni_A;
    public GameObject MedalAni_B;

    /// <summary>
    /// Shown only when LifeManager.isMedalBuff equals 1. In that case the honor bonus is half the
    /// base honor points.
    /// </summary>
    public GameObject ItemBuff;
    public Text medalBuffNumText;
    public GameObject MedalTagObject;

    /// <summary>
    /// fx1 is the first trophy effect, spawned from the "PoolManager_GameUI" pool in InitPopup. fx2
    /// is the closing effect, spawned at the end of ShowFX or ShowFX2 and despawned in the close
    /// callbacks.
    /// </summary>
    Transform fx1;
    Transform fx2;

    /// <summary>
    /// 0 until InitPopup sets it. It becomes 1, 2 or 3 from the score thresholds, or 4 on a
    /// challenge clear. The same value selects the sounds, the effects and the honor sum, and it is
    /// sent with the rank data.
    /// </summary>
    int starPoint = 0;

    /// <summary>
    /// Set after the first full pass through InitPopup and cleared in BaseClosePopupCompleted. A
    /// second call made while the popup is up still refreshes the texts but skips analytics, the
    /// star logic, league points and effects.
    /// </summary>
    bool isShowPopup;

    /// <summary>
    /// Honor points earned by this clear. The coroutines read it later to decide whether medal
    /// icons fly, so it must be set before ShowFX or ShowFX2 gets past its waits.
    /// </summary>
    int tempHonorPoint = 0;
    /// <summary>
    /// Buff bonus, equal to tempHonorPoint / 2 with integer division when the medal buff is active.
    /// For example, 7 base points give a bonus of 3.
    /// </summary>
    int tempHonorBuffPoint = 0;

    [Header("EarnEffect")]
    public Transform effectStartPos;

    [SerializeField]
    [Header("STRING_ID")]
    string strID_Level = string.Empty;

    /// <summary>
    /// Quest slot clones in questList order. The delayed animation timers index this list as 0, 1
    /// and 2, so its order must match the scroll positions.
    /// </summary>
    public List<GameObject> listObj = new List<GameObject>();
    public GameObject QuestSlotObject;
    public GameObject QuestSlotItem;
    public DynamicScrollRect dynamicScrollRect;

    public float ItemHeightSize;       // This is the default size.
	public float ItemHeightSpacing;    // Spacing between each item

    public RectTransform ContestList; // 퀘스트 오프젝트 가로스크롤 

    /// <summary>
    /// The slide arrows are shown only when more than one quest slot exists, matching the questCnt
    /// &lt;= 1 guard in the slide handlers.
    /// </summary>
    public GameObject LeftSlideObject;
    public GameObject RightSlideObject;

    /// <summary>
    /// The medal and no-medal frames always receive the same y value from
    /// UpdateUIPositionByQuestExist.
    /// </summary>
    public Transform trFrameMedal;
    public Transform trFrameNoMedal;

    public Animator champFXAnimator;

    int questCnt = 0;

    bool isSlide = false;

    /// <summary>
    /// Awake overwrites these five values with the positions authored in the scene, so the numbers
    /// written here are replaced before any layout change is applied.
    /// </summary>
    private float frameMedalPos = 55f;
    private float fxQuestMedal_A_Pos = -41f;
    private float fxQuestMedal_B_Pos = -48f;
    private float defaultFramePos = -31.7f;
    private float goldFramePos = -44.7f;

    /// <summary>
    /// No-quest layout values. Unlike the five above, nothing reads these from the scene, so
    /// changing the prefab does not change them.
    /// </summary>
    private float frameMedalPos_NoQuest = 9f;
    private float fxQuestMedal_A_Pos_NoQuest = -90f;
    private float fxQuestMedal_B_Pos_NoQuest = -97f;
    private float defaultFramePos_NoQuest = -3f;
    private float goldFramePos_NoQuest = -16f;

    /// <summary>
    /// Protected constructor, so code outside the class hierarchy cannot create the popup with new.
    /// </summary>
    protected LevelClearPopup() { }
    /// <summary>
    /// Scroll rect callback that returns the object it is given, so the dynamic scroll rect keeps
    /// using the clone it already holds for each index.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        return replaceObj;
    }

    /// <summary>
    /// Caches the with-quest y positions from the scene. This has to happen before
    /// UpdateUIPositionByQuestExist first moves these transforms, otherwise the cached values would
    /// be the no-quest ones.
    /// </summary>
    private void Awake()
    {
        frameMedalPos = trFrameMedal.transform.localPosition.y;
        fxQuestMedal_A_Pos = MedalAni_A.transform.localPosition.y;
        fxQuestMedal_B_Pos = MedalAni_B.transform.localPosition.y;
        defaultFramePos = DefaultFrame.transform.localPosition.y;
        goldFramePos = GoldFrame.transform.localPosition.y;
    }

    /// <summary>
    /// Chooses either the cached with-quest y or the fixed no-quest y for six transforms. The local
    /// variables share the field names, so the this. prefix is what reads the fields.
    /// </summary>
    private void UpdateUIPositionByQuestExist(bool isQuestExist)
    {
        float framePos = (isQuestExist == true) ? frameMedalPos : frameMedalPos_NoQuest;
        float fxQuestMedal_A_Pos = (isQuestExist == true) ? this.fxQuestMedal_A_Pos : fxQuestMedal_A_Pos_NoQuest;
        float fxQuestMedal_B_Pos = (isQuestExist == true) ? this.fxQuestMedal_B_Pos : fxQuestMedal_B_Pos_NoQuest;
        float defaultFramePos = (isQuestExist == true) ? this.defaultFramePos : defaultFramePos_NoQuest;
        float goldFramePos = (isQuestExist == true) ? this.goldFramePos : goldFramePos_NoQuest;

        ChangeLocalPositionY(this.trFrameMedal, framePos);
        ChangeLocalPositionY(this.trFrameNoMedal, framePos);

        ChangeLocalPositionY(MedalAni_A.transform, fxQuestMedal_A_Pos);
        ChangeLocalPositionY(MedalAni_B.transform, fxQuestMedal_B_Pos);
        ChangeLocalPositionY(DefaultFrame.transform, defaultFramePos);
        ChangeLocalPositionY(GoldFrame.transform, goldFramePos);
    }

    /// <summary>
    /// localPosition returns a Vector3 copy, so the code copies it, changes y and assigns it back.
    /// Changing only y keeps x and z as they were.
    /// </summary>
    private void ChangeLocalPositionY(Transform target, float newY)
    {
        Vector3 newLocalPosition = target.localPosition;
        newLocalPosition.y = newY;
        target.localPosition = newLocalPosition;
    }

    /// <summary>
    /// Two paths. A treasure level sets the frame and texts, starts the count-up, reports tbox rank
    /// data and stops there. A normal level additionally sets up quest slots, analytics, starPoint
    /// and fx1, league honor points and the trophy sequence coroutine.
    /// </summary>
    void InitPopup()
    {
        MedalTagObject.SetActive(false);

        if (GameGlobalData.isTreauseLevel)
        {
            GoldFrame.SetActive(false);
            DefaultFrame.SetActive(true);

            // UpdateFont runs before the text is assigned so the localized string is drawn with
            // the font for the current locale.
            LocaleManager.Instance.UpdateFont(levelText);
            levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel.ToString());
            socreText.text = ScoreManager.Instance.currentScore.ToString();
            noMedalScoreText.text = ScoreManager.Instance.currentScore.ToString();

            // Starts the 2-second score count-up. It writes into socreText, which still points at
            // the Inspector reference on this path.
            StartCoroutine("ShowScore");

            NetworkManager.Instance.RefreshRankDataTbox(GameGlobalData.NowPlayTreasureLevel, ScoreManager.Instance.currentScore, starPoint);
        }
        else
        {
            // 어려운 레벨에서 강제 승리할 경우 다시 레벨 타입을 None으로 변경해준다.
            if (GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE)
            {
                GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.SUCCESSED);
            }

            // Only a value of exactly 1 counts as an active buff. This same check decides the half
            // bonus in the league calculation.
            if (LifeManager.Instance.isMedalBuff == 1)
            {
                ItemBuff.SetActive(true);
            }
            else
            {
                ItemBuff.SetActive(false);
            }

            //challenge 를 호출하지 않은 상태
            if (NetworkManager.Instance.userInfo.game_level < GameGlobalData.challengeLevel)
            {
                DefaultFrame.SetActive(true);
                GoldFrame.SetActive(false);
            }
            else if (ScoreManager.Instance.currentScore >= GameGlobalData.star_point_3)
            {
                //커맨더 레벨이 현재 플레이 레벨에서는 표시 X
                if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
                {
                    GoldFrame.SetActive(false);
                    DefaultFrame.SetActive(true);
                }
                else
                {
                    //챌린지에 성공하면 동메달
                    if (GameGlobalData.isChallenge == true)
                    {
                        GoldFrame.SetActive(false);
                        DefaultFrame.SetActive(true);
                    }
                    else
                    {
                        GoldFrame.SetActive(true);
                        DefaultFrame.SetActive(false);
                    }
                }
            }
            else
            {
                GoldFrame.SetActive(false);
                DefaultFrame.SetActive(true);
            }

            // quest_cnt_1 to quest_cnt_3 flag which of the first three quests advanced, and each
            // flag maps to index 0, 1 or 2 of questInfoList. For example, flags 0, 2 and 1 give
            // questList [1, 2] and questCnt 2. questInfoList must hold an entry at each flagged
            // index.
            if (NetworkManager.Instance.questInfoList.Count > 0)
            {
                questCnt = 0;
                List<int> questList = new List<int>();
                
                if (GameManager.Instance.quest_cnt_1 > 0)
                {
                    questCnt++;
                    questList.Add(0);
                    FacebookManager.Instance.SendAppEventQuestClearLevelSuccess(NetworkManager.Instance.questInfoList[0].qid, NetworkManager.Instance.questInfoList[0].q_order);
                }
                if (GameManager.Instance.quest_cnt_2 > 0)
                {
                    questCnt++;
                    questList.Add(1);
                    FacebookManager.Instance.SendAppEventQuestClearLevelSuccess(NetworkManager.Instance.questInfoList[1].qid, NetworkManager.Instance.questInfoList[1].q_order);
                }
                if (GameManager.Instance.quest_cnt_3 > 0)
                {
                    questCnt++;
                    questList.Add(2);
                    FacebookManager.Instance.SendAppEventQuestClearLevelSuccess(NetworkManager.Instance.questInfoList[2].qid, NetworkManager.Instance.questInfoList[2].q_order);
                }

                if (questCnt > 0)
                {
                    QuestSlotObject.SetActive(true);
                    // The quest layout is applied before the slots are built, so the frames and
                    // medal animations move to the with-quest positions.
                    this.UpdateUIPositionByQuestExist(true);

                    if (questCnt == 1)
                    {
                        LeftSlideObject.SetActive(false);
                        RightSlideObject.SetActive(false);
                    }
                    else
                    {
                        LeftSlideObject.SetActive(true);
                        RightSlideObject.SetActive(true);
                    }
                    // Removes the old slots before cloning, so reopening the popup does not stack
                    // slots from an earlier clear.
                    dynamicScrollRect.RemoveAllListObjects();
                    listObj.Clear();

                    for (int j = 0; j < questList.Count; j++)
                    {
                        var clone = GameObject.Instantiate(QuestSlotItem);
                        // Passing false keeps the prefab's local layout instead of preserving its
                        // world position under the scroll content.
                        clone.transform.SetParent(dynamicScrollRect.content.transform, false);
                        clone.GetComponent<ClearQuestSlot>().SetSlot(questList[j]);
                        listObj.Add(clone);
                    }
                    // Starts the scroll rect over questList.Count items with ItemHeightSize as the
                    // item size and ItemHeightSpacing between items, passing this popup as the
                    // callback receiver.
                    dynamicScrollRect.Init(this, 0, listObj, 0, questList.Count, ItemHeightSize, ItemHeightSpacing, 1, .0f, .0f, ItemHeightSize, false);
                    // Resets the horizontal offset to 0 so the first slot is in view before any
                    // timer slides the list.
                    ContestList.anchoredPosition = new Vector2(0, ContestList.anchoredPosition.y);


                    // Each slot is 405 units wide, and the AddTo(gameObject) timers are disposed
                    // if the popup object is destroyed. With two quests, slot 0 animates at once,
                    // and at 1.5 s the list slides to -405 * (2 - 1) = -405 over 1 s while slot 1
                    // animates. With three quests, the list slides to -405 at 1.5 s, to -810 at
                    // 2.5 s, and slot 2 animates at 3.5 s.
                    if (questList.Count == 2)
                    {
                        listObj[0].GetComponent<ClearQuestSlot>().SetAnimation();
                        Observable.Timer(TimeSpan.FromSeconds(1.5))
                            .Subscribe(_ =>
                            {
                                ContestList.DOAnchorPosX((float)(-405 * (questList.Count - 1)), 1f);
                            }).AddTo(gameObject);
                        Observable.Timer(TimeSpan.FromSeconds(1.5))
                            .Subscribe(_ =>
                            {
                                listObj[1].GetComponent<ClearQuestSlot>().SetAnimation();
                            }).AddTo(gameObject);
                    }
                    else if (questList.Count == 3)
                    {
                        listObj[0].GetComponent<ClearQuestSlot>().SetAnimation();
                        Observable.Timer(TimeSpan.FromSeconds(1.5))
                            .Subscribe(_ =>
                            {
                                ContestList.DOAnchorPosX((float)(-405f), 1f);
                            }).AddTo(gameObject);
                        Observable.Timer(TimeSpan.FromSeconds(1.5))
                            .Subscribe(_ =>
                            {
                                listObj[1].GetComponent<ClearQuestSlot>().SetAnimation();
                            }).AddTo(gameObject);
                        Observable.Timer(TimeSpan.FromSeconds(2.5))
                            .Subscribe(_ =>
                            {
                                ContestList.DOAnchorPosX((float)(-405 * (questList.Count - 1)), 1f);
                            }).AddTo(gameObject);
                        Observable.Timer(TimeSpan.FromSeconds(3.5))
                            .Subscribe(_ =>
                            {
                                listObj[2].GetComponent<ClearQuestSlot>().SetAnimation();
                            }).AddTo(gameObject);
                    }
                    else if (questList.Count == 1)
                    {
                        listObj[0].GetComponent<ClearQuestSlot>().SetAnimation();
                    }
                }
                else
                {
                    // Flags existed but none were set, so the quest strip is hidden and the
                    // no-quest positions are used.
                    this.QuestSlotObject.SetActive(false);
                    this.UpdateUIPositionByQuestExist(false);
                }
            }
            else
            {
                this.QuestSlotObject.SetActive(false);
                this.UpdateUIPositionByQuestExist(false);
            }

            // Both medal animations start hidden on every clear, whatever the quest layout.
            MedalAni_A.SetActive(false);
            MedalAni_B.SetActive(false);

            LocaleManager.Instance.UpdateFont(levelText);
            levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel.ToString());
            socreText.text = ScoreManager.Instance.currentScore.ToString();
            noMedalScoreText.text = ScoreManager.Instance.currentScore.ToString();

            // 한번에 두개의 팝업이 동시에 뜨는 경우가 있어서 막기
            if (isShowPopup) return;

            // The flag is set after the text refresh, so a second call still updates the texts,
            // then returns before analytics, star logic and effects.
            isShowPopup = true;

            // Seconds since GameManager.finaleTime, clamped at 0 so a finaleTime later than now
            // cannot produce a negative value. The int cast truncates, so 12.9 seconds is reported
            // as 12.
            float finaleTime = Mathf.Max(0, (float)(System.DateTime.Now - Singleton<GameManager>.Instance.finaleTime).TotalSeconds);
            FacebookManager.Instance.SendAppEventFinaleTime((int)finaleTime);

            FacebookManager.Instance.SendAppEventSKIP(UIManager.Instance.isSkip, (int)finaleTime);

            // Sends share-button event "0" when there is no login. Close sends "2" and NextButton
            // sends "3".
            if (FacebookManager.Instance.isFBLogin == false)
            {
                FacebookManager.Instance.SendAppEventShareButton("0");
            }

            // Stored star rank for this level before the clear. A negative value from GetStarPoint
            // is treated as 0, which later means there is no earlier clear to compare against.
            int prevStarPoint = 0;
            int starPointTemp = GameDataManager.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);

            if (starPointTemp >= 0)
            {
                prevStarPoint = starPointTemp;
            }

            starPoint = 0;

            // A challenge clear always sets starPoint to 4. The effect depends on the earlier
            // rank: 3 gives the trophy effect and marks a crystal earn for this level, 4 gives the
            // repeat effect, and any other value logs an error and falls back to the trophy
            // effect.
            if (GameGlobalData.isChallenge)
            {
                starPoint = 4;

                if (prevStarPoint == 3)
                {
                    fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophyCS");

                    GameGlobalData.showCrystalEarn = true;
                    GameGlobalData.showCrystalLevel = GameGlobalData.NowPlayLevel;
                }
                else if (prevStarPoint == 4)
                {
                    fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_CS02");
                }
                else
                {
                    Debug.LogError("PrevStartPoint is wrong!!");
                    fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophyCS");
                }

                // Every fx1 is parented under Parents at anchored position (0, 47, 0) with scale
                // 1, so the effect sits at the same spot whichever variant was spawned.
                fx1.SetParent(Parents.transform);
                fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
                fx1.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                // 브론즈
                if (ScoreManager.Instance.currentScore >= GameGlobalData.star_point_1 && ScoreManager.Instance.currentScore < GameGlobalData.star_point_2)
                {
                    fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_BR02");
                    fx1.SetParent(Parents.transform);
                    fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
                    fx1.localScale = new Vector3(1, 1, 1);
                    starPoint = 1;

                }
                // 실버
                else if (ScoreManager.Instance.currentScore >= GameGlobalData.star_point_2 && ScoreManager.Instance.currentScore < GameGlobalData.star_point_3)
                {
                    //커맨더 레벨이 현재 플레이 레벨에서는 표시 X
                    if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
                    {
                        // On the user's current level, the trophy version of the effect plays only
                        // while game_level is below trophy_fx_skip_limit_level. From that level
                        // on, and on any replayed level, the SV02 effect is used.
                        if (NetworkManager.Instance.userInfo.game_level < GameGlobalData.trophy_fx_skip_limit_level)
                        {
                            fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophySV");
                        }
                        else
                        {
                            fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV02");
                        }
                    }
                    else
                    {
                        fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV02");
                    }
                    fx1.SetParent(Parents.transform);
                    fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
                    fx1.localScale = new Vector3(1, 1, 1);
                    starPoint = 2;
                }
                // 골드
                else
                {
                    //커맨더 레벨이 현재 플레이 레벨에서는 표시 X
                    if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
                    {
                        if (NetworkManager.Instance.userInfo.game_level < GameGlobalData.trophy_fx_skip_limit_level)
                        {
                            fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophyGD");
                        }
                        else
                        {
                            fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD02");
                        }
                    }
                    else
                    {
                        fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD02");
                    }

                    fx1.SetParent(Parents.transform);
                    fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
                    fx1.localScale = new Vector3(1, 1, 1);
                    starPoint = 3;
                }
            }
            // Sends the final starPoint with the score and then starts the count-up. ShowScore
            // reads socreText on every step, so repointing it below still redirects the later
            // steps.
            NetworkManager.Instance.RefreshRankData(GameGlobalData.NowPlayLevel, ScoreManager.Instance.currentScore, starPoint);
            StartCoroutine("ShowScore");

            if (friendRankView)
            {
                friendRankView.SetLevel(GameGlobalData.NowPlayLevel);
            }

            // The league panel needs a connection, includeLeague set, noLeague false, and a user
            // level of at least max(16, leagueStartLevel). For example, a leagueStartLevel of 10
            // gives a threshold of 16, and 20 gives 20.
            if (Application.internetReachability != NetworkReachability.NotReachable &&
                NetworkManager.Instance.includeLeague &&
                NetworkManager.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel) &&
                NetworkManager.Instance.noLeague == false)
            {
                // Inside league mode, the honor panel shows for any challenge clear, or when the
                // played level itself meets the same threshold.
                if (GameGlobalData.isChallenge ||
                    (GameGlobalData.NowPlayLevel >= Mathf.Max(16, GameGlobalData.leagueStartLevel)))
                {
                    frameInlcudeLeague.gameObject.SetActive(true);
                    frameNoLeague.gameObject.SetActive(false);

                    // Points the count-up at the league frame's score Text, which is child index
                    // 2.
                    socreText = frameInlcudeLeague.GetChild(2).GetComponent<Text>();

                    tempHonorPoint = 0;
                    bool _noEarnMedal = false;

                    // Honor points are counted only when leagueHonorPointInfo holds entries for
                    // clear_type 0 through 4. If any entry is missing, tempHonorPoint stays 0 and
                    // nothing is earned.
                    if (NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == 0) != null) //  미션 실패시 획득 1
                    {
                        if (NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == 1) != null) //  별 없이 클리어시 2
                        {
                            if (NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == 2) != null)  //  1차 별 획득시 3
                            {
                                if (NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == 3) != null) //  2차 별 획득시 4
                                {
                                    if (NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == 4) != null) //  3차 별 획득시 5
                                    {
                                        //최초 클리어
                                        if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
                                        {
                                            for (int i = 1; i <= starPoint; i++)
                                            {
                                                tempHonorPoint += NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == i).honor_point;
                                            }

                                            if (LifeManager.Instance.isMedalBuff == 1)
                                            {
                                                tempHonorBuffPoint = tempHonorPoint / 2;
                                            }
                                            else
                                            {
                                                tempHonorBuffPoint = 0;
                                            }
                                        }
                                        else if (GameGlobalData.NowPlayLevel < NetworkManager.Instance.userInfo.game_level)
                                        {
                                            if (prevStarPoint != 0)
                                            {
                                                if (prevStarPoint == 4 || starPoint <= prevStarPoint)  //  이전 또는 같은별을 클리어
                                                {
                                                    _noEarnMedal = true;
                                                }
                                                else
                                                {
                                                    for (int i = 0; i < (starPoint - prevStarPoint); i++)
                                                    {
                                                        tempHonorPoint += NetworkManager.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == prevStarPoint + 1 + i).honor_point;
                                                    }

                                                    if (LifeManager.Instance.isMedalBuff == 1)
                                                    {
                                                        tempHonorBuffPoint = tempHonorPoint / 2;
                                                    }
                                                    else
                                                    {
                                                        tempHonorBuffPoint = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Crystal completion is reported for every challenge clear that reaches the
                    // league panel, with 0 when nothing was earned.
                    if(GameGlobalData.isChallenge)
                    {
                        SendAppEvent_CrystalComplete(tempHonorPoint); 
                    }

                    // With nothing to earn, the no-league frame is shown and ShowFX2 runs. The
                    // early return skips the honor update, the points text, teddyLeagueClearPoint
                    // and the ShowFX or ShowFX2 choice below.
                    if (_noEarnMedal == true)
                    {
                        socreText = frameNoLeague.GetChild(2).GetComponent<Text>();
                        frameNoLeague.gameObject.SetActive(true);
                        frameInlcudeLeague.gameObject.SetActive(false);
                        StartCoroutine(ShowFX2());
                        return;
                    }
                    else if (NetworkManager.Instance.leagueMemberList != null &&
                             NetworkManager.Instance.leagueMemberList.Count > 0)
                    {
                        if (NetworkManager.Instance.userInfo.leagueRank <= NetworkManager.Instance.leagueMemberList.Count) // 리니지를 보낼 수 있는지 판단.
                        {
                            if (NetworkManager.Instance.userInfo.leagueRank > 0)
                            {
                                // The chained assignment first adds to userInfo.league_honor_point
                                // and then copies the new total into the member entry. The next
                                // line does the same with the buff, so the entry ends at base plus
                                // buff.
                                NetworkManager.Instance.leagueMemberList[NetworkManager.Instance.userInfo.leagueRank - 1].honor_point = NetworkManager.Instance.userInfo.league_honor_point += tempHonorPoint;
                                NetworkManager.Instance.leagueMemberList[NetworkManager.Instance.userInfo.leagueRank - 1].honor_point = NetworkManager.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                            }
                            else
                            {
                                for (int i = 0; i < NetworkManager.Instance.leagueMemberList.Count; i++)
                                {
                                    if (NetworkManager.Instance.leagueMemberList[i].ca_uid == NetworkManager.Instance.userInfo.ca_uid)
                                    {
                                        NetworkManager.Instance.userInfo.leagueRank = NetworkManager.Instance.leagueMemberList[i].leagueRank;
                                        NetworkManager.Instance.leagueMemberList[i].honor_point = NetworkManager.Instance.userInfo.league_honor_point += tempHonorPoint;
                                        NetworkManager.Instance.leagueMemberList[i].honor_point = NetworkManager.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                        break;
                                    }
                                }

                            }
                        }
                        else
                        {
                            NetworkManager.Instance.userInfo.league_honor_point += tempHonorPoint;
                            NetworkManager.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                        }
                    }
                    else
                    {
                        NetworkManager.Instance.userInfo.league_honor_point += tempHonorPoint;
                        NetworkManager.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                    }

                    // Child index 5 shows only the base points. The buff appears separately in
                    // medalBuffNumText.
                    frameInlcudeLeague.GetChild(5).GetComponent<Text>().text = tempHonorPoint.ToString();

                    // The buff tag is shown only when the buff is active and the half-bonus is
                    // positive. With 1 base point the bonus is 1 / 2 = 0, so the tag stays hidden
                    // and the text is cleared.
                    if (LifeManager.Instance.isMedalBuff == 1)
                    {
                        if (tempHonorBuffPoint > 0)
                        {
                            MedalTagObject.SetActive(true);
                            medalBuffNumText.text = "(+" + tempHonorBuffPoint.ToString() + ")";
                        }
                        else
                        {
                            medalBuffNumText.text = string.Empty;
                        }
                    }
                    else
                    {
                        medalBuffNumText.text = string.Empty;
                    }

                    // Total awarded, base plus buff, left in a global for other screens to read.
                    GameGlobalData.teddyLeagueClearPoint = tempHonorPoint + tempHonorBuffPoint;

                    //메달획득량 로그
                    if (tempHonorPoint > 0)
                    {
                        // Logs the total with a label that depends on whether this level had a
                        // stored rank before the clear.
                        FacebookManager.Instance.SendMedalPointEarned(tempHonorPoint + tempHonorBuffPoint, prevStarPoint != 0 ? "Second Level Clear Reward" : "Level Clear Reward");
                    }
                }
                else
                {
                    socreText = frameNoLeague.GetChild(2).GetComponent<Text>();
                    frameNoLeague.gameObject.SetActive(true);
                    frameInlcudeLeague.gameObject.SetActive(false);
                }
            }
            else
            {
                socreText = frameNoLeague.GetChild(2).GetComponent<Text>();
                frameNoLeague.gameObject.SetActive(true);
                frameInlcudeLeague.gameObject.SetActive(false);
            }

            // The staged ShowFX sequence runs only on the user's current level while it is below
            // trophy_fx_skip_limit_level. Replays and higher levels use the shorter ShowFX2.
            if (NetworkManager.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel &&
                NetworkManager.Instance.userInfo.game_level < GameGlobalData.trophy_fx_skip_limit_level)
            {
                StartCoroutine(ShowFX());
            }
            else
            {
                StartCoroutine(ShowFX2());
            }
        }
    }

    /// <summary>
    /// Yields one frame and then invokes the callback. OnCompleted must not be null.
    /// </summary>
    private IEnumerator WaitForFrame(System.Action OnCompleted)
    {
        // Wait one Frame for method end.
        yield return null;
        OnCompleted();
    }

    /// <summary>
    /// Reports a crystal clear with the played level, the bronze, silver and gold counts, and
    /// crystal_star_point + 1. Earned medals give "Medal" and "Medal+N", 0 gives "None", and a
    /// negative value keeps "Etc". Any crystalAccess value not listed keeps "etc".
    /// </summary>
    void SendAppEvent_CrystalComplete(int earnedMedal)
    {
        int level = GameGlobalData.NowPlayLevel;
        int crystalItemCount = NetworkManager.Instance.userInfo.crystal_star_point + 1;

        int bronCnt = 0;
        int silCount = 0;
        int golCount = 0;
        // The three counts come back through out parameters, so the zero initial values are
        // overwritten by GetStarCount.
        GameDataManager.LevelRnakingManager.GetStarCount(out bronCnt, out silCount, out golCount);

        string performedReward = "Etc";
        string resultReward = "Etc";
        if (earnedMedal > 0)
        {
            performedReward = "Medal";
            resultReward = string.Format("Medal+{0}", earnedMedal);
        }
        else if (earnedMedal == 0)
        {
            resultReward = "None";
        }

        string starCondition = "etc";
        switch (GameGlobalData.crystalAccess)
        {
            case GameGlobalData.CrystalAccess.LOBBY:
                starCondition = "Level Icon from Lobby";
                break;
            case GameGlobalData.CrystalAccess.QUEST:
                starCondition = "Go! Icon from Quest Info Popup";
                break;
            case GameGlobalData.CrystalAccess.CHALLENGE:
                starCondition = "Challenge Icon from Level Success Popup";
                break;
            case GameGlobalData.CrystalAccess.CONTEST:
                starCondition = "Level Icon from Trophy Contest & Minimap";
                break;
            case GameGlobalData.CrystalAccess.RETRY_FROM_FAIL:
                starCondition = "Retry from Level Fail Popup";
                break;
            case GameGlobalData.CrystalAccess.RETRY_OPTION:
                starCondition = "Retry from Ingame Option Popup";
                break;
            case GameGlobalData.CrystalAccess.ETC:
                starCondition = "etc";
                break;
            default:
                break;
        };

        FacebookManager.Instance.SendAppEventCrystalComplete(level, bronCnt, silCount, golCount, crystalItemCount, performedReward, resultReward, starCondition);
    }

    /// <summary>
    /// Waits 0.667 + 0.7 = 1.367 s and then clears both honor values, but only if the popup is
    /// still open. ShowFX2 starts this just before it reads tempHonorPoint synchronously, so the
    /// flight amount is taken before the reset.
    /// </summary>
    IEnumerator ShowMedalAni()
    {
        yield return new WaitForSeconds(0.667f);

        yield return new WaitForSeconds(0.7f);

        if(Switch.activeSelf)
        {
            tempHonorPoint = 0;
            tempHonorBuffPoint = 0;
        }
    }

    /// <summary>
    /// Short trophy sequence: after 0.8 s it shakes once and plays the sound for starPoint. A
    /// challenge clear plays the gold sound, then the crystal sound 0.6 s later, then waits another
    /// 0.6 s. Other ranks wait 1.2 s, and starPoint 0 plays no sound but still waits.
    /// </summary>
    IEnumerator ShowFX2()
    {
        yield return new WaitForSeconds(0.8f);

        Main.transform.DOShakePosition(0.7f, 5, 10, 90);

        if (starPoint == 4)
        {
            AudioManager.PlayEffect(SoundCommon.GOLD_TROPHY_CLEAR, false);
            yield return new WaitForSeconds(0.6f);
            AudioManager.PlayEffect(SoundCommon.CRYSTAL_TROPHY_CLEAR, false);
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            if (starPoint == 1)
            {
                AudioManager.PlayEffect(SoundCommon.BRONZE_TROPHY_CLEAR, false);
            }
            else if (starPoint == 2)
            {
                AudioManager.PlayEffect(SoundCommon.SILVER_TROPHY_CLEAR, false);
            }
            else if (starPoint == 3)
            {
                AudioManager.PlayEffect(SoundCommon.GOLD_TROPHY_CLEAR, false);
            }
            yield return new WaitForSeconds(1.2f);
        }

        // Medal icons fly only when points were earned. The icon count is 10% of the points,
        // truncated, with a minimum of 1. For example, 25 points give 2 icons and 7 points give 0,
        // raised to 1.
        if (tempHonorPoint > 0)
        {
            StartCoroutine("ShowMedalAni");

            int count = 0;
            for (count = 0; count < LocalDataManager.Instance.var.EarnMedalLimitsClear.Length; ++count)
            {
                if (tempHonorPoint <= LocalDataManager.Instance.var.EarnMedalLimitsClear[count])
                {
                    break;
                }
            }
            int adjEarnGoodsValue = (int)(tempHonorPoint * 0.1f);
            if (adjEarnGoodsValue <= 0)
            {
                adjEarnGoodsValue = 1;
            }
            var emissionTime = GoodsEarnManager.Instance.GetTotalEmmisionTime(adjEarnGoodsValue);
            // Icons start at effectStartPos and fly to GamePlay.MedalPos. The emission time
            // depends on the icon count, and the scale and timings come from LocalDataManager
            // settings.
            GoodsEarnManager.Instance.ShowEarnEffect(GamePlay.Instance.MedalPos, Goods.Type.MEDAL, adjEarnGoodsValue,
                LocalDataManager.Instance.var.EarnMedalScaleInGame, effectStartPos.position, GamePlay.Instance.MedalPos.position,
                emissionTime, LocalDataManager.Instance.var.EarnAroundTime, LocalDataManager.Instance.var.EarnMoveToTime);
        }

        // fx1 is returned to the pool only if it is still spawned, and a challenge clear keeps its
        // fx1. fx2 is then chosen for ranks 1 to 3, so starPoint 4 never gets an fx2.
        if (fx1 != null && PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx1) && starPoint != 4)
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx1);

        if (starPoint == 1)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_BR03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
            fx2.localScale = new Vector3(1, 1, 1);
        }
        else if (starPoint == 2)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
            fx2.localScale = new Vector3(1, 1, 1);
        }
        else if (starPoint == 3)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
            fx2.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Staged trophy sequence that always begins with the bronze sound after 0.8 s. Silver adds a
    /// second stage, and gold adds silver and then gold, each with its own shake. For starPoint 3
    /// the medal step starts at 0.8 + 0.8 + 1 + 0.617 = 3.217 s.
    /// </summary>
    IEnumerator ShowFX()
    {
        yield return new WaitForSeconds(0.8f);

        Main.transform.DOShakePosition(0.7f, 5, 10, 90);

        AudioManager.PlayEffect(SoundCommon.BRONZE_TROPHY_CLEAR, false);

        if (starPoint == 1)
        {
            yield return new WaitForSeconds(1.2f);
        }
        else if (starPoint == 2)
        {
            yield return new WaitForSeconds(0.8f);

            Main.transform.DOShakePosition(0.7f, 5, 10, 90);

            AudioManager.PlayEffect(SoundCommon.SILVER_TROPHY_CLEAR, false);

            yield return new WaitForSeconds(0.6f);
        }
        else if (starPoint == 3)
        {
            yield return new WaitForSeconds(0.8f);

            Main.transform.DOShakePosition(0.7f, 5, 10, 90);

            AudioManager.PlayEffect(SoundCommon.SILVER_TROPHY_CLEAR, false);

            yield return new WaitForSeconds(1f);

            Main.transform.DOShakePosition(0.7f, 5, 10, 90);

            AudioManager.PlayEffect(SoundCommon.GOLD_TROPHY_CLEAR, false);

            yield return new WaitForSeconds(0.617f);
        }
        else if (starPoint == 4)
        {
            yield return new WaitForSeconds(0.8f);

            Main.transform.DOShakePosition(0.7f, 5, 10, 90);


            AudioManager.PlayEffect(SoundCommon.CRYSTAL_TROPHY_CLEAR, false);

            yield return new WaitForSeconds(0.617f);
        }

        // Same icon count rule as ShowFX2 (10% of the points, minimum 1), but ShowMedalAni is not
        // started here, so this sequence does not clear tempHonorPoint.
        if (tempHonorPoint > 0)
        {
            int count = 0;
            for (count = 0; count < LocalDataManager.Instance.var.EarnMedalLimitsClear.Length; ++count)
            {
                if (tempHonorPoint <= LocalDataManager.Instance.var.EarnMedalLimitsClear[count])
                {
                    break;
                }
            }

            int adjEarnGoodsValue = (int)(tempHonorPoint * 0.1f);
            if (adjEarnGoodsValue <= 0)
            {
                adjEarnGoodsValue = 1;
            }
            var emissionTime = GoodsEarnManager.Instance.GetTotalEmmisionTime(adjEarnGoodsValue);
            GoodsEarnManager.Instance.ShowEarnEffect(GamePlay.Instance.MedalPos, Goods.Type.MEDAL, adjEarnGoodsValue,
                LocalDataManager.Instance.var.EarnMedalScaleInGame, effectStartPos.position, GamePlay.Instance.MedalPos.position,
                emissionTime, LocalDataManager.Instance.var.EarnAroundTime, LocalDataManager.Instance.var.EarnMoveToTime);
        }

        // Same despawn rule as ShowFX2: fx1 is returned unless starPoint is 4, and then the
        // rank-specific fx2 is spawned at the same anchor.
        if (fx1 != null && PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx1) && starPoint != 4)
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx1);

        if (starPoint == 1)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_BR03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
            fx2.localScale = new Vector3(1, 1, 1);
        }
        else if (starPoint == 2)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
            fx2.localScale = new Vector3(1, 1, 1);
        }
        else if (starPoint == 3)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 47, 0);
            fx2.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Forty steps of 0.05 s make a 2-second count-up, each showing score / 40 * (i + 1) truncated.
    /// For a score of 1000, step 1 shows 25 and step 40 shows 1000. Both texts are written, so
    /// whichever frame is visible counts up.
    /// </summary>
    IEnumerator ShowScore()
    {
        for (int i = 0; i < 40; i++)
        {
            yield return new WaitForSeconds(0.05f);

            socreText.text = GameUtils.SetCommaText((int)((ScoreManager.Instance.currentScore / 40f) * (i + 1)));
            noMedalScoreText.text = GameUtils.SetCommaText((int)((ScoreManager.Instance.currentScore / 40f) * (i + 1)));
        }

        yield return new WaitForSeconds(0.6f);
    }

    /// <summary>
    /// Opening is refused while a tween runs. Each history is sent before it is cleared for the
    /// played level, so the report always has the data it is about to wipe.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween) return;

        //부스터 사용 로그 체크
        //여기서 보내기.
        FacebookManager.Instance.SendAppeventBoosterUseHistory(GameGlobalData.NowPlayLevel);
        LocalDataManager.Instance.ClearStartItemUseHistory(GameGlobalData.NowPlayLevel);


        FacebookManager.Instance.SendAppeventInGameItemUseHistory(GameGlobalData.NowPlayLevel);
        LocalDataManager.Instance.ClearInGameItemUseHistory(GameGlobalData.NowPlayLevel);


        FacebookManager.Instance.SendAppeventInGameItemPurchaseHistory(GameGlobalData.NowPlayLevel);
        LocalDataManager.Instance.ClearInGameItemPurchaseHistory(GameGlobalData.NowPlayLevel);

        // Both frames are hidden before InitPopup picks one, so a frame left from the previous
        // clear cannot stay visible.
        GoldFrame.SetActive(false);
        DefaultFrame.SetActive(false);

        // Clearing the played level resets the failure streak. lastFailedLevel -1 means no failed
        // level is recorded.
        if (GameGlobalData.lastFailedLevel == GameGlobalData.NowPlayLevel)
        {
            GameGlobalData.lastFailedCount = 0;
            GameGlobalData.lastFailedLevel = -1;
        }

        // The blocker and POPUP_STATE 20 are set before InitPopup runs. The close callbacks set
        // POPUP_STATE back to 0 and hide the blocker once POPUP_DEFINE.IsEmpty() is true.
        GameManager.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 20;

        InitPopup();

        // isTween is set after InitPopup, so the buttons stay blocked until PopupTween calls
        // TweenComp.
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
        // Marks the level as successfully cleared in the global state as soon as the open tween
        // starts.
        GameGlobalData.NowPlayLevelSuccess = true;
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// Sends a funnel step only while isFirstAppEvent is true. The number is the level plus 3,
    /// padded to two digits, so level 5 gives "08-3. Level 5 : Cleared".
    /// </summary>
    private void FacebookAppEvent()
    {
        if(!FacebookManager.Instance.isFirstAppEvent) return;

        int funnelNumber = GameGlobalData.NowPlayLevel + 3;
        string format = string.Format("{0:D2}-3. Level {1} : Cleared", funnelNumber, GameGlobalData.NowPlayLevel);
        InitialLaunchFunnelManager.SendAppEvent(format);
    }

    /// <summary>
    /// Cancels any medal icons still flying before the close tween starts, so they do not keep
    /// animating over the next screen.
    /// </summary>
    public void Close()
    {
        if (isTween) return;

        if (FacebookManager.Instance.isFBLogin == false)
        {
            FacebookManager.Instance.SendAppEventShareButton("2");
        }

        GoodsEarnManager.Instance.CancelEarnEffect();

        FacebookAppEvent();

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(OnCloseTweenComplete);
    }

    /// <summary>
    /// Reset shared by the close paths. Clearing isShowPopup lets the next InitPopup run its full
    /// analytics, star and effect pass again.
    /// </summary>
    void BaseClosePopupCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        isShowPopup = false;
        GameManager.Instance.HonorUI.SetActive(false);
        if (friendRankView != null)
        {
            friendRankView.OnClose();
        }
    }

    // Next => Loading
    public void OnCloseTweenComplete()
    {
        // After the shared reset, the blocker is hidden only if no other popup is still
        // registered, and fx2 is returned to the pool if it is still spawned.
        BaseClosePopupCompleted();

        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }

        if (fx2 != null & PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx2))
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx2);

        // The last-level push prompt is checked before the regular level-clear prompt, so at most
        // one of them is shown. Either prompt continues to CheckSuccessShare when it closes.
        if (IosPushManager.Instance.CheckLastLevelClearPushAsking(GameGlobalData.NowPlayLevel))
        {
            AskPushPopup.Instance.popupType = AskPushPopup.Type.LAST_LEVEL_CLEAR;
            AskPushPopup.Instance.ShowPopup(() => { CheckSuccessShare(); });
        }
        else if (IosPushManager.Instance.CheckLevelClearPushAsking(GameGlobalData.NowPlayLevel))
        {
            AskPushPopup.Instance.popupType = AskPushPopup.Type.LEVEL_CLEAR;
            AskPushPopup.Instance.ShowPopup(() => { CheckSuccessShare(); });
        }
        else
        {
            CheckSuccessShare();
        }
    }

    /// <summary>
    /// Ends at the loading popup either way. When the share manager is active, a success streak
    /// that meets its multiple wins over a fail streak, and a fail counter is reset once it has
    /// been shown. NO_MORE_MOVE replaces a success or empty result but never a fail result. Every
    /// call shown here leaves isChampLeague false.
    /// </summary>
    private void CheckSuccessShare(bool isRestart = false, bool isTreasure = false, bool isChampLeague = false)
    {
        if (!MetaContentsManager.Instance.hwShareManager.IsActivated)
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, isChampLeague);
            return;
        }

        SuccessSharePopup.ShareType type = SuccessSharePopup.ShareType.NONE;
        int count = 0;

        if (!isChampLeague)
        {
            if (MetaContentsManager.Instance.hwShareManager.NormalSuccess.IsMultipleOf())
            {
                count = MetaContentsManager.Instance.hwShareManager.NormalSuccess.Count;
                type = SuccessSharePopup.ShareType.CONTINUOUS_SUCCESS;
            }
            else if (MetaContentsManager.Instance.hwShareManager.NormalFail.IsGreater())
            {
                count = MetaContentsManager.Instance.hwShareManager.NormalFail.Count;
                MetaContentsManager.Instance.hwShareManager.NormalFail.Reset();
                type = SuccessSharePopup.ShareType.CONTINUOUS_FAIL;
            }
        }
        else
        {
            if (MetaContentsManager.Instance.hwShareManager.ChampSuccess.IsMultipleOf())
            {
                count = MetaContentsManager.Instance.hwShareManager.ChampSuccess.Count;
                type = SuccessSharePopup.ShareType.CONTINUOUS_SUCCESS;
            }
            else if (MetaContentsManager.Instance.hwShareManager.ChampFail.IsGreater())
            {
                count = MetaContentsManager.Instance.hwShareManager.ChampFail.Count;
                MetaContentsManager.Instance.hwShareManager.ChampFail.Reset();
                type = SuccessSharePopup.ShareType.CONTINUOUS_FAIL;
            }
        }

        if(MetaContentsManager.Instance.hwShareManager.IsNoMoreMoveClear && type != SuccessSharePopup.ShareType.CONTINUOUS_FAIL)
        {
            type = SuccessSharePopup.ShareType.NO_MORE_MOVE;
        }

        // With a share type chosen, loading waits until the share popup's callback runs. Otherwise
        // loading opens at once.
        if (type != SuccessSharePopup.ShareType.NONE)
        {
            PopupSingleton<SuccessSharePopup>.Instance.ShowPopup(type, count, () =>
            {
                PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, isChampLeague);
            });
        }
        else
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, isChampLeague);
        }
    }

    /// <summary>
    /// Short close: it clears input, hides the popup, zeroes both honor values, sets POPUP_STATE to
    /// 0 and releases the blocker when no popup remains. It opens no share or loading popup.
    /// </summary>
    public void TweenCompClose1()
    {
        isTween = false;
        Switch.SetActive(false);

        tempHonorPoint = 0;
        tempHonorBuffPoint = 0;

        POPUP_DEFINE.POPUP_STATE = 0;

        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Challenge close path: after the shared reset it hides the life and coin UI, removes one life
    /// and goes on with the restart flag set, so the same level loads again.
    /// </summary>
    public void TweenCompCloseToPlay()
    {
        BaseClosePopupCompleted();

        GameManager.Instance.LifeUI.SetActive(false);
        GameManager.Instance.CoinUI.SetActive(false);

        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }

        if (fx2 != null & PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx2))
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx2);

        LifeManager.Instance.RemoveOneLife();

        CheckSuccessShare(isRestart: true);
    }

    /// <summary>
    /// Next-level path. When the played level is the user's current level and the
    /// "skip_lobby_level" option value is at least game_level, both levels advance and the next
    /// level loads directly. For example, an option value of 10 at level 7 moves both to 8.
    /// int.Parse throws if option_value is not an integer.
    /// </summary>
    public void OnNextLevelTweenComplete()
    {
        BaseClosePopupCompleted();

        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }

        if (fx2 != null & PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx2))
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx2);

        if (NetworkManager.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel && NetworkManager.Instance.gameOptionList != null)
        {
            if (NetworkManager.Instance.gameOptionList.Find(Item => Item.option_id == "skip_lobby_level") != null)
            {
                if (NetworkManager.Instance.userInfo.game_level <= int.Parse(NetworkManager.Instance.gameOptionList.Find(Item => Item.option_id == "skip_lobby_level").option_value))
                {
                    GameGlobalData.NowPlayLevel++;
                    NetworkManager.Instance.userInfo.game_level++;
                    LifeManager.Instance.RemoveOneLife();
                    CheckSuccessShare(isRestart: true);
                    PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true);
                    return;
                }
            }
        }

        CheckSuccessShare();
    }

    /// <summary>
    /// Sends share-button event "3" when there is no login and the funnel step, then closes into
    /// OnNextLevelTweenComplete.
    /// </summary>
    public void NextButton()
    {
        if (isTween) return;

        if (FacebookManager.Instance.isFBLogin == false)
        {
            FacebookManager.Instance.SendAppEventShareButton("3");
        }

        FacebookAppEvent();

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(OnNextLevelTweenComplete);
    }

    /// <summary>
    /// Plays the click sound only when no tween is running, then hands off to CloseToChallenge.
    /// </summary>
    public void OnChallengeButtonClick()
    {
        if (isTween) return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        CloseToChallenge();
    }

    /// <summary>
    /// Advances the stored user level only when the played level is the user's current level, and
    /// does nothing while a tween runs.
    /// </summary>
    public void LevelUpForChallenge()
    {
        if (isTween) return;

        if (NetworkManager.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel)
        {
            NetworkManager.Instance.userInfo.game_level++;
        }
    }

    /// <summary>
    /// The challenge globals are set before the close tween, so the restart triggered in
    /// TweenCompCloseToPlay plays the level as a challenge reached from this popup, with
    /// showCrystalEarn cleared.
    /// </summary>
    public void CloseToChallenge()
    {
        if (isTween) return;

        isTween = true;
        GameGlobalData.isChallenge = true;
        GameGlobalData.showCrystalEarn = false;
        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.CHALLENGE;

        GetComponent<PopupTween>().ClosePopup(TweenCompCloseToPlay);
    }

    private void StartCallback()
    {
    }

    /// <summary>
    /// Closes into TweenCompClose1, which goes to neither the share popup nor the loading popup.
    /// </summary>
    public void Close1()
    {
        if (isTween) return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }
    /// <summary>
    /// The list rests at x = 0, -405 or -810, one 405-unit step per slot. The checks read the
    /// position before the tween moves it, so only one branch fires per press: -405 goes back to 0,
    /// and -810 goes back to -405 when there are three quests.
    /// </summary>
    public void LeftSlideButton()
    {
        if(isSlide) return;
        if(questCnt <= 1) return;

        if (ContestList.anchoredPosition.x < 0)
        {
            if (ContestList.anchoredPosition.x >= -405)
            {
                ContestList.DOAnchorPosX(0f, 0.5f).OnComplete(callbackSlideMove);
                // isSlide stays set until callbackSlideMove runs at the end of the tween, so
                // repeated presses cannot stack slides.
                isSlide = true;
            }
        }
        if (questCnt < 3) return;

        if(ContestList.anchoredPosition.x < -405)
        {
            if(ContestList.anchoredPosition.x >= -810)
            {
                ContestList.DOAnchorPosX(-405, 0.5f).OnComplete(callbackSlideMove);
                isSlide = true;
            }

        }
        if(ContestList.anchoredPosition.x < -810)
        {
            ContestList.DOAnchorPosX(-405, 0.5f).OnComplete(callbackSlideMove);
            isSlide = true;
        }
    }
    /// <summary>
    /// Moves one slot to the right. At x = 0 it goes to -405, and with three quests x = -405 goes
    /// to -810. Two quests stop at -405 because of the questCnt &lt; 3 return.
    /// </summary>
    public void RightSlideButton()
    {
        if(isSlide) return;
        if(questCnt <= 1) return;

        if(ContestList.anchoredPosition.x >= 0)
        {
            ContestList.DOAnchorPosX(-405, 0.5f).OnComplete(callbackSlideMove);
            isSlide = true;
        }

        if (ContestList.anchoredPosition.x < 0)
        {
            if (ContestList.anchoredPosition.x > -405)
            {
                ContestList.DOAnchorPosX(-405, 0.5f).OnComplete(callbackSlideMove);
                isSlide = true;
            }
        }

        if(questCnt < 3) return;
        if(ContestList.anchoredPosition.x <= -405)
        {
            if (ContestList.anchoredPosition.x >= -810)
            {
                ContestList.DOAnchorPosX(-810, 0.5f).OnComplete(callbackSlideMove);
                isSlide = true;
            }
        }
    }
    /// <summary>
    /// Completion callback for every slide tween. It lets the next arrow press run.
    /// </summary>
    private void callbackSlideMove()
    {
        isSlide = false;
    }

}
