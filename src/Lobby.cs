using DG.Tweening;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UniRx;
using OptimoveTargeting;

/// <summary>
/// Other code reaches the lobby through Singleton&lt;Lobby&gt;.Instance, and several methods here
/// also go through that accessor instead of `this`. Nearly all state it reads lives in
/// GameGlobalData, NetworkManager, LocalDataManager and LifeManager, so most checks only work once
/// those have been filled by the earlier scenes.
/// </summary>
public class Lobby : Singleton<Lobby>
{
    #region UI Variables.
    /// <summary>
    /// SetTopUI hides the life count while free life is active (isFreeLife == 1) and shows
    /// infiniteLifeObj in its place.
    /// </summary>
    public Text textLifeCount;
    /// <summary>
    /// SetTopUI shows exactly one of these two texts each frame: textLifeTime while lives are
    /// refilling and textLifeTime_FULL when IsLifeFull is true. Both are filled from
    /// RefreshLifeTime.
    /// </summary>
    public Text textLifeTime;
    public Text textLifeTime_FULL;

    /// <summary>
    /// Filled from userInfo.coin by UpdateCoinUI, which skips the update while userInfo is null.
    /// </summary>
    public Text textCoin;
    /// <summary>
    /// Shows userInfo.league_honor_point and is refreshed every frame by SetTopUI.
    /// </summary>
    public Text textHonor;

    public GameObject infiniteLifeObj;

    /// <summary>
    /// Hidden near the end of Start and shown again by refreshButton while a game init request is
    /// sent.
    /// </summary>
    public GameObject LoadingBlocker;
    /// <summary>
    /// SetActiveGachaTutorial turns this blocker off when the gacha tutorial overlay appears, so
    /// the raised gacha button can receive taps.
    /// </summary>
    public GameObject PopupBlocker;
    /// <summary>
    /// SetTopUIDepth changes the sortingOrder of the Canvas on CoinUI and HonorUI. Each of these
    /// objects needs a Canvas component, or GetComponent returns null there.
    /// </summary>
    public RectTransform CoinUI;
    public RectTransform LifeUI;
    public RectTransform HonorUI;
    /// <summary>
    /// Shown for real-server cheat builds in Start, or on the first ShowOption press in a dev
    /// build. CloseAll hides it and clears both cheat flags.
    /// </summary>
    public GameObject CheatGameObj;
    /// <summary>
    /// In dev builds Start shows this label only while GameGlobalData.isCheat is set, and always
    /// writes the map version into its Text.
    /// </summary>
    public GameObject devObject;
    public GameObject CheatListObj;

    [HideInInspector]
    public int reviewRate = -1;
    /// <summary>
    /// topUI, botUI and the two minimap rects get fixed anchored positions in Start when the screen
    /// is exactly 3:4.
    /// </summary>
    public RectTransform topUI;
    public RectTransform botUI;
    public RectTransform miniMapRect;
    public RectTransform miniMapFrameRect;
    public GameObject LoadingTextAni;
    /// <summary>
    /// Grade icons in the order bronze, silver, gold, diamond. SetLeagueUI keeps at most one of
    /// them active, and Start indexes four elements, so the array needs at least four entries.
    /// </summary>
    public GameObject[] leagueIconGradeObj;
    /// <summary>
    /// Its visibility is decided every frame by SetLeagueUI. InitLeague and LeagueButton also hide
    /// it at once when the device is offline.
    /// </summary>
    public RectTransform leagueButton;
    public RectTransform QuestButton;
    /// <summary>
    /// LeagueTimeAndTextShow picks which of beginnerFrame, contestOverFrame and clockFrame (with
    /// timeText) is visible. SetLeagueButton hides all of them while the league is locked.
    /// </summary>
    public GameObject beginnerFrame;
    public GameObject contestOverFrame;
    public GameObject clockFrame;
    /// <summary>
    /// Set by SetLeagueUI when the league countdown reaches zero. LeagueTimeAndTextShow reads it
    /// and clears it, so the contest-over handling runs once for each expiry.
    /// </summary>
    public bool contestOverFlag = false;
    /// <summary>
    /// Latch that stops SetLeagueUI from calling LeagueTimeAndTextShow every frame after expiry. It
    /// is cleared in Start and whenever LeagueTimeAndTextShow shows the beginner or running frame.
    /// </summary>
    public bool repeatStop = false;

    /// <summary>
    /// Written by RemainLeagueTimeCal as hh:mm:ss, or as "ND hh:mm:ss" once a day or more remains.
    /// </summary>
    public Text timeText;
    /// <summary>
    /// SetTopUI shows this object and refreshes medalBufftimeText only while
    /// LifeManager.isMedalBuff == 1.
    /// </summary>
    public GameObject medalBuffObj;
    public Text medalBufftimeText;
    public Text medalAniText;
    /// <summary>
    /// Seconds until the league ends (leagueEndTime minus the current UTC timestamp), recomputed by
    /// InitLeague and each frame by SetLeagueUI. When leagueEndTime is 0 it keeps its previous
    /// value, which starts at 0. LeagueButton reads it through the singleton.
    /// </summary>
    public int remainTime = 0;

    /// <summary>
    /// Quest-button highlight animation. Set3QuestsComplete turns it on, and SetQuestButton turns
    /// it off while the quest button is locked.
    /// </summary>
    public GameObject Complete3QuestsAnimationObj;

    [Header("EarnEffect")]
    public Transform EarnParent;
    public Transform HeartPos;
    public Transform CoinPos;
    public Transform MedalPos;
    /// <summary>
    /// Glow images faded in and out by the Heart/Coin/Medal alpha effects. Start hides all three.
    /// </summary>
    public Image imgHeartAlpha;
    public Image imgCoinAlpha;
    public Image imgMedalAlpha;

    /**************************************************
    *    Bunny quest
    **************************************************/
    public GameObject BunnyAniObject;

    // Header
    public RectTransform BgFrameRect;
    public RectTransform messageRect;
    public RectTransform rankRect;
    public RectTransform optionRect;

    // Begin
    public GameObject CrossButtonObj;
    public RawImage crossIconImage;

    public GameObject popupTestObj;

    /// <summary>
    /// Remaining view counts per popup id. DecreseViewCount lowers one entry and saves the whole
    /// list as JSON through LocalDataManager.
    /// </summary>
    [HideInInspector]
    public PopupViewCountList listPopupViewCount = new PopupViewCountList();
    /// <summary>
    /// While true, DecreseViewCount records popup views. WaitForAllPopupClose clears it once the
    /// popup queue has emptied.
    /// </summary>
    [HideInInspector]
    public bool isSessionStartPopup;

    /// <summary>
    /// Popup ids collected before the startup sequence has run. OrderingStartUpPopups only checks
    /// membership, so the order of entries here and any duplicates do not change the result. The
    /// order comes from GameGlobalData.listGameStartUpPopupIDs. The list is cleared at the start of
    /// Start, and again before ordering when the lobby is on the treasure map.
    /// </summary>
    public List<int> FirstShowPopupList = new List<int>();
    /// <summary>
    /// Initialized in Start and opened from OnMapShowButtonClick.
    /// </summary>
    public MiniMap map;

    /// <summary>
    /// Shown by CheckCoinSaleForLobby while a coin sale has time left. SetTopUI refreshes
    /// SaleTimeText only while this object is active.
    /// </summary>
    public GameObject SaleTimeObj;
    public Text SaleTimeText;

    /// <summary>
    /// ActiveTreasureMap always sets TreasureMapObject and MainStageObject to opposite states.
    /// CilckTreasureBoxButton reads TreasureMapObject.activeSelf to decide between entering and
    /// leaving.
    /// </summary>
    public GameObject TreasureMapObject;
    public GameObject TreasureButtonObject;
    /// <summary>
    /// Both are written with the same countdown by RemainTBoxTimeCal every frame, and both are
    /// blanked while the player is below treasure_start_level.
    /// </summary>
    public Text TboxTimeText;
    public Text TboxUITimeText;
    public GameObject MainStageObject;

    /// <summary>
    /// SetUITreasure shows this in place of botUI while the treasure map is up.
    /// </summary>
    public GameObject tBoxUIObject;
    /// <summary>
    /// LightEffet belongs to the main map and TreasureLightEffet to the treasure map. Both entry
    /// paths and the leave path switch them as a pair.
    /// </summary>
    public GameObject LightEffet;
    public GameObject TreasureLightEffet;

    /// <summary>
    /// Message badge; its visibility is worked out every frame by UpdateMessageCount.
    /// </summary>
    public GameObject messageCountObject;

    /// <summary>
    /// These buttons are made non-interactable while their feature is locked. The matching LV
    /// objects and texts show the required level.
    /// </summary>
    public Button questUnlockObject;
    public Button legueUnlockObject;
    public Button treasureUnlockObject;

    public GameObject questUnlockLVObject;
    public GameObject legueUnlockLVObject;
    public GameObject treasureUnlockLVObject;
    /// <summary>
    /// The Set*Button methods dim these to alpha 0.5 while locked and restore alpha 1 when
    /// unlocked.
    /// </summary>
    public Image leagueImage;
    public Image treauseImage;
    public Text questUnlockText;
    public Text legueUnlockText;
    public Text treasureUnlockText;
    /// <summary>
    /// Shows "# " followed by userInfo.leagueRank.
    /// </summary>
    public Text leagueRankingText;
    public GameObject questTextObject;

    public Transform PopupTrans;
    #endregion

    #region Private Variables
    /// <summary>
    /// Set as the last step of Start. CanProceedEndPopupSequence waits for it, so the level-end
    /// reordering never runs before Start has queued its own popups.
    /// </summary>
    bool LobbyStartComplete = false;
    /// <summary>
    /// StopCoroutine is called on this handle when entering the treasure map, so an auto-start
    /// popup is not inserted there.
    /// </summary>
    private Coroutine coroutineAutoLevelPopup;
    /// <summary>
    /// Number of asynchronous checks still pending. CheckWelcomeBackOver7Days raises it before its
    /// request, and the success callback and CheckTbox lower it. showAutoLevelPopup waits until it
    /// is no longer positive.
    /// </summary>
    private int waitForCompleteCount = 0;
    /// <summary>
    /// Cleanup callbacks added by CheckEventSale and InitOneClear, run once from OnDestroy to drop
    /// subscriptions this object made on longer-lived managers.
    /// </summary>
    private System.Action OnDestroyActions = null;

    /// <summary>
    /// Keeps CheckQuestPopup to one run per lobby instance; Awake resets it.
    /// </summary>
    private bool isAlreadyShowQuestPopup = false;
    /// <summary>
    /// While true, the first branch of Update does not take the next popup off the queue. Awake
    /// sets it when the player has played a level, and it is cleared after the level-end ordering
    /// or when the treasure box button switches maps.
    /// </summary>
    private bool waitUpdatePopups = false;

    /// <summary>
    /// Lets the treasure-map leave path call InitLeague at most once per lobby instance.
    /// </summary>
    private bool isCheckLeagueForTrasure = false;
    #endregion

    #region Obsolete


    /// <summary>
    /// Each show flag stops a second fade-in while its image is already up. Each coroutine handle
    /// lets a new fade-out request restart the waiting delay.
    /// </summary>
    private bool showHeartAlpha = false;
    private Coroutine coroutineHeartOut = null;

    private bool showCoinAlpha = false;
    private Coroutine coroutineCoinOut = null;

    private bool showMedalAlpha = false;
    private Coroutine coroutineMedalOut = null;
    #endregion

    #region AWS Challenge
    /// <summary>
    /// Hidden by Start and AwsChallengeOnStart, then shown by SetupChallengeButton once both
    /// challenge infos have initialized.
    /// </summary>
    [Header("AWS Challenge")]
    [SerializeField] private GameObject goChallengeButton;
    [SerializeField] private Text txtChallengeReaminTime;
    #endregion

    #region 이벤트 세일

    /// <summary>
    /// CheckEventSale shows it while the event sale is on, and OnEventSaleRemainTimeChange updates
    /// or hides it.
    /// </summary>
    [Header("이벤트 세일")] 
    public UIEventSaleBtn uiSaleBtn;
    #endregion

    #region 가차 변수

    /// <summary>
    /// gachaRect is hidden by CheckGachaStatus until the gacha status request succeeded and the
    /// welcome-back response arrived. SetActiveGachaTutorial moves it in the sibling order.
    /// </summary>
    [Header("가차 변수")]
    public RectTransform gachaRect;
    public RectTransform closetRect;
    /// <summary>
    /// 가차가 열려서 새로운 아비리는이 있습니다
    /// </summary>
    public GameObject GachaCompleteObject;
    public GameObject GachaCompleteAni;
    /// <summary>
    /// 기본 가차 애니메이션
    /// </summary>
    public GameObject GachaNormalAni;
    /// <summary>
    /// 옷장에 새로 열린 아비리티가 있습니다
    /// </summary>
    public GameObject ClosetCompleteObject;
    /// <summary>
    /// Its active state is what IsActiveGachaTutorial reports.
    /// </summary>
    [SerializeField]
    private GameObject GachaTutorialObject;
    #endregion

    /// <summary>
    /// SetTopUIDepth changes this canvas together with CoinUI's canvas for every index except 6,
    /// which only touches this one.
    /// </summary>
    public Canvas CoinCanvas;

    /// <summary>
    /// Sibling index saved when the tutorial raises the gacha button, and restored when the
    /// tutorial is hidden. If the tutorial is hidden without having been shown, the field still
    /// holds its default 0 and the button is moved to the first sibling slot.
    /// </summary>
    private int prevGachaButtonSibilingIndex;
    #region Notice

    /// <summary>
    /// Hidden in InitNotice and shown or hidden later by the noticeExist subscription.
    /// </summary>
    [Header("Notice")]
    [SerializeField]
    private UINoticeBtn uiNotice;
    #endregion

    /**************************************************
    *    FanPageButton
    **************************************************/
    public GameObject FanPageButtonObject;

    #region One Try

    /// <summary>
    /// Hidden in InitOneClear until the one-clear info initializes. SetOncClearButtonLock sets its
    /// lock look.
    /// </summary>
    [Header("One Try")]
    [SerializeField]
    private UIOneTryBtn uiOneTry;
    #endregion

    /// <summary>
    /// Cached from MetaContentsManager on the first InitOptimoveTargeting call, and left null if
    /// that manager has none.
    /// </summary>
    private OptimoveTargeting.Manager optiManager;

    /// <summary>
    /// The protected constructor means code outside the class hierarchy cannot construct a Lobby;
    /// it is reached through Singleton&lt;Lobby&gt;.Instance.
    /// </summary>
    protected Lobby() { }

    #region obsolete

    /// <summary>
    /// Called from Start with IsQuestActive(). Unlocking restores the button text. Locking shows
    /// the level requirement, built by formatting "7" into the localized Popup_Title_Level_Info
    /// string, and also hides the three-quests animation.
    /// </summary>
    public void SetQuestButton(bool isActive)
    {
        if (isActive) {
            questUnlockObject.interactable = true;
            questUnlockLVObject.SetActive(false);
            questTextObject.SetActive(true);
        } else {
            questUnlockObject.interactable = false;
            questUnlockLVObject.SetActive(true);
            // The font is updated before the text is set, so glyphs for the current locale are
            // present when the string changes.
            Singleton<LocaleManager>.Instance.UpdateFont(questUnlockText);
            questUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), "7");
            questTextObject.SetActive(false);
            Complete3QuestsAnimationObj.SetActive(false);
        }
    }

    /// <summary>
    /// Called every frame from SetLeagueUI, with true when the league icon is shown and false when
    /// the locked button is shown. Locking also hides every countdown frame, so a stale clock never
    /// shows on a locked button.
    /// </summary>
    void SetLeagueButton(bool isActive)
    {
        if (isActive)
        {
            legueUnlockObject.interactable = true;
            legueUnlockLVObject.SetActive(false);
            // Only alpha changes; the image keeps its own RGB.
            leagueImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 1f);
            leagueRankingText.gameObject.SetActive(true);
        }
        else
        {
            timeText.gameObject.SetActive(false);
            clockFrame.SetActive(false);
            beginnerFrame.SetActive(false);
            contestOverFrame.SetActive(false);
            legueUnlockObject.interactable = false;
            legueUnlockLVObject.SetActive(true);
            leagueImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 0.5f);
            Singleton<LocaleManager>.Instance.UpdateFont(legueUnlockText);
            // The required level comes from GameGlobalData.leagueStartLevel. The real visibility
            // check in SetLeagueUI also uses a floor of 16.
            legueUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), GameGlobalData.leagueStartLevel.ToString());

            leagueRankingText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called from CheckTresureButton with true while the player is below treasure_start_level.
    /// Locking disables the button, shows the level overlay and dims the image to half alpha.
    /// </summary>
    void SetTreasureButtonLock(bool isLocked)
    {
        if (isLocked)
        {
            treasureUnlockObject.interactable = false;
            treasureUnlockLVObject.SetActive(true);
            treauseImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 0.5f);
            Singleton<LocaleManager>.Instance.UpdateFont(treasureUnlockText);
            // Same localized level template as the other locked buttons, filled with
            // treasure_start_level. OnLocaleChange rewrites this text when the locale changes.
            treasureUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), GameGlobalData.treasure_start_level.ToString());
        }
        else
        {
            treasureUnlockObject.interactable = true;
            treasureUnlockLVObject.SetActive(false);
            treauseImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 1f);
        }
    }

    void SetDailyButton(bool isActive)
    {
    }

    #endregion


    #region Treasure Map

    /// <summary>
    /// The two roots are always set to opposite states, so exactly one map is active after the
    /// call.
    /// </summary>
    public void ActiveTreasureMap(bool bActive)
    {
        TreasureMapObject.SetActive(bActive);
        MainStageObject.SetActive(!bActive);
    }

    /// <summary>
    /// Toggles between the main map and the treasure map; which way it goes depends on whether
    /// TreasureMapObject is currently active. The Escape key calls it too, to leave the treasure
    /// map.
    /// </summary>
    public void CilckTreasureBoxButton()
    {
        // Taps are ignored while a treasure level move or stage picture move is running, and
        // before the startup popup sequence has run, so the maps cannot switch in the middle of a
        // transition or before startup popups are ordered.
        if (Singleton<TreasureboxManager>.Instance.isMoveTreasureLevel || Singleton<StageManager>.Instance.isPicMove || !GameGlobalData.isCheckedGameStartUpPopup) {
            return;
        }
        // Releasing the popup hold here lets popups queued for the new map show even if the
        // level-end ordering has not run yet.
        waitUpdatePopups = false;

        PopupSingleton<LoadingPopup>.Instance.ShowPopup(false, true, false);
        if (!TreasureMapObject.activeSelf)
        {
            // The reward info page index is chosen only on the first entry in a run. Treasure
            // level 5 gives page 0 and level 6 or higher gives page 1.
            if (!GameGlobalData.isShowTreasureRewardInfoOpen) {
                GameGlobalData.isShowTreasureRewardInfoOpen = true;
                if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox < 6)
                {
                    PopupSingleton<TreasureRewardInfoPopup>.Instance.showIndex = 0;
                }
                else
                {
                    PopupSingleton<TreasureRewardInfoPopup>.Instance.showIndex = 1;
                }
            }
            // Other code reads GameGlobalData.isTreasureMap, for example the Escape handling in
            // Update, SetLeagueUI's locked-button rule and both popup-ordering methods.
            GameGlobalData.isTreasureMap = true;

            if (coroutineAutoLevelPopup != null)
                StopCoroutine(coroutineAutoLevelPopup);

            // A queued AutoStart popup would open the level start flow on top of the treasure map,
            // so it is taken out of the queue.
            if (POPUP_DEFINE.IsContain(POPUP_DEFINE.PopupInformation.AutoStart))
                POPUP_DEFINE.Remove(POPUP_DEFINE.PopupInformation.AutoStart);

            LightEffet.SetActive(false);
            TreasureLightEffet.SetActive(true);

            Singleton<TreasureboxManager>.Instance.SetTreasureStage();
            SetUITreasure(true);

            // All audio is stopped when entering, and no new BGM is started on this path. On
            // leaving, the lobby BGM is started again below.
            AudioManager.StopAll();

            Singleton<AppEventManager>.Instance.LogFirebaseEvent("TreasureMap_Enter"
                ,new Dictionary<string, object>{{"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level}
                                                ,{"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin}
                                                ,{"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life}}
                , true);
        }
        else
        {
            // Clearing isTreauseLevel before InitLeague matters, because InitLeague returns early
            // while that flag is set.
            GameGlobalData.isTreauseLevel = false;

            GameGlobalData.isTreasureMap = false;

            LightEffet.SetActive(true);
            TreasureLightEffet.SetActive(false);

            SetUITreasure(false);

            // If the lobby started on the treasure map, the InitLeague call in Start returned
            // early because of isTreauseLevel. The first leave runs it once so the league button
            // and timers get set up.
            if (!isCheckLeagueForTrasure) {
                isCheckLeagueForTrasure = true;
                InitLeague();
            }    

            AudioManager.StopAll();
            // lobbyBGMIDX 0 picks the first lobby track; any other value picks the second. Start
            // uses the same rule.
            if(GameGlobalData.lobbyBGMIDX == 0)
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
            }
            else
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
            }
            

            // The leave event sends the same level, coin and life payload as the enter event.
            Singleton<AppEventManager>.Instance.LogFirebaseEvent("TreasureMap_Leave"
                , new Dictionary<string, object>{{"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level}
                                                ,{"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin}
                                                ,{"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life}}
                , true);
        }
    }
    #endregion

    private void Awake()
    {
        // Awake runs before Start. Setting the current scene here lets SetTopUI, which only
        // refreshes in the lobby scene, work from the first frame. Clearing CheckingLeagueReward
        // keeps a flag left over from a previous scene from blocking the level-end popup sequence.
        GameGlobalData.CURRENT_SCENE = GameGlobalData.LOBBY_SCENE;
        GameGlobalData.CheckingLeagueReward = false;

        PerformanceChecker.SendAppEvent(PerformanceChecker.EnterBy);

        isAlreadyShowQuestPopup = false;

        // Paired with the unsubscribe in OnDestroy so the locale manager does not keep calling a
        // destroyed lobby.
        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);

        // When the player has played a level, the popup queue is held until
        // StartLevelEndPopupSequence has reordered it. Without this hold, Update could show a
        // level-end popup out of order during the frames before Start finishes.
        if (GameGlobalData.isPlayerEverPlayLevel) {
            waitUpdatePopups = true;
        }
    }

    /// <summary>
    /// Only the treasure texts are refreshed here. The quest and league unlock texts are rewritten
    /// when their Set*Button methods run.
    /// </summary>
    private void OnLocaleChange()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(TboxTimeText);
        Singleton<LocaleManager>.Instance.UpdateFont(treasureUnlockText);
        treasureUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), GameGlobalData.treasure_start_level.ToString());
    }

    private void OnDestroy()
    {
        // A null LocaleManager instance skips the unsubscription.
        if(Singleton<LocaleManager>.Instance != null)
            Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);

        // Stop waiting for events
        OnDestroyActions?.Invoke();
    }

    #region Level Popups
    /// <summary>
    /// Runs at most once per lobby instance. It queues the daily quest intro, then the
    /// quest-complete notice; it is reached from GameStart's moveOnNextLevel path.
    /// </summary>
    public void CheckQuestPopup()
    {
        if (isAlreadyShowQuestPopup) {
            return;
        }
        isAlreadyShowQuestPopup = true;

        CheckOneDayQuestPopup();
        CheckCompleteQuestForLobby();
    }

    /// <summary>
    /// Before the startup sequence the id only goes into FirstShowPopupList and shows only if
    /// listGameStartUpPopupIDs lists it. Afterwards it is added to the queue, at the front when
    /// isImediatlyShow is set and at the end otherwise.
    /// </summary>
    public void CheckLeaguePopup(int popupID, bool isImediatlyShow = false)
    {
        Debug.Log("popupID" + popupID);
        if (!GameGlobalData.isCheckedGameStartUpPopup) {
            FirstShowPopupList.Add(popupID);

        } else {
            if (isImediatlyShow) {
                POPUP_DEFINE.AddFirst(popupID); // 게임 시작시 체크 필요로 인하여 강제로 뛰움
            } else {
                POPUP_DEFINE.Add(popupID);
            }
        }
    }
    #endregion

    #region Cross Filter
    /// <summary>
    /// The button shows only if the caller asks for it, the device is online and an icon texture is
    /// set. The two later checks can only hide it.
    /// </summary>
    void CheckCrossObj(bool isActive)
    {
        CrossButtonObj.SetActive(isActive);

        // obj 버튼이 활성화 된다면
        if (isActive)
        {
            // 네트워크가 오프라인이면 비활성화.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                CrossButtonObj.SetActive(false);
            }

            // 텍스처가 없다면 비활성화.
            if (crossIconImage.texture == null)
            {
                CrossButtonObj.SetActive(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Treasure mode swaps the bottom bar for the treasure UI and hides the cross-promotion button.
    /// Leaving calls CheckCrossObj(true), which still applies the online and texture checks, so the
    /// button comes back only if those pass.
    /// </summary>
    public void SetUITreasure(bool isShowTreasure)
    {
        if (isShowTreasure) {
            botUI.gameObject.SetActive(false);
            tBoxUIObject.SetActive(true);
            CheckCrossObj(false);
        } else {
            botUI.gameObject.SetActive(true);
            tBoxUIObject.SetActive(false);
            CheckCrossObj(true);
        }
    }

    /// <summary>
    /// Index mapping: 0 and 5 raise both coin canvases to 12, 1 lowers them to 9, 3 raises the
    /// honor canvas to 12, 4 lowers it to 8, and 6 raises only CoinCanvas to 12. Any other value
    /// changes nothing.
    /// </summary>
    public void SetTopUIDepth(int idx)
    {
        if (idx == 0)
        {
            CoinUI.GetComponent<Canvas>().sortingOrder = 12;
            CoinCanvas.sortingOrder = 12;
        }

        if (idx == 1)
        {
            CoinUI.GetComponent<Canvas>().sortingOrder = 9;
            CoinCanvas.sortingOrder = 9;
        }

        if (idx == 3)
        {
            HonorUI.GetComponent<Canvas>().sortingOrder = 12;
        }

        if (idx == 4)
        {
            HonorUI.GetComponent<Canvas>().sortingOrder = 8;
        }

        if (idx == 5) {
            CoinUI.GetComponent<Canvas>().sortingOrder = 12;
            CoinCanvas.sortingOrder = 12;
        }

        if (idx == 6) {
            CoinCanvas.sortingOrder = 12;
        }
    }

    #region Update
    /// <summary>
    /// Runs every frame. The startup list check comes first, so isCheckedGameStartUpPopup is
    /// already set before the dispatch below looks at the queue. The UI refreshes run before popup
    /// dispatch.
    /// </summary>
    public void Update()
    {
        CheckStartUpPopupList();

        SetTopUI();
        SetLeagueUI();
        CheckGachaStatus();
        CheckClosetStatus();

        // The next queued popup is taken off only when nothing is displayed, the queue is not
        // empty and no level-end hold is active. Only one popup is started per frame.
        if (!POPUP_DEFINE.IsDisplayed() && !POPUP_DEFINE.IsEmpty() && !waitUpdatePopups) {

            int popupName = POPUP_DEFINE.GetNextPopup();
            Singleton<PopupManager>.Instance.Showpopup(popupName);

        } else if(POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.League && !POPUP_DEFINE.IsEmpty()) {
            int popupName = POPUP_DEFINE.PeekPopup();

            // Only these two ids are taken off the head of the queue; any other head id stays
            // queued until the ranking popup closes.
            if (popupName == POPUP_DEFINE.LeagueFull)
            {
                popupName = POPUP_DEFINE.GetNextPopup();
                PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(4);
            }
            else if (popupName == POPUP_DEFINE.LeagueExitResult)
            {
                popupName = POPUP_DEFINE.GetNextPopup();
                PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(5);
            }
        }

        // Developer key: logs the current popup state as an error so it stands out in the console.
        if (Input.GetKeyDown(KeyCode.G))
        {
            Debug.LogError("now : " + POPUP_DEFINE.GetNowPopupState());
        }

        // Escape is ignored during a network call. Otherwise it closes the popup on screen, or
        // leaves the treasure map, or opens the quit popup, in that order of priority.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Singleton<NetworkManager>.Instance.isNetWorking)
                return;

            if (POPUP_DEFINE.IsDisplayed())
            {
                int state = POPUP_DEFINE.GetNowPopupState();
                Singleton<PopupManager>.Instance.ClosePopup(state);
            }
            else if (GameGlobalData.isTreasureMap)
            {
                CilckTreasureBoxButton();
            }
            else
            {
                PopupSingleton<QuitPopup>.Instance.ShowPopup();

            }
        }

        // Developer keys A and S reset two one-day flags in LocalDataManager so the matching
        // once-a-day popups can be tested again.
        if (Input.GetKeyDown(KeyCode.A)) {
            Debug.Log("run!");
            Singleton<LocalDataManager>.Instance.InitOneDayFBData();
        }

        if (Input.GetKeyDown(KeyCode.S)) {
            Debug.Log("run!");
            Singleton<LocalDataManager>.Instance.InitOneDaySPData();
        }
    }

    #endregion

    /// <summary>
    /// For each quest with process_value 0 at player level 16 or higher that LocalDataManager has
    /// not marked as shown, the quest is marked and one Quest popup is added. Several matching
    /// quests therefore give several Quest entries.
    /// </summary>
    public void CheckOneDayQuestPopup()
    {
        if (Singleton<NetworkManager>.Instance.questInfoList != null) {
            for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++) {
                // The shown mark is stored per qid, so a quest triggers this popup at most once.
                if (Singleton<NetworkManager>.Instance.questInfoList[i].process_value == 0
                    && Singleton<NetworkManager>.Instance.userInfo.game_level >= 16
                    && Singleton<LocalDataManager>.Instance.GetQuestShow(Singleton<NetworkManager>.Instance.questInfoList[i].qid) == 0) {
                    Singleton<LocalDataManager>.Instance.SetQuestShow(Singleton<NetworkManager>.Instance.questInfoList[i].qid);
                    if (!GameGlobalData.isCheckedGameStartUpPopup) {
                        FirstShowPopupList.Add(POPUP_DEFINE.Quest);
                    } else {
                        POPUP_DEFINE.Add(POPUP_DEFINE.Quest);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A quest counts as complete when integer division of progress by goal is at least 1. For
    /// example 3/5 gives 0 (not complete) and 5/5 or 7/5 gives 1 (complete). Only one Quest entry
    /// is added, however many quests are complete.
    /// </summary>
    public void CheckCompleteQuestForLobby() {
        if (Singleton<NetworkManager>.Instance.questInfoList != null) {
            bool isComplete = false;
            for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++) {
                if (Singleton<NetworkManager>.Instance.questInfoList[i].process_value / Singleton<NetworkManager>.Instance.questInfoList[i].q_goal_num >= 1) {
                    isComplete = true;
                }
                // The extra-goal check sits inside the loop, so it only counts when questInfoList
                // has at least one entry.
                if (Singleton<NetworkManager>.Instance.questExtraInfo != null && Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3) {
                    isComplete = true;
                }
            }

            if (isComplete) {
                if (!GameGlobalData.isCheckedGameStartUpPopup) {
                    FirstShowPopupList.Add(POPUP_DEFINE.Quest);
                } else {
                    POPUP_DEFINE.Add(POPUP_DEFINE.Quest);
                }
            }
        }
    }

    /// <summary>
    /// Runs only after a won level (NowPlayLevel nonzero and NowPlayLevelSuccess true). The stored
    /// review state works as a small state machine: NOT_REACH_LEVEL moves to NOT_WRITE_REVIEW when
    /// the level equals review_first_level, and queues the popup that time. In NOT_WRITE_REVIEW the
    /// popup is queued again once review_currentPlayCount reaches review_playcount. WRITE_COMPLETE
    /// never queues anything.
    /// </summary>
    public void CheckReviewPopup()
    {
        if (GameGlobalData.NowPlayLevel == 0)
        {
            return;
        }

        if (GameGlobalData.NowPlayLevelSuccess == false)
        {
            return;
        }

        if (Singleton<LocalDataManager>.Instance.GetWriteReviewState() != GameConstant.REVIEW_STATE_WRITE_COMPLETE)
        {
            if (Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_REACH_LEVEL)
            {
                Debug.Log("[TP_REVIEW] : GameLevel : " + Singleton<NetworkManager>.Instance.userInfo.game_level + " vs reviewFirstLevel " + GameGlobalData.review_first_level);
                // The match is exact equality. Start moves players who are already past
                // review_first_level + 1 straight to NOT_WRITE_REVIEW, so they do not stay stuck
                // in this state.
                if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.review_first_level)
                {
                    Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW);
  
                    // review_IsReqeust keeps the NOT_WRITE_REVIEW branch from queuing a second
                    // Review popup while it stays true.
                    GameGlobalData.review_IsReqeust = true;
                    POPUP_DEFINE.Add(POPUP_DEFINE.Review);
                }
            }
            else if (Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW)
            {
                Debug.Log("[TP_REVIEW] : GameGlobalData.review_IsReqeust : " + GameGlobalData.review_IsReqeust);
                if (GameGlobalData.review_IsReqeust == false)
                {
                    Debug.Log("[TP_REVIEW] : review_currentPlayCount : " + GameGlobalData.review_currentPlayCount + " vs review_playcount " + GameGlobalData.review_playcount);
                    if (GameGlobalData.review_currentPlayCount >= GameGlobalData.review_playcount)
                    {
                        if (GameGlobalData.NowPlayLevelSuccess == true)
                        {
                            GameGlobalData.review_IsReqeust = true;
                            POPUP_DEFINE.Add(POPUP_DEFINE.Review);
                        }
                    }
                }
            }


        }
    }

    /// <summary>
    /// The button is offered only when isShowCrossPromotion is 1, the cross-promotion load
    /// succeeded and a small icon exists. The texture is assigned before CheckCrossObj(true)
    /// because that method hides the button when the texture is null.
    /// </summary>
    void InitCrossPromotion()
    {
        if (GameGlobalData.isShowCrossPromotion == 1)
        {
            if (Singleton<CrossPromotionManager>.Instance.isCrossPromotionSuceess)
            {
                if (Singleton<CrossPromotionManager>.Instance.CM_SmallIcon == null)
                {
                    CheckCrossObj(false);
                }
                else
                {
                    crossIconImage.texture = Singleton<CrossPromotionManager>.Instance.CM_SmallIcon;
                    CheckCrossObj(true);
                }
            }
            else
            {
                CheckCrossObj(false);
            }
        }
        else
        {
            CheckCrossObj(false);
        }
    }

    #region League Logic 
    /// <summary>
    /// 리그가 단계별로 통신이 이루어 지기때문에 강제 순서를 지켜주었다.
    /// </summary>
    void InitLeague()
    {
        // Every early exit that does not start a league request sets isCompleteLeagueNetwork,
        // which IsReadyForStartUpPopupSequence waits for. A null ca_uid means the user has no
        // league account.
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
        {
            GameGlobalData.isCompleteLeagueNetwork = true;
            return;
        }

        // "off" and "none" are handled the same way as a missing ca_uid.
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off"
            || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none") {
            GameGlobalData.isCompleteLeagueNetwork = true;
            return;
        }
        // On a treasure level this returns without touching the completion flag.
        // CilckTreasureBoxButton calls InitLeague again after the player leaves the treasure map.
        if (GameGlobalData.isTreauseLevel) {
            return;
        }
        //리그 체크 ****
        if (Singleton<NetworkManager>.Instance.includeLeague == true)
        {
            if (Singleton<NetworkManager>.Instance.leagueMemberList != null && Singleton<NetworkManager>.Instance.leagueMemberList.Count != 0) {
                // Rank-rise checks run only when a member list from an earlier fetch exists.
                PopupSingleton<LeagueRankingPopup>.Instance.RiseRankCheck();
            }
            //fb로그아웃을 받은 경우
            if (Singleton<NetworkManager>.Instance.fbLogoutFlag == true)
            {
                // After a logout notice, renewalRankData is set and getLeagueDataLastTime is
                // zeroed. That forces the next league button tap to refetch ranks. Because
                // SetLeagueUI skips its refresh timer while the timestamp is 0, it also stops that
                // timer.
                Singleton<NetworkManager>.Instance.fbLogoutFlag = false;

                //강제로 다시받도록 실행
                Singleton<NetworkManager>.Instance.renewalRankData = true;
                Singleton<NetworkManager>.Instance.getLeagueDataLastTime = 0;
            }

            if (Singleton<NetworkManager>.Instance.leagueEndTime != 0)
            {
                // Example: leagueEndTime 1,000,600 and now 1,000,000 gives remainTime 600, ten
                // minutes left. A zero end time leaves remainTime unchanged.
                remainTime = Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
            }

            //오프라인 일 경우
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Offline, the league icon is turned off in NetworkManager as well, so SetLeagueUI
                // keeps the button hidden on the following frames.
                Singleton<NetworkManager>.Instance.showLeagueIcon = false;

                Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
                GameGlobalData.isCompleteLeagueNetwork = true;
                return;
            }

            // The level floor is the larger of 16 and leagueStartLevel. A start level of 10 still
            // needs level 16, and a start level of 20 needs level 20.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel))
            {
                //리그 시작 시간 체크
                LeagueTimeAndTextShow();

                //AutoStart 게임 시작전 예외 체크
                if(GameGlobalData.NowPlayLevel == 0)
                {
                    // NowPlayLevel 0 is a lobby entry without a level just played. The four
                    // branches are exclusive and each returns. In order: a finished beginner
                    // league goes to the reward check, an expired ranked league goes to the reward
                    // check, the first visit of the day goes to the joinable-login check, and
                    // anything else goes to the availability check.
                    if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0
                        && Singleton<NetworkManager>.Instance.userInfo.league_type == 0
                        && Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel())
                    {
                        //보상이 로딩되기 전에 로딩체크 개시
                        PlayerPrefs.DeleteKey("BeginnerLeagueEndLevel");
                        // The stored beginner end level key is deleted before the reward check
                        // starts.
                        Singleton<NetworkManager>.Instance.CheckLeagueReward();
                        return;
                    }
                    else if (Singleton<NetworkManager>.Instance.leagueEndTime != 0
                        && remainTime <= 0
                        && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                    {
                        //보상이 로딩되기 전에 로딩체크 개시
                        Singleton<NetworkManager>.Instance.CheckLeagueReward();
                        return;
                    }
                    else if (Singleton<LocalDataManager>.Instance.GetOneDayLeagueData() == 0)
                    {
                        // The one-day league flag is set before the request, so the joinable-login
                        // check runs at most once per day even if the request fails.
                        Singleton<LocalDataManager>.Instance.SetOneDayLeagueData();

                        Singleton<NetworkManager>.Instance.CheckLeagueJoinableLogin();

                        return;
                    }
                    else
                    {
                        Singleton<NetworkManager>.Instance.LeagueAvailableCheck();
                        return;
                    }
                }
                else if (GameGlobalData.NowPlayLevel != Singleton<NetworkManager>.Instance.userInfo.game_level) //**레벨이 올라갈때 들어옴
                {
                    //UpdateLeagueData
                    Singleton<NetworkManager>.Instance.LeagueAvailableCheck();
                }
                else if (remainTime <= 0 && !GameGlobalData.isClearLevel)    // 리그 보상
                {
                    //종료타임 나옴 --> 보상체크 (FlagPopup, ReSpawn)
                    GameGlobalData.CheckingLeagueReward = true;
                    Singleton<NetworkManager>.Instance.CheckLeagueReward();
                    return;
                }
            }
            else
            {
                //리그등록 불가능
                GameGlobalData.isCompleteLeagueNetwork = true;
            }
        }
        else
        {
            GameGlobalData.isCompleteLeagueNetwork = true;
            return;
        }
    }

    #endregion

    /// <summary>
    /// The bunny quest flag always unlocks quests. Otherwise the level threshold depends on
    /// isClearLevel: with it, level 6 already passes (&gt; 5); without it, level 6 fails and level
    /// 7 passes (&gt; 6).
    /// </summary>
    public bool IsQuestActive() {
        if (GameGlobalData.isShowBunnyQuest) {
            return true;
        }
        if (GameGlobalData.isClearLevel) {
            return Singleton<NetworkManager>.Instance.userInfo.game_level > 5;
        }
        return Singleton<NetworkManager>.Instance.userInfo.game_level > 6;
    }

    void ShowBunnyQuestPopup()
    {
        // The bunny quest popup is shown once per run because isShowBunnyQuest is set when it is
        // queued.
        if (GameGlobalData.isShowBunnyQuest) {
            return;
        }

        if (Singleton<NetworkManager>.Instance.questInfoList != null) {
            // Only a quest whose q_goal is 52 triggers this popup. The trigger level is 6 when
            // isClearLevel is set and 7 otherwise, matching the thresholds in IsQuestActive.
            QuestInfo_Json questinfo = Singleton<NetworkManager>.Instance.questInfoList.Find(Item => Item.q_goal == 52);
            if (questinfo != null) {
                if (GameGlobalData.isClearLevel)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.game_level == 6)
                    {
                        GameGlobalData.isShowBunnyQuest = true;
                        POPUP_DEFINE.Add(POPUP_DEFINE.Quest);
                    }
                }
                else
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.game_level == 7)
                    {
                        GameGlobalData.isShowBunnyQuest = true;
                        POPUP_DEFINE.Add(POPUP_DEFINE.Quest);
                    }
                }
            }
        }
        else {
            // With no quest list at the trigger level, nothing is queued and a "NOT RECEIVE" app
            // event is sent.
            if (GameGlobalData.isClearLevel) {
                if (Singleton<NetworkManager>.Instance.userInfo.game_level == 6) {
                    Singleton<FacebookManager>.Instance.SendAppEventBUNNYTUTO("NOT RECEIVE");
                }
            } else {
                if (Singleton<NetworkManager>.Instance.userInfo.game_level == 7) {
                    Singleton<FacebookManager>.Instance.SendAppEventBUNNYTUTO("NOT RECEIVE");
                }
            }
        }
    }

    void ShowFacebookLoginSuccessPopup()
    {
        // isShowSuccessLogin is a one-shot flag and is cleared first, so the popups below are
        // queued once per login.
        if (Singleton<NetworkManager>.Instance.isShowSuccessLogin)
        {

            Singleton<NetworkManager>.Instance.isShowSuccessLogin = false;

            if (GameGlobalData.isNeedShowGameLevel)
            {
                GameGlobalData.isNeedShowGameLevel = false;

                // The level info popup is queued only for levels that still exist (up to
                // GameMaxLevel), and NowPlayLevel is set first so the popup shows the right level.
                if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.GameMaxLevel)
                {
                    GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                    POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
                }

            }

            // -1 marks "no popup deferred until after login". The deferred id is queued before
            // FBLogInFinish and the field is reset to -1 after use.
            if (GameGlobalData.showPopup_after_FBLogin != -1) {
                POPUP_DEFINE.Add(GameGlobalData.showPopup_after_FBLogin);
                GameGlobalData.showPopup_after_FBLogin = -1;
            }
            POPUP_DEFINE.Add(POPUP_DEFINE.FBLogInFinish);
        }
    }

    void InitPopupManagement()
    {
        // Runs once per run; popupSessionChecked lives in GameGlobalData and survives lobby
        // reloads.
        if (GameGlobalData.popupSessionChecked)
        {
            return;
        }
        GameGlobalData.popupSessionChecked = true;

        int nowDate = Singleton<LocalDataManager>.Instance.GetRegSinceAgo();
        int lastPlayDay = Singleton<LocalDataManager>.Instance.GetLastPlayDay();

        int lastSessionNumber = Singleton<LocalDataManager>.Instance.GetTodayLastSessionNumber();

        // Counts lobby sessions per calendar day. If today's last session was 3, this one is 4. If
        // the stored day differs from the current one, the count restarts at 1 and the new day is
        // saved. Start uses popupSession for the heart and login popups.
        int session = lastSessionNumber + 1;
        GameGlobalData.popupSession = session;

        if (nowDate != lastPlayDay)
        {
            Singleton<LocalDataManager>.Instance.SetLastPlayDay(nowDate);

            session = 1;
            GameGlobalData.popupSession = session;
        }

        Singleton<LocalDataManager>.Instance.SetTodayLastSessionNumber(session);
    }

    public void DecreseViewCount(int popupName)
    {
        // View counts are recorded only during the session-start popup phase.
        if (!isSessionStartPopup)
        {
            return;
        }

        if (listPopupViewCount == null)
        {
            Debug.LogError("Popup view count is null");
            return;
        }

        // Entries are matched on name, which holds the integer popup id. A missing id logs an
        // error, an entry already at 0 logs a warning and stays at 0, and otherwise the count
        // drops by one and the whole list is saved.
        PopupViewCount count = listPopupViewCount.list.Find(x => x.name == popupName);

        if (count == null)
        {
            Debug.LogError("There is no PopupName " + popupName + " to decrese view count");
        }
        else if (count.count > 0)
        {
            count.count--;
            Singleton<LocalDataManager>.Instance.SetPopupViewCountJson(JsonUtility.ToJson(listPopupViewCount));
        }
        else
        {
            Debug.LogWarning("Popup name " + popupName + " is already viewed");
        }
    }

    void StageProgress()
    {
        // Levels are grouped in blocks of 15: levels 1-15 give 1, 16-30 give 2. With GameMaxLevel
        // 45 there are 3 blocks.
        int maxSTarCount = (GameGlobalData.GameMaxLevel - 1) / 15 + 1;
        int userStar = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;

        int[] thirdCount = new int[maxSTarCount];
        int[] fourthCount = new int[maxSTarCount];

        for (int i = 0; i < GameDataManager.GameData.gameLevelRankingList.Count; i++)
        {
            var game = GameDataManager.GameData.gameLevelRankingList[i];

            if (game == null)
            {
                continue;
            }

            if (game.gid <= GameGlobalData.GameMaxLevel)
            {
                int index = (game.gid - 1) / 15;
                int point = Singleton<GameDataManager>.Instance.GetStarPoint(game.gid);

                if (point == 3)
                {
                    thirdCount[index]++;
                }
                else if (point == 4)
                {
                    fourthCount[index]++;
                }
            }
        }
    }

    IEnumerator showAutoLevelPopup()
    {
        // Waits until pending async checks have finished, then one more second, before deciding on
        // the auto-start popup.
        while (waitForCompleteCount > 0) {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        // The auto-start popup is dropped once the player is at max level, or once their level has
        // passed a nonzero autoLevelStartPopupLevel. Otherwise the current level is put at the
        // head of the queue unless it is already queued or the treasure map is open.
        if (GameGlobalData.autoLevelStartPopup)
        {
            if (GameUtils.IsUserReachedMaxLevel()) {
                GameGlobalData.autoLevelStartPopup = false;
                yield break;
            }
            else if (GameGlobalData.autoLevelStartPopupLevel != 0
                && Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.autoLevelStartPopupLevel)
            {
                GameGlobalData.autoLevelStartPopup = false;
                yield break;
            }
            else
            {
                GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                if (!POPUP_DEFINE.IsContain(POPUP_DEFINE.PopupInformation.AutoStart) && !GameGlobalData.isTreasureMap)
                    POPUP_DEFINE.Insert(0, POPUP_DEFINE.PopupInformation.AutoStart);
            }
        }
    }

    void SyncLocalFlagData()
    {
        // Each of the three syncs makes the side that is missing a flag match the side that has
        // it. None of them ever clears a flag.
        SyncFirstZeroLifeLocalData();
        SyncFirstFailLocalData();
        SyncJoyceDailyTutorialLocalData();
    }

    public void Start()
    {
        // Cleared first, because many checks later in Start append to this list while the startup
        // sequence has not run.
        FirstShowPopupList.Clear();
        SyncLocalFlagData();

        // Consent state is sent to the server before any popup logic runs.
        Singleton<CoppaGDPRChecker>.Instance.SyncToServer();
        InitOptimoveTargeting();

        // The event sale manager is started before CheckEventSale and the sale block further down,
        // both of which read IsEventOn.
        Singleton<EventSaleManager>.Instance.StartUp();
        CheckEventSale();

        // The welcome-back checks run early. The 7-day request raises waitForCompleteCount, and
        // its result gates both the startup sequence and the gacha button.
        CheckWelcomebackEvent();
        CheckWelcomeBackOver7Days();

        GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.NONE);
        // The first-lobby funnel event is sent once per run and the flag is cleared right after.
        if (InitialLaunchFunnelManager.isFirstLobby) {
            InitialLaunchFunnelManager.SendAppEvent("08. First Time Player Entered Lobby");
            InitialLaunchFunnelManager.isFirstLobby = false;
        }

        #region 가차
        // After a level clear the gacha threshold is one level lower, since the level counter has
        // not been raised yet. With gacha_start_level 10, a cleared return at level 9 already
        // requests the gacha status. Players below the threshold mark the gacha network as
        // complete, so the startup sequence is not blocked waiting on a request that is never
        // sent.
        if (GameGlobalData.isClearLevel)
        {
            if(Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level - 1)
            {
                if (!GameGlobalData.isSuccessGachaNetwork)
                {
                    Singleton<NetworkManager>.Instance.GetGatchStatus();
                }
            }
            else
            {
                GameGlobalData.isCompleteGachaNetwork = true;
            }
        }
        else
        {
            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level)
            {
                if (!GameGlobalData.isSuccessGachaNetwork)
                {
                    Singleton<NetworkManager>.Instance.GetGatchStatus();
                }
            }
            else
            {
                GameGlobalData.isCompleteGachaNetwork = true;
            }
        }
        #endregion

        InitOneClear();
        InitNotice();
        CheckFanPage();

        // Both interstitial-on-exit flags are reset on every lobby entry.
        GameGlobalData.ShowQuitInterstitial = false;
        GameGlobalData.ShowCloseInterstitial = false;

        if (Singleton<NetworkManager>.Instance.userInfo.game_level < 5)
        {
            Singleton<FacebookManager>.Instance.SendAppEventOFFCAUID();
        }

        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.NONE;

        // Must come before the popups that read popupSession (the heart and login popups below).
        InitPopupManagement();
        #region Update

        // An update is known but not yet prepared, so only a version check is sent. The Update
        // popup itself is queued further down once updatePrepared is true.
        if (GameGlobalData.updateExist && GameGlobalData.updatePrepared == false)
        {
            Singleton<NetworkManager>.Instance.SendCheckVersionOnly();
        }


        #endregion

        // Lobby-wide league and bunny state starts clean on every lobby entry.
        repeatStop = false;
        GameGlobalData.leagueJoinComplete = false;
        BunnyAniObject.SetActive(false);

        // UI Init
        #region UI Init

        leagueIconGradeObj[0].SetActive(false);
        // All four grade icons start hidden; SetLeagueUI turns on the one matching league_type
        // while the league icon is shown.
        leagueIconGradeObj[1].SetActive(false);
        leagueIconGradeObj[2].SetActive(false);
        leagueIconGradeObj[3].SetActive(false);

        #endregion

        InitCrossPromotion();

        // The earn-effect glows stay hidden until an Alpha*InEffect call shows them.
        imgCoinAlpha.gameObject.SetActive(false);
        imgHeartAlpha.gameObject.SetActive(false);
        imgMedalAlpha.gameObject.SetActive(false);

        //리뷰팝업 갱신
        if (Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_REACH_LEVEL)
        {
            // A player who is already past review_first_level + 1 would never hit the exact-level
            // trigger in CheckReviewPopup, so the state skips ahead. With a first level of 20,
            // level 22 is moved on and level 21 is not.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.review_first_level + 1)
            {
                Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW);
            }
        }

        // Runs after the review state update and before the quest button setup. Depending on the
        // league state it may start a league network request.
        InitLeague();

        CheckOneClearOneDay();

        SetQuestButton(IsQuestActive());

        LoadingTextAni.SetActive(false);

        // Width over height, rounded to 3 decimals, is exactly 0.75 only for 3:4 portrait screens
        // such as 1536x2048; those get fixed positions. A 1080x1920 screen gives 0.5625 and keeps
        // the layout from the scene.
        if (System.Math.Round((double)Screen.width / Screen.height, 3) == 0.75)
        {
            botUI.anchoredPosition = new Vector2(-92, 640);
            topUI.anchoredPosition = new Vector2(-100, -10);
            miniMapRect.anchoredPosition = new Vector2(492, -492.8f);
            miniMapFrameRect.anchoredPosition = new Vector2(469, -525.2f);
            uiOneTry.GetComponent<RectTransform>().anchoredPosition = new Vector2(560, 385);

            FanPageButtonObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(463f, -375.1f);
            CrossButtonObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-18f, -111f);
        }

        // Dev builds always write the version label and show it only while isCheat is set. Non-dev
        // builds show the cheat panel only when isRealServerCheat is set.
        if (Singleton<Version_TP>.Instance.isDevVersion) {
            if (GameGlobalData.isCheat) {
                devObject.SetActive(true);
            } else {
                devObject.SetActive(false);
            }
            devObject.GetComponent<Text>().text = "Dev Version : " + Singleton<NetworkManager>.Instance.mapVersionStr;
        } else if (GameGlobalData.isRealServerCheat) {
            CheatGameObj.SetActive(true);
        } else {
            CheatGameObj.SetActive(false);
        }

        LoadingBlocker.SetActive(false);

        // The lobby accepts one touch at a time.
        Input.multiTouchEnabled = false;
        // One immediate refresh so life, coins and timers show their values before the first
        // Update.
        SetTopUI();

        // The send-heart popup is offered on even sessions of the day from the second on (2, 4,
        // 6...), only on a fresh entry (NowPlayLevel 0), off the treasure map and at or above
        // send_life_level. ShowSendHeartPopup also requires a logged-in account.
        if (GameGlobalData.popupSession >= 2 &&
            GameGlobalData.popupSession % 2 == 0 &&
            GameGlobalData.NowPlayLevel == 0 &&
            !GameGlobalData.isTreasureMap &&
            Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.send_life_level)
        {
            ShowSendHeartPopup();
        }

        ShowFBInducementPopup();

        // Retention events depend on days since registration: day 0 only when isFirstAppEvent is
        // false, and day 1 and day 2 always. The login event is sent while logged in during days
        // 0-3.
        if (!Singleton<FacebookManager>.Instance.isFirstAppEvent && Singleton<NetworkManager>.Instance.userInfo.reg_since_ago == 0)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d0");
        }

        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago == 1)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d1");
        }

        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago == 2)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d2");
        }

        if (Singleton<FacebookManager>.Instance.isFBLogin && Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < 4)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("af_login");
        }

        Set3QuestsComplete();
        CheckReviewPopup();
        ShowFacebookLoginSuccessPopup();
        map.Initialize();
        // A return from a treasure level reopens the treasure map with its UI and light effect.
        // Every other entry opens the main map, starts the lobby BGM and, unless isClearLevel is
        // set, checks for complete quests.
        if (GameGlobalData.isTreauseLevel) {
            AppEventInfo.timeSpent.SetWhere(TimeSpent.WHERE.Lobby);

            GameGlobalData.isTreasureMap = true;

            ActiveTreasureMap(true);

            LightEffet.SetActive(false);
            TreasureLightEffet.SetActive(true);

            Singleton<TreasureboxManager>.Instance.SetTreasureStage();
            SetUITreasure(true);
        } else {
            AppEventInfo.timeSpent.SetWhere(TimeSpent.WHERE.Lobby);

            GameGlobalData.isTreasureMap = false;
            if (GameGlobalData.lobbyBGMIDX == 0) {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
            }else {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
            }

            ActiveTreasureMap(false);

            LightEffet.SetActive(true);
            TreasureLightEffet.SetActive(false);

            SetUITreasure(false);

            if (!GameGlobalData.isClearLevel) {
                CheckCompleteQuestForLobby();
            }
        }
        // Popup manager
        CheckTresureButton();
        // When the targeting play count has been reached, the counter is reset before queuing, so
        // the curation popup is queued once per threshold.
        if (Singleton<MetaContentsManager>.Instance.optimoveManager.IsPlayCountReachToShowPopup()) {
            Singleton<MetaContentsManager>.Instance.optimoveManager.ResetPlayCount();
            if (!GameGlobalData.isCheckedGameStartUpPopup) {
                FirstShowPopupList.Add(POPUP_DEFINE.OptimoveCuration);
            } else {
                POPUP_DEFINE.Add(POPUP_DEFINE.OptimoveCuration);
            }
        }

        // While the event sale runs, a fully purchased sale that still owes a reward opens its
        // completion popup directly, outside the queue. Otherwise the curtain popup is queued once
        // per session, or again each time the play count reaches its threshold. Without an event
        // sale the starter pack check runs instead.
        if (Singleton<EventSaleManager>.Instance.IsEventOn()) {
            if (Singleton<EventSaleManager>.Instance.IsPurchasedAll() && Singleton<EventSaleManager>.Instance.NeedToReward()) {
                PopupSingleton<EventSaleCompletePopup>.Instance.ShowPopup();
            }else if (!Singleton<EventSaleManager>.Instance.isShowThisSession) {
                Singleton<EventSaleManager>.Instance.isShowThisSession = true;
                if (!GameGlobalData.isCheckedGameStartUpPopup) {
                    FirstShowPopupList.Add(POPUP_DEFINE.PopupInformation.EventSaleCurtain);
                } else {
                    POPUP_DEFINE.Add(POPUP_DEFINE.PopupInformation.EventSaleCurtain);
                }
            }else if(Singleton<EventSaleManager>.Instance.IsPlayCountReachToShowPopup()) {
                Singleton<EventSaleManager>.Instance.ResetPlayCount();
                if (!GameGlobalData.isCheckedGameStartUpPopup) {
                    FirstShowPopupList.Add(POPUP_DEFINE.PopupInformation.EventSaleCurtain);
                } else {
                    POPUP_DEFINE.Add(POPUP_DEFINE.PopupInformation.EventSaleCurtain);
                }
            }
        } else {
            ShowStarterPackPopup();
        }

        // The Update popup is queued only when an update is ready and the user has not canceled
        // it.
        if (GameGlobalData.updateUserCanceled == false && GameGlobalData.updateExist && GameGlobalData.updatePrepared)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.Update);
        }

        goChallengeButton.SetActive(false);
        // the Amazon challenge: its state from the server once a session, then its button, info and rewards reached
        if (!GameGlobalData.awsChallengeInfo.initalized.Value)
        {
            // The two requests are sent only while the challenge info has not initialized.
            // Subscribe() with no handler only starts each request; results arrive through
            // GameGlobalData.
            Singleton<NetworkManager>.Instance.ReqAmazonChallengeInfo().Subscribe();
            Singleton<NetworkManager>.Instance.ReqAmazonProductRemainInfo().Subscribe();
        }
        // Both methods subscribe to the initialized flags, so they also work when the data arrives
        // after Start has finished.
        AwsChallengeOnStart();
        CheckAWSChallenge();

        CheckNotice();
        // Set last, so CanProceedEndPopupSequence sees everything Start queued.
        LobbyStartComplete = true;

        // back from a level: the popups held since Awake follow in the level-end order
        if (GameGlobalData.isPlayerEverPlayLevel)
        {
            StartLevelEndPopupSequence();
        }
    }

    private void CheckTresureButton()
    {
        // After a level clear the level counts one higher. For example, with treasure_start_level
        // 12, level 11 plus a clear unlocks the button. The button shows only while the treasure
        // event has time left and the treasure level is 5 or lower, and it is locked below the
        // start level.
        int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
        if (GameGlobalData.isClearLevel) {
            level += 1;
        }
        bool isLockTBoxLevel = Singleton<NetworkManager>.Instance.tBoxRemainTime > 0;
        bool isDisableUntilLevel = level < GameGlobalData.treasure_start_level;
        bool isDisabledTBoxMoved = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox > 5;

        if (!isLockTBoxLevel || isDisabledTBoxMoved)
        {
            TreasureButtonObject.SetActive(false);
        }
        else
        {
            TreasureButtonObject.SetActive(true);
            SetTreasureButtonLock(isDisableUntilLevel);
        }
    }

    void CheckOneClearOneDay()
    {
        // At most once per day, using a local flag. Offline returns before the flag is set, so the
        // popup can still come later that day. At max level the flag is set but no popup is
        // queued.
        if (GameGlobalData.oneClearInfo.IsAvailable)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return;
            if (Singleton<LocalDataManager>.Instance.GetOneDayOneClearShowFlag() == 0)
            {
                Singleton<LocalDataManager>.Instance.SetOneDayOneClearShowFlag();
                if (!GameUtils.IsUserReachedMaxLevel()) {
                    if (!GameGlobalData.isCheckedGameStartUpPopup) {
                        FirstShowPopupList.Add(POPUP_DEFINE.OneClearPopup);
                    } else {
                        POPUP_DEFINE.Add(POPUP_DEFINE.OneClearPopup);
                    }
                }
            }
        }
    }

    public void CheckTbox()
    {
        // While the one-clear event runs, its daily popup is offered instead of the treasure start
        // popup.
        if (GameGlobalData.oneClearInfo.IsEventOn())
        {
            CheckOneClearOneDay();
        }
        else
        {
            int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
            if (GameGlobalData.isClearLevel)
            {
                level += 1;
            }

            // The treasure start popup needs the adjusted level (+1 after a clear) at or above
            // treasure_start_level, a treasure level of 5 or lower, time left, the main map, a
            // connection, and no earlier showing today.
            if (level >= GameGlobalData.treasure_start_level)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox <= 5)
                {
                    if (Singleton<NetworkManager>.Instance.tBoxRemainTime > 0)
                    {
                        if (!TreasureMapObject.activeSelf
                            && Application.internetReachability != NetworkReachability.NotReachable
                            && Singleton<LocalDataManager>.Instance.GetOneDayTreasureOpenData() == 0)
                        {
                            Singleton<LocalDataManager>.Instance.SetOneDayTreasureOpenData();
                            if (!GameGlobalData.isCheckedGameStartUpPopup) {
                                FirstShowPopupList.Add(POPUP_DEFINE.PopupInformation.TreasureBoxStart);
                            } else {
                                POPUP_DEFINE.Add(POPUP_DEFINE.PopupInformation.TreasureBoxStart);
                            }
                        }
                    }
                }
            }
        }
        // Lowers the pending-check counter on every path through this method, which lets
        // showAutoLevelPopup continue once the count reaches zero.
        waitForCompleteCount--;
    }

    public void CheckCoinSaleForLobby()
    {
        // The sale timer is hidden first and shown again only while remain_time is positive.
        // SetTopUI relies on that to avoid reading coinSaleInfo when there is no sale.
        SaleTimeObj.SetActive(false);

        if (Singleton<NetworkManager>.Instance.coinSaleInfo != null && Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time > 0)
        {
            SaleTimeObj.SetActive(true);

            // The info popup is queued once per run (isShowCoinSaleInfo). The level requirement is
            // one lower after a clear, and the popup is not added while CoinSaleInfo is already
            // the current popup.
            if (GameGlobalData.isClearLevel)
            {
                if(GameGlobalData.isShowCoinSaleInfo == false && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.sale_popup_enable_level - 1 )
                {
                    GameGlobalData.isShowCoinSaleInfo = true;
                    if(POPUP_DEFINE.GetNowPopupState() != POPUP_DEFINE.CoinSaleInfo)
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.CoinSaleInfo);
                    }
                }
            }            
            else if (GameGlobalData.isShowCoinSaleInfo == false && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.sale_popup_enable_level)
            {
                GameGlobalData.isShowCoinSaleInfo = true;
                if (POPUP_DEFINE.GetNowPopupState() != POPUP_DEFINE.CoinSaleInfo)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.CoinSaleInfo);
                }
            }
        }
    }

    IEnumerator WaitForAllPopupClose()
    {
        // The queue is first checked one frame after the coroutine starts. When it is empty,
        // isSessionStartPopup is cleared, which stops DecreseViewCount from counting views.
        while (true)
        {
            yield return null;

            if (POPUP_DEFINE.IsEmpty()) {
                break;
            }
        }
        isSessionStartPopup = false;
    }

    void ShowSendHeartPopup()
    {
        // Needs a logged-in account and no treasure level. Before the startup sequence the id only
        // goes into FirstShowPopupList.
        if (Singleton<FacebookManager>.Instance.isFBLogin && !GameGlobalData.isTreauseLevel)
        {
            if (!GameGlobalData.isCheckedGameStartUpPopup) {
                FirstShowPopupList.Add(POPUP_DEFINE.SendHeartPopup); //차후에 따로 체크할 수 있도록
            } else {
                POPUP_DEFINE.Add(POPUP_DEFINE.SendHeartPopup);
            }
        }
    }

    void ShowStarterPackPopup()
    {
        // Only on a fresh lobby entry off a treasure level. The payload is handed to the popup
        // before the once-a-day network check.
        if (GameGlobalData.NowPlayLevel == 0 && !GameGlobalData.isTreauseLevel)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                {"FROM_WHERE", "Lobby Startup"},
                {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life}
            };

            PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(payload);
            Singleton<NetworkManager>.Instance.CheckOneDayStarterPack();
        }
    }

    void ShowFBInducementPopup()
    {
        if (GameGlobalData.isTreauseLevel) {
            return;
        }

        // The login inducement shows only to players who are not logged in, in session 2 of the
        // day, once per day, above level 7 and when they have not logged out by hand. The day flag
        // is set before queuing.
        if (!Singleton<FacebookManager>.Instance.isFBLogin)
        {
            if (GameGlobalData.popupSession == 2)
            {
                if (Singleton<LocalDataManager>.Instance.GetOneDayFBData() == 0)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.game_level > 7)
                    {
                        if (GameGlobalData.isClickLogout == false)
                        {
                            Singleton<LocalDataManager>.Instance.SetOneDayFBData();

                            GameGlobalData.FBLoginAppEventString = "After_First";
                            if (!GameGlobalData.isCheckedGameStartUpPopup) {
                                FirstShowPopupList.Add(POPUP_DEFINE.FBLogInPopup);
                            } else {
                                POPUP_DEFINE.Add(POPUP_DEFINE.FBLogInPopup);
                            }
                        }
                    }
                }
            }
        }
    }

    #region  Quests
    public void Set3QuestsComplete()
    {
        // Starts hidden, then turns on if any one of these holds: the extra goal is at 3 or more,
        // any quest has reached its goal, or any quest at 0 progress has not been highlighted yet.
        // Each turn-on is gated by IsQuestActive, so the object ends up visible only when quests
        // are active and one of these holds.
        Complete3QuestsAnimationObj.SetActive(false);

        #region Extra Quest 체크(초대하기)
        if (Singleton<NetworkManager>.Instance.questExtraInfo != null)
        {
            if(Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3)
            {
                Complete3QuestsAnimationObj.SetActive(IsQuestActive());
            }
        }
        #endregion

        #region 일일 퀘스트
        if (Singleton<NetworkManager>.Instance.questInfoList != null && Singleton<NetworkManager>.Instance.questInfoList.Count > 0)
        {
            bool isNoticeAnimation = false;
            for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
            {
                // showedQuestList holds qids as strings, so the qid is converted before the
                // lookup.
                if (Singleton<NetworkManager>.Instance.questInfoList[i].process_value == 0 && GameGlobalData.showedQuestList.IndexOf(Singleton<NetworkManager>.Instance.questInfoList[i].qid.ToString()) == -1)
                {
                    //프로세스 밸류가 0 이고, 강조되지 않은 퀘스트가 있다면 출력시킴.
                    isNoticeAnimation = true;
                }
                if (Singleton<NetworkManager>.Instance.questInfoList[i].process_value >= Singleton<NetworkManager>.Instance.questInfoList[i].q_goal_num)
                {
                    //하나라도 완료가 되었다면 출력시킴.
                    Complete3QuestsAnimationObj.SetActive(IsQuestActive());
                }
            }
            if (isNoticeAnimation)
            {
                //0인 퀘스트가 있다면 출력시킴.
                Complete3QuestsAnimationObj.SetActive(IsQuestActive());
            }
        }
        #endregion
    }
    #endregion

    #region BunnyAnimation
    public void BunnyAniMation()
    {
        // The coroutine is started by name. A second call while one is running starts a second
        // coroutine with its own five-second timer.
        StartCoroutine("BunnyAniStart");
    }

    IEnumerator BunnyAniStart()
    {
        BunnyAniObject.SetActive(true);
        yield return new WaitForSeconds(5.0f);
        BunnyAniObject.SetActive(false);
    }
    #endregion

    #region UI Method
    /// <summary>
    /// 사용자 코인 업데이트 UI
    /// </summary>
    public void UpdateCoinUI()
    {
        // While userInfo is null the coin text keeps its previous value.
        if (Singleton<NetworkManager>.Instance.userInfo != null)
        {
            textCoin.text = Singleton<NetworkManager>.Instance.userInfo.coin.ToString();
        }
    }

    /// <summary>
    /// 로비 정보 업데이트 UI
    /// </summary>
    public void SetTopUI()
    {
        // Runs every frame from Update and once from Start. Outside the lobby scene it does
        // nothing. The activeSelf checks keep SetActive from being called again when the state has
        // not changed.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            #region 남은 하트
            if (Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                if (!infiniteLifeObj.activeSelf)
                {
                    infiniteLifeObj.SetActive(true);
                }
                if (textLifeCount.gameObject.activeSelf)
                {
                    textLifeCount.gameObject.SetActive(false);
                }
            }
            else
            {
                if (infiniteLifeObj.activeSelf)
                {
                    infiniteLifeObj.SetActive(false);
                }

                if (!textLifeCount.gameObject.activeSelf)
                {
                    textLifeCount.gameObject.SetActive(true);
                }

                textLifeCount.text = Singleton<LifeManager>.Instance.life.ToString();
            }
            // The FULL text gets its font refresh every frame, whichever life text is showing.
            Singleton<LocaleManager>.Instance.UpdateFont(textLifeTime_FULL);
            if (Singleton<LifeManager>.Instance.IsLifeFull())
            {
                this.textLifeTime.gameObject.SetActive(false);
                this.textLifeTime_FULL.gameObject.SetActive(true);
                textLifeTime_FULL.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
            }
            else
            {
                this.textLifeTime.gameObject.SetActive(true);
                this.textLifeTime_FULL.gameObject.SetActive(false);
                this.textLifeTime.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
            }
            #endregion

            #region 코인 & 명예
            if (Singleton<NetworkManager>.Instance.userInfo != null)
            {
                UpdateCoinUI();
                textHonor.text = Singleton<NetworkManager>.Instance.userInfo.league_honor_point.ToString();
            }
            #endregion

            #region 메세지
            UpdateMessageCount();
            #endregion

            #region 코인 세일
            if (SaleTimeObj.activeSelf)
            {
                // SaleTimeObj is active only when CheckCoinSaleForLobby saw a non-null
                // coinSaleInfo with time left.
                RemainSaleTimeCal(Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time);
            }
            #endregion

            #region 보물찾기
            // The treasure countdown is formatted every frame; RemainTBoxTimeCal itself blanks it
            // below the treasure start level.
            RemainTBoxTimeCal(Singleton<NetworkManager>.Instance.tBoxRemainTime);

            #endregion

            #region 메달 버프
            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                if (!medalBuffObj.activeSelf)
                {
                    medalBuffObj.SetActive(true);
                }
                medalBufftimeText.text = Singleton<LifeManager>.Instance.RefreshMedalTime();
            }
            else
            {
                if (medalBuffObj.activeSelf)
                {
                    medalBuffObj.SetActive(false);
                }
            }
            #endregion
        }
    }
    #endregion

    #region GDPR
    public bool IsAcceptedGDPR()
    {
        // Consent counts as accepted only when the stored value is exactly 1; a missing key reads
        // as 0.
        return PlayerPrefs.GetInt(CoppaGDPRChecker.SavePPKey, 0) == 1;
    }

    public void SaveAceptedPP()
    {
        PlayerPrefs.SetInt(CoppaGDPRChecker.SavePPKey, 1);
    }
    #endregion

    #region Show Message
    public void UpdateMessageCount()
    {
        // Without consent, the badge simply follows !isShowMesaage. With consent and a message
        // list, an empty list hides it, and a non-empty list follows !isShowMesaage but is hidden
        // again when not logged in. With a null list it is hidden.
        if (!IsAcceptedGDPR()) {
            if (!messageCountObject.activeSelf) {
                if (!GameGlobalData.isShowMesaage) {
                    messageCountObject.SetActive(true);
                } else {
                    messageCountObject.SetActive(false);
                }
            } else {
                if (GameGlobalData.isShowMesaage) {
                    messageCountObject.SetActive(false);
                }
            }
        }else if (Singleton<NetworkManager>.Instance.messageList != null) {

            if (Singleton<NetworkManager>.Instance.messageList.Count == 0) {
                if (messageCountObject.activeSelf) {
                    messageCountObject.SetActive(false);
                }
            } else {
                if (!messageCountObject.activeSelf) {
                    if (!GameGlobalData.isShowMesaage) {
                        messageCountObject.SetActive(true);
                    } else {
                        messageCountObject.SetActive(false);
                    }
                } else {
                    if (GameGlobalData.isShowMesaage) {
                        messageCountObject.SetActive(false);
                    }
                }

                if (!Singleton<FacebookManager>.Instance.isFBLogin) {
                    if (messageCountObject.activeSelf) {
                        messageCountObject.SetActive(false);
                    }
                }
            }
        } else {
            if (messageCountObject.activeSelf) {
                messageCountObject.SetActive(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// 리그 최신 갱신시간
    /// </summary>
    public void SetLeagueUI()
    {
        // Runs every frame. For a player in a league (league_type nonzero) it updates the
        // countdown, fires the expiry handling once through repeatStop and contestOverFlag, and
        // runs the rank refresh timer. It then sets the league button, rank text and grade icon.
        if (Singleton<NetworkManager>.Instance.includeLeague == true
            && Singleton<NetworkManager>.Instance.userInfo.league_type != 0)
        {
            if (Singleton<NetworkManager>.Instance.leagueEndTime != 0)
            {

                this.remainTime = Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
            }

            if (this.remainTime > 0)
            {
                RemainLeagueTimeCal(this.remainTime);
            }
            else if (this.remainTime <= 0 && Singleton<NetworkManager>.Instance.userInfo.league_type != -1 && repeatStop == false)
            {
                repeatStop = true;
                contestOverFlag = true;
                LeagueTimeAndTextShow();
            }

            if (Singleton<NetworkManager>.Instance.getLeagueDataLastTime != 0)
            {
                // Once league_rank_refresh_time seconds have passed since the last fetch, ranks
                // are marked stale and the timestamp is zeroed, so the next league button tap
                // refetches them. For example, with a refresh time of 300, a fetch at 1000 and now
                // at 1300, the gap is 300 and the data is marked stale.
                int gapTime2 = GameUtils.ConvertToTimestamp(System.DateTime.UtcNow) - Singleton<NetworkManager>.Instance.getLeagueDataLastTime;
                if (Singleton<NetworkManager>.Instance.renewalRankData == false && gapTime2 >= GameGlobalData.league_rank_refresh_time)
                {
                    Singleton<NetworkManager>.Instance.renewalRankData = true;
                    Singleton<NetworkManager>.Instance.getLeagueDataLastTime = 0;
                }
            }
        }


        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.League)
        {
            PopupSingleton<LeagueRankingPopup>.Instance.UserRankHighlight();
        }

        // The button is active and unlocked only when the league icon flag is set and the level
        // meets the same floor as InitLeague (at least 16 and at least leagueStartLevel).
        if (Singleton<NetworkManager>.Instance.showLeagueIcon == true && Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel))
        {
            leagueButton.gameObject.SetActive(true);
            if (leagueRankingText.gameObject.activeSelf == false) {
                leagueRankingText.gameObject.SetActive(true);
            }

            leagueRankingText.text = "# " + Singleton<NetworkManager>.Instance.userInfo.leagueRank;
            SetLeagueButton(true);

            // Unknown league types fall through to the last branch and hide all four grade icons.
            if (Singleton<NetworkManager>.Instance.userInfo.league_type == NetworkManager.PLAYER_BRONZE_LEAGUE)
            {
                leagueIconGradeObj[0].SetActive(true);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(false);
            }
            else if (Singleton<NetworkManager>.Instance.userInfo.league_type == NetworkManager.PLAYER_SILVER_LEAGUE)
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(true);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(false);
            }
            else if (Singleton<NetworkManager>.Instance.userInfo.league_type == NetworkManager.PLAYER_GOLD_LEAGUE)
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(true);
                leagueIconGradeObj[3].SetActive(false);
            }
            else if (Singleton<NetworkManager>.Instance.userInfo.league_type == NetworkManager.PLAYER_DIAMOND_LEAGUE)
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(true);
            }
            else
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(false);
            }
        }
        else
        {
            leagueButton.gameObject.SetActive(false);

            // Players below leagueStartLevel on the main map see the button in its locked state.
            // With leagueStartLevel 10, a level 12 player matches neither branch (12 is below the
            // floor of 16), so the button stays hidden.
            if (!GameGlobalData.isTreasureMap && Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.leagueStartLevel)
            {
                leagueButton.gameObject.SetActive(true);
                SetLeagueButton(false);
            }
        }
    }

    public void testLevel(int idx)
    {
        // Developer hook: sets the level and loads the GamePlay scene directly, skipping the level
        // info popup.
        GameGlobalData.NowPlayLevel = idx;
        SceneManager.LoadScene("GamePlay");
    }

    public void RemainLeagueTimeCal(int time)
    {
        string strSecond;
        // Seconds, minutes and hours are peeled off by modulo and division and padded to two
        // digits. 3725 s gives "01:02:05". From 24 hours up, days are split off: 93784 s gives 4
        // s, 3 min and 26 h, shown as "1D 02:03:04".
        int second = time % 60;
        strSecond = second.ToString();
        if (strSecond.Length == 1)
        {
            strSecond = "0" + strSecond;
        }
        time = time / 60;

        string strMinute;
        int minute = time % 60;
        strMinute = minute.ToString();
        if (strMinute.Length == 1)
        {
            strMinute = "0" + strMinute;
        }
        time = time / 60;

        if (time < 24)
        {
            string strTime = time.ToString();
            if (strTime.Length == 1)
            {
                strTime = "0" + strTime;
            }

            this.timeText.text = strTime + ":" + strMinute + ":" + strSecond;
        }
        else
        {
            string strTime = (time % 24).ToString();
            if (strTime.Length == 1)
            {
                strTime = "0" + strTime;
            }

            time = time / 24;
            string strTimeDay = time.ToString() + "D ";
            this.timeText.text = strTimeDay + strTime + ":" + strMinute + ":" + strSecond;
        }
    }

    public void RemainSaleTimeCal(int time)
    {
        string strSecond;
        int second = time % 60;
        strSecond = second.ToString();
        if (strSecond.Length == 1)
        {
            strSecond = "0" + strSecond;
        }
        time = time / 60;

        string strMinute;
        int minute = time % 60;
        strMinute = minute.ToString();
        if (strMinute.Length == 1)
        {
            strMinute = "0" + strMinute;
        }
        time = time / 60;

        // Unlike the league timer, this keeps plain hh:mm:ss up to 99 hours, so 30 hours shows as
        // "30:00:00". From 100 hours up it splits days: 360000 s gives "4D 04:00:00".
        if (time < 100)
        {
            string strTime = time.ToString();
            if (strTime.Length == 1)
            {
                strTime = "0" + strTime;
            }

            this.SaleTimeText.text = strTime + ":" + strMinute + ":" + strSecond;
        }
        else
        {
            string strTime = (time % 24).ToString();
            if (strTime.Length == 1)
            {
                strTime = "0" + strTime;
            }

            time = time / 24;
            string strTimeDay = time.ToString() + "D ";
            this.SaleTimeText.text = strTimeDay + strTime + ":" + strMinute + ":" + strSecond;
        }
    }

    public void RemainTBoxTimeCal(int time)
    {
        // Same formatting as RemainLeagueTimeCal (days from 24 hours up). The text goes to the
        // lobby label, the treasure-map label and, when it exists, the TreasureOpenPopup label.
        string strSecond;
        int second = time % 60;
        strSecond = second.ToString();

        if (strSecond.Length == 1)
        {
            strSecond = "0" + strSecond;
        }
        time = time / 60;

        string strMinute;
        int minute = time % 60;
        strMinute = minute.ToString();
        if (strMinute.Length == 1)
        {
            strMinute = "0" + strMinute;
        }
        time = time / 60;

        if (time < 24)
        {
            string strTime = time.ToString();
            if (strTime.Length == 1)
            {
                strTime = "0" + strTime;
            }

            this.TboxTimeText.text = strTime + ":" + strMinute + ":" + strSecond;
            TboxUITimeText.text = strTime + ":" + strMinute + ":" + strSecond;
            if (PopupSingleton<TreasureOpenPopup>.Instance.timeText != null)
            {
                PopupSingleton<TreasureOpenPopup>.Instance.timeText.text = strTime + ":" + strMinute + ":" + strSecond;
            }
        }
        else
        {
            string strTime = (time % 24).ToString();
            if (strTime.Length == 1)
            {
                strTime = "0" + strTime;
            }
            time = time / 24;
            string strTimeDay = time.ToString() + "D ";
            this.TboxTimeText.text = strTimeDay + strTime + ":" + strMinute + ":" + strSecond;
            TboxUITimeText.text = strTimeDay + strTime + ":" + strMinute + ":" + strSecond;
            if (PopupSingleton<TreasureOpenPopup>.Instance.timeText != null)
            {
                PopupSingleton<TreasureOpenPopup>.Instance.timeText.text = strTimeDay + strTime + ":" + strMinute + ":" + strSecond;
            }
        }

        // The texts are blanked after being written, so below treasure_start_level both lobby
        // labels stay empty, while the popup label keeps the value just written.
        if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.treasure_start_level)
        {
            TboxTimeText.text = string.Empty;
            TboxUITimeText.text = string.Empty;
        }
    }

    public void LeagueTimeAndTextShow()
    {
        //초보 일 때 
        //텍스트 뿌려주기
        if (Singleton<NetworkManager>.Instance.userInfo.league_type == -1)
        {
            return;
        }
        else if (Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
        {
            repeatStop = false;

            timeText.gameObject.SetActive(false);
            clockFrame.SetActive(false);
            beginnerFrame.SetActive(true);
            contestOverFrame.SetActive(false);
        }
        else if (contestOverFlag == true)
        {
            contestOverFlag = false;

            timeText.gameObject.SetActive(false);
            clockFrame.SetActive(false);
            beginnerFrame.SetActive(false);
            contestOverFrame.SetActive(true);
            // When the league time runs out while a league popup is open: an inform popup (exit
            // result or full) is confirmed and the ranking closes after its tween. An open ranking
            // popup is closed at once. Both then start the reward check. In any other popup state
            // only the frame changes.
            if(POPUP_DEFINE.POPUP_STATE != 0)
            {
                if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.LeagueExitResult || POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.LeagueFull)
                {
                    PopupSingleton<LeagueInformPopup>.Instance.OKButton();
                    StartCoroutine(WaitQuestionPopupClose());
                }
                else if(POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.League)
                {
                    PopupSingleton<LeagueRankingPopup>.Instance.Close();
                    Singleton<NetworkManager>.Instance.CheckLeagueReward();
                }
            }
        }
        else
        {
            repeatStop = false;

            timeText.gameObject.SetActive(true);
            clockFrame.SetActive(true);
            beginnerFrame.SetActive(false);
            contestOverFrame.SetActive(false);
        }
    }

    IEnumerator WaitQuestionPopupClose()
    {
        while (true)
        {
            // Checks every 0.1 s until the inform popup's close tween has finished, so the ranking
            // popup is not closed while the inform popup is still animating.
            yield return new WaitForSeconds(0.1f);
            if (PopupSingleton<LeagueInformPopup>.Instance.isTween == false)
            {
                break;
            }
        }
        PopupSingleton<LeagueRankingPopup>.Instance.Close();
        Singleton<NetworkManager>.Instance.CheckLeagueReward();
    }

    #region Sing Event
    public void HeartAlphaInEffect(float toAlpha)
    {
        // A fade-in is skipped while the glow is already up, so repeated earn events do not
        // restart it. The Coin and Medal versions below work the same way with their own flags.
        if (showHeartAlpha) {
            return;
        }
        showHeartAlpha = true;
        AlphaInEffect(imgHeartAlpha, toAlpha);
    }

    public void HeartAlphaOutEffect()
    {
        // Each call restarts the waiting delay. With a wait time of 1 s and calls at 0 s and 0.5
        // s, the fade-out starts at 1.5 s. Only then is showHeartAlpha cleared, so a later earn
        // can fade in again.
        if (coroutineHeartOut != null)
        {
            StopCoroutine(coroutineHeartOut);
        }
        coroutineHeartOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, () =>
        {
            showHeartAlpha = false;
            AlphaOutEffect(imgHeartAlpha);
        }));
    }

    public void CoinAlphaInEffect(float toAlpha)
    {
        if (showCoinAlpha) {
            return;
        }
        showCoinAlpha = true;
        AlphaInEffect(imgCoinAlpha, toAlpha);
    }

    public void CoinAlphaOutEffect()
    {
        if (coroutineCoinOut != null)
        {
            StopCoroutine(coroutineCoinOut);
        }
        coroutineCoinOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, () =>
        {
            showCoinAlpha = false;
            AlphaOutEffect(imgCoinAlpha);
        }));
    }

    public void MedalAlphaInEffect(float toAlpha)
    {
        if (showMedalAlpha) {
            return;
        }
        showMedalAlpha = true;
        AlphaInEffect(imgMedalAlpha, toAlpha);
    }

    public void MedalAlphaOutEffect()
    {
        if (coroutineMedalOut != null)
        {
            StopCoroutine(coroutineMedalOut);
        }
        coroutineMedalOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, () =>
        {
            showMedalAlpha = false;
            AlphaOutEffect(imgMedalAlpha);
        }));
    }

    void AlphaInEffect(Image img, float toAlpha)
    {
        Color imgColor = img.color;
        // Alpha is forced to 0 before the object is activated, so the tween always starts from
        // fully transparent even if a fade-out was halfway through. Only the alpha of the image's
        // color changes.
        imgColor.a = 0f;
        img.color = imgColor;

        img.gameObject.SetActive(true);
        imgColor.a = toAlpha;
        img.DOColor(imgColor, Singleton<LocalDataManager>.Instance.var.EarnAlphaInTime);
    }

    void AlphaOutEffect(Image img)
    {
        Color imgColor = img.color;
        imgColor.a = 0f;
        // The image is deactivated only when the fade finishes, so it stays visible during the
        // fade.
        img.DOColor(imgColor, Singleton<LocalDataManager>.Instance.var.EarnAlphaOutTime).OnComplete(() =>
        {
            img.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 타임스케일 적용을 안받는 타이머
    /// </summary>
    /// <param name="time"></param>
    /// <param name="OnFinish"></param>
    /// <returns></returns>
    IEnumerator timer(float time, System.Action OnFinish)
    {
        // Adds Time.deltaTime after each frame. The check comes before the first yield, so a time
        // of 0 or less finishes in the same frame. A null OnFinish is allowed.
        float elapsedTime = 0;
        while (true)
        {
            if (elapsedTime >= time)
            {
                break;
            }
            yield return null;
            elapsedTime += Time.deltaTime;
        }

        if (OnFinish != null)
        {
            OnFinish();
        }
    }
    #endregion

    /// <summary>
    /// 미니맵 버튼
    /// </summary>
    public void OnMapShowButtonClick()
    {
        // The level block is (level - 1) / 15 + 1: levels 1-15 give 1 and level 16 gives 2. It is
        // sent as an app event before the map opens.
        int level_step = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(level_step.ToString(), string.Empty, string.Empty);
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        map.ShowMap(false);
    }

    /// <summary>
    /// 처음 하트에대한 로컬 동기화 진행
    /// </summary>
    private void SyncFirstZeroLifeLocalData()
    {
        // Whichever side is missing the first-zero-life flag gets it: server true and local false
        // sets local, local true and server false sets server. When both agree nothing happens.
        if (Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife()
            && Singleton<LocalDataManager>.Instance.GetFirstZeroLifeEarned() == false)
        {
            Singleton<LocalDataManager>.Instance.SetFirstZeroLifeEarned();
            return;
        }
        if (Singleton<LocalDataManager>.Instance.GetFirstZeroLifeEarned()
            && Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife() == false)
        {
            Singleton<NetworkManager>.Instance.SetEarnFreeLifeForFirstZeroLife();
            return;
        }
    }

    /// <summary>
    /// 처음 실패에대한 로컬 동기화 진행
    /// </summary>
    private void SyncFirstFailLocalData()
    {
        Debug.LogFormat("[ONCE_MOVE] Local :{0}  Server:{1}",
            Singleton<LocalDataManager>.Instance.GetFirstFreeMoveEarned(),
            Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail());

        // Same reconciliation for the first-fail free move flag. The server setter is called with
        // a null callback.
        if (Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail()
            && Singleton<LocalDataManager>.Instance.GetFirstFreeMoveEarned() == false)
        {
            Singleton<LocalDataManager>.Instance.SetFirstFreeMoveEarned();
            return;
        }
        if (Singleton<LocalDataManager>.Instance.GetFirstFreeMoveEarned()
            && Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail() == false)
        {
            Singleton<NetworkManager>.Instance.SetEarnFreeMoveForFirstFail(null);
            return;
        }
    }

    /// <summary>
    /// 조이스의 데일리 튜톨 기록이 되었는지 동기화 진행
    /// </summary>
    private void SyncJoyceDailyTutorialLocalData()
    {
        // The server flag is read once. Local 0 with the server flag set stores 1 locally, and
        // local 1 without it sets it on the server.
        bool bServerFlag = Singleton<NetworkManager>.Instance.IsShowJoyceDailyMissionTutorial();
        Debug.LogFormat("[JOYCE_DAILY] Local :{0}  Server:{1}",
            Singleton<LocalDataManager>.Instance.GetDailyTutorial(),
            bServerFlag);

        if (bServerFlag
            && Singleton<LocalDataManager>.Instance.GetDailyTutorial() == 0)
        {
            // 서버에서 튜톨을 받았고, 로컬에는 저장되어있지 않는다면
            // 로컬을 true 로 설정
            Singleton<LocalDataManager>.Instance.SetDailyTutorial();
            return;
        }

        // 서버에 튜톨이 받아져 있지 않고 로컬에 true 로 저장되어 있다면
        // 서버에도 본 상태로 강제로 설정해준다
        if (Singleton<LocalDataManager>.Instance.GetDailyTutorial() == 1)
        {
            if (!bServerFlag)
            {
                Singleton<NetworkManager>.Instance.SetShowJoyceDailyMissionTutorial();
            }
        }
    }

    public void SetCoinRVSetting()
    {
        // These four developer toggles only set their GameGlobalData flags to true; nothing here
        // clears them.
        GameGlobalData.isShowCoinRV = true;
    }

    public void SetLifeRVSetting()
    {
        GameGlobalData.isShowLifeRV = true;
    }

    public void SetItemRVSetting()
    {
        GameGlobalData.isShowItemRV = true;
    }

    public void SetInterstitialSetting()
    {
        GameGlobalData.isShowInterStitial = true;
    }

    /// <summary>
    /// Developer hook: zeroes the stored click flag and shows the fan page button again.
    /// </summary>
    public void ClickResetFanPage()
    {
        PlayerPrefs.SetInt("FanPageClickInfo", 0);
        FanPageButtonObject.SetActive(true);
    }

    public void ClictJoyceTurtle()
    {
        // Toggles the turtle buff. Turning it on adds 3600 to the current TurtleBuffTime, so the
        // time builds up across toggles. ClictUFO below assigns 3600 instead.
        if (Singleton<LifeManager>.Instance.isTurtleBuff == 0)
        {
            Singleton<LifeManager>.Instance.InitTurtleTick();
            Singleton<LifeManager>.Instance.isTurtleBuff = 1;
            Singleton<LifeManager>.Instance.TurtleBuffTime += 3600;
        }
        else
        {
            Singleton<LifeManager>.Instance.isTurtleBuff = 0;
        }
    }

    public void ClictUFO()
    {
        if (Singleton<LifeManager>.Instance.isUFOBuff == 0)
        {
            Singleton<LifeManager>.Instance.InitUFOTick();
            Singleton<LifeManager>.Instance.isUFOBuff = 1;
            Singleton<LifeManager>.Instance.UFOBuffTime = 3600;
        }
        else
        {
            Singleton<LifeManager>.Instance.isUFOBuff = 0;
        }
    }

    public void ClictAdTest1()
    {
    }

    public void ClictAdTest2()
    {
    }

    public void ClictAdTest3()
    {
    }

    public void ClictAdTest4()
    {
    }

    public void ClickCrossPromotion()
    {
        // Blocked while a stage move or popup tween is running. The popup is queued only when no
        // popup state is active (InHouse).
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }
        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.CrossPromotion);
        }
    }

    public void ClickTestTNT()
    {
        GameGlobalData.useTNT = true;
    }

    public void ClickTestboomerang()
    {
        GameGlobalData.useBoomerang = true;
    }

    public void ClickTestRocket()
    {
        GameGlobalData.useRocket = true;
    }

    public void ClickTestAD()
    {
        // Developer hook: shows an interstitial with an empty placement string and logs when it
        // finishes.
        AdManager.Instance.ShowInterstitial(string.Empty, () => {
            Debug.Log("Interstitial Finished");
        });
    }

    public void ClickTestVideo()
    {
        // The handler is attached before the ad starts, and RewardVideoResult detaches itself, so
        // each call handles one result.
        AdManager.Instance.OnAdResult += RewardVideoResult;
        AdManager.Instance.ShowAd();

    }

    void RewardVideoResult(bool result)
    {
        AdManager.Instance.OnAdResult -= RewardVideoResult;
        if (result == true)
        {
            Debug.Log("success ad");
        }
        else
        {
            Debug.Log("fail ad");
        }
    }

    public void testBuuton()
    {
        Debug.Log("cscdscaa");
    }


    public void minusLife()
    {
        Singleton<LifeManager>.Instance.DecreaseLife();
    }
    public void failneeew()
    {
        // Developer hook. recommed_retry_count feeds the start-item check in GameStart.
        GameGlobalData.recommed_retry_count++;
        GameGlobalData.lastFailedCount++;
    }

    public void RefreshQuestButton()
    {
        Singleton<NetworkManager>.Instance.TestQuestNetwork();
    }

    public void HeartButtonTest()
    {
        Singleton<LifeManager>.Instance.AddLifeMax();
    }

    public void pureButton()
    {
        // Developer reset: the request is sent with CehcekUser as its callback, which quits the
        // app three seconds later. PlayerPrefs.DeleteAll runs right away, before that callback.
        Singleton<LifeManager>.Instance.isPure = true;
        Singleton<NetworkManager>.Instance.SendMakePureUser(CehcekUser);
        PlayerPrefs.DeleteAll();
    }

    void CehcekUser()
    {
        StartCoroutine("StartQuit");
    }

    IEnumerator StartQuit()
    {
        yield return new WaitForSeconds(3.0f);
        Application.Quit();
    }

    public void ShowCheatList()
    {
        if (!CheatListObj.activeSelf)
        {
            CheatListObj.SetActive(true);
        }
        else
        {
            CheatListObj.SetActive(false);
        }
    }

    public void CloseAll()
    {
        // Hides the cheat panel and clears both cheat flags. Start reads those flags the next time
        // it runs.
        CheatGameObj.SetActive(false);
        GameGlobalData.isCheat = false;
        GameGlobalData.isRealServerCheat = false;
    }

    public void refreshButton(int idx)
    {
        // The blocker stays up until Start hides it again. The access token is sent only when
        // logged in, and an empty string otherwise.
        LoadingBlocker.SetActive(true);
        if (!Singleton<FacebookManager>.Instance.isFBLogin)
        {
            Singleton<NetworkManager>.Instance.SendGameInit(string.Empty, false, idx, null);
        }
        else
        {
            Singleton<NetworkManager>.Instance.SendGameInit(Singleton<FacebookManager>.Instance.fbAccessToken, false, idx, null);
        }
    }

    #region 팝업 테스트
    public void ShowPopupTest()
    {
        popupTestObj.SetActive(true);
    }

    public void ClickUnlockPopupTest(int idx)
    {
        // Indexes 1-4 each set one tool tutorial flag and queue UnlockedTool; other values do
        // nothing.
        if (idx == 1) {
            GameGlobalData.isPunchGunTutorial = true;
            POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
        } else if (idx == 2) {
            GameGlobalData.isSandShovelGunTutorial = true;
            POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
        } else if (idx == 3) {
            GameGlobalData.isCrossDartTutorial = true;
            POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
        } else if (idx == 4) {
            GameGlobalData.isNetGunTutorial = true;
            POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
        } 
    }

    public void TestClickStarterPack()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.StarterPack);
    }

    public void TestClickConnetionLost()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.ConnectionLost);
    }

    public void TestClickFacebookLogin()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.FBLogInPopup);
    }

    public void TestClickSuccessLogin()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.FBLogInFinish);
    }

    public void TestClickLevel()
    {
        GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
        POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
    }

    public void TestClickItemShop(int idx)
    {
        PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = idx;
        POPUP_DEFINE.Add(POPUP_DEFINE.LobbyItemShop);
    }

    public void TestClickLeagueStart()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.LeagueQuestionPopup);
    }

    public void TestClickLeagueReward()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.BeginnerLeagueBeforeStart);
    }

    public void TestClickLeagueInfo()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.LeagueInfo);
    }

    public void TestClickFreeLife()
    {
        // Queues popup id 26 as a raw number.
        POPUP_DEFINE.Add(26);
    }

    public void TestClickMessageAlert()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.MessageAlert);
    }

    public void TestClickReview()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.Review);
    }

    public void TestClickResetJoyce()
    {
        Singleton<LifeManager>.Instance.initTurtleBuff();
    }

    public void TestClickLoading(int idx)
    {
        
        // Puts the loading popup in test mode with the chosen index before showing it.
        PopupSingleton<LoadingPopup>.Instance.isTest = true;
        PopupSingleton<LoadingPopup>.Instance.testnum = idx;
        PopupSingleton<LoadingPopup>.Instance.ShowPopup(false, false, false);
    }

    public void ClosePopupTest()
    {
        popupTestObj.SetActive(false);
    }

    public void TestClickADRewardItem()
    {
        PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.ROCKET;
        POPUP_DEFINE.Add(POPUP_DEFINE.AdRewardPopup);
    }

    public void TestClickAdRewardHeart()
    {
        PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.HEART;
        POPUP_DEFINE.Add(POPUP_DEFINE.AdRewardPopup);
    }

    public void TestClickAdExhaust()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.NoAdPopup);
    }

    public void TestFBAD()
    {
        // Same one-shot handler pattern as ClickTestVideo.
        AdManager.Instance.OnAdResult += RewardVideoResult;
        AdManager.Instance.ShowAd();
    }
    #endregion

    public void ShowLifeShop()
    {
        // Blocked during stage moves and popup tweens. From the idle lobby the life shop opens
        // directly. From LevelInfo or LobbyItemShop that popup is closed and queued again behind
        // InfiniteLivePopup, so it comes back once the life shop closes. From CoinShop the coin
        // shop is closed and not queued again.
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
        {
            PopupSingleton<LifeShopPopup>.Instance.ShowPopup();
        }

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.LevelInfo && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<LevelInfoPopup>.Instance.IsTweening == false)
        {
            PopupSingleton<LevelInfoPopup>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
            POPUP_DEFINE.Add(POPUP_DEFINE.InfiniteLivePopup);
        }

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.CoinShop && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<PackageCoinShop>.Instance.isTween == false)
        {
            PopupSingleton<PackageCoinShop>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.InfiniteLivePopup);
        }

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.LobbyItemShop && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<LobbyItemShopPopup>.Instance.isTween == false)
        {
            PopupSingleton<LobbyItemShopPopup>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.LobbyItemShop);
            POPUP_DEFINE.Add(POPUP_DEFINE.InfiniteLivePopup);
        }
    }

    public void ShowOption()
    {
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }
        // In a dev build, the first option tap while the cheat panel is hidden reveals it,
        // collapses the cheat list and sets isCheat.
        if (Singleton<Version_TP>.Instance.isDevVersion && !CheatGameObj.activeSelf) {
            CheatGameObj.SetActive(true);
            CheatListObj.SetActive(false);
            GameGlobalData.isCheat = true;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse) {
            PopupSingleton<OptionPopup>.Instance.ShowPopup();
        }
    }

    public void ShowCoinShopPopup()
    {
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        // One payload is built up front, and FROM_WHERE is added by the branch matching the
        // current popup state. Each branch opens the coin shop, with isShowAll set for players who
        // have paid before (pay_count > 0).
        Dictionary<string, object> payload = new Dictionary<string, object>
        {
            {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
            {"LAST_EXAMINED_LEVEL", PopupSingleton<LevelInfoPopup>.Instance.GetCurrentLevel()},
            {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
            {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
        };

        GameGlobalData.CoinShopLocation = 0;

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
        {

            POPUP_DEFINE.Add(POPUP_DEFINE.CoinShop);

            if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            {
                PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
            }
            payload.Add("FROM_WHERE", "Topbar Click");
            PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
        }

        // Coming from LevelInfo, LobbyItemShop or GachaPopup, that popup is closed and queued
        // again behind CoinShop so it comes back after the shop. From the life shop it is not
        // queued again.
        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.LevelInfo && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<LevelInfoPopup>.Instance.IsTweening == false)
        {
            PopupSingleton<LevelInfoPopup>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
            POPUP_DEFINE.Add(POPUP_DEFINE.CoinShop);

            if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            {
                PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
            }
            payload.Add("FROM_WHERE", "Level Info Popup");
            PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
        }

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InfiniteLivePopup && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<LifeShopPopup>.Instance.isTween == false)
        {
            PopupSingleton<LifeShopPopup>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.CoinShop);
            if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            {
                PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
            }
            payload.Add("FROM_WHERE", "Life Popup");
            PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
        }

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.LobbyItemShop && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<LobbyItemShopPopup>.Instance.isTween == false)
        {
            PopupSingleton<LobbyItemShopPopup>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.LobbyItemShop);
            POPUP_DEFINE.Add(POPUP_DEFINE.CoinShop);
            if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            {
                PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
            }
            payload.Add("FROM_WHERE", "Lobby Item Shop Popup");
            PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
        }

        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.GachaPopup && GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<GachaPopup>.Instance.isTween == false)
        {
            // The gacha event's flag is true when a free gacha is ready (remaining time 0 or
            // less).
            if(Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            {
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-2. Coin Shop", 0, true);
            }
            else
            {
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-2. Coin Shop", 0, false);
            }
            PopupSingleton<GachaPopup>.Instance.Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.GachaPopup);
            POPUP_DEFINE.Add(POPUP_DEFINE.CoinShop);
            if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            {
                PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
            }
            payload.Add("FROM_WHERE", "Gacha Popup");
            PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
        }

        // If the state is still InHouse at the end, the same payload goes to the starter pack
        // popup and starter pack check 1 is requested.
        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
        {
            PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(payload);
            Singleton<NetworkManager>.Instance.CheckStarterPack(1);
        }
    }

    public void ShowMessage()
    {
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
        {
            PopupSingleton<MessagePopup>.Instance.ShowPopup();
        }
    }

    public void ShowRanking()
    {
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        // Offline, or a stored CAUID of "none", gives the connection-lost popup instead of the
        // ranking; both are only queued from the idle lobby.
        if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<LocalDataManager>.Instance.GetCAUID().Equals("none"))
        {
            if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.ConnectionLost);
            }
        }
        else
        {
            if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
            {
                PopupSingleton<RankingPopup>.Instance.ShowPopup();
            }
        }
    }

    public void ShowQuest()
    {
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        // Offline gives the connection-lost popup. Online from the idle lobby, an app event is
        // sent, questProcessBy is set to 3 and the quest popup opens.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.ConnectionLost);
            }
        }
        else
        {
            if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
            {
                Singleton<FacebookManager>.Instance.SendAppEventQuestIconClick();
                GameGlobalData.questProcessBy = 3;
                PopupSingleton<QuestPopup>.Instance.ShowPopup();
            }
        }
    }

    public void ShowAskLife()
    {
    }

    /// <summary>
    /// 게임 시작시 실행되는 부분
    /// </summary>
    public void GameStart(int level, bool isShowFBLogin = false, bool moveOnNextLevel = false)
    {
        // 종료된 오픈베타 종료 시점의 최대 레벨보다 높으면
        if (level > GameGlobalData.GameMaxLevel)
            return;

        //팝업 중이면 진입 불가
        if (StageManager.Instance.isPicMove || PopupSingleton<LevelInfoPopup>.Instance.IsTweening || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }

        // While the league inform popup is waiting for a rejoin, game start requests are ignored.
        if(PopupSingleton<LeagueInformPopup>.Instance.rejoinWaitStateflag)
        {
            return;
        }

        // Past the guards, the level is checked for hard-level status, the chosen level is stored
        // with its success flag reset, and then popups are queued only if nothing is displayed and
        // LevelInfo is not already queued.
        Singleton<HardLevelManager>.Instance.IsHardLevel(level);

        StageManager.Instance.moveNextLevelFlag = false;
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        GameGlobalData.NowPlayLevel = level;
        GameGlobalData.NowPlayLevelSuccess = false;
        if (!POPUP_DEFINE.IsDisplayed() && !POPUP_DEFINE.IsContain(POPUP_DEFINE.LevelInfo))
        {
            if (!moveOnNextLevel)
            {
                // The start-item offer is added after LevelInfo only at or above
                // start_item_use_level, with at least start_item_use_buy_count retries and exactly
                // one life left. For example, with thresholds 20 and 2, a level-25 player on the
                // second retry with one life gets both popups.
                if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level)
                {
                    if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count && Singleton<LifeManager>.Instance.life == 1)
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
                        POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo_StartItem);
                    }
                    else
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
                    }
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);
                }
            }
            else
            {
                // On the next-level path LevelInfo is queued first, followed by the level-end
                // popups: bunny quest, quests, share, one UnlockedTool per set tool flag, the
                // league popup chosen by leaguePopupNum, review, login, starter pack and
                // one-clear.
                POPUP_DEFINE.Add(POPUP_DEFINE.LevelInfo);

                ShowBunnyQuestPopup();
                CheckQuestPopup();
                CheckSharePopup();

                if (GameGlobalData.isPunchGunTutorial)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
                }
                if (GameGlobalData.isSandShovelGunTutorial)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
                }
                if (GameGlobalData.isCrossDartTutorial)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
                }
                if (GameGlobalData.isNetGunTutorial)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
                }
                if(GameGlobalData.isScissorsTutorial)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.UnlockedTool);
                }

                if (Singleton<StageManager>.Instance.leaguePopupNum != -1)
                {
                    // leaguePopupNum 0, 1 and 2 pick the background, info or ranking popup. The
                    // ranking case also requests fresh ranks. -1 and other values queue nothing.
                    switch (Singleton<StageManager>.Instance.leaguePopupNum)
                    {

                        case 0:
                            POPUP_DEFINE.Add(POPUP_DEFINE.League_Bg);
                            break;
                        case 1:
                            POPUP_DEFINE.Add(POPUP_DEFINE.LeagueInfo);
                            break;
                        case 2:
                            POPUP_DEFINE.Add(POPUP_DEFINE.League);
                            Singleton<NetworkManager>.Instance.RequestLeagueRank();
                            break;
                    }
                }
                Singleton<Lobby>.Instance.CheckReviewPopup();

                // The login popup is added only when the caller asks for it, it is the first app
                // event and the player is not logged in.
                if (isShowFBLogin && Singleton<FacebookManager>.Instance.isFirstAppEvent && !Singleton<FacebookManager>.Instance.isFBLogin) {
                    GameGlobalData.FBLoginAppEventString = "Long_Player_First";
                    POPUP_DEFINE.Add(POPUP_DEFINE.FBLogInPopup);
                }

                Dictionary<string, object> payload = new Dictionary<string, object>
                {
                    {"FROM_WHERE", "Game Start"},
                    {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                    {"LEVEL", GameGlobalData.NowPlayLevel},
                    {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                    {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life}
                };

                PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(payload);
                Singleton<NetworkManager>.Instance.CheckOneDayStarterPack();

                if(GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.stepUp.isStepUp && !GameUtils.IsUserReachedMaxLevel()) {
                    POPUP_DEFINE.Add(POPUP_DEFINE.OneClearPopup);
                }
            }
        }
    }

    public void CheckSharePopup(){
        // The share intro is shown once ever: only while the share reward can be claimed, only if
        // the intro was never shown, and only above share_function_popup_level. The shown flag is
        // saved before queuing.
        if (!Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward())
            return;

        if (Singleton<LocalDataManager>.Instance.IsEverShowShareIntroPopup())
            return;

        if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            Singleton<LocalDataManager>.Instance.SetEverShowShareIntroPopup();
            POPUP_DEFINE.Add(POPUP_DEFINE.SharePopup);
        }
    }

    #region League Button
    /// <summary>
    /// 리그 버튼 클릭
    /// </summary>
    public void LeagueButton()
    {
        // Every guard has to pass: a league exists, no ranking tween or league request is running,
        // the lobby is idle with an empty queue, and no stage move or popup tween is active.
        if (Singleton<NetworkManager>.Instance.noLeague == true)
        {
            return;
        }

        if (PopupSingleton<LeagueRankingPopup>.Instance.isTween == true)
        {
            return;
        }

        if (GameGlobalData.isLeagueNetworking)
        {
            return;
        }

        if (POPUP_DEFINE.POPUP_STATE != POPUP_DEFINE.InHouse)
        {
            return;
        }

        if(POPUP_DEFINE.IsEmpty() == false)
        {
            return;
        }

        if (StageManager.Instance.isPicMove)
        {
            return;
        }

        if (PopupSingleton<LevelInfoPopup>.Instance.IsTweening)
        {
            return;
        }

        if (PopupSingleton<BunnyQuestPopup>.Instance.isTween)
        {
            return;
        }

        //오프라인 일 경우
        if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<NetworkManager>.Instance.noLeague == true)
        {
            // Offline hides the league icon in NetworkManager and on the button, then shows the
            // connection-lost popup.
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            
            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
            POPUP_DEFINE.Add(POPUP_DEFINE.ConnectionLost);
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventLeagueIconClick();
        AppEventInfo.leagueFinished.IncreaseIconClickCount();
        // A finished beginner league or an expired ranked league goes to the reward check with the
        // loading animation shown, following the same rules as InitLeague.
        if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0
            && Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel()
            && Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
        {
            PlayerPrefs.DeleteKey("BeginnerLeagueEndLevel");
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, false);
            Singleton<NetworkManager>.Instance.CheckLeagueReward();
            return;
        }
        else if (Singleton<NetworkManager>.Instance.leagueEndTime != 0 && Singleton<Lobby>.Instance.remainTime <= 0 && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, false);
            Singleton<NetworkManager>.Instance.CheckLeagueReward();
        }
        else
        {
            // The NetworkManager gapTime is taken off the remaining time. With 600 s left and a
            // gap of 30, the result is 570, which allows a fetch. If the remaining time is not
            // larger than the gap, the current member list is shown without fetching.
            int GapTIme = (Singleton<Lobby>.Instance.remainTime - Singleton<NetworkManager>.Instance.gapTime);
            if ((Singleton<NetworkManager>.Instance.leagueMemberList.Count == 0 || Singleton<NetworkManager>.Instance.renewalRankData)
                && GapTIme > 0)
            {
                Singleton<NetworkManager>.Instance.renewalRankData = false;
                Singleton<NetworkManager>.Instance.leagueMemberList.Clear();
                Singleton<NetworkManager>.Instance.noLeague = false;

                Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(true);
                Singleton<NetworkManager>.Instance.showLeagueIcon = true;
                // isLeagueNetworking is set here, so the guard above ignores further taps while it
                // stays true.
                GameGlobalData.isLeagueNetworking = true;
                POPUP_DEFINE.Add(POPUP_DEFINE.League);
                Singleton<NetworkManager>.Instance.RequestLeagueRank();
                return;
            }

            // Cached ranks are shown with the rise highlight turned off.
            PopupSingleton<LeagueRankingPopup>.Instance.riseHighlight = false;
            POPUP_DEFINE.Add(POPUP_DEFINE.League);
            PopupSingleton<LeagueRankingPopup>.Instance.MemberSpawn();
        }
    }
    #endregion



    #region Challenge

    private void AwsChallengeOnStart()
    {
        goChallengeButton.SetActive(false);
        
        // Each filter passes only a true value, and First ends the stream after it. WhenAll emits
        // only after every source has completed, so First is what lets it fire once both infos
        // have initialized.
        var isInitChall = GameGlobalData.awsChallengeInfo.initalized.Where(isInit => { var ret = true; return isInit == ret; }).First().AsObservable();
        var isInitRemain = GameGlobalData.awsChallengeReamin.initalized.Where(isInit => { var ret = true; return isInit == ret; }).First().AsObservable();

        Observable.WhenAll(isInitChall, isInitRemain).Subscribe(_ =>
        {
            Singleton<LifeManager>.Instance.initAWSChallenge = true;
            SetupShowChallengePopup();
            SetupChallengeButton();
        });
    }

    private void SetupChallengeButton()
    {
        goChallengeButton.SetActive(true);
        // The countdown text follows non-negative remaining times and is disposed together with
        // the button object.
        GameGlobalData.awsChallengeInfo.remain_time
            .Where(sec => sec >= 0)
            .Subscribe(sec => txtChallengeReaminTime.text = GameUtils.SecToDHMS(sec))
            .AddTo(goChallengeButton);

        // timer 를 Dispose 시키기 위해 First 사용
        GameGlobalData.awsChallengeInfo.remain_time
            .Where(sec => sec < 0)
            .First()
            .Subscribe(sec =>
            {
                Singleton<LifeManager>.Instance.initAWSChallenge = false;
                goChallengeButton.SetActive(false);
            });
    }

    public void OnAWSChallengeClick()
    {
        // The inform popup is not queued a second time while it is already in the queue.
        if(GameGlobalData.awsChallengeInfo != null && !POPUP_DEFINE.IsContain(POPUP_DEFINE.AmazonChallengeInformPoup)) {
            POPUP_DEFINE.Add(POPUP_DEFINE.AmazonChallengeInformPoup);
        }
    }

    private void SetupShowChallengePopup()
    {
        // Queues popup id 79 when the info has not been shown yet and the challenge still has time
        // left.
        if (!GameGlobalData.isAlreadyShowAwsChallengeInfo && GameGlobalData.awsChallengeInfo.remain_time.Value > 0)
        {
            POPUP_DEFINE.Add(79);
        }
    }

    private bool IsAWSChallengeON()
    {
        return GameGlobalData.awsChallengeInfo.remain_time.Value > 0;
    }

    private void CheckAWSChallenge()
    {
        // Waits for the first initialized=true and then checks milestones only while the challenge
        // runs. New members are checked on level milestones first, then everyone on the treasure
        // milestone. Each return means at most one reward request per call. Levels count one
        // higher after a clear: with a goal value of 50, level 50 plus a clear counts as 51 and
        // qualifies.
        GameGlobalData.awsChallengeInfo.initalized
            .Where(isInit => { bool ret = true; return isInit == ret; })
            .First()
            .Subscribe(_ =>
            {
                if(IsAWSChallengeON() == false)
                    { return; }

                if(GameGlobalData.awsChallengeInfo.is_new_member == 1)
                {
                    int levelCheck = Singleton<NetworkManager>.Instance.userInfo.game_level;
                    if (GameGlobalData.isClearLevel)
                    {
                        levelCheck += 1;
                    }
                    if(GameGlobalData.awsChallengeInfo.is_reward_level30.Value != 1
                        && levelCheck > GameGlobalData.aws_levelClearGoal_50)
                    {
                        GameGlobalData.NeedToRewardPopup = true;
                        GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.level50);
                        return;
                    }
                    else if (GameGlobalData.awsChallengeInfo.is_reward_level100.Value != 1
                        && levelCheck > GameGlobalData.aws_levelClearGoal_150)
                    {
                        GameGlobalData.NeedToRewardPopup = true;
                        GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.level150);
                        return;
                    }
                }

                int tBoxLevelCheck = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;
                if (GameGlobalData.isClearLevelTbox)
                {
                    tBoxLevelCheck += 1;
                }
                if (GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value != 1
                    && tBoxLevelCheck > GameGlobalData.aws_treasureClearGoal_5)
                {
                    GameGlobalData.NeedToRewardPopup = true;
                    GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.treasure5);
                    return;
                }

            });
    }

    public void awsTest() {
        GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.level150);
    }
    private void GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE moment)
    {
        // For the moments checked here, the request is skipped when the matching is_reward flag is
        // already 1.
        if (moment == AWSChallenge.MOMENT_TYPE.level30
            && GameGlobalData.awsChallengeInfo.is_reward_level30.Value == 1)
        {
            return;
        } 
        else if(moment == AWSChallenge.MOMENT_TYPE.level150
            && GameGlobalData.awsChallengeInfo.is_reward_level100.Value == 1)
        {
            return;
        }
        else if (moment == AWSChallenge.MOMENT_TYPE.treasure5
             && GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value == 1)
        {
            return;
        }

        // A successful reward info request queues the reward popup. A failed one clears the
        // popup's Info.
        Singleton<NetworkManager>.Instance
            .ReqAmazonRewardInfo(moment)
            .Subscribe(result => { 
                if(result)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.AmazonChallengeRewardPopup);
                }
                else
                {
                    PopupSingleton<AwsChallengeRewardPopup>.Instance.Info = null;
                }
            });
    }

    #endregion
    private void CheckEventSale()
    {
        Debug.Log("EventSaleManager.Instance.IsEventOn" + Singleton<EventSaleManager>.Instance.IsEventOn());
        // The button follows the event state at lobby start. Listeners are attached only while the
        // event is on.
        uiSaleBtn.SetActive(Singleton<EventSaleManager>.Instance.IsEventOn());

        if (Singleton<EventSaleManager>.Instance.IsEventOn()) {
            Singleton<EventSaleManager>.Instance.AssignButtonImage(uiSaleBtn.SetBGImage);

            Singleton<EventSaleManager>.Instance.SubscribeRemainTimeChangeEvent(OnEventSaleRemainTimeChange);

            // The cleanup checks that EventSaleManager still exists, so it is skipped when that
            // manager is already gone at teardown.
            OnDestroyActions += () => 
            {
                if (Singleton<EventSaleManager>.Instance != null)
                {
                    Singleton<EventSaleManager>.Instance.UnsubscribeRemainTimeChangeEvent(OnEventSaleRemainTimeChange);
                    Singleton<EventSaleManager>.Instance.CancelAssignButtonImage(uiSaleBtn.SetBGImage);
                }
            };

            uiSaleBtn.Btn.onClick.AddListener(OnClickEventSaleButton);
        }
    }

    private void OnEventSaleRemainTimeChange(int remainTime)
    {
        // A negative remaining time hides the button; zero still shows a formatted time.
        if(remainTime < 0)
        {
            uiSaleBtn.SetActive(false);
        }
        else
        {
            uiSaleBtn.SetRemainTime(GameUtils.SecToDHMS(remainTime));
        }
    }

    private void OnClickEventSaleButton()
    {
        // The event is checked again at click time, and the lobby icon is recorded as the place
        // the sale was opened from.
        if (Singleton<EventSaleManager>.Instance.IsEventOn())
        {
            GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.LOBBY_ICON;
            POPUP_DEFINE.Add(POPUP_DEFINE.EventSale);
        }
    }

    #region 가차 
    public void SetActiveGachaTutorial(bool bActive)
    {
        // Showing the tutorial hides the popup blocker, sets the tutorial popup state and moves
        // the gacha button to the sibling slot right after the overlay. In a Unity UI, later
        // siblings draw on top, so the button sits above the overlay and can be tapped.
        if (bActive)
        {
            GachaTutorialObject.SetActive(bActive);
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.GachaTutorialPopup;
            prevGachaButtonSibilingIndex = gachaRect.GetSiblingIndex();
            gachaRect.SetSiblingIndex(GachaTutorialObject.transform.GetSiblingIndex() + 1);
        }
        else
        {
            GachaTutorialObject.SetActive(bActive);
            // Hiding puts the button back at the sibling index saved when the tutorial was shown.
            gachaRect.SetSiblingIndex(prevGachaButtonSibilingIndex);
        }
    }

    public bool IsActiveGachaTutorial
    {
        get { return GachaTutorialObject.activeSelf; }
    }

    private void CheckClosetStatus()
    {
        // Runs every frame from Update and keeps the closet badge in step with isNewCloseGet.
        if (GameGlobalData.isNewCloseGet)
        {
            if (!ClosetCompleteObject.activeSelf)
            {
                ClosetCompleteObject.SetActive(true);
            }
        }
        else
        {
            if (ClosetCompleteObject.activeSelf)
            {
                ClosetCompleteObject.SetActive(false);
            }
        }
    }

    public void CheckGachaTutorial()
    {
        // A pending tutorial (is_tutorial 1) queues the tutorial popup. Otherwise a ready free
        // gacha with gacha_popup_exposure 1 queues the gacha popup. isFirstSessionShowGachaPopup
        // is true only when the popup goes through the startup list.
        if (Singleton<NetworkManager>.Instance.is_tutorial == 1)
        {
            if (!GameGlobalData.isCheckedGameStartUpPopup)
            {
                GameGlobalData.isFirstSessionShowGachaPopup = true;
                FirstShowPopupList.Add(POPUP_DEFINE.GachaTutorialPopup);
            }
            else
            {
                GameGlobalData.isFirstSessionShowGachaPopup = false;
                POPUP_DEFINE.Add(POPUP_DEFINE.GachaTutorialPopup);
            }
        }
        else if (GameGlobalData.gacha_popup_exposure == 1 && Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            if (!GameGlobalData.isCheckedGameStartUpPopup)
            {
                GameGlobalData.isFirstSessionShowGachaPopup = true;
                FirstShowPopupList.Add(POPUP_DEFINE.GachaPopup);
            }
            else
            {
                GameGlobalData.isFirstSessionShowGachaPopup = false;
                POPUP_DEFINE.Add(POPUP_DEFINE.GachaPopup);
            }
        }
    }

    private void CheckGachaStatus()
    {
        // The gacha button stays hidden until the gacha status request has succeeded and the
        // welcome-back 7-day response has arrived.
        if (!GameGlobalData.isSuccessGachaNetwork
            || !GameGlobalData.isResonseWelcomebackOver7days)
        {
            if (gachaRect.gameObject.activeSelf)
            {
                gachaRect.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!gachaRect.gameObject.activeSelf)
            {
                gachaRect.gameObject.SetActive(true);
            }

            // A ready free gacha (remaining time 0 or less) shows the complete badge and its
            // animation and hides the normal animation; otherwise the reverse.
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            {
                if (!GachaCompleteObject.activeSelf) {
                    GachaCompleteObject.SetActive(true);
                }
                if (!GachaCompleteAni.activeSelf) {
                    GachaCompleteAni.SetActive(true);
                }
                if (GachaNormalAni.activeSelf) {
                    GachaNormalAni.SetActive(false);
                }
            }
            else
            {
                if (GachaCompleteObject.activeSelf) {
                    GachaCompleteObject.SetActive(false);
                }
                if (GachaCompleteAni.activeSelf) {
                    GachaCompleteAni.SetActive(false);
                }
                if (!GachaNormalAni.activeSelf) {
                    GachaNormalAni.SetActive(true);
                }
            }
        }
    }

    public void ClickGachButton()
    {
        // During the tutorial the state goes back to InHouse and the gacha popup goes to the head
        // of the queue, so Update opens it on the next frame.
        if(POPUP_DEFINE.GetNowPopupState() == POPUP_DEFINE.GachaTutorialPopup)
        {
            POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.InHouse;
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.GachaPopup);
        }
        else
        {
            GameGlobalData.isFirstSessionShowGachaPopup = false;
            POPUP_DEFINE.Add(POPUP_DEFINE.GachaPopup);
        }
    }

    public void ClickCostumeButton()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.ClosetPopup);
    }
    #endregion

    #region 어서오세요
    private void CheckWelcomebackEvent()
    {
        // Checked once per run (checkWelcomeback) and only when the welcome-back data has time
        // left and a positive sid.
        if (Singleton<NetworkManager>.Instance.welcomeback != null && !GameGlobalData.checkWelcomeback)
        {
            GameGlobalData.checkWelcomeback = true;
            if((Singleton<NetworkManager>.Instance.welcomeback.remain_time > 0) &&
                (Singleton<NetworkManager>.Instance.welcomeback.sid > 0)) {
                int isFirst = 0;

                GameGlobalData.isCheckedGameStartUpPopup = isFirst != 0;
                
                if(isFirst != 0)
                {
                    FirstShowPopupList.Add(POPUP_DEFINE.WelcomebackPopup);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.WelcomebackPopup);
                }

            }
        }
    }

    private void CheckWelcomeBackOver7Days()
    {
        // Requested once per run. The counter is raised before the request so showAutoLevelPopup
        // waits for the answer.
        if (GameGlobalData.isRequestWelcomebackOver7days)
        {
            return;
        }

        waitForCompleteCount++;
        Singleton<NetworkManager>.Instance.GetWelcomebackOver7daysInfo(OnGetWelcomebackOver7DaysInfo, FailGetWelcombackOver7DaysInfo);
    }

    private void OnGetWelcomebackOver7DaysInfo()
    {
        // On success the matching 7-day popup goes straight into FirstShowPopupList: the
        // already-received variant when no reward can be taken, the reward variant otherwise. This
        // happens before isCompleteWelcomeBackNetwork is set, so the startup sequence, which waits
        // for that flag, always finds the id.
        waitForCompleteCount--;
        GameGlobalData.isRequestWelcomebackOver7days = true;
        if (Singleton<NetworkManager>.Instance.IsWelcomebackOver7DaysUser())
        {
            if(!Singleton<NetworkManager>.Instance.CanReceiveOver7DaysReward())
            {
                FirstShowPopupList.Add(POPUP_DEFINE.Over7daysAlreadyReceiveReward);
            }
            else
            {
                FirstShowPopupList.Add(POPUP_DEFINE.Over7daysWelcomebackPopup);
            }
        }
        // isResonseWelcomebackOver7days lets CheckGachaStatus show the gacha button, and
        // isCompleteWelcomeBackNetwork releases the startup sequence.
        GameGlobalData.isResonseWelcomebackOver7days = true;
        GameGlobalData.isCompleteWelcomeBackNetwork = true;
    }

    private void FailGetWelcombackOver7DaysInfo()
    {
        // Only the completion flag is set, so the startup sequence can go on;
        // isResonseWelcomebackOver7days keeps its current value.
        GameGlobalData.isCompleteWelcomeBackNetwork = true;
    }
    #endregion

    #region FanPage
    private void CheckFanPage()
    {
        // Hidden first, then shown only when online, at or above fanPageButtonLevel and never
        // clicked before, with an app event for the showing.
        FanPageButtonObject.SetActive(false);

        if (Application.internetReachability != NetworkReachability.NotReachable
            && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.fanPageButtonLevel
            && Singleton<LocalDataManager>.Instance.GetFanPageClickInfo() == 0)
        {
            Singleton<FacebookManager>.Instance.FanPageAppEvent("0. Lobby Opened Like Button Actived");
            FanPageButtonObject.SetActive(true);
        }
    }

    public void OnClickFanPageButton()
    {
        Singleton<FacebookManager>.Instance.FanPageAppEvent("1. Like Button Click");
        // The click is stored before the page opens, so the button does not come back on later
        // lobby entries.
        Singleton<LocalDataManager>.Instance.SetFanPageClickInfo();
        FanPageButtonObject.SetActive(false);
        Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
    }
    #endregion

    #region Notice

    private void InitNotice()
    {
        uiNotice.gameObject.SetActive(false);

        // The notice button opens the notice popup only from the idle lobby.
        uiNotice.BtnNotice.OnClickAsObservable().Subscribe(_ => {
            if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.InHouse)
            {
                PopupSingleton<NoticePopup>.Instance.ShowPopup();

            }
        });

        // subscribe on Notice init
        GameGlobalData.noticeInfo.initalized
            .Where(a => a).First()
            .Subscribe(_ =>
            {
                GameGlobalData.noticeInfo.noticeExist.Subscribe(isExist =>
                {
                    uiNotice.SetActiveButton(isExist);
                });
            });
    }

    private void CheckNotice()
    {
        // A forced notice is queued at lobby start when notices exist.
        if(GameGlobalData.noticeInfo.noticeExist.Value &&
            GameGlobalData.noticeInfo.IsForceNoticeExist())
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.NewNoticePopup);
        }
    }

    #endregion

    #region One Clear

    private void InitOneClear()
    {
        // The one-clear button starts hidden and gets its lock state from IsLocked at init time.
        // It is shown once the info initializes, and only while the event is on.
        uiOneTry.gameObject.SetActive(false);

        uiOneTry.BtnOneClear.OnClickAsObservable().Subscribe(_ => {
            POPUP_DEFINE.Add(POPUP_DEFINE.OneClearPopup);
        });

        SetOncClearButtonLock(GameGlobalData.oneClearInfo.IsLocked());

        GameGlobalData.oneClearInfo.initalized
            .Where(a => a).First()
            .Subscribe(_ => {
                if(uiOneTry != null) {
                    uiOneTry.gameObject.SetActive(GameGlobalData.oneClearInfo.IsEventOn());
                }

                if (GameGlobalData.oneClearInfo.IsEventOn())
                {
                    // The finish handler is added only while the event is on, and its removal goes
                    // into OnDestroyActions so it is removed when the lobby is destroyed.
                    GameGlobalData.oneClearInfo.OnEventFinish += OnOneClearEventFinished;
                    OnDestroyActions += () => {
                        GameGlobalData.oneClearInfo.OnEventFinish -= OnOneClearEventFinished;
                    };
                }

                // `this != null` uses Unity's destroyed-object check, so a lobby destroyed before
                // the info arrives skips the bindings. The bindings are disposed together with the
                // lobby's GameObject.
                if (this != null) {
                    GameGlobalData.oneClearInfo.remainTime.Subscribe(sec => {
                        if (uiOneTry != null) {
                            uiOneTry.SetRemainTime(sec);
                        }
                    }).AddTo(gameObject);
                    GameGlobalData.oneClearInfo.startLevel.Subscribe(lv => {
                        if (uiOneTry != null) {
                            uiOneTry.SetUnlockLevelText(lv);
                        }
                    }).AddTo(gameObject);
                }
            });
    }

    private void OnOneClearEventFinished()
    {
        // Hides the one-clear button when the event ends, checking first that the component and
        // its object still exist.
        if (uiOneTry != null && uiOneTry.gameObject != null)
        {
            uiOneTry.gameObject.SetActive(false);
        }
    }

    private void SetOncClearButtonLock(bool bLocked)
    {
        // Locked means non-interactable with the lock icon and unlock-level text shown, the
        // countdown hidden and the hat at half alpha. Unlocked is the reverse, with a fully opaque
        // hat.
        uiOneTry.BtnOneClear.interactable = !bLocked;

        uiOneTry.SetActiveLockIcon(bLocked);
        uiOneTry.SetActiveUnlockText(bLocked);
        uiOneTry.SetActiveRemainText(!bLocked);

        if (bLocked) {
            uiOneTry.SetHatColor(new Color(1f, 1f, 1f, 0.5f));
        } else {
            uiOneTry.SetHatColor(Color.white);
        }
    }

    #endregion

    private void InitOptimoveTargeting()
    {
        // The manager is cached on first use. The popup is shown at most once per session and not
        // at all if it was already shown; the session flag is set before ShowPopup.
        if (optiManager == null)
        { optiManager = Singleton<MetaContentsManager>.Instance.optimoveManager; }

        if (optiManager == null)
        { return; }

        if (optiManager.IsPopupShowed())
        { return; }

        if (optiManager.IsPopupShowedOnSessionStart)
        { return; }

        optiManager.SetPopupShowedOnSessionStart();

        optiManager.ShowPopup();
    }

    private void PushLastPopup(ref List<int> listOrderTable, int popupID)
    {
        // Only ids already in listOrderTable are pushed, so a family of ids can be listed without
        // each one having been collected.
        if (listOrderTable.Contains(popupID))
        {
            POPUP_DEFINE.PushLast(popupID);
        }
    }

    /// <summary>
    /// 게임 시작 후 넘어오는 팝업들의 순서를 정하는 코드
    /// </summary>
    public void StartLevelEndPopupSequence()
    {
        // Runs the reordering right away when Start has finished and no league reward check is
        // pending; otherwise a coroutine waits for both. Either way the popup hold is released
        // only after the reordering.
        if (CanProceedEndPopupSequence()) {
            OrderingLevelEndPopups();
            waitUpdatePopups = false;
        } else {
            StartCoroutine(WaitForLobbyStartComplete(() => {
                OrderingLevelEndPopups();
                waitUpdatePopups = false;
            }));
        }
    }

    private bool CanProceedEndPopupSequence()
    {
        // LobbyStartComplete is read through the singleton instance. A pending league reward check
        // (CheckingLeagueReward) also holds the sequence.
        if (!Singleton<Lobby>.Instance.LobbyStartComplete) {
            return false;
        }
        if (GameGlobalData.CheckingLeagueReward) {
            return false;
        }

        return true;
    }

    private IEnumerator WaitForLobbyStartComplete(System.Action OnCompleted)
    {
        // The condition is checked before the first yield, so if it already holds the callback
        // runs in the same frame.
        while (!CanProceedEndPopupSequence()) {
            yield return null;
        }
        OnCompleted();
    }

    private void OrderingLevelEndPopups() {
        // Nothing is reordered unless a level was played, the startup sequence has already run and
        // the lobby is not on the treasure map.
        if (!GameGlobalData.isPlayerEverPlayLevel) {
            Debug.Log("[Popup] LevelEnd - Never play levels... ");
            return;
        }

        if (!GameGlobalData.isCheckedGameStartUpPopup) {
            Debug.Log("[Popup] LevelEnd - Not finish StartUp Popups... ");
            return;
        }

        if (GameGlobalData.isTreasureMap) {
            // 보물상자에서는, 넘어오는 팝업이 없다.
            return;
        }

        Debug.Log("Before");
        POPUP_DEFINE.Print();
        // listLevelEndPopupIDs is walked from its last entry to its first, calling MoveLast for
        // each listed id; for a list [A, B], B is moved and then A. Ids with no case below are
        // skipped.
        for (int i = GameGlobalData.listLevelEndPopupIDs.Count - 1; i >= 0; i--) {
            int id = GameGlobalData.listLevelEndPopupIDs[i];
            switch (id) {
                case POPUP_DEFINE.Review:
                    // The review check runs first, so a Review popup that became due is in the
                    // queue before it is moved.
                    CheckReviewPopup();
                    POPUP_DEFINE.MoveLast(id);
                    break;
                case POPUP_DEFINE.LeagueQuestionPopup: {
                            // LeagueQuestionPopup stands for the whole league family, which is
                            // moved in this fixed order.
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.League);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.LeagueInfo);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.ServerConnectPopup);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.League_Reward);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.League_Bg);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.BeginnerLeagueBeforeStart);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.LeagueQuestionPopup);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.LeagueFull);
                            POPUP_DEFINE.MoveLast(POPUP_DEFINE.LeagueExitResult);
                        }
                        break;
                case POPUP_DEFINE.UnlockedTool:
                case POPUP_DEFINE.Quest:
                case POPUP_DEFINE.StarterPack:
                case POPUP_DEFINE.LevelInfo_StartItem:
                case POPUP_DEFINE.PopupInformation.TreasureBoxStart:
                case POPUP_DEFINE.OneClearPopup:
                case POPUP_DEFINE.GachaTutorialPopup:
                case POPUP_DEFINE.SharePopup:
                case 87:
                case 89:
                    POPUP_DEFINE.MoveLast(id);
                    break;
            }
        }
        Debug.Log("After");
        POPUP_DEFINE.Print();
    }

    /// <summary>
    /// 게임 시작시 설정되어있는 훅 팝업리스트를 진행시킴
    /// </summary>
    private void CheckStartUpPopupList()
    {
        // Runs every frame until the startup sequence has fired, then returns at once.
        if (GameGlobalData.isCheckedGameStartUpPopup) {
            return;
        }
        if (IsReadyForStartUpPopupSequence()) {
            // The flag is set before ordering, so every later check adds to the queue directly
            // instead of to FirstShowPopupList. Stage scrolling is turned back on and isPicMove
            // cleared here, which also lifts the isPicMove guards on the lobby buttons.
            GameGlobalData.isCheckedGameStartUpPopup = true;
            StageManager.Instance.isPicMove = false;
            StageManager.Instance.stageScroll.enabled = true;
            OrderingStartUpPopups();
        }
    }

    private bool IsReadyForStartUpPopupSequence()
    {
        // The startup sequence waits until the gacha, league and welcome-back network work has
        // each set its completion flag.
        if (!GameGlobalData.isCompleteGachaNetwork) {
            return false;
        }
        if (!GameGlobalData.isCompleteLeagueNetwork) {
            return false;
        }
        if (!GameGlobalData.isCompleteWelcomeBackNetwork) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 로비 팝업상태는 제일 먼저 진입하는 팝업이 없으면 다음 팝업으로 이동하게함
    /// 그래서 큐처럼 차례대로 스택에 저장만해두고 하나씩 띄우는 집을 보완하기 위하여 새로 만들엇다
    /// </summary>
    private void OrderingStartUpPopups() {
        // On the treasure map the collected ids are dropped, and the LevelInfo entry also checks
        // the treasure map, so nothing is pushed there. After a level clear the method returns
        // before pushing anything.
        if (GameGlobalData.isTreasureMap) {
            // 보물상자로 진입할때는 스타트업 팝업 리스트를 시작하기 전에 초기화해줌.
            FirstShowPopupList.Clear();
        }

        if (GameGlobalData.isClearLevel){
            return;
        }

        // listGameStartUpPopupIDs is walked from its last entry to its first. LevelInfo is pushed
        // whenever the level still exists, whether or not it was collected. Grouped entries push
        // each collected member of their family, and other ids are pushed only if collected.
        // Collected ids missing from listGameStartUpPopupIDs are never pushed.
        for (int i= GameGlobalData.listGameStartUpPopupIDs.Count -1; i >= 0 ; i--)
        {
            if(GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.LevelInfo)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.GameMaxLevel && !GameGlobalData.isTreasureMap)
                {
                    GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                    POPUP_DEFINE.PushLast(POPUP_DEFINE.LevelInfo);
                }
            }
            else if(GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.WelcomebackPopup)
            {
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.WelcomebackPopup);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.Over7daysWelcomebackPopup);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.Over7daysAlreadyReceiveReward);
            }
            else if(GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.LeagueQuestionPopup)
            {
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.League);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.LeagueInfo);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.ServerConnectPopup);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.League_Reward);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.League_Bg);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.BeginnerLeagueBeforeStart);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.LeagueQuestionPopup);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.LeagueFull);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.LeagueExitResult);
            }
            else if(GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.XmasTutorial)
            {
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.XmasTutorial);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.Xmas_Event_Tutorial);
            }
            else if(GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.EventSaleStarterPack)
            {
                // This family includes the raw ids 86 and 87, pushed before EventSaleStarterPack
                // when collected.
                PushLastPopup(ref FirstShowPopupList, 86);
                PushLastPopup(ref FirstShowPopupList, 87);
                PushLastPopup(ref FirstShowPopupList, POPUP_DEFINE.EventSaleStarterPack);
            }
            else if (FirstShowPopupList.IndexOf(GameGlobalData.listGameStartUpPopupIDs[i]) != -1)
            {
                POPUP_DEFINE.PushLast(GameGlobalData.listGameStartUpPopupIDs[i]);
            }
        }
    }
}
