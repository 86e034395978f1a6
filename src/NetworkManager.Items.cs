/*
 * Extends the NetworkManager singleton with tutorial-flag storage and with server calls for gacha
 * status, gacha pulls, in-game item use and item purchases. Each request method builds JSON
 * command objects with "cmd", "id" and "params", batches them into a JSON array, and passes the
 * string to a new ServerProxy along with the singleton's retry and timeout settings. The success
 * callbacks read the response array by position and expect each entry's "id" to equal the order in
 * which its command was added. Gacha pulls and purchases add "user_info" and "user_item" commands
 * to the batch, so userInfo and userInfo.myItemList are refreshed in the same round trip. ItemBuy
 * leaves buyId, buyBundleId, diffItemCoin and itemBuyHash on the instance for its callback to
 * read, so starting a second purchase before the first callback runs overwrites them.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

public partial class NetworkManager : Singleton<NetworkManager> {

	// Item ids (iid) of the server's item table
	public enum ItemID
	{
		/// <summary>
		/// These values match the iid literals tested in ItemUse, ItemBuy and
		/// CallforItemBuyByBestHTTP. Those methods compare raw ints, not these members, so
		/// renumbering a member here does not change their behaviour.
		/// </summary>
		GLOVE = 2,		// punch gun
		SHOVEL = 3,		// sand shovel
		DART = 4,		// cross dart
		NET = 5,		// net gun
		UFO = 6,		// start booster
		TURTLE = 7,		// start booster
		MOVE5M = 8,		// start booster: +3 moves
		SCISSORS = 15,
	}

	/// <summary>
	/// Works as a try-get over dicFlag. It returns false and sets flag to 0 when the type was never
	/// stored, so callers need the return value to tell a stored 0 from a missing entry.
	/// </summary>
	public bool GetTutorialFlag(GameConstant.FlagType type, out int flag)
	{
		if (dicFlag.ContainsKey (type)) {
			flag = dicFlag [type];
			return true;
		} else {
			flag = 0;
			return false;
		}
	}

	/// <summary>
	/// Works as an upsert. An existing key is overwritten and a new key is added, so calling it
	/// twice for the same type never throws a duplicate-key error.
	/// </summary>
	public void SetTutorialFlag(GameConstant.FlagType type, int flag)
	{
		if (dicFlag.ContainsKey (type)) {
			dicFlag [type] = flag;
		} else {
			dicFlag.Add (type, flag);
		}
	}

	#region Gacha
	/// <summary>
	/// Builds a two-command batch: id 0 is "get_gacha_info" and id 1 is "get_spec_gacha". The
	/// callback in CallforGetGachaByBestHTTP treats list index 0 and index 1 as these two commands.
	/// </summary>
	public void GetGatchStatus()
	{
		JSONObject tempJO = new JSONObject ();
		tempJO.AddField ("cmd", "get_gacha_info");
		tempJO.AddField ("id", 0);

		JSONObject tempJO2 = new JSONObject ();

		// When the CAUID is "none" or "off", nothing is sent. isCompleteGachaNetwork is still
		// raised so the completion flag is set without a request, and isSuccessGachaNetwork is
		// left as it was.
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO2);
		} else {
			// CAUID가 설정되지 않은 상태이므로 return;
			GameGlobalData.isCompleteGachaNetwork = true;
			return;
		}

		tempJO.AddField ("params", tempJO2);

		JSONObject tempJO3 = new JSONObject ();
		tempJO3.AddField ("cmd", "get_spec_gacha");
		tempJO3.AddField ("id", 1);

		JSONObject tempJO4 = new JSONObject ();

		// Repeats the CAUID test. The first test already returned on "none" or "off", so this else
		// branch only runs if GetCAUID returns a different value on this second call.
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO4);
		} else {
			GameGlobalData.isCompleteGachaNetwork = true;
		}

		tempJO3.AddField ("params", tempJO4);

		JSONObject totalJO = new JSONObject ();
		totalJO.Add (tempJO);
		totalJO.Add (tempJO3);

		// Sends both commands as one JSON array string in a single request.
		CallforGetGachaByBestHTTP(totalJO.ToString ());


	}

	private void CallforGetGachaByBestHTTP(string message) 
	{
		ServerProxy sp = new ServerProxy();
		// The retry count and both timeouts come from the singleton instance. The trailing string
		// is a tag handed to ServerProxy together with the two callbacks.
		sp.SendMessage (serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, delegate(HTTPResponse response, string cmd, int retry) {

			// A null parse result is reported through SendJsonError and a missing list through
			// SendJsonListError. The callback does not return after either report, so it still
			// reaches the lobby check and the completion flag below.
			JSONObject json = new JSONObject(response.DataAsText, -2, false, false);

			// if json does not have list variable, it is indicate server error or invalid JSON type response
			if (json == null) {
				SendJsonError (cmd, retry);
			} else if (json.list == null) { 
				SendJsonListError (cmd, retry);
			} 

			// GachaInfo
			if(json != null && json.list != null)
			{
				// Entry 0 carries the get_gacha_info fields. Each field is applied only when its
				// key is present and the entry's id is 0, so a reordered response leaves these
				// fields unchanged. Entry 1 goes whole to DataParseForUnity_GachaRewardItem, and
				// any further entries are ignored.
				for (int i = 0; i < json.list.Count; ++i)
				{
					if (i == 0) {
						if (json.list [i].keys.Contains ("gacha_remain_time") && json.list [i] ["id"].i == i) {	// gacha_remain_time
							// Only the presence of gacha_remain_time marks the fetch as
							// successful. The other fields can be updated without setting this
							// flag.
							GameGlobalData.isSuccessGachaNetwork = true;		// success
							// This parses the field's JSON text, so it expects an unquoted
							// integer. For example, a value of 3600 in the response becomes
							// freeGachaRemaintime = 3600.
							freeGachaRemaintime = int.Parse (json.list [i] ["gacha_remain_time"].ToString ());
						}

						if (json.list [i].keys.Contains ("sale_pay_gacha") && json.list [i] ["id"].i == i) {	// sale_pay_gacha
							salePayGacha = int.Parse (json.list [i] ["sale_pay_gacha"].ToString ());
						}
							
						if (json.list [i].keys.Contains ("paid_gacha_count") && json.list [i] ["id"].i == i) {	// paid_gacha_count
							paidGachaCount = int.Parse (json.list [i] ["paid_gacha_count"].ToString ());
						}

						if (json.list [i].keys.Contains ("is_tutorial") && json.list [i] ["id"].i == i) {	// is_tutorial
							is_tutorial = int.Parse (json.list [i] ["is_tutorial"].ToString ());
						}

						if (json.list [i].keys.Contains ("gacha_free_since_ago") && json.list [i] ["id"].i == i) {	// gacha_free_since_ago
							// Unlike the fields above, this one is read from .str, so the server
							// is expected to send it as a quoted numeric string such as "12".
							gacha_free_since_ago = int.Parse (json.list [i] ["gacha_free_since_ago"].str);
						}

					} else if(i == 1) {

						DataParseForUnity_GachaRewardItem (json.list [i].ToString ());

					}
				}
			}
			// In the lobby, the tutorial check runs after is_tutorial has been refreshed from this
			// response.
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
				Singleton<Lobby>.Instance.CheckGachaTutorial ();
			}
			// This is set at the end of every success callback, including one where the JSON error
			// reports fired.
			GameGlobalData.isCompleteGachaNetwork = true;

			return;

		}, delegate(int errorCode) {

			// On a transport failure, the loading animation is hidden and completion is signalled.
			// The gacha fields and isSuccessGachaNetwork keep their previous values.
			ShowLoadingAnimation(false, false);
			Debug.Log("error");
			GameGlobalData.isCompleteGachaNetwork = true;
			return;
		}, "8888_ITEM_USE");
	}

	/// <summary>
	/// Performs a gacha pull. It batches "set_gacha" (id 0) with "user_info" (id 1) and "user_item"
	/// (id 2) behind a loading animation. Once the server answers, it calls either OnSuccess or
	/// OnFail. With no usable CAUID, it hides the animation and returns without calling either
	/// callback.
	/// </summary>
	public void SetGatchStatus(GachaType gachaType, int price, Action OnSuccess, Action OnFail)
	{

		ShowLoadingAnimation(true, true);

		JSONObject tempJO = new JSONObject();
		tempJO.AddField ("cmd", "set_gacha");
		tempJO.AddField ("id", 0);

		JSONObject tempJO2 = new JSONObject ();

		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO2);
		} else {
			ShowLoadingAnimation(false, false);
			return;
		}

		// The gacha type is sent as its enum integer in string form. For example, a member with
		// value 2 is sent as "2".
		tempJO2.AddField ("flag", ((int)gachaType).ToString ());

		tempJO.AddField ("params", tempJO2);

		JSONObject tempJO3 = new JSONObject();
		tempJO3.AddField ("cmd", "user_info");
		tempJO3.AddField ("id", 1);

		JSONObject tempJO4 = new JSONObject ();

		// The CAUID was already accepted above, so in practice both follow-up commands carry the
		// same device and version fields.
		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO4);
		}

		tempJO3.AddField ("params", tempJO4);

		JSONObject tempJO5 = new JSONObject ();
		tempJO5.AddField ("cmd", "user_item");
		tempJO5.AddField ("id", 2);

		JSONObject tempJO6 = new JSONObject ();

		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO6);
		}

		tempJO5.AddField ("params", tempJO6);

		JSONObject totalJO = new JSONObject();
		totalJO.Add (tempJO);
		totalJO.Add (tempJO3);
		totalJO.Add (tempJO5);

		Debug.Log (totalJO.ToString ());
		ServerProxy sp = new ServerProxy();

		sp.SendMessage (serverURL, totalJO.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, delegate(HTTPResponse response, string cmd, int retry) {

			Debug.Log(response.DataAsText);
			JSONObject json = new JSONObject(response.DataAsText, -2, false, false);

			// A purchase counts as failed unless the response is an array of exactly three
			// entries, one for each command in the batch.
			if (json == null || json.list == null || json.list.Count != 3) {		// 구매실패
				OnFail();
				ShowLoadingAnimation(false, false);
				return; 
			}
			// Each of the three entries must carry a "success" key before any flag is read.
			if(!json.list[0].keys.Contains("success")
				|| !json.list[1].keys.Contains("success")
				|| !json.list[2].keys.Contains("success")){		// 구매실패
				OnFail();
				ShowLoadingAnimation(false, false);
				return ;
			}

			bool gachaSuccess = json.list[0]["success"].b;
			bool userInfoSuccess = json.list[1]["success"].b;
			bool userItemSuccess = json.list[2]["success"].b;

			// All three success flags must be true before any local state changes. If any step
			// failed, userInfo, the item list and the gacha fields keep their old values.
			if(!gachaSuccess || !userInfoSuccess || !userItemSuccess){		// 구매실패
				OnFail();
				ShowLoadingAnimation(false, false);

				return;
			}



			// GachaResult On JSONObject
			JSONObject gachaJO = json.list [0];

			// Entry 0 is parsed into myAllRewardList by DatatParseForUnity_MyGachaReward. Each
			// gacha field is then copied only when its key exists in the raw entry, so a missing
			// key keeps the previous value.
			if (gachaJO == null) {
				SendJsonError (cmd, retry);
			} else if (gachaJO.list == null) { 
				SendJsonListError (cmd, retry);
			} else {
				var strJO = gachaJO.ToString ();

				DatatParseForUnity_MyGachaReward (strJO);


				if (json.list [0].keys.Contains ("gacha_remain_time")) {	// gacha_remain_time
					
					freeGachaRemaintime = myAllRewardList.gacha_remain_time;
				}

				if (json.list [0].keys.Contains ("sale_pay_gacha")) {	// sale_pay_gacha
					Debug.Log (myAllRewardList.sale_pay_gacha);
					salePayGacha = myAllRewardList.sale_pay_gacha;
				}

				if (json.list [0].keys.Contains ("paid_gacha_count")) {	// paid_gacha_count
					Debug.Log ("paid_gacha_count " + myAllRewardList.paid_gacha_count);
					paidGachaCount = myAllRewardList.paid_gacha_count;
				}

				// Replaces the reward list that the UI reads with the rewards from this pull.
				myGachaRewardList = myAllRewardList.reward;
			}

			// User Info		
			if (userInfoSuccess) {	
				// This check always passes here, because userInfoSuccess was required to be true
				// above.
				SetUserInfo (json.list [1] ["result"]);
			}	

			// User Item
			JSONObject itemListJO = json.list[2]["result"];

			// Rebuilds the item list from scratch from entry 2's "result", so items absent from
			// the response disappear locally. CheckInGameItem then receives the fresh list.
			if (userInfo.myItemList == null) {
				userInfo.myItemList = new List<MyItem_Json>();
			}

			userInfo.myItemList.Clear ();

			for (int i = 0; i < itemListJO.list.Count; i++) {
				
				userInfo.myItemList.Add(this.ParseMyItem(itemListJO.list[i]));
			}

			CheckInGameItem (userInfo.myItemList);

			// Hides the loading animation before OnSuccess, so the callback runs with the
			// animation already hidden.
			ShowLoadingAnimation(false, false);	


			OnSuccess();

			return;

		}, delegate(int errorCode) {
			
			// On a transport failure, OnFail runs first and the loading animation is hidden
			// afterwards. No cached state has changed at this point.
			OnFail();


			ShowLoadingAnimation(false, false);
			return;
		}, "8888_COIN_BUY");
	
	}

	/// <summary>
	/// Walks the keys and values in parallel by index. Only mid, reward_id and reward_num are read,
	/// each with int.Parse on .str, so they must arrive as quoted numbers. Other keys are skipped,
	/// and absent keys keep whatever value a new GachRewardList starts with.
	/// </summary>
	private GachRewardList ParseGachaReward(JSONObject itemListJson){
		var gachaReward = new GachRewardList ();
		for (int i = 0; i < itemListJson.list.Count; i++) {
			var keys = itemListJson.keys[i];
			var json = itemListJson.list[i];
			if (keys.Equals ("mid")) {
				gachaReward.mid = int.Parse(json.str);
			} else if(keys.Equals("reward_id") ){ 
				gachaReward.reward_id = int.Parse (json.str);
			} else if(keys.Equals("reward_num") ){ 
				gachaReward.reward_num = int.Parse (json.str);
			} 
		}
		return gachaReward;
	}
	#endregion
		
	#region In Game Item
	/// <summary>
	/// Records one use of an in-game item. It updates local counters and analytics, decrements the
	/// cached count, then sends "item_use" or queues it offline. Only iids 2, 3, 4, 5 and 15 touch
	/// counters. For those iids growthvalue equals the iid, for example 15 for scissors; any other
	/// iid leaves it at 0.
	/// </summary>
	public void ItemUse(int iid) 
	{
		var growthvalue = 0;
		if(iid == 2)
		{
			growthvalue = 2;
			Singleton<GameManager>.Instance.item1Cnt++;
			Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Punch Gun", 2);
			Singleton<GamePlay>.Instance.IngameItemUseList.Add("Punch Gun");

			GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.PUNCH_GUN);
		}
		if(iid == 3)
		{
			growthvalue = 3;
			Singleton<GameManager>.Instance.item2Cnt++;
			Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Sand Shovel", 3);
			Singleton<GamePlay>.Instance.IngameItemUseList.Add("Sand Shovel");

			GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.SHOVEL);
		}
		if(iid == 4)
		{
			growthvalue = 4;

			Singleton<GameManager>.Instance.item3Cnt++;
			Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Dart", 4);
			Singleton<GamePlay>.Instance.IngameItemUseList.Add("Cross Dart");

			GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.DART);
		}
		if(iid == 5)
		{
			growthvalue = 5;

			Singleton<GameManager>.Instance.item4Cnt++;
			Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Net Gun", 5);
			Singleton<GamePlay>.Instance.IngameItemUseList.Add("Net Gun");

			GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.NET_GUN);
		}
		if(iid == 15)
		{
			growthvalue = 15;

			Singleton<GameManager>.Instance.item5Cnt++;
			Singleton<FacebookManager>.Instance.SendAppEventItemUSED("Ingame Item - Scissors", 15);
			Singleton<GamePlay>.Instance.IngameItemUseList.Add("Scissors");

			GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.SISSORS);
		}

		JSONObject tempJO = new JSONObject();
		tempJO.AddField ("cmd", "item_use");
		tempJO.AddField ("id", 0);

		JSONObject tempJO2 = new JSONObject ();

		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO2);
		}

		// The server receives the item id, the level being played as gid, and crystal "1" in
		// challenge mode or "0" otherwise.
		tempJO2.AddField ("iid", iid);
		tempJO2.AddField ("gid", GameGlobalData.NowPlayLevel);
		tempJO2.AddField ("crystal", GameGlobalData.isChallenge == false ? "0" : "1");	// 챌린지모드에서는 크리스탈 모드로 사용

		tempJO.AddField ("params", tempJO2);

		// Find returns null when myItemList has no entry for this iid, so the item must be in the
		// cached list before this call. The count drops locally before the server has confirmed
		// the use.
		userInfo.myItemList.Find (Item => Item.iid == iid).item_cnt--;

		// Picks the analytics label by mode: the gold label outside challenge mode and the crystal
		// label inside it.
		var TROPHY_CHALLENGE = GameGlobalData.isChallenge == false ? "GOLD_TROPHY_CHALLENGE" : "CRYSTAL_TROPHY_CHALLENGE";

		Singleton<FacebookManager>.Instance.SendAppEventItemSpend(GameGlobalData.NowPlayLevel, 
			TROPHY_CHALLENGE, growthvalue);

		// When offline or without a usable CAUID, only the params object is queued under item_use,
		// not the cmd wrapper. The local decrement above has already happened in either case.
		if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<LocalDataManager>.Instance.GetCAUID () == "none" || Singleton<LocalDataManager>.Instance.GetCAUID () == "off") {
			Singleton<OfflineDataManager> .Instance.AddOfflineData (EnumOfflineDataType.item_use, tempJO2);
			return;
		}
			
		CallforItemUseByBestHTTP(tempJO.ToString ());
	}

	/// <summary>
	/// The success callback does not parse the response, because ItemUse has already updated local
	/// state. The failure callback only hides the loading animation and logs.
	/// </summary>
	private void CallforItemUseByBestHTTP(string message) 
	{
		ServerProxy sp = new ServerProxy();
		sp.SendMessage (serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, delegate(HTTPResponse response, string cmd, int retry) {

			float nowTs = Time.realtimeSinceStartup;

			return;

		}, delegate(int errorCode) {
			ShowLoadingAnimation(false, false);
			Debug.Log("error");
			return;
		}, "8888_ITEM_USE");
	}

	/// <summary>
	/// Buys bundleId of item iid. For iid 1, the move purchase's usage counters and history are
	/// updated immediately, before the server answers. diffItemCoin snapshots the coin balance so
	/// the callback can compute coins spent. For example, a balance of 1200 before and 900 after
	/// the refreshed user_info gives 300.
	/// </summary>
	public void ItemBuy(int iid, int bundleId, string buyType = "normal") 
	{
		ShowLoadingAnimation(true, true);

		buyId = iid;
		buyBundleId = bundleId;

		if(iid==1) {
			Singleton<FacebookManager>.Instance.SendAppEventItemSpend("OutOfMove plus 5");
			GameGlobalData.move5ItemCount++;
			Singleton<GamePlay>.Instance.IngameItemUseList.Add("Move +5");

			GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.MOVE_PACK);
		}

		diffItemCoin = NetworkManager.Instance.userInfo.coin;

		JSONObject tempJO = new JSONObject();
		tempJO.AddField ("cmd", "item_buy");
		tempJO.AddField ("id", 0);

		JSONObject tempJO2 = new JSONObject ();

		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO2);
		}

		tempJO2.AddField ("iid", iid);
		tempJO2.AddField ("bundle_id", bundleId);
		tempJO2.AddField ("buy_type", buyType);

		// Only iids 2 to 5 send a crystal flag. Scissors (15), boosters and iid 1 send none.
		if (iid == 2 || iid == 3 || iid == 4 || iid == 5) {
			tempJO2.AddField ("crystal", GameGlobalData.isChallenge == false ? "0" : "1");	// 챌린지모드에서는 크리스탈 모드로 사용
		}

		// A fresh GUID is generated for every purchase and sent as "hash". The callback clears
		// itemBuyHash after both success and failure.
		this.itemBuyHash = Guid.NewGuid().ToString();		// 고유 키 값을 넣어줌
		tempJO2.AddField ("hash", this.itemBuyHash);

		// Uses the level being played as gid, or userInfo.game_level when NowPlayLevel is 0.
		if(GameGlobalData.NowPlayLevel != 0 ) {
			tempJO2.AddField ("gid", GameGlobalData.NowPlayLevel);
		} else {
			tempJO2.AddField ("gid", userInfo.game_level);		
		}
		tempJO.AddField ("params", tempJO2);


		JSONObject tempJO3 = new JSONObject();
		tempJO3.AddField ("cmd", "user_info");
		tempJO3.AddField ("id", 1);

		JSONObject tempJO4 = new JSONObject ();

		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO4);
		}

		tempJO3.AddField ("params", tempJO4);

		JSONObject tempJO5 = new JSONObject ();
		tempJO5.AddField ("cmd", "user_item");
		tempJO5.AddField ("id", 2);

		JSONObject tempJO6 = new JSONObject ();

		if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off") {
			AddDeviceAndVersionAndCAUID (ref tempJO6);
		}

		tempJO5.AddField ("params", tempJO6);

		JSONObject totalJO = new JSONObject();
		totalJO.Add (tempJO);
		totalJO.Add (tempJO3);
		totalJO.Add (tempJO5);

		// When offline data is pending, the batch is stored in tempItemBuy with offLineSendPot =
		// 2, and SendLocalData runs instead of sending now. The loading animation stays visible on
		// this path.
		if (Singleton<OfflineDataManager> .Instance.IsOfflineDataExist ())
		{
			offLineSendPot = 2;
			tempItemBuy = totalJO.ToString ();
			SendLocalData (string.Empty, false, 0, null);
			return;
		}

		CallforItemBuyByBestHTTP(totalJO.ToString());
	}

	private void CallforItemBuyByBestHTTP(string message)
	{
		ServerProxy sp = new ServerProxy();

		sp.SendMessage (serverURL, message, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, delegate(HTTPResponse response, string cmd, int retry) {

			Debug.Log ("CallforItemBuyByBestHTTP : " + response.DataAsText);
			JSONObject json = new JSONObject(response.DataAsText, -2, false, false);

			// result starts at 1, and only the entry-0 break below can leave it at 0.
			int result = 1;

			if (json == null) {

				SendJsonError (cmd, retry);

			} else if (json.list == null) { 

				SendJsonListError (cmd, retry);
			} 

			if(json != null && json.list != null)
			{
				for (int i = 0; i < json.list.Count; ++i)
				{

					// Each entry is handled only if it has a "result" key and its id equals its
					// index.
					if (json.list [i].keys.Contains ("result") && json.list [i] ["id"].i == i) {

						if (i == 0) {
							// result_code is read from a string. A code of 0 while itemBuyHash is
							// empty stops the loop, so user info and items are not refreshed and
							// result stays 0. Any other case resets result to 1, whatever the code
							// was.
							result = int.Parse (json.list [i] ["result_code"].str);

							if (result == 0 && string.IsNullOrEmpty(this.itemBuyHash)) {	// 구매했는데 중복일 경우는 break;
								break;
							}

							result = 1;
						}
						if (i == 1) {	// User info Update
							SetUserInfo (json.list [i] ["result"]);

						} else if (i == 2) {	// User Item Info Update
							
							JSONObject itemListJO = json.list [i] ["result"];

							if (userInfo.myItemList == null) {
								userInfo.myItemList = new List<MyItem_Json> ();
							}

							userInfo.myItemList.Clear ();

							for (int j = 0; j < itemListJO.list.Count; ++j) {
								userInfo.myItemList.Add (ParseMyItem (itemListJO.list [j]));
							}

							CheckInGameItem (userInfo.myItemList);
						}
					}
				}

			}

			#region facebook event result
			// Analytics branch on buyId. Coins spent are diffItemCoin minus userInfo.coin, which
			// SetUserInfo may have just refreshed. Bundle ids 1 to 3 choose a pack label; any
			// other bundle sends only the item-buy event.
			if(buyId==1)
			{
				Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Move+", "Move+ Pack : 5 Moves(1)", COIN_CONSUME_SUBCATEGORY.MOVE_PLUS);
				
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("OutOfMove Plus5");
				Singleton<FacebookManager>.Instance.SendAppEventMovePurchase();
				// Move-purchase history is keyed by the treasure level in treasure mode and by the
				// normal level otherwise.
				if(GameGlobalData.isTreauseLevel) {
					Singleton<LocalDataManager>.Instance.UpdateBuyingMove5History(GameGlobalData.NowPlayTreasureLevel, true);
				} else { 
					Singleton<LocalDataManager>.Instance.UpdateBuyingMove5History(GameGlobalData.NowPlayLevel, false);
				}
			}
			else if(buyId == 2)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Punch gun");

				// SaveIngameItemPurchase indices 0 to 4 correspond to iids 2, 3, 4, 5 and 15.
				// Boosters 6 to 8 and iid 1 record no purchase history.
				SaveIngameItemPurchase(0, buyBundleId);

				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Punch-gun Pack 1 : 1 Items(2)", COIN_CONSUME_SUBCATEGORY.PUNCH_GUN);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Punch-gun Pack 2 : 5 Items(2)", COIN_CONSUME_SUBCATEGORY.PUNCH_GUN);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Punch-gun Pack 3 : 10 Items(2)", COIN_CONSUME_SUBCATEGORY.PUNCH_GUN);
			}
			else if(buyId == 3)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Sand shovel");

				SaveIngameItemPurchase(1, buyBundleId);

				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Sand-Shovel Pack 1 : 1 Items(3)", COIN_CONSUME_SUBCATEGORY.SAND_SHOVEL);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Sand-Shovel Pack 2 : 5 Items(3)", COIN_CONSUME_SUBCATEGORY.SAND_SHOVEL);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Sand-Shovel Pack 3 : 10 Items(3)", COIN_CONSUME_SUBCATEGORY.SAND_SHOVEL);
			}
			else if(buyId == 4)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Cross dart");

				SaveIngameItemPurchase(2, buyBundleId);

				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Cross-dart Pack 1 : 1 Items(4)", COIN_CONSUME_SUBCATEGORY.CROSS_DART);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Cross-dart Pack 2 : 5 Items(4)", COIN_CONSUME_SUBCATEGORY.CROSS_DART);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Cross-dart Pack 3 : 10 Items(4)", COIN_CONSUME_SUBCATEGORY.CROSS_DART);

			}
			else if(buyId == 5)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Net gun");

				SaveIngameItemPurchase(3, buyBundleId);

				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Net-Gun Pack 1 : 1 Items(5)", COIN_CONSUME_SUBCATEGORY.NET_GUN);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Net-Gun Pack 2 : 5 Items(5)", COIN_CONSUME_SUBCATEGORY.NET_GUN);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Net-Gun Pack 3 : 10 Items(5)", COIN_CONSUME_SUBCATEGORY.NET_GUN);
			}
			else if(buyId == 6)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Start Ufo");
				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special UFO Pack 1 : 1 Items(6)", COIN_CONSUME_SUBCATEGORY.SPECIAL_UFO);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special UFO Pack 2 : 5 Items(6)", COIN_CONSUME_SUBCATEGORY.SPECIAL_UFO);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special UFO Pack 3 : 10 Items(6)", COIN_CONSUME_SUBCATEGORY.SPECIAL_UFO);
			}
			else if(buyId == 7)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Start Turtle");
				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special Turtle Pack 1 : 1 Items(7)", COIN_CONSUME_SUBCATEGORY.SPECIAL_TURTLE);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special Turtle Pack 2 : 5 Items(7)", COIN_CONSUME_SUBCATEGORY.SPECIAL_TURTLE);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special Turtle Pack 3 : 10 Items(7)", COIN_CONSUME_SUBCATEGORY.SPECIAL_TURTLE);
			}
			else if(buyId == 8)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Start Plus3");
				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special 3Move Pack 1 : 1 Items(8)", COIN_CONSUME_SUBCATEGORY.SPECIAL_MOVE_PLUS_3);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special 3Move Pack 2 : 5 Items(8)", COIN_CONSUME_SUBCATEGORY.SPECIAL_MOVE_PLUS_3);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "Booster", "Special 3Move Pack 3 : 10 Items(8)", COIN_CONSUME_SUBCATEGORY.SPECIAL_MOVE_PLUS_3);
			}	
			else if(buyId == 15)
			{
				Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Scissors");

				SaveIngameItemPurchase(4, buyBundleId);

				if(buyBundleId==1)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Scissors Pack 1 : 1 Items(15)", COIN_CONSUME_SUBCATEGORY.SCISSORS);
				else if(buyBundleId==2)	
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Scissors Pack 2 : 5 Items(15)", COIN_CONSUME_SUBCATEGORY.SCISSORS);
				else if(buyBundleId==3)
					Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - NetworkManager.Instance.userInfo.coin, "In-Game Item", "Scissors Pack 3 : 10 Items(15)", COIN_CONSUME_SUBCATEGORY.SCISSORS);
			}

			#endregion

			ShowLoadingAnimation(false, false);	

			// In the game scene, each POPUP_STATE value is tested with its own if, and the
			// matching popup is closed or notified. The lobby branch below reads
			// GetNowPopupState() instead.
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE) {
				if (POPUP_DEFINE.POPUP_STATE == 16) {
					PopupSingleton<ComtinuePopup>.Instance.Close1 ();
				}

				if (POPUP_DEFINE.POPUP_STATE == 18) {
					// For the in-game item shop, result 1 reports success; a result of 0 from the
					// break above closes the shop.
					if (result == 1) {
						PopupSingleton<ItemShopPopup>.Instance.OnItemBuySuccessed ();
					} else { 
						PopupSingleton<ItemShopPopup>.Instance.Close();
					}
				}

				if (POPUP_DEFINE.POPUP_STATE == 37) {
					PopupSingleton<QuestContinuePopup>.Instance.Close1 ();
				}
				if (POPUP_DEFINE.POPUP_STATE == 66) {
					PopupSingleton<TreasureContinuePopup>.Instance.Close3 ();
				}
				if (POPUP_DEFINE.POPUP_STATE == 49) {
					PopupSingleton<InGameItemRecommedPopup>.Instance.OnItemBuySuccessed ();
				}
			}

			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
				if(POPUP_DEFINE.GetNowPopupState () == 9){
					if(result == 1) {
						PopupSingleton<LobbyItemShopPopup>.Instance.OnItemBuySuccessed();
					}
					else {
						PopupSingleton<LobbyItemShopPopup>.Instance.Close();
					}
				}else if(POPUP_DEFINE.GetNowPopupState () == 49){
					if(result == 1) {
						PopupSingleton<LobbyItemRecommedPopup>.Instance.OnItemBuySuccessed();
					}
					else {
						PopupSingleton<LobbyItemRecommedPopup>.Instance.Close();
					}
				}
			
			}	

			// Clears the hash after every handled response, including responses whose JSON failed
			// to parse.
			itemBuyHash = string.Empty;

			return;

		}, delegate(int errorCode) {
			// On a transport failure, the loading animation is hidden, the hash is cleared and the
			// shop popups are notified. Local changes made in ItemBuy, such as move5ItemCount,
			// stay as they are.
			Debug.Log("CallforItemBuyByBestHTTP : failed");
			Debug.Log("error");
			ShowLoadingAnimation(false, false);	
			itemBuyHash = string.Empty;

			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE && POPUP_DEFINE.POPUP_STATE == 18) {
				PopupSingleton<ItemShopPopup>.Instance.OnItemBuyFailed ();
			}

			// In the lobby, LobbyItemShopPopup is notified whatever popup state is current.
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE ) {
				PopupSingleton<LobbyItemShopPopup>.Instance.OnItemBuyFailed ();
			}

			return;
		}, "8888_ITEM_BUY");
	}

	/// <summary>
	/// Converts a bundle id to an item count: 2 becomes 5, 3 becomes 10, and any other value,
	/// including 1, becomes 1. The count is recorded under the given index for NowPlayLevel.
	/// </summary>
	private void SaveIngameItemPurchase(int index, int bundleID){
		int itemCount = 1;
		if (bundleID == 2) {
			itemCount = 5;
		} else if (bundleID == 3) {
			itemCount = 10;
		}
		Singleton<LocalDataManager>.Instance.UpdateInGameItemPurchaseHistory(GameGlobalData.NowPlayLevel, index, itemCount);
	}
	#endregion
}
