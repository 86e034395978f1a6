/*
 * Declares plain serializable containers for game data: two wrappers pair a success flag with a
 * result payload, and UserGameDataToSave holds the large user record of items, options, quests,
 * shop, ad counters, events and level data. NewGameLevelDataContainer holds game and sub-game
 * level lists and can empty them in place. Apart from that clear step the types hold no logic, so
 * filling and reading them is left to callers and the serializer. The public fields are what gets
 * read and written, matched by name.
 */
using System.Collections.Generic;
using System;
using JsonFx.Json;

[System.Serializable]
public class NewItems
{
    /// <summary>
    /// Success flag that travels next to result; nothing in this class ties the two together.
    /// </summary>
    public bool success;
    public UserGameDataContainer result;
}

[System.Serializable]
public class ItemsToSaveFile
{
    public bool success;
    public UserGameDataToSave result;
}

[System.Serializable]
public class GameLevelDataContainer
{
    public List<GameInfo_Json> gameRankList;
    public List<SubGameInfo_Json> subGameList;
}

[System.Serializable]
public class NewGameLevelDataContainer
{
    public List<GameInfo_Json> game;
    public List<SubGameInfo_Json> game_sub;

    /// <summary>
    /// Empties both lists in place and keeps the list objects. A null list is skipped by the
    /// null-conditional call, so the method also works on a partly filled container.
    /// </summary>
    public void ClearAllData()
    {
        game?.Clear();
        game_sub?.Clear();
    }
}

[System.Serializable]
public class UserGameDataToSave
{
    public List<MyItem_Json> myItemList;
    public string appevent_daily_status;
    public UserInfo_Jons userInfo;
    public List<GameOptionInfo_List> gameOptionList;
    public List<OptionInfo_List> optionList;
    public List<TutorialInfo_Json> tutorialList;
    public List<QuestInfo_Json> questProcessList;
    public QuestBasicInfo_Json questBasicInfo; // QuestDataInfo
    public QuestExtraInfo_Json questExtraInfo;
    public ShopList shopInfo;
    public List<PackageList_Json> packageList; // 11-11 패키지 리스트
    public List<ItemList_Json> itemList;
    public List<LifList_json> lifeList;
    public List<CoinList_Json> coinList;

    public int receiveHWShareReward;
    public List<UserInfo_Jons> friendsList;
    public List<ToolTipInfo_Json> tooltipList;
    public List<HintInfo_Json> hintorderList;
    public List<tBoxGameInfo_Json> tboxGameRankList;
    public List<tBoxSubGameInfo_Json> subTboxGameList;
    public List<TreasureRewardsInfo> tboxRewardList; // 0610 수정
    public int tboxRemainTime; // 0814 수정
    public int tboxID;

    public List<ADList_Json> ADList;
    public List<AdReward_Json> ADRewardList;
    public List<AdRewardTable_Json> adRewardTable;

    /// <summary>
    /// Ad counters are plain ints, and their field default is zero.
    /// </summary>
    public int ad_life_available_cnt;//12
    public int ad_booster_available_cnt;//13
    public int ad_coin_available_cnt;//14
    public int ad_game_play_available_cnt;//21
    public int ad_game_quit_available_cnt;//22
    public int ad_honor_double_available_cnt;//23
    public int ad_game_fail_tbox_available_cnt;//24
    public int ad_game_booster_available_cnt;//25

    // 0929 노동절 타임세일 할인 패키지 추가.
    public List<PackageList_Json> ev_labor_expose_list;
    public List<EventSalePurchasedInfo> ev_labor_purchase_list;
    public EventSaleExposeInfo ev_labor_expose_info;

    // 한방클리어
    public OneClearInfo_Json oneClearInfo;

    // 한방클리어 보상정보: 1011 추가
    public List<OneClearStepReward_Json> oneClearRewardInfo;

    // 공지사항
    public List<NoticeInfo_Json> notice;

    // 하드레벨
    public List<HardLevelInfo> hardLevelList;

    // 코인세일
    public List<CoinSaleList_Json> coinSaleList;
    public CoinSaleInfo_Json coinSaleInfo;

    public List<PopupList_Json> popupList;

    public List<TutorialFlag> logTutorial; // 1122 추가.튜토리얼 정보 로깅
    public Network.contents.Respnse_Welcomeback welcomeback; // 1122 추가.복귀유저 이벤트.
    public int ad_game_fail_available_cnt;

    // 0517 추가 : 클라이언트에서 저장해야하는 배열 사이즈와 서버로 올려야 하는 카운트 사이즈가 달라서, 연결 대차용 목적으로 사용.
    public List<int> starPointList; // 0517 추가

    /// <summary>
    /// ClearAllData on this container can reset the level lists without replacing this reference.
    /// </summary>
    public NewGameLevelDataContainer newLevelsInfo;
    public int MaxLevelData; // 결과를 받는 식별자
}
