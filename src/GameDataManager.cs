/*
 * Holds the game's parsed user data and level data in a singleton that persists across scenes, and
 * exposes them through static accessors. SetAllGameData turns a JSON init response into the user
 * container and passes its parts to other managers and to GameGlobalData. It finishes with
 * PostParseOptionList, which turns server option strings into settings, some with defaults. An
 * offline start reads the same response from a saved compressed file or from a bundled
 * first-launch resource. Extra levels come in batches: CompareAndUpdateCachedLevelDataFile merges
 * each batch into a cached JSON file and a count file, then appends it to the in-memory level
 * list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using HexaFree.Util;
using Dorteria.MetaContent.Quest;
using Dorteria.GDPR;

/// <summary>
/// Instance comes from Singleton; GameData and LevelData return null without one, while the other
/// static members dereference it directly.
/// </summary>
public class GameDataManager : Singleton<GameDataManager> {
	/// <summary>
	/// These paths are set in Awake, so any method that touches these files has to run after it.
	/// </summary>
	private string PATH_PREVIOUS_GAME_INIT;
	private string PATH_UPDATED_LEVEL_DATA;
	private string PATH_UPDATED_LEVEL_DATA_COUNT;
	private UserGameDataContainer gameDataContainer; //사용자의 게임 정보
	private GameLevelDataContainer gameLevelInfo; //전채 스테이지 정보
	/// <summary>
	/// Rebuilt on every SetAllGameData call from the response's ranking list and the user's game
	/// level.
	/// </summary>
	private LevelRankingInfo levelRnakingManager;
	
	/// <summary>
	/// Maps each server option id to its raw string value; SetAllGameData refills it and
	/// PostParseOptionList parses the entries.
	/// </summary>
	public Dictionary<string, string> OptionList = new Dictionary<string, string>();
	
	/// <summary>
	/// Stays "none" until SetAllGameData copies ca_uid from the response.
	/// </summary>
	private string myCAUID = "none";
	
	public static UserGameDataContainer GameData
	{
		get { return Instance != null ? Instance.gameDataContainer : null; }
	}

	public static GameLevelDataContainer LevelData
	{
		get { return Instance != null ? Instance.gameLevelInfo : null; }
		// In this class gameLevelInfo is assigned only through this setter, and IsDataInitialized
		// depends on it.
		set { Instance.gameLevelInfo = value; }
	}

	public static LevelRankingInfo LevelRnakingManager
	{
		get { return Instance.levelRnakingManager; }
	}

	/// <summary>
	/// True only after SetAllGameData and the LevelData setter have both supplied their containers.
	/// </summary>
	public static bool IsDataInitialized()
	{
		if (Instance.gameDataContainer != null && Instance.gameLevelInfo != null)
			return true;
		return false;
	}

	void Awake ()
	{
		// Keeps the manager, and so the loaded data, alive across scene loads.
		DontDestroyOnLoad(Instance);

		// All three files live under persistentDataPath. gameinit.z holds the compressed init
		// response. The other two hold the extra level data as JSON and its game count.
		PATH_PREVIOUS_GAME_INIT = Application.persistentDataPath + "/gameinit.z";
		PATH_UPDATED_LEVEL_DATA = Application.persistentDataPath + "/GameLevelData.txt";
		PATH_UPDATED_LEVEL_DATA_COUNT = Application.persistentDataPath + "/GameLevelData_Count.txt";
	}
	
	public static string MyCAUID {
		get 
		{
			// Logs for the placeholder values but still returns them, so callers have to check for
			// "none", "off" or null themselves.
			if (Instance.myCAUID == null ||
			    Instance.myCAUID == "none" ||
			    Instance.myCAUID == "off")
				Debug.Log ("CAUID is not initialized");

			return Instance.myCAUID; 
		}
	}
	
	public void SetOfflineGameData()
	{
		// Prefers the last saved response and falls back to the bundled first-launch file.
		string strResponse = LoadTextFileFromLocalCache();
		SetAllGameData(strResponse, true);
		
		POPUP_DEFINE.POPUP_STATE = 0;
		POPUP_DEFINE.Clear();
		
		Singleton<NetworkManager>.Instance.downloadGameInitCompleted = true;
		Singleton<AppEventManager>.Instance.SetUserPaymentProperty();
	}
	
	public void SetGameLevelDataFromFile()
	{
        Debug.Log("Start SetGameLevelDataFromFile start" + Time.realtimeSinceStartup);
		string filePath = "InitData/GameLevelData";
		// Dev builds load the "_TS" variant of the bundled level data.
		if (Singleton<Version_TP>.Instance.isDevVersion)
			filePath += "_TS";
		
		var gameLevelFile = Resources.Load( filePath ) as TextAsset;
		if(gameLevelFile == null)
		{
			Debug.LogErrorFormat("Failed to load {0} file", filePath);
			return;
		} 

        // Passes the raw bytes to ZipUtil's async loader; no level data is assigned in this
        // method.
        Singleton<ZipUtil>.Instance.AsyncLoadFileData(gameLevelFile.bytes);
	}
	
	private int LoadFirstInitDataCount()
	{
		// Number of levels shipped in the bundled resource; int.Parse throws if the text is not a
		// plain integer.
		var initDataFile = Resources.Load("InitData/GameLevelData_Count") as TextAsset;

        return int.Parse(initDataFile.text);
	}
	
	private int LoadCachedLevelDataCount()
	{
		// Returns 0 when no update has been saved yet, and CompareAndUpdateCachedLevelDataFile
		// reads 0 as "no cached file".
		int cachedLevelDataCount = 0;
		if (System.IO.File.Exists(PATH_UPDATED_LEVEL_DATA_COUNT))
		{
			string cachedLevelDataCountStr = System.IO.File.ReadAllText(PATH_UPDATED_LEVEL_DATA_COUNT);
			cachedLevelDataCount = int.Parse(cachedLevelDataCountStr);
		}
		
		return cachedLevelDataCount;
	}

	public int GetCachedLevelDataCount()
	{
		// Total known levels is the bundled count plus the downloaded count: 1000 shipped and 50
		// cached gives 1050.
		int firstInitDataCount = LoadFirstInitDataCount();
		int updatedDataCount = LoadCachedLevelDataCount();

		return firstInitDataCount + updatedDataCount;
	}
	
	private void SaveUpdatedLevelDataToFile(NewGameLevelDataContainer dataToSave)
	{
        System.IO.File.WriteAllText(PATH_UPDATED_LEVEL_DATA, JsonUtility.ToJson(dataToSave));
		// The count file records only game entries, not game_sub, and it later decides whether the
		// JSON file is read back.
		System.IO.File.WriteAllText(PATH_UPDATED_LEVEL_DATA_COUNT, dataToSave.game.Count.ToString());
	}
	
	/// <summary>
	/// Merges a new batch onto the cached one, persists it, applies it to the in-memory level list
	/// and then empties the pending batch in the user data.
	/// </summary>
	public void CompareAndUpdateCachedLevelDataFile(NewGameLevelDataContainer newUpdatedLevelData)
	{
		NewGameLevelDataContainer cachedLevelData;
		// The count file decides whether earlier updates are loaded, not whether the JSON file
		// exists.
		if (LoadCachedLevelDataCount() > 0)
		{
			string cachedLevelDataText = System.IO.File.ReadAllText(PATH_UPDATED_LEVEL_DATA);
			cachedLevelData = JsonUtility.FromJson<NewGameLevelDataContainer>(cachedLevelDataText);
		}
		else
		{
			cachedLevelData = new NewGameLevelDataContainer();
			cachedLevelData.game = new List<GameInfo_Json>();
			cachedLevelData.game_sub = new List<SubGameInfo_Json>();
		}
		
		// Sub-games join the in-memory merge even when no new games came, but they reach disk only
		// together with new games.
		if (newUpdatedLevelData.game_sub != null)
		{
			cachedLevelData.game_sub.AddRange(newUpdatedLevelData.game_sub);
		}
		
		if ( (newUpdatedLevelData.game != null)
		    && (newUpdatedLevelData.game.Count > 0) )
		{
			cachedLevelData.game.AddRange(newUpdatedLevelData.game);
			
			SaveUpdatedLevelDataToFile(cachedLevelData);
		}
		
		// The whole cached set, older entries included, is passed on, and UpdateNewLevelData trims
		// whatever the level list already holds.
		UpdateNewLevelData(cachedLevelData);
		
		// Empties the user data's pending new-level batch once it has been merged and applied.
		gameDataContainer.newLevelsInfo.ClearAllData();
	}
	
	/// <summary>
	/// Appends the entries to gameRankList as they are when their first gid directly follows the
	/// last loaded gid; otherwise it first drops the overlapping head.
	/// </summary>
	private void UpdateNewLevelData(NewGameLevelDataContainer newLevelInfo)
	{
		// An empty game list changes nothing, not even the sub-game list.
		if (newLevelInfo.game.Count <= 0) {
			return;
		}
		
		int firstNewLevel = newLevelInfo.game[0].gid;
		int lastCachedLevel = gameLevelInfo.gameRankList[gameLevelInfo.gameRankList.Count - 1].gid;
		
		// With last loaded gid 100, a first new gid of 101 appends every entry unchanged.
		if (firstNewLevel == (lastCachedLevel + 1)) {
			gameLevelInfo.gameRankList.AddRange(newLevelInfo.game);
		}
		else {
			Debug.LogErrorFormat("UpdateNewLevelData mismatch : {0}, {1}", gameLevelInfo.gameRankList.Count, newLevelInfo.game.Count);
			// With last loaded gid 100, first new gid 98 and five entries, (100-98)+1 = 3 entries
			// are removed (98, 99, 100), leaving 101 and 102. A first gid above 101 clamps to 0
			// and removes nothing. The upper clamp keeps RemoveRange within the list.
			int overlapCount = Mathf.Clamp((lastCachedLevel - firstNewLevel) + 1, 0, newLevelInfo.game.Count);
			newLevelInfo.game.RemoveRange(0, overlapCount);
			// The trimmed list replaces the cached file, so the same overlap is not met again on
			// the next load.
			SaveUpdatedLevelDataToFile(newLevelInfo);
			gameLevelInfo.gameRankList.AddRange(newLevelInfo.game);
		}
			
		// Sub-games are appended in both branches, with no overlap check.
		gameLevelInfo.subGameList.AddRange(newLevelInfo.game_sub);
	}
	
	private string LoadFirstInitData()
	{
		// Bundled init response, used until a response has been saved locally.
		var gameInitFile = Resources.Load("InitData/HexaGameInit_first") as TextAsset;

        return gameInitFile.text;
	}
	
	private string LoadSavedGameInitFileData()
	{
		// Decompresses the file at gameinit.z, the path SaveTextFileFromJsonData writes, and
		// decodes it as UTF-8.
		byte[] outBytes = ZipUtil.DecompressBytesFromFile(PATH_PREVIOUS_GAME_INIT);

		string outString = Encoding.UTF8.GetString(outBytes);

		return outString;
	}

	private string LoadTextFileFromLocalCache()
	{
		string gameInitText = string.Empty;
		
		if ( System.IO.File.Exists(PATH_PREVIOUS_GAME_INIT) )
		{
			gameInitText = LoadSavedGameInitFileData();
		}
		else
		{
			gameInitText = LoadFirstInitData();
		}
		
		return gameInitText;
	}
	
	void OnApplicationFocus(bool focusStatus)
	{
		// Saves when focus is lost, except while the main scene is current.
		if( (focusStatus == false)
		   && (GameGlobalData.CURRENT_SCENE != GameGlobalData.MAIN_SCENE) )
		{
            Instance.SaveTextFileFromJsonData();
		}
	}
	
	public override void OnApplicationQuit()
	{
        base.OnApplicationQuit();

		// Applies the same main-scene rule as OnApplicationFocus.
		if (GameGlobalData.CURRENT_SCENE != GameGlobalData.MAIN_SCENE)
		{
			SaveTextFileFromJsonData();
		}
	}
	
	public void SaveTextFileFromJsonData() 
	{
		// There is nothing to save before SetAllGameData has run, so this only logs and returns.
		if(gameDataContainer == null)
		{
			Debug.LogError("failed to SaveTextFileFromJsonData. gameDataContainer is null");
			return;
		}
		
		// Writes to the same gameinit.z path that LoadTextFileFromLocalCache reads on the next
		// offline start.
		gameDataContainer.SaveToTextFile(PATH_PREVIOUS_GAME_INIT);
	}
	
	public void SetAllGameData(string data, bool isOffline)
	{
        Debug.LogFormat("Start SetAllGameData : {0}", Time.realtimeSinceStartup);
		// The response is a JSON array and only the first element's result is used, so an empty
		// array throws here.
		NewItems[] responseData = HexaFree.Util.JsonHelper.FromJson<NewItems>(data);

		gameDataContainer = responseData[0].result;
		
		// From this point MyCAUID returns the server's value.
		myCAUID = gameDataContainer.userInfo.ca_uid;
		
		levelRnakingManager = new LevelRankingInfo(gameDataContainer.gameLevelRankingList, gameDataContainer.userInfo.game_level);
		
		// EventSaleManager is initialized here, and PostParseOptionList later sets its image
		// fields on top of that.
		Singleton<EventSaleManager>.Instance.Initialize(gameDataContainer.ev_labor_expose_info, gameDataContainer.ev_labor_purchase_list, gameDataContainer.ev_labor_expose_list);
		Singleton<MetaContentsManager>.Instance.optimoveManager.Initialize(gameDataContainer.ev_optimove_expose_info, gameDataContainer.ev_optimove_expose_list);
		//ParseFlag
		gameDataContainer.ParseFlag();
        
		// Passed by ref, so the callees can replace these fields of the container.
		GameGlobalData.oneClearInfo.UpdateRewards(ref gameDataContainer.oneClearRewardInfo);
		GameGlobalData.oneClearInfo.UpdateValues(ref gameDataContainer.oneClearInfo);
		GameGlobalData.noticeInfo.UpdateInfo(ref gameDataContainer.notice);
		Singleton<NetworkManager>.Instance.welcomeback = gameDataContainer.welcomeback;
        
		Singleton<HardLevelManager>.Instance.Initialize(gameDataContainer.hardLevelList);
		
		InitADInfo(gameDataContainer.ADList);

		// Cleared first so a second call does not hit old keys; an option_id repeated within one
		// response still makes Dictionary.Add throw.
		OptionList.Clear();
		List<OptionInfo_List> tmpList = gameDataContainer.optionList;
		for(int i=0; i<tmpList.Count; i++){
			OptionList.Add(tmpList[i].option_id, tmpList[i].option_value);
		}

		// The item list is copied onto userInfo before UpdateAfterInitialization runs.
		gameDataContainer.userInfo.myItemList = gameDataContainer.myItemList;
		
		gameDataContainer.UpdateAfterInitialization();

		// Has to follow the OptionList fill above, because it reads only the dictionary.
		PostParseOptionList();

		// Read after PostParseOptionList, so LifeManager gets the option value or its 14400
		// default.
		Singleton<LifeManager>.Instance.adCoinFeedTime = GameGlobalData.ad_coin_feed_time;
		
		Singleton<AppEventManager>.Instance.SetUserPaymentProperty();

		// Only the table with type 0 sets up the continue-fail ad reward; without one, that setup
		// is skipped.
		var timeout_table_ad = Singleton<NetworkManager>.Instance.adRewardTable.Find(table => table.type == 0);
		
		if(timeout_table_ad != null)
			GameGlobalData.adRewardTableForContinueFail.Initialize(timeout_table_ad);

		// The ad_type 11 entry sets the in-game ad booster limits; the remaining count below is
		// set even when that entry is missing.
		var ingameAdBoosterLimit = gameDataContainer.ADList.Find(info => info.ad_type == 11);

		if (ingameAdBoosterLimit != null)
			Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.Initialize(ingameAdBoosterLimit.view_limit, ingameAdBoosterLimit.play_count, ingameAdBoosterLimit.unlock_level);

		Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.SetReaminAdCount(gameDataContainer.ad_game_booster_available_cnt);

		Debug.LogFormat("Start SetAllGameData End: {0}", Time.realtimeSinceStartup);
	}

	/// <summary>
	/// nLevel is 1-based, so level 3 reads index 2; returns -1 when the list holds fewer entries
	/// than nLevel.
	/// </summary>
	public int GetStarPoint(int nLevel){
		if(gameDataContainer.starPointList.Count < nLevel)
			return -1;
		
		return gameDataContainer.starPointList[nLevel-1];
	}
	
	/// <summary>
	/// nIdx is 0-based. An index inside the list overwrites that entry, and any other index appends
	/// at the end: with 3 entries, nIdx 5 lands at index 3.
	/// </summary>
	public void ADdStarPointToList(int nIdx, int nStartPoint){
		if(gameDataContainer.starPointList.Count > nIdx)
			gameDataContainer.starPointList[nIdx] = nStartPoint;
		else {
			gameDataContainer.starPointList.Add(nStartPoint);
		}
	}

	/// <summary>
	/// Each ad-type block applies only when the server sends exactly two entries of that type;
	/// otherwise the GameGlobalData values stay as they were.
	/// </summary>
	void InitADInfo(List<ADList_Json> paramADList)
	{
		// 전면광고
		{
			List<ADList_Json> list = paramADList.FindAll (delegate(ADList_Json item){return item.ad_type == 6;});
			if(list != null && list.Count == 2)
			{
				// The first entry supplies activation, unlock level, reg_since_ago and excluded
				// countries, and the second supplies only play_count_after.
				GameGlobalData.ad_interstitial_play_use = list[0].ad_activation;
				GameGlobalData.ad_interstitial_play_unlock = list[0].unlock_level;
                GameGlobalData.ad_interstitial_play_since = list[0].reg_since_ago;
				
				// Lower-cased, then split on commas: "KR,US" becomes kr and us, and spaces are
				// kept, so "KR, US" gives " us".
				string [] lowerInputStrings = list[0].exclude_country.ToLower().Split(',');
				GameGlobalData.listInterstitialExcludeCountryPlay = new List<string>(lowerInputStrings);
				
                GameGlobalData.ad_interstitial_play_count_before = list[0].play_count;
                GameGlobalData.ad_interstitial_play_count_after = list[1].play_count;
			}
		}

		// 탈출형광고
		{
			List<ADList_Json> list = paramADList.FindAll (delegate(ADList_Json item){return item.ad_type == 7;});
			if(list != null && list.Count == 2)
			{
				GameGlobalData.ad_interstitial_quit_use = list[0].ad_activation;
				GameGlobalData.ad_interstitial_quit_unlock = list[0].unlock_level;
                GameGlobalData.ad_interstitial_quit_since = list[0].reg_since_ago;

				string [] lowerInputStrings = list[0].exclude_country.ToLower().Split(',');
				GameGlobalData.listInterstitialExcludeCountryQuit = new List<string>(lowerInputStrings);
			}
		}

		// failBoost
		{
			List<ADList_Json> list = paramADList.FindAll ((ADList_Json item) => { return (item.ad_type == 3);});
			if(list != null && list.Count == 2)
			{
				GameGlobalData.ad_failBoost_unlockLevel = list[0].unlock_level;
				// A play_count of exactly 1 means unlimited, and any other value means limited.
				GameGlobalData.ad_failBoost_unlimit = (list[0].play_count == 1) ? true : false;
			}
		}

		// 광고보고 코인획득
		if(Singleton<NetworkManager>.Instance.adList != null)
		{
			// Unlike the blocks above, this reads NetworkManager's adList instead of the parameter
			// and takes the first type 4 entry.
			var adInfo = Singleton<NetworkManager>.Instance.adList.Find ((ADList_Json Item) => {return Item.ad_type == 4;});
			if(adInfo != null)
			{
				GameGlobalData.AD_For_Coin_SinceAgo = adInfo.reg_since_ago;
				GameGlobalData.AD_For_Coin_UnlockLV = adInfo.unlock_level;
			}
		}
    }

	
	/// <summary>
	/// Int32.Parse and double.Parse throw on a non-numeric value, which ends the method there and
	/// leaves every later option unapplied. The TryParse cases fall back to a fixed value instead.
	/// Keys with an else branch always get a value, and the rest keep what GameGlobalData already
	/// held.
	/// </summary>
	public void PostParseOptionList()
	{
		// 원클리어 시작 레벨
		if(OptionList.ContainsKey("one_clear_start_level"))
		{
			// Has no default, so the start level stays unchanged when the option is missing.
			GameGlobalData.oneClearInfo.startLevel.Value = Int32.Parse(OptionList["one_clear_start_level"]);
		}
		
		// 스테이지 개수
		if(OptionList.ContainsKey("MAX_LEVEL"))		
		{
			gameDataContainer.MaxLevelData = GameGlobalData.GameMaxLevel = Int32.Parse(OptionList["MAX_LEVEL"]);
			// MAX_LEVEL 60 gives 59/15+1 = 4 stages and 61 gives 60/15+1 = 5, so every 15 levels
			// start a new stage.
			GameGlobalData.GameMaxStage = (GameGlobalData.GameMaxLevel-1)/15+1; // 더미 칸 때문에 1을 빼준다
		}
		else
		{
			// Without the option, the game gets 60 levels and therefore 4 stages.
			GameGlobalData.GameMaxLevel = 60;
			GameGlobalData.GameMaxStage = (GameGlobalData.GameMaxLevel-1)/15+1; // 더미 칸 때문에 1을 빼준다
		}

		// 퀘스트 보상 가능 최소 레벨
		if(OptionList.ContainsKey("quest_low_level_limit"))
		{
			GameGlobalData.quest_low_level_limit = Int32.Parse(OptionList["quest_low_level_limit"]);
		}
		else
		{
			// 기본값 30
			GameGlobalData.quest_low_level_limit = 30;
		}

		// Ad보고 코인획득
		if(OptionList.ContainsKey("ad_coin_reward"))
		{
			GameGlobalData.ad_coin_reward = Int32.Parse(OptionList["ad_coin_reward"]);
		}
		else
		{
			// 기본값 1
			GameGlobalData.ad_coin_reward = 1;
		}

        if (OptionList.ContainsKey("quest_min_level"))
        {
            GameGlobalData.quest_min_level = Int32.Parse(OptionList["quest_min_level"]);
        }
        else
        {
            // 기본값 7
            GameGlobalData.quest_min_level = 7;
        }

        if (OptionList.ContainsKey("quest_max_level"))
        {
            GameGlobalData.quest_max_level = Int32.Parse(OptionList["quest_max_level"]);
        }
        else
        {
            // 기본값 225(옵션값 없음)
            GameGlobalData.quest_max_level = 225;
        }
        if (OptionList.ContainsKey("league_rank_refresh_time"))
        {
            GameGlobalData.league_rank_refresh_time = Int32.Parse(OptionList["league_rank_refresh_time"]);
        }
        else
        {
            // Default is 3*60 = 180.
            GameGlobalData.league_rank_refresh_time = 3 * 60;
        }

        if (OptionList.ContainsKey("start_game_connection_time"))
        {
            GameGlobalData.start_game_connection_time = Int32.Parse(OptionList["start_game_connection_time"]);
        }
        else
        {
            GameGlobalData.start_game_connection_time = 3;
        }

		if(OptionList.ContainsKey("ad_coin_feed_time")) 
		{
			GameGlobalData.ad_coin_feed_time = Int32.Parse(OptionList["ad_coin_feed_time"]);
		}
		else
		{
			// Default is 4*3600 = 14400, which is four hours if the unit is seconds.
			GameGlobalData.ad_coin_feed_time = 4 * (60 * 60);
		}

		if(OptionList.ContainsKey("ad_interstitial_country_se")) 
		{
			// TryParse writes 0 on failure, so the fallback has to overwrite it; when the key is
			// absent, the old value stays.
			if (!int.TryParse(OptionList["ad_interstitial_country_se"], out GameGlobalData.ad_interstitial_country_sec))
			{
				GameGlobalData.ad_interstitial_country_sec = GameConstant.AD_INTERSTITIAL_COUNTRY_REFRESH_5MIN;
			}
		}
        
        if (OptionList.ContainsKey(GameConstant.OPTION_ID_REVIEW_FIRST_LEVEL))
        {
            GameGlobalData.review_first_level = Int32.Parse(OptionList[GameConstant.OPTION_ID_REVIEW_FIRST_LEVEL]);
        }
        if (OptionList.ContainsKey(GameConstant.OPTION_ID_REVIEW_PLAYCOUNT))
        {
            GameGlobalData.review_playcount = Int32.Parse(OptionList[GameConstant.OPTION_ID_REVIEW_PLAYCOUNT]);
        }
        // 크로스 프로모션 on/off
        if (OptionList.ContainsKey(GameConstant.OPTION_ID_IS_ON_CROSSPROMOTION))
        {
            GameGlobalData.isShowCrossPromotion = Int32.Parse(OptionList[GameConstant.OPTION_ID_IS_ON_CROSSPROMOTION]);
            // A value of 1 requests cross-promotion app info right away, in the middle of parsing.
            if (GameGlobalData.isShowCrossPromotion == 1)
            {
                Singleton<CrossPromotionManager>.Instance.callAppInfo("TP", "icon", Singleton<Version_TP>.Instance.Device_Text, "json");
            }
        }
        // 퀘스트 튜토리얼 on/off
        if (OptionList.ContainsKey(GameConstant.OPTION_ID_IS_ON_QUESTTUTORIAL))
        {
            GameGlobalData.isOnQuestTutorial = Int32.Parse(OptionList[GameConstant.OPTION_ID_IS_ON_QUESTTUTORIAL]);
        }
        // 연속 실패 시 보상 count
        if(OptionList.ContainsKey(GameConstant.OPTION_ID_CONTINUE_FAIL_REWARD_COUNT))
        {
            GameGlobalData.continueFailRewardCount = Int32.Parse(OptionList[GameConstant.OPTION_ID_CONTINUE_FAIL_REWARD_COUNT]);
        }
        // 라이프샵 프레임2
        if(OptionList.ContainsKey(GameConstant.OPTION_ID_LIFE_SHOP_FRAME2))
        {
            // Any nonzero value enables the second frame.
            GameGlobalData.useLifeShopFrame2 = (Int32.Parse(OptionList[GameConstant.OPTION_ID_LIFE_SHOP_FRAME2]) == 0) ? false : true;
        }
        // 챌린지 레벨
        if(OptionList.ContainsKey(GameConstant.OPTION_ID_CHALLENGE_LEVEL))
        {
            GameGlobalData.challengeLevel = Int32.Parse(OptionList[GameConstant.OPTION_ID_CHALLENGE_LEVEL]);
        }
        // 랜덤박스 기본값
        if (OptionList.ContainsKey("randombox_default"))
        {
            GameGlobalData.randombox_default_string = OptionList["randombox_default"];
        }
        // 트레저러쉬 시작 레벨1
        if (OptionList.ContainsKey("treasure_start_level"))
        {
            GameGlobalData.treasure_start_level = Int32.Parse(OptionList["treasure_start_level"]);
        }
        // 트레저러쉬 주기
        if (OptionList.ContainsKey("treasure_check_time"))
        {
            GameGlobalData.treasure_check_time = Int32.Parse(OptionList["treasure_check_time"]);
        }

		// League options are read only when NetworkManager includes the league; otherwise the
		// previous values stay.
		if(Singleton<NetworkManager>.Instance.includeLeague)
		{
			if (OptionList.ContainsKey("league_start_level"))
			{
				GameGlobalData.leagueStartLevel = Int32.Parse(OptionList["league_start_level"]);
			}
			else
			{
				GameGlobalData.leagueStartLevel = 16;
			}

			if (OptionList.ContainsKey("beginner_end_level"))
			{
				GameGlobalData.beginnerEndLevel = Int32.Parse(OptionList["beginner_end_level"]);
			}
			else
			{
				GameGlobalData.beginnerEndLevel = 30;
			}
		}

		if(OptionList.ContainsKey(GameConstant.OPTION_ID_RETRY))
		{
			Singleton<NetworkManager>.Instance.retry = Int32.Parse(OptionList[GameConstant.OPTION_ID_RETRY]);
		}
		if(OptionList.ContainsKey(GameConstant.OPTION_ID_CONNECTION_TIMEOUT))
		{
			// The server's connection timeout is also stored locally as an int (7.9 becomes 7),
			// and that stored value is the fallback whenever a later response lacks the option.
			Singleton<NetworkManager>.Instance.connectionTimeout = double.Parse(OptionList[GameConstant.OPTION_ID_CONNECTION_TIMEOUT]);
			Singleton<LocalDataManager>.Instance.SetConnectionTimeout((int)Singleton<NetworkManager>.Instance.connectionTimeout);
		}
		else
		{
			Singleton<NetworkManager>.Instance.connectionTimeout = Singleton<LocalDataManager>.Instance.GetConnectionTimeout();
		}
		if(OptionList.ContainsKey(GameConstant.OPTION_ID_TIMEOUT))
		{
			// Follows the same store-and-fall-back pattern as the connection timeout.
			Singleton<NetworkManager>.Instance.timeout = double.Parse(OptionList[GameConstant.OPTION_ID_TIMEOUT]);
			Singleton<LocalDataManager>.Instance.SetTimeout((int)Singleton<NetworkManager>.Instance.timeout);
		}
		else
		{
			Singleton<NetworkManager>.Instance.timeout = Singleton<LocalDataManager>.Instance.GetTimeout();
		}
		
		// 초대 옵션
		if(OptionList.ContainsKey("invite_level"))
		{
			GameGlobalData.invite_level = Int32.Parse(OptionList["invite_level"]);
		}
		// 하트 선물 활성화 레벨 옵션
		if(OptionList.ContainsKey("life_send_level"))
		{
			GameGlobalData.send_life_level = Int32.Parse(OptionList["life_send_level"]);
		}
		// 하트충전 시 push 주기
		if(OptionList.ContainsKey("localpush_life"))
		{
			GameGlobalData.localpush_life = Int32.Parse(OptionList["localpush_life"]);
		}
		// 1시간동안 안했을 때 push 주기
		if(OptionList.ContainsKey("localpush_exit"))
		{
			GameGlobalData.localpush_exit = Int32.Parse(OptionList["localpush_exit"]);
		}
		// 리그 랭킹 변동 시 push 주기
		if(OptionList.ContainsKey("localpush_league"))
		{
			GameGlobalData.localpush_league = Int32.Parse(OptionList["localpush_league"]);
		}

        if (OptionList.ContainsKey("invite_button_enable"))
        {
            GameGlobalData.invite_button_enable = Int32.Parse(OptionList["invite_button_enable"]);
        }
		if (OptionList.ContainsKey(GameConstant.OPTION_ID_IS_ON_EMAILPERMISSION))
		{
			// Only the exact string "1" enables it, so "01" or "true" disable it.
			if(OptionList[GameConstant.OPTION_ID_IS_ON_EMAILPERMISSION] == "1")
				GameGlobalData.isOnEmailPermission = true;
			else
				GameGlobalData.isOnEmailPermission = false;
		}
        //special performance skip value
        int perfomanceStartLevel = 16;
        if (OptionList.ContainsKey("evt_special_pkg_start"))
        {
            perfomanceStartLevel = Int32.Parse(OptionList["evt_special_pkg_start"]);
        }

        int maxPerfomancePkgCount = 3;
        if (OptionList.ContainsKey("evt_special_pkg_count"))
        {
            maxPerfomancePkgCount = Int32.Parse(OptionList["evt_special_pkg_count"]);
        }

        int firstPackageThreshold = 1;
        if (OptionList.ContainsKey("evt_special_pkg_first"))
        {
            firstPackageThreshold = Int32.Parse(OptionList["evt_special_pkg_first"]);
        }

        int perfomanceCoins = 1;
        if (OptionList.ContainsKey("evt_special_pkg_coin"))
        {
            perfomanceCoins = Int32.Parse(OptionList["evt_special_pkg_coin"]);
        }
        
        // New IAP Shop display
        if (OptionList.ContainsKey("new_coin_shop"))
        {
            GameGlobalData.showNewCoinShop = Int32.Parse(OptionList["new_coin_shop"]);
        }
        // 자동 레벨팝업 시작 레벨
        if(OptionList.ContainsKey("autoLevelPopupLevel"))
        {
            GameGlobalData.autoLevelStartPopupLevel = Int32.Parse(OptionList["autoLevelPopupLevel"]);
        }
        // 가챠 시작 레벨
        if(OptionList.ContainsKey("gacha_start_level"))
        {
            GameGlobalData.gacha_start_level = Int32.Parse(OptionList["gacha_start_level"]);
        }

        //Facebook 계정 시작 버튼 시작 레벨
        if(OptionList.ContainsKey("fb_fanpage_button_level"))
        {
            GameGlobalData.fanPageButtonLevel = Int32.Parse(OptionList["fb_fanpage_button_level"]);
        }
		//Share 버튼을 사용하는 팝업을 띄우기 위한 조건 count
		if(OptionList.ContainsKey("share_function_popup_level"))
		{
			GameGlobalData.share_function_popup_level = Int32.Parse(OptionList["share_function_popup_level"]);
		}
		//Share 버튼을 사용하여 적용되는 획득 코인
		if(OptionList.ContainsKey("share_function_coin_reward"))
		{
			GameGlobalData.share_function_coin_reward = Int32.Parse(OptionList["share_function_coin_reward"]);
		}
        //가챠 팝업 노출 timing
        if (OptionList.ContainsKey("gacha_popup_exposure"))
        {
            GameGlobalData.gacha_popup_exposure = Int32.Parse(OptionList["gacha_popup_exposure"]);
        }

        if (OptionList.ContainsKey("common_sale_img_url"))
        {
            // The common-sale image settings go to EventSaleManager as raw strings.
            Singleton<EventSaleManager>.Instance.Url = OptionList["common_sale_img_url"];
        }
        if (OptionList.ContainsKey("common_sale_img_title_name"))
        {
            Singleton<EventSaleManager>.Instance.TitleImageName = OptionList["common_sale_img_title_name"];
        }
        if (OptionList.ContainsKey("common_sale_img_bg_name"))
        {
            Singleton<EventSaleManager>.Instance.BGImageName = OptionList["common_sale_img_bg_name"];
        }
        if (OptionList.ContainsKey("common_sale_img_btn_name"))
        {
            Singleton<EventSaleManager>.Instance.ButtonImageName = OptionList["common_sale_img_btn_name"];
        }
        /* 게임 시작 전, 게임 종료 후 팝업 노출 순서 */
        if (OptionList.ContainsKey("popup_order_num"))
        {
            // Split on underscores and appended in order, so "3_1_2" adds 3, 1 and 2; an empty
            // segment makes Int32.Parse throw.
            var tempArray1 = OptionList["popup_order_num"].Split('_');
            for(int i = 0; i < tempArray1.Length; i++)
            {
                GameGlobalData.listGameStartUpPopupIDs.Add(Int32.Parse(tempArray1[i]));
            }
        }
        if(OptionList.ContainsKey("end_popup_order_num"))
        {
            var tempArray2 = OptionList["end_popup_order_num"].Split('_');
            for (int i = 0; i < tempArray2.Length; i++)
            {
                GameGlobalData.listLevelEndPopupIDs.Add(Int32.Parse(tempArray2[i]));
            }
        }

        //hw 인증 샷찍기 팝업 조건 수정용
        if (OptionList.ContainsKey("hw_share_image_on"))
        {
            // Only 1 activates sharing, and any other number deactivates it.
            Singleton<MetaContentsManager>.Instance.hwShareManager.SetActivated(Int32.Parse(OptionList["hw_share_image_on"]) == 1);
        }
        if (OptionList.ContainsKey("hw_share_success"))
        {
            Singleton<MetaContentsManager>.Instance.hwShareManager.ChangeSuccessConditionCount(Int32.Parse(OptionList["hw_share_success"]));
        }
        if (OptionList.ContainsKey("hw_share_fail"))
        {
            Singleton<MetaContentsManager>.Instance.hwShareManager.ChangeFailConditionCount(Int32.Parse(OptionList["hw_share_fail"]));
        }

        if(OptionList.ContainsKey("game_booster_require_coin"))
		{
			// Sets the booster's coin price, separate from the ad limits set in SetAllGameData.
			Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.InitCoin(Int32.Parse(OptionList["game_booster_require_coin"]));
		}

		// Goal_hint_option
		if(OptionList.ContainsKey("goalhint_wait_time"))
		{
			GameGlobalData.GOALHINT_WAIT_TIME = Int32.Parse(OptionList["goalhint_wait_time"]);
		}
        if (OptionList.ContainsKey("goalhint_move_cnt"))
        {
            GameGlobalData.GOALHINT_MOVE_COUNT = Int32.Parse(OptionList["goalhint_move_cnt"]);
        }
        if (OptionList.ContainsKey("goalhint_tile_cnt"))
        {
            GameGlobalData.GOALHINT_TILE_COUNT = Int32.Parse(OptionList["goalhint_tile_cnt"]);
        }
        if (OptionList.ContainsKey("goalhint_others_cnt"))
        {
            GameGlobalData.GOALHINT_OTHERS_COUNT = Int32.Parse(OptionList["goalhint_others_cnt"]);
        }

        if (OptionList.ContainsKey("coin_gacha_free_available"))
        {
            // As with the country timer, the 0 that TryParse leaves on failure is replaced by the
            // fixed value; the three blocks below work the same way.
            if (!int.TryParse(OptionList["coin_gacha_free_available"], out GameGlobalData.coin_gacha_free_available))
            {
                GameGlobalData.coin_gacha_free_available = 5; //disable 로 설정 되었을때의 기본 값
            }
        }
        if (OptionList.ContainsKey("coin_gacha_price"))
        {
            if (!int.TryParse(OptionList["coin_gacha_price"], out GameGlobalData.coin_gacha_price))
            {
                GameGlobalData.coin_gacha_price = 59; //disable 로 설정 되었을때의 기본 값
            }
        }
        if (OptionList.ContainsKey("from_free_to_coin_rate"))
        {
            if (!int.TryParse(OptionList["from_free_to_coin_rate"], out GameGlobalData.from_free_to_coin_rate))
            {
                GameGlobalData.from_free_to_coin_rate = 50; //disable 로 설정 되었을때의 기본 값
            }
        }
        if (OptionList.ContainsKey("from_free_to_coin_price"))
        {
            if (!int.TryParse(OptionList["from_free_to_coin_price"], out GameGlobalData.from_free_to_coin_price))
            {
                GameGlobalData.from_free_to_coin_price = 30; //disable 로 설정 되었을때의 기본 값
            }
        }
    }
}
