/*
 * Builds analytics events for many game moments and hands each to SendAppEvent with an event name,
 * a revenue amount of zero and a fresh string-to-object parameter dictionary. Each method fills
 * that dictionary from its own arguments and from shared state: NetworkManager.userInfo,
 * LocalDataManager, LifeManager, LocaleManager, EventSaleManager and the static fields of
 * GameGlobalData. Some methods build common keys through AppEventParam.AppEventParameters.SetParam
 * instead of writing them by hand. Many methods read userInfo fields with no null check, so
 * userInfo must be loaded before they run. Two methods also change shared state:
 * SendAppEventOFFCAUID sets isSendOff, and SendAppEventSpecialPackPurchased resets
 * GameGlobalData.specialPkgWhere and calls EventSaleManager.AddPurchaseOrder.
 */
using System.Collections.Generic;
using UnityEngine;
public partial class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Reports the first time the player runs out of lives. The player id comes from
	/// LocalDataManager.GetCAUID, while the level comes from the server-side userInfo.game_level.
	/// </summary>
	public void SendAppEventFirstZeroLife()
	{
		// The event is built only while IsEarnFreeLifeForFirstZeroLife returns false; once it
		// returns true, calls to this method do nothing.
		if (!Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
			dictionary["LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
			// Every event in this class reports a revenue of zero; this nullable local only
			// carries that zero into SendAppEvent.
			float? revenuAmount = 0f;
			SendAppEvent("ZERO_LIFE_IN_LIFETIME_M", revenuAmount, dictionary);
		}
	}

	/// <summary>
	/// Records the given action string together with the level now being played, read from
	/// GameGlobalData.NowPlayLevel rather than from userInfo.
	/// </summary>
	public void SendAppEventMissmatchShow(string show)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["MISS_MATCH_ACTION"] = show;
		dictionary["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;
		float? revenuAmount = 0f;
		SendAppEvent("MISS_MATCH_FORCE_HINT", revenuAmount, dictionary);
	}

	public void SendAppEventScoringUnsatisfied(int bronzeScore, int counting, int currentScore)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;
		// The bronze score threshold is the value reported as the target score.
		dictionary["TARGET_SCORE"] = bronzeScore;
		dictionary["CURRENT_SCORE"] = currentScore;
		float? revenuAmount = 0f;
		SendAppEvent("SCORING_UNSATISFIED_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Records the finale time passed in, along with the current level and the moves left, both
	/// read from GameGlobalData at the moment of the call.
	/// </summary>
	public void SendAppEventFinaleTime(int time)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["FINALE_TIME"] = time;
		dictionary["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;
		dictionary["REMAIN_MOVE"] = GameGlobalData.remainMoveCount;
		float? revenuAmount = 0f;
		SendAppEvent("FINALE_TIME_EARNED", revenuAmount, dictionary);
	}

	public void SendAppEventFBLOGIN(string locationString, int clicked)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["LOCATION_NAME"] = locationString;
		dictionary["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;
		// The life count is read from LifeManager at send time, so it reflects lives before any
		// change the caller makes afterwards.
		dictionary["LIFE_INFO"] = Singleton<LifeManager>.Instance.life;
		dictionary["LOGIN_BUTTON_CLICKED"] = clicked;
		float? revenuAmount = 0f;
		SendAppEvent("FB_LOGIN_INDUCEMENT_FUNNEL_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Key strings are exactly what the receiving side sees, so changing the spelling of any key
	/// here, such as UPDATE_TPYE, changes which parameter gets reported.
	/// </summary>
	public void SendAppEventUpdatePopup(string type, string clicked)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["UPDATE_TPYE"] = type;
		dictionary["CLICK_BUTTON"] = clicked;
		float? revenuAmount = 0f;
		SendAppEvent("FB_FORCE_UPDATE_STATE_M", revenuAmount, dictionary);
	}

	public void SendAppEventReviewPopup(string inpressionStr)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// This method reads the player id straight from userInfo.ca_uid, whereas some other
		// methods use LocalDataManager.GetCAUID; the two sources can hold different values.
		dictionary["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dictionary["LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dictionary["POPUP_INFO"] = inpressionStr;
		float? revenuAmount = 0f;
		SendAppEvent("REVIEW_POPUP_2_M", revenuAmount, dictionary);
	}

	public void SendAppEventShareButton(string inpressionStr)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dictionary["POPUP_INFO"] = inpressionStr;
		float? revenuAmount = 0f;
		SendAppEvent("GUEST_SHARE_LOGIN_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Turns two integer codes into fixed label strings, so callers pass numbers and the event
	/// carries readable text.
	/// </summary>
	public void SendAppEventStarterPack(int popupInfo, int popupLocation, float price = 0f)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dictionary["LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		// Codes 0 to 3 map to four labels, for example 2 gives "Buy_Button_Starter_Popup"; any
		// other value, including negatives, is reported as "Null".
		if (popupInfo == 0)
		{
			dictionary["POPUP_INFO"] = "Show_Starter_Popup";
		}
		else if (popupInfo == 1)
		{
			dictionary["POPUP_INFO"] = "Exit_Button_Starter_Popup";
		}
		else if (popupInfo == 2)
		{
			dictionary["POPUP_INFO"] = "Buy_Button_Starter_Popup";
		}
		else if (popupInfo == 3)
		{
			dictionary["POPUP_INFO"] = "Purchased";
		}
		else
		{
			dictionary["POPUP_INFO"] = "Null";
		}
		// Codes 0 to 7 map to eight location labels, for example 6 gives
		// "5Moves_Try_Level_Fail_Slide"; any other value is reported as "Null".
		if (popupLocation == 0)
		{
			dictionary["POPUP_LOCATION"] = "Connect_Game";
		}
		else if (popupLocation == 1)
		{
			dictionary["POPUP_LOCATION"] = "Open_Coin_Store_By_Lobby";
		}
		else if (popupLocation == 2)
		{
			dictionary["POPUP_LOCATION"] = "Open_Life_Store_By_Lobby";
		}
		else if (popupLocation == 3)
		{
			dictionary["POPUP_LOCATION"] = "Life_Store_Try_Level_Start";
		}
		else if (popupLocation == 4)
		{
			dictionary["POPUP_LOCATION"] = "Booster_Try_Level_Start";
		}
		else if (popupLocation == 5)
		{
			dictionary["POPUP_LOCATION"] = "Bosster_Try_Ingame";
		}
		else if (popupLocation == 6)
		{
			dictionary["POPUP_LOCATION"] = "5Moves_Try_Level_Fail_Slide";
		}
		else if (popupLocation == 7)
		{
			dictionary["POPUP_LOCATION"] = "Before_Level_Start";
		}
		else
		{
			dictionary["POPUP_LOCATION"] = "Null";
		}
		float? revenuAmount = 0f;
		SendAppEvent("STARTER_PACKAGE_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// All six flags are passed through unchanged as strings, so the caller decides their format.
	/// </summary>
	public void SendAppEventStartItem(string useC, string buyC, string useCh, string buyCh, string useETC, string buyETC)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["INDUCEMENT_USE_CLICKED"] = useC;
		dictionary["INDUCEMENT_BUY_CLICKED"] = buyC;
		dictionary["INDUCEMENT_USE_CHECKED"] = useCh;
		dictionary["INDUCEMENT_BUY_CHECKED"] = buyCh;
		dictionary["INDUCEMENT_USE_ETC_CHECKED"] = useETC;
		dictionary["INDUCEMENT_BUY_ETC_CHECKED"] = buyETC;
		float? revenuAmount = 0f;
		SendAppEvent("START_ITEM_USE_INDUCEMENT_M_2", revenuAmount, dictionary);
	}

	/// <summary>
	/// Builds a wide profile of the player when a rewarded ad finishes: install age, payer status,
	/// session count, time of day, progress, coin balance and time since the last session, plus the
	/// reward.
	/// </summary>
	public void SendAppEventADRewardComplete(string acessStr, string rewardType, int amount, string location = "")
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		// Exactly 28 days since registration already counts as "More than 28 days".
		if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago >= 28)
		{
			dictionary["SHOWN_TO_WHOM"] = "More than 28 days since installed";
		}
		else
		{
			dictionary["SHOWN_TO_WHOM"] = "Less than 28 days since installed";
		}
		// A pay count of zero or below reports "NO"; any positive count reports "YES".
		if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
		{
			dictionary["DID_PLAYER_EVER_PAY"] = "YES";
		}
		else
		{
			dictionary["DID_PLAYER_EVER_PAY"] = "NO";
		}
		dictionary["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		dictionary["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
		dictionary["TIME_STAMP_DAY"] = GameUtils.GetAppEventNowDayOfWeek();
		dictionary["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowTime();
		// The highest playable level is reported as one above the level now being played.
		dictionary["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = GameGlobalData.NowPlayLevel + 1;
		// Integer division groups 15 levels per stage, offset by 2 here: NowPlayLevel 15 gives 14
		// / 15 + 2 = 2, and 16 gives 15 / 15 + 2 = 3.
		dictionary["PLAYER_STAGE_HIGHEST_PLAYABLE"] = (GameGlobalData.NowPlayLevel - 1) / 15 + 2;
		dictionary["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
		dictionary["PLAYER_HOURS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerHoursSinceLastSession();
		dictionary["PLAYER_DAYS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerDaysSinceLastSession();
		dictionary["ACCESSED_BY"] = acessStr;
		// WHERE is set only for the lobby and in-game scenes; in any other scene the key is left
		// out of the event.
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			dictionary["WHERE"] = "Lobby";
		}
		else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
		{
			dictionary["WHERE"] = "In-game";
		}
		// Coin rewards share GameUtils.tempStringBuilder, a static buffer, so its length is set to
		// 0 before use. The second ToString keeps the first text and adds the location: 50 coins
		// at "shop" gives "Coin+50", then "Coin+50 : shop".
		if (rewardType == "Coin")
		{
			GameUtils.tempStringBuilder.Length = 0;
			GameUtils.tempStringBuilder.AppendFormat("{0}+{1}", rewardType, amount);
			dictionary["AD_REWARD_TYPE"] = GameUtils.tempStringBuilder.ToString();
			GameUtils.tempStringBuilder.AppendFormat(" : {0}", location);
			dictionary["AD_REWARD_TYPE_SPECIFIC"] = GameUtils.tempStringBuilder.ToString();
		}
		else
		{
			// Rewards other than coins report the bare type and then type plus amount, for example
			// "Life" and "Life+1", with no location.
			dictionary["AD_REWARD_TYPE"] = rewardType;
			dictionary["AD_REWARD_TYPE_SPECIFIC"] = rewardType + "+" + amount.ToString();
		}
		float? revenuAmount = 0f;
		string value = string.Empty;
		// The platform label depends only on Version_TP.isAmazon, so every build that is not
		// Amazon reports "Mobile Android".
		if (Singleton<Version_TP>.Instance.isAmazon)
		{
			value = "Mobile Amazon";
		}
		else
		{
			value = "Mobile Android";
		}
		dictionary["PLATFORM"] = value;
		SendAppEvent("REWARD_AD_WATCHING_COMPLETED_M_1", revenuAmount, dictionary);
	}

	/// <summary>
	/// The action arrives as a string code: "0" to "3" map to click labels, and any other string,
	/// including an empty one, gives "Null".
	/// </summary>
	public void SendAppEventMiniMap(string playerStage, string action, string moveTo)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dictionary["INTO_MINIMAP"] = playerStage;
		switch (action)
		{
		case "0":
			dictionary["CLICK_INFO"] = "Click exit button";
			break;
		case "1":
			dictionary["CLICK_INFO"] = "Click empty space";
			break;
		case "2":
			dictionary["CLICK_INFO"] = "Click move stage";
			break;
		case "3":
			dictionary["CLICK_INFO"] = "Click home button";
			break;
		default:
			dictionary["CLICK_INFO"] = "Null";
			break;
		}
		dictionary["MAP_MOVE"] = moveTo;
		float? revenuAmount = 0f;
		SendAppEvent("Minimap_Action_Tracking_M", revenuAmount, dictionary);
	}

	public void SendAppEventLocaleNotExist(string key)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// Uses the locale code currently held in LocaleManager, the locale in which the key lookup
		// failed.
		dictionary["LOCALE_CODE"] = Singleton<LocaleManager>.Instance.LocaleCode.ToString();
		dictionary["KEY"] = key;
		float? revenuAmount = 0f;
		SendAppEvent("LOCALE_KEY_NOT_EXIST", revenuAmount, dictionary);
	}

	public void SendAppEventBUNNYTUTO(string state)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["STATE"] = state;
		float? revenuAmount = 0f;
		SendAppEvent("NOT_RECEIVE_BUNNY_TUTO", revenuAmount, dictionary);
	}

	public void SendAppEventFinalFreezing(string state)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["STATE"] = state;
		dictionary["LEVEL"] = GameGlobalData.NowPlayLevel;
		float? revenuAmount = 0f;
		SendAppEvent("FREEZING_FINALE", revenuAmount, dictionary);
	}

	public void SendAppEventBackgoundCAUID(float time)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["DURATION"] = time;
		// This method reads the language through LoadLocaleCode(), while the missing-key event
		// above uses the LocaleCode property.
		dictionary["PLAYER_LANGUAGE"] = Singleton<LocaleManager>.Instance.LoadLocaleCode().ToString();
		dictionary["PLAYER_COUNTRY"] = Singleton<LocalDataManager>.Instance.GetCountryCode();
		float? revenuAmount = 0f;
		SendAppEvent("GET_CAUID_BACKGROUND", revenuAmount, dictionary);
	}

	/// <summary>
	/// Reports a league timing failure and, unlike most methods here, works even when userInfo is
	/// null.
	/// </summary>
	public void SendAppLeagueTimeFailed()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		string value = "N/A";
		// The id is reported only when userInfo exists and ca_uid is neither null nor the
		// placeholder values "none" or "off"; otherwise "N/A" is sent.
		if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
		{
			value = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		}
		dictionary["PLAYER_UID"] = value;
		float? revenuAmount = 0f;
		SendAppEvent("LEAGUE_TIME_FAILED", revenuAmount, dictionary);
	}

	public void SendAppEventOFFCAUID()
	{
		// isSendOff is set before the event is built, so this event goes out at most once until
		// something else clears the flag.
		if (!isSendOff)
		{
			isSendOff = true;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// A null ca_uid, "none" and "off" are all reported as "off"; any other value is
			// reported as "OK", and the id itself is never sent.
			if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
			{
				dictionary["CA_UID"] = "off";
			}
			else if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none" || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off")
			{
				dictionary["CA_UID"] = "off";
			}
			else
			{
				dictionary["CA_UID"] = "OK";
			}
			float? revenuAmount = 0f;
			SendAppEvent("OFF_CA_UID", revenuAmount, dictionary);
		}
	}

	/// <summary>
	/// Two id keys are sent: PLAYER_UID from LocalDataManager, and PLAYER_CAUID from userInfo
	/// through the same guarded check used in SendAppLeagueTimeFailed.
	/// </summary>
	public void SendAppEventCrystalComplete(int currentLevel, int totalBronze, int totalSilver, int totalGold, int totalCrystal, string rewardType, string rewardSpecific, string accessedBy)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		string value = "N/A";
		if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
		{
			value = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		}
		dictionary["PLAYER_CAUID"] = value;
		dictionary["CRYSTAL_TROPHY_LEVEL_INFO"] = currentLevel;
		dictionary["CRYSTAL_TROPHY_LEVEL_SUM"] = totalCrystal;
		dictionary["GOLD_TROPHY_LEVEL_SUM"] = totalGold;
		dictionary["SILVER_TROPHY_LEVEL_SUM"] = totalSilver;
		dictionary["BRONZE_TROPHY_LEVEL_SUM"] = totalBronze;
		dictionary["CRYSTAL_TROPHY_REWARD_TYPE"] = rewardType;
		dictionary["CRYSTAL_TROPHY_TYPE_SPECIFIC"] = rewardSpecific;
		dictionary["ACCESSED_BY"] = accessedBy;
		// Payer status, life balance, highest level and highest stage come from GameUtils helpers
		// here, not from the inline formulas in SendAppEventADRewardComplete.
		dictionary["DID_PLAYER_EVER_PAY"] = GameUtils.GetAppEventPayCount();
		dictionary["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		dictionary["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
		dictionary["PLAYER_LIFE_BALANCE_BEFORE_EVENT"] = GameUtils.GetAppEventCurrentLife();
		dictionary["TIME_STAMP_DAY"] = GameUtils.GetAppEventNowDayOfWeek();
		dictionary["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowTime();
		dictionary["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = GameUtils.GetAppEventHighestLevel();
		dictionary["PLAYER_STAGE_HIGHEST_PLAYABLE"] = GameUtils.GetAppEventHighestStage();
		dictionary["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
		dictionary["PLAYER_HOURS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerHoursSinceLastSession();
		dictionary["PLAYER_DAYS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerDaysSinceLastSession();
		float? revenuAmount = 0f;
		SendAppEvent("CRYSTAL_TROPHY_COMPLETED_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Records an item spent at the given level and moment, with the same pair of player ids as the
	/// crystal trophy event.
	/// </summary>
	public void SendAppEventItemSpend(int currentLevel, string when, int itemID)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		string value = "N/A";
		if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
		{
			value = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		}
		dictionary["PLAYER_CAUID"] = value;
		dictionary["LEVEL_INFO"] = currentLevel;
		dictionary["WHEN"] = when;
		dictionary["ITEM_ID"] = itemID;
		float? revenuAmount = 0f;
		SendAppEvent("CRYSTAL_TROPHY_ITEM_SPEND_M", revenuAmount, dictionary);
	}

	public void SendAppEventInterstitialWatchingComplete(string adType)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// Reads pay_count before the userInfo null check below, so userInfo must already be set
		// when this method is called.
		dictionary["DID_PLAYER_EVER_PAY"] = ((Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0) ? "NO" : "YES");
		dictionary["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		// Install age here comes from NetworkManager.days_last_install, not from
		// userInfo.reg_since_ago as in the other events.
		dictionary["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.days_last_install;
		string value = "N/A";
		// A Facebook login wins: the id becomes "FB-" plus fb_uid. Otherwise a real ca_uid gives
		// "GUEST-" plus ca_uid, and anything else leaves "N/A".
		if (Singleton<NetworkManager>.Instance.userInfo != null)
		{
			if (Singleton<FacebookManager>.Instance.isFBLogin)
			{
				value = "FB-" + Singleton<NetworkManager>.Instance.userInfo.fb_uid;
			}
			else if (Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
			{
				value = "GUEST-" + Singleton<NetworkManager>.Instance.userInfo.ca_uid;
			}
		}
		dictionary["PLAYER_UID"] = value;
		dictionary["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		// Stage is 15 levels per stage, starting at 1: game_level 1 to 15 gives 1, 16 gives 2, and
		// 31 gives 3.
		dictionary["PLAYER_STAGE_HIGHEST_PLAYABLE"] = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
		dictionary["INTERSTITAL_AD_TYPE"] = adType;
		dictionary["INTERSTITAL_AD_VIEW_TYPE"] = "Video AD";
		string value2 = string.Empty;
		if (Singleton<Version_TP>.Instance.isAmazon)
		{
			value2 = "Mobile Amazon";
		}
		else
		{
			value2 = "Mobile Android";
		}
		dictionary["PLATFORM"] = value2;
		float? revenuAmount = 0f;
		SendAppEvent("INTERSTITAL_AD_WATCHING_COMPLETED_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Builds the purchase event for a special pack by combining player profile, current progress,
	/// session statistics, the coin shop context, the product and the place where the pack was
	/// opened.
	/// </summary>
	public void SendAppEventSpecialPackPurchased(int position, int purchaseCount)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// DayOfWeek.ToString() gives the English day name, such as "Monday", from the device's
		// local clock.
		dictionary["TIME_STAMP_DAY"] = System.DateTime.Now.DayOfWeek.ToString();
		dictionary["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();
		dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		dictionary["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
		dictionary["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
		dictionary["PLAYER_DAYS_SINCE_LAST_LOGIN"] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;
		dictionary["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		// Both values start at -1. On a treasure level the stage stays -1 and the level number
		// comes from NowPlayTreasureLevel.
		int value = -1;
		int value2 = -1;
		if (!GameGlobalData.isTreauseLevel)
		{
			// Same 15-levels-per-stage grouping as the interstitial event, for example level 46
			// gives 45 / 15 + 1 = 4.
			value = (GameGlobalData.NowPlayLevel - 1) / 15 + 1;
			value2 = GameGlobalData.NowPlayLevel;
		}
		else
		{
			value2 = GameGlobalData.NowPlayTreasureLevel;
		}
		dictionary["STAGE_NUMBER"] = value;
		dictionary["LEVEL_NUMBER"] = value2;
		// Fractional seconds are dropped first, then the result is rounded to the nearest ten with
		// a remainder of 5 rounding up: 74 gives 70, 75 gives 80, and 4 gives 0.
		int totalSeconds = (int)(System.DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds;
		int value3 = 0;
		if (totalSeconds % 10 > 4)
		{
			value3 = totalSeconds / 10 * 10 + 10;
		}
		else
		{
			value3 = totalSeconds / 10 * 10;
		}
		dictionary["SESSION_TIME_IN_SECONDS"] = value3;
		dictionary["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		dictionary["SESSION_COUNT_CLEAR"] = GameGlobalData.sessionCleartCount;
		dictionary["SESSION_COUNT_FAIL"] = GameGlobalData.sessionFailCount;
		// CoinShopLocation values 0 to 5 map to labels; any other value leaves
		// NEEDED_COINS_FOR_WHAT out of the event.
		if (GameGlobalData.CoinShopLocation == 0)
		{
			dictionary["NEEDED_COINS_FOR_WHAT"] = "N/A";
		}
		else if (GameGlobalData.CoinShopLocation == 1)
		{
			dictionary["NEEDED_COINS_FOR_WHAT"] = "START ITEM";
		}
		else if (GameGlobalData.CoinShopLocation == 2)
		{
			dictionary["NEEDED_COINS_FOR_WHAT"] = "INGAME ITEM";
		}
		else if (GameGlobalData.CoinShopLocation == 3)
		{
			dictionary["NEEDED_COINS_FOR_WHAT"] = "MOVE ITEM";
		}
		else if (GameGlobalData.CoinShopLocation == 4)
		{
			dictionary["NEEDED_COINS_FOR_WHAT"] = "LIFE ITEM";
		}
		else if (GameGlobalData.CoinShopLocation == 5)
		{
			dictionary["NEEDED_COINS_FOR_WHAT"] = "EVENT POPUP";
		}
		dictionary["HOW_MANY_COIN"] = GameGlobalData.coinPurchaseInfo.purchaseCoin;
		dictionary["PRICE_IN_DOLLAR"] = GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar;
		// Four product types have their own label; every other eProductType value is reported as
		// "Bundle TeddyBear".
		if (GameGlobalData.productType == GameGlobalData.eProductType.STARTER_PACK_1)
		{
			dictionary["PRODUCT_TYPE"] = "Starter TeddyBear";
		}
		else if (GameGlobalData.productType == GameGlobalData.eProductType.GENERAL_PACK)
		{
			dictionary["PRODUCT_TYPE"] = "Regular Coin TeddyBear";
		}
		else if (GameGlobalData.productType == GameGlobalData.eProductType.LABOR_PACK)
		{
			dictionary["PRODUCT_TYPE"] = "Larbor TeddyBear";
		}
		else if (GameGlobalData.productType == GameGlobalData.eProductType.EXCLUSIVE_PACK)
		{
			dictionary["PRODUCT_TYPE"] = "Exclusive TeddyBear";
		}
		else
		{
			dictionary["PRODUCT_TYPE"] = "Bundle TeddyBear";
		}
		dictionary["PRODUCT_SPECIFIC"] = GameGlobalData.productSpecific;
		dictionary["PRODUCT_ID_INTERNAL"] = GameGlobalData.productID;
		// For START_POPUP_ the enum name is joined with the EventSaleManager play count, for
		// example a count of 3 gives "START_POPUP_3"; every other location sends only its enum
		// name.
		if (GameGlobalData.specialPkgWhere == GameGlobalData.eSpecialPkgWhere.START_POPUP_)
		{
			dictionary["ACCESSED_FROM_WHERE"] = GameGlobalData.specialPkgWhere + Singleton<EventSaleManager>.Instance.totalPlayCount.ToString();
		}
		else
		{
			dictionary["ACCESSED_FROM_WHERE"] = GameGlobalData.specialPkgWhere.ToString();
		}
		// The origin is reset after it has been read, so a later purchase reports LOBBY_START
		// unless its caller sets another location first.
		GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.LOBBY_START;
		// AddPurchaseOrder runs once for each purchase event sent, and the string it returns is
		// reported as the position order.
		string value4 = Singleton<EventSaleManager>.Instance.AddPurchaseOrder(position);
		dictionary["POSITION_ORDER"] = value4;
		dictionary["POSITION_IN_THE_LIST"] = position;
		dictionary["USER_GROUP"] = Singleton<EventSaleManager>.Instance.GetUserGroup();
		// The shared helper fills the platform key here instead of the isAmazon branch that the
		// older methods use.
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLATFORM);
		dictionary["PURCHASE_COUNT"] = purchaseCount;
		SendAppEvent("SPECIAL_PACK_PURCHASED_M", 0f, dictionary);
	}

	/// <summary>
	/// Reports that the special pack popup opened; the user group, player id and platform are its
	/// only parameters.
	/// </summary>
	public void SendAppEventSpecialPackOpen()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["USER_GROUP"] = Singleton<EventSaleManager>.Instance.GetUserGroup();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLATFORM);
		SendAppEvent("SPECIAL_PACK_POPUP_OPENED_M", 0f, dictionary);
	}

	public void SendAppEventInterstitialConversionRate(int step)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		string text = "NO";
		// The session counts as the first one only when the install date is today (duration 0) and
		// GameGlobalData.popupSession is exactly 1.
		if (GetDurationAfterAccountCreated() == 0 && GameGlobalData.popupSession == 1)
		{
			text = "YES";
		}
		dictionary["IS_FIRST_SESSION"] = text;
		dictionary["LEVEL_NUMBER"] = GameGlobalData.NowPlayLevel;
		dictionary["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		float? revenuAmount = 0f;
		SendAppEvent("INTERSTITAL_AD_CONVERSION_RATE_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Returns the number of days since the stored first-install time. The result is 0 when no time
	/// is stored, when that time is in the future, or when it falls on today's date;
	/// Convert.ToDateTime throws if the stored string cannot be parsed.
	/// </summary>
	public static int GetDurationAfterAccountCreated()
	{
		if (Singleton<LocalDataManager>.Instance.GetFirstInstallTime() != string.Empty)
		{
			System.DateTime dateTime = System.Convert.ToDateTime(Singleton<LocalDataManager>.Instance.GetFirstInstallTime());
			System.DateTime now = System.DateTime.Now;
			if (dateTime >= now || (dateTime.Year == now.Year && dateTime.Month == now.Month && dateTime.Day == now.Day))
			{
				return 0;
			}
			// For an install on an earlier calendar day, whole elapsed days plus one are counted:
			// installed yesterday at 23:00 and now 01:00 gives 0.08 + 1, truncated to 1, while 2.5
			// elapsed days gives 3.
			return Mathf.Max(0, (int)((System.DateTime.Now - dateTime).TotalDays + 1.0));
		}
		return 0;
	}

	public void SendAppEvent_AddFriendsInited(string scene)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// The friend events use lower-case keys, unlike the upper-case keys of the other events,
		// and read ca_uid without the "none" or "off" check.
		dictionary["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dictionary["scene"] = scene;
		SendAppEvent("FB_Add_Friends_Initiated_M", 0f, dictionary);
	}

	public void FanPageAppEvent(string step)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["STEPS"] = step;
		dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		dictionary["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dictionary["DID_PLAYER_EVER_PAY"] = ((Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0) ? "NO" : "YES");
		// Integer division gives whole minutes since the session started, so 150 seconds is
		// reported as 2.
		int value = (int)(System.DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds / 60;
		dictionary["PLAYER_MINUTES_SINCE_SESSION_START"] = value;
		SendAppEvent("LIKE_BUTTON_CLICK_M", 0f, dictionary);
	}

	public void HardwareShareAppEvent(string step)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["STEPS"] = step;
		dictionary["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		dictionary["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dictionary["DID_PLAYER_EVER_PAY"] = ((Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0) ? "NO" : "YES");
		// Same whole-minute count as the fan page event: 59 seconds after session start is
		// reported as 0.
		int value = (int)(System.DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds / 60;
		dictionary["PLAYER_MINUTES_SINCE_SESSION_START"] = value;
		SendAppEvent("HARDWARE_SHARE_M", 0f, dictionary);
	}

	public void SendAppEvent_AddFriendsAccepted(string scene)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dictionary["scene"] = scene;
		SendAppEvent("FB_Add_Friends_Accepted_M", 0f, dictionary);
	}

	public void SendAppEvent_AddFriendsRejected(string scene)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dictionary["scene"] = scene;
		SendAppEvent("FB_Add_Friends_Rejected_M", 0f, dictionary);
	}

	public void SendAppEventPolicyUpdate(string step)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// The player id and platform come from the shared helper, and the step string is passed
		// through as given.
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLATFORM);
		dictionary["STEP"] = step;
		float? revenuAmount = 0f;
		SendAppEvent("PRIVACY_POLICY_UPDATE_M", revenuAmount, dictionary);
	}

	// step 0: the COPPA (age) popup is shown, 1: the player confirmed the birth year and month
	public void SendAppEventCoppa(int step)
	{
		// Any step other than 0 is reported as "Accepted", not only 1.
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLATFORM);
		dictionary["STEP"] = (step == 0) ? "Popup Opened" : "Accepted";
		float? revenuAmount = 0f;
		SendAppEvent("COPPA_POPUP_M", revenuAmount, dictionary);
	}

	// step 0: the GDPR popup is shown, 1: the player accepted it
	public void SendAppEventGDPR(string locale, bool isNRU, int step)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLATFORM);
		dictionary["GDPR_LOCALE"] = locale;
		// The new-user flag is sent as "YES" or "NO" rather than as a boolean.
		dictionary["IS_NEW_USER"] = isNRU ? "YES" : "NO";
		// As with the COPPA event, every non-zero step is reported as "Accepted".
		dictionary["STEP"] = (step == 0) ? "Popup Opened" : "Accepted";
		float? revenuAmount = 0f;
		SendAppEvent("GDPR_POPUP_M", revenuAmount, dictionary);
	}

	public void SendAppEventLeagueIconClick()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
		dictionary["LEAGUE_RANK"] = Singleton<NetworkManager>.Instance.userInfo.leagueRank;
		// One is added to the stored click count so the reported number includes this click.
		dictionary["ICON_CLICK_COUNT"] = AppEventInfo.leagueFinished.IconClickCount() + 1;
		float? revenuAmount = 0f;
		SendAppEvent("LEAGUE_ICON_CLICK_M", revenuAmount, dictionary);
	}

	// The league saved on the device by LeagueResultPopup, sent when the next league starts
	public void SendAppeventLeagueFinished()
	{
		// The click count is sent as stored, with no extra one added, unlike the icon click event.
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		dictionary["FINISHED_LEAGUE"] = AppEventInfo.leagueFinished.FinishedLeague;
		dictionary["LEAGUE_RANK"] = AppEventInfo.leagueFinished.LeagueRank;
		dictionary["MEDAL"] = AppEventInfo.leagueFinished.Medal;
		dictionary["ICON_CLICK_COUNT"] = AppEventInfo.leagueFinished.IconClickCount();
		float? revenuAmount = 0f;
		SendAppEvent("LEAGUE_FINISHED_M", revenuAmount, dictionary);
	}

	/// <summary>
	/// Sends a fixed step label each time the system push permission prompt is shown, with the
	/// player id and platform.
	/// </summary>
	public void SendAppEventIosPushSystem()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLATFORM);
		dictionary["STEP"] = "System Popup Asked";
		float? revenuAmount = 0f;
		SendAppEvent("IOS_PUSH_SYSTEM_M", revenuAmount, dictionary);
	}

	public void SendAppEventIosPush(IosPushManager.AppEvtInfo info)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		AppEventParam.AppEventParameters.SetParam(dictionary, AppEventParam.ParamType.PLAYER_UID);
		dictionary["NID"] = info.nid;
		dictionary["LEVEL_NUMBER"] = info.levelNumber;
		dictionary["LOCATION"] = info.location;
		dictionary["VIEW_COUNT"] = info.viewCount;
		// Only an allowed value of exactly 1 counts as "YES"; every other value reports "NO".
		dictionary["ALLOWED"] = (info.allowed == 1) ? "YES" : "NO";
		float? revenuAmount = 0f;
		SendAppEvent("IOS_PUSH_ASK_M", revenuAmount, dictionary);
	}
}
