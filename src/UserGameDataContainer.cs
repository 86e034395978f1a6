/*
 * Holds the user's game data, adding league, message, ranking and promotion fields to those
 * inherited from UserGameDataToSave. SaveToTextFile wraps this object in a success envelope,
 * serializes it as a one-element JSON array and writes it compressed to a file. ParseFlag rebuilds
 * the tutorial flag lookup from logTutorial. UpdateAfterInitialization copies the league type and
 * server game options into GameGlobalData and local storage, then sends Facebook app events. Both
 * post-load methods read inherited fields, so those fields must be filled first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Text;

[Serializable]
public class UserGameDataContainer : UserGameDataToSave
{
	/// <summary>
	/// Maps tutorial flag types to their flag values and is filled only by ParseFlag; JsonUtility
	/// skips Dictionary fields, so SaveToTextFile does not write it.
	/// </summary>
	public Dictionary<GameConstant.FlagType, Int32> dicFlag = new Dictionary<GameConstant.FlagType, int> ();
	public List<GameRankList> gameLevelRankingList;
   public List<MessageInfo_Json> messageInfo;
   public LeaguInfo_Json leagueInfo;
   public List<LeagueHonorInfo_Json> leagueHonorPointInfo;
   public List<LeagueRewardInfo_Json> leagueRewardInfo;
   public List<LeagueResultInfo_Json> leagueResultInfo;
   public OptimoveExposeInfo ev_optimove_expose_info;
   public List<PackageList_Json> ev_optimove_expose_list;
	public UserGameDataContainer ()
	{
	}

	public void SaveToTextFile (string path)
	{
      ItemsToSaveFile fileItems = new ItemsToSaveFile ();
      fileItems.result = this;
      fileItems.success = true;

      StringBuilder resultBuilder = new StringBuilder ();
      // The brackets turn the single JSON object into a one-element array, such as
      // [{"result":{...},"success":true}].
      resultBuilder.Append ("[");
      resultBuilder.Append (UnityEngine.JsonUtility.ToJson (fileItems));
      resultBuilder.Append ("]");
      // The text is encoded as UTF-8 before ZipUtil compresses it into the file at path.
      ZipUtil.CompressBytesToFile (System.Text.Encoding.UTF8.GetBytes (resultBuilder.ToString ()), path, 1);
	}

	public void ParseFlag()
	{
		// Clearing first means a repeated call reflects only the current logTutorial, and a null
		// list leaves the dictionary empty.
		dicFlag.Clear ();
		if (this.logTutorial == null) {
			return;
		}
		for (int i = 0; i < this.logTutorial.Count; i++) {
			// Only types 0 through 4 map to a FlagType, and the rest are dropped. The first entry
			// for each type wins: entries (2,1), (2,0) and (7,1) give {2:1}.
			if (0 <= this.logTutorial [i].type && this.logTutorial [i].type < 5) {
				GameConstant.FlagType flagType = (GameConstant.FlagType)this.logTutorial [i].type;
				if (!dicFlag.ContainsKey (flagType)) {
					dicFlag.Add (flagType, this.logTutorial [i].flag);
				}
			}
		}
		
	}

	/// <summary>
	/// userInfo, leagueInfo and gameOptionList are dereferenced without null checks. An option
	/// value that is not an integer makes int.Parse throw, and every later step is skipped.
	/// </summary>
	public void UpdateAfterInitialization()
	{
        // Replace League Type from userInfo to league info from Json
        this.userInfo.league_type = this.leagueInfo.join_league;

        // Only a positive reg_since_ago records the local marker; zero or a negative value leaves
        // it untouched.
        if (this.userInfo.reg_since_ago > 0)
        {
            LocalDataManager.Instance.SetRegSinceAgo();
        }

		// Each option is looked up twice by option_id. The value 0 turns world ranking off and any
		// other integer turns it on. An option without an else branch keeps its previous
		// GameGlobalData value when it is absent.
		if (gameOptionList.Find (Item => Item.option_id == GameConstant.OPTION_ID_WORLD_RANKING_ACTIVATED) != null) {
			GameGlobalData.worldRankingActivated = int.Parse (this.gameOptionList.Find (Item => Item.option_id == GameConstant.OPTION_ID_WORLD_RANKING_ACTIVATED).option_value) == 0 ? false : true;
		}

		if (gameOptionList.Find (Item => Item.option_id == "first_session_fb_login_level") != null) {
            GameGlobalData.firstSessionLoginLevel = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "first_session_fb_login_level").option_value);
        }

		if (gameOptionList.Find (Item => Item.option_id == "free_life_level") != null) {
			GameGlobalData.freeLifeLevel = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "free_life_level").option_value);
		}

		if (gameOptionList.Find (Item => Item.option_id == "default_hint_level") != null) {
			GameGlobalData.default_hint_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "default_hint_level").option_value);
		}
		if (gameOptionList.Find (Item => Item.option_id == "default_hint_time_ago") != null) {
			GameGlobalData.default_hint_time_ago = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "default_hint_time_ago").option_value);
		}
		if (gameOptionList.Find (Item => Item.option_id == "default_hint_time_after") != null) {
			GameGlobalData.default_hint_time_after = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "default_hint_time_after").option_value);
		}

		if (gameOptionList.Find (Item => Item.option_id == "start_item_use_level") != null) {
			GameGlobalData.start_item_use_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "start_item_use_level").option_value);
		}
			
		if (gameOptionList.Find (Item => Item.option_id == "start_item_use_buy_count") != null) {
			GameGlobalData.start_item_use_buy_count = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "start_item_use_buy_count").option_value);
		}

		if (gameOptionList.Find (Item => Item.option_id == "start_item_use_buy_no_level") != null) {
			// Stored as the raw string, so no parsing happens here.
			GameGlobalData.start_item_use_buy_no_level = this.gameOptionList.Find (Item => Item.option_id == "start_item_use_buy_no_level").option_value;
		}

		// From here on, a missing option falls back to a fixed default rather than keeping the
		// previous value.
		if (gameOptionList.Find (Item => Item.option_id == "sale_popup_enable_level") != null) {
			GameGlobalData.sale_popup_enable_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "sale_popup_enable_level").option_value);
		} else {
			GameGlobalData.sale_popup_enable_level = 31;
		}

		if (gameOptionList.Find (Item => Item.option_id == "Ingame_Item_inducement_level") != null) {
			GameGlobalData.Ingame_Item_inducement_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "Ingame_Item_inducement_level").option_value);
		} else {
			GameGlobalData.Ingame_Item_inducement_level = 25;
		}

        if (gameOptionList.Find(Item => Item.option_id == "bunny_move_probability") != null)
        {
            GameGlobalData.bunny_move_probability = this.gameOptionList.Find(Item => Item.option_id == "bunny_move_probability").option_value;
        }
        else
        {
            GameGlobalData.bunny_move_probability = "1:50_2:50";
        }

        if (gameOptionList.Find (Item => Item.option_id == "free_move_level") != null) {
			GameGlobalData.free_move_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "free_move_level").option_value);
		} else {
			GameGlobalData.free_move_level = 45;
		}
		if (gameOptionList.Find (Item => Item.option_id == "trophy_fx_skip_limit_level") != null) {
			GameGlobalData.trophy_fx_skip_limit_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "trophy_fx_skip_limit_level").option_value);
		} else {
			GameGlobalData.trophy_fx_skip_limit_level = 100;
		}
		if (gameOptionList.Find (Item => Item.option_id == "obstacle_colorpaper_able_level") != null) {
			GameGlobalData.obstacle_colorpaper_able_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "obstacle_colorpaper_able_level").option_value);
		} else {
			GameGlobalData.obstacle_colorpaper_able_level = 136;
		}
		if (gameOptionList.Find (Item => Item.option_id == "obstacle_shield_able_level") != null) {
			GameGlobalData.obstacle_shield_able_level = int.Parse (this.gameOptionList.Find (Item => Item.option_id == "obstacle_shield_able_level").option_value);
		} else {
			GameGlobalData.obstacle_shield_able_level = 166;
		}

		// Send Event to FB
		if (appevent_daily_status == "1") {
			// Only the exact string "1" sends the player-state event.
			FacebookManager.Instance.SendAppEventPlayerState ();
		}

		// Sends one quest event per entry, in list order. questProcessBy is set to 1 only when at
		// least one quest exists, so a null or empty list leaves it unchanged.
		if (questProcessList != null && questProcessList.Count > 0) {
			for (int i = 0; i < questProcessList.Count; i++) {
				FacebookManager.Instance.SendAppEventQuestInfo (questProcessList [i].qid, questProcessList [i].q_order, questProcessList [i].q_goal, questProcessList [i].process_value, questProcessList [i].q_goal_num, questProcessList [i].q_reward_1_num, questProcessList [i].q_reward_1, false, false);
			}
			GameGlobalData.questProcessBy = 1;
		}

		// The session start time is set before the session-state event is sent.
		GameGlobalData.SessionStartTime = DateTime.Now;
		FacebookManager.Instance.SendAppEventPlayerSessionState();

		
		// Treated as the initial grant only for a level-1 player with exactly 30 coins. The marker
		// is set before sending, so later calls skip this once GetFirstCoin stops returning 0.
		if (this.userInfo.coin == 30 && this.userInfo.game_level == 1 && LocalDataManager.Instance.GetFirstCoin() == 0)
		{
			LocalDataManager.Instance.SetFirstCoin();
			FacebookManager.Instance.SendAppEventCoinEarned(30, "Initial Coin for New Player", false, false);
		}

		// Guarded by the local FB-coin marker. A logged-in level-1 player gets both the
		// initial-coin and login-reward events, while others get only the login reward.
		if (FacebookManager.Instance.isFBLogin && LocalDataManager.Instance.GetFirstFBCoin() == 0)
		{
			LocalDataManager.Instance.SetFirstFBCoin();
			if (this.userInfo.game_level == 1)
			{
				FacebookManager.Instance.SendAppEventCoinEarned(30, "Initial Coin for New Player", false, false);
			}
			FacebookManager.Instance.SendAppEventCoinEarned(30, "Facebook Login Reward", false, false);
		}
	}
}
