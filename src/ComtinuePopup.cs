/*
 * Shows the continue offer after a level is failed: a panel with one check or fail mark per
 * collect goal, the coin price of item 1, and either a free-move button or a paid continue button.
 * ShowPopup builds the panel and starts the PopupTween open animation, and TweenComp runs when it
 * ends to reveal the right button and, on hard levels, a speech bubble. isTween blocks input while
 * an animation or purchase is in flight. There are three close paths, each paired with its own
 * tween callback. Close leads to TweenCompClose, which picks a follow-up popup or ends the level
 * through gotoFail. Close1 and the free-move button lead to TweenCompClose1, which adds moves.
 * Close2 leads to TweenCompClose2, which only hides the popup so that popups queued by
 * ContinueButton can follow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ComtinuePopup : PopupSingleton<ComtinuePopup> {
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// Set while an open or close tween runs, and after a paid continue request. ShowPopup, Close,
    /// ContinueButton and ClickFreeMoveButton return at once while it is true, and only the tween
    /// callbacks clear it.
    /// </summary>
    public bool isTween = false;

    // 하드 레벨 컨텐츠
    [Header("HardLevel")]
    [SerializeField]
    private GameObject goTalkBubble;
    /// <summary>
    /// Shown only on hard levels, after the open tween ends. TweenComp fills it with one of three
    /// localized lines chosen at random.
    /// </summary>
    [SerializeField]
    private Text txtTalkBubble;
    [SerializeField]
    private GameObject goBGHardLevel;
    
    // 크라운 레벨 컨텐츠
    [Header("CrownLevel")]
    [SerializeField]
    private GameObject goTalkBubbleCrown;
    [SerializeField]
    private Text txtTalkBubbleCrown;
    [SerializeField]
    private GameObject goBGCrownLevel;

    [Header("etc")]
    public Text coinText;

    /// <summary>
    /// NormalButton is the paid continue and FreeButton the free-move grant. FreeCoinText shows the
    /// same item-1 price as coinText.
    /// </summary>
    public GameObject NormalButton;
    public GameObject FreeButton;
    public Text FreeCoinText;

    //미션 정보 창
    public GameObject Collect_1;
    public GameObject Collect_2;
    public GameObject Collect_3;
    public GameObject Collect_4;

    public GameObject ScoreObj;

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

    /// <summary>
    /// A check object is shown when that goal's remaining count in GoalManager.colCount is zero.
    /// The matching fail object below is shown otherwise.
    /// </summary>
    public GameObject check1;
    public GameObject check2_1;
    public GameObject check2_2;
    public GameObject check3_1;
    public GameObject check3_2;
    public GameObject check3_3;
    public GameObject check4_1;
    public GameObject check4_2;
    public GameObject check4_3;
    public GameObject check4_4;

    public GameObject fail1;
    public GameObject fail2_1;
    public GameObject fail2_2;
    public GameObject fail3_1;
    public GameObject fail3_2;
    public GameObject fail3_3;
    public GameObject fail4_1;
    public GameObject fail4_2;
    public GameObject fail4_3;
    public GameObject fail4_4;

    /// <summary>
    /// Click steps reported to analytics. In this class only Success_Use_Coin is sent.
    /// </summary>
    public enum CLICK_INFO{
    Show_Slide,
    Click_Exit_Button,
    Click_Continue_Button,
    Success_Use_Coin,
    ETC,
}

    /// <summary>
    /// Counts paid continues that follow a click flagged by
    /// QuestContinuePopup.isContinueButtonClick.
    /// </summary>
    int continueCount = 0;
    protected ComtinuePopup() { }

    /// <summary>
    /// Hides all four goal panels and the score object, then shows only the panel whose size equals
    /// collectList.Count, so a count of 0 or above 4 leaves no panel visible. Each slot copies its
    /// sprite from GoalManager's matching image and marks the goal met only when colCount[i] is
    /// exactly 0. For example, three goals with colCount {0, 2, 0} give check3_1, fail3_2 and
    /// check3_3. colCount must hold at least Count entries.
    /// </summary>
    void initPopup(){
        Collect_1.SetActive(false);
        Collect_2.SetActive(false);
        Collect_3.SetActive(false);
        Collect_4.SetActive(false);

        ScoreObj.SetActive(false);

        if(GameGlobalData.collectList.Count == 1){ 
            Collect_1.SetActive(true);
            col1.sprite = Singleton<GoalManager>.Instance.col1.sprite;
            if(Singleton<GoalManager>.Instance.colCount[0] == 0 ){
                check1.SetActive(true);
                fail1.SetActive(false);
            }else{
                check1.SetActive(false);
                fail1.SetActive(true);
            }
          }else if(GameGlobalData.collectList.Count == 2){ 
              Collect_2.SetActive(true);
              col2_1.sprite = Singleton<GoalManager>.Instance.col2_1.sprite;
              col2_2.sprite = Singleton<GoalManager>.Instance.col2_2.sprite; 

              if(Singleton<GoalManager>.Instance.colCount[0] == 0 ){
                check2_1.SetActive(true);
                fail2_1.SetActive(false);
                }else{
                    check2_1.SetActive(false);
                    fail2_1.SetActive(true);
                }

                if(Singleton<GoalManager>.Instance.colCount[1] == 0 ){
                check2_2.SetActive(true);
                fail2_2.SetActive(false);
                }else{
                    check2_2.SetActive(false);
                    fail2_2.SetActive(true);
                }

          }else if(GameGlobalData.collectList.Count == 3){ 
              Collect_3.SetActive(true);
              col3_1.sprite = Singleton<GoalManager>.Instance.col3_1.sprite;
              col3_2.sprite = Singleton<GoalManager>.Instance.col3_2.sprite; 
              col3_3.sprite = Singleton<GoalManager>.Instance.col3_3.sprite; 

              if(Singleton<GoalManager>.Instance.colCount[0] == 0 ){
                check3_1.SetActive(true);
                fail3_1.SetActive(false);
                }else{
                    check3_1.SetActive(false);
                    fail3_1.SetActive(true);
                }

                if(Singleton<GoalManager>.Instance.colCount[1] == 0 ){
                check3_2.SetActive(true);
                fail3_2.SetActive(false);
                }else{
                    check3_2.SetActive(false);
                    fail3_2.SetActive(true);
                }

                if(Singleton<GoalManager>.Instance.colCount[2] == 0 ){
                check3_3.SetActive(true);
                fail3_3.SetActive(false);
                }else{
                    check3_3.SetActive(false);
                    fail3_3.SetActive(true);
                }

          }else if(GameGlobalData.collectList.Count == 4){ 
              Collect_4.SetActive(true);
              col4_1.sprite = Singleton<GoalManager>.Instance.col4_1.sprite;
              col4_2.sprite = Singleton<GoalManager>.Instance.col4_2.sprite; 
              col4_3.sprite = Singleton<GoalManager>.Instance.col4_3.sprite; 
              col4_4.sprite = Singleton<GoalManager>.Instance.col4_4.sprite; 

            if(Singleton<GoalManager>.Instance.colCount[0] == 0 ){
                check4_1.SetActive(true);
                fail4_1.SetActive(false);
            }else{
                check4_1.SetActive(false);
                fail4_1.SetActive(true);
            }

            if(Singleton<GoalManager>.Instance.colCount[1] == 0 ){
                check4_2.SetActive(true);
                fail4_2.SetActive(false);
            }else{
                check4_2.SetActive(false);
                fail4_2.SetActive(true);
            }

            if(Singleton<GoalManager>.Instance.colCount[2] == 0 ){
                check4_3.SetActive(true);
                fail4_3.SetActive(false);
            }else{
                check4_3.SetActive(false);
                fail4_3.SetActive(true);
            }

            if(Singleton<GoalManager>.Instance.colCount[3] == 0 ){
                check4_4.SetActive(true);
                fail4_4.SetActive(false);
            }else{
                check4_4.SetActive(false);
                fail4_4.SetActive(true);
            }
        }
        
    }
    
    /// <summary>
    /// Ignored while a tween is running. Both buttons stay hidden during the open animation and
    /// TweenComp decides which one appears, so the player cannot press a button before the popup
    /// has settled.
    /// </summary>
    public void ShowPopup(){
        if(isTween) return;
        // The blocker stays on until one of the close callbacks turns it off.
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);

        // Takes the price from the entry with iid 1, and a later duplicate overwrites an earlier
        // one. If no entry matches, both texts keep whatever they showed before.
        for(int i =0 ;i<Singleton<NetworkManager>.Instance.itemList.Count;i++)
        {
            if(Singleton<NetworkManager>.Instance.itemList[i].iid == 1){
                coinText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price.ToString();
                FreeCoinText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price.ToString();
            }
        }
        // Every branch hides FreeButton. NormalButton appears early only when the player is above
        // free_move_level and the first-fail free move has already been earned, which is the case
        // where TweenComp also shows it.
        if(Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.free_move_level){
            FreeButton.SetActive(false);
            NormalButton.SetActive(false);
        }else{
            if(!Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail()){
                FreeButton.SetActive(false);
                NormalButton.SetActive(false);
            }else{
                FreeButton.SetActive(false);
                NormalButton.SetActive(true);
            }
        }
        // Runs before the tween starts so the goal panel is already filled when it scales in.
        initPopup();
        isTween = true;
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP.ContinuePopup;

        goTalkBubble.SetActive(false);
        goTalkBubbleCrown.SetActive(false);
        // Both bubbles are hidden here so a bubble from a previous show never appears before
        // TweenComp scales it in again.
        goBGHardLevel.SetActive(GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE);
        Switch.SetActive(true);
        // PopupTween calls TweenComp back when the open animation finishes.
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    /// <summary>
    /// Ends the open phase and chooses the button. The free button appears if the player's level is
    /// at or below free_move_level, or if the first-fail free move has not been earned yet.
    /// Otherwise the paid button appears. For example, with free_move_level 10 and player level 8,
    /// the free button is shown and the event is sent as (false, true). At level 12 with no free
    /// move earned yet, the free button is shown and the event is (false, false).
    /// </summary>
    public void TweenComp() {
        isTween = false;
        Singleton<GameManager>.Instance.CoinUI.SetActive(true);

        if(Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.free_move_level){
            FreeButton.SetActive(true);
            NormalButton.SetActive(false);
            Singleton<FacebookManager>.Instance.SendAppEventFreeMove(false,true);
        }else{
            if(!Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail()){
                FreeButton.SetActive(true);
                NormalButton.SetActive(false);
                Singleton<FacebookManager>.Instance.SendAppEventFreeMove(false,false);
            }else{
                FreeButton.SetActive(false);
                NormalButton.SetActive(true);
            }
        }
        if (GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE)
        {
            // The int overload of Random.Range excludes the max, so talkIndex is 0 to 2 and the
            // key suffix is 1 to 3.
            int talkIndex = UnityEngine.Random.Range(0, 3);
            string key = string.Format("Popup_Description_Fail_Hard_Level_Balloon_{0}", talkIndex + 1);
            
            // The font is switched for the current locale before the text is set, so the localized
            // string draws with that font.
            Singleton<LocaleManager>.Instance.UpdateFont(txtTalkBubble);
            txtTalkBubble.text = Singleton<LocaleManager>.Instance.GetStr(key);
            
            // Starting from scale zero, the bubble pops to full size over 0.2 seconds with an
            // OutBack overshoot, after a 0.5 second delay.
            goTalkBubble.transform.localScale = Vector3.zero;
            goTalkBubble.SetActive(true);
            goTalkBubble.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        }
    }

    /// <summary>
    /// Closes without continuing. TweenCompClose then decides whether another continue offer
    /// follows or the level ends.
    /// </summary>
    public void Close(){
        if (isTween) return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Plays the fail effect and reports a lost result with the current score, moves, bought move
    /// count and five item counts, always with PLAYTIME_OVER as the reason. Treasure levels report
    /// through GameResulttBox with NowPlayTreasureLevel, and other levels report through GameResult
    /// with NowPlayLevel.
    /// </summary>
    void gotoFail() {
        Singleton<SlideManager>.Instance.ShowFailEffect();

        if(GameGlobalData.isTreauseLevel) {
            Singleton<NetworkManager>.Instance.GameResulttBox(
            false,
            Singleton<ScoreManager>.Instance.currentScore,
            GameGlobalData.NowPlayTreasureLevel,
            Singleton<MoveManager>.Instance.moveCount,
            Singleton<GameManager>.Instance.addMoveCnt,
            Singleton<GameManager>.Instance.item1Cnt,
            Singleton<GameManager>.Instance.item2Cnt,
            Singleton<GameManager>.Instance.item3Cnt,
            Singleton<GameManager>.Instance.item4Cnt,
            Singleton<GameManager>.Instance.item5Cnt,
            (int)GameEnum.ContinueType.PLAYTIME_OVER,false);
        }else{
            
            Singleton<NetworkManager>.Instance.GameResult(
            false,
            Singleton<ScoreManager>.Instance.currentScore,
            GameGlobalData.NowPlayLevel,
            Singleton<MoveManager>.Instance.moveCount,
            Singleton<GameManager>.Instance.addMoveCnt,
            Singleton<GameManager>.Instance.item1Cnt,
            Singleton<GameManager>.Instance.item2Cnt,
            Singleton<GameManager>.Instance.item3Cnt,
            Singleton<GameManager>.Instance.item4Cnt,
            Singleton<GameManager>.Instance.item5Cnt,
            (int)GameEnum.ContinueType.PLAYTIME_OVER,
            0
            );
        }
    }

    /// <summary>
    /// Resets the coin UI, blocker and popup state first, so any popup queued below starts from
    /// NONE. Then it chooses the next step.
    /// </summary>
    public void TweenCompClose()
    {
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        isTween = false;
        Switch.SetActive(false);

        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP.NONE;

        if(GameGlobalData.isTreauseLevel) {
            // On treasure levels beyond the first, TreasureContinuePopup is queued with index 1.
            // At treasure level 1 or lower, the level fails immediately.
            if(GameGlobalData.NowPlayTreasureLevel > 1) {
               PopupSingleton<TreasureContinuePopup>.Instance.index = 1;
                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.TreasureContinuePopup);
            }else{
                gotoFail();
            }
        }else{
            // A null and an empty quest list take the same path. Below level 16 the level fails.
            // Otherwise QuestContinuePopup is queued if there is a trophy, if that popup reports
            // it needs to show, or if the one-clear event is available, valid for this level and
            // has a step above zero.
            if (Singleton<NetworkManager>.Instance.questInfoList == null){
                if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
                {
                    if (Singleton<ScoreManager>.Instance.TrophyIndex > 0 || PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow() || 
                    (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                    {
                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 1;
                        POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.QuestContinuePopup);

                    }
                    else
                    {
                        gotoFail();
                    }
                }
                else
                {
                    gotoFail();
                }
            }else if(Singleton<NetworkManager>.Instance.questInfoList.Count == 0){
                if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
                {
                    if (Singleton<ScoreManager>.Instance.TrophyIndex > 0 || PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()
                    || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                    {
                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 1;
                        POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.QuestContinuePopup);
                    }
                    else
                    {
                        gotoFail();
                    }
                }
                else
                {
                    gotoFail();
                }
            }else{
                // With active quests, the same three conditions are checked first, and the
                // level-16 gate applies only inside that branch.
                if (Singleton<ScoreManager>.Instance.TrophyIndex > 0 || PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow()
                || (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
                    {
                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 1;
                        POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.QuestContinuePopup);
                    }
                    else
                    {
                        gotoFail();
                    }
                }
                else
                {
                    // CheckQuest refreshes quest_cnt_1 to quest_cnt_3 before they are read. The
                    // next condition has no level gate, so a level 10 player with quest_cnt_2 = 1
                    // still gets QuestContinuePopup.
                    Singleton<GameManager>.Instance.CheckQuest();
                    if (PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow() || Singleton<GameManager>.Instance.quest_cnt_1 > 0 || Singleton<GameManager>.Instance.quest_cnt_2 > 0 || Singleton<GameManager>.Instance.quest_cnt_3 > 0 ||        (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                    {
                        PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 1;
                        POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.QuestContinuePopup);
                    }
                    else
                    {
                        // This last check uses the same three conditions again, and it is reached
                        // only at level 16 or above.
                        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= 16)
                        {
                            if (PopupSingleton<QuestContinuePopup>.Instance.IsNeedToShow() || Singleton<ScoreManager>.Instance.TrophyIndex > 0||
                        (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.step.Value > 0))
                            {
                                PopupSingleton<QuestContinuePopup>.Instance.continueIndex = 1;
                                POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.QuestContinuePopup);
                            }
                            else
                            {
                                gotoFail();
                            }
                        }
                        else
                        {
                            gotoFail();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The paid continue. When offline, it closes through Close2 and queues Block then NotOnline.
    /// When coins fall short of the item-1 price, it closes through Close2 and opens the coin shop
    /// with an analytics payload. Otherwise it buys one item 1.
    /// </summary>
    public void ContinueButton()
    {
        if (isTween) return;
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close2();
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.Block);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.NotOnline);
            return;
        }

        for (int i=0; i<Singleton<NetworkManager>.Instance.itemList.Count;i++)
        {
            if(Singleton<NetworkManager>.Instance.itemList[i].iid == 1)
            {
                // The purchase goes ahead when coins equal the price. For example, 900 coins
                // against a price of 900 buys, and 899 goes to the shop.
                if(Singleton<NetworkManager>.Instance.userInfo.coin < Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price)
                {
                    Close2();
                    POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP.Block); ;
                    // Records that the coin shop was opened from this popup.
                    GameGlobalData.CoinShopLocation = 3;
                    
                    // LEVEL always carries NowPlayLevel. Treasure levels add TREASURE_LEVEL
                    // alongside it, and Treasure takes precedence over Challenge for LEVEL_TYPE.
                    var param = new Dictionary<string, object>{
                        { "FROM_WHERE", "Continue Popup"},
                        { "PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level },
                        { "LEVEL", GameGlobalData.NowPlayLevel },
                        { "CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin },
                        { "CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life },
                    };
                    var levelType = "Normal";
                    if (GameGlobalData.isTreauseLevel) {
                        levelType = "Treasure";
                        param.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
                    } else if (GameGlobalData.isChallenge) {
                        levelType = "Challenge";
                    }
                    param.Add("LEVEL_TYPE", levelType);
                    // The same payload object goes to both the coin shop and the starter pack
                    // popup before the starter pack check runs.
                    PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(param);
                    POPUP_DEFINE.Add((int) POPUP_DEFINE.POPUP.CoinShop);
                    PopupSingleton<InGameStarterPackPopup>.Instance.setAppEventPayload(param);
                    Singleton<NetworkManager>.Instance.CheckStarterPack((int)GameEnum.StarterPack.Status.Continue);
                    return;
                }
            }
        }

        // addMoveCnt is bumped before the purchase request, and it is the value gotoFail later
        // reports. isTween stays true because nothing in this method clears it.
        Singleton<GameManager>.Instance.addMoveCnt++;
        isTween  = true;
        Singleton<NetworkManager>.Instance.ItemBuy(1, 1, "normal");

        // The quest-popup click flag is consumed once, so only the first paid continue after such
        // a click is counted and reported.
        if(PopupSingleton<QuestContinuePopup>.Instance.isContinueButtonClick){
            PopupSingleton<QuestContinuePopup>.Instance.isContinueButtonClick = false;
            continueCount++;
            Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(CLICK_INFO.Success_Use_Coin);
        }
    }

    /// <summary>
    /// Grants free moves. The close tween ends in TweenCompClose1, which adds the moves. The
    /// buttons are swapped to the paid one for the next time the popup is shown.
    /// </summary>
    public void ClickFreeMoveButton()
    {
        if (isTween) return;
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);

        FreeButton.SetActive(false);
        NormalButton.SetActive(true);

        if(Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.free_move_level){
            Singleton<FacebookManager>.Instance.SendAppEventFreeMove(true,true);
        }else{
            // On the first-fail path the grant is also recorded through
            // SetEarnFreeMoveForFirstFail, and its callback hides the loading animation.
            if(!Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail()){
                Singleton<FacebookManager>.Instance.SendAppEventFreeMove(true,false);
                Singleton<NetworkManager>.Instance.SetEarnFreeMoveForFirstFail(()=>{
                    Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
                });
            }
        }
    }

    /// <summary>
    /// Same close as the free-move path, with no analytics or server call.
    /// </summary>
    public void Close1()
    {
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }

    /// <summary>
    /// Clears the popup state and blocker before Add5MoveCount, so the moves are added with no
    /// popup marked as active.
    /// </summary>
    public void TweenCompClose1()
    {
        isTween = false;
        Switch.SetActive(false);
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP.NONE;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);

        Singleton<MoveManager>.Instance.Add5MoveCount();//해당기능에서 코인 껐다 켜버림.
    }

    /// <summary>
    /// Used by ContinueButton before it queues another popup. TweenCompClose2 leaves the blocker on
    /// while anything remains queued.
    /// </summary>
    public void Close2()
    {
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose2);
    }

    /// <summary>
    /// Hides the popup without failing the level or adding moves.
    /// </summary>
    public void TweenCompClose2()
    {
        isTween = false;
        Switch.SetActive(false);

        // 삭제 요청시 끄기
        if (!(POPUP_DEFINE.IsContain((int)POPUP_DEFINE.POPUP.DeadlineExtensionPopup)))
        {
            Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        }

        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP.NONE;
        
        // The blocker is released only when no popup is left in the queue.
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }
}
