/*
 * Runs the pre-level popup from either the lobby or the in-game scene. ShowPopup resets per-open
 * state and calls a scene-specific show routine. That routine calls InitPopup to lay out the
 * goals, the three booster slots, the optional rewarded-ad slot and challenge mode, and then the
 * open tween's callback TweenComp finishes setup. Booster taps toggle the shared GameGlobalData
 * booster flags or route to an item shop. Play taps go through GameStartButton_Lobby or
 * GameStartButton_InGame into CloseToPlay, which spends a life and opens a loading popup. The
 * isTween flag keeps a second open or close from starting mid-tween, and while visible, Update
 * rebuilds the popup when a timed buff ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GoogleMobileAds.Api;
using ToyParty.UI;
using UniRx;

/// <summary>
/// Derives from PopupSingleton with itself as the type argument; the protected constructor below
/// stops outside code from creating instances with new.
/// </summary>
public class LevelInfoPopup : PopupSingleton<LevelInfoPopup>
{
	/// <summary>
	/// Full booster-slot size used by the three-slot layout; SetADButtonFrame scales it by 0.9,
	/// giving 117 by 117.9, when the ad slot joins the three boosters.
	/// </summary>
	private readonly Vector2 defaultButtonSize = new Vector2( 130f, 131f );
	
	[Header("Default Variables")]
	public GameObject Switch;
	public GameObject Main;

	public UILevelInfo uiLevelInfo;

	/// <summary>
	/// Busy flag set when an open or close tween starts and cleared by TweenComp or
	/// BaseClosePopupCompleted. While it is true, ShowPopup, every close method, the booster taps,
	/// both start buttons and the ad button return without acting.
	/// </summary>
	private bool isTween = false;
	
	[SerializeField] public ScrollFriendRankView friendRankView;
	
	/// <summary>
	/// Set in ShowPopup from whether HardLevelManager returns info for the level; it picks the
	/// normal or hard header and is passed on to challenge mode and the hard-level loader type.
	/// </summary>
	private bool isHardLevel;
	/// <summary>
	/// Kept from ShowPopup so TweenComp can read best_iid after the open tween.
	/// </summary>
	private HardLevelInfo hardLevelInfo;
	/// <summary>
	/// Records which slot layout InitPopup chose; TweenComp reads it to scale the best-item marker
	/// to 0.9 when the slots are shrunk.
	/// </summary>
	private bool isADFrame;
	
	/// <summary>
	/// Level this popup was opened for, after the lobby clamp to GameMaxLevel; Update passes it
	/// back to InitPopup when a buff ends.
	/// </summary>
	private int nowLevel;
	private bool isAdEventListened = false;
	/// <summary>
	/// Blocks repeat ad taps; set when an ad is shown and cleared only by the TweenComple coroutine
	/// two seconds later, not by the ad result.
	/// </summary>
	private bool isShowAd = false;

	/// <summary>
	/// Makes the one-clear hat setup run once per in-game show even though InitPopup can run
	/// several times while the popup is open.
	/// </summary>
	private bool initInGameFinished = false;

	/// <summary>
	/// ShowPopup clears all four tutorial flags, and only the lobby path sets any of them true
	/// again, through CheckTutorial.
	/// </summary>
	private bool isTuto;
	private bool isTutoMove3 = false;
	private bool isTutoUFO = false;
	private bool isTutoTurtle = false;

	/// <summary>
	/// Tutorial entry chosen by CheckTutorial; when several entries match, the last one in the list
	/// wins.
	/// </summary>
	private TutorialInfo_Json currentTuto;

	/// <summary>
	/// Seconds between starting the hat effect and playing the hat-off sound in
	/// InitOneClearBoosterAtInGame.
	/// </summary>
	private float hatOffSoundDelay = 0.8f;

	/// <summary>
	/// Number of goal widgets hidden at the start of InitGoal; the goal loop indexes listGoals by
	/// collect-object position.
	/// </summary>
	private static readonly int MAX_GOAL_COUNT = 4;

	protected LevelInfoPopup() { }

	public bool IsTweening
	{
		get { return isTween; }
	}

	/// <summary>
	/// ShowPopup calls this on every open. The three view callbacks are assigned rather than added,
	/// so each call replaces the previous handler, and the booster buttons drop their listeners
	/// before adding one so handlers do not pile up.
	/// </summary>
	private void SubscribeButtonEvents()
	{
		uiLevelInfo.OnCloseClicked = OnCloseClick;
		uiLevelInfo.OnPlayClicked = OnPlayClick;
		uiLevelInfo.OnPlayChallengeClicked = OnChallengeClick;

		uiLevelInfo.uiBoosterMove3.ItemButton.onClick.RemoveAllListeners();
		uiLevelInfo.uiBoosterMove3.ItemButton.onClick.AddListener(() => { AddMoveButton(); });

		uiLevelInfo.uiBoosterUFO.ItemButton.onClick.RemoveAllListeners();
		uiLevelInfo.uiBoosterUFO.ItemButton.onClick.AddListener(() => { AddWildButton(); });

		uiLevelInfo.uiBoosterTurtle.ItemButton.onClick.RemoveAllListeners();
		uiLevelInfo.uiBoosterTurtle.ItemButton.onClick.AddListener(() => { AddTurtleButton(); });
	}

	/// <summary>
	/// Only Close calls this; CloseToPlay, CloseAfterAD and Close2 leave the callbacks assigned
	/// until the next ShowPopup reassigns them.
	/// </summary>
	private void UnsubButtonEvents()
	{
		uiLevelInfo.OnCloseClicked = null;
		uiLevelInfo.OnPlayClicked = null;
		uiLevelInfo.OnPlayChallengeClicked = null;
	}

	/// <summary>
	/// Hides all goal widgets and the score text, then parses the level's collect_data and shows
	/// one widget per collect object, holding its icon and target count, in list order. When
	/// parsing returns null, every goal stays hidden.
	/// </summary>
	public void InitGoal(int level)
	{
		for (int i = 0; i < MAX_GOAL_COUNT; i++)
			uiLevelInfo.listGoals[i].SetActive(false);

		uiLevelInfo.txtGoalScore.gameObject.SetActive(false);

		GameInfo_Json gameLevelInfo = null;
		// levelInfoList is zero-based while levels start at 1, so level 1 reads index 0; the
		// caller must pass a level from 1 to the list's count.
		gameLevelInfo = Singleton<NetworkManager>.Instance.levelInfoList[level - 1];
		List<CollectObject> collectObjectList = Singleton<DataParsingManager>.Instance.ConvertCollectObjectString(gameLevelInfo.collect_data); // collect_data를 파싱한 값

		if (collectObjectList == null)
			return;

		// The i-th collect object fills listGoals[i], so a level with two objects shows the first
		// two widgets and leaves the other two hidden from the reset above.
		for (int i = 0; i < collectObjectList.Count; i++)
		{
			uiLevelInfo.listGoals[i].SetActive(true);
			uiLevelInfo.listGoals[i].SetIcon(Singleton<ImageManager>.Instance.GetImageName(
			                                    collectObjectList[i].collectObjectType.blockType,
			                                    collectObjectList[i].collectObjectType.colorType,
			                                    collectObjectList[i].collectObjectType.obstacleType));
			uiLevelInfo.listGoals[i].SetCount(collectObjectList[i].collectCount);
		}
	}

	/// <summary>
	/// Switches to the four-slot layout with the rewarded-ad slot visible and every slot at 0.9 of
	/// the default size. The ad slot's look depends on the booster already recorded for the current
	/// level in dicFailedBoosterID. With none recorded (0) or MEGABLOCK, the slot offers an ad and
	/// logs an impression. Any other id shows that reward as already selected.
	/// </summary>
	private void SetADButtonFrame()
	{
		isADFrame = true;

		Vector3 adBtnSize = new Vector3( 0.9f, 0.9f, 0.9f );
		uiLevelInfo.uiAD.SetActive(true);
		
		int boosterID = 0;
		// TryGetValue leaves boosterID at 0 when the current level has no entry, which falls into
		// the offer-an-ad branch below.
		GameGlobalData.dicFailedBoosterID.TryGetValue(GameGlobalData.NowPlayLevel, out boosterID);

		if (boosterID == 0 || boosterID == (int) AdRewardPopup.RewardType.MEGABLOCK)
		{
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_BOOSTER, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayLevel);
			
			uiLevelInfo.uiAD.SetActiveADButton(true);
			uiLevelInfo.uiAD.SetActiveButton(true);

			uiLevelInfo.uiAD.ButtonAD.onClick.RemoveAllListeners();
			// Both the main and the bottom ad button lead to the same handler; listeners are
			// removed first because InitPopup, and with it this method, can run several times per
			// open.
			uiLevelInfo.uiAD.ButtonAD.onClick.AddListener(OnShowAdButtonClick);

			uiLevelInfo.uiAD.ButtonADBottom.onClick.RemoveAllListeners();
			uiLevelInfo.uiAD.ButtonADBottom.onClick.AddListener(OnShowAdButtonClick);

			StartCoroutine(bouncingButton(uiLevelInfo.uiAD.ADBtnTransform));

			uiLevelInfo.uiAD.SetActiveSelectFX(false);
			uiLevelInfo.uiAD.SetBGColor(Color.white);
			uiLevelInfo.uiAD.Checked.SetActive(false);
			
			uiLevelInfo.uiAD.SetBoosterIcon(Singleton<ImageManager>.Instance.rewardBox);
		}
		else
		{
			// A reward is already recorded: the ad buttons are hidden and the slot is drawn
			// checked, with that booster's icon.
			uiLevelInfo.uiAD.SetActiveADButton(false);
			uiLevelInfo.uiAD.SetActiveButton(false);

			uiLevelInfo.uiAD.SetActiveSelectFX(true);
			// The same pink tint marks every selected slot in this popup.
			uiLevelInfo.uiAD.SetBGColor(new Color(1f, 0.552f, 1f));
			uiLevelInfo.uiAD.Checked.SetActive(true);
			
			// adRewardImage is indexed directly by the stored booster id, so every id written to
			// dicFailedBoosterID must be a valid index into it.
			uiLevelInfo.uiAD.SetBoosterIcon(Singleton<ImageManager>.Instance.adRewardImage[boosterID]);

			// Only BOOMERANG, ROCKET and TNT are copied into adRewardBooster; other ids leave the
			// NONE that InitPopup set just before.
			if (boosterID == (int) AdRewardPopup.RewardType.BOOMERANG)
			{
				GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.BOOMERANG;
			}
			else if (boosterID == (int) AdRewardPopup.RewardType.ROCKET)
			{
				GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.ROCKET;
			}
			else if (boosterID == (int) AdRewardPopup.RewardType.TNT)
			{
				GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.TNT;
			}
		}

		// With defaultButtonSize 130 by 131, each slot here becomes 117 by 117.9.
		uiLevelInfo.uiAD.Pivot.sizeDelta = defaultButtonSize * 0.9f;

		// boosters' button
		uiLevelInfo.uiBoosterMove3.Pivot.anchoredPosition = new Vector2(-74f, -72f);
		uiLevelInfo.uiBoosterMove3.Pivot.sizeDelta = defaultButtonSize * 0.9f;

		uiLevelInfo.uiBoosterUFO.Pivot.anchoredPosition = new Vector2(58f, -72f);
		uiLevelInfo.uiBoosterUFO.Pivot.sizeDelta = defaultButtonSize * 0.9f;

		uiLevelInfo.uiBoosterTurtle.Pivot.anchoredPosition = new Vector2(192f, -72f);
		uiLevelInfo.uiBoosterTurtle.Pivot.sizeDelta = defaultButtonSize * 0.9f;
	}

	/// <summary>
	/// Three-slot layout: the ad slot is hidden and each booster returns to full size and its wider
	/// position.
	/// </summary>
	private void SetNoADButtonFrame()
	{
		isADFrame = false;
		uiLevelInfo.uiAD.SetActive(false);
		
		uiLevelInfo.uiBoosterMove3.Pivot.anchoredPosition = new Vector2(-170f, -72f);
		uiLevelInfo.uiBoosterMove3.Pivot.sizeDelta = defaultButtonSize;

		uiLevelInfo.uiBoosterUFO.Pivot.anchoredPosition = new Vector2(-2.9f, -72f);
		uiLevelInfo.uiBoosterUFO.Pivot.sizeDelta = defaultButtonSize;

		uiLevelInfo.uiBoosterTurtle.Pivot.anchoredPosition = new Vector2(163f, -72f);
		uiLevelInfo.uiBoosterTurtle.Pivot.sizeDelta = defaultButtonSize;
	}

	/// <summary>
	/// Shrinks the ad button to near zero at once, waits half a second, then tweens it back to full
	/// scale over 0.3 s with a bounce ease. It scales ADBtnTransform directly; the single caller
	/// passes that same transform.
	/// </summary>
	private IEnumerator bouncingButton(Transform button)
	{
		uiLevelInfo.uiAD.ADBtnTransform.localScale = Vector3.one * 0.001f;
		yield return new WaitForSeconds(0.5f);
		uiLevelInfo.uiAD.ADBtnTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce);
	}

	/// <summary>
	/// When CURRENT_SCENE matches neither scene constant, both checks are false and InitPopup,
	/// ShowPopup and TweenCompClose skip their scene-specific steps.
	/// </summary>
	private bool IsLobbyScene()
	{
		return GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE;
	}

	private bool IsInGameScene()
	{
		return GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE;
	}

	/// <summary>
	/// Rebuilds the whole popup body for a level. It runs once per open and again from Update each
	/// time a buff ends, so every step must reset what it draws. The order is: scene hook, ad
	/// registration, choice of ad or no-ad layout, title, neutral reset of the slots, per-item slot
	/// setup, goals, challenge mode and friend ranking.
	/// </summary>
	private void InitPopup(int level)
	{
		if (IsLobbyScene())
		{
			implInitPopupLobby();
		}
		else if (IsInGameScene())
		{
			implInitPopupIngame();
		}

		RegisterAdEvent();

		int boosterID = 0;
		GameGlobalData.dicFailedBoosterID.TryGetValue(GameGlobalData.NowPlayLevel, out boosterID);
		// Reset before the layout choice so that a booster from an earlier level does not carry
		// over; SetADButtonFrame sets it again from the stored id when one applies.
		GameGlobalData.adRewardBooster = AdRewardPopup.RewardType.NONE;

		if (Singleton<Version_TP>.Instance.isDevVersion)
		{
			Debug.Log($"FailedCount : {GameGlobalData.lastFailedCount}, AdBlocked : {AdManager.Instance.IsAdBlocked()}, NowPlayLevel : {GameGlobalData.NowPlayLevel}, LastFailedLevel : {GameGlobalData.lastFailedLevel}, RemainADCount : {Singleton<NetworkManager>.Instance.ad_booster_available_cnt}, boosterID : {boosterID}, SinceAgo : {Singleton<LocalDataManager>.Instance.GetRegSinceAgo()}");
		}

		// +BOOSTER-001
		if (boosterID != 0 || (
			    Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 &&
			    !Singleton<AdManager>.Instance.IsAdBlocked() &&
			    Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.ad_failBoost_unlockLevel &&
			    GameGlobalData.lastFailedLevel == level && // +AD-F002
			    GameGlobalData.lastFailedCount >= GameGlobalData.continueFailRewardCount && // +AD-F004
			    (GameGlobalData.ad_failBoost_unlimit || Singleton<NetworkManager>.Instance.ad_booster_available_cnt > 0) && // +AD-F007, +AD-F008
			    Singleton<AdManager>.Instance.IsAdLoaded()))
		{
			// The ad layout is chosen when a booster is already recorded for the current level, or
			// when all of these hold: the user has never paid, ads are not blocked, the user's
			// level has reached ad_failBoost_unlockLevel, this level is the last failed one,
			// lastFailedCount has reached continueFailRewardCount, ad boosters are unlimited or
			// some remain, and an ad is loaded. For example, with a threshold of 3 and two fails,
			// the no-ad layout is used.
			SetADButtonFrame();
		}
		else
		{
			SetNoADButtonFrame();
		}

		// Dev builds can force the ad layout once through isShowItemRV; the flag is cleared first,
		// so the override lasts for this rebuild only.
		if (Singleton<Version_TP>.Instance.isDevVersion)
		{
			if (GameGlobalData.isShowItemRV)
			{
				GameGlobalData.isShowItemRV = false;
				SetADButtonFrame();
			}
		}
		
		uiLevelInfo.SetLevelText(string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), level.ToString()));

		// init all
		uiLevelInfo.uiBoosterMove3.SetActiveCheck(false);
		uiLevelInfo.uiBoosterUFO.SetActiveCheck(false);
		uiLevelInfo.uiBoosterTurtle.SetActiveCheck(false);

		// These resets matter because InitPopup reruns on the same widgets. The item loop below
		// sets only the states each case needs, so without this block a check, lock, free badge or
		// hidden icon from an earlier pass would persist.
		uiLevelInfo.uiBoosterMove3.SetActiveFree(false);
		uiLevelInfo.uiBoosterUFO.SetActiveFree(false);
		uiLevelInfo.uiBoosterTurtle.SetActiveFree(false);

		uiLevelInfo.uiBoosterMove3.SetActiveLocked(false);
		uiLevelInfo.uiBoosterUFO.SetActiveLocked(false);
		uiLevelInfo.uiBoosterTurtle.SetActiveLocked(false);

		uiLevelInfo.uiBoosterMove3.SetActiveSelectFX( false );
		uiLevelInfo.uiBoosterUFO.SetActiveSelectFX( false );
		uiLevelInfo.uiBoosterTurtle.SetActiveSelectFX( false );

		uiLevelInfo.uiBoosterMove3.SetActiveIcon(true);
		uiLevelInfo.uiBoosterUFO.SetActiveIcon(true);
		uiLevelInfo.uiBoosterTurtle.SetActiveIcon(true);

		uiLevelInfo.uiBoosterMove3.SetBGColor(Color.white);
		uiLevelInfo.uiBoosterUFO.SetBGColor(Color.white);
		uiLevelInfo.uiBoosterTurtle.SetBGColor(Color.white);

		uiLevelInfo.uiBoosterMove3.SetActiveLevelLockText(false);
		uiLevelInfo.uiBoosterUFO.SetActiveLevelLockText(false);
		uiLevelInfo.uiBoosterTurtle.SetActiveLevelLockText(false);

		// 전체
		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			// 8번 3move
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 8)
			{
				// For an owned item with id 8, the Move3 slot, the catalogue entry with the same
				// iid gives unlock_level. If the user's game_level has reached it, the slot shows
				// its stock; otherwise it is locked and shows the unlock level. A slot whose id is
				// absent from myItemList keeps the neutral reset state.
				for (int k = 0; k < Singleton<NetworkManager>.Instance.itemList.Count; k++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == Singleton<NetworkManager>.Instance.itemList[k].iid)
					{
						if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.itemList[k].unlock_level)
						{
							#region 무빙 아이템
							// With stock, the slot shows the remaining count. With zero, it shows
							// the add-item badge instead, and a tap sends the user to the shop.
							if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
							{
								uiLevelInfo.uiBoosterMove3.SetActiveReaminCount(true);
								uiLevelInfo.uiBoosterMove3.SetRemainCount(
									Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt);
								uiLevelInfo.uiBoosterMove3.SetActiveAddItem(false);

								// A selection made before this rebuild, through is_use_move_item
								// or useRocket, is redrawn as checked, and useRocket is
								// re-asserted. Close clears both flags, so an open that follows
								// Close starts unchecked.
								if (GameGlobalData.is_use_move_item || GameGlobalData.useRocket)
								{
									uiLevelInfo.uiBoosterMove3.SetActiveCheck(true);
									
									uiLevelInfo.uiBoosterMove3.SetBGColor( new Color( 1f, 0.552f, 1f ) );

									uiLevelInfo.uiBoosterMove3.SetActiveReaminCount( false );
									uiLevelInfo.uiBoosterMove3.SetActiveAddItem( false );
									uiLevelInfo.uiBoosterMove3.SetActiveSelectFX( true );
									
									GameGlobalData.useRocket = true;
								}
							}
							else
							{
								uiLevelInfo.uiBoosterMove3.SetActiveReaminCount(false);
								uiLevelInfo.uiBoosterMove3.SetActiveAddItem(true);
							}
							#endregion
							// An active rocket buff checks the slot whatever the stock is, unless
							// the Move3 tutorial is running. In the lobby this runs before
							// CheckTutorial, so the tutorial flags are still false here, and
							// CheckTutorial later unchecks the tutorial's own slot.
							if (Singleton<LifeManager>.Instance.isRocketBuff == 1 && !IsMoveTutorial)
							{
								uiLevelInfo.uiBoosterMove3.SetActiveCheck(true);
								uiLevelInfo.uiBoosterMove3.SetActiveFree(false);
								uiLevelInfo.uiBoosterMove3.SetActiveReaminCount(false);
								uiLevelInfo.uiBoosterMove3.SetActiveAddItem(false);
								uiLevelInfo.uiBoosterMove3.SetBGColor( new Color( 1f, 0.552f, 1f ) );
								GameGlobalData.useRocket = true;
								uiLevelInfo.uiBoosterMove3.SetActiveSelectFX(true);
							}
						}
						else
						{
							// 잠금 3무브
							uiLevelInfo.uiBoosterMove3.SetActiveIcon(false);
							// Locked slot: the icon is hidden, and the lock image and required
							// level are shown.
							uiLevelInfo.uiBoosterMove3.SetActiveLocked(true);
							uiLevelInfo.uiBoosterMove3.SetActiveReaminCount(false);
							uiLevelInfo.uiBoosterMove3.SetActiveAddItem(false);

							uiLevelInfo.uiBoosterMove3.SetActiveLockedImage(true);

							uiLevelInfo.uiBoosterMove3.SetActiveLevelLockText(true);
							uiLevelInfo.uiBoosterMove3.SetLevelUnlockText(
								Singleton<NetworkManager>.Instance.itemList[k].unlock_level);

							// Even when locked, a count above 3 shows the count minus 3; for
							// example, 5 owned shows 2, while 3 or fewer shows no count.
							if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 3)
							{
								uiLevelInfo.uiBoosterMove3.SetActiveReaminCount(true);
								uiLevelInfo.uiBoosterMove3.SetRemainCount(
									Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt - 3);
							}
						}
					}
				}
			}

			// 6번 ufo
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 6)
			{
				// Same handling as the Move3 block, for item id 6 in the UFO slot, driven by
				// is_use_ufo_item, useUFO and isUFOBuff.
				for (int k = 0; k < Singleton<NetworkManager>.Instance.itemList.Count; k++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == Singleton<NetworkManager>.Instance.itemList[k].iid)
					{
						if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.itemList[k].unlock_level)
						{
							#region UFO
							if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
							{
								uiLevelInfo.uiBoosterUFO.SetActiveReaminCount(true);
								uiLevelInfo.uiBoosterUFO.SetRemainCount(
									Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt);
								uiLevelInfo.uiBoosterUFO.SetActiveAddItem(false);


								// A prior UFO selection survives the rebuild in the same way as
								// Move3.
								if (GameGlobalData.is_use_ufo_item || GameGlobalData.useUFO)
								{
									uiLevelInfo.uiBoosterUFO.SetActiveCheck(true);
									
									uiLevelInfo.uiBoosterUFO.SetBGColor( new Color( 1f, 0.552f, 1f ) );

									uiLevelInfo.uiBoosterUFO.SetActiveReaminCount( false );
									uiLevelInfo.uiBoosterUFO.SetActiveAddItem( false );
									GameGlobalData.useUFO = true;
									uiLevelInfo.uiBoosterUFO.SetActiveSelectFX( true );
								}
							}
							else
							{
								uiLevelInfo.uiBoosterUFO.SetActiveReaminCount(false);
								uiLevelInfo.uiBoosterUFO.SetActiveAddItem(true);
							}
							#endregion
							// The UFO buff forces the slot checked unless the UFO tutorial is
							// running.
							if (Singleton<LifeManager>.Instance.isUFOBuff == 1 && !IsUFOTutorial)
							{
								uiLevelInfo.uiBoosterUFO.SetActiveCheck(true);
								uiLevelInfo.uiBoosterUFO.SetActiveFree(false);
								uiLevelInfo.uiBoosterUFO.SetActiveReaminCount(false);
								uiLevelInfo.uiBoosterUFO.SetActiveAddItem(false);
								uiLevelInfo.uiBoosterUFO.SetBGColor( new Color( 1f, 0.552f, 1f ) );
								GameGlobalData.useUFO = true;
								uiLevelInfo.uiBoosterUFO.SetActiveSelectFX(true);
							}
						}
						else
						{
							// 잠금 UFO
							uiLevelInfo.uiBoosterUFO.SetActiveIcon(false);
							uiLevelInfo.uiBoosterUFO.SetActiveLocked(true);
							uiLevelInfo.uiBoosterUFO.SetActiveReaminCount(false);
							uiLevelInfo.uiBoosterUFO.SetActiveAddItem(false);

							uiLevelInfo.uiBoosterUFO.SetActiveLockedImage(true);

							uiLevelInfo.uiBoosterUFO.SetActiveLevelLockText(true);
							uiLevelInfo.uiBoosterUFO.SetLevelUnlockText(
								Singleton<NetworkManager>.Instance.itemList[k].unlock_level);
							// Locked UFO stock above 3 shows the count minus 3, as for Move3.
							if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 3)
							{
								uiLevelInfo.uiBoosterUFO.SetActiveReaminCount(true);
								uiLevelInfo.uiBoosterUFO.SetRemainCount(
									Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt - 3);
							}
						}
					}
				}
			}

			// 7번 turtle
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 7)
			{
				// Same handling for item id 7 in the Turtle slot, driven by is_use_turtle_item,
				// useTNT and isTurtleBuff.
				for (int k = 0; k < Singleton<NetworkManager>.Instance.itemList.Count; k++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == Singleton<NetworkManager>.Instance.itemList[k].iid)
					{
						if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.itemList[k].unlock_level)
						{
							#region 거북이
							if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
							{
								uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(true);
								uiLevelInfo.uiBoosterTurtle.SetRemainCount(
									Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt);
								uiLevelInfo.uiBoosterTurtle.SetActiveAddItem(false);
								

								// A prior turtle selection is kept through useTNT across rebuilds.
								if (GameGlobalData.is_use_turtle_item || GameGlobalData.useTNT)
								{
									uiLevelInfo.uiBoosterTurtle.SetActiveCheck(true);
									uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(false);
									uiLevelInfo.uiBoosterTurtle.SetActiveAddItem(false);
									uiLevelInfo.uiBoosterTurtle.SetBGColor( new Color( 1f, 0.552f, 1f ) );
									GameGlobalData.useTNT = true;
									uiLevelInfo.uiBoosterTurtle.SetActiveSelectFX( true );
								}
							}
							else
							{
								uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(false);
								uiLevelInfo.uiBoosterTurtle.SetActiveAddItem(true);
							}
							#endregion
							// The turtle buff forces the slot checked unless the turtle tutorial
							// is running.
							if (Singleton<LifeManager>.Instance.isTurtleBuff == 1 && !IsTurtleTutorial)
							{
								uiLevelInfo.uiBoosterTurtle.SetActiveCheck(true);
								uiLevelInfo.uiBoosterTurtle.SetActiveFree(false);
								uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(false);
								uiLevelInfo.uiBoosterTurtle.SetActiveAddItem(false);
								uiLevelInfo.uiBoosterTurtle.SetBGColor( new Color( 1f, 0.552f, 1f ) );
								GameGlobalData.useTNT = true;
								uiLevelInfo.uiBoosterTurtle.SetActiveSelectFX(true);
							}
						}
						else
						{
							// 잠금 거북이
							uiLevelInfo.uiBoosterTurtle.SetActiveLocked(true);
							uiLevelInfo.uiBoosterTurtle.SetActiveIcon(false);
							uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(false);
							uiLevelInfo.uiBoosterTurtle.SetActiveAddItem(false);

							uiLevelInfo.uiBoosterTurtle.SetActiveLockedImage(true);

							uiLevelInfo.uiBoosterTurtle.SetActiveLevelLockText(true);
							uiLevelInfo.uiBoosterTurtle.SetLevelUnlockText(
								Singleton<NetworkManager>.Instance.itemList[k].unlock_level);
							// Locked turtle stock above 3 shows the count minus 3, as for the
							// other slots.
							if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 3)
							{
								uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(true);
								uiLevelInfo.uiBoosterTurtle.SetRemainCount(
									Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt - 3);
							}
						}
					}
				}
			}
		}

		InitGoal(level);

		// 도전 모드
		InitChallengeMode(level);

		// Uses Unity's object truth test, so a destroyed or unassigned view is skipped.
		if (friendRankView)
		{
			friendRankView.gameObject.SetActive(true);
			friendRankView.SetLevel(level);
		}
	}

	/// <summary>
	/// A level counts as cleared for challenge mode at 3 or more stars; 2 stars gives false.
	/// isHardLevel comes from ShowPopup, which sets it before this runs.
	/// </summary>
	private void InitChallengeMode(int level)
	{
		bool isChallengeMode = false;
		int starCount = Singleton<GameDataManager>.Instance.GetStarPoint(level);
		if (starCount >= 3)
		{
			isChallengeMode = true;
		}

		uiLevelInfo.SetChallengeMode(isChallengeMode, isHardLevel);
	}

	/// <summary>
	/// Returns the level stored by the show routine, already clamped to GameMaxLevel in the lobby.
	/// </summary>
	public int GetCurrentLevel()
	{
		return nowLevel;
	}


	/// <summary>
	/// Scenes other than the lobby, and crystalAccess values other than QUEST, reach Close
	/// unchanged.
	/// </summary>
	private void OnCloseClick()
	{
		if (IsLobbyScene())
		{
			// 크리스탈 획득 큐에서 1회 사용하고 파괴한다
			if (GameGlobalData.crystalAccess == GameGlobalData.CrystalAccess.QUEST)
				GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.NONE;
		}
		
		Close();
	}

	/// <summary>
	/// Clears challenge and crystal state so that a normal play does not inherit a challenge entry
	/// route from an earlier tap.
	/// </summary>
	private void OnPlayClick()
	{
		GameGlobalData.isChallenge = false;
		GameGlobalData.showCrystalEarn = false;
		GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.NONE;
		Play();
	}

	/// <summary>
	/// Sets how crystal access is recorded for a challenge run, then marks the run as a challenge
	/// and starts it. In game, a run not yet in challenge becomes CHALLENGE. In the lobby, NONE
	/// becomes LOBBY, and CONTEST falls back to LOBBY when the minimap stage no longer matches the
	/// played level's stage.
	/// </summary>
	private void OnChallengeClick()
	{
		if (IsInGameScene())
		{
			if (!GameGlobalData.isChallenge)
				GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.CHALLENGE;

			// NONE can still be present here only when isChallenge was already true, because the
			// line above replaces it otherwise.
			if (GameGlobalData.crystalAccess == GameGlobalData.CrystalAccess.NONE)
				GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.ETC;
		}
		else if (IsLobbyScene())
		{
			if (GameGlobalData.crystalAccess == GameGlobalData.CrystalAccess.NONE)
			{
				GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.LOBBY;
			}
			else if (GameGlobalData.crystalAccess == GameGlobalData.CrystalAccess.CONTEST)
			{
				// For example, a minimap stage of 2 while NowPlayLevel maps to stage 3 turns
				// CONTEST into LOBBY; a matching stage keeps CONTEST. The stage marker is reset to
				// -1 in both cases.
				if (GameGlobalData.crystalMiniMapStage != GameUtils.LevelToStage(GameGlobalData.NowPlayLevel))
					GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.LOBBY;

				GameGlobalData.crystalMiniMapStage = -1;
			}
		}

		GameGlobalData.isChallenge = true;
		GameGlobalData.showCrystalEarn = false;
		Play();
	}

	/// <summary>
	/// Any scene other than the lobby uses the in-game start path.
	/// </summary>
	private void Play()
	{
		if (IsLobbyScene())
		{
			GameStartButton_Lobby();
		}
		else
		{
			GameStartButton_InGame();
		}
	}
	/// <summary>
	/// Opens the popup for a level. It refuses while a tween runs, wires the buttons, works out
	/// whether the level is hard, hides best-item markers and buff badges, and clears the tutorial
	/// flags before the scene routine calls InitPopup. It then turns the root on and starts the
	/// open tween, which calls TweenComp on completion.
	/// </summary>
	public void ShowPopup(int level)
	{
		if (isTween) return;
		// Reset here and set again by whichever layout InitPopup picks.
		isADFrame = false;
		Debug.Log("sho level");
		GameGlobalData.autoLevelStartPopup = false;

		isTween = true;

		SubscribeButtonEvents();

		hardLevelInfo = Singleton<HardLevelManager>.Instance.GetHardLevelInfo(level);
		isHardLevel = hardLevelInfo != null;

		// Crown Level은 사용하지 않는다.
		uiLevelInfo.CrownLevelPivot.SetActive(false);

		uiLevelInfo.NormalLevelPivot.SetActive(!isHardLevel);
		uiLevelInfo.HardLevelPivot.SetActive(isHardLevel);

		// Best-item markers stay hidden during the open tween; TweenComp shows the one for the
		// hard level's best_iid.
		uiLevelInfo.uiBoosterMove3.SetActiveBestItem(false, 1f);
		uiLevelInfo.uiBoosterMove3.SetActiveTalkBubble(false);
		uiLevelInfo.uiBoosterUFO.SetActiveBestItem(false, 1f);
		uiLevelInfo.uiBoosterUFO.SetActiveTalkBubble(false);
		uiLevelInfo.uiBoosterTurtle.SetActiveBestItem(false, 1f);
		uiLevelInfo.uiBoosterTurtle.SetActiveTalkBubble(false);

		// Cleared before the scene routine so that InitPopup never sees a tutorial from an earlier
		// open.
		isTuto = false;
		isTutoUFO = false;
		isTutoMove3 = false;
		isTutoTurtle = false;
		uiLevelInfo.UFOBuff.SetActive( false );
		uiLevelInfo.TurtleBuff.SetActive( false );
		uiLevelInfo.RocketBuff.SetActive( false );
		
		if (IsLobbyScene())
		{
			implShowPopupLobby(level);
		}
		else if (IsInGameScene())
		{
			implShowPopupIngame(level);
		}

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	/// <summary>
	/// Completion callback of the open tween. It clears isTween and passes each slot's
	/// ItemMoveToPosition to the shop popup of the current scene. In the lobby it also starts
	/// either the one-clear booster animation or the play-button animation.
	/// </summary>
	public void TweenComp()
	{
		isTween = false;

		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			PopupSingleton<LobbyItemShopPopup>.Instance.move3Pos = uiLevelInfo.uiBoosterMove3.ItemMoveToPosition;
			PopupSingleton<LobbyItemShopPopup>.Instance.ufoPos = uiLevelInfo.uiBoosterUFO.ItemMoveToPosition;
			PopupSingleton<LobbyItemShopPopup>.Instance.turtlePos = uiLevelInfo.uiBoosterTurtle.ItemMoveToPosition;
		}
		else
		{
			PopupSingleton<ItemShopPopup>.Instance.move3Pos = uiLevelInfo.uiBoosterMove3.ItemMoveToPosition;
			PopupSingleton<ItemShopPopup>.Instance.ufoPos = uiLevelInfo.uiBoosterUFO.ItemMoveToPosition;
			PopupSingleton<ItemShopPopup>.Instance.turtlePos = uiLevelInfo.uiBoosterTurtle.ItemMoveToPosition;
		}
		
		if (IsLobbyScene())
		{
			// The one-clear booster animation is chosen only when the stored info has a valid
			// level, is available and has a step above 0; otherwise the play button animates.
			if (GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0)
			{
				// NOTE: 원클리어가 확정 상태 이거나
				// 실패 모자 애니메이션이 있는 경우
				// 아이템부터 애니메이션 하도록 한다.
				uiLevelInfo.SetOneClearBooster();
			}
			else
			{
				// NOTE: 실패 모자 애니메이션이 없는 경우
				// 플레이 버튼 애니메이션을 한다.
				uiLevelInfo.PlayPlayButtonAnim();
			}
		}
		
		// For a hard level, best_iid 8, 6 or 7 marks the Move3, UFO or Turtle slot, along with its
		// talk bubble. For example, best_iid 6 marks only UFO, and any other id marks none.
		if (isHardLevel)
		{
			// 0.9 matches the shrunken slots of the ad layout.
			float boosterItemScale = isADFrame ? 0.9f : 1f;
			uiLevelInfo.uiBoosterMove3.SetActiveBestItem(hardLevelInfo.best_iid == 8,   boosterItemScale);
			uiLevelInfo.uiBoosterMove3.SetActiveTalkBubble(hardLevelInfo.best_iid == 8);
			uiLevelInfo.uiBoosterUFO.SetActiveBestItem  (hardLevelInfo.best_iid == 6,  boosterItemScale);
			uiLevelInfo.uiBoosterUFO.SetActiveTalkBubble(hardLevelInfo.best_iid == 6);
			uiLevelInfo.uiBoosterTurtle.SetActiveBestItem(hardLevelInfo.best_iid == 7, boosterItemScale);
			uiLevelInfo.uiBoosterTurtle.SetActiveTalkBubble(hardLevelInfo.best_iid == 7);
		}
	}

	/// <summary>
	/// Plain close. It unhooks the view callbacks, starts the close tween with TweenCompClose, then
	/// clears every booster flag, so leaving this way drops any boosters picked in the popup.
	/// </summary>
	public void Close()
	{
		if (isTween) return;
		isTween = true;
		UnregisterAdEvent();
		UnsubButtonEvents();
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);

		GameGlobalData.useRocket = false;
		GameGlobalData.useUFO = false;
		GameGlobalData.useTNT = false;
		GameGlobalData.is_use_move_item = false;
		GameGlobalData.is_use_ufo_item = false;
		GameGlobalData.is_use_turtle_item = false;
	}

	/// <summary>
	/// Runs the shared cleanup first, then the scene-specific close step.
	/// </summary>
	public void TweenCompClose()
	{
		BaseClosePopupCompleted();

		if (IsLobbyScene())
		{
			implTweenCloseLobby();
		}
		else if (IsInGameScene())
		{
			implTweenCloseInGame();
		}
	}
	
	/// <summary>
	/// Shared tail of all four close callbacks: it resets POPUP_STATE, clears isTween so the popup
	/// can be reopened, turns the root off and closes the friend ranking view.
	/// </summary>
	private void BaseClosePopupCompleted()
	{
		POPUP_DEFINE.POPUP_STATE = 0;

		isTween = false;
		Switch.SetActive(false);

		if (friendRankView != null)
			friendRankView.OnClose();
	}
	
	/// <summary>
	/// Close used when a level is about to start. It sends one spend event for each booster flag
	/// that is set, labelled by whether the run is a challenge, and closes with
	/// TweenCompCloseToPlay. Unlike Close, it leaves useRocket, useUFO and useTNT set in
	/// GameGlobalData.
	/// </summary>
	public void CloseToPlay()
	{
		if (isTween) return;
		isTween = true;

		UnregisterAdEvent();

		string event_name = "";

		if( GameGlobalData.isChallenge )
		{
			event_name = "CRYSTAL_TROPHY_CHALLENGE";
		}
		else
		{
			event_name = "GOLD_TROPHY_CHALLENGE";
		}


		// Up to three events are sent, one per selected booster; with nothing selected, none are
		// sent.
		if (GameGlobalData.useUFO)
			Singleton<FacebookManager>.Instance.SendAppEventItemSpend(GameGlobalData.NowPlayLevel, event_name, (int)ItemType.UFO);
		if (GameGlobalData.useTNT)
			Singleton<FacebookManager>.Instance.SendAppEventItemSpend(GameGlobalData.NowPlayLevel, event_name, (int)ItemType.TURTLE);
		if (GameGlobalData.useRocket)
			Singleton<FacebookManager>.Instance.SendAppEventItemSpend(GameGlobalData.NowPlayLevel, event_name, (int)ItemType.ROCKET);

		GetComponent<PopupTween>().ClosePopup(TweenCompCloseToPlay);
	}

	/// <summary>
	/// Finishes a start-level close. It sets the hard-level loader type from isHardLevel, removes
	/// one life and shows the loading popup of the current scene. The lobby also clears the
	/// treasure flag, restores the top UI depth and hides the blocker.
	/// </summary>
	public void TweenCompCloseToPlay()
	{
		BaseClosePopupCompleted();

		if (isHardLevel)
			GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.ENTERING);
		else
			GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.NONE);

		if (IsLobbyScene())
		{
			GameGlobalData.isTreauseLevel = false;
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
			Singleton<Lobby>.Instance.SetTopUIDepth(1);
			Singleton<LifeManager>.Instance.RemoveOneLife();

			PopupSingleton<LoadingPopup>.Instance.ShowPopup(false, false, false);
		}
		else
		{
			Singleton<GameManager>.Instance.LifeUI.SetActive(false);
			Singleton<GameManager>.Instance.CoinUI.SetActive(false);

			// The in-game blocker is hidden only when POPUP_DEFINE reports empty, so it stays up
			// while queued popups remain.
			if (POPUP_DEFINE.IsEmpty())
				Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);

			Singleton<LifeManager>.Instance.RemoveOneLife();

			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true, false, false);
		}
	}

	/// <summary>
	/// Toggles the Move3 slot. Taps are ignored while tweening, while a rocket buff holds the slot
	/// outside the Move3 tutorial, or when the slot is locked. With stock, or during the Move3
	/// tutorial where the slot is shown as free, a tap flips checked and unchecked and mirrors the
	/// result in useRocket. With no stock, it closes toward the item shop for id 8.
	/// </summary>
	public void AddMoveButton()
	{
		if( isTween )
			return;

		if( ( Singleton<LifeManager>.Instance.isRocketBuff == 1 && !IsMoveTutorial ) ||
		    this.uiLevelInfo.uiBoosterMove3.IsLocked )
		{
			return;
		}

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 8)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0 || isTutoMove3)
				{
					if (!uiLevelInfo.uiBoosterMove3.IsChecked)
					{
						uiLevelInfo.uiBoosterMove3.SetActiveCheck(true);
						uiLevelInfo.uiBoosterMove3.SetBGColor( new Color( 1f, 0.552f, 1f ) );

						uiLevelInfo.uiBoosterMove3.SetActiveReaminCount( false );
						uiLevelInfo.uiBoosterMove3.SetActiveFree( false );
						uiLevelInfo.uiBoosterMove3.SetActiveAddItem( false );

						// During the tutorial, a funnel event is labelled with NowPlayLevel + 3,
						// padded to two digits. Level 4 gives "07-1. Tutorial: Rocket Clicked" and
						// level 8 gives "11-1. …".
						if (uiLevelInfo.IsActiveTutorial)
						{
							string temp = string.Empty;
							if (GameGlobalData.NowPlayLevel + 3 < 10)
							{
								temp = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
							}
							else
							{
								temp = (GameGlobalData.NowPlayLevel + 3).ToString();
							}

							Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(temp + "-1. Tutorial: Rocket Clicked", InitialLaunchFunnelParameter.Null);
							ActiveTutorialObject(false);
							// Moves the slot back to the start of its siblings, reversing
							// CheckTutorial's SetAsLastSibling that brought it to the front for
							// the tutorial.
							this.uiLevelInfo.uiBoosterMove3.Pivot.SetAsFirstSibling();
							this.uiLevelInfo.uiBoosterMove3.Pivot.SetAsFirstSibling();
							this.uiLevelInfo.uiBoosterMove3.Pivot.SetAsFirstSibling();
						}
						uiLevelInfo.uiBoosterMove3.SetActiveSelectFX(true);
						GameGlobalData.useRocket = true;
					}
					else
					{
						// During the Move3 tutorial a checked slot cannot be unchecked.
						if (isTutoMove3)
							return;

						uiLevelInfo.uiBoosterMove3.SetActiveReaminCount( true );
						uiLevelInfo.uiBoosterMove3.SetActiveAddItem( false );

						uiLevelInfo.uiBoosterMove3.SetActiveCheck(false);
						uiLevelInfo.uiBoosterMove3.SetBGColor( Color.white );

						// is_use_move_item is cleared as well, so that a later InitPopup rerun
						// does not check the slot again.
						GameGlobalData.useRocket = false;
						GameGlobalData.is_use_move_item = false;
						uiLevelInfo.uiBoosterMove3.SetActiveSelectFX(false);
					}
				}
				else
				{
					// No stock: the lobby closes with CloseAfterAD and points LobbyItemShopPopup
					// at item 8, while in game Close2 points ItemShopPopup at it; each then queues
					// its popup pair. Neither close clears booster flags, unlike Close.
					if (IsLobbyScene())
					{
						CloseAfterAD();
						PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = 8;
						POPUP_DEFINE.Add(1);
						POPUP_DEFINE.Add(9);
					}
					else
					{
						Close2();
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 8;
						POPUP_DEFINE.Add(1);
						POPUP_DEFINE.Add(18);
					}
				}
			}
		}
	}

	/// <summary>
	/// UFO version of AddMoveButton for item id 6: it checks the buff and the lock separately,
	/// toggles useUFO, and on no stock closes toward the shop for id 6.
	/// </summary>
	public void AddWildButton()
	{
		if( isTween )
			return;

		if( Singleton<LifeManager>.Instance.isUFOBuff == 1 && !IsUFOTutorial )
		{
			return;
		}

		if( this.uiLevelInfo.uiBoosterUFO.IsLocked )
		{
			return;
		}

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 6)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0 || isTutoUFO)
				{
					if (!uiLevelInfo.uiBoosterUFO.IsChecked)
					{
						uiLevelInfo.uiBoosterUFO.SetActiveCheck(true);
						
						uiLevelInfo.uiBoosterUFO.SetBGColor( new Color( 1f, 0.552f, 1f ) );

						uiLevelInfo.uiBoosterUFO.SetActiveReaminCount( false );
						uiLevelInfo.uiBoosterUFO.SetActiveFree( false );
						uiLevelInfo.uiBoosterUFO.SetActiveAddItem( false );

						// useUFO is set before the tutorial block, while AddMoveButton sets
						// useRocket after it; both are set by the end of the branch.
						GameGlobalData.useUFO = true;
						if (uiLevelInfo.IsActiveTutorial)
						{
							string temp = string.Empty;
							if (GameGlobalData.NowPlayLevel + 3 < 10)
							{
								temp = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
							}
							else
							{
								temp = (GameGlobalData.NowPlayLevel + 3).ToString();
							}

							Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(temp + "-1. Tutorial: UFO Clicked", InitialLaunchFunnelParameter.Null);
							ActiveTutorialObject(false);
							this.uiLevelInfo.uiBoosterUFO.Pivot.SetAsFirstSibling();
							this.uiLevelInfo.uiBoosterUFO.Pivot.SetAsFirstSibling();
							this.uiLevelInfo.uiBoosterUFO.Pivot.SetAsFirstSibling();
						}
						uiLevelInfo.uiBoosterUFO.SetActiveSelectFX( true );
					}
					else
					{
						// During the UFO tutorial a checked slot cannot be unchecked.
						if (isTutoUFO)
							return;

						uiLevelInfo.uiBoosterUFO.SetActiveReaminCount( true );
						uiLevelInfo.uiBoosterUFO.SetActiveAddItem( false );

						uiLevelInfo.uiBoosterUFO.SetActiveCheck(false);
						uiLevelInfo.uiBoosterUFO.SetBGColor( Color.white );

						GameGlobalData.useUFO = false;
						GameGlobalData.is_use_ufo_item = false;
						uiLevelInfo.uiBoosterUFO.SetActiveSelectFX(false);
					}
				}
				else
				{
					// No UFO stock: same shop routing as Move3, with item id 6.
					if (IsLobbyScene())
					{
						CloseAfterAD();
						PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = 6;
						POPUP_DEFINE.Add(1);
						POPUP_DEFINE.Add(9);
					}
					else
					{
						Close2();
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 6;
						POPUP_DEFINE.Add(1);
						POPUP_DEFINE.Add(18);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turtle version for item id 7: it checks the lock before the buff, toggles useTNT, and on no
	/// stock closes toward the shop for id 7.
	/// </summary>
	public void AddTurtleButton()
	{
		if (isTween)
			return;

		if (uiLevelInfo.uiBoosterTurtle.IsLocked)
		{
			return;
		}

		if (Singleton<LifeManager>.Instance.isTurtleBuff == 1 && !IsTurtleTutorial)
		{
			return;
		}

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 7)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0 || isTutoTurtle)
				{
					if (!uiLevelInfo.uiBoosterTurtle.IsChecked)
					{
						uiLevelInfo.uiBoosterTurtle.SetActiveCheck( true );

						uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount( false );
						uiLevelInfo.uiBoosterTurtle.SetActiveFree( false );
						uiLevelInfo.uiBoosterTurtle.SetActiveAddItem( false );

						uiLevelInfo.uiBoosterTurtle.SetBGColor( new Color( 1f, 0.552f, 1f ) );
						GameGlobalData.useTNT = true;

						if (uiLevelInfo.IsActiveTutorial)
						{
							string temp = string.Empty;

							if ( GameGlobalData.NowPlayLevel + 3 < 10 )
							{
								temp = "0" + ( GameGlobalData.NowPlayLevel + 3 ).ToString();
							}
							else
							{
								temp = ( GameGlobalData.NowPlayLevel + 3 ).ToString();
							}

							Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel( temp + "-1. Tutorial: TNT Clicked", InitialLaunchFunnelParameter.Null );
							ActiveTutorialObject( false );
							this.uiLevelInfo.uiBoosterTurtle.Pivot.SetAsFirstSibling();
							this.uiLevelInfo.uiBoosterTurtle.Pivot.SetAsFirstSibling();
							this.uiLevelInfo.uiBoosterTurtle.Pivot.SetAsFirstSibling();
						}
						uiLevelInfo.uiBoosterTurtle.SetActiveSelectFX( true );

					}
					else
					{
						// During the turtle tutorial a checked slot cannot be unchecked.
						if (isTutoTurtle)
							return;

						uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount( true );
						// Unlike the other two slots, unchecking here also rewrites the shown
						// count from the current item_cnt.
						uiLevelInfo.uiBoosterTurtle.SetRemainCount( Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt );
						uiLevelInfo.uiBoosterTurtle.SetActiveAddItem( false );

						uiLevelInfo.uiBoosterTurtle.SetActiveCheck(false);
						uiLevelInfo.uiBoosterTurtle.SetBGColor( Color.white );

						GameGlobalData.useTNT = false;
						GameGlobalData.is_use_turtle_item = false;
						uiLevelInfo.uiBoosterTurtle.SetActiveSelectFX(false);
					}
				}
				else
				{
					// No turtle stock: same shop routing, with item id 7.
					if (IsLobbyScene())
					{
						CloseAfterAD();
						PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = 7;
						POPUP_DEFINE.Add(1);
						POPUP_DEFINE.Add(9);
					}
					else
					{
						Close2();
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 7;
						POPUP_DEFINE.Add(1);
						POPUP_DEFINE.Add(18);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true if at least one tutorialList entry has location 0, a gid equal to NowPlayLevel
	/// and item_index 0; an empty list gives false.
	/// </summary>
	private bool InGameTutorialCheck()
	{
		bool isTuto = false;

		for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0 &&
			    Singleton<NetworkManager>.Instance.tutorialList[i].gid == GameGlobalData.NowPlayLevel &&
			        Singleton<NetworkManager>.Instance.tutorialList[i].item_index == 0)
		{
			isTuto = true;
		}
		}
		
		return isTuto;
	}


	/// <summary>
	/// With no network reachability, it returns before isAdEventListened is set; otherwise the flag
	/// is set to true.
	/// </summary>
	private void RegisterAdEvent()
	{
		if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
		{
			// No network adload
			return;
		}

		isAdEventListened = true;
	}

	private void UnregisterAdEvent()
	{
	}

	/// <summary>
	/// Handles an ad tap, refusing while tweening or while a recent show is locked out. Blocked ads
	/// go to OnAdBlocked. A loaded ad is logged, hooked to RewardVideoResult and shown. If ads are
	/// neither blocked nor loaded, nothing happens.
	/// </summary>
	public void OnShowAdButtonClick()
	{
		if (isTween) return;
		if (isShowAd) return;

		if (AdManager.Instance.IsAdBlocked())
		{
			OnAdBlocked();
		}
		else if (AdManager.Instance.IsAdLoaded())
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("ca_scene", "Level Start Popup");

			AppEventManager.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", param);

			// Subscribed before ShowAd so that a result raised during the show is still caught;
			// RewardVideoResult unsubscribes itself, so one ad gives one callback.
			AdManager.Instance.OnAdResult += RewardVideoResult;
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_BOOSTER, GameConstant.ADActionType.START, GameGlobalData.NowPlayLevel);
			
			isShowAd = true;
			AdManager.Instance.ShowAd(); // +AD-001

			// Started by name, so the string must match the coroutine method's name exactly.
			StartCoroutine("TweenComple");
		}
	}

	/// <summary>
	/// Releases the ad-button lockout two seconds after a show starts, whatever the ad's result is.
	/// </summary>
	IEnumerator TweenComple()
	{
		yield return new WaitForSeconds(2f);
		isShowAd = false;
	}

	/// <summary>
	/// Handles the rewarded-ad result. On success it logs completion, and draws a random booster,
	/// falling back to BOOMERANG when the table returns -1. It stores the booster for the current
	/// level, tells the server, queues the reward popup and closes the popup by scene. On failure
	/// it records only a FAILED statistic.
	/// </summary>
	private void RewardVideoResult(bool result)
	{
		AdManager.Instance.OnAdResult -= RewardVideoResult;
		if (result)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("ca_scene", "Level Start Popup");

			AppEventManager.Instance.LogAdTrackerEvent("ca_ad_rv_completed", param);

			int boosterType = GameGlobalData.adRewardTableForContinueFail.GetRandomBooster();

			if (boosterType == -1)
				boosterType = (int) AdRewardPopup.RewardType.BOOMERANG;

			// After a reward, lastFailedCount returns to 0, so the fail-count rule in InitPopup no
			// longer holds. The stored id keeps the ad layout on the next open, now showing that
			// reward preselected. For example, a threshold of 3 and a count of 3 becomes 0.
			if (!GameGlobalData.ad_failBoost_unlimit)
			{
				GameGlobalData.lastFailedCount = 0;
			}

			PopupSingleton<AdRewardPopup>.Instance.reward = (AdRewardPopup.RewardType) boosterType;

			// A second reward on the same level overwrites the first.
			if (GameGlobalData.dicFailedBoosterID.ContainsKey(GameGlobalData.NowPlayLevel))
			{
				GameGlobalData.dicFailedBoosterID[GameGlobalData.NowPlayLevel] = boosterType;
			}
			else
			{
				GameGlobalData.dicFailedBoosterID.Add(GameGlobalData.NowPlayLevel, boosterType);
			}

			GameGlobalData.adRewardBooster = (AdRewardPopup.RewardType) boosterType;
			// No success callback is passed. On failure, OnReportToServerFail queues its own popup
			// pair and calls the scene's close, which returns at once if a close tween is still
			// running.
			Singleton<NetworkManager>.Instance.WatchingAdForBooster(boosterType, null, OnReportToServerFail); // +BOOSTER-002
			POPUP_DEFINE.Add(1);
			POPUP_DEFINE.Add(43);
			if (IsLobbyScene())
				CloseAfterAD();
			else
				Close2();
		}
		else
		{
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_BOOSTER, GameConstant.ADActionType.FAILED, GameGlobalData.NowPlayLevel);
		}
	}

	/// <summary>
	/// A load failure acts only when ads are blocked; any other failure leaves the popup as it is.
	/// </summary>
	private void AdLoadFailed(AdFailedToLoadEventArgs args)
	{
		if (AdManager.Instance.IsAdBlocked())
		{
			OnAdBlocked();
		}
	}

	/// <summary>
	/// Queues a popup pair and closes by scene, the same ending as the success branch of
	/// RewardVideoResult.
	/// </summary>
	private void OnReportToServerSuccess()
	{
		POPUP_DEFINE.Add(1);
		POPUP_DEFINE.Add(43);
		if (IsLobbyScene())
			CloseAfterAD();
		else
			Close2();
	}

	/// <summary>
	/// Same ending, with a different second popup value queued.
	/// </summary>
	private void OnReportToServerFail()
	{
		POPUP_DEFINE.Add(1);
		POPUP_DEFINE.Add(4);
		if (IsLobbyScene())
			CloseAfterAD();
		else
			Close2();
	}

	/// <summary>
	/// Same ending for blocked ads.
	/// </summary>
	private void OnAdBlocked()
	{
		POPUP_DEFINE.Add(1);
		POPUP_DEFINE.Add(44);
		if (IsLobbyScene())
			CloseAfterAD();
		else
			Close2();
	}

	/// <summary>
	/// Lobby-only close; each caller checks IsLobbyScene first, because the callback uses the Lobby
	/// singleton. Booster flags are left as they are.
	/// </summary>
	public void CloseAfterAD()
	{
		if (isTween) return;
		isTween = true;
		UnregisterAdEvent();
		GetComponent<PopupTween>().ClosePopup(TweenCompCloseAfterAD);
	}

	/// <summary>
	/// Restores the lobby top UI depth and hides the lobby blocker only when POPUP_DEFINE reports
	/// empty.
	/// </summary>
	public void TweenCompCloseAfterAD()
	{
		BaseClosePopupCompleted();
		Singleton<Lobby>.Instance.SetTopUIDepth(1);

		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);

		Switch.SetActive(false);
	}
	
	/// <summary>
	/// While the popup is visible, handles each of the three timed buffs. While a buff is active
	/// and its tutorial is not running, it shows the buff badge and refreshes the remaining time
	/// every frame. When the buff has ended and its badge is still visible, it hides the badge and
	/// reruns InitPopup, so the slot drops the check the buff forced.
	/// </summary>
	private void Update()
	{
		if (Switch.activeSelf)
		{
			if (Singleton<LifeManager>.Instance.isTurtleBuff == 1 && !IsTurtleTutorial )
			{
				if (!uiLevelInfo.TurtleBuff.activeSelf)
					uiLevelInfo.TurtleBuff.SetActive( true );
				
				uiLevelInfo.SetTurtleBuffTime( Singleton<LifeManager>.Instance.RefreshTurtleTime() );
			}
			else
			{
				if (uiLevelInfo.TurtleBuff.activeSelf)
				{
					uiLevelInfo.TurtleBuff.SetActive( false );
					// Hiding the badge first makes the rebuild run once per expiry. The rebuild
					// also re-evaluates the ad layout, and in the ad layout it logs another
					// impression.
					this.InitPopup( nowLevel );
				}
			}

			if (Singleton<LifeManager>.Instance.isUFOBuff == 1 && !IsUFOTutorial )
			{
				if (!uiLevelInfo.UFOBuff.activeSelf)
					uiLevelInfo.UFOBuff.SetActive( true );

				uiLevelInfo.SetUFOBuffTime( Singleton<LifeManager>.Instance.RefreshUFOTime() );
			}
			else
			{
				if (uiLevelInfo.UFOBuff.activeSelf)
				{
					uiLevelInfo.UFOBuff.SetActive( false );
					this.InitPopup( nowLevel );
				}
			}

			if (Singleton<LifeManager>.Instance.isRocketBuff == 1 && !IsMoveTutorial )
			{
				if (!uiLevelInfo.RocketBuff.activeSelf)
					uiLevelInfo.RocketBuff.SetActive( true );

				uiLevelInfo.SetRocketBuffTime( Singleton<LifeManager>.Instance.RefreshRocketTime() );
			}
			else
			{
				if (uiLevelInfo.RocketBuff.activeSelf)
				{
					uiLevelInfo.RocketBuff.SetActive( false );
					this.InitPopup( nowLevel );
				}
			}
		}
	}

	#region popup implement for in-game

	/// <summary>
	/// In-game show: it resets the hat guard so the hat setup runs once for this show, raises the
	/// coin and life UI and the blocker, sets POPUP_STATE and builds the body.
	/// </summary>
	void implShowPopupIngame(int level)
	{
		initInGameFinished = false;

		nowLevel = level;
		ActiveTutorialObject(false);
		Singleton<GameManager>.Instance.CoinUI.SetActive(true);
		Singleton<GameManager>.Instance.LifeUI.SetActive(true);
		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 1;

		InitPopup(level);
	}

	/// <summary>
	/// In-game init hook called from InitPopup; because InitPopup can rerun, the guard inside
	/// InitOneClearBoosterAtInGame stops the hat animation from replaying.
	/// </summary>
	void implInitPopupIngame()
	{
		InitOneClearBoosterAtInGame();
	}

	/// <summary>
	/// After a plain in-game close, it hides the coin and life UI and lowers the blocker when
	/// POPUP_DEFINE is empty. It then shows InGameLoadingPopup with a false first argument, where
	/// CloseToPlay passes true.
	/// </summary>
	void implTweenCloseInGame()
	{
		Singleton<GameManager>.Instance.LifeUI.SetActive(false);
		Singleton<GameManager>.Instance.CoinUI.SetActive(false);

		if (POPUP_DEFINE.IsEmpty())
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);

		PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
	}

	/// <summary>
	/// Plays the one-clear hat sequence once, in game only. A nonzero boosterFailedStep shows the
	/// hat and stops the play-button animation. With the effect flag set, the sound follows after
	/// hatOffSoundDelay and the play button animates after 2 s; without it, the play button
	/// animates at once.
	/// </summary>
	void InitOneClearBoosterAtInGame()
	{
		if (GameGlobalData.CURRENT_SCENE != GameGlobalData.INGAME_SCENE)
			return;
		
		// Set before anything else, so reruns of InitPopup during the same show return here.
		if (initInGameFinished)
			return;
		
		initInGameFinished = true;

		uiLevelInfo.SetActivePivotHat( false );

		if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
		{
			// NOTE: 실패 모자 애니메이션이 있는 경우
			uiLevelInfo.StopPlayButtonAnim();
			uiLevelInfo.SetActivePivotHat( true );

			// The hat effect runs for the stored step in both branches; only the timing of the
			// sound and the play-button animation differs.
			if (GameGlobalData.oneClearInfo.showHatFX)
			{
				uiLevelInfo.SetActiveHatFX(GameGlobalData.oneClearInfo.boosterFailedStep);
				
				// After hatOffSoundDelay, Hat-Off Sound
				Observable.Timer( System.TimeSpan.FromSeconds(hatOffSoundDelay) )
					.Subscribe( _ =>
					{
						AudioManager.PlayEffect(SoundCommon.ONE_CLEAR_HAT_OFF, false);
					})
					.AddTo(gameObject);
				
				// After 2.0fSec, Play PlayButton Anim
				Observable.Timer( System.TimeSpan.FromSeconds(2.0f) )
					.Subscribe( _ =>
					{
						uiLevelInfo.PlayPlayButtonAnim();
					} )
					.AddTo(gameObject);
			}
			else
			{
				uiLevelInfo.SetActiveHatFX(GameGlobalData.oneClearInfo.boosterFailedStep);
				
				// Play PlayButton Anim
				uiLevelInfo.PlayPlayButtonAnim();
			}

			// Resetting the step makes the hat animation play for one show only.
			GameGlobalData.oneClearInfo.boosterFailedStep = (int)OneClearInfo.Booster.NONE;
		}
	}

	#endregion

	/// <summary>
	/// In-game start. With a life, or with the free-life flag, it sends start-item events, clears
	/// the is_use flags and calls CloseToPlay. With no life, it queues a life popup, logs the
	/// zero-life event and closes with Close2.
	/// </summary>
	public void GameStartButton_InGame()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (Singleton<LifeManager>.Instance.life > 0 || Singleton<LifeManager>.Instance.isFreeLife == 1) // 라이프 o
		{
			// Each of the six checks pairs an is_use flag with a use flag. The strings depend on
			// is_use_item_buy and on whether another booster is also on, and several checks can
			// each send an event. For example, with is_use_ufo_item and useUFO true, use3Moves and
			// useTurtles false, and no buy, the event is ("NULL","NULL","NULL","NO","NULL","NO").
			if( GameGlobalData.is_use_move_item && GameGlobalData.use3Moves )
			{
				if( GameGlobalData.useUFO || GameGlobalData.useTurtles )
				{
					if ( GameGlobalData.is_use_item_buy )
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "YES", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "NULL", "YES");
					}
				}
				else
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NO", "NULL", "NO", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NO", "NULL", "NO");
					}
				}
			}
			if (GameGlobalData.is_use_ufo_item && GameGlobalData.useUFO)
			{
				if (GameGlobalData.use3Moves || GameGlobalData.useTurtles) 
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "YES", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "NULL", "YES");
					}
				}
				else
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NO", "NULL", "NO", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NO", "NULL", "NO");
					}
				}
			}
			if (GameGlobalData.is_use_turtle_item && GameGlobalData.useTurtles)
			{	
				if (GameGlobalData.use3Moves || GameGlobalData.useUFO) 
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "YES", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "NULL", "YES");
					}
				}
				else 
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NO", "NULL", "NO", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NO", "NULL", "NO");
					}
				}
			}
					
			// These three checks fire when an is_use flag is set while its use flag is false.
			if (GameGlobalData.is_use_move_item && GameGlobalData.use3Moves == false) 
			{
				if (GameGlobalData.is_use_item_buy)
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "YES", "NULL", "NULL", "NULL");
				}
				else
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "YES", "NULL", "NULL");
				}
			}
			if (GameGlobalData.is_use_ufo_item && GameGlobalData.useUFO == false)
			{
				if (GameGlobalData.is_use_item_buy)
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "YES", "NULL", "NULL", "NULL");
				}
				else
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "YES", "NULL", "NULL");
				}
			}
			if (GameGlobalData.is_use_turtle_item && GameGlobalData.useTurtles == false)
			{	
				if (GameGlobalData.is_use_item_buy)
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "YES", "NULL", "NULL", "NULL");
				}
				else
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "YES", "NULL", "NULL");
				}
			}
				
			// Cleared after reporting, while useRocket, useUFO and useTNT are kept for the spend
			// events in CloseToPlay.
			GameGlobalData.is_use_move_item = false;
			GameGlobalData.is_use_ufo_item = false;
			GameGlobalData.is_use_turtle_item = false;
			CloseToPlay();
		}
		else // 라이프 없을 때
		{
			// When the first-zero-life free life is not earned, the free-life popup is told its
			// location is 1 before its pair is queued; otherwise a different pair is queued.
			if (!Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
			{
				PopupSingleton<InGameFreeLifePopup>.Instance.lifeLocation = 1;
				POPUP_DEFINE.Add(1);
				POPUP_DEFINE.Add(26);
			}
			else
			{
				POPUP_DEFINE.Add(1);
				POPUP_DEFINE.Add(7);
			}

			Singleton<FacebookManager>.Instance.SendAppEventFirstZeroLife();

			// Close2 is used here, not Close, so booster selections survive in this path.
			Close2();
		}
	}

	/// <summary>
	/// In-game style close with TweenCompClose2. Without a PopupTween component, it only clears
	/// isTween again, so no close cleanup runs.
	/// </summary>
	public void Close2()
	{
		if (isTween) return;
		isTween = true;

		UnregisterAdEvent();

		var popupTween = GetComponent<PopupTween>();
		if (popupTween != null)
		{
			popupTween.ClosePopup(TweenCompClose2);
		}
		else
		{
			isTween = false;
		}
	}

	/// <summary>
	/// Shared cleanup, then it hides the coin and life UI and lowers the in-game blocker when
	/// POPUP_DEFINE is empty.
	/// </summary>
	public void TweenCompClose2()
	{
		BaseClosePopupCompleted();
		Singleton<GameManager>.Instance.LifeUI.SetActive(false);
		Singleton<GameManager>.Instance.CoinUI.SetActive(false);

		if (POPUP_DEFINE.IsEmpty())
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
	}
	public bool IsTutorial
	{
		get
		{
			return isTuto;
		}
	}
	/// <summary>
	/// True only when a tutorial is active and it targets Move3; the buff checks in InitPopup,
	/// Update and the booster taps use it so that the tutorial wins over a timed buff.
	/// </summary>
	public bool IsMoveTutorial
	{
		get
		{
			return isTuto && isTutoMove3;
		}
	}

	public bool IsUFOTutorial
	{
		get
		{
			return isTuto && isTutoUFO;
		}
	}

	public bool IsTurtleTutorial
	{
		get
		{
			return isTuto && isTutoTurtle;
		}
	}
	#region popup implement for lobby

	void implInitPopupLobby()
	{
	}
	
	/// <summary>
	/// Lobby show: it clamps the level, resets the hat and play animation, raises the blocker and
	/// depth, clears the free and check badges, builds the body, then applies any tutorial.
	/// </summary>
	void implShowPopupLobby(int level)
	{
		// A level past GameMaxLevel is pulled back in both the argument and NowPlayLevel; with a
		// maximum of 500, level 503 becomes 500.
		if (level > GameGlobalData.GameMaxLevel)
		{
			GameGlobalData.NowPlayLevel = GameGlobalData.GameMaxLevel;
			level = GameGlobalData.GameMaxLevel;
		}
		
		uiLevelInfo.SetActivePivotHat( false );
		uiLevelInfo.StopPlayButtonAnim();
		
		nowLevel = level;
		Singleton<Lobby>.Instance.SetTopUIDepth(0);
		ActiveTutorialObject(false);
		POPUP_DEFINE.POPUP_STATE = 1;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

		// init buffs
		this.uiLevelInfo.uiBoosterMove3.SetActiveFree( false );
		this.uiLevelInfo.uiBoosterMove3.SetActiveCheck( false );
		this.uiLevelInfo.uiBoosterUFO.SetActiveFree( false );
		this.uiLevelInfo.uiBoosterUFO.SetActiveCheck( false );
		this.uiLevelInfo.uiBoosterTurtle.SetActiveFree( false );
		this.uiLevelInfo.uiBoosterTurtle.SetActiveCheck( false );


		InitPopup(level);
		// Runs after InitPopup so that the tutorial can undo the check a buff placed on the
		// tutorial item.
		isTuto = CheckTutorial();
	}

	/// <summary>
	/// Toggles the tutorial overlay and greys the three stock counts while it is on, returning them
	/// to white when it is off.
	/// </summary>
	void ActiveTutorialObject( bool bActive )
	{
		this.uiLevelInfo.SetActiveTutorial( bActive );

		Color remainColor = bActive ? Color.gray : Color.white;
		this.uiLevelInfo.uiBoosterMove3.SetRemainCountColor( remainColor );
		this.uiLevelInfo.uiBoosterUFO.SetRemainCountColor( remainColor );
		this.uiLevelInfo.uiBoosterTurtle.SetRemainCountColor( remainColor );
	}

	/// <summary>
	/// After a plain lobby close, it restores the top UI depth and hides the blocker only when
	/// POPUP_DEFINE is empty.
	/// </summary>
	void implTweenCloseLobby()
	{
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}

	/// <summary>
	/// Finds a start-popup tutorial for the current level and applies it. An entry matches when its
	/// location is GAME_START_BUTTON_POPUP and its gid equals the user's game_level, and only while
	/// the user plays that level. The matched item_index 8, 6 or 7 marks that slot as free, brings
	/// it to the front, points the arrow at it and sets its tutorial flag. An active buff on that
	/// slot is unchecked.
	/// </summary>
	private bool CheckTutorial()
	{
		bool isTuto = false;
		isTutoMove3 = false;
		isTutoUFO = false;
		isTutoTurtle = false;

		// The loop does not stop at the first match, so the last matching entry becomes
		// currentTuto; an empty list yields no tutorial.
		for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.tutorialList[i].location == (int)TutorialLocation.GAME_START_BUTTON_POPUP &&
			    Singleton<NetworkManager>.Instance.userInfo.game_level == Singleton<NetworkManager>.Instance.tutorialList[i].gid &&
			    Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel)
			{
				isTuto = true;
				currentTuto = Singleton<NetworkManager>.Instance.tutorialList[i];
			}
		}

		if (isTuto)
		{
			Singleton<Lobby>.Instance.SetTopUIDepth(1);
			ActiveTutorialObject(true);
			if (currentTuto.item_index == 8)
			{
				uiLevelInfo.uiBoosterMove3.SetActiveFree(true);
				uiLevelInfo.uiBoosterMove3.SetActiveReaminCount(false);
				this.uiLevelInfo.uiBoosterMove3.Pivot.SetAsLastSibling();
				// The arrow x positions -170, -7 and 156 lie close to the slot positions of the
				// no-ad layout.
				uiLevelInfo.SetArrowAnchor(new Vector2(-170f, 52f));
				isTutoMove3 = true;

				if (Singleton<LifeManager>.Instance.isRocketBuff == 1)
				{
					uiLevelInfo.uiBoosterMove3.SetActiveCheck(false);
					uiLevelInfo.uiBoosterMove3.SetBGColor(Color.white);
					GameGlobalData.useRocket = false;
					uiLevelInfo.uiBoosterMove3.SetActiveSelectFX(false);
				}
			}
			if (currentTuto.item_index == 6)
			{
				uiLevelInfo.uiBoosterUFO.SetActiveFree(true);
				uiLevelInfo.uiBoosterUFO.SetActiveReaminCount(false);
				this.uiLevelInfo.uiBoosterUFO.Pivot.SetAsLastSibling();
				uiLevelInfo.SetArrowAnchor(new Vector2(-7f, 52f));
				isTutoUFO = true;

				if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
				{
					uiLevelInfo.uiBoosterUFO.SetActiveCheck(false);
					uiLevelInfo.uiBoosterUFO.SetBGColor(Color.white);
					GameGlobalData.useUFO = false;
					uiLevelInfo.uiBoosterUFO.SetActiveSelectFX(false);
				}
			}
			if (currentTuto.item_index == 7)
			{
				uiLevelInfo.uiBoosterTurtle.SetActiveFree(true);
				uiLevelInfo.uiBoosterTurtle.SetActiveReaminCount(false);
				this.uiLevelInfo.uiBoosterTurtle.Pivot.SetAsLastSibling();
				uiLevelInfo.SetArrowAnchor(new Vector2(156f, 52f));
				isTutoTurtle = true;

				if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
				{
					uiLevelInfo.uiBoosterTurtle.SetActiveCheck(false);
					uiLevelInfo.uiBoosterTurtle.SetBGColor(Color.white);
					GameGlobalData.useTurtles = false;
					uiLevelInfo.uiBoosterTurtle.SetActiveSelectFX(false);
				}
			}

			uiLevelInfo.SetTutorialDesc(Singleton<LocaleManager>.Instance.GetStr(currentTuto.text_key));

			// Indices 0, 2 and 4 use the Bunny name and 1, 3 and 5 use Teddy, each with its own
			// image; any other index leaves the name and image as they were.
			if (currentTuto.character_index == 0)
			{
				uiLevelInfo.SetCharcterName(Singleton<LocaleManager>.Instance.GetStr("Common_Character_Name_Bunny"));
				uiLevelInfo.SetTutorialCharacterImage(0);
			}
			else if (currentTuto.character_index == 1)
			{
				uiLevelInfo.SetCharcterName(Singleton<LocaleManager>.Instance.GetStr("Common_Character_Name_Teddy"));
				uiLevelInfo.SetTutorialCharacterImage(1);
			}
			else if (currentTuto.character_index == 2)
			{
				uiLevelInfo.SetCharcterName(Singleton<LocaleManager>.Instance.GetStr("Common_Character_Name_Bunny"));
				uiLevelInfo.SetTutorialCharacterImage(2);
			}
			else if (currentTuto.character_index == 3)
			{
				uiLevelInfo.SetCharcterName(Singleton<LocaleManager>.Instance.GetStr("Common_Character_Name_Teddy"));
				uiLevelInfo.SetTutorialCharacterImage(3);
			}
			else if (currentTuto.character_index == 4)
			{
				uiLevelInfo.SetCharcterName(Singleton<LocaleManager>.Instance.GetStr("Common_Character_Name_Bunny"));
				uiLevelInfo.SetTutorialCharacterImage(4);
			}
			else if (currentTuto.character_index == 5)
			{
				uiLevelInfo.SetCharcterName(Singleton<LocaleManager>.Instance.GetStr("Common_Character_Name_Teddy"));
				uiLevelInfo.SetTutorialCharacterImage(5);
			}

			// The label uses NowPlayLevel + 3, padded to two digits; for level 5 it reads "08.
			// Tutorial: Level 5-1 Start".
			if( GameGlobalData.NowPlayLevel == currentTuto.gid )
			{
				string temp = string.Empty;

				if ( GameGlobalData.NowPlayLevel + 3 < 10 )
				{
					temp = "0" + ( GameGlobalData.NowPlayLevel + 3 ).ToString();
				}
				else
				{
					temp = ( GameGlobalData.NowPlayLevel + 3 ).ToString();
				}

				Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel( temp + ". Tutorial: Level " + currentTuto.gid + "-1 Start", InitialLaunchFunnelParameter.Null );
			}
		}

		return isTuto;
	}

	/// <summary>
	/// Lobby start, matching GameStartButton_InGame. It adds an initial-launch event for levels 5
	/// to 20, and on zero lives it closes with Close, which also clears booster selections.
	/// </summary>
	public void GameStartButton_Lobby()
	{
		if( isTween )
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (Singleton<LifeManager>.Instance.life > 0 || Singleton<LifeManager>.Instance.isFreeLife == 1) // 라이프 o
		{
			if( GameGlobalData.is_use_move_item && GameGlobalData.use3Moves )
			{
				if( GameGlobalData.useUFO || GameGlobalData.useTurtles )
				{
					if ( GameGlobalData.is_use_item_buy )
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "YES", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "NULL", "YES");
					}
				}
				else
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NO", "NULL", "NO", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NO", "NULL", "NO");
					}
				}
			}
			if (GameGlobalData.is_use_ufo_item && GameGlobalData.useUFO)
			{
				if (GameGlobalData.use3Moves || GameGlobalData.useTurtles) 
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "YES", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "NULL", "YES");
					}
				}
				else
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NO", "NULL", "NO", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NO", "NULL", "NO");
					}
				}
			}
			if (GameGlobalData.is_use_turtle_item && GameGlobalData.useTurtles)
			{	
				if (GameGlobalData.use3Moves || GameGlobalData.useUFO) 
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "YES", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NULL", "NULL", "YES");
					}
				}
				else 
				{
					if (GameGlobalData.is_use_item_buy)
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NO", "NULL", "NO", "NULL");
					}
					else
					{
						Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "NO", "NULL", "NO");
					}
				}
			}
					
			if (GameGlobalData.is_use_move_item && GameGlobalData.use3Moves == false) 
			{
				if (GameGlobalData.is_use_item_buy)
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "YES", "NULL", "NULL", "NULL");
				}
				else
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "YES", "NULL", "NULL");
				}
			}
			if (GameGlobalData.is_use_ufo_item && GameGlobalData.useUFO == false)
			{
				if (GameGlobalData.is_use_item_buy)
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "YES", "NULL", "NULL", "NULL");
				}
				else
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "YES", "NULL", "NULL");
				}
			}
			if (GameGlobalData.is_use_turtle_item && GameGlobalData.useTurtles == false)
			{	
				if (GameGlobalData.is_use_item_buy)
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "YES", "NULL", "NULL", "NULL");
				}
				else
				{
					Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "NULL", "NULL", "YES", "NULL", "NULL");
				}
			}

			GameGlobalData.is_use_move_item = false;
			GameGlobalData.is_use_ufo_item = false;
			GameGlobalData.is_use_turtle_item = false;

			// Sent only on the first app event and only for levels 5 through 20 inclusive.
			if (Singleton<FacebookManager>.Instance.isFirstAppEvent && 5 <= GameGlobalData.NowPlayLevel && GameGlobalData.NowPlayLevel <= 20)
			{
				// [INCSLS-1067] App Event 변경
				int replayCount = GameGlobalData.NowPlayLevel + 3;
				// D2 pads to two digits: level 6 gives "09-0. Level 6 : Play Button Clicked" and
				// level 10 gives "13-0. Level 10 : Play Button Clicked".
				InitialLaunchFunnelManager.SendAppEvent(string.Format("{0:D2}-0. Level {1} : Play Button Clicked", replayCount, GameGlobalData.NowPlayLevel));
			}

			CloseToPlay();
		}
		else // 라이프 없을 때
		{
			// The same popup choice as in game, but lifeLocation is not set here.
			if (!Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
			{
				POPUP_DEFINE.Add(1);
				POPUP_DEFINE.Add(26);
			}
			else
			{
				POPUP_DEFINE.Add(1);
				POPUP_DEFINE.Add(7);
			}

			Singleton<FacebookManager>.Instance.SendAppEventFirstZeroLife();

			// Close clears every booster flag, unlike the in-game Close2 path.
			Close();
		}
	}

	#endregion implement for lobby
}
