/*
 * Turns purchases, coin gains and spends, gacha draws, costume events, finale skips, failed in-app
 * purchases and medal points into named analytics events. Each public method builds a new
 * Dictionary<string, object> of parameters and ends with one SendAppEvent call, passing an event
 * name, a float value and the dictionary. The parameters come from shared state:
 * NetworkManager.userInfo, LifeManager, LocalDataManager and the static GameGlobalData fields,
 * some filled in directly and some through AppEventParameters.SetParam.
 * GameGlobalData.coinPurchaseInfo, a CoinPurchaseEventInfo built when a purchase starts, must be
 * set before the two purchase events, which send nothing without it. The coin purchase event
 * clears GameGlobalData.productTypeSpecific after reading it, and the costume effect event stores
 * the current costume, so each call shapes what the next one reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using AppEventParam;

public partial class FacebookManager : Singleton<FacebookManager>
{

    /// <summary>
    /// Sends FIRST_TIME_PURCHASED_M_1. The balance before the purchase is the current userInfo.coin
    /// minus coin, so it is right only if userInfo.coin already includes the coins just bought.
    /// isSale sets IS_ON_SALE_PRODUCT, and isStartPack changes NEEDED_COINS_FOR_WHAT and
    /// DID_CLICK_MORE_PRODUCT.
    /// </summary>
    public void SendAppEventPlayerFirstPurchase(int coin, string dolorStr, int location, bool isSale, bool isStartPack = false)
    {

        // With no stored purchase info nothing is sent, because PRICE_IN_DOLLAR below is read from
        // that object.
        if (GameGlobalData.coinPurchaseInfo == null) return;


        /// <summary>
        /// * 첫 유료 아이템 구매 이벤트
        /// </summary>
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        // 회원 정보
        eventParameters["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();
        // For example, a balance of 1500 after buying 1000 coins reports 500.
        eventParameters["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - coin; // 코인 구매전의 잔액 

        // An isFreeLife of 0 reports the real life count as a number. Any other value reports the
        // string "100", so this key's value type depends on the branch.
        if (Singleton<LifeManager>.Instance.isFreeLife == 0)
        {
            eventParameters["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
        }
        else
        {
            eventParameters["PLAYER_LIFE_REMAINS"] = "100";
        }

        eventParameters["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago; 							// 설치후 경과 시간, 일 날짜, 
        eventParameters["PLAYER_DAYS_SINCE_LAST_LOGIN"] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago; ;							// 로그인 경과 시간, 일 날짜, 
        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;							// 최대 플레이한 레벨
        // Integer division puts levels into blocks of 15. Levels 1 to 15 give stage 1, 16 to 30
        // give stage 2, and 31 gives stage 3. Level 0 gives (-1)/15, which truncates to 0 in C#,
        // so it also gives stage 1.
        eventParameters["PLAYER_STAGE_HIGHEST_PLAYABLE"] = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;				// 최대 플레이한 스테이지

        eventParameters["HOW_MANY_COIN"] = coin;                                                                                                // 구매한 코인 수
        // The price is passed on as the stored string, not as a number.
        eventParameters["PRICE_IN_DOLLAR"] = GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar;                                                       // 달러 표시 가격

        // Maps CoinShopLocation 0 to 6 to a label. Location 0 depends on isStartPack. Any value
        // outside 0 to 6 leaves NEEDED_COINS_FOR_WHAT out of the event.
        if (GameGlobalData.CoinShopLocation == 0)                                                                                               // 보유한 코인으로 ?? 구매
        {
            if (isStartPack)
            {
                eventParameters["NEEDED_COINS_FOR_WHAT"] = "Automatic Popup";
            }
            else
            {
                eventParameters["NEEDED_COINS_FOR_WHAT"] = "N/A";
            }
        }
        else if (GameGlobalData.CoinShopLocation == 1)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Booster";
        }
        else if (GameGlobalData.CoinShopLocation == 2)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Ingame Item";
        }
        else if (GameGlobalData.CoinShopLocation == 3)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Move+";
        }
        else if (GameGlobalData.CoinShopLocation == 4)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Life";
        }
        else if (GameGlobalData.CoinShopLocation == 5)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Automatic Popup";
        }
        else if (GameGlobalData.CoinShopLocation == 6)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Premium Gacha";
        }

        // Each SetParam call lets AppEventParameters add the parameter for that ParamType to this
        // same dictionary.
        AppEventParameters.SetParam(eventParameters, ParamType.WHERE);                                                                                      // 배치 되어 있는 레벨
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_PLAY_TYPE);                                                                            // 레벨 플레이 타입
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_NUMBER);                                                                                // 레벨 넘버
        AppEventParameters.SetParam(eventParameters, ParamType.STAGE_NUMBER);                                                                                // 스테이지 넘버
        eventParameters["POSITION_IN_THE_LIST"] = GameGlobalData.positionList;                                                                              // 상품의 배치 순서: 첫번째 ~ 6번째와 
        //							(코인 상점에서 보여지는 상품 중 돋보기를 클릭했을 때 구매 버튼을 클릭해서 발생한 건만 말해당이 함
        //							그외는 모두 “N/A”)

        if (GameGlobalData.productType == GameGlobalData.eProductType.STARTER_PACK_1) { eventParameters["PRODUCT_TYPE"] = "Starter TeddyBear"; }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.COIN_PACK) { eventParameters["PRODUCT_TYPE"] = "Regular Coin TeddyBear"; }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.LABOR_PACK) { eventParameters["PRODUCT_TYPE"] = "Larbor TeddyBear"; }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.EXCLUSIVE_PACK) { eventParameters["PRODUCT_TYPE"] = "Exclusive TeddyBear"; }
        else { eventParameters["PRODUCT_TYPE"] = "Bundle TeddyBear"; }                                                      // 상품 타입 = 보너스백 flower 지급받는 3번째 번들 상품 이벤트

        if (isSale) eventParameters["IS_ON_SALE_PRODUCT"] = "YES";                                                                                          // DISCOUNT 표시(달러가격에 취소선, 할인된 달러 가격 표시)가 같이 표시된 상품일 때
        else eventParameters["IS_ON_SALE_PRODUCT"] = "NO";

        // The fail count is read from the shared GameGlobalData field as it stands when the event
        // is built.
        eventParameters["SESSION_COUNT_FAIL"] = (GameGlobalData.sessionFailCount);                                                                          // 구매창이 발생한 시점까지의 fail count

        // Device_Text is compared case-sensitively with exact strings. Any other value leaves
        // PLATFORM out.
        if (Singleton<Version_TP>.Instance.Device_Text == "iOS") { eventParameters["PLATFORM"] = "Mobile iOS"; }                                             // 플랫폼
        else if (Singleton<Version_TP>.Instance.Device_Text == "android") { eventParameters["PLATFORM"] = "Mobile android"; }
        else if (Singleton<Version_TP>.Instance.Device_Text == "aws") { eventParameters["PLATFORM"] = "Mobile Amazon"; }

        // The branches are checked in order, so isStartPack wins over didCLickMoreButton, which
        // wins over isShowAllPackageItem. A start pack reports "N/A" even when the more button was
        // clicked.
        if (isStartPack) { eventParameters["DID_CLICK_MORE_PRODUCT"] = "N/A"; }
        else if (GameGlobalData.didCLickMoreButton) { eventParameters["DID_CLICK_MORE_PRODUCT"] = "YES"; }                                                    // 더보기 버튼 클릭여부(isMoreProduct)
        else if (GameGlobalData.isShowAllPackageItem) { eventParameters["DID_CLICK_MORE_PRODUCT"] = "N/A"; }
        else { eventParameters["DID_CLICK_MORE_PRODUCT"] = "NO"; }

        // Here the UID comes from LocalDataManager, while the coin purchase event reads
        // userInfo.ca_uid.
        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // The summed value for this event is the number of days since install, not the price.
        float valToSum = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
        SendAppEvent("FIRST_TIME_PURCHASED_M_1", valToSum, eventParameters);                                                       // 첫 유로 구매 이벤트
    }

    /// <summary>
    /// Sends COIN_PURCHASED_M_5. Coin count, price and starting balance all come from
    /// GameGlobalData.coinPurchaseInfo, not from arguments. isStartPack only changes the location
    /// and more-product labels.
    /// </summary>
    public void SendAppEventPlayerCoinPurchase(bool isStartPack = false)
    {

        // Without stored purchase info nothing is sent, since the price is parsed from it below.
        if (GameGlobalData.coinPurchaseInfo == null) return;

        /// <summary>
        /// * 유료 코인 구매 이벤트
        /// </summary>
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        // 회원 정보
        eventParameters["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;                                                                                     // 사용자 아이디
        // This is the balance captured when the CoinPurchaseEventInfo was constructed, not
        // userInfo.coin at the time of sending.
        eventParameters["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = GameGlobalData.coinPurchaseInfo.currentCoin;                                             // 코인 구매전의 잔액 

        if (Singleton<LifeManager>.Instance.isFreeLife == 0)
        {
            eventParameters["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
        }
        else
        {
            eventParameters["PLAYER_LIFE_REMAINS"] = "100";
        }

        // 가격 정보
        float spent = Singleton<NetworkManager>.Instance.userInfo.pay_price / 100f - float.Parse(GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar);              // 구매전 총 페이 금액 = 로그인시 정보 - 구매가격
        // Clamps a negative total to 0. For example, a pay_price of 0 with a 4.99 price gives
        // -4.99, which is reported as 0.
        if (spent < 0) spent = 0;
        eventParameters["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = spent;                 // 지금까지 결제된 총 가격(USD)
        // Subtracts one so the count excludes this purchase, matching the total spent above, if
        // pay_count already includes it.
        eventParameters["PLAYER_TOTAL_PURCHASE_COUNT"] = Singleton<NetworkManager>.Instance.userInfo.pay_count - 1;                                  // 페이 횟수
        eventParameters["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = Singleton<NetworkManager>.Instance.userInfo.last_pay_since_ago;;                     // 지금까지 결제된 총 충전 기간 (?)

        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;                                 // 최대 플레이한 레벨
        eventParameters["PLAYER_STAGE_HIGHEST_PLAYABLE"] = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;      // 최대 플레이한 스테이지
        eventParameters["HOW_MANY_COIN"] = GameGlobalData.coinPurchaseInfo.purchaseCoin;                                                        // 구매한 코인 수
        eventParameters["PRICE_IN_DOLLAR"] = GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar;				// 달러 표시 가격

        // Same location mapping as the first-purchase event. Unlisted values leave the key out.
        if (GameGlobalData.CoinShopLocation == 0)                                                                                               // 보유한 코인으로 ?? 구매
        {
            if (isStartPack)
            {
                eventParameters["NEEDED_COINS_FOR_WHAT"] = "Automatic Popup";
            }
            else
            {
                eventParameters["NEEDED_COINS_FOR_WHAT"] = "N/A";
            }
        }
        else if (GameGlobalData.CoinShopLocation == 1)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Booster";
        }
        else if (GameGlobalData.CoinShopLocation == 2)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Ingame Item";
        }
        else if (GameGlobalData.CoinShopLocation == 3)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Move+";
        }
        else if (GameGlobalData.CoinShopLocation == 4)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Life";
        }
        else if (GameGlobalData.CoinShopLocation == 5)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Automatic Popup";
        }
        else if (GameGlobalData.CoinShopLocation == 6)
        {
            eventParameters["NEEDED_COINS_FOR_WHAT"] = "Premium Gacha";
        }

        AppEventParameters.SetParam(eventParameters, ParamType.WHERE);                                                                              // 배치 되어 있는 레벨
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_PLAY_TYPE);                                                                    // 레벨 플레이 타입
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_NUMBER);                                                                       // 레벨 넘버
        AppEventParameters.SetParam(eventParameters, ParamType.STAGE_NUMBER);                                                                       // 스테이지 넘버

        // Same priority order as in the first-purchase event. A start pack reports "N/A" whatever
        // the two flags hold.
        if (isStartPack) { eventParameters["DID_CLICK_MORE_PRODUCT"] = "N/A"; }
        else if (GameGlobalData.didCLickMoreButton) { eventParameters["DID_CLICK_MORE_PRODUCT"] = "YES"; }                                         // 더보기 버튼 클릭여부(isMoreProduct)
        else if (GameGlobalData.isShowAllPackageItem) { eventParameters["DID_CLICK_MORE_PRODUCT"] = "N/A"; }                                     // 더보기 버튼 클릭여부(isMoreProduct)
        else { eventParameters["DID_CLICK_MORE_PRODUCT"] = "NO"; }                                                                                          

        eventParameters["POSITION_IN_THE_LIST"] = GameGlobalData.positionList;                                                                      // 상품의 배치 순서: 첫번째 ~ 6번째와 
        //							(코인 상점에서 보여지는 상품 중 돋보기를 클릭했을 때 구매 버튼을 클릭해서 발생한 건만 말해당이 함
        //							그외는 모두 “N/A”)

        if (GameGlobalData.productType == GameGlobalData.eProductType.STARTER_PACK_1) { eventParameters["PRODUCT_TYPE"] = "Starter TeddyBear"; }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.COIN_PACK) { eventParameters["PRODUCT_TYPE"] = "Regular Coin TeddyBear"; }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.LABOR_PACK) { eventParameters["PRODUCT_TYPE"] = "Labor TeddyBear"; }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.EXCLUSIVE_PACK) { eventParameters["PRODUCT_TYPE"] = "Exclusive TeddyBear"; }
        else { eventParameters["PRODUCT_TYPE"] = "Bundle TeddyBear"; }                                                           // 상품 타입 = 보너스백 flower 지급받는 3번째 번들 상품 이벤트

        // PRODUCT_TYPE_SPECIFIC is reported and then reset to empty. A later coin purchase reports
        // an empty label unless something sets the field again first.
        eventParameters["PRODUCT_TYPE_SPECIFIC"] = GameGlobalData.productTypeSpecific;
        GameGlobalData.productTypeSpecific = string.Empty;

        // 회원 vip class "Non-payer", "VIP 1", "VIP 2", "VIP 3", "VIP 4", "VIP 5", "VIP 6", "VIP 7", "VIP 8", "VIP 9", "VIP 10", "VIP 11", "VIP 12"
        if (Singleton<NetworkManager>.Instance.userInfo.vip_grade == null || Singleton<NetworkManager>.Instance.userInfo.vip_grade == string.Empty || Singleton<NetworkManager>.Instance.userInfo.vip_grade == "null")
        {
            eventParameters["PLAYER_VIP_TIER"] = "Non-payer";
        }
        else
        {
            eventParameters["PLAYER_VIP_TIER"] = "VIP " + Singleton<NetworkManager>.Instance.userInfo.vip_grade;
        }

        eventParameters["SESSION_COUNT_FAIL"] = GameGlobalData.sessionFailCount;                                                                  // 구매창이 발생한 시점까지의 fail count
        // Reads oneClearInfo.step.Value directly, so oneClearInfo must be set when a purchase
        // completes. The value is passed on unchanged.
        eventParameters["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;                                                                // *** 결제 발생시 파티타임이 클리어 되었는지 여부
        if (Singleton<Version_TP>.Instance.Device_Text == "iOS") { eventParameters["PLATFORM"] = "Mobile iOS"; }                                   // 플랫폼
        else if (Singleton<Version_TP>.Instance.Device_Text == "android") { eventParameters["PLATFORM"] = "Mobile android"; }
        else if (Singleton<Version_TP>.Instance.Device_Text == "aws") { eventParameters["PLATFORM"] = "Mobile Amazon"; }

        // The summed value is the price in dollars, parsed the same way and under the same culture
        // rules as above.
        float valToSum = float.Parse(GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar);
        SendAppEvent("COIN_PURCHASED_M_5", valToSum, eventParameters);    // 유료 코인구매 이벤트
    }

    /// <summary>
    /// Sends COIN_EARNED_M_1 with the coins earned as its value. isTotalReward says whether
    /// userInfo.coin has yet to receive pluseCoin. isRealMoney says whether the spend total and
    /// purchase count should exclude the current purchase.
    /// </summary>
    public void SendAppEventCoinEarned(int pluseCoin, string byString, bool isTotalReward = false, bool isRealMoney = false)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        // With isTotalReward the balance has not been credited yet. Coin 200 plus 50 gives 200
        // before and 250 after. Otherwise the credit is already in userInfo.coin, so 200 after 50
        // gives 150 before and 200 after.
        if (isTotalReward)
        {
            eventParameters["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
            eventParameters["PLAYER_COIN_BALANCE_AFTER_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin + pluseCoin;
        }
        else
        {
            eventParameters["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - pluseCoin;
            eventParameters["PLAYER_COIN_BALANCE_AFTER_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
        }
        
        if (Singleton<LifeManager>.Instance.isFreeLife == 0)
        {
            eventParameters["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
        }
        else
        {
            eventParameters["PLAYER_LIFE_REMAINS"] = "100";
        }
        // For real money the current purchase is taken out of the totals. With purchase info, its
        // price is subtracted and the result clamped at 0, as in the coin purchase event. Without
        // it, the full pay_price is used, but the count is still reduced by one.
        if (isRealMoney)
        {
            if (GameGlobalData.coinPurchaseInfo != null)
            {
                float spent = Singleton<NetworkManager>.Instance.userInfo.pay_price / 100f - float.Parse(GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar);              // 구매전 총 페이 금액 = 로그인시 정보 - 구매가격
                if (spent < 0) spent = 0;
                eventParameters["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = spent;                 // 지금까지 결제된 총 가격(USD)
            }
            else
            {
                // With no stored purchase there is no price to subtract, so the whole paid total
                // in dollars is reported.
                eventParameters["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = Singleton<NetworkManager>.Instance.userInfo.pay_price / 100f;
            }

            eventParameters["PLAYER_TOTAL_PURCHASE_COUNT"] = Singleton<NetworkManager>.Instance.userInfo.pay_count - 1;
        }
        else
        {
            // For coins not bought with money, the spend total and purchase count are reported
            // unadjusted.
            eventParameters["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = Singleton<NetworkManager>.Instance.userInfo.pay_price / 100f;
            eventParameters["PLAYER_TOTAL_PURCHASE_COUNT"] = Singleton<NetworkManager>.Instance.userInfo.pay_count;
        }
        


        eventParameters["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
        eventParameters["PLAYER_DAYS_SINCE_LAST_LOGIN"] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;

        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        // Same stage formula as the purchase events: blocks of 15 levels, so level 16 is stage 2.
        eventParameters["PLAYER_STAGE_HIGHEST_PLAYABLE"] = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;

        eventParameters["HOW_MANY_COIN"] = pluseCoin;
        eventParameters["EARNED_BY"] = byString;
        if (Singleton<Version_TP>.Instance.Device_Text == "iOS") { eventParameters["PLATFORM"] = "Mobile iOS"; }                    // 플랫폼
        else if (Singleton<Version_TP>.Instance.Device_Text == "android") { eventParameters["PLATFORM"] = "Mobile android"; }
        else if (Singleton<Version_TP>.Instance.Device_Text == "aws") { eventParameters["PLATFORM"] = "Mobile Amazon"; }

        // 회원 vip class "Non-payer", "VIP 1", "VIP 2", "VIP 3", "VIP 4", "VIP 5", "VIP 6", "VIP 7", "VIP 8", "VIP 9", "VIP 10", "VIP 11", "VIP 12"
        if (Singleton<NetworkManager>.Instance.userInfo.vip_grade == null || Singleton<NetworkManager>.Instance.userInfo.vip_grade == string.Empty || Singleton<NetworkManager>.Instance.userInfo.vip_grade == "null")
        {
            eventParameters["PLAYER_VIP_TIER"] = "Non-payer";
        }
        else
        {
            eventParameters["PLAYER_VIP_TIER"] = "VIP " + Singleton<NetworkManager>.Instance.userInfo.vip_grade;
        }


        // The summed value is the number of coins earned.
        float valToSum = pluseCoin;
        SendAppEvent("COIN_EARNED_M_1", valToSum, eventParameters);
    }

    /// <summary>
    /// Sends COIN_CONSUMED_M_1 with the coins spent as its value. Most player and session fields
    /// come from AppEventParameters. The coin balance is read after the spend has already been
    /// deducted from userInfo.coin.
    /// </summary>
    public void SendAppEventConsumeCoin(int pluseCoin, string categoryStr, string categoryStr2, COIN_CONSUME_SUBCATEGORY subCategory)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(eventParameters, ParamType.PLATFORM);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_VIP_TIER);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
        AppEventParameters.SetParam(eventParameters, ParamType.STAGE_NUMBER);
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_NUMBER);
        // 회원 소비 정보

        eventParameters["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin + pluseCoin;               // 코인 소비전의 잔액 
        eventParameters["PLAYER_COIN_BALANCE_AFTER_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;                             // 코인 소비후의 잔액 
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_LIFE_REMAINS);
        AppEventParameters.SetParam(eventParameters, ParamType.IS_THIS_LEVEL_EVER_CLEARED);

        // 소비 정보
		eventParameters["CATEGORY"] = categoryStr;                                                                                      // 코인 소비 카테고리
        // ToString on the enum sends the member's name.
        eventParameters["SUB_CATEGORY"] = subCategory.ToString();
        eventParameters["COIN_CONSUMED_SPECIFIC_TYPE"] = categoryStr2;                                                                  // 코인 소비 카테고리 (Gacha)
        eventParameters["HOW_MANY_COIN"] = pluseCoin;
        AppEventParameters.SetParam(eventParameters, ParamType.WHERE);                                                                  // 레벨 위치
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_PLAY_TYPE);                                                        // 레벨 타입
        
        // The session counters and elapsed time are filled by AppEventParameters from whatever
        // state it tracks for each ParamType.
        AppEventParameters.SetParam(eventParameters, ParamType.SESSION_TIME_IN_SECONDS);                                                // 게임 시작후 경과 시간 (sec)
        AppEventParameters.SetParam(eventParameters, ParamType.SESSION_COUNT_PLAY);                                                     // 게임 시작후 플레이 화면 항목 진입까지의 re-start 횟수
        AppEventParameters.SetParam(eventParameters, ParamType.SESSION_COUNT_CLEAR);                                                    // 게임 시작후 게임 클리어 횟수 
        AppEventParameters.SetParam(eventParameters, ParamType.SESSION_COUNT_FAIL);                                                     // 게임 시작후 게임 실패 횟수 
        AppEventParameters.SetParam(eventParameters, ParamType.IS_PARTY_TIME);                                                          // *** 코인 소비 발생시 파티타임이 클리어 되었는지 여부

        float valToSum = pluseCoin;
        SendAppEvent("COIN_CONSUMED_M_1", valToSum, eventParameters);
    }

    /// <summary>
    /// Sends GACHA_POPUP_M, using the value argument directly as the summed value. IS_FREE_GACHA_ON
    /// is stored as a bool, not as a "YES"/"NO" string.
    /// </summary>
    public void SendAppEventGachaPopup(string step, float value, bool isFree)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;										// 최대 플레이한 레벨
        eventParameters["STEP"] = step;

        // Any pay_count above zero counts as having paid. Zero or a negative count reports "NO".
        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)                                                                      // 페이 횟수
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "YES";
        }
        else
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "NO";
        }
		string cardStr = string.Empty;
		// PLAYER_HOW_MANY_CARD is sent as an empty string in this event.
		eventParameters["PLAYER_HOW_MANY_CARD"] = cardStr;                                                                                  // 보유한 카드의 타입과 갯수
        eventParameters["IS_FREE_GACHA_ON"] = isFree;

		float valToSum = value;
        SendAppEvent("GACHA_POPUP_M", valToSum, eventParameters);                                                       // 뽑기 팝업 오픈
    }

    /// <summary>
    /// Sends GACHA_REWARD_FREE_M. A null or empty reward list sends nothing. Only the first reward
    /// in the list is described.
    /// </summary>
    public void SendAppEventGachaRewardFree(List<GachRewardList> rewardList)
    {
        if (rewardList == null || rewardList.Count == 0) return;
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;									// 최대 플레이한 레벨

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)                                                                      // 페이 횟수
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "YES";
        }
        else
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "NO";
        }

		string cardStr = string.Empty;
		eventParameters["PLAYER_HOW_MANY_CARD"] = cardStr;                                                                                 // 보유한 카드의 타입과 갯수

        // A reward with id 17 and count 5 becomes "Type 17+5".
        eventParameters["GACHA_REWARD_SPECIFIC"] = "Type " + rewardList[0].reward_id + "+" + rewardList[0].reward_num; // 보상, Gem, 부스터
                                                                                                 // ("Type 1+1000 and Type 17+5 and Type 100+10");                         

        eventParameters["FREE_GACHA_USE_TOTAL_COUNT"] = Singleton<LocalDataManager>.Instance.GetFreeGachaCount();									// 무료 가챠뽑기 횟수

        // The cast applies to TotalSeconds before the integer division. For example, 185.7 seconds
        // becomes 185, and 185 / 60 gives 3 minutes. DateTime.Now is local time, so
        // SessionStartTime must be taken the same way.
        int play_min = (int)(DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds / 60;												// 게임 플레이된 게임시간인 분단위
        eventParameters["PLAYER_MINUTES_SINCE_SESSION_START"] = play_min;

        // The summed value is the number of whole minutes since the session started.
        float valToSum = play_min;
        SendAppEvent("GACHA_REWARD_FREE_M", valToSum, eventParameters);                                				// 가이드 무료뽑기 결과
    }

	/// <summary>
	/// Sends GACHA_REWARD_COIN_M with coinN, the coin price, as its value. The event is sent only
	/// when the list holds exactly three rewards. Any other count, or null, returns before anything
	/// is built.
	/// </summary>
	public void SendAppEventGachaReward(int coinN, string whichStr, List<GachRewardList> rewardList)
    {
		if (rewardList == null || rewardList.Count != 3) return;
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();

		eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;										// 최대 플레이한 레벨

		if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)                                                                      // 페이 횟수
		{
			eventParameters["DID_PLAYER_EVER_PAY"] = "YES";
		}
		else
		{
			eventParameters["DID_PLAYER_EVER_PAY"] = "NO";
		}

		string cardStr = string.Empty;
		eventParameters["PLAYER_HOW_MANY_CARD"] = cardStr;																					// 보유한 카드의 타입과 갯수

        // The three rewards are joined in list order with " and ", each written as "Type
        // <id>+<count>".
        eventParameters["GACHA_REWARD_SPECIFIC"] = "Type " + rewardList[0].reward_id + "+" + rewardList[0].reward_num + " and Type " + rewardList[1].reward_id + "+" + rewardList[1].reward_num +          // 보상, Gem, 부스터
                                                         " and Type " + rewardList[2].reward_id + "+" + rewardList[2].reward_num; 

		// Reads the stored coin gacha count as it stands when the event is built.
		eventParameters["COIN_GACHA_USE_TOTAL_COUNT"] = Singleton<LocalDataManager>.Instance.GetGachaCount();								// 코인뽑기 횟수
        eventParameters["PRICE_IN_COIN"] = coinN;                                                                                           // COIN GACHA 1회 최소 가격은 100+ 옵션에서 변경 가능

        int play_min = (int)(DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds / 60;                                             // 게임 플레이된 게임시간인 분단위
        eventParameters["PLAYER_MINUTES_SINCE_SESSION_START"] = play_min;

        // A stored count of 0 or 1 reports "YES" and 2 or more reports "NO". The first coin draw
        // is "YES" only if GetGachaCount already includes the current draw.
        if (Singleton<LocalDataManager>.Instance.GetGachaCount() > 1)																		// 유료 뽑기 1회의 경우에만 “YES”이며 나머지 경우는 모두 “NO”, FREE는 무조건 “NO”
        {
            eventParameters["IS_FIRST_TIME_COIN_GACHA"] = "NO";
        }
        else
        {
            eventParameters["IS_FIRST_TIME_COIN_GACHA"] = "YES";
        }

        float valToSum = coinN;
        SendAppEvent("GACHA_REWARD_COIN_M", valToSum, eventParameters);                                                // 유료 뽑기 결과 화면
    }

    /// <summary>
    /// Sends FISRST_COSTUME_COMPLETED_M. A null costumeInfo returns before anything is built. The
    /// summed value is the total number of gacha draws.
    /// </summary>
    public void SendAppEventCostumeFirstMax(int costumeType, CostumeInfo costumeInfo)
    {
        if (costumeInfo == null) return;
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;										// 최대 플레이한 레벨

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)                                                                      // 페이 횟수
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "YES";
        }
        else
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "NO";
        }

		string cardStr = string.Empty;
		// Builds an "iid:count / " entry for each owned costume except iid 30. Each costume must
		// have a specCostume entry with the same iid, since require_card is read from the match. A
		// count above the requirement is capped at it, so 12 cards against a requirement of 10
		// gives "31:10 / ".
		for (int i = 0; i < costumeInfo.myCostumeList.Count; i++)
        {
            if (costumeInfo.myCostumeList[i].iid == 30) continue;

            if (costumeInfo.myCostumeList[i].item_cnt > costumeInfo.specCostume.Find(x => x.iid == costumeInfo.myCostumeList[i].iid).require_card) cardStr = cardStr+ costumeInfo.myCostumeList[i].iid + ":" + costumeInfo.specCostume.Find(x => x.iid == costumeInfo.myCostumeList[i].iid).require_card + " / ";
            else cardStr = cardStr+ costumeInfo.myCostumeList[i].iid + ":" + costumeInfo.myCostumeList[i].item_cnt+ " / ";
        }
		eventParameters["PLAYER_HOW_MANY_CARD"] = cardStr;																					// 보유한 카드의 타입과 갯수

        // costumeType 30 to 35 map to names. Any other value leaves the name empty.
        string whichCostume = string.Empty;
        if (costumeType == 30) whichCostume = "Joyce";
        if (costumeType == 31) whichCostume = "Alice";
        if (costumeType == 32) whichCostume = "Willy";
        if (costumeType == 33) whichCostume = "Duck";
        if (costumeType == 34) whichCostume = "Elvis";
        if (costumeType == 35) whichCostume = "Pilot";

		eventParameters["COMPLETED_COSTUME_TYPE"] = whichCostume;

		// gacha_free_since_ago is read from the NetworkManager instance, not from userInfo.
		int days = Singleton<NetworkManager>.Instance.gacha_free_since_ago;																	// 첫 가챠로부터 지난 일 수
        eventParameters["DAYS_SINCE_FIRST_GACHA"] = days;

        eventParameters["FREE_GACHA_USE_TOTAL_COUNT"] = Singleton<LocalDataManager>.Instance.GetFreeGachaCount();							// 무료 가챠뽑기 횟수
        eventParameters["COIN_GACHA_USE_TOTAL_COUNT"] = Singleton<LocalDataManager>.Instance.GetGachaCount();								// 코인뽑기 횟수

        // For example, 3 free draws and 7 coin draws give 10, which is also the summed value.
        int totalCount = Singleton<LocalDataManager>.Instance.GetFreeGachaCount() + Singleton<LocalDataManager>.Instance.GetGachaCount();	// 사용자별 총 가챠를 사용한 횟수
        eventParameters["GACHA_USE_TOTAL_COUNT"] = totalCount;

        float valToSum = totalCount;
        SendAppEvent("FISRST_COSTUME_COMPLETED_M", valToSum, eventParameters);                                         // 캐릭터 최초 획득
    }

    /// <summary>
    /// Sends COSTUME_EFFECT_CLAIM_M. The costume is compared with the one saved in LocalDataManager
    /// by the previous call, and the current one is then saved. The change fields therefore depend
    /// on the order of calls.
    /// </summary>
    public void SendAppEventCostumeEffect(int costumeType)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        eventParameters["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;										// 최대 플레이한 레벨

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)                                                                      // 페이 횟수
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "YES";
        }
        else
        {
            eventParameters["DID_PLAYER_EVER_PAY"] = "NO";
        }

		string cardStr = string.Empty;
		int count = 0;
        int firstChangeCount = 0;
        // PLAYER_HOW_MANY_CARD and EFFECT_CLAIM_RECORD are both sent as empty strings in this
        // event.
        eventParameters["PLAYER_HOW_MANY_CARD"] = cardStr;																					// 보유한 카드의 타입과 갯수

        string whichRecord= string.Empty;


        eventParameters["EFFECT_CLAIM_RECORD"] = whichRecord;

        int days = Singleton<NetworkManager>.Instance.gacha_free_since_ago;																	// 첫 가챠로부터 지난 일 수
        eventParameters["DAYS_SINCE_FIRST_GACHA"] = days;

        string whichCostume = string.Empty;
        // Same 30 to 35 name mapping as above. Any other type yields an empty name, and that empty
        // name is what gets saved below.
        if (costumeType == 30) whichCostume = "Joyce";
        if (costumeType == 31) whichCostume = "Alice";
        if (costumeType == 32) whichCostume = "Willy";
        if (costumeType == 33) whichCostume = "Duck";
        if (costumeType == 34) whichCostume = "Elvis";
        if (costumeType == 35) whichCostume = "Pilot";
		eventParameters["WHICH_COSTUME"] = whichCostume;

        // No saved costume, or the same costume as before, reports no change. With
        // firstChangeCount at 0, EVER_CHANGE then follows the stored exchange flag: 0 gives "No"
        // and any other value gives "Yes".
        if (Singleton<LocalDataManager>.Instance.GetExCostumeEffect() == string.Empty || Singleton<LocalDataManager>.Instance.GetExCostumeEffect() == whichCostume)
        {
            eventParameters["DID_PLAYER_CHANGE_COSTUME"] = "No";
            if (Singleton<LocalDataManager>.Instance.GetHaveExchangeCostume() == 0)
            {
                if (firstChangeCount == 1)
                {
                    eventParameters["DID_PLAYER_EVER_CHANGE_COSTUME"] = "Not Possible";
                }
                else { eventParameters["DID_PLAYER_EVER_CHANGE_COSTUME"] = "No"; }
            }
            else
            {
                if (firstChangeCount == 1)
                {
                    eventParameters["DID_PLAYER_EVER_CHANGE_COSTUME"] = "Not Possible";
                }
                else { eventParameters["DID_PLAYER_EVER_CHANGE_COSTUME"] = "Yes"; }
            }
        }
        else
        {
            // A different saved costume sets the stored exchange flag and reports the previous
            // name. For example, a switch from "Alice" to "Duck" gives "Yes-Alice".
            // GetExCostumeEffect still returns the previous name here because the new one is saved
            // only afterwards.
            if (Singleton<LocalDataManager>.Instance.GetExCostumeEffect()!=whichCostume)
            {
                Singleton<LocalDataManager>.Instance.SetHaveExchangeCostume();
                eventParameters["DID_PLAYER_CHANGE_COSTUME"] = "Yes" + "-" + Singleton<LocalDataManager>.Instance.GetExCostumeEffect();
                eventParameters["DID_PLAYER_EVER_CHANGE_COSTUME"] = "Yes";
            }
        }

        float valToSum = firstChangeCount;
        // Saving must come after the comparison above, or the previous costume would be lost. An
        // empty name saved here makes the next call take the "no previous costume" branch.
        Singleton<LocalDataManager>.Instance.SetExCostumeEffect(whichCostume);

        SendAppEvent("COSTUME_EFFECT_CLAIM_M", valToSum, eventParameters);                                             // 캐릭터 고정 이펙트
    }

    /// <summary>
    /// Sends EMPTY_LIFE_EARLY_LEVEL_M with the location and level range passed through unchanged
    /// and a summed value of 0.
    /// </summary>
    public void SendAppEventFreeLife(int location, string startLevel, string endLevel)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        eventParameters["USER_LOCATION"] = location;
        eventParameters["LOCATION_LEVEL"] = startLevel;
        eventParameters["END_LEVEL"] = endLevel;

        float valToSum = 0;
        SendAppEvent("EMPTY_LIFE_EARLY_LEVEL_M", valToSum, eventParameters);
    }

    /// <summary>
    /// Sends FINALE_SKIP_M with a summed value of 0. A treasure level takes priority, so
    /// isChallenge is checked only for normal levels. A challenge level is labelled "Crystal".
    /// </summary>
    public void SendAppEventSKIP(bool isSkip, int time)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        eventParameters["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();

        if (GameGlobalData.isTreauseLevel)
        {
            eventParameters["LEVEL_NUMBER"] = GameGlobalData.NowPlayTreasureLevel;
            eventParameters["LEVEL_PLAY_TYPE"] = "Treasure";
        }
        else
        {
            eventParameters["LEVEL_NUMBER"] = GameGlobalData.NowPlayLevel;
            if (GameGlobalData.isChallenge)  eventParameters["LEVEL_PLAY_TYPE"] = "Crystal";
            else eventParameters["LEVEL_PLAY_TYPE"] = "Normal";
        }

        if (isSkip) eventParameters["IS_SKIP"] = "YES";
        else eventParameters["IS_SKIP"] = "NO";

        // time is passed through unchanged.
        eventParameters["TIME_SPENT_AFTER_FINALE"] = time;

        float valToSum = 0;
        SendAppEvent("FINALE_SKIP_M", valToSum, eventParameters);
    }

    /// <summary>
    /// Sends IAP_FAIL_M with a summed value of 0. It works whether or not purchase info is stored.
    /// </summary>
    public void SendAppEventIAPFail(string failReason)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(eventParameters, ParamType.PLATFORM);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
        AppEventParameters.SetParam(eventParameters, ParamType.WHERE);
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_NUMBER);

        eventParameters["FAIL_REASON"] = failReason;                                                                                     // why the purchase failed
        // With stored purchase info, its coin count, price string and purchase step are reported.
        // Without it, all three are the string "N/A", so their value types differ between the two
        // cases.
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            eventParameters["HOW_MANY_COIN"] = GameGlobalData.coinPurchaseInfo.purchaseCoin;
            eventParameters["PRICE_IN_DOLLAR"] = GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar;
            eventParameters["PURCHASE_STEP"] = GameGlobalData.coinPurchaseInfo.purchaseStep;
        }
        else
        {
            eventParameters["HOW_MANY_COIN"] = "N/A";
            eventParameters["PRICE_IN_DOLLAR"] = "N/A";
            eventParameters["PURCHASE_STEP"] = "N/A";
        }

        float valToSum = 0;
        SendAppEvent("IAP_FAIL_M", valToSum, eventParameters);
    }

    /// <summary>
    /// Sends MEDAL_POINT_EARNED_M with the medal count as its value. The league, medal total and
    /// buff fields come from AppEventParameters.
    /// </summary>
    public void SendMedalPointEarned(int medalPoint, string byString)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();

        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(eventParameters, ParamType.PLATFORM);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_WHICH_LEAGUE);
        AppEventParameters.SetParam(eventParameters, ParamType.PLAYER_TOTAL_MEDAL_POINT);
        AppEventParameters.SetParam(eventParameters, ParamType.IS_TBOX_BUFF_ON);
        AppEventParameters.SetParam(eventParameters, ParamType.LEVEL_NUMBER);

        eventParameters["HOW_MANY_MEDAL"] = medalPoint;
        eventParameters["EARNED_BY"] = byString;

        float valToSum = medalPoint;
        SendAppEvent("MEDAL_POINT_EARNED_M", valToSum, eventParameters);
    }

    /// <summary>
    /// Records one coin purchase as it begins. The purchase events read it back through
    /// GameGlobalData.coinPurchaseInfo.
    /// </summary>
    public class CoinPurchaseEventInfo
    {
        public int currentCoin;                 // coin balance when the purchase started
        public int purchaseCoin;                // coins being bought
        public string pruchasePriceInDollar;    // price in dollars ("#.##")
        public int productID;
        public string purchaseStep;             // GameConstant.PURCHASE_COIN_*
        public bool isSale;

        /// <summary>
        /// The balance is captured when the object is constructed, so it reflects the coins held
        /// before the purchase is credited.
        /// </summary>
        public CoinPurchaseEventInfo(int coin, string priceInDollar, int id, string step, bool sale)
        {
            // If userInfo is null, currentCoin keeps the int default of 0.
            if (Singleton<NetworkManager>.Instance.userInfo != null)
            {
                currentCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
            }
            purchaseCoin = coin;
            // A null or empty price becomes "0.00", so the float.Parse calls in the purchase
            // events always receive a number string.
            pruchasePriceInDollar = string.IsNullOrEmpty(priceInDollar) ? "0.00" : priceInDollar;
            productID = id;
            purchaseStep = step;
            isSale = sale;
        }
    }
}
