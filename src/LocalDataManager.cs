/*
 * Keeps small pieces of per-device game state in Unity PlayerPrefs: level play and fail counters,
 * one-time flags, daily flags, settings, tutorial markers, item histories and ad or payment
 * attributes. Costume data is kept separately in a JSON file under Application.persistentDataPath.
 * Most public methods wrap one key: getters return a fixed default (usually 0 or an empty string)
 * when nothing was written, flag setters write 1, and counter setters read, add one and write
 * back. Some keys are built at call time from the level, NetworkManager.Instance.tboxID or the
 * local day of year, so those values are separate per level, per box or per calendar day. Item
 * histories pack several counts into one underscore-separated string. No method here calls
 * PlayerPrefs.Save.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
public class LocalDataManager : Singleton<LocalDataManager> {

	public GameVariables var;
	/// <summary>
	/// Being protected, the constructor can't be called with new from outside this class and its
	/// subclasses.
	/// </summary>
	protected LocalDataManager(){
	}

	private string PATH_PREVIOUS_GAME_INIT;

	void Awake(){
		// PATH_PREVIOUS_GAME_INIT stays null until Awake has run, so anything reading it earlier
		// gets null.
		PATH_PREVIOUS_GAME_INIT = Application.persistentDataPath + "/gameinit.json";
	}

	/// <summary>
	/// Prefixes for per-level history keys; the level number is appended, e.g. level 12 gives
	/// START_ITEM_USE_HISTORY_12.
	/// </summary>
	private static readonly string KEY_START_ITEM_HISTORY = "START_ITEM_USE_HISTORY_";
	private static readonly string KEY_INGAME_ITEM_HISTORY = "INGAME_ITEM_USE_HISTORY_";
	private static readonly string KEY_INGAME_ITEM_PURCHASE_HISTORY = "INGAME_ITEM_PURCHASE_HISTORY_";
	private static readonly string KEY_BUYING_MOVE5_HISTORY = "BUYING_MOVE5_HISTORY_";
	/// <summary>
	/// The current level and its play and fail counters use fixed NowPlayLevel* keys that do not
	/// include the level number, so the counters keep counting across levels until an Init method
	/// writes 0.
	/// </summary>
	public int GetLocalNowLevel(){
		return PlayerPrefs.GetInt("NowPlayLevel",0);
	}

	// Save entered level into players pref for game data
	public void SetLocalNowLevel(int level){
		PlayerPrefs.SetInt("NowPlayLevel",level);
	}

	// Get count of how many times did same user play same level
	public int GetLocalNowLevelPlayCount(){
		return PlayerPrefs.GetInt("NowPlayLevelPlayCount",0);
	}

	// Increment play count by 1 when user plays a same level
	public void SetLocalNowLevelPlayCount(){
		// Read, add one, write back; a missing key reads as 0, so the first call stores 1.
		int count = PlayerPrefs.GetInt("NowPlayLevelPlayCount",0);
		count++;
		PlayerPrefs.SetInt("NowPlayLevelPlayCount",count);
	}

	public void InitLocalNowLevelPlayCount()
	{
		PlayerPrefs.SetInt ("NowPlayLevelPlayCount", 0);
	}

	// Get count of how many times did same user fail same level
	public int GetLocalNowLevelFailCount(){
		return PlayerPrefs.GetInt("NowPlayLevelFailCount",0);
	}

	// Increment fail count by 1 when user fails a same level
	public void SetLocalNowLevelFailCount(){
		int count = PlayerPrefs.GetInt("NowPlayLevelFailCount",0);
		count++;
		PlayerPrefs.SetInt("NowPlayLevelFailCount",count);
	}

	public void InitLocalNowLevelFailCount()
	{
		PlayerPrefs.SetInt ("NowPlayLevelFailCount", 0);
	}

	// Used with treasure open 
	public int GetLocalNowLevelTrasure(){
		// The treasure variants mirror the level counters under their own *Trasure keys; keep the
		// key spelling as written or stored values will no longer be found.
		return PlayerPrefs.GetInt("NowPlayLevelTrasure",0);
	}

	public void SetLocalNowLevelTrasure(int level){
		PlayerPrefs.SetInt("NowPlayLevelTrasure", level);
	}

	// Get count of how many times did same user play same level
	public int GetLocalNowLevelPlayCountTrasure(){
		return PlayerPrefs.GetInt("NowPlayLevelPlayCountTrasure",0);
	}

	// Increment play count by 1 when user plays a same level
	public void SetLocalNowLevelPlayCountTrasure(){
		int count = PlayerPrefs.GetInt("NowPlayLevelPlayCountTrasure",0);
		count++;
		PlayerPrefs.SetInt("NowPlayLevelPlayCountTrasure",count);
	}

	public void InitLocalNowLevelPlayCountTrasure()
	{
		PlayerPrefs.SetInt ("NowPlayLevelPlayCountTrasure", 0);
	}

	// Get count of how many times did same user fail same level
	public int GetLocalNowLevelFailCountTrasure(){
		return PlayerPrefs.GetInt("NowPlayLevelFailCountTrasure",0);
	}

	// Increment fail count by 1 when user fails a same level
	public void SetLocalNowLevelFailCountTrasure(){
		int count = PlayerPrefs.GetInt("NowPlayLevelFailCountTrasure",0);
		count++;
		PlayerPrefs.SetInt("NowPlayLevelFailCountTrasure", count);
	}

	public void InitLocalNowLevelFailCountTrasure()
	{
		PlayerPrefs.SetInt ("NowPlayLevelFailCountTrasure", 0);
	}


	public int GetFirst4Hours(){
		// Flag read as an int: 0 until SetFirst4Hours writes 1.
		return PlayerPrefs.GetInt("4HoursPush",0);
	}
	public void SetFirst4Hours(){
		PlayerPrefs.SetInt ("4HoursPush", 1);
	}
	public string GetDT4HourAfterInstall(){
		// Returns the string exactly as stored, or an empty string if SetDT4HourAfterInstall was
		// never called.
		return PlayerPrefs.GetString ("4HoursPush_DT",string.Empty);
	}
	public void SetDT4HourAfterInstall(string binaryDateTime){
		PlayerPrefs.SetString("4HoursPush_DT",binaryDateTime);
	}

	public int GetFirstCoin(){
		return PlayerPrefs.GetInt("First_coin",0);
	}
	public void SetFirstCoin(){
		PlayerPrefs.SetInt ("First_coin", 1);
	}

	public int GetFirstFBCoin(){
		return PlayerPrefs.GetInt("First_coinfb",0);
	}
	public void SetFirstFBCoin(){
		PlayerPrefs.SetInt ("First_coinfb", 1);
	}


	public int GetTreasureLevelPlayCount(int level){
		// Keys combine the current NetworkManager.Instance.tboxID with the level, e.g. tboxID 4
		// and level 7 give treasure_start_4_7, so each box keeps its own counts and the result
		// depends on tboxID at the moment of the call.
		return PlayerPrefs.GetInt ("treasure_start_" + (NetworkManager.Instance.tboxID).ToString() + "_" + level.ToString(),0);
	}
	public void SetTreasureLevelPlayCount(int level){
		int count = PlayerPrefs.GetInt ("treasure_start_" + (NetworkManager.Instance.tboxID).ToString() + "_" + level.ToString(),0);
		count++;
		PlayerPrefs.SetInt ("treasure_start_" + (NetworkManager.Instance.tboxID).ToString() + "_" + level.ToString(), count);
	}
	public int GetTreasureLevelFailCount(int level){
		return PlayerPrefs.GetInt ("treasure_fail_" + (NetworkManager.Instance.tboxID).ToString() + "_" +  level.ToString(),0);
	}
	public void SetTreasureLevelFailCount(int level){
		int count = PlayerPrefs.GetInt ("treasure_fail_" + (NetworkManager.Instance.tboxID).ToString() + "_" + level.ToString(),0);
		count++;
		PlayerPrefs.SetInt ("treasure_fail_" + (NetworkManager.Instance.tboxID).ToString() + "_" + level.ToString(), count);
	}

	// Check if user has ever seen the treasure open animation
	public int GetTresureOpenAni(){
		// One flag per tboxID, e.g. treasureOpenAni_4; a new tboxID reads 0 again.
		return PlayerPrefs.GetInt("treasureOpenAni_"+ (NetworkManager.Instance.tboxID).ToString(),0);
	}
	public void SetTresureOpenAni(){
		PlayerPrefs.SetInt ("treasureOpenAni_" + (NetworkManager.Instance.tboxID).ToString(), 1);
	}

	// Reset treasure data
	public void ResetTreasureData (){
		// The loop runs for i from 1 to 10 and deletes twenty keys, treasure_start_1 to
		// treasure_start_10 and treasure_fail_1 to treasure_fail_10.
		for (int i = 1; i < 11 ; i++) {
			PlayerPrefs.DeleteKey ("treasure_start_" + i.ToString());			
			PlayerPrefs.DeleteKey ("treasure_fail_" + i.ToString());
		}
	}

	// Check if user has finished the tutorial once
	public int GetQuestTutoStart(){
		return PlayerPrefs.GetInt("Quest_tuto_start" ,0);
	}
	public void SetQuestTutoStart(){
		PlayerPrefs.SetInt ("Quest_tuto_start", 1);
	}
	public int GetJoyceTutoStart(){
		return PlayerPrefs.GetInt("Joyce_tuto_start" ,0);
	}
	public void SetJoyceTutoStart(){
		PlayerPrefs.SetInt ("Joyce_tuto_start", 1);
	}


	// Whether the quest for the given app has been shown
	public int GetQuestShow (string appStr) {
		// The key is appStr with QU appended, so it does not collide with the bare appStr keys
		// used below.
		return PlayerPrefs.GetInt (appStr + "QU", 0);
	}
	public void SetQuestShow (string appStr) {		
		PlayerPrefs.SetInt (appStr + "QU", 1);
	}

	public int GetFBQuestAppEventLog(string appStr){
		// This pair and the next both use appStr itself as the key, so calling either setter with
		// the same appStr makes both getters return 1.
		return PlayerPrefs.GetInt(appStr, 0);
	}
	public void SetFBQuestAppEventLog(string appStr){
		PlayerPrefs.SetInt (appStr, 1);
	}
	public int GetAppsFlyerEventLog(string appStr){
		return PlayerPrefs.GetInt(appStr, 0);
	}
	public void SetAppsFlyerEventLog(string appStr){
		PlayerPrefs.SetInt (appStr, 1);
	}
		


	public int GetFirstErrorPlayData2(){
		// The methods ending in 2 use errorGameInit3 and the unnumbered ones use errorGameInit2;
		// these are two independent flags.
		return PlayerPrefs.GetInt("errorGameInit3",0);
	}
	public void SetFirstErrorPlayData2(){
		PlayerPrefs.SetInt ("errorGameInit3", 1);
	}

	public int GetFirstErrorPlayData(){
		return PlayerPrefs.GetInt("errorGameInit2",0);
	}
	public void SetFirstErrorPlayData(){
		PlayerPrefs.SetInt ("errorGameInit2", 1);
	}

	public int GetFirstPlayData(){
		return PlayerPrefs.GetInt("FirstPlay",0);
	}
	public void SetFirstPlayData(){
		PlayerPrefs.SetInt ("FirstPlay", 1);
	}

	public int GetOneDayQuestData(){
		// Daily flags append DateTime.Now.DayOfYear (local time, 1 to 366) to the key, e.g.
		// QuestOneDay45 on day 45; on the next day the key differs, so the getter returns 0 again
		// without any reset step.
		return PlayerPrefs.GetInt ("QuestOneDay" + System.DateTime.Now.DayOfYear.ToString(),0);
	}
	public void SetOneDayQuestData(){
		PlayerPrefs.SetInt ("QuestOneDay" + System.DateTime.Now.DayOfYear.ToString(), 1);
	}

	public int GetOneDayFBData(){
		return PlayerPrefs.GetInt ("FBOneDay" + System.DateTime.Now.DayOfYear.ToString(),0);
	}
	public void SetOneDayFBData(){
		PlayerPrefs.SetInt ("FBOneDay" + System.DateTime.Now.DayOfYear.ToString(), 1);
	}

	public int GetOneDayLeagueData(){
		return PlayerPrefs.GetInt ("LeagueOneDay" + System.DateTime.Now.DayOfYear.ToString(),0);
	}
	public void SetOneDayLeagueData(){
		PlayerPrefs.SetInt ("LeagueOneDay" + System.DateTime.Now.DayOfYear.ToString(), 1);
	}

	public int GetOneDaySPData(){
		return PlayerPrefs.GetInt ("SPOneDay" + System.DateTime.Now.DayOfYear.ToString(),0);
	}
	public void SetOneDaySPData(){
		PlayerPrefs.SetInt ("SPOneDay" + System.DateTime.Now.DayOfYear.ToString(), 1);
	}


	public int GetRegSinceAgo(){
		return PlayerPrefs.GetInt ("RegSinceAgo", 0);
	}
	public void SetRegSinceAgo(){		
		// Copies reg_since_ago from NetworkManager.Instance.userInfo, which must already be set or
		// the access throws NullReferenceException.
		PlayerPrefs.SetInt ("RegSinceAgo", NetworkManager.Instance.userInfo.reg_since_ago);
	}


	public void InitOneDayFBData()
	{
		// Writes 0 only to today's key; keys written on earlier days are left in place.
		PlayerPrefs.SetInt ("FBOneDay" + System.DateTime.Now.DayOfYear.ToString(), 0);
	}

	public void InitOneDayLeagueData(){
		PlayerPrefs.SetInt ("LeagueOneDay" + System.DateTime.Now.DayOfYear.ToString(), 0);
	}

	public void InitOneDaySPData(){
		PlayerPrefs.SetInt ("SPOneDay" + System.DateTime.Now.DayOfYear.ToString(), 0);
	}

	public int GetBeginnerEndLevel(){
		return PlayerPrefs.GetInt("BeginnerLeagueEndLevel",0);
	}
	public void SetBeginnerEndLevel(int value){
		PlayerPrefs.SetInt("BeginnerLeagueEndLevel",value);
	}

	// Saves the package id and coin id for purchase report
	public int GetPurchaseReportCoin(){
		return PlayerPrefs.GetInt("CID",0);
	}
	public void SetPurchaseReportCoin(int cid){
		// CID and PID are separate keys, each defaulting to 0 when unset.
		PlayerPrefs.SetInt("CID",cid);
	}
	public int GetPurchaseReportPackage(){
		return PlayerPrefs.GetInt("PID",0);
	}
	public void SetPurchaseReportPackage(int pid){
		PlayerPrefs.SetInt("PID",pid);
	}
		

	public int GetFailFBData(){
		return PlayerPrefs.GetInt("FBFailShow",0);
	}
	public void SetFailFBData(){
		PlayerPrefs.SetInt ("FBFailShow", 1);
	}

	public void SetFirstInstallTime(string time){
		// Stored as passed; GetFirstInstallTime returns an empty string until this is called.
		PlayerPrefs.SetString ("InstallTime", time);
	}
	public string GetFirstInstallTime(){
		return PlayerPrefs.GetString("InstallTime" , string.Empty);
	}

	public void SetAppEventFirstLaunchFunnel(){
		// The key is spelled FirstAppEvnet; keep it as written so values already saved are still
		// found.
		PlayerPrefs.SetInt("FirstAppEvnet" , 1);
	}
	public int getAppEventFirstLaunchFunnel(){
		return PlayerPrefs.GetInt("FirstAppEvnet" , 0);
	}


	// Saves the external user id
	public void SetCAUID(string id){
		PlayerPrefs.SetString ("ca_uid", id);
	}
	public string GetCAUID(){
		// The default is GameConstant.EMPTY_CA_UID rather than an empty string, so an unset id is
		// detected by comparing against that constant.
		return PlayerPrefs.GetString("ca_uid" , GameConstant.EMPTY_CA_UID);
	}



	public void SetGameLevel(int level){
		PlayerPrefs.SetInt ("gamelevel", level);
	}
	public int GetGameLevel(){
		return PlayerPrefs.GetInt("gamelevel" , 0);
	}

	public void SetFreeLifeUp(int idx){
		PlayerPrefs.SetInt ("FreeLifeUp", idx);
	}
	public int GetFreeLifeUp(){
		return PlayerPrefs.GetInt("FreeLifeUp" , 0);
	}


	// SP03. Whether the extra life for reaching zero lives was earned
	public void SetFirstZeroLifeEarned(){
		PlayerPrefs.SetInt ("FirstZeroLife", 1);
	}
	public bool GetFirstZeroLifeEarned(){
		// True only when the stored value is exactly 1; any other stored number reads as false.
		return PlayerPrefs.GetInt ("FirstZeroLife", 0) == 1;
	}


	// SP04. Whether the free moves were earned
	public bool GetFirstFreeMoveEarned(){
		return PlayerPrefs.GetInt ("free_move", 0) == 1;
	}

	public void SetFirstFreeMoveEarned(){
		PlayerPrefs.SetInt ("free_move", 1);
	}



	// Save user settings
	public void SetBgmData(int idx){
		// Settings are stored as plain ints with default 0; the meaning of each value is up to the
		// caller.
		PlayerPrefs.SetInt ("BGMData", idx);
	}
	public void SetEffectData(int idx){
		PlayerPrefs.SetInt ("EffectData", idx);
	}
	public void SetHintData(int idx){
		PlayerPrefs.SetInt ("HintData", idx);
	}
	// Get user settings
	public int GetBgmData(){
		return PlayerPrefs.GetInt("BGMData" , 0);
	}
	public int GetEffectData(){
		return PlayerPrefs.GetInt("EffectData" , 0);
	}
	public int GetHintData(){
		return PlayerPrefs.GetInt("HintData" , 0);
	}


	// Remember if user has ever logged in
	public int GetFirstSessionLogin(){
		return PlayerPrefs.GetInt ("firstSessionLogin", 0);
	}
	public void SetFirstSessionLogin(int idx){
		// Stores whatever idx is passed, not only 1, so callers can clear the flag by writing 0.
		PlayerPrefs.SetInt ("firstSessionLogin", idx);
	}


	// Remember if user has ever seen title screen
	public int GetFirstTitleShow(){
		return PlayerPrefs.GetInt ("firstTitleShow", 0);
	}
	public void SetFirstTitleShow(int idx){
		PlayerPrefs.SetInt ("firstTitleShow", idx);
	}


	// Only return once per day
	public int GetOneDayTreasureOpenData(){
		// Same day-of-year scheme as the other daily flags, e.g. TreasureOpen45 and
		// OneClearPopup45 on day 45.
		return PlayerPrefs.GetInt ("TreasureOpen" + System.DateTime.Now.DayOfYear.ToString(),0);
	}
	public void SetOneDayTreasureOpenData(){
		PlayerPrefs.SetInt ("TreasureOpen" + System.DateTime.Now.DayOfYear.ToString(), 1);
	}
	public int GetOneDayOneClearShowFlag()
	{
		return PlayerPrefs.GetInt("OneClearPopup" + System.DateTime.Now.DayOfYear.ToString(),0);
	}
	public void SetOneDayOneClearShowFlag()
	{
		PlayerPrefs.SetInt("OneClearPopup" + System.DateTime.Now.DayOfYear.ToString(),1);
	}

	// For happy day improve
	public int GetHappyAppEventCheck(int happyID){
		// happyID is appended directly, e.g. 3 gives HappyCheck3, so each id has its own flag.
		return PlayerPrefs.GetInt("HappyCheck" + happyID,0);
	}
	public void SetHappyAppEventCheck(int happyID){
		PlayerPrefs.SetInt("HappyCheck" + happyID , 1);
	}
	public int GetHappyAppEventTime(){
		return PlayerPrefs.GetInt("HappyEventTime",0);
	}
	public void SetHappyAppEventTime(int hours){
		PlayerPrefs.SetInt("HappyEventTime",hours);
	}
	public int GetHappyAppEventTimeSecond(int id){
		// One value per id under HappyEventTimeSecond plus the id, 0 when unset; HappyEventTime
		// above is a single shared value.
		return PlayerPrefs.GetInt("HappyEventTimeSecond" + id , 0);
	}
	public void SetHappyAppEventTimeSecond(int id, int hours){
		PlayerPrefs.SetInt("HappyEventTimeSecond" + id , hours);
	}


	public int LoadLeagueRankUp(int currentTier, int newTier)
	{
		// One key per tier pair, e.g. currentTier 2 and newTier 3 give LEAGUE_UP_2_3; the stored
		// value is whatever the caller saved, or 0 if never saved.
		return PlayerPrefs.GetInt( string.Format ("LEAGUE_UP_{0}_{1}", currentTier, newTier), 0);
	}

	public void SaveLeagueRankUp(int currentTier, int newTier, int value)
	{
		PlayerPrefs.SetInt ( string.Format ("LEAGUE_UP_{0}_{1}", currentTier, newTier), value);
	}

	public int LoadLeagueRankDown(int currentTier, int newTier)
	{
		return PlayerPrefs.GetInt( string.Format ("LEAGUE_DOWN_{0}_{1}", currentTier, newTier), 0);
	}

	public void SaveLeagueRankDown(int currentTier, int newTier, int value)
	{
		PlayerPrefs.SetInt ( string.Format ("LEAGUE_DOWN_{0}_{1}", currentTier, newTier), value);
	}

	public int LoadLeagueRankStay(int currentTier, int newTier)
	{
		return PlayerPrefs.GetInt( string.Format ("LEAGUE_STAY_{0}_{1}", currentTier, newTier), 0);
	}

	public void SaveLeagueRankStay(int currentTier, int newTier, int value)
	{
		PlayerPrefs.SetInt ( string.Format ("LEAGUE_STAY_{0}_{1}", currentTier, newTier), value);
	}

	public int GetWriteReviewState(){
		// An unset state reads as GameConstant.REVIEW_STATE_NOT_REACH_LEVEL instead of 0.
		return PlayerPrefs.GetInt(GameConstant.REVIEW_WRITE_STATE, GameConstant.REVIEW_STATE_NOT_REACH_LEVEL);
	}
	public void SetWriteReviewState(int value){
		PlayerPrefs.SetInt(GameConstant.REVIEW_WRITE_STATE, value);
	}
	public int GetReviewPlayCount(){
		return PlayerPrefs.GetInt(GameConstant.REVIEW_PLAY_COUNT, 0);
	}
	public void SetReviewPlayCount(int count){
		PlayerPrefs.SetInt(GameConstant.REVIEW_PLAY_COUNT, count);
	}
	//앱 마지막 접속 날짜. 당일 재접속 초기화 판단용. 팝업 보여진 횟수, 익일 재접속 보상 여부 판단을 위함.
	public int GetLastPlayDay(){
		return PlayerPrefs.GetInt(GameConstant.POPUP_LAST_PLAY_DAY, 0);
	}
	public void SetLastPlayDay(int daySince){
		PlayerPrefs.SetInt(GameConstant.POPUP_LAST_PLAY_DAY, daySince);
	}
	//당일 마지막 세션. 재접속 당일 여부 판단을 위함.
	public int GetTodayLastSessionNumber(){
		return PlayerPrefs.GetInt(GameConstant.POPUP_TODAY_SESSION, 0);
	}
	public void SetTodayLastSessionNumber(int session){
		PlayerPrefs.SetInt(GameConstant.POPUP_TODAY_SESSION, session);
	}
	//캠페인별 노출 팝업 횟수
	public string GetPopupViewCountJson(){
		// Raw JSON text, or an empty string when nothing was saved, so callers must handle empty
		// before parsing.
		return PlayerPrefs.GetString(GameConstant.POPUP_VIEW_COUNT, string.Empty);
	}
	public void SetPopupViewCountJson(string json){
		PlayerPrefs.SetString(GameConstant.POPUP_VIEW_COUNT, json);
	}
	public int GetTimeout(){
		// A saved option overrides GameConstant.NETWORK_DEFAULT_TIMEOUT; the int cast lets the
		// constant serve as the GetInt default.
		return PlayerPrefs.GetInt(GameConstant.OPTION_ID_TIMEOUT, (int)GameConstant.NETWORK_DEFAULT_TIMEOUT);
	}
	public void SetTimeout(int value){
		PlayerPrefs.SetInt(GameConstant.OPTION_ID_TIMEOUT, value);
	}
	public int GetConnectionTimeout(){
		return PlayerPrefs.GetInt(GameConstant.OPTION_ID_CONNECTION_TIMEOUT, (int)GameConstant.NETWORK_DEFAULT_CONNECTION_TIMEOUT);
	}
	public void SetConnectionTimeout(int value){
		PlayerPrefs.SetInt(GameConstant.OPTION_ID_CONNECTION_TIMEOUT, value);
	}

	public void SetLastSessionTime() {
		// Stores DateTime.UtcNow.ToBinary() as decimal text; read it back with long.Parse and
		// DateTime.FromBinary, and expect an empty string before the first save.
		PlayerPrefs.SetString("LastSessionTime", System.DateTime.UtcNow.ToBinary().ToString());
	}
	public string GetLastSessionTime() {
		return PlayerPrefs.GetString("LastSessionTime", string.Empty);
	}

	public void SetClaimedQuestNumber() {
		// Updates two counters in one call: the lifetime QUEST_NUM and today's QUEST_NUMONE plus
		// day of year, e.g. QUEST_NUMONE45.
		int count = PlayerPrefs.GetInt("QUEST_NUM", 0);
		count++;
		
		// Today's counter starts at 0 on each new day because the key changes with the day of
		// year.
		int count2 = PlayerPrefs.GetInt("QUEST_NUMONE" + System.DateTime.Now.DayOfYear.ToString(), 0);
		count2++;

		PlayerPrefs.SetInt("QUEST_NUMONE" + System.DateTime.Now.DayOfYear.ToString(), count2);
		PlayerPrefs.SetInt("QUEST_NUM", count);
	}

	public int GetClaimQuestNumber() {
		return PlayerPrefs.GetInt("QUEST_NUM", 0);
	}

	public int GetClaimQuestOneNumber() {
		// Reads only today's count; counts from other days stay under their own keys.
		return PlayerPrefs.GetInt("QUEST_NUMONE" + System.DateTime.Now.DayOfYear.ToString(),0);
	}

	public int GetIosPushAsked() {
		return PlayerPrefs.GetInt("IOS_PUSH_ASKED", 0);
	}
	public void SetIosPushAsked() {
		PlayerPrefs.SetInt("IOS_PUSH_ASKED", 1);
	}

	public string GetCountryCode() {
		return PlayerPrefs.GetString (GameConstant.KEY_COUNTRY, string.Empty);
	}
	public void SetCountryCode(string code) {
		PlayerPrefs.SetString (GameConstant.KEY_COUNTRY, code);
	}

	public void SetDailyTutorial() {
		PlayerPrefs.SetInt ("Daily_tuto", 1);
	}
	public int GetDailyTutorial() {
		// 0 until SetDailyTutorial writes 1.
		return PlayerPrefs.GetInt ("Daily_tuto", 0);
	}

	// Track and save the times when user uses start item
	public void ClearStartItemUseHistory(int level)
	{
		// After deletion GetStartItemUseHistory returns all zeros for that level.
		string key = KEY_START_ITEM_HISTORY + level;
		PlayerPrefs.DeleteKey (key);
	}

	public void UpdateStartItemUseHistory(int level, bool move3Used, bool ufoUsed, bool turtleUsed)
	{
		string key = KEY_START_ITEM_HISTORY + level;
		// The value has the form move3_ufo_turtle, e.g. 2_0_1.
		string value = PlayerPrefs.GetString (key, string.Empty);

		int move3 = 0;
		int ufo = 0;
		int turtle = 0;

		if(!string.IsNullOrEmpty(value))
		{
			string[] tokens = value.Split('_');
			// Only a value with exactly three tokens is parsed; any other shape counts as empty
			// and is overwritten below. A non-numeric token makes int.Parse throw FormatException.
			if (tokens.Length == 3) {
				move3 = int.Parse(tokens[0]);
				ufo = int.Parse(tokens[1]);
				turtle = int.Parse(tokens[2]);
			}
		}

		if (move3Used) {
			move3++;
		}

		if (ufoUsed) {
			ufo++;
		}

		if (turtleUsed) {
			turtle++;
		}

		// Example: stored 2_0_1 with move3Used and turtleUsed true becomes 3_0_2; with no flags
		// set the value is written back unchanged.
		string newValue = string.Format ("{0}_{1}_{2}", move3, ufo, turtle);
		PlayerPrefs.SetString (key, newValue);
	}

	public int[] GetStartItemUseHistory(int level)
	{
		// The array is zero-filled, so a missing or malformed entry yields {0,0,0}; the slots are
		// move3, ufo and turtle in that order.
		int[] ret = new int[3];

		string key = KEY_START_ITEM_HISTORY + level;
		string value = PlayerPrefs.GetString (key, string.Empty);

		if(!string.IsNullOrEmpty(value))
		{
			string[] tokens = value.Split('_');
			if (tokens.Length == 3) {
				ret [0] = int.Parse(tokens [0]);
				ret [1] = int.Parse(tokens [1]);
				ret [2] = int.Parse(tokens [2]);
			}
		}

		return ret;
	}

	public void ClearInGameItemUseHistory(int level)
	{
		string key = KEY_INGAME_ITEM_HISTORY + level;
		PlayerPrefs.DeleteKey (key);
	}

	public void UpdateInGameItemUseHistory(int level, int index)
	{
		string key = KEY_INGAME_ITEM_HISTORY + level;
		string value = PlayerPrefs.GetString (key, string.Empty);

		// Five counters, one per in-game item index, stored as a_b_c_d_e; any value without
		// exactly five tokens counts as empty.
		int[] itemArray = new int[5];

		if(!string.IsNullOrEmpty(value))
		{
			string[] tokens = value.Split('_');
			if (tokens.Length == 5) {
				for (int i = 0; i < 5; i ++) {
					itemArray[i] = int.Parse (tokens [i]);
				}
			}
		}

		// Only the upper bound is checked: an index of 5 or more changes nothing, but a negative
		// index throws IndexOutOfRangeException. The value is written back either way, so an
		// absent key becomes 0_0_0_0_0.
		if (index < itemArray.Length) {
			itemArray [index]++;
		}


		string newValue = string.Format ("{0}_{1}_{2}_{3}_{4}", itemArray[0], itemArray[1], itemArray[2], itemArray[3], itemArray[4]);
		PlayerPrefs.SetString (key, newValue);
	}

	public int[] GetInGameItemUseHistory(int level)
	{
		// Zero-filled result in item index order; the same five-token rule as the update applies.
		int[] ret = new int[5];

		string key = KEY_INGAME_ITEM_HISTORY + level;
		string value = PlayerPrefs.GetString (key, string.Empty);

		if(!string.IsNullOrEmpty(value))
		{
			string[] tokens = value.Split('_');
			if (tokens.Length == 5) {
				for (int i = 0; i < 5; i ++) {
					ret [i] = int.Parse (tokens [i]);
				}
			}
		}

		return ret;
	}

	public void ClearInGameItemPurchaseHistory(int level)
	{
		string key = KEY_INGAME_ITEM_PURCHASE_HISTORY + level;
		PlayerPrefs.DeleteKey (key);
	}

	public void UpdateInGameItemPurchaseHistory(int level, int index, int count)
	{
		string key = KEY_INGAME_ITEM_PURCHASE_HISTORY + level;
		string value = PlayerPrefs.GetString (key, string.Empty);

		int[] itemArray = new int[5];

		if(!string.IsNullOrEmpty(value))
		{
			string[] tokens = value.Split('_');
			if (tokens.Length == 5) {
				for (int i = 0; i < 5; i ++) {
					itemArray[i] = int.Parse (tokens [i]);
				}
			}
		}

		if (index < itemArray.Length) {
			// Adds count instead of one, e.g. 0_1_0_0_0 with index 1 and count 3 becomes
			// 0_4_0_0_0; a negative count lowers the total. The same bound rules as the use
			// history apply.
			itemArray [index] += count;
		}


		string newValue = string.Format ("{0}_{1}_{2}_{3}_{4}", itemArray[0], itemArray[1], itemArray[2], itemArray[3], itemArray[4]);
		PlayerPrefs.SetString (key, newValue);
	}

	public int[] GetInGameItemPurchaseHistory(int level)
	{
		int[] ret = new int[5];

		string key = KEY_INGAME_ITEM_PURCHASE_HISTORY + level;
		string value = PlayerPrefs.GetString (key, string.Empty);

		if(!string.IsNullOrEmpty(value))
		{
			string[] tokens = value.Split('_');
			if (tokens.Length == 5) {
				for (int i = 0; i < 5; i ++) {
					ret [i] = int.Parse (tokens [i]);
				}
			}
		}

		return ret;
	}

	// Keep track of move5 purchasing history
	private string GetKeyBuyingMove5Histroy(int level, bool isTreasure = false)
	{
		// Level 12 gives BUYING_MOVE5_HISTORY_12, or BUYING_MOVE5_HISTORY_12_T for treasure play,
		// so the two modes keep separate counts.
		string key = KEY_BUYING_MOVE5_HISTORY + level;
		if (isTreasure) {
			key += "_T";
		}

		return key;
	}

	public void ClearBuyingMove5History(int level, bool isTreasure = false)
	{
		string key = GetKeyBuyingMove5Histroy(level, isTreasure);
		PlayerPrefs.DeleteKey (key);
	}

	public void UpdateBuyingMove5History(int level, bool isTreasure = false)
	{
		string key = GetKeyBuyingMove5Histroy(level, isTreasure);

		// A plain int counter rather than an underscore string, starting at 0.
		int count = PlayerPrefs.GetInt(key, 0);
		count++;

		PlayerPrefs.SetInt (key, count);
	}

	public int GetBuyingMove5History(int level, bool isTreasure = false)
	{
		string key = GetKeyBuyingMove5Histroy(level, isTreasure);

		return PlayerPrefs.GetInt (key, 0);
	}

	// Save costume info into json
	public void SaveCostumeInfo(string jsonString)
	{
		string path = Application.persistentDataPath + "/costumeInfo.json";
		// WriteAllText replaces the whole file on each call; IO exceptions reach the caller.
		File.WriteAllText(path, jsonString);
	}

	// Load costume info from json
	public string LoadCostumeInfo()
	{
		string path = Application.persistentDataPath + "/costumeInfo.json";
		Debug.Log(path);

		// ReadAllText throws FileNotFoundException when the file is absent, so call
		// isExistCostumeInfo first.
		return File.ReadAllText(path);
	}

	// Check if there is already the json file
	public bool isExistCostumeInfo()
	{
		string path = Application.persistentDataPath + "/costumeInfo.json";

		return File.Exists (path);
	}


	// Track number of free roll
	public int GetFreeGachaCount()
	{
		return PlayerPrefs.GetInt("FreeGachaCount" , 0);
	}
	public void SetFreeGachaCount()
	{
		// Each call adds one; nothing here decrements or resets the gacha counters.
		int count = PlayerPrefs.GetInt ("FreeGachaCount" , 0);
		count++;

		PlayerPrefs.SetInt ("FreeGachaCount", count);
	}

	// Track number of rolls
	public int GetGachaCount()
	{
		return PlayerPrefs.GetInt("GachaCount" , 0);
	}
	public void SetGachaCount()
	{
		int count = PlayerPrefs.GetInt ("GachaCount" , 0);
		count++;

		PlayerPrefs.SetInt ("GachaCount", count);
	}


	public int GetFirstCostumeMax(){
		return PlayerPrefs.GetInt ("FirstCostumeMax", 0);
	}

	public void SetFirstCostumeMax(){
		PlayerPrefs.SetInt ("FirstCostumeMax", 1);
	}

	public int GetFirstGacha(){
		return PlayerPrefs.GetInt ("FirstGacha", 0);
	}

	public void SetFirstGacha(){
		PlayerPrefs.SetInt ("FirstGacha", 1);
	}

	public string GetExCostumeEffect(){
		// Returns an empty string until SetExCostumeEffect stores a value.
		return PlayerPrefs.GetString ("CostumeEffect", string.Empty);
	}

	public void SetExCostumeEffect(string cosEffect){
		PlayerPrefs.SetString ("CostumeEffect", cosEffect);
	}

	public int GetHaveExchangeCostume(){
		return PlayerPrefs.GetInt ("CostumeChange", 0);
	}

	public void SetHaveExchangeCostume(){
		PlayerPrefs.SetInt ("CostumeChange", 1);
	}
		
	public int GetCostumeWearItem(){
		return PlayerPrefs.GetInt ("CostumeWearItem", 0);
	}

	public void SetCostumeWearItem(int id){
		PlayerPrefs.SetInt ("CostumeWearItem", id);

		// The id is saved first, and GameUtils.lastCostumeIIDResetNotification runs only when id
		// is 0.
		if (id == 0) {
			GameUtils.lastCostumeIIDResetNotification ();
		}
	}

	public int GetFanPageClickInfo(){
		return PlayerPrefs.GetInt ("FanPageClickInfo", 0);
	}

	public void SetFanPageClickInfo(){
		PlayerPrefs.SetInt ("FanPageClickInfo", 1);
	}


	public bool IsAbleToClaimShareReward(){
		// Reads a NetworkManager field, not PlayerPrefs: true only while receiveHWShareReward is
		// 0.
		return NetworkManager.Instance.receiveHWShareReward == 0;
	}

	public bool IsEverShowShareIntroPopup(){
		// Any nonzero stored value counts as shown.
		return PlayerPrefs.GetInt ("EverShowShareIntroPopup", 0) != 0;
	}

	public void SetEverShowShareIntroPopup(){
		PlayerPrefs.SetInt ("EverShowShareIntroPopup", 1);
	}

	public int GetShowSheildTutorial(){
		// Three independent tutorial flags; the third key is ShieldPaperTutorial while the first
		// keeps the ShowSheild spelling, and both must stay as written.
		return PlayerPrefs.GetInt ("ShowSheildTutorial", 0);
	}

	public int GetShowColorPaperTutorial(){
		return PlayerPrefs.GetInt ("ShowColorPaperTutorial", 0);
	}

	public int GetShowSheildColorPaperTutorial(){
		return PlayerPrefs.GetInt ("ShieldPaperTutorial", 0);
	}

	public void SetShowSheildTutorial(){
		PlayerPrefs.SetInt ("ShowSheildTutorial", 1);
	}

	public void SetShowColorPaperTutorial(){
		PlayerPrefs.SetInt ("ShowColorPaperTutorial", 1);
	}

	public void SetShowSheildColorPaperTutorial(){
		PlayerPrefs.SetInt ("ShieldPaperTutorial",1);
	}


	public void SetTreasureTutoInfo(int level){
		// Reads with default 0 and writes one more, while the getter defaults to 1: unset reads 1,
		// after one call the stored 1 still reads 1, and after two calls it reads 2. Keys combine
		// tboxID and level, e.g. viewTreasureInfo4_7.
		PlayerPrefs.SetInt ("viewTreasureInfo" + (NetworkManager.Instance.tboxID).ToString() + "_" + level,PlayerPrefs.GetInt("viewTreasureInfo" + (NetworkManager.Instance.tboxID).ToString() + "_" + level,0) + 1);
	}

	public int GetTreasureTutoInfo(int level){
		return PlayerPrefs.GetInt ("viewTreasureInfo" + (NetworkManager.Instance.tboxID).ToString() + "_" + level,1);
	}
	
	public Dictionary<string, string> GetAdSourceData() {
		// Returns a new dictionary with the keys ad_media_source, ad_is_organic and ad_campaign; a
		// value is an empty string if it was never saved.
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add ("ad_media_source", PlayerPrefs.GetString ("AppEventAdMediaSource", string.Empty));
		dictionary.Add ("ad_is_organic", PlayerPrefs.GetString ("AppEventIsOrganic", string.Empty));
		dictionary.Add ("ad_campaign", PlayerPrefs.GetString ("AppEventAdCampaign", string.Empty));
		return dictionary;
	}
	public void SetAdSourceData(string mediaSource, string isOrganic, string adCampaign) {
		// All three values are overwritten together, so pass the current value for any field that
		// should stay.
		PlayerPrefs.SetString ("AppEventAdMediaSource", mediaSource);
		PlayerPrefs.SetString ("AppEventIsOrganic", isOrganic);
		PlayerPrefs.SetString ("AppEventAdCampaign", adCampaign);
	}
	public bool GetIsPayer() {
		return PlayerPrefs.GetInt ("AppEventIsPayer", 0) == 1;
	}
	public void SetIsPayer(bool isPayer) {
		// Stored as 1 or 0 because PlayerPrefs has no bool type.
		PlayerPrefs.SetInt ("AppEventIsPayer", (!isPayer ? 0 : 1));
	}
	public int GetTotalPaymentCount() {
		return PlayerPrefs.GetInt ("AppEventTotalPaymentCount", 0);
	}
	public void SetTotalPaymentCount(int paymentCount) {
		PlayerPrefs.SetInt ("AppEventTotalPaymentCount", paymentCount);
	}
	public float GetTotalPaymentAmount() {
		// Kept as a float through SetFloat and GetFloat, default 0.
		return PlayerPrefs.GetFloat ("AppEventTotalPaymentAmount", 0f);
	}
	public void SetTotalPaymentAmount(float paymentAmount) {
		PlayerPrefs.SetFloat ("AppEventTotalPaymentAmount", paymentAmount);
	}
	public int GetLastSessionGameLevel() {
		// The key is spelled AppEventtLastSessionGameLevel; keep it as written so saved levels are
		// still read.
		return PlayerPrefs.GetInt ("AppEventtLastSessionGameLevel", 0);
	}
	public void SetLastSessionGameLevel(int level) {
		PlayerPrefs.SetInt ("AppEventtLastSessionGameLevel", level);
	}
	public string GetUserGroup() {
		return PlayerPrefs.GetString ("AppEventUserGroup", string.Empty);
	}
	public void SetUserGroup(string group) {
		PlayerPrefs.SetString ("AppEventUserGroup", group);
	}
}
