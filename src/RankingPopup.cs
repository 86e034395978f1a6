/*
 * Drives the ranking popup, which shows world and friends leaderboards for three measures:
 * crystal, gold and level. Awake builds the friends lists from NetworkManager.friendsList. When
 * world ranking is enabled, it also starts three world requests; each success callback parses the
 * response, sets its loaded flag and runs any view refresh that ChangeState parked. ChangeState is
 * the one place that maps the main tab (world or friends) and the sub tab (measure) onto UIRanking
 * toggles and view setup. UI toggle events reach it through handlers subscribed in ShowPopup and
 * removed when the close tween finishes. After the show tween, a coroutine waits for all three
 * world lists and closes the popup, adding the connection popup, if a request fails or the device
 * goes offline.
 */
using System.Collections;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine;
using UnityEngine.UI;

public class RankingPopup : PopupSingleton<RankingPopup> {
	/// <summary>
	/// Selects which leaderboard family is shown. NONE is the starting value, so the first
	/// ChangeState call always sees a main-state change.
	/// </summary>
	public enum MainState {
		NONE = -1,
		WORLD,
		FRIENDS
	}
	/// <summary>
	/// Selects the measure tab. NONE is the starting value, so the first ChangeState call from
	/// Awake always counts as a sub-state change.
	/// </summary>
	public enum SubState {
		NONE = -1,
		CRYSTAL,
		GOLD,
		LEVEL,
		GUEST
	}
	
	public GameObject Switch;
	public GameObject Main;

	public UIRanking uiRanking;
	/// <summary>
	/// World lists are refilled by ParsingWorldData on each successful request. Friends lists are
	/// rebuilt only by LoadFriendsRankings.
	/// </summary>
	public List<RankInfo> listWorldLevel = new List<RankInfo>();
	public List<RankInfo> listWorldGold = new List<RankInfo>();
	public List<RankInfo> listWorldCrystal = new List<RankInfo>();
	/// <summary>
	/// The player's own world rank, as returned by the server for each measure; -1 until a response
	/// arrives.
	/// </summary>
	public int myWorldRankLevel = -1;
	public int myWorldRankGold = -1;
	public int myWorldRankCrystal = -1;
	public List<RankInfo> listFriendsLevel = new List<RankInfo>();
	public List<RankInfo> listFriendsGold = new List<RankInfo>();
	public List<RankInfo> listFriendsCrystal = new List<RankInfo>();

	public GameObject GuestLoginObject;

	/// <summary>
	/// Set while a show or close tween runs. ShowPopup and OnClose return early while it is set, so
	/// overlapping tweens cannot start.
	/// </summary>
	private bool isTween = false;
	/// <summary>
	/// Loaded flags become true only after a successful parse, and networking flags are true while
	/// a request is in flight. A request that ended in failure leaves both false, which is the
	/// combination waitForWorldRankingLoaded treats as a lost connection.
	/// </summary>
	private bool worldLevelRankingLoaded;
	private bool worldGoldRankingLoaded;
	private bool worldCrystalRankingLoaded;

	private bool networkingWorldCrystal;
	private bool networkingWorldGold;
	private bool networkingWorldLevel;

	/// <summary>
	/// Pending view refreshes, set by ChangeState when the world tab is shown before its data has
	/// arrived. The matching Load method invokes each one on success, and each clears itself after
	/// running.
	/// </summary>
	private System.Action OnWorldCrystalLoadComplete;
	private System.Action OnWorldGoldLoadComplete;
	private System.Action OnWorldLevelLoadComplete;

	/// <summary>
	/// Non-null while the wait coroutine runs, so showing the popup again does not start a second
	/// wait.
	/// </summary>
	private Coroutine coroutineWaitForLoad;

	[SerializeField]
	private UIShareButton shareButtonScript;

	public MainState currentMainState = MainState.NONE;
	public SubState currentSubState = SubState.NONE;
	
	protected RankingPopup() { }

	/// <summary>
	/// Handler registered with the share button. An unknown or cancelled share result closes the
	/// popup; other results leave it open.
	/// </summary>
	void OnAfterSharingAction(NativeShare.SharingResult result)
	{
		Debug.LogFormat("호출 결과 : {0}", result);
		if (result == NativeShare.SharingResult.ResultUnknown || result == NativeShare.SharingResult.ResultCancelled)
		{
            OnClose();
        }
	}

    /// <summary>
    /// Order matters here: the friends lists and world requests are set up before ChangeState, so
    /// ChangeState can either show loaded data or park a completion callback for each world list.
    /// </summary>
    void Awake()
    {
		shareButtonScript.SetAfterSharingAction(this.OnAfterSharingAction);

		LoadFriendsRankings();

		if (GameGlobalData.worldRankingActivated)
        {
			LoadWorldRankings();
		}

        uiRanking.Initialize();
		uiRanking.SetActiveWorldFriendsTab(GameGlobalData.worldRankingActivated);
        // Opens on the level tab, on the world side only when world ranking is activated.
        ChangeState(GameGlobalData.worldRankingActivated ? MainState.WORLD : MainState.FRIENDS, SubState.LEVEL);
    }

    public void ShowPopup()
	{
		// Ignores the call while a tween runs, so repeated taps cannot subscribe the toggle
		// handlers twice.
		if(isTween)
		{
			return;
		}

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        // Subscribes the UIRanking toggle events. OnTweenCloseComplete removes them, keeping one
        // subscription per open popup.
        InitPopup();
		isTween = true;
		Switch.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUPSTATE_RANKING;

		GetComponent<PopupTween>().ShowPopup(OnTweenShowComplete);	//Tween next handle OnTweenShowComplete 
		// Sends one of two app events, depending on whether the player is logged in to Facebook.
		if (Singleton<FacebookManager>.Instance.isFBLogin == false)
		{
			Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-5. Ranking Popup Opened_Not loged in");
		}
		else
		{
			Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-6. Ranking Popup Opened_Aleady loged in");
		}
	}

    public void OnTweenShowComplete()
    {
		// Starts the wait only when some world list is missing and no wait is already running. The
		// loading animation stays up until the coroutine calls one of its two callbacks.
		if (IsWorldRankingLoaded() == false
			&& coroutineWaitForLoad == null)
		{
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
			coroutineWaitForLoad = StartCoroutine(waitForWorldRankingLoaded(
			() =>
			{
				coroutineWaitForLoad = null;
				Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
			}
			, () =>
			{
				coroutineWaitForLoad = null;
				Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

				networkingWorldCrystal = false;
				networkingWorldGold = false;
				networkingWorldLevel = false;
				worldCrystalRankingLoaded = false;
				worldGoldRankingLoaded = false;
				worldLevelRankingLoaded = false;

				OnClose();
				POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_CONNECTION_POPUP);
			}));
		}
        // Cleared after the coroutine has started. The failure callback can only run after the
        // coroutine has yielded, so by then isTween is false and OnClose in that path is not
        // blocked.
        isTween = false;
    }

	/// <summary>
	/// True only when all three world lists have parsed successfully.
	/// </summary>
	bool IsWorldRankingLoaded()
	{
		return worldCrystalRankingLoaded
				&& worldGoldRankingLoaded
				&& worldLevelRankingLoaded;
	}

	/// <summary>
	/// Restarts only the requests that are neither loaded nor in flight, so requests already
	/// started by Awake are not duplicated.
	/// </summary>
	IEnumerator waitForWorldRankingLoaded(System.Action OnSuccessed, System.Action OnFailed)
	{
		if (worldCrystalRankingLoaded == false
			&& networkingWorldCrystal == false)
		{
			LoadWorldCrystalRank();
		}
		if (worldGoldRankingLoaded == false
			&& networkingWorldGold == false)
		{
			LoadWorldGoldRank();
		}
		if (worldLevelRankingLoaded == false
			&& networkingWorldLevel == false)
		{
			LoadWorldLevelRank();
		}

		bool connectionLost = false;

		// Polls once per frame. A request that finished without success shows as neither loaded
		// nor networking, and this counts as failure just like losing internet reachability.
		while(IsWorldRankingLoaded() == false)
		{
			yield return null;	
			if(Application.internetReachability == NetworkReachability.NotReachable
				|| (worldCrystalRankingLoaded == false && networkingWorldCrystal == false)
				|| (worldGoldRankingLoaded == false && networkingWorldGold == false)
				|| (worldLevelRankingLoaded == false && networkingWorldLevel == false))
			{
				connectionLost = true;
				break;
			}
		}

		if(connectionLost)
		{
			OnFailed();
		}
		else
		{
			OnSuccessed();
		}
	}

	/// <summary>
	/// Starts the close tween; the rest of the teardown happens in OnTweenCloseComplete.
	/// </summary>
	public void OnClose()
	{
		if(isTween)
		{
			return;
		}

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(OnTweenCloseComplete);	//Tween next handle OnTweenCloseComplete 
	}

	/// <summary>
	/// Unsubscribes the handlers, hides the popup and clears the popup state. The shared blocker is
	/// lowered only when POPUP_DEFINE reports that no other popup is waiting.
	/// </summary>
	public void OnTweenCloseComplete()
	{
        isTween = false;

        uiRanking.notifyMainToggleOn -= OnUIMainToggleChange;
        uiRanking.notifySubToggleOn -= OnUISubToggleChange;

		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUPSTATE_NONE;
		if(POPUP_DEFINE.IsEmpty())
		{
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}

    void InitPopup()
    {
        uiRanking.notifyMainToggleOn += OnUIMainToggleChange;
        uiRanking.notifySubToggleOn += OnUISubToggleChange;
	}
	/// <summary>
	/// Keeps the current measure and switches only between the world and friends sides.
	/// </summary>
	private void OnUIMainToggleChange(UIRanking.eMainToggle newState)
	{
		if (newState == UIRanking.eMainToggle.WORLD)
		{
			ChangeState(MainState.WORLD, currentSubState);
		}
		else if (newState == UIRanking.eMainToggle.FRIENDS)
		{
			ChangeState(MainState.FRIENDS, currentSubState);
		}
	}
	/// <summary>
	/// Writes the life timer into the friend's entry in each of the three friends lists, found by
	/// ca_uid. Then it asks each tab view to refresh that friend's life button.
	/// </summary>
	public void OnSendLifeSuccess(string ca_uid, int time)
	{
		time = 12000;

		if(listFriendsCrystal != null)
			listFriendsCrystal.Find(Item => Item.ca_uid == ca_uid).life_remain_time = time;
		if(listFriendsGold != null)
			listFriendsGold.Find(Item => Item.ca_uid == ca_uid).life_remain_time = time;
		if(listFriendsLevel != null)
			listFriendsLevel.Find(Item => Item.ca_uid == ca_uid).life_remain_time = time;
		
		if (listFriendsCrystal != null)
			uiRanking.viewCrystalTab.UpdateLifeButton(ca_uid);
		if (listFriendsGold != null)
			uiRanking.viewGoldTab.UpdateLifeButton(ca_uid);
		if (listFriendsLevel != null)
			uiRanking.viewLevelTab.UpdateLifeButton(ca_uid);
	}

	/// <summary>
	/// Works in three passes. First, a main-tab change updates the world/friends toggles. Next, it
	/// chooses which panels and measure toggles are visible and which lists feed the three views.
	/// Finally, a sub-tab change switches the active measure toggle. forceUpdate runs the first two
	/// passes even when the main tab is unchanged.
	/// </summary>
	void ChangeState(MainState newMainState, SubState newSubState, bool forceUpdate = false)
	{
		bool mainStateNeedUpate = false;
		if (currentMainState != newMainState)
		{
			currentMainState = newMainState;

            uiRanking.SetActiveWorldToggle(currentMainState == MainState.WORLD);
			uiRanking.SetActiveFriendsToggle(currentMainState == MainState.FRIENDS);
			mainStateNeedUpate = true;
        }

		if(forceUpdate || mainStateNeedUpate)
		{
			// The friends view needs a Facebook login with the friends permission. Logged in
			// without the permission shows the permission panel; not logged in shows the guest
			// panel. In both cases all measure toggles are hidden.
			if (currentMainState == MainState.FRIENDS
				&& Singleton<FacebookManager>.Instance.isFBLogin
				&& !Singleton<FacebookManager>.Instance.Permission_User_Friends)
			{
				uiRanking.SetActiveGuest(false);
				uiRanking.SetActivePermission(true);

                uiRanking.SetActiveCrystalToggle(false);
				uiRanking.SetActiveGoldToggle(false);
                uiRanking.SetActiveLevelToggle(false);
			}
			else if (currentMainState == MainState.FRIENDS && !Singleton<FacebookManager>.Instance.isFBLogin)
			{
				uiRanking.SetActiveGuest(true);
				uiRanking.SetActivePermission(false);

                uiRanking.SetActiveCrystalToggle(false);
                uiRanking.SetActiveGoldToggle(false);
                uiRanking.SetActiveLevelToggle(false);
            }
			else
			{
                uiRanking.SetActiveGuest(false);
				uiRanking.SetActivePermission(false);

				uiRanking.SetActiveCrystalToggle(currentSubState == SubState.CRYSTAL);
                uiRanking.SetActiveGoldToggle(currentSubState == SubState.GOLD);
                uiRanking.SetActiveLevelToggle(currentSubState == SubState.LEVEL);
            }
		}

		if(forceUpdate || mainStateNeedUpate)
		{
			if (currentMainState == MainState.FRIENDS)
			{
                // Clears pending world callbacks, so a world response arriving while the friends
                // tab is shown does not overwrite the views with world data.
                OnWorldCrystalLoadComplete = null;
                OnWorldGoldLoadComplete = null;
				OnWorldLevelLoadComplete = null;

				if (Singleton<FacebookManager>.Instance.Permission_User_Friends)
				{
					uiRanking.viewCrystalTab.Initialize(listFriendsCrystal, SubState.CRYSTAL);
					uiRanking.viewGoldTab.Initialize(listFriendsGold, SubState.GOLD);
					uiRanking.viewLevelTab.Initialize(listFriendsLevel, SubState.LEVEL);
				}
			}
			else
			{
				// For each measure, a loaded world list is shown at once. Otherwise a callback is
				// parked that reranks the list with UpdateRank and sets up the view when the
				// request succeeds.
				if (worldCrystalRankingLoaded)
				{
					uiRanking.viewCrystalTab.Initialize(listWorldCrystal, SubState.CRYSTAL);
				}
                else
				{
					OnWorldCrystalLoadComplete = () =>
					{
						UpdateRank(ref listWorldCrystal);
						uiRanking.viewCrystalTab.Initialize(listWorldCrystal, SubState.CRYSTAL);
						OnWorldCrystalLoadComplete = null;
					};
				}

				if (worldGoldRankingLoaded)
				{
					uiRanking.viewGoldTab.Initialize(listWorldGold, SubState.GOLD);
				}
                else
                {
					OnWorldGoldLoadComplete = () => 
					{
						UpdateRank(ref listWorldGold);
						uiRanking.viewGoldTab.Initialize(listWorldGold, SubState.GOLD);
						OnWorldGoldLoadComplete = null;
					};
				}

				if (worldLevelRankingLoaded)
				{
					uiRanking.viewLevelTab.Initialize(listWorldLevel, SubState.LEVEL);
				}
                else
                {
					OnWorldLevelLoadComplete = () =>
					{
						UpdateRank(ref listWorldLevel);
						uiRanking.viewLevelTab.Initialize(listWorldLevel, SubState.LEVEL);
						OnWorldLevelLoadComplete = null;
					};
				}
			}
		}

		if (forceUpdate || currentSubState != newSubState)
		{
			if(currentMainState == MainState.FRIENDS)
			{
				// Returns before storing the new sub-state. While the friends tab is blocked, the
				// old measure is kept and the measure toggles stay hidden.
				if(!Singleton<FacebookManager>.Instance.isFBLogin || !Singleton<FacebookManager>.Instance.Permission_User_Friends)
				{
					return;
				}
			}

			currentSubState = newSubState;
            uiRanking.SetActiveGuest(false);
			uiRanking.SetActiveCrystalToggle(currentSubState == SubState.CRYSTAL);
			uiRanking.SetActiveGoldToggle(currentSubState == SubState.GOLD);
			uiRanking.SetActiveLevelToggle(currentSubState == SubState.LEVEL);
		}
	}
	/// <summary>
	/// When offline, closes the popup and adds the ranking and then the connection popup; otherwise
	/// starts the Facebook login.
	/// </summary>
	public void OnPermissionOkClick()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			OnClose();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_RANKING);
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_CONNECTION_POPUP);
			return;
		}

		Singleton<FacebookManager>.Instance.CallFBLogin(OnFBLoginFinished);
	}
	private void OnUISubToggleChange(UIRanking.eSubToggle newState)
	{
		if (newState == UIRanking.eSubToggle.CRYSTAL)
		{
			ChangeState(currentMainState, SubState.CRYSTAL);
		}
		else if (newState == UIRanking.eSubToggle.GOLD)
		{
			ChangeState(currentMainState, SubState.GOLD);
		}
		else if (newState == UIRanking.eSubToggle.LEVEL)
		{
			ChangeState(currentMainState, SubState.LEVEL);
		}
	}

    /// <summary>
    /// Skips every request when the device reports no internet reachability. OnTweenShowComplete
    /// later retries through the wait coroutine.
    /// </summary>
    void LoadWorldRankings()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
		LoadWorldLevelRank();
        LoadWorldCrystalRank();
        LoadWorldGoldRank();
    }

    /// <summary>
    /// Marks the request in flight and clears the loaded flag before calling, so a reload is not
    /// reported as loaded by IsWorldRankingLoaded. On failure, only the networking flag is cleared.
    /// </summary>
    void LoadWorldCrystalRank()
    {
        networkingWorldCrystal = true;
        worldCrystalRankingLoaded = false;

        Singleton<NetworkManager>.Instance.GetWorldRankByCrystalTrophy(
        (rawData, champRawData, myRank) =>
        {
            myWorldRankCrystal = myRank;
            ParsingWorldData(new JSONObject(rawData), ref listWorldCrystal, UIRanking.eSubToggle.CRYSTAL);
            worldCrystalRankingLoaded = true;
            networkingWorldCrystal = false;

            if (OnWorldCrystalLoadComplete != null)
            {
                OnWorldCrystalLoadComplete();
            }
        },
            () =>
            {
                networkingWorldCrystal = false;
            });
    }

    void LoadWorldGoldRank()
    {
        networkingWorldGold = true;
        worldGoldRankingLoaded = false;

        Singleton<NetworkManager>.Instance.GetWorldRankByGoldTrophy(
        (rawData, champRawData, myRank) =>
        {
            myWorldRankGold = myRank;
            ParsingWorldData(new JSONObject(rawData), ref listWorldGold, UIRanking.eSubToggle.GOLD);
            worldGoldRankingLoaded = true;
            networkingWorldGold = false;

            if (OnWorldGoldLoadComplete != null)
            {
                OnWorldGoldLoadComplete();
            }
        },
            () =>
            {
                networkingWorldGold = false;
            });
    }

    void LoadWorldLevelRank()
    {
        networkingWorldLevel = true;
        worldLevelRankingLoaded = false;

        Singleton<NetworkManager>.Instance.GetWorldRankByLevel(
        (rawData, champRawData, myRank) =>
        {
			myWorldRankLevel = myRank;
            // Only the level request passes champion data. After parsing, the list is reordered
            // with champion points as the tie-breaker.
            ParsingWorldData(new JSONObject(rawData), ref listWorldLevel, UIRanking.eSubToggle.LEVEL, new JSONObject(champRawData));
			SortWorldLevelWithChampRank(ref listWorldLevel);
            worldLevelRankingLoaded = true;
            networkingWorldLevel = false;

            if (OnWorldLevelLoadComplete != null)
            {
                OnWorldLevelLoadComplete();
            }
        },
            () =>
            {
                networkingWorldLevel = false;
            });
    }

    /// <summary>
    /// Sorts ascending by value, then by champPoint for equal values, then reverses. This puts the
    /// highest value first, with higher champPoint first on ties. For example, entries 10/3, 12/1
    /// and 12/5 end as 12/5, 12/1, 10/3.
    /// </summary>
    void SortWorldLevelWithChampRank(ref List<RankInfo> list)
    {
		list.Sort((RankInfo a, RankInfo b) =>
		{
			if (a.value != b.value)
			{
				return a.value.CompareTo(b.value);
			}
			else
			{
				return a.champPoint.CompareTo(b.champPoint);
			}
		}
		);
		list.Reverse();
    }

	/// <summary>
	/// Rebuilds all three friends lists from NetworkManager.friendsList, skipping null entries and
	/// entries without a fb_uid. Each list is sorted by its measure in descending order and then
	/// ranked.
	/// </summary>
	void LoadFriendsRankings()
    {
		//지우고
		listFriendsCrystal.Clear();
		listFriendsGold.Clear();
		listFriendsLevel.Clear();

		foreach(UserInfo_Jons info in Singleton<NetworkManager>.Instance.friendsList) {
			if(info != null && info.fb_uid != null) {
				listFriendsCrystal.Add(new RankInfo(info.ca_uid, info.fb_uid, info.name, 0, info.crystal_star_point, info.life_remain_time));
				listFriendsGold.Add(new RankInfo(info.ca_uid, info.fb_uid, info.name, 0, info.gold_star_point, info.life_remain_time));
				listFriendsLevel.Add(new RankInfo(info.ca_uid, info.fb_uid, info.name, 0, info.game_level, info.life_remain_time));
			}			
		}

		listFriendsCrystal.Sort(friendRankComparer);
		listFriendsGold.Sort(friendRankComparer);
		listFriendsLevel.Sort(friendRankComparer);

		UpdateRank(ref listFriendsCrystal);
		UpdateRank(ref listFriendsGold);
		UpdateRank(ref listFriendsLevel);
    }

	/// <summary>
	/// Gives equal values the same rank on a list already sorted in descending order; the next
	/// different value takes its position. For values 50, 50 and 30, the ranks are 1, 1 and 3.
	/// </summary>
	void UpdateRank(ref List<RankInfo> list)
    {
		int currentRank = 0;
		int prevTrophy = int.MaxValue;

        for (int i = 0; i < list.Count; ++i)
        {
            if (prevTrophy != list[i].value)
            {
                currentRank = i + 1;
                prevTrophy = list[i].value;
            }
            list[i].rank = currentRank;
        }
    }

	/// <summary>
	/// Negated comparison, so List.Sort orders by value in descending order.
	/// </summary>
	int friendRankComparer(RankInfo x, RankInfo y)
	{
		return -x.value.CompareTo(y.value);
	}

    /// <summary>
    /// Each JSON key holds three '|'-separated fields (ca_uid, fb_uid and name), and its value
    /// holds the measure as an integer string. Keys with any other field count are skipped. Entries
    /// keep the server's order with rank i + 1, so key "a|b|c" with value "42" at index 0 becomes
    /// rank 1, value 42. int.Parse throws on a non-integer value.
    /// </summary>
    void ParsingWorldData(JSONObject json, ref List<RankInfo> list, UIRanking.eSubToggle rankType, JSONObject jsonChamp = null)
    {
        list.Clear();
        bool alreadyInList = false;

        Dictionary<string, int> dicChampRank = null;

		for (int i = 0; i < json.list.Count; ++i)
        {
            string[] nameList = json.keys[i].Split('|');
            if (nameList.Length != 3)
            {
                continue;
            }
            string ca_uid = string.Empty;
            if (nameList[0] != null)
            { 
				ca_uid = nameList[0]; 
			}
            // Remembers whether the player appears, so the player is appended only when missing.
            if (ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
            {
                alreadyInList = true;
            }

            int champPoint = -1;
            if (dicChampRank != null && !dicChampRank.TryGetValue(ca_uid, out champPoint))
            {
                champPoint = -1;
            }

            string fb_uid = string.Empty;
            if (nameList[1] != null)
            { 
				fb_uid = nameList[1]; 
			}
            string fname = string.Empty;
            if (nameList[2] != null) 
			{
				fname = nameList[2]; 
			}
            int value = int.Parse(json[i].str);

            list.Add(new RankInfo(ca_uid, fb_uid, fname, i + 1, value, 0, champPoint));
        }

        // If the player is missing from the list, they are appended last with rank 0 and the value
        // of the measure given by rankType.
        if (alreadyInList == false)
        {
            UserInfo_Jons user = Singleton<NetworkManager>.Instance.userInfo;

            int value = 0;
            if (rankType == UIRanking.eSubToggle.LEVEL)
            {
                value = user.game_level;
            }
            else if (rankType == UIRanking.eSubToggle.GOLD)
            {
                value = user.gold_star_point;
            }
			else if(rankType == UIRanking.eSubToggle.CRYSTAL)
			{
				value = user.crystal_star_point;
			}

            int champPoint = -1;
            if (dicChampRank != null)
            {
                dicChampRank.TryGetValue(user.ca_uid, out champPoint);
            }

            list.Add(new RankInfo(user.ca_uid, user.fb_uid, user.name, 0, value, 0, champPoint));
        }
    }

	/// <summary>
	/// Same offline handling as OnPermissionOkClick, but it also plays the click sound and sends a
	/// login app event before logging in.
	/// </summary>
	public void OnFBLoginButton()
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			OnClose();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_RANKING);
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_CONNECTION_POPUP);
			return;
		}
        Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Ranking", 1);
        Singleton<FacebookManager>.Instance.CallFBLogin(OnFBLoginFinished);
    }

	/// <summary>
	/// On a successful login, records the ranking popup to be shown after the login. Otherwise the
	/// popup closes and the ranking and connection popups are added.
	/// </summary>
	private void OnFBLoginFinished()
	{
		if (Singleton<FacebookManager>.Instance.isFBLogin)
        {
			GameGlobalData.showPopup_after_FBLogin = POPUP_DEFINE.POPUPSTATE_RANKING;
        }
        else
        {
            OnClose();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_RANKING);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUPSTATE_CONNECTION_POPUP);
        }
	}

	/// <summary>
	/// One leaderboard row. value is the measure being ranked, and champPoint defaults to -1. rank
	/// is 0 until it is set from the server order or by UpdateRank.
	/// </summary>
	public class RankInfo
	{
		public string ca_uid;
		public string fb_uid;
		public string fname;
		public int value;
		public int life_remain_time;
		public int rank;
		public int champPoint;
		public RankInfo(string _cuid, string _fid, string _name, int _rank, int _value, int _life_remain_time, int _champPoint = -1)
		{
			ca_uid = _cuid;
			fb_uid = _fid;
			fname = _name;
			rank = _rank;
			value = _value;
            life_remain_time = _life_remain_time;
			champPoint = _champPoint;

        }
	}
}
