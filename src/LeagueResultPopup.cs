/*
 * Shows the league outcome once a league ends. InitPopup picks a localized message from nextTier
 * and the upOrDown direction, plays the matching sound and sends one analytics event with reward
 * and progress details, so the public fields must be filled before ShowPopup. ShowPopup runs
 * InitPopup and then the open tween. When that tween ends, SpawnDirection places a pooled effect
 * chosen from upOrDown and curreuntTier. isTween blocks the buttons and both tween paths while an
 * animation runs, and TweenCompClose restores popup state, hides the blocker when
 * POPUP_DEFINE.IsEmpty reports true and despawns the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using PathologicalGames;
using System;

public class LeagueResultPopup : PopupSingleton<LeagueResultPopup>
{
    /// <summary>
    /// Root object that ShowPopup turns on and TweenCompClose turns off.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;

    public UnityEngine.UI.Text informText;					// 정보 글

    public Transform popupTransform;
    public UnityEngine.UI.Text popupNameText;

    public int curreuntTier;        // 현재 리그
    public int nextTier;            // 다음 리그
    /// <summary>
    /// Read as upOrDown + 1: -1 is a demotion, 0 a stay and 1 a promotion; any other value leaves
    /// the message empty, plays no sound and sends no event.
    /// </summary>
    public int upOrDown;            // 계급 오르기 or 내려가기
    /// <summary>
    /// Subtracted from the current game_level to report levels gained during the league, e.g. 45 -
    /// 40 = 5.
    /// </summary>
    public int at_level;
    public int league_day_spent;
    public int earnedCoinCount;     // 획득 코인양
    public int earnedItemID;        //획득 아이템 아이디
    public int earnedItemCount;     //획득 아이템 수     

    /// <summary>
    /// True while the open or close tween runs; ShowPopup, Close and OKButton return early while it
    /// is set.
    /// </summary>
    public bool isTween;

    protected LeagueResultPopup() { }

    /// <summary>
    /// Runs before the open tween, since it fills informText and raises the lobby blocker; nextTier
    /// only picks the tier name, so a value outside 0 to 4 leaves the name empty in the message.
    /// </summary>
    public void InitPopup()
    {
        string tierName = string.Empty;
        switch (nextTier)
        {
            case 0: tierName = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Beginner"); break;
            case 1: tierName = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Bronze"); break;
            case 2: tierName = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Silver"); break;
            case 3: tierName = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Gold"); break;
            case 4: tierName = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Sapphire"); break;
        }

        // Records the finished league on the device with the tier left, the ranking and the
        // current honor points, whatever the direction.
        AppEventInfo.leagueFinished.SaveToDevice(curreuntTier, GetLeagueRank(), Singleton<NetworkManager>.Instance.userInfo.league_honor_point);

        string inform = string.Empty;
        // Shifting by one maps the directions -1, 0, 1 onto cases 0, 1, 2; each case pairs a
        // sound, a format string that takes the tier name and one analytics event.
        switch (upOrDown + 1)
        {
            case 0:
                AudioManager.PlayEffect(SoundCommon.LEAGUE_DEMOTION, false);
                inform = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Down"), tierName);
                RankDownAppEvent();
                break;
            case 1:
                AudioManager.PlayEffect(SoundCommon.LEAGUE_STAY, false);
                inform = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Stay"), tierName);
                RankStayAppEvent();
                break;
            case 2:
                AudioManager.PlayEffect(SoundCommon.LEAGUE_PROMOTION, false);
                inform = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Up"), tierName);
                RankUpAppEvent();
                break;
        }

        Singleton<LocaleManager>.Instance.UpdateFont(informText);
        informText.text = inform;

        // Turns the lobby's PopupBlocker on; TweenCompClose turns it off again only when
        // POPUP_DEFINE.IsEmpty.
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
    }

    /// <summary>
    /// Outside the lobby scene the ranking is reported as 0; in the lobby it is the userRanking
    /// held by LeagueRewardPopup.
    /// </summary>
    private int GetLeagueRank()
    {
        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            return 0;

        return PopupSingleton<LeagueRewardPopup>.Instance.userRanking;
    }

    /// <summary>
    /// Loads the stored count for this curreuntTier and nextTier pair, adds one, saves it back and
    /// returns it, e.g. stored 2 gives 3; every call bumps the stored count, so two calls for one
    /// event count twice.
    /// </summary>
    private int GetRankUpCount()
    {
        int _count = Singleton<LocalDataManager>.Instance.LoadLeagueRankUp(curreuntTier, nextTier) + 1;
        Singleton<LocalDataManager>.Instance.SaveLeagueRankUp(curreuntTier, nextTier, _count);

        return _count;
    }

    /// <summary>
    /// Same load, increment and save as GetRankUpCount, on the separate stay counter for the tier
    /// pair.
    /// </summary>
    private int GetRankStayCount()
    {
        int _count = Singleton<LocalDataManager>.Instance.LoadLeagueRankStay(curreuntTier, nextTier) + 1;
        Singleton<LocalDataManager>.Instance.SaveLeagueRankStay(curreuntTier, nextTier, _count);

        return _count;
    }

    /// <summary>
    /// Same load, increment and save as GetRankUpCount, on the separate demotion counter for the
    /// tier pair.
    /// </summary>
    private int GetRankDownCount()
    {
        int _count = Singleton<LocalDataManager>.Instance.LoadLeagueRankDown(curreuntTier, nextTier) + 1;
        Singleton<LocalDataManager>.Instance.SaveLeagueRankDown(curreuntTier, nextTier, _count);

        return _count;
    }

    /// <summary>
    /// Item ID 0 means coins only; otherwise the item is looked up in the network item list by iid,
    /// item_type 1 or 2 gives a named label, and any other type or an item not found gives ETC.
    /// </summary>
    private string GetRewardType()
    {
        if (earnedItemID == 0)
            return "Coin Only";

        ItemList_Json itemInfo = Singleton<NetworkManager>.Instance.itemList.Find(delegate (ItemList_Json item)
        {
            return item.iid == earnedItemID;
        });

        if (itemInfo != null)
        {
            if (itemInfo.item_type == 1)
                return "Coin and Start Item";
            else if (itemInfo.item_type == 2)
                return "Coin and Ingame Item";
        }

        return "ETC";
    }

    private string GetRewardTypeSpecific()
    {
        // The builder is shared through GameUtils, so it is cleared first and its text copied out
        // with ToString; e.g. 500 coins with item 3 x2 gives "Coin +500 Type 3 +2", and item ID 0
        // stops at "Coin +500".
        GameUtils.tempStringBuilder.Length = 0;
        GameUtils.tempStringBuilder.AppendFormat("Coin +{0}", earnedCoinCount);

        if (earnedItemID == 0)
            return GameUtils.tempStringBuilder.ToString();

        GameUtils.tempStringBuilder.AppendFormat(" Type {0} +{1}", earnedItemID, earnedItemCount);
        return GameUtils.tempStringBuilder.ToString();
    }

    /// <summary>
    /// Returns None without an item, else only the item part, e.g. "Type 3 +2".
    /// </summary>
    private string GetRewardItemSpecific()
    {
        if (earnedItemID == 0)
            return "None";

        GameUtils.tempStringBuilder.Length = 0;
        GameUtils.tempStringBuilder.AppendFormat("Type {0} +{1}", earnedItemID, earnedItemCount);
        return GameUtils.tempStringBuilder.ToString();
    }

    /// <summary>
    /// Builds and sends the promotion event; shared player parameters come from SetParam, and the
    /// event value is the current league honor points as a float.
    /// </summary>
    private void RankUpAppEvent()
    {
        Dictionary<string, object> _params = new Dictionary<string, object>();
        float _totalHonor = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;

        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        // Backs the reward out of the current balance, e.g. 1200 coins with 200 earned gives 1000.
        _params["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - earnedCoinCount;
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        _params["PLAYER_UP_LEAGUE"] = nextTier;
        _params["LEAGUE_LEVEL_PROGRESSION"] = Singleton<NetworkManager>.Instance.userInfo.game_level - at_level;
        // Calling GetRankUpCount here also bumps the saved promotion counter.
        _params["PLAYER_LEAGUE_UP_COUNT"] = GetRankUpCount();
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_TOTAL_MEDAL_POINT);
        _params["PLAYER_RANKING_IN_LEAGUE"] = GetLeagueRank();
        _params["REWARD_TYPE"] = GetRewardType();
        _params["REWARD_TYPE_SPECIFIC"] = GetRewardTypeSpecific();
        _params["REWARD_COIN_SPECIFIC"] = earnedCoinCount;
        _params["REWARD_ITEM_SPECIFIC"] = GetRewardItemSpecific();
        _params["DAYS_SPENT_GETTING_REWARD"] = league_day_spent;

        Singleton<FacebookManager>.Instance.SendAppEvent("LEAGUE_RESULT_UP_M", _totalHonor, _params);
    }

    /// <summary>
    /// Same payload as RankUpAppEvent, keyed for staying, with the stay counter and the
    /// LEAGUE_RESULT_STAY_M event.
    /// </summary>
    private void RankStayAppEvent()
    {
        Dictionary<string, object> _params = new Dictionary<string, object>();
        float _totalHonor = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;

        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        _params["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - earnedCoinCount;
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        _params["PLAYER_STAY_LEAGUE"] = nextTier;
        _params["PLAYER_LEAGUE_STAY_COUNT"] = GetRankStayCount();
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_TOTAL_MEDAL_POINT);
        _params["PLAYER_RANKING_IN_LEAGUE"] = GetLeagueRank();
        _params["REWARD_TYPE"] = GetRewardType();
        _params["REWARD_TYPE_SPECIFIC"] = GetRewardTypeSpecific();
        _params["REWARD_COIN_SPECIFIC"] = earnedCoinCount;
        _params["REWARD_ITEM_SPECIFIC"] = GetRewardItemSpecific();
        _params["LEAGUE_LEVEL_PROGRESSION"] = Singleton<NetworkManager>.Instance.userInfo.game_level - at_level;
        _params["DAYS_SPENT_GETTING_REWARD"] = league_day_spent;

        Singleton<FacebookManager>.Instance.SendAppEvent("LEAGUE_RESULT_STAY_M", _totalHonor, _params);
    }

    /// <summary>
    /// Demotion version, using the down counter and the LEAGUE_RESULT_DOWN_M event.
    /// </summary>
    private void RankDownAppEvent()
    {
        Dictionary<string, object> _params = new Dictionary<string, object>();
        float _totalHonor = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;

        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        _params["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - earnedCoinCount;
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        _params["PLAYER_DOWN_LEAGUE"] = nextTier;
        _params["PLAYER_LEAGUE_DOWN_COUNT"] = GetRankDownCount();
        AppEventParam.AppEventParameters.SetParam(_params, AppEventParam.ParamType.PLAYER_TOTAL_MEDAL_POINT);
        _params["PLAYER_RANKING_IN_LEAGUE"] = GetLeagueRank();
        _params["REWARD_TYPE"] = GetRewardType();
        _params["REWARD_TYPE_SPECIFIC"] = GetRewardTypeSpecific();
        _params["REWARD_COIN_SPECIFIC"] = earnedCoinCount;
        _params["REWARD_ITEM_SPECIFIC"] = GetRewardItemSpecific();
        _params["LEAGUE_LEVEL_PROGRESSION"] = Singleton<NetworkManager>.Instance.userInfo.game_level - at_level;
        _params["DAYS_SPENT_GETTING_REWARD"] = league_day_spent;

        Singleton<FacebookManager>.Instance.SendAppEvent("LEAGUE_RESULT_DOWN_M", _totalHonor, _params);
    }

    /// <summary>
    /// Ignored mid-tween; sets POPUP_STATE to 32, fills content and sends analytics through
    /// InitPopup, then shows Switch and starts the open tween with TweenComp as its callback.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween) return;
        POPUP_DEFINE.POPUP_STATE = 32;
        InitPopup();

        isTween = true;

        Switch.SetActive (true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    /// <summary>
    /// Runs when the open tween finishes: unlocks input and only then spawns the effect on the
    /// opened popup.
    /// </summary>
    public void TweenComp()
    {
        isTween = false;
        SpawnDirection();
    }

    public void Close()
    {
        if (isTween) return;
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Close-tween callback that resets POPUP_STATE, unlocks input and resets the lobby UI depth.
    /// </summary>
    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = false;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);

        // The blocker stays on unless POPUP_DEFINE.IsEmpty.
        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);

        Switch.SetActive (false);

        // spawn is only set by SpawnDirection; the IsSpawned check skips the despawn when the pool
        // no longer holds it as spawned.
        if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(spawn))
            PoolManager.Pools["PoolManager_Stage"].Despawn(spawn);
    }

    /// <summary>
    /// Without a connection the league icon flag and lobby button are hidden, the popup closes and
    /// 4 is added to POPUP_DEFINE; otherwise 33 is added and the popup closes.
    /// </summary>
    public void OKButton()
    {
        if (isTween) return;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
            Close();

            POPUP_DEFINE.Add(4);
            return;
        }

        POPUP_DEFINE.Add(33);
        Close();
    }

    /// <summary>
    /// Effect last spawned by SpawnDirection, kept so TweenCompClose can return it to the pool.
    /// </summary>
    private Transform spawn;
    /// <summary>
    /// Builds the effect name as FX_Rank plus direction plus the tier left, e.g. upOrDown 1 and
    /// curreuntTier 2 give FX_RankUpSilver; a value outside the cases leaves that part off the
    /// name.
    /// </summary>
    public void SpawnDirection()
    {
        string effectName = "FX_Rank";
        switch (upOrDown + 1)
        {
            case 0: effectName += "Down"; break;
            case 1: effectName += "Same"; break;
            case 2: effectName += "Up"; break;
        }

        switch (curreuntTier)
        {
            case 0: effectName += "Beginner"; break;
            case 1: effectName += "Bronze"; break;
            case 2: effectName += "Silver"; break;
            case 3: effectName += "Gold"; break;
            case 4: effectName += "Sapphire"; break;
        }

        spawn = PoolManager.Pools["PoolManager_Stage"].Spawn(effectName);
        // Parented under popupTransform, reset to unit scale, placed at anchored (0, 101) and
        // moved last so it draws above the popup's other children.
        spawn.SetParent(popupTransform);

        spawn.localScale = new Vector3(1f, 1f, 1f);
        spawn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 101f);
        spawn.SetAsLastSibling();
    }
}
