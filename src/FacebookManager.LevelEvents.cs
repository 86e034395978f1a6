/*
 * Builds analytics app events for the level lifecycle and the first-launch funnel, and runs the
 * login flow that asks for the friends permission. Each Send method fills a string-keyed
 * dictionary from shared singletons (LocalDataManager, NetworkManager, GoalManager, LifeManager,
 * GameManager) and from GameGlobalData, then passes it to SendAppEvent with an event name and a
 * numeric value. Level start reads per-level play and fail counters kept in LocalDataManager, and
 * resets them when a new frontier level begins. Level clear and level fail read those counters
 * later, and fail also updates the fail counter. continueFailCount carries over between fail calls
 * and is reset on clear.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;


using System;

using System.IO;

using UniRx;
using IO.Swagger.Model;

public partial class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Returns an observable that emits true only when the Graph permission list shows user_friends
	/// as granted; every other outcome emits false. The observable emits one value per
	/// subscription.
	/// </summary>
	public UniRx.IObservable<bool> FBLogInWithFriendsPermissions(string scene)
	{
		// Runs when this method is called, not on subscribe. The login inside Observable.Create
		// runs again for each subscription.
		SendAppEvent_AddFriendsInited (scene);
		return Observable.Create<bool> (observer => {

			List<string> perms = new List<string> ();
			perms.Add ("user_friends");
		

			// A login error counts as a rejection (else branch). Success is not taken as consent;
			// the granted state is read from /me/permissions below.
			FB.LogInWithReadPermissions (perms, (ILoginResult result) => {
				if (result.Error == null) {
					FB.API ("/me/permissions", HttpMethod.GET, delegate(IGraphResult response) {
						bool answered = false;
						if (response.Error == null) {
							// The parsed list is scanned for the user_friends entry. The loop
							// stops at the first match, so only one value is emitted per response.
							FBPermission parsedData = ParsingPermissions (response.RawResult);
							foreach (FBPermissionStatusPair pair in parsedData.data) {
								if (pair.permission == "user_friends") {
									answered = true;
									if (pair.status == "granted") {
										// Cached flag that other code can read without another
										// Graph call. It is only ever set to true here, never
										// cleared.
										Permission_User_Friends = true;
										SendAppEvent_AddFriendsAccepted (scene);
										observer.OnNext (true);

									} else {
										SendAppEvent_AddFriendsRejected (scene);
										observer.OnNext (false);
									}
									break;
								}
							}
						}
						// Covers a Graph error or a response with no user_friends entry. Both emit
						// false but send no rejected event.
						if (!answered) {
							observer.OnNext (false);
						}
					});	
				} else {
									
					SendAppEvent_AddFriendsRejected (scene);
					observer.OnNext (false);
				}
			});

			return Disposable.Create (() => {
			});
		});
	}
	

	/// <summary>
	/// JsonUtility maps the raw Graph JSON onto FBPermission. Its data list must hold entries with
	/// permission and status fields, as the loop above reads them.
	/// </summary>
	private FBPermission ParsingPermissions(string json)
	{
		return JsonUtility.FromJson<FBPermission> (json);
	}

	/// <summary>
	/// Sends one funnel event per distinct step name, and only while isFirstAppEvent is set. The
	/// event value is the whole seconds since the previous timed step.
	/// </summary>
	public void SendAppEventInitialLaunchFunnel(string stepIndex,InitialLaunchFunnelParameter param = InitialLaunchFunnelParameter.Null,int level = 0)
	{
		if (!isFirstAppEvent)
			return;
		Dictionary<string,object> temp = new Dictionary<string, object> ();
		string step = stepIndex;



		// Level Cleared and Level Failed can happen many times, so they skip deduplication and are
		// never added to pastStep.
		if( step == "90. Level Cleared" || step == "91. Level Failed"){
			//don't store step
		}
		else{
			// Any other step already sent is dropped. For example, a second "81. No More Lives"
			// call returns here with no event.
			if (pastStep.Contains (step))
				return;
			pastStep.Add (step);

	
		}

		temp["STEP"] = step;

		switch (param) {
		case InitialLaunchFunnelParameter.Null:
			temp ["PARAMETER"] = "N/A";
			break;
		case InitialLaunchFunnelParameter.Guest:
			temp ["PARAMETER"] = "Guest";
			break;
		case InitialLaunchFunnelParameter.Facebook:
			temp ["PARAMETER"] = "Facebook";
			break;
		case InitialLaunchFunnelParameter.Level:
			temp ["PARAMETER"] = level.ToString();
			break;
		case InitialLaunchFunnelParameter.StepValue:
			temp ["PARAMETER"] = pastStep[pastStep.Count-2];
			break;
		}

		// Seconds since the game-load time held in m_TempBox, truncated to an int. The clamp to 0
		// guards against a clock that moved backwards.
		temp ["TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS"] = Mathf.Max(0,(int)(DateTime.Now - m_TempBox.dateTimeLoadGame).TotalSeconds);
		float stepSecond = 0;
		// These three steps report 0 and leave timeLastStep untouched, so the next timed step
		// measures from the last timed step. They also skip the server count call.
		if (
			step == "81. No More Lives" ||
			step == "90. Level Cleared" ||
			step == "91. Level Failed"
		)
		{
			temp ["TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS"] = 0;
		}
		else{
			// Elapsed time since the last timed step. timeLastStep is then reset so the next step
			// measures from now.
			float elapsedTime = Mathf.Max (0, (float)(DateTime.Now-timeLastStep).TotalSeconds);
			timeLastStep = DateTime.Now;
			temp ["TIME_ELAPSED_SINCE_LAST_STEP_IN_SECONDS"] = (int)elapsedTime;
			stepSecond = Mathf.Max(0,elapsedTime);

			// The same step name and elapsed seconds also go to the game's own server. Only timed
			// steps are sent there.
			Singleton<NetworkManager>.Instance.SendOurServerCount(step,stepSecond.ToString());
		}



		if (Singleton<FacebookManager>.Instance.isFBLogin) {
			temp ["PLAYER_LOGGED_IN_AS"] = "Facebook";
		} else {
			temp ["PLAYER_LOGGED_IN_AS"] = "Guest";
		}

	
		if(Singleton<Version_TP>.Instance.Device_Text == "android"){
			temp["PLATFORM"] = "Mobile Android";
		}else{
			temp["PLATFORM"] = "Mobile Amazon";
		}
	
		// stepSecond is the event value. It stays 0 for the three untimed steps.
		SendAppEvent ("INITIAL_LAUNCH_FUNNEL_M_1",stepSecond,temp);

	}

	/// <summary>
	/// Maps a collect target to a report label. The block-type checks run first and the
	/// obstacle-type checks run second, so a matching obstacle overrides any block label. Both
	/// rocket types share "Rocket Block". If nothing matches, the result is an empty string, not
	/// "N/A".
	/// </summary>
	string GetStringGoal(CollectObject obj)
	{
		string goal = string.Empty;

		// 오브젝트 설정
		if( (HexaObjectDefine.BlockType)obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Normal){
			goal = "Normal Block";
		}else if( (HexaObjectDefine.BlockType)obj.collectObjectType.blockType == HexaObjectDefine.BlockType.Boomerang){
			goal = "Boomerang Block";
		}else if( (HexaObjectDefine.BlockType)obj.collectObjectType.blockType == HexaObjectDefine.BlockType.HorizontalRocket){
			goal = "Rocket Block";
		}else if( (HexaObjectDefine.BlockType)obj.collectObjectType.blockType == HexaObjectDefine.BlockType.VerticalRocket){
			goal = "Rocket Block";
		}else if( (HexaObjectDefine.BlockType)obj.collectObjectType.blockType == HexaObjectDefine.BlockType.TNT){
			goal = "TNT Block";
		}else if ((HexaObjectDefine.BlockType)obj.collectObjectType.blockType == HexaObjectDefine.BlockType.UFO){
			goal = "UFO Block";
		}
			
	
	
		// 장애물 설정

		if( (HexaObjectDefine.ObstacleType)obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock){
			goal = "WoodenBlocks";
		}else if( (HexaObjectDefine.ObstacleType)obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox){
			goal = "JackIntheBox";
		}else if( (HexaObjectDefine.ObstacleType)obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear){
			goal = "Milo dolls";
		}else if( (HexaObjectDefine.ObstacleType)obj.collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.Shield){
			goal = "Toy Shield";
		}
		return goal;
	}

	/// <summary>
	/// Sends LEVEL_STARTED_M_1. It also resets or reads the stored per-level counters for the level
	/// being started, so it must run once per start for the clear and fail events to report
	/// consistent counts.
	/// </summary>
	public void SendAppEventLevelStart(List<CollectObject> CollectLists)
	{
		Dictionary<string,object> temp = new Dictionary<string, object> ();

		// LEVEL/ LEVEL_PLAY_TYPE
		if (GameGlobalData.isTreauseLevel) {
			// The locally stored level is behind the level being played. When the server's
			// game_level matches, this is the player's first start of a new frontier level. The
			// counters are reset, 0 is reported, and the play counter is updated after the report.
			if (Singleton<LocalDataManager>.Instance.GetLocalNowLevelTrasure () < GameGlobalData.NowPlayTreasureLevel) {
				if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox == GameGlobalData.NowPlayTreasureLevel) {
					Singleton<LocalDataManager>.Instance.SetLocalNowLevelTrasure (GameGlobalData.NowPlayTreasureLevel);
					Singleton<LocalDataManager>.Instance.InitLocalNowLevelPlayCountTrasure ();
					Singleton<LocalDataManager>.Instance.InitLocalNowLevelFailCountTrasure ();
					temp ["PREVIOUSLY_PLAYED_COUNT"] = 0;
					temp ["PREVIOUSLY_FAIL_COUNT"] = 0;
					Singleton<LocalDataManager>.Instance.SetLocalNowLevelPlayCountTrasure ();
				} else {
					// The local and server levels disagree, so the counts are unknown and -1 is
					// reported.
					temp ["PREVIOUSLY_PLAYED_COUNT"] = -1;
					temp ["PREVIOUSLY_FAIL_COUNT"] = -1;
				}
			} else if (Singleton<LocalDataManager>.Instance.GetLocalNowLevelTrasure () == GameGlobalData.NowPlayTreasureLevel) {
				// This is a repeat start of the stored level. The stored counts are reported
				// first, then the play counter is updated, so the value sent is the count from
				// before this start.
				temp ["PREVIOUSLY_PLAYED_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelPlayCountTrasure ();
				temp ["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelFailCountTrasure ();
				Singleton<LocalDataManager>.Instance.SetLocalNowLevelPlayCountTrasure ();
			} else {
				// An older treasure level is being replayed. No counters are kept for it.
				temp ["PREVIOUSLY_PLAYED_COUNT"] = -1;
				temp ["PREVIOUSLY_FAIL_COUNT"] = -1;
			}
		} else {
			// The SetParam calls below may write this same key. A later write to the dictionary
			// replaces an earlier one.
			temp ["IS_HARD_LEVEL"] = Singleton<HardLevelManager>.Instance.IsHardLevel (GameGlobalData.NowPlayLevel) ? 1 : 0;

			// Same counter logic as the treasure branch above, but for normal levels, using
			// game_level and the non-treasure counters.
			if (Singleton<LocalDataManager>.Instance.GetLocalNowLevel () < GameGlobalData.NowPlayLevel) {
				if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel) {
					Singleton<LocalDataManager>.Instance.SetLocalNowLevel (GameGlobalData.NowPlayLevel);
					Singleton<LocalDataManager>.Instance.InitLocalNowLevelPlayCount ();
					Singleton<LocalDataManager>.Instance.InitLocalNowLevelFailCount ();
					temp ["PREVIOUSLY_PLAYED_COUNT"] = 0;
					temp ["PREVIOUSLY_FAIL_COUNT"] = 0;
					Singleton<LocalDataManager>.Instance.SetLocalNowLevelPlayCount ();
				} else {
					temp ["PREVIOUSLY_PLAYED_COUNT"] = -1;
					temp ["PREVIOUSLY_FAIL_COUNT"] = -1;
				}
			} else if (Singleton<LocalDataManager>.Instance.GetLocalNowLevel () == GameGlobalData.NowPlayLevel) {
				temp ["PREVIOUSLY_PLAYED_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelPlayCount ();
				temp ["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelFailCount ();
				Singleton<LocalDataManager>.Instance.SetLocalNowLevelPlayCount ();
			} else {
				temp ["PREVIOUSLY_PLAYED_COUNT"] = -1;
				temp ["PREVIOUSLY_FAIL_COUNT"] = -1;
			}
		}

		// The final bool argument differs between calls. Level number, play type and stage pass
		// true; the others pass false.
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.LEVEL_PLAY_TYPE, true);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.LEVEL_NUMBER, true);

		// STAGE
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.STAGE_NUMBER, true);

		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.PLAYER_VIP_TIER, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.IS_CHAMP_LEAGUE_PLAYER, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.IS_PARTY_TIME, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.IS_HARD_LEVEL, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE, false);

		// Any device text other than "android" is reported as Amazon.
		if (Singleton<Version_TP>.Instance.Device_Text == "android") {
			temp ["PLATFORM"] = "Mobile Android";
		} else {
			temp ["PLATFORM"] = "Mobile Amazon";
		}

		// LEVEL_GAME_MODE
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE) {

			// The goal label comes from the collect list, and the paper-plane counters can then
			// override it.
			temp ["LEVEL_GAME_MODE"] = "Tile Mode";
			int biggestCount = 0;
			string goal = "N/A";
			if (CollectLists != null) {
				int doesOneElseCount = 0;
				for (int i = 0; i < CollectLists.Count; i++) {
					if (CollectLists [i].collectCount > doesOneElseCount) {
						goal = GetStringGoal(CollectLists [i]);
						biggestCount = CollectLists [i].collectCount;
					}
					doesOneElseCount = CollectLists [i].collectCount;
				}

			}


			// White paper planes replace the goal only when their count exceeds the count recorded
			// in the loop above.
			if (Singleton<GoalManager>.Instance.whitePaperCount > biggestCount) {
				goal = "PaperPlane";
			}
			// The color check runs last and does not depend on biggestCount. For example, with
			// white 2 and color 5, the label is "ColorPaperPlane" even if 2 did not beat
			// biggestCount.
			if (Singleton<GoalManager>.Instance.colorPaperCount > Singleton<GoalManager>.Instance.whitePaperCount) {
				goal = "ColorPaperPlane";
			}

			temp ["LEVEL_GAME_GOAL"] = goal;
		} else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT) {

			temp ["LEVEL_GAME_MODE"] = "Collect Mode";


			string goal = "N/A";
			if (CollectLists != null) {
				int doesOneElseCount = 0;
				for (int i = 0; i < CollectLists.Count; i++) {
					if (CollectLists [i].collectCount > doesOneElseCount) {
						goal = GetStringGoal(CollectLists [i]);
					}
					doesOneElseCount = CollectLists [i].collectCount;
				}

			}

			temp ["LEVEL_GAME_GOAL"] = goal;
		}


		temp ["PREVIOUSLY_RECORD_NUMBER_OF_TROPHY"] = Singleton<NetworkManager>.Instance.userInfo.star_point;

	
		// A free-life state is reported as a flat 100 instead of the life count.
		temp ["PLAYER_LIFE_REMAINS"] = (Singleton<LifeManager>.Instance.isFreeLife != 1) ? Singleton<LifeManager>.Instance.life : 100;


		temp ["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
		temp ["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID ();

		temp ["TIME_STAMP_DAY"] = System.DateTime.Now.DayOfWeek.ToString ();
		temp ["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime ();

		temp ["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;

		// Assigned after the SetParam calls, so this value is the one sent under this key.
		temp ["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;
			
		// The event value is null, unlike the clear and fail events, which send a number.
		SendAppEvent ("LEVEL_STARTED_M_1",null, temp);
	}

	/// <summary>
	/// Sends LEVEL_CLEARED_M_1. It reads the counters that level start prepared, resets
	/// continueFailCount, and clears startBoosterCount after sending. score is not used.
	/// </summary>
	public void SendAppEventLevelClear( List<CollectObject> CollectLists, int leftMove, int score, int starPoint)
	{
		Dictionary<string,object> temp = new Dictionary<string, object> ();


		if (GameGlobalData.isTreauseLevel) {
			temp ["LEVEL_NUMBER"] = GameGlobalData.NowPlayTreasureLevel;
			temp ["LEVEL_PLAY_TYPE"] = "Treasure Level";
			// Treasure clears are always reported as first clears, with the treasure counters.
			temp ["IS_FIRST_CLEAR"] = "YES";
			temp ["PREVIOUSLY_PLAYER_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelPlayCountTrasure ();
			temp ["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelFailCountTrasure ();
		} else {
			temp ["LEVEL_NUMBER"] = GameGlobalData.NowPlayLevel;
			if (GameGlobalData.isChallenge) {
				temp ["LEVEL_PLAY_TYPE"] = "Crystal Level";
			} else {
				temp ["LEVEL_PLAY_TYPE"] = "Normal";
			}

			// A clear counts as first only when the level is the server's current game_level.
			// Replays report -1 counts.
			if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel) {
				temp ["IS_FIRST_CLEAR"] = "YES";
				temp ["PREVIOUSLY_PLAYER_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelPlayCount ();
				temp ["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelFailCount ();
			} else {
				temp ["IS_FIRST_CLEAR"] = "NO";
				temp ["PREVIOUSLY_PLAYER_COUNT"] = -1;
				temp ["PREVIOUSLY_FAIL_COUNT"] = -1;
			}
		}

		temp ["PREVIOUSLY_RECORD_NUMBER_OF_TROPHY"] = Singleton<NetworkManager>.Instance.userInfo.star_point;

		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE) {

			temp ["LEVEL_GAME_MODE"] = "Tile Mode";
			int biggestCount = 0;
			string goal = "N/A";
			if (CollectLists != null) {
				int doesOneElseCount = 0;
				for (int i = 0; i < CollectLists.Count; i++) {
					if (CollectLists [i].collectCount > doesOneElseCount) {
						goal = GetStringGoal(CollectLists [i]);
						biggestCount = CollectLists [i].collectCount;
					}
					doesOneElseCount = CollectLists [i].collectCount;
				}

			}


			if (Singleton<GoalManager>.Instance.whitePaperCount > biggestCount) {
				goal = "PaperPlane";
			}
			if (Singleton<GoalManager>.Instance.colorPaperCount > Singleton<GoalManager>.Instance.whitePaperCount) {
				goal = "ColorPaperPlane";
			}

			temp ["LEVEL_GAME_GOAL"] = goal;
		} else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT) {

			temp ["LEVEL_GAME_MODE"] = "Collect Mode";


			string goal = "N/A";
			if (CollectLists != null) {
				int doesOneElseCount = 0;
				for (int i = 0; i < CollectLists.Count; i++) {
					if (CollectLists [i].collectCount > doesOneElseCount) {
						goal = GetStringGoal(CollectLists [i]);
					}
					doesOneElseCount = CollectLists [i].collectCount;
				}

			}

			temp ["LEVEL_GAME_GOAL"] = goal;
		}



		temp ["GAME_RESULT_NUMBER_OF_TROPHY"] = starPoint;

		int playTimeSeconds;
		// Play time is rounded to the nearest 10 seconds, with 5 rounding up. For example, 94
		// becomes 90 and 95 becomes 100.
		TimeSpan t = System.DateTime.Now - GameGlobalData.GameStartTime;
		playTimeSeconds = (int)t.TotalSeconds;

		int playTimeRounded = 0;

		if((playTimeSeconds%10) > 4 ){
			playTimeRounded = ((playTimeSeconds/10) + 1) * 10;
		} else {
			playTimeRounded = (playTimeSeconds/10) * 10;
		}

		temp ["PLAYTIME_IN_SECONDS"] = playTimeRounded;

		temp ["NUMBER_OF_MOVES_LEFT"] = leftMove;
		temp ["NUMBER_OF_BOOSTER_USED"] = GameGlobalData.startBoosterCount;
		// Sum of the five in-game item counters kept by GameManager.
		temp ["NUMBER_OF_INGAME_ITEMS_USED"] = Singleton<GameManager>.Instance.item1Cnt +
			Singleton<GameManager>.Instance.item2Cnt +
			Singleton<GameManager>.Instance.item3Cnt +
			Singleton<GameManager>.Instance.item4Cnt +
			Singleton<GameManager>.Instance.item5Cnt;

		temp ["NUMBER_OF_MOVE_PACK_USED"] = GameGlobalData.GetItemUseCount(IO.Swagger.Model.ITEM_USE_HISTORY_TYPE.MOVE_PACK);

		// Here a free-life value other than 0 reports the string "100", where level start tests
		// isFreeLife != 1 and reports an int.
		if (Singleton<LifeManager>.Instance.isFreeLife == 0) {
			temp ["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
		} else {
			temp ["PLAYER_LIFE_REMAINS"] = "100";
		}

		temp ["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID ();

		temp ["TIME_STAMP_DAY"] = System.DateTime.Now.DayOfWeek.ToString ();
		temp ["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime ();

	
		// A clear ends any run of consecutive failures that SendAppEventLevelFail counts.
		continueFailCount = 0;


		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.LEVEL_NUMBER, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.LEVEL_PLAY_TYPE, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.IS_PARTY_TIME, false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.STAGE_NUMBER, false);


		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.NUMBER_OF_SHUFFLES, false);
		{
			// The event value is CalcItemHistoryPrice's total for this play.
			float revenue = GameGlobalData.CalcItemHistoryPrice ();
			SendAppEvent ("LEVEL_CLEARED_M_1",revenue, temp);
			// Reset only after the event is sent, so this event still reports the booster count.
			GameGlobalData.startBoosterCount = 0;

		}

	}
	/// <summary>
	/// Sends LEVEL_CLEARED_USINGMOVE5_M with fixed value 0. Treasure levels report stage 1, no hard
	/// flag, and the move-purchase history read with the treasure flag true.
	/// </summary>
	public void SendAppEventLevelClearedUsingMove(){
		Dictionary<string,object> temp = new Dictionary<string, object> ();

		if (GameGlobalData.isTreauseLevel) {
			temp ["STAGE_NUMBER"] = 1;
			temp ["LEVEL_NUMBER"] = GameGlobalData.NowPlayTreasureLevel;
			temp ["IS_HARD_LEVEL"] = 0;
			temp ["BUY_NUMBER"] = Singleton<LocalDataManager>.Instance.GetBuyingMove5History (GameGlobalData.NowPlayTreasureLevel, true);
		} else {
			// Normal levels are grouped 15 per stage. For example, levels 1–15 are stage 1, level
			// 16 is stage 2, and level 30 is stage 2.
			temp ["STAGE_NUMBER"] = ((GameGlobalData.NowPlayLevel - 1) / 15) + 1;
			temp ["LEVEL_NUMBER"] = GameGlobalData.NowPlayLevel;
			temp ["IS_HARD_LEVEL"] = Singleton<HardLevelManager>.Instance.IsHardLevel (GameGlobalData.NowPlayLevel) ? 1 : 0;
			temp ["BUY_NUMBER"] = Singleton<LocalDataManager>.Instance.GetBuyingMove5History (GameGlobalData.NowPlayLevel, false);
		}

		temp ["IS_TREASURE"] = GameGlobalData.isTreauseLevel ? 1 : 0;
		temp ["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID ();

		temp ["TIME_STAMP_DAY"] = System.DateTime.Now.DayOfWeek.ToString ();
		temp ["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime ();

		temp ["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;

		SendAppEvent("LEVEL_CLEARED_USINGMOVE5_M",0,temp);
	}

	/// <summary>
	/// Returns the first item with the strictly highest collectCount, or null for an empty list.
	/// Starting at -1 lets an item with count 0 still be chosen. For counts 3, 5, 5, the first 5 is
	/// returned.
	/// </summary>
	CollectObject GetLargestCollectItem(List<CollectObject> _collectList)
	{
		short largestItemCount = -1;
		CollectObject result = null;
		foreach(var i in _collectList)
		{
			if (i.collectCount > largestItemCount) {
				largestItemCount = i.collectCount;
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Sends LEVEL_FAILED_M_1, using the goal progress ratio as the event value. It updates the
	/// stored fail counter for treasure or frontier levels, and tracks consecutive continues in
	/// continueFailCount.
	/// </summary>
	public void SendAppEventLevelFail(List<CollectObject> CollectLists, int leftMove, int score, int quitIdx)
	{

		Dictionary<string,object> temp = new Dictionary<string, object> ();

		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.STAGE_NUMBER,false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.LEVEL_NUMBER,false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.LEVEL_PLAY_TYPE,false);
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.IS_PARTY_TIME,false);

		// LEVEL/ LEVEL_PLAY_TYPE
		if (GameGlobalData.isTreauseLevel) {

			// The count is read before the update, so the value reported excludes this failure.
			temp ["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelFailCountTrasure ();
			temp ["IS_BEFORE_CLEAR"] = "NO";

			Singleton<LocalDataManager>.Instance.SetLocalNowLevelFailCountTrasure ();
		} else {

			// Only failures on the server's current game_level update the stored counter. Failures
			// on already-cleared levels report -1 and "YES" for before-clear.
			if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel) {
				temp ["PREVIOUSLY_FAIL_COUNT"] = Singleton<LocalDataManager>.Instance.GetLocalNowLevelFailCount ();
				temp ["IS_BEFORE_CLEAR"] = "NO";
				Singleton<LocalDataManager>.Instance.SetLocalNowLevelFailCount ();

			} else {
				continueFailCount = 0;
				temp ["PREVIOUSLY_FAIL_COUNT"] = -1;
				temp ["IS_BEFORE_CLEAR"] = "YES";
			}
		}

		// QUIT INDEX
		if (quitIdx == 1 || quitIdx == 2) {

			// quitIdx 1 or 2 is a non-quit failure. The current count is reported first and then
			// increased, so three fails in a row report 0, 1 and 2.
			temp ["DID_PLAYER_QUIT"] = "NO";
			temp ["CONTINUES_FAILED"] = continueFailCount;

			continueFailCount ++;

		} else if (quitIdx == 3 /*quit*/) {
			// A quit resets the run, so 0 is always reported here. GameGlobalData.QuitIdx picks
			// between the two YES labels.
			continueFailCount = 0;
			if (GameGlobalData.QuitIdx == 1) {
				temp ["DID_PLAYER_QUIT"] = "YES";
			} else {
				temp ["DID_PLAYER_QUIT"] = "YES-Retry";
			}
			temp ["CONTINUES_FAILED"] = continueFailCount;
		}


		string goal = "N/A";
		CollectObject currentBiggestCollectItem = null;
		if (CollectLists != null) {

			// 리스트에서 제일 높은 카운트 아이템을 선정함.

			currentBiggestCollectItem = GetLargestCollectItem (CollectLists);
			// GetLargestCollectItem returns null only for an empty list. The goal then stays "N/A"
			// unless the paper-plane logic below replaces it.
			if (currentBiggestCollectItem != null) {
				goal = GetStringGoal (currentBiggestCollectItem);
			}
		}

		// Game First Goal Check
		// 종이비행기 비교 부분
		int paperPlaneGoalRemaining;

		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE) {

			temp ["LEVEL_GAME_MODE"] = "Tile Mode";
			// The largest remaining collect count, or 0 with no item, is compared against the
			// paper-plane counts. For example, with largest 4, white 6 and color 2, 4 ≤ 6 and 6 ≥
			// 2 give "PaperPlane".
			paperPlaneGoalRemaining = currentBiggestCollectItem == null ? 0 : currentBiggestCollectItem.collectCount;
			if (paperPlaneGoalRemaining <= Singleton<GoalManager>.Instance.whitePaperCount) {
				if (Singleton<GoalManager>.Instance.whitePaperCount < Singleton<GoalManager>.Instance.colorPaperCount) {
					goal = "ColorPaperPlane";
				} else {
					goal = "PaperPlane";
				}
			} else if (paperPlaneGoalRemaining <= Singleton<GoalManager>.Instance.colorPaperCount) {
				goal = "ColorPaperPlane";
			}
			temp ["LEVEL_GAME_GOAL"] = goal;
		} else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT) {

			temp ["LEVEL_GAME_MODE"] = "Collect Mode";

			temp ["LEVEL_GAME_GOAL"] = goal;
		}



		// Both objective values are computed by GoalManager from the current game mode; the
		// percentile also uses CollectLists.
		temp ["LEVEL_OBJECTIVE_LEFT"] = Singleton<GoalManager>.Instance.GetLeftObjectCount (GameGlobalData.GAME_MODE);
		temp ["LEVEL_OBJECTIVE_LEFT_PROGRESS"] = Singleton<GoalManager>.Instance.GetProgressRatioPercentile (GameGlobalData.GAME_MODE, CollectLists);

		{
			// The score is truncated down to a multiple of 1000. For example, 12 345 is reported
			// as 12 000.
			int missionScorePrefix = score / 1000;
			temp["GAME_RESULT_SCORE"] = missionScorePrefix * 1000;
		}

		{
			int playTimeSeconds;
			TimeSpan t = System.DateTime.Now - GameGlobalData.GameStartTime;
			playTimeSeconds = (int)t.TotalSeconds;

			int playTimeRounded = 0;

			// Same nearest-10 rounding as in the clear event, with 5 rounding up.
			if((playTimeSeconds%10) > 4 ){
				playTimeRounded = ((playTimeSeconds/10) + 1) * 10;
			} else {
				playTimeRounded = (playTimeSeconds/10) * 10;
			}

			temp["PLAYTIME_IN_SECONDS"] = playTimeRounded;
		}

		temp["NUMBER_OF_MOVES_LEFT"] = leftMove;
		temp["NUMBER_OF_START_ITEMS_USED"] = GameGlobalData.startItemUseCount;

		// Unlike the clear event, this total also includes move5ItemCount.
		temp["NUMBER_OF_INGAME_ITEMS_USED"] = GameGlobalData.move5ItemCount + Singleton<GameManager>.Instance.item1Cnt +
			Singleton<GameManager>.Instance.item2Cnt +
			Singleton<GameManager>.Instance.item3Cnt +
			Singleton<GameManager>.Instance.item4Cnt +
			Singleton<GameManager>.Instance.item5Cnt;

		if (Singleton<LifeManager>.Instance.isFreeLife == 0) {
			temp ["PLAYER_LIFE_REMAINS"] = Singleton<LifeManager>.Instance.life;
		} else {
			temp ["PLAYER_LIFE_REMAINS"] = "100";
		}

		temp ["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID ();

		// Uses NowPlayLevel even on treasure levels.
		temp ["IS_HARD_LEVEL"] = Singleton<HardLevelManager>.Instance.IsHardLevel (GameGlobalData.NowPlayLevel) ? 1 : 0;
		AppEventParam.AppEventParameters.SetParam (temp, AppEventParam.ParamType.NUMBER_OF_SHUFFLES, false);
		// The progress ratio is the numeric value attached to the fail event.
		float progressRatio = Singleton<GoalManager>.Instance.GetProgressRatioFloat (GameGlobalData.GAME_MODE, CollectLists);
		SendAppEvent ("LEVEL_FAILED_M_1",progressRatio, temp);

	}

}
