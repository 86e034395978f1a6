/*
 * Runs the lobby's capsule-machine (gacha) popup. It opens and closes the popup with a tween,
 * chooses which draw buttons to show from counters held by NetworkManager, and asks NetworkManager
 * to run a free draw or a coin draw. It then animates the returned rewards as one capsule or three
 * capsules that the player taps open. The isTween flag is a busy lock shared by nearly every
 * handler: it is set before a tween or network request and cleared by the completion callbacks, so
 * input in between is ignored. InitRewardPage applies each reward's timed buff to LifeManager and
 * records a ball image type in ballImageIdxList at the same index as myGachaRewardList, which the
 * open coroutines later read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;

public class GachaPopup : PopupSingleton<GachaPopup>
{
    /// <summary>
    /// Each value is an index into ImageManager's GachaBallUpImage and GachaBallDownImage arrays;
    /// CARD_S (2) also switches on the first child of the idle ball images.
    /// </summary>
    public enum BallImageType
    {
        ITEM = 0,
        CARD_B_A = 1,
        CARD_S = 2
    }

    /// <summary>
    /// Root object whose active state marks the popup as open; Update only ticks the free-draw
    /// timer while it is active.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    public GameObject InfoObject;
    /// <summary>
    /// Container for the reward page; a successful draw shows it, and InitPopup hides it again.
    /// </summary>
    public GameObject RewradObject;

    /// <summary>
    /// Busy lock: while true, the public handlers return at once; tween callbacks, FailGacha,
    /// CloseInfo and InitResultReward clear it.
    /// </summary>
    public bool isTween;
    /// <summary>
    /// InitPopup fills at most three of these with preview icons for rewards of machine_type 1.
    /// </summary>
    public Image[] freeItemImage;
    /// <summary>
    /// InitPopup fills at most six of these (indices 0 to 5) with preview icons for rewards of
    /// machine_type 2.
    /// </summary>
    public Image[] coinItemImage;
    public Text CoinText;
    public GameObject FreeButtonObject;
    public GameObject FreeTimeObject;

    /// <summary>
    /// InitPopup shows exactly one of these three main buttons: sale, free-after-N-paid, or plain
    /// coin.
    /// </summary>
    public GameObject MainCoinButtonObject;
    public GameObject MainFreeButtonObject;
    public GameObject MainSaleButtonObject;
    public Text MainoriginCoinText;
    public Text MainSalecoinText;
    public Text MainsaleRateText;

    public Text FreeTimeText;

    public GameObject BlueRewardAniObject;
    public GameObject GoldRewardAniObject;

    [Header("가챠 결과 UI")]
    public GameObject RewardResultObject;
    public GameObject goBtnPlay;
    public GameObject goBtnPremium;
    public GameObject OneRewardObject;
    public GameObject ThreeRewardObject;
    public Image NormalOpenAniBallUpImage;
    public Image NormalOpenAniBallDownImage;
    /// <summary>
    /// The gold arrays are indexed 0 to 2, one entry per capsule, in the same order as
    /// myGachaRewardList and goldIdlePosX/Y.
    /// </summary>
    public Image[] GoldOpenAniBallUpImage;
    public Image[] GoldOpenAniBallDownImage;

    public Image NormalIdleBallUpImage;
    public Image NormalIdleBallDownImage;
    public Image[] GoldIdleBallUpImage;
    public Image[] GoldIdleBallDownImage;

    public GameObject NormalIdleBallObject;
    public GameObject[] GoldIdleBallObject;
    public GameObject TouchTextObject;
    /// <summary>
    /// Set with isGachaTutorial when the lobby reports the gacha tutorial; it makes TweenComp open
    /// the info panel and CloseInfo show TutorialObject.
    /// </summary>
    private bool isTutorial = false;
    public GameObject TutorialObject;
    /// <summary>
    /// Drives the result-screen hint: InitResultReward shows TutorialObject_1 while it is true, and
    /// ClickTutorialButtonForLastTutorial clears it.
    /// </summary>
    public bool isGachaTutorial = false;
    public GameObject TutorialObject_1;
    public GameObject TutorialObject_2;
    /// <summary>
    /// Pooled open effects, one per gold capsule; InitRewardPage despawns them before a new
    /// three-ball page.
    /// </summary>
    private Transform[] goldTr = new Transform[3];

    /// <summary>
    /// Set only by InitFreePremiumGachaPage and cleared by ShowPopup; while true, the play, premium
    /// and retry buttons stay hidden, and closing the reward page closes the whole popup.
    /// </summary>
    private bool isFreePremiumGacha = false;

    /// <summary>
    /// Price checked against the coin balance; InitPopup and SetButton overwrite it with the
    /// regular or sale price from GameGlobalData.
    /// </summary>
    private int coinPrice = 42;

    //AppEvent
    private int originCoin;
    /// <summary>
    /// Balance read after a paid draw; originCoin minus this value is the amount spent that the
    /// analytics event reports.
    /// </summary>
    private int afterCoint;
    /// <summary>
    /// Set by OnClickCoinButton only, so the "2-3. Coin Gacha" event fires once per main-page coin
    /// click and not for retries started from the result screen.
    /// </summary>
    private bool isSendAppevent;

    /// <summary>
    /// Anchored positions of the three capsule open effects: (0, 182) top centre, (-145, -128)
    /// bottom left, (145, -128) bottom right.
    /// </summary>
    private int[] goldIdlePosX = new int[3] { 0, -145, 145 };
    private int[] goldIdlePosY = new int[3] { 182, -128, -128 };

    /// <summary>
    /// Created on first use and cleared on each reward page; holds one BallImageType value per
    /// received reward.
    /// </summary>
    private List<int> ballImageIdxList;
    private bool isDuplicate = false;
    private int nextCardCount = 0;
    private int dupleCardIndex = 0;
    /// <summary>
    /// One flag per capsule, so each capsule opens only once; the single-ball page reuses
    /// isClickCapsule1.
    /// </summary>
    private bool isClickCapsule1 = false;
    private bool isClickCapsule2 = false;
    private bool isClickCapsule3 = false;
    /// <summary>
    /// Number of capsules opened on the current page; ShowGoldCapsuleOpenAni shows the result at 3,
    /// ShowNormalCapsuleOpenAni at 1.
    /// </summary>
    private int clickCapsuleCount;

    /// <summary>
    /// Effects spawned by SpawnBackgroundIdleFX; InitRewardPage returns them all to the pool.
    /// </summary>
    private List<Transform> listBackgroundIdle = new List<Transform>();

    /// <summary>
    /// Open effect of the single capsule; it is kept so the next single-ball page can despawn it.
    /// </summary>
    private Transform normalTr = null;

    public GameObject saleCoinObject;
    public Text originCoinText;
    public Text coinText;
    public Text saleRateText;
    public Text ExplaneCoinText;
    public GameObject FreeResultButtonObject;
    public GameObject NormalResultButtonObject;

    /// <summary>
    /// Ignored while a tween or request is running. InitPopup runs before the show tween so the
    /// buttons are already correct when the popup appears, and the tween calls TweenComp when it
    /// finishes.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        // freeGachaRemaintime of 0 or less means the free draw is ready; the boolean on every
        // analytics event in this class reports that state.
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1, true);
        else
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1, false);

        GameUtils.ShowPopupBlocker(true);
        isFreePremiumGacha = false;
        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.Define.GACHA_POPUP;

        // Raises the lobby's top UI depth to 6 while the main page is showing; handlers that start
        // a draw or a tutorial step lower it to 1.
        Singleton<Lobby>.Instance.SetTopUIDepth(6);
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
        isTutorial = false;
        isGachaTutorial = false;
        // The lobby's tutorial flag is consumed here, so the tutorial runs only on this opening.
        if (Singleton<Lobby>.Instance.IsActiveGachaTutorial == true)
        {
            Singleton<Lobby>.Instance.SetActiveGachaTutorial(false);
            isTutorial = true;
            isGachaTutorial = true;
        }


        // All hints start hidden: CloseInfo later shows TutorialObject, and InitResultReward shows
        // TutorialObject_1.
        TutorialObject.SetActive(false);
        TutorialObject_1.SetActive(false);
        TutorialObject_2.SetActive(false);
        GameGlobalData.isShowCostumeTutorial = false;
    }

    /// <summary>
    /// Releases the busy lock once the show tween ends; in the tutorial it opens the info panel at
    /// once, which locks input again until CloseInfo.
    /// </summary>
    public void TweenComp()
    {
        isTween = false;
        if(isTutorial)
        {
            ShowInfoAnimation();
        }

    }

    /// <summary>
    /// isTween stays true through the close tween, until TweenCompClose clears it.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Restores the lobby state; the blocker is removed only when POPUP_DEFINE is empty, so a popup
    /// added after Close keeps the screen blocked.
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;

        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.Define.NONE;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        if (POPUP_DEFINE.IsEmpty())
            GameUtils.ShowPopupBlocker(false);
    }

    /// <summary>
    /// The lock is not released on success here: it stays set through the capsule animation until
    /// InitResultReward clears it, or until FailGacha clears it on error.
    /// </summary>
    public void OnClickFreeButton()
    {
        if (isTween)
            return;

        isTween = true;
        // Free draw at cost 0, with SuccessFreeGacha and FailGacha passed as the success and
        // failure callbacks.
        Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.FREE_GACHA, 0, SuccessFreeGacha, FailGacha);
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        TutorialObject.SetActive(false);

        isTutorial = false;
    }

    /// <summary>
    /// InitPopup rebuilds the main buttons from the updated counters but also hides RewradObject,
    /// so the reward page is re-shown right after it; index 0 selects the single-capsule page.
    /// </summary>
    void SuccessFreeGacha()
    {
        Singleton<LocalDataManager>.Instance.SetFreeGachaCount();
        Singleton<FacebookManager>.Instance.SendAppEventGachaRewardFree(Singleton<NetworkManager>.Instance.myGachaRewardList);

        InitPopup();
        RewradObject.SetActive(true);
        InitRewardPage(0);

        if(Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-2. Free Gacha", 0, true);
        else
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-2. Free Gacha", 0, false);
    }

    /// <summary>
    /// Clears the lock first, because Close returns early while isTween is set. Close then runs,
    /// and the gacha popup and the network error popup are added to POPUP_DEFINE in that order.
    /// </summary>
    void FailGacha()
    {
        isTween = false;
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        Close();
        POPUP_DEFINE.Add(POPUP_DEFINE.Define.GACHA_POPUP);
        POPUP_DEFINE.Add(POPUP_DEFINE.Define.NETWORK_ERROR_POPUP);
    }

    /// <summary>
    /// Clicks are ignored while busy. isCoinGatch is true when the main free button is showing, and
    /// that case requests a paid draw at cost 0. Otherwise the balance is checked against
    /// coinPrice, which may be the sale price. With too few coins, the popup closes and the shop is
    /// queued with shop location 6. isSendAppevent is set on every path, including the shop
    /// redirect.
    /// </summary>
    public void OnClickCoinButton()
    {
        if (isTween)
            return;

        Singleton<Lobby>.Instance.SetTopUIDepth(1);

        bool isCoinGatch = MainFreeButtonObject.activeSelf;

        if (!isCoinGatch)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.coin >= coinPrice)
            {
                originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
                isTween = true;
                Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, coinPrice, SuccessCoinGacha, FailGacha);
            }
            else
            {
                Close();
                GameGlobalData.CoinShopLocation = 6;
                POPUP_DEFINE.Add(POPUP_DEFINE.Define.GACHA_POPUP);
                POPUP_DEFINE.Add(POPUP_DEFINE.Define.SHOP_POPUP);
            }
        }
        else
        {
            isTween = true;
            originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
            Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, 0, SuccessCoinGacha, FailGacha);
        }

        isSendAppevent = true;


    }

    /// <summary>
    /// Runs after a paid draw. The spent amount picks the event label: for example, 100 coins
    /// before and 58 after gives 42 under "Gacha Popup", while 100 and 100 gives 0 and the
    /// free-reward label.
    /// </summary>
    void SuccessCoinGacha()
    {
        Singleton<LocalDataManager>.Instance.SetGachaCount();
        afterCoint = Singleton<NetworkManager>.Instance.userInfo.coin;
        if((originCoin - afterCoint) == 0)
            Singleton<FacebookManager>.Instance.SendAppEventGachaReward(originCoin - afterCoint, "Free Gacha  Reward Popup", Singleton<NetworkManager>.Instance.myGachaRewardList);
        else
            Singleton<FacebookManager>.Instance.SendAppEventGachaReward(originCoin - afterCoint, "Gacha Popup", Singleton<NetworkManager>.Instance.myGachaRewardList);


        if (isSendAppevent)
        {
            isSendAppevent = false;
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-3. Coin Gacha", 0, true);
            else
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-3. Coin Gacha", 0, false);
        }


        // A sale applies to one paid draw, so the flag is cleared here and the InitPopup below
        // shows the regular buttons.
        if (Singleton<NetworkManager>.Instance.salePayGacha == 1)
        {
            Singleton<NetworkManager>.Instance.salePayGacha = 0;
        }

        // Index 1 selects the three-capsule page.
        InitPopup();
        RewradObject.SetActive(true);
        InitRewardPage(1);
    }

    public void OnClickClosetButton()
    {
        if (isTween)
            return;

        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-1. Close Button", 0, true);
        else
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("2-1. Close Button", 0, false);

        Close();
    }

    public void OnClickInfoButton()
    {
        ShowInfoAnimation();

        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-3. Tutorial Popup", 0, true);
        else
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-3. Tutorial Popup", 0, false);
    }

    public void OnClickCostumeButton()
    {
    }

    /// <summary>
    /// Resets the main page. With coin_gacha_free_available 5, paidGachaCount 10 gives 10 % 5 == 0
    /// and shows the free button, 7 shows the coin button, and 0 takes the else branch and shows
    /// the coin button even though 0 % 5 is also 0.
    /// </summary>
    void InitPopup()
    {
        InfoObject.SetActive(false);
        RewradObject.SetActive(false);

        MainCoinButtonObject.SetActive(false);
        MainFreeButtonObject.SetActive(false);
        MainSaleButtonObject.SetActive(false);
        if (Singleton<NetworkManager>.Instance.paidGachaCount > 0)
        {
            if(Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available == 0)
            {
                MainFreeButtonObject.SetActive(true);
            }
            else
            {
                MainCoinButtonObject.SetActive(true);
            }
        }
        else
        {
            MainCoinButtonObject.SetActive(true);
        }

        // The button animators run only while the free draw is on cooldown, that is, while the
        // countdown is showing instead of the free button.
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            FreeButtonObject.SetActive(true);
            FreeTimeObject.SetActive(false);
            MainCoinButtonObject.GetComponent<Animator>().enabled = false;
            MainSaleButtonObject.GetComponent<Animator>().enabled = false;
            MainFreeButtonObject.GetComponent<Animator>().enabled = false;
        }
        else
        {
            FreeButtonObject.SetActive(false);
            FreeTimeObject.SetActive(true);
            MainCoinButtonObject.GetComponent<Animator>().enabled = true;
            MainSaleButtonObject.GetComponent<Animator>().enabled = true;
            MainFreeButtonObject.GetComponent<Animator>().enabled = true;
        }

        int freeIdx = 0;
        int coinIdx = 0;
        // Walks the server's reward table and uses tag 1 rows as preview icons: machine_type 1
        // fills the free-draw row and machine_type 2 the coin-draw row, with extra rows skipped.
        for (int i = 0; i < Singleton<NetworkManager>.Instance.gachaRewardItemList.result.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].machine_type == 1 && Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].tag == 1)
            {
                if (freeIdx > 2)
                    continue;

                freeItemImage[freeIdx].sprite = Singleton<ImageManager>.Instance.GetIconImage(Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].reward_1);
                freeIdx++;
            }
            else if (Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].machine_type == 2 && Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].tag == 1)
            {
                if (coinIdx > 5)
                    continue;
                coinItemImage[coinIdx].sprite = Singleton<ImageManager>.Instance.GetIconImage(Singleton<NetworkManager>.Instance.gachaRewardItemList.result[i].reward_1);
                coinIdx++;
            }
        }

        // Regular price first; a sale below replaces both the shown button and coinPrice.
        CoinText.text = GameGlobalData.coin_gacha_price.ToString();
        this.coinPrice = GameGlobalData.coin_gacha_price;

        // An active sale overrides the free and coin choice made above, and the original price is
        // shown next to the discounted one.
        if (Singleton<NetworkManager>.Instance.salePayGacha == 1)
        {
            MainCoinButtonObject.SetActive(false);
            MainFreeButtonObject.SetActive(false);
            MainSaleButtonObject.SetActive(true);
            MainsaleRateText.text = string.Format("{0}% off!", GameGlobalData.from_free_to_coin_rate);
            MainSalecoinText.text = GameGlobalData.from_free_to_coin_price.ToString();
            this.coinPrice = GameGlobalData.from_free_to_coin_price;
            MainoriginCoinText.text = GameGlobalData.coin_gacha_price.ToString();
        }
    }



    /// <summary>
    /// Prepares a reward page, with 0 for one capsule and any other value for three. It clears the
    /// click state, returns earlier effects to the pool, and turns each reward into a buff and a
    /// ball image type. It then starts the machine animation, whose coroutine swaps in the tappable
    /// capsules.
    /// </summary>
    void InitRewardPage(int idx)
    {
        BlueRewardAniObject.SetActive(false);
        GoldRewardAniObject.SetActive(false);
        RewardResultObject.SetActive(false);
        ThreeRewardObject.SetActive(false);
        OneRewardObject.SetActive(false);
        TouchTextObject.SetActive(false);

        isClickCapsule1 = false;
        isClickCapsule2 = false;
        isClickCapsule3 = false;
        clickCapsuleCount = 0;
        isDuplicate = false;

        nextCardCount = 0;

        // Each effect is parented back under the pool's own transform before it is despawned, so
        // it leaves the popup's hierarchy.
        for (int i = 0; i < listBackgroundIdle.Count; i++)
        {
            listBackgroundIdle[i].SetParent(PoolManager.Pools["PoolManager_Stage"].transform);
            PoolManager.Pools["PoolManager_Stage"].Despawn(listBackgroundIdle[i]);
        }
        listBackgroundIdle.Clear();

        if (ballImageIdxList == null)
        {
            ballImageIdxList = new List<int>();
        }
        else
        {
            ballImageIdxList.Clear();
        }

        // With a null or empty reward list, ballImageIdxList stays empty, no sprites are set
        // below, and the machine animation still plays.
        if (Singleton<NetworkManager>.Instance.myGachaRewardList != null && Singleton<NetworkManager>.Instance.myGachaRewardList.Count > 0)
        {
            int rewardId = 0;
            List<int> dupleList = new List<int>();
            dupleCardIndex = 0;
            nextCardCount = 0;
            for (int i = 0; i < Singleton<NetworkManager>.Instance.myGachaRewardList.Count; i++)
            {
                rewardId = Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_id;

                // Each timed reward follows the same rule: if the buff is already active,
                // reward_num is added to its remaining time; otherwise its tick is initialised,
                // the buff is flagged active, and then the time is added.
                if (rewardId == (int)REWARD_ID.GACHA_OFF_OIL_30_MINUTE || rewardId == (int)REWARD_ID.GACHA_OIL_30_MINUTE || rewardId == (int)REWARD_ID.GACHA_OIL_60_MINUTE)
                {
                    if (Singleton<LifeManager>.Instance.isFreeLife == 1)
                    {
                        Singleton<LifeManager>.Instance.freeFeedTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }
                    else
                    {
                        Singleton<LifeManager>.Instance.InitLifeTick();
                        Singleton<LifeManager>.Instance.isFreeLife = 1;
                        Singleton<LifeManager>.Instance.freeFeedTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }

                    // Only the 60-minute id in this group gets the CARD_S ball; the others get
                    // ITEM.
                    if (rewardId == (int)REWARD_ID.GACHA_OIL_60_MINUTE)
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    else
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                }
                else if (rewardId == (int)REWARD_ID.GACHA_TURTLE_60_SECOND_PERSMIN || rewardId == (int)REWARD_ID.GACHA_TURTLE_60_SECOND || rewardId == (int)REWARD_ID.GACHA_TURTLE_5_MINUTE_PERSMIN)
                {
                    if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
                        Singleton<LifeManager>.Instance.TurtleBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    else
                    {
                        Singleton<LifeManager>.Instance.InitTurtleTick();
                        Singleton<LifeManager>.Instance.isTurtleBuff = 1;
                        Singleton<LifeManager>.Instance.TurtleBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }

                    if (rewardId == (int)REWARD_ID.GACHA_TURTLE_5_MINUTE_PERSMIN)
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    else
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                }
                else if (rewardId == (int)REWARD_ID.GACHA_UFO_60_SECOND_PERSMIN || rewardId == (int)REWARD_ID.GACHA_UFO_60_SECOND_PEASMIN || rewardId == (int)REWARD_ID.GACHA_UFO_5_MINUTE_PERSMIN)
                {
                    if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
                        Singleton<LifeManager>.Instance.UFOBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    else
                    {
                        Singleton<LifeManager>.Instance.InitUFOTick();
                        Singleton<LifeManager>.Instance.isUFOBuff = 1;
                        Singleton<LifeManager>.Instance.UFOBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }

                    if (rewardId == (int)REWARD_ID.GACHA_UFO_5_MINUTE_PERSMIN)
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    else
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                }
                else if (rewardId == (int)REWARD_ID.GACHA_ONEMORE || rewardId == (int)REWARD_ID.GACHA_ONEMORE_30_SECOND)
                {
                    if (Singleton<LifeManager>.Instance.isOneMoveBuff == 1)
                        Singleton<LifeManager>.Instance.OneMoveBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    else
                    {
                        Singleton<LifeManager>.Instance.InitOneMoveTick();
                        Singleton<LifeManager>.Instance.isOneMoveBuff = 1;
                        Singleton<LifeManager>.Instance.OneMoveBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }

                    ballImageIdxList.Add((int)BallImageType.ITEM);
                }
                else if (rewardId == (int)REWARD_ID.GACHA_ROCKET_10_SECOND || rewardId == (int)REWARD_ID.GACHA_ROCKET_10_SECOND_OTHERPICO || rewardId == (int)REWARD_ID.GACHA_ROCKET_10_SECOND_OTHERPICO_PERS)
                {
                    if (Singleton<LifeManager>.Instance.isRocketBuff == 1)
                        Singleton<LifeManager>.Instance.RocketBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    else
                    {
                        Singleton<LifeManager>.Instance.InitRocketTick();
                        Singleton<LifeManager>.Instance.isRocketBuff = 1;
                        Singleton<LifeManager>.Instance.RocketBuffTime += Singleton<NetworkManager>.Instance.myGachaRewardList[i].reward_num;
                    }

                    if (rewardId == (int)REWARD_ID.GACHA_ROCKET_10_SECOND_OTHERPICO_PERS)
                        ballImageIdxList.Add((int)BallImageType.CARD_S);
                    else
                        ballImageIdxList.Add((int)BallImageType.ITEM);
                }
                else
                {
                    ballImageIdxList.Add((int)BallImageType.ITEM);
                }
            }
        }

        if (idx == 0)
        {
            // Sprites are assigned only when exactly one reward arrived; any other count leaves
            // the sprites from the previous page.
            if (ballImageIdxList.Count == 1)
            {
                NormalOpenAniBallDownImage.sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[0]];
                NormalOpenAniBallUpImage.sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[0]];
                NormalIdleBallDownImage.sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[0]];
                NormalIdleBallUpImage.sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[0]];

                // 2 is CARD_S, whose extra child object is shown on the idle ball.
                if (ballImageIdxList[0] == 2)
                {
                    if (NormalIdleBallDownImage.transform.childCount > 0)
                        NormalIdleBallDownImage.transform.GetChild(0).gameObject.SetActive(true);

                    if (NormalIdleBallUpImage.transform.childCount > 0)
                        NormalIdleBallUpImage.transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    if (NormalIdleBallDownImage.transform.childCount > 0)
                        NormalIdleBallDownImage.transform.GetChild(0).gameObject.SetActive(false);

                    if (NormalIdleBallUpImage.transform.childCount > 0)
                        NormalIdleBallUpImage.transform.GetChild(0).gameObject.SetActive(false);
                }
            }

            AudioManager.PlayEffect(SoundCommon.GACHA_MACHINE);

            BlueRewardAniObject.SetActive(true);
            NormalIdleBallObject.SetActive(true);

            // Removes the open effect left by the previous single-ball page, so it does not stay
            // visible over the new idle capsule.
            if (normalTr != null)
            {
                if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(normalTr) == true)
                {
                    PoolManager.Pools["PoolManager_Stage"].Despawn(normalTr);
                    normalTr = null;
                }
            }
            // After 3.5 seconds, the coroutine replaces the machine animation with the tappable
            // capsule.
            StartCoroutine("ShowNormalBallIdle");


        }
        else
        {
            AudioManager.PlayEffect(SoundCommon.GACHA_MACHINE);
            // The gold sprites are set only when exactly three rewards arrived, one per capsule,
            // in list order.
            if (ballImageIdxList.Count == 3)
            {
                for (int i = 0; i < ballImageIdxList.Count; i++)
                {
                    GoldOpenAniBallDownImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[i]];
                    GoldOpenAniBallUpImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[i]];
                    GoldIdleBallDownImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballImageIdxList[i]];
                    GoldIdleBallUpImage[i].sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballImageIdxList[i]];

                    if (ballImageIdxList[i] == 2)
                    {
                        if (GoldIdleBallDownImage[i].transform.childCount > 0)
                            GoldIdleBallDownImage[i].transform.GetChild(0).gameObject.SetActive(true);

                        if (GoldIdleBallUpImage[i].transform.childCount > 0)
                            GoldIdleBallUpImage[i].transform.GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        if (GoldIdleBallDownImage[i].transform.childCount > 0)
                            GoldIdleBallDownImage[i].transform.GetChild(0).gameObject.SetActive(false);

                        if (GoldIdleBallUpImage[i].transform.childCount > 0)
                            GoldIdleBallUpImage[i].transform.GetChild(0).gameObject.SetActive(false);
                    }

                    GoldIdleBallObject[i].SetActive(true);

                    // Despawns the open effect this capsule slot had on the previous three-ball
                    // page.
                    if (goldTr[i] != null)
                    {
                        if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(goldTr[i]) == true)
                        {
                            PoolManager.Pools["PoolManager_Stage"].Despawn(goldTr[i]);
                            goldTr[i] = null;
                        }
                    }
                }
            }

            GoldRewardAniObject.SetActive(true);
            StartCoroutine("ShowGoldBallIdle");
        }
    }

    /// <summary>
    /// Waits 3.5 seconds for the machine animation, then shows the touch hint and the single idle
    /// capsule.
    /// </summary>
    IEnumerator ShowNormalBallIdle()
    {
        yield return new WaitForSeconds(3.5f);
        TouchTextObject.SetActive(true);

        BlueRewardAniObject.SetActive(false);
        GoldRewardAniObject.SetActive(false);
        OneRewardObject.SetActive(true);
    }

    /// <summary>
    /// Waits 3.6 seconds for the gold machine animation, then shows the touch hint and the three
    /// idle capsules.
    /// </summary>
    IEnumerator ShowGoldBallIdle()
    {
        yield return new WaitForSeconds(3.6f);
        TouchTextObject.SetActive(true);

        BlueRewardAniObject.SetActive(false);
        GoldRewardAniObject.SetActive(false);
        ThreeRewardObject.SetActive(true);
    }

    //보상관련 UI모두 닫기
    public void CloseRewardObject()
    {
        // Ignored while busy.
        if (isTween)
            return;

        // After a free premium draw there is no main page to return to, so the whole popup closes.
        if (isFreePremiumGacha == true)
        {
            CloseFreePremiumGachaRewardObject();
            return;
        }

        // Returning to the main page is reported with the same "Popup Opened" event as ShowPopup.
        if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1, true);
        else
            Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("0. Popup Opened", 1, false);

        //진행중인 가챠 세일이 종료 나올때 다시 가챠 확률 UI가 나오는 거라면 종료해주고 
        if (Singleton<NetworkManager>.Instance.salePayGacha == 1)
        {
            // InitPopup also hides RewradObject, so this branch both ends the sale and leaves the
            // reward page.
            Singleton<NetworkManager>.Instance.salePayGacha = 0;
            InitPopup();
        }
        else
        {
            RewradObject.SetActive(false);
        }

    }

    /// <summary>
    /// Indices 0 to 2 open the gold capsule of that number, and 3 opens the single capsule; any
    /// other index does nothing. A repeat tap on an opened capsule returns early. clickCapsuleCount
    /// is incremented before the coroutine starts, so the coroutine sees this tap in the count.
    /// </summary>
    public void ClickCapculeBall(int idx)
    {
        if (idx == 0)
        {
            if (isClickCapsule1)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN);
            isClickCapsule1 = true;
            clickCapsuleCount++;
            StartCoroutine(ShowGoldCapsuleOpenAni(idx));
        }
        else if (idx == 1)
        {
            if (isClickCapsule2)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN);
            isClickCapsule2 = true;
            clickCapsuleCount++;
            StartCoroutine(ShowGoldCapsuleOpenAni(idx));
        }
        else if (idx == 2)
        {
            if (isClickCapsule3)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN);
            isClickCapsule3 = true;
            clickCapsuleCount++;
            StartCoroutine(ShowGoldCapsuleOpenAni(idx));
        }
        else if (idx == 3)
        {
            // The single capsule shares isClickCapsule1 with gold capsule 0; only one of the two
            // pages is active at a time, and InitRewardPage resets the flag.
            if (isClickCapsule1)
                return;

            AudioManager.PlayEffect(SoundCommon.GACHA_BALL_OPEN);
            TouchTextObject.SetActive(false);
            isClickCapsule1 = true;
            clickCapsuleCount++;
            StartCoroutine("ShowNormalCapsuleOpenAni");
        }

    }

    /// <summary>
    /// Spawns a pooled card-idle effect under parent at the given anchored position with unit
    /// scale, hides its card, and tracks it so InitRewardPage can return it to the pool.
    /// </summary>
    void SpawnBackgroundIdleFX(Transform parent, Vector2 anchoredPos)
    {
        Transform tr = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallCardIdle");
        tr.SetParent(parent);
        tr.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
        tr.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        tr.GetComponent<GachaBallCard>().SetActiveCard(false);

        listBackgroundIdle.Add(tr);
    }

    /// <summary>
    /// The open count is read as the coroutine starts, so only the tap that brings it to 3 shows
    /// the result. For example, taps on capsules 2, 0 and 1 show the result in the coroutine for
    /// capsule 1. The capsule index is also the index into myGachaRewardList and ballImageIdxList.
    /// </summary>
    IEnumerator ShowGoldCapsuleOpenAni(int id)
    {
        GoldIdleBallObject[id].SetActive(false);

        bool isOpen = false;
        if (clickCapsuleCount >= 3)
        {
            TouchTextObject.SetActive(false);
            isOpen = true;
        }
        //spawn Gacha ball
        int rewardId = Singleton<NetworkManager>.Instance.myGachaRewardList[id].reward_id;
        int rewardCount = Singleton<NetworkManager>.Instance.myGachaRewardList[id].reward_num;

        Transform guageFx = null;

        // The open effect is placed under ThreeRewardObject at this capsule's idle position, so it
        // appears where the tapped capsule was.
        goldTr[id] = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallOpen");
        goldTr[id].SetParent(ThreeRewardObject.transform);

        goldTr[id].GetComponent<RectTransform>().anchoredPosition = new Vector2(goldIdlePosX[id], goldIdlePosY[id]);
        goldTr[id].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        goldTr[id].GetComponent<GachaBallItem>().SetBallItem(rewardId, rewardCount, ballImageIdxList[id]);

        // The result panel appears 0.5 seconds after the last capsule starts opening.
        yield return new WaitForSeconds(0.5f);
        if (isOpen == true)
        {
            RewardResultObject.SetActive(true);
            // After a free premium draw, the play and premium buttons stay hidden.
            goBtnPlay.SetActive(isFreePremiumGacha == false);
            goBtnPremium.SetActive(isFreePremiumGacha == false);
            InitResultReward(1);
        }
        yield return new WaitForSeconds(0.5f);

        if (guageFx != null)
        {
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(guageFx) == true)
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(guageFx);
                guageFx = null;
            }
        }
    }

    /// <summary>
    /// Always reads reward 0. The count check always passes, because ClickCapculeBall increments
    /// clickCapsuleCount before starting this coroutine.
    /// </summary>
    IEnumerator ShowNormalCapsuleOpenAni()
    {
        NormalIdleBallObject.SetActive(false);

        bool isOpen = false;
        if (clickCapsuleCount >= 1)
        {
            isOpen = true;
        }
        //spawn Gacha ball

        int rewardId = Singleton<NetworkManager>.Instance.myGachaRewardList[0].reward_id;
        int rewardCount = Singleton<NetworkManager>.Instance.myGachaRewardList[0].reward_num;

        Transform guageFx = null;
        normalTr = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_GachaBallOpen");
        normalTr.SetParent(OneRewardObject.transform);
        normalTr.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        normalTr.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        normalTr.GetComponent<GachaBallItem>().SetBallItem(rewardId, rewardCount, ballImageIdxList[0]);

        // The result panel with single-draw buttons appears 0.5 seconds after the capsule opens.
        yield return new WaitForSeconds(0.5f);
        if (isOpen == true)
        {
            RewardResultObject.SetActive(true);
            InitResultReward(0);
        }
        yield return new WaitForSeconds(0.5f);

        if (guageFx != null)
        {
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(guageFx) == true)
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(guageFx);
                guageFx = null;
            }
        }
    }

    /// <summary>
    /// Closes the result-screen tutorial hint and ends the tutorial flag.
    /// </summary>
    public void ClickTutorialButtonForLastTutorial()
    {
        TutorialObject_1.SetActive(false);
        isGachaTutorial = false;
    }

    /// <summary>
    /// Sets up the result screen and releases the busy lock held since the draw request. The
    /// tutorial check runs after the depth choice, so in the tutorial the depth is always 1 and
    /// TutorialObject_1 shows.
    /// </summary>
    void InitResultReward(int idx)
    {
        if (GameGlobalData.isFirstSessionShowGachaPopup == true)
        {
            goBtnPlay.SetActive(false);
        }

        if (isFreePremiumGacha == true)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
        }
        else
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(6);
        }

        if(isGachaTutorial == true)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            TutorialObject_1.SetActive(true);
        }

        // From here, the retry and close buttons respond again.
        isTween = false;

        if (idx == 0)
        {
            SetButton(0);
        }
        else
        {
            SetButton(1);
        }
    }

    /// <summary>
    /// Chooses the result buttons, with 0 for a single draw and 1 for three. For a single draw, a
    /// sale shows the sale price; otherwise the free button appears when paidGachaCount is a
    /// non-zero multiple of coin_gacha_free_available, and the coin button appears in every other
    /// case.
    /// </summary>
    private void SetButton(int idx)
    {
        FreeResultButtonObject.SetActive(false);
        NormalResultButtonObject.SetActive(false);
        saleCoinObject.SetActive(false);
        ExplaneCoinText.gameObject.SetActive(false);
        if(idx == 0)// result 1
        {
            if (Singleton<NetworkManager>.Instance.salePayGacha == 0)
            {
                if (Singleton<NetworkManager>.Instance.paidGachaCount != 0)
                {
                    if(Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available == 0)
                    {
                        FreeResultButtonObject.SetActive(isFreePremiumGacha == false);
                        ExplaneCoinText.gameObject.SetActive(true);
                        Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                        ExplaneCoinText.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Now_Availiable");
                    }
                    else
                    {
                        NormalResultButtonObject.SetActive(isFreePremiumGacha == false);
                        coinText.text = GameGlobalData.coin_gacha_price.ToString();
                        this.coinPrice = GameGlobalData.coin_gacha_price;
                    }
                }
                else
                {
                    NormalResultButtonObject.SetActive(isFreePremiumGacha == false);
                    coinText.text = GameGlobalData.coin_gacha_price.ToString();
                    this.coinPrice = GameGlobalData.coin_gacha_price;
                }
            }
            else
            {
                NormalResultButtonObject.SetActive(isFreePremiumGacha == false);
                saleCoinObject.SetActive(isFreePremiumGacha == false);
                saleRateText.text = string.Format("{0}% off!", GameGlobalData.from_free_to_coin_rate);
                coinText.text = GameGlobalData.from_free_to_coin_price.ToString();
                this.coinPrice = GameGlobalData.from_free_to_coin_price;
                originCoinText.text = GameGlobalData.coin_gacha_price.ToString();
            }
        }else// result 3
        {
            ExplaneCoinText.gameObject.SetActive(true);

            if (Singleton<NetworkManager>.Instance.paidGachaCount > 0)
            {
                if(Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available == 0)
                {
                    FreeResultButtonObject.SetActive(isFreePremiumGacha == false);

                    Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                    ExplaneCoinText.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Now_Availiable");
                }
                else
                {

                    NormalResultButtonObject.SetActive(isFreePremiumGacha == false);
                    coinText.text = GameGlobalData.coin_gacha_price.ToString();
                    this.coinPrice = GameGlobalData.coin_gacha_price;

                    Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                    ExplaneCoinText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Explain"), 5 - (Singleton<NetworkManager>.Instance.paidGachaCount % GameGlobalData.coin_gacha_free_available));
                }
            }
            else
            {
                NormalResultButtonObject.SetActive(isFreePremiumGacha == false);
                coinText.text = GameGlobalData.coin_gacha_price.ToString();
                this.coinPrice = GameGlobalData.coin_gacha_price;

                Singleton<LocaleManager>.Instance.UpdateFont(ExplaneCoinText);
                ExplaneCoinText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Gacha_5Free_Explain"), 5);
            }
        }
    }

    /// <summary>
    /// Sets the icon for rewardType and the text "x" followed by rewardNum; the gauge text and
    /// slider arguments are not used in the body.
    /// </summary>
    void SetCostumeReward(Image costumeImage, Text rewardText, Text guageText, Slider slider, int rewardType, int rewardNum)
    {
        costumeImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(rewardType);
        rewardText.text = "x" + rewardNum.ToString();
    }

    /// <summary>
    /// Counts under 1800 show as a multiplier, for example 900 as "x900"; larger counts show as
    /// whole minutes by integer division, for example 1830 as "30min" and 3600 as "60min".
    /// </summary>
    void SetItemIconReward(Image iconImage, Text rewardText, int rewardType, int rewardNum)
    {
        iconImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(rewardType);

        if (rewardNum < 1800)
            rewardText.text = "x" + rewardNum.ToString();
        else if (rewardNum < 3600)
            rewardText.text = (rewardNum / 60).ToString() + "min";
        else
            rewardText.text = (rewardNum / 60).ToString() + "min";

    }
    

    /// <summary>
    /// Locks input while the info panel is open; CloseInfo releases it.
    /// </summary>
    void ShowInfoAnimation()
    {
        isTween = true;
        InfoObject.SetActive(true);
    }

    /// <summary>
    /// In the tutorial, closing the info panel lowers the lobby depth and shows the first tutorial
    /// hint.
    /// </summary>
    public void CloseInfo()
    {
        InfoObject.SetActive(false);
        
        isTween = false;
        if(isTutorial)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            TutorialObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the countdown text every frame while the popup is open and the free draw is
    /// cooling down. When the remaining time reads exactly 1, it starts the coroutine that makes
    /// the free draw available.
    /// </summary>
    void Update()
    {
        if (Switch.activeSelf)
        {
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime > 0)
            {
                RemainSaleTimeCal(Singleton<NetworkManager>.Instance.freeGachaRemaintime);

                if (Singleton<NetworkManager>.Instance.freeGachaRemaintime == 1)
                {
                    StartCoroutine("ResetGachaFree");
                }
            }
        }
    }

    /// <summary>
    /// Sets the free-draw timer to 0 locally after one second and rebuilds the main page, so the
    /// free button replaces the countdown without a new server response.
    /// </summary>
    IEnumerator ResetGachaFree()
    {
        yield return new WaitForSeconds(1f);

        Singleton<NetworkManager>.Instance.freeGachaRemaintime = 0;
        InitPopup();
    }

    /// <summary>
    /// Formats seconds as zero-padded hh:mm:ss; for example, 3725 gives ss "05", then 62 minutes
    /// gives mm "02", and 1 hour gives "01:02:05".
    /// </summary>
    void RemainSaleTimeCal(int time)
    {
        string ss;
        int tempSec = time % 60;
        ss = tempSec.ToString();

        if (ss.Length == 1)
            ss = "0" + ss;

        time /= 60;

        string mm;
        int tempMin = time % 60;
        mm = tempMin.ToString();

        if (mm.Length == 1)
            mm = "0" + mm;

        time /= 60;

        // At 100 hours or more, the hours are split into days: 360000 seconds is 100 hours, 100 %
        // 24 = 4 and 100 / 24 = 4, giving "4D 04:00:00".
        if (time < 100)
        {
            string hh;
            hh = time.ToString();

            if (hh.Length == 1)
                hh = "0" + hh;

            FreeTimeText.text = hh + ":" + mm + ":" + ss;
        }
        else
        {
            string addString;

            string hh;
            int tempHour = time % 24;
            hh = tempHour.ToString();
            if (hh.Length == 1)
                hh = "0" + hh;
            time /= 24;
            addString = time.ToString() + "D ";

            FreeTimeText.text = addString + hh + ":" + mm + ":" + ss;
        }
    }


    /// <summary>
    /// At the maximum level, the player replays the previous level (game_level - 1); otherwise the
    /// current level. Both cases queue the level select popup.
    /// </summary>
    public void PlayGame()
    {
        if (isTween)
            return;

        Close();

        if (GameUtils.IsUserReachedMaxLevel() == true)
        {
            GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level - 1;
            POPUP_DEFINE.Add(POPUP_DEFINE.Define.SELECT_POPUP);
        }
        else
        {
            GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
            POPUP_DEFINE.Add(POPUP_DEFINE.Define.SELECT_POPUP);
        }
    }

    /// <summary>
    /// If the costume popup is already listed, both popups are inserted at the front; COSTUME_POPUP
    /// goes in second and so ends up ahead of GACHA_POPUP. Otherwise they are appended after
    /// closing, gacha first.
    /// </summary>
    public void ClickShowCostumePopup(int idx)
    {
        if (isTween)
            return;

        if (POPUP_DEFINE.IsContain(POPUP_DEFINE.Define.COSTUME_POPUP) == true)
        {
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.Define.GACHA_POPUP);
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.Define.COSTUME_POPUP);

            Close();
        }
        else
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.Define.GACHA_POPUP);
            POPUP_DEFINE.Add(POPUP_DEFINE.Define.COSTUME_POPUP);
        }

        // Only index 0 sends the costume analytics event.
        if (idx == 0)
        {
            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-1. Popup Costume", 0, true);
            else
                Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-1. Popup Costume", 0, false);
        }
    }

    /// <summary>
    /// Index 0 buys another draw at the coinPrice last set by SetButton, or sends the player to the
    /// shop when coins are short. Index 1 claims the free draw at cost 0. Unlike OnClickCoinButton,
    /// neither branch sets isTween or isSendAppevent, and any other index does nothing.
    /// </summary>
    public void GachaMoreBuntton(int idx)
    {
        if (isTween)
            return;

        if (idx == 0)   //More
        {
            if (Singleton<NetworkManager>.Instance.userInfo.coin >= this.coinPrice)
            {
                Singleton<Lobby>.Instance.SetTopUIDepth(1);
                originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
                Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, this.coinPrice, SuccessCoinGacha, FailGacha);
            }
            else
            {
                Close();
                GameGlobalData.CoinShopLocation = 6;
                POPUP_DEFINE.Add(POPUP_DEFINE.Define.GACHA_POPUP);
                POPUP_DEFINE.Add(POPUP_DEFINE.Define.SHOP_POPUP);
            }
        }
        else if (idx == 1) //Get it
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            originCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
            Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.PAY_GACHA, 0, SuccessCoinGacha, FailGacha);
        }
    }


    bool IsFirstCostumeMax()
    {
        return false;
    }

    void SetFirstCostumeMax()
    {
        Singleton<LocalDataManager>.Instance.SetFirstCostumeMax();
    }

    /// <summary>
    /// Opens the three-capsule reward page straight from whatever myGachaRewardList holds, with no
    /// draw request from this class. The free premium flag hides the retry and play buttons, and
    /// closing the page closes the whole popup.
    /// </summary>
    public void InitFreePremiumGachaPage()
    {
        isFreePremiumGacha = true;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);//버튼을 못누르게 하자

        RewradObject.SetActive(true);
        InitRewardPage(1);
    }

    /// <summary>
    /// The free premium flow has no main page to return to, so the popup closes completely.
    /// </summary>
    public void CloseFreePremiumGachaRewardObject()
    {
        Close();
    }

    /// <summary>
    /// Opens the odds and information popup for the free machine.
    /// </summary>
    public void OnClickFreeGachaInfo()
    {
        PopupSingleton<GachaInfoPopup>.Instance.ShowPopup(GachaInfoPopup.TYPE.FREE);
    }

    /// <summary>
    /// Opens the odds and information popup for the coin machine.
    /// </summary>
    public void OnClickCoinGachaInfo()
    {
        PopupSingleton<GachaInfoPopup>.Instance.ShowPopup(GachaInfoPopup.TYPE.COIN);
    }
}
