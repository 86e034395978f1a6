/*
 * Runs the lobby quest popup, which shows up to three quests from NetworkManager's quest list and
 * lets the player claim a reward, jump to a level that suits a quest's goal, cancel a quest, or
 * watch a rewarded ad to get a new quest. ShowPopup resets the per-open flags and calls InitPopup,
 * which rebuilds every slot from the network data. Each claim, cancel, ad and extra-reward path
 * ends in a network call whose callback plays an animation and then calls InitPopup again. The
 * shared isTween flag blocks the button handlers while an open or close tween or a reward
 * animation runs; TweenComp, TweenCompClose and the coroutines clear it. Before a claim, the honor
 * and coin totals are saved so the gain can be animated and then added back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup singleton for the quest panel; the arrays below are indexed by quest slot 0 to 2, so each
/// needs at least three elements for InitPopup's fixed-index calls.
/// </summary>
public class QuestPopup : PopupSingleton<QuestPopup>
{
	/// <summary>
	/// Root object of the open popup. Update refreshes timers only while it is active, ShowPopup
	/// activates it and TweenCompClose deactivates it.
	/// </summary>
	public GameObject Switch;

	public GameObject Main;

	/// <summary>
	/// Busy flag. While true, GoButton, ExtraClaimButton, Close, Close1 and ShowPopup do nothing;
	/// it is set during the open and close tweens and during the claim and extra-reward animations.
	/// </summary>
	private bool isTween;

	/// <summary>
	/// Quest slot roots. InitPopup hides them, puts them back at x 27 and y 213, -20 and -253, then
	/// shows one per quest, up to three.
	/// </summary>
	public GameObject[] QuestObj;

	/// <summary>
	/// Placeholders for empty slots: index 2 when there are two quests, 1 when there is one, 0 when
	/// there are none and no add-quest ad is offered.
	/// </summary>
	public GameObject[] CompleteQuestObj;

	public Slider[] QuestSlider;

	public GameObject[] NewObj;

	/// <summary>
	/// Progress pips for the three-quest extra reward; InitPopup turns on one per point of
	/// extraGoalProcess.
	/// </summary>
	public GameObject[] CompletGuageObj;

	public Image[] QuestInfoImage;

	public Image[] RewardInfoImage;

	public Text[] RewardInfoText;

	public Text[] RewardInfoBuffText;

	public Text[] GuageInfoText;

	public Text[] QuestDescriptionText;

	public Text[] RemainTimeText;

	public Text[] QuestButtonText;

	public Text[] ClaimButtonText;

	public GameObject[] GoButtonObj;

	public GameObject[] ClaimButtonObj;

	public GameObject Complete3QuestButtonObj;

	public GameObject Complete3QuestGaugeAnimation;

	public GameObject Complete3QuestClaimAnimation;

	/// <summary>
	/// Per-slot effect shown once a quest's gauge is full, either at the end of ShowGaugeAni or
	/// straight from InitPopup.
	/// </summary>
	public GameObject[] QuestRewardAni;

	public GameObject ExtraRewardAni_A;

	public AnimEvtHandler animEvt;

	public Image Complete3QuestRewardImage;

	public Text Complete3QuestRewardText;

	/// <summary>
	/// Per-slot first stage of the medal animation in ShowMedalAniMation; MedalAni_B is the flying
	/// icon and MedalAni_C the shared last stage.
	/// </summary>
	public GameObject[] MedalAni_A;

	public GameObject[] MedalAni_B;

	public GameObject MedalAni_C;

	public GameObject CommingSoonObj;

	public Text CommingSoonText;

	/// <summary>
	/// Sprite 0 goes into the coin animation and sprite 1 into the medal animation.
	/// </summary>
	public Sprite[] coinImage;

	public Image[] aniSpr;

	public GameObject ExtraCaimButtonObj;

	/// <summary>
	/// Per-slot add-quest ad offer; InitPopup only ever shows index 0, when the quest list is
	/// empty.
	/// </summary>
	public GameObject[] RewardvedioObj;

	public Text[] RewardvedioTimeText;

	public GameObject TutorialObj;

	public Text TutorialText;

	/// <summary>
	/// Set when tutorial step 0 is shown for a claimable coin quest; after the claim animation
	/// ShowRewardAni clears it and shows step 1.
	/// </summary>
	public bool isTutorial;

	public GameObject[] tutoImages;

	public Text tutoText;

	public GameObject FingerObject;

	/// <summary>
	/// Plain cancel button per slot; CancelRewardObject is the ad-backed cancel used for non-paying
	/// users when an ad is loaded.
	/// </summary>
	public GameObject[] CancelObject;

	public GameObject[] CancelRewardObject;

	public GameObject[] BonusTagObject;

	/// <summary>
	/// Quest ids taken just before the add-quest network call, so CallBackNetworkAdView can tell
	/// which quest the ad added.
	/// </summary>
	private List<string> prevQuestIDs = new List<string>();

	/// <summary>
	/// Seconds between the start of ShowExtraAni and its present-opening sound.
	/// </summary>
	private float AUDIO_DELAY_OPEN_QUEST_PRESENT = 0.72f;

	[Header("EarnEffect")]
	public Transform[] effectStartPos;

	public Transform rewardPosFrom;

	public Transform rewardPosTo;

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Button_Go;

	[SerializeField]
	private string strID_Joyce;

	[SerializeField]
	private string strID_Bunny;

	[SerializeField]
	private string strID_Punch;

	[SerializeField]
	private string strID_Shovel;

	[SerializeField]
	private string strID_Dart;

	[SerializeField]
	private string strID_NetGun;

	[SerializeField]
	private string strID_Move;

	[SerializeField]
	private string strID_UFO;

	[SerializeField]
	private string strID_TURTLE;

	/// <summary>
	/// Tells RewardVideoResult which ad is finishing: true for the add-quest ad from ShowADVideo,
	/// false for the cancel ad from CancleQuestRewardAdClick.
	/// </summary>
	private bool isRewardAD;

	public bool isExtaraPopup;

	/// <summary>
	/// Slot of the quest being claimed. GoButton sets it before the network call or before opening
	/// QeustMoreRewardPopup, and GetMedal and ShowRewardAni read it later.
	/// </summary>
	private int currentIdx;

	/// <summary>
	/// True when the claimed quest's q_reward_1 is 9; GoButton sets it and ShowRewardAni reads it
	/// to pick the coin effect over the medal effect.
	/// </summary>
	private bool isCoinReward;

	/// <summary>
	/// Honor points saved before a claim; showClaimAnimation subtracts it from the updated total to
	/// get deferentHonorPoint.
	/// </summary>
	private int honorPoint;

	private int deferentHonorPoint;

	/// <summary>
	/// Coin total saved before a claim; used like honorPoint to get deferentcoinPoint.
	/// </summary>
	private int coinPoint;

	private int deferentcoinPoint;

	/// <summary>
	/// False right after ShowPopup, so InitPopup animates the gauges; it is set when slot j reaches
	/// Count - 1, so with more than three quests it stays false and every rebuild animates again.
	/// </summary>
	private bool isShowGaugeAni;

	private bool isShowTutoObj;

	/// <summary>
	/// 1-based slot of the quest to cancel after a cancel ad; 0 means none is pending.
	/// </summary>
	private int cacelIdx;

	/// <summary>
	/// Scene label sent with the rewarded-ad initiated event and sent again with the completed
	/// event in RewardVideoResult.
	/// </summary>
	private string af_scene = string.Empty;

	/// <summary>
	/// Protected, so code outside the class hierarchy cannot create the popup with new.
	/// </summary>
	protected QuestPopup()
	{
	}

	/// <summary>
	/// Handler for animEvt.OnPlaySoundEvent, subscribed in ShowPopup and removed in TweenCompClose.
	/// </summary>
	public void OnPlaySound(string param)
	{
		AudioManager.PlayEffect(param);
	}

	/// <summary>
	/// Each frame while the popup is open and the basic quest info exists, writes the same
	/// countdown into three quest labels and three ad labels; the int cast drops fractional
	/// seconds.
	/// </summary>
	private void Update()
	{
		if (Switch.activeSelf && Singleton<NetworkManager>.Instance.questBasicInfo != null)
		{
			RemainTimeText[0].text = GameUtils.MakeHourTimeString((int)Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime);
			RemainTimeText[1].text = GameUtils.MakeHourTimeString((int)Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime);
			RemainTimeText[2].text = GameUtils.MakeHourTimeString((int)Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime);
			RewardvedioTimeText[0].text = GameUtils.MakeHourTimeString((int)Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime);
			RewardvedioTimeText[1].text = GameUtils.MakeHourTimeString((int)Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime);
			RewardvedioTimeText[2].text = GameUtils.MakeHourTimeString((int)Singleton<NetworkManager>.Instance.questBasicInfo.newQuestRemainTime);
		}
	}

	/// <summary>
	/// Starts the add-quest rewarded ad only when one is loaded; otherwise nothing happens and no
	/// handler is attached.
	/// </summary>
	public void ShowADVideo()
	{
		if (Singleton<AdManager>.Instance.IsAdLoaded())
		{
			// Subscribed before ShowAd so the result cannot arrive before the handler is in place;
			// isRewardAD routes that result to the add-quest branch.
			Singleton<AdManager>.Instance.OnAdResult += RewardVideoResult;
			isRewardAD = true;
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_ADD_1, GameConstant.ADActionType.START, Singleton<NetworkManager>.Instance.userInfo.game_level);
			Singleton<FacebookManager>.Instance.SendAppEventQuestAdStarted(GameConstant.QuestADType.Quest_Add, "-1", -1, -1);
			Singleton<NetworkManager>.Instance.SetAdLog(GameConstant.ADType.R_QUEST_ADD_1, true);
			Singleton<AdManager>.Instance.ShowAd();
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			af_scene = "Quest Reward";
			dictionary.Add("ca_scene", af_scene);
			Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", dictionary);
			Singleton<FacebookManager>.Instance.SendAppEventQuestCMReward("Quest Reward", "-1", -1);
		}
	}

	/// <summary>
	/// Handles the result of both rewarded ads; unsubscribing first means a single subscription
	/// handles exactly one result.
	/// </summary>
	private void RewardVideoResult(bool result)
	{
		Singleton<AdManager>.Instance.OnAdResult -= RewardVideoResult;
		if (result)
		{
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("ca_scene", af_scene);
			Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", dictionary);
			if (isRewardAD)
			{
				// Saves the current ids before the request so the quest added by the server can be
				// found in CallBackNetworkAdView, for example [A,B] before and [A,B,C] after gives
				// C.
				prevQuestIDs.Clear();
				for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
				{
					prevQuestIDs.Add(Singleton<NetworkManager>.Instance.questInfoList[i].qid);
				}
				Singleton<NetworkManager>.Instance.AdViewAndCallNetwork(CallBackNetworkAdView);
				if (Singleton<NetworkManager>.Instance.questInfoList.Count > 0)
				{
					Singleton<FacebookManager>.Instance.SendAppEventQuestCMReward("Quest Reward", Singleton<NetworkManager>.Instance.questInfoList[0].qid, Singleton<NetworkManager>.Instance.questInfoList[0].q_order);
				}
				isRewardAD = false;
			}
			else if (cacelIdx > 0 && cacelIdx <= Singleton<NetworkManager>.Instance.questInfoList.Count)
			{
				QuestInfo_Json questInfo_Json = Singleton<NetworkManager>.Instance.questInfoList[cacelIdx - 1];
				if (questInfo_Json != null)
				{
					Singleton<FacebookManager>.Instance.SendAppEventQuestAdFinished(GameConstant.QuestADType.Quest_Cancel, questInfo_Json.qid, questInfo_Json.q_type, questInfo_Json.q_goal);
					Singleton<FacebookManager>.Instance.SendAppEventQuestInfo(questInfo_Json.qid, questInfo_Json.q_order, questInfo_Json.q_goal, questInfo_Json.process_value, questInfo_Json.q_goal_num, questInfo_Json.q_reward_1_num, questInfo_Json.q_reward_1, false, true);
					Singleton<NetworkManager>.Instance.SetAdLog(GameConstant.ADType.R_QUEST_SKIP, false, questInfo_Json.qid, questInfo_Json.q_type.ToString());
					Singleton<NetworkManager>.Instance.CancelQuestForNetwork(questInfo_Json.qid, ActionCancelQuest);
				}
				cacelIdx = 0;
			}
			else
			{
				// Reached when a cancel ad completes with no valid pending slot, for example
				// cacelIdx still 0.
				Debug.LogError((object)"[TP_AD] Quest Cancel Failed!!");
			}
		}
		else if (isRewardAD)
		{
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_ADD_1, GameConstant.ADActionType.FAILED, Singleton<NetworkManager>.Instance.userInfo.game_level);
			isRewardAD = false;
		}
		else
		{
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_SKIP, GameConstant.ADActionType.FAILED, Singleton<NetworkManager>.Instance.userInfo.game_level);
			isRewardAD = false;
		}
	}

	/// <summary>
	/// Called after the add-quest request; logs analytics only for the first quest whose id is not
	/// in prevQuestIDs, then rebuilds the popup. If no new id exists, only the reward-complete
	/// event is sent.
	/// </summary>
	private void CallBackNetworkAdView()
	{
		for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
		{
			QuestInfo_Json questInfo_Json = Singleton<NetworkManager>.Instance.questInfoList[i];
			if (questInfo_Json != null && !prevQuestIDs.Contains(questInfo_Json.qid))
			{
				Singleton<FacebookManager>.Instance.SendAppEventQuestAdFinished(GameConstant.QuestADType.Quest_Add, questInfo_Json.qid, questInfo_Json.q_type, questInfo_Json.q_goal);
				Singleton<NetworkManager>.Instance.SetAdLog(GameConstant.ADType.R_QUEST_ADD_1, false, questInfo_Json.qid, questInfo_Json.q_type.ToString());
				break;
			}
		}
		Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("Quest Info Popup", "Quest", 1);
		InitPopup();
	}

	/// <summary>
	/// Claims the three-quest extra reward. Offline, it closes the popup and adds 4 to
	/// POPUP_DEFINE. Online, it hides the gauge animation and asks the server, with
	/// showExtraAnimation as the callback. InitPopup also calls it once three extra goals are done.
	/// </summary>
	public void ExtraClaimButton()
	{
		if (!isTween)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Close();
				POPUP_DEFINE.Add(4);
				return;
			}
			Complete3QuestGaugeAnimation.SetActive(value: false);
			Singleton<NetworkManager>.Instance.ExtraClaimQuestForNetwork(showExtraAnimation);
		}
	}

	/// <summary>
	/// Server callback for the extra claim: marks the extra popup state, sets the reward icon and
	/// text, and starts the reveal coroutine by name.
	/// </summary>
	private void showExtraAnimation()
	{
		isExtaraPopup = true;
		CheckExtraRewardImage();
		StartCoroutine("ShowExtraAni");
	}

	/// <summary>
	/// Sets the extra reward's text and sprite from q_box_reward_1; values 2 to 8 each pick a
	/// string id and questRewardImage at the same index. Any other value leaves the previous text
	/// and sprite in place.
	/// </summary>
	private void CheckExtraRewardImage()
	{
		Singleton<FacebookManager>.Instance.SendAppEventQuestInucement("1", Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1);
		if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 2)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_Punch);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[2];
		}
		else if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 3)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_Shovel);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[3];
		}
		else if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 4)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_Dart);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[4];
		}
		else if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 5)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_NetGun);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[5];
		}
		else if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 6)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_UFO);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[6];
		}
		else if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 7)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_TURTLE);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[7];
		}
		else if (Singleton<NetworkManager>.Instance.extraQuestreward.q_box_reward_1 == 8)
		{
			Singleton<LocaleManager>.Instance.SetString(Complete3QuestRewardText, strID_Move);
			Complete3QuestRewardImage.sprite = Singleton<ImageManager>.Instance.questRewardImage[8];
		}
	}

	/// <summary>
	/// Reveal timeline, about 4.18 s, with isTween held throughout: gauge animation, then 2 s later
	/// the claim animation, then after another 2.183 s the claim button appears and the lock is
	/// released.
	/// </summary>
	private IEnumerator ShowExtraAni()
	{
		isTween = true;
		Complete3QuestGaugeAnimation.SetActive(value: true);
		Complete3QuestButtonObj.SetActive(value: false);
		ExtraCaimButtonObj.SetActive(value: false);
		// The sound is scheduled on a UniRx timer, so it fires 0.72 s in even though the coroutine
		// is waiting on its own 2 s delay.
		Observable.Timer(TimeSpan.FromSeconds(AUDIO_DELAY_OPEN_QUEST_PRESENT)).Subscribe(delegate
		{
			AudioManager.PlayEffect(SoundCommon.OPEN__QUEST_PRESENT);
		});
		yield return new WaitForSeconds(2f);
		ExtraRewardAni_A.SetActive(value: true);
		Complete3QuestGaugeAnimation.SetActive(value: false);
		Complete3QuestClaimAnimation.SetActive(value: true);
		yield return new WaitForSeconds(1.5f);
		yield return new WaitForSeconds(0.683f);
		ExtraCaimButtonObj.SetActive(value: true);
		isTween = false;
	}

	/// <summary>
	/// Close button of the extra reward: flies the reward sprite from rewardPosFrom to rewardPosTo
	/// using the count, scale and time in LocalDataManager, then rebuilds the popup.
	/// </summary>
	public void CloseExtraAni()
	{
		Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(base.transform, Complete3QuestRewardImage.sprite, Singleton<LocalDataManager>.Instance.var.QuestReward.count, Singleton<LocalDataManager>.Instance.var.QuestRewardScale, rewardPosFrom.position, rewardPosTo.position, Singleton<LocalDataManager>.Instance.var.QuestReward.time);
		InitPopup();
		Complete3QuestClaimAnimation.SetActive(value: false);
	}

	/// <summary>
	/// Claims the quest in currentIdx, which GoButton stored before opening QeustMoreRewardPopup;
	/// isDouble is passed through to the server call. The totals are saved before the call so
	/// showClaimAnimation can measure the gain.
	/// </summary>
	public void GetMedal(bool isDouble = false)
	{
		Singleton<Lobby>.Instance.SetTopUIDepth(3);
		TutorialObj.SetActive(value: false);
		honorPoint = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;
		coinPoint = Singleton<NetworkManager>.Instance.userInfo.coin;
		Singleton<NetworkManager>.Instance.ClaimQuestForNetwork(Singleton<NetworkManager>.Instance.questInfoList[currentIdx].qid, showClaimAnimation, isDouble);
		Singleton<FacebookManager>.Instance.SendAppEventQuestInfo(Singleton<NetworkManager>.Instance.questInfoList[currentIdx].qid, Singleton<NetworkManager>.Instance.questInfoList[currentIdx].q_order, Singleton<NetworkManager>.Instance.questInfoList[currentIdx].q_goal, Singleton<NetworkManager>.Instance.questInfoList[currentIdx].process_value, Singleton<NetworkManager>.Instance.questInfoList[currentIdx].q_goal_num, Singleton<NetworkManager>.Instance.questInfoList[currentIdx].q_reward_1_num, Singleton<NetworkManager>.Instance.questInfoList[currentIdx].q_reward_1, claim: true);
	}

	/// <summary>
	/// Button of slot idx. A full quest is claimed; a goal-1 quest with no progress above level 15
	/// starts the current level; anything else closes the popup and looks for a fitting level. Each
	/// branch clears isTween again unless a claim animation will clear it.
	/// </summary>
	public void GoButton(int idx)
	{
		if (!isTween)
		{
			isTween = true;
			if (Singleton<NetworkManager>.Instance.questInfoList.Count > idx)
			{
				// Progress ratio; 5/5 gives 1.0 and a claim, 3/5 gives 0.6 and the Go path. With
				// q_goal_num 0, progress above zero gives infinity, which counts as full, while
				// 0/0 gives NaN, which does not.
				if ((float)Singleton<NetworkManager>.Instance.questInfoList[idx].process_value / (float)Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal_num >= 1f)
				{
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						isTween = false;
						Close();
						POPUP_DEFINE.Add(4);
					}
					else
					{
						if (Singleton<NetworkManager>.Instance.questInfoList[idx].q_reward_1 == 9)
						{
							isCoinReward = true;
						}
						else
						{
							isCoinReward = false;
						}
						// A non-coin reward is offered the double-reward popup only if double ads
						// remain, an ad_type 10 entry exists, the player's level meets its unlock
						// level, and an ad is loaded; otherwise it is claimed at once.
						if (!isCoinReward && Singleton<NetworkManager>.Instance.ad_honor_double_available_cnt > 0 && Singleton<NetworkManager>.Instance.adList != null)
						{
							ADList_Json aDList_Json = Singleton<NetworkManager>.Instance.adList.Find((ADList_Json Item) => Item.ad_type == 10);
							if (aDList_Json != null && Singleton<NetworkManager>.Instance.userInfo.game_level >= aDList_Json.unlock_level && Singleton<AdManager>.Instance.IsAdLoaded())
							{
								isTween = false;
								currentIdx = idx;
								PopupSingleton<QeustMoreRewardPopup>.Instance.ShowPopup(Singleton<NetworkManager>.Instance.questInfoList[idx]);
							}
							else
							{
								Singleton<Lobby>.Instance.SetTopUIDepth(3);
								TutorialObj.SetActive(value: false);
								currentIdx = idx;
								honorPoint = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;
								coinPoint = Singleton<NetworkManager>.Instance.userInfo.coin;
								Singleton<NetworkManager>.Instance.ClaimQuestForNetwork(Singleton<NetworkManager>.Instance.questInfoList[idx].qid, showClaimAnimation);
								Singleton<FacebookManager>.Instance.SendAppEventQuestInfo(Singleton<NetworkManager>.Instance.questInfoList[idx].qid, Singleton<NetworkManager>.Instance.questInfoList[idx].q_order, Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal, Singleton<NetworkManager>.Instance.questInfoList[idx].process_value, Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal_num, Singleton<NetworkManager>.Instance.questInfoList[idx].q_reward_1_num, Singleton<NetworkManager>.Instance.questInfoList[idx].q_reward_1, claim: true);
							}
						}
						else
						{
							// Coin rewards keep the current top UI depth; only medal rewards raise
							// it to 3 before the claim.
							if (!isCoinReward)
							{
								Singleton<Lobby>.Instance.SetTopUIDepth(3);
							}
							TutorialObj.SetActive(value: false);
							currentIdx = idx;
							honorPoint = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;
							coinPoint = Singleton<NetworkManager>.Instance.userInfo.coin;
							Singleton<NetworkManager>.Instance.ClaimQuestForNetwork(Singleton<NetworkManager>.Instance.questInfoList[idx].qid, showClaimAnimation);
							Singleton<FacebookManager>.Instance.SendAppEventQuestInfo(Singleton<NetworkManager>.Instance.questInfoList[idx].qid, Singleton<NetworkManager>.Instance.questInfoList[idx].q_order, Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal, Singleton<NetworkManager>.Instance.questInfoList[idx].process_value, Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal_num, Singleton<NetworkManager>.Instance.questInfoList[idx].q_reward_1_num, Singleton<NetworkManager>.Instance.questInfoList[idx].q_reward_1, claim: true);
						}
					}
				}
				else if (Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal == 1 && Singleton<NetworkManager>.Instance.userInfo.game_level > 15 && Singleton<NetworkManager>.Instance.questInfoList[idx].process_value == 0)
				{
					isTween = false;
					if (Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.GameMaxLevel)
					{
						GameGlobalData.NowPlayLevel = GameGlobalData.GameMaxLevel;
					}
					else
					{
						GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
					}
					POPUP_DEFINE.Add(1);
					Close1();
				}
				else
				{
					isTween = false;
					Close1();
					FindGoalLevel(idx);
				}
			}
			else
			{
				isTween = false;
				Close1();
				FindGoalLevel(idx);
			}
		}
	}

	/// <summary>
	/// Coin path: gives slot idx the coin sprite and flies MedalAni_B from (218,237) to (-64,626)
	/// in 1 s. Medal path: shows MedalAni_A, then after 0.667 s flies MedalAni_B from the slot's
	/// start to (189,626) in 0.5 s and ends with MedalAni_C, for about 1.83 s in total.
	/// </summary>
	private IEnumerator ShowMedalAniMation(int idx, bool isCoin = false)
	{
		if (isCoin)
		{
			aniSpr[idx].sprite = coinImage[0];
			MedalAni_B[idx].transform.Find("Icon_Medal").GetComponent<Image>().sprite = coinImage[0];
			Singleton<Lobby>.Instance.SetTopUIDepth(0);
			MedalAni_B[idx].transform.localPosition = new Vector3(218f, 237f);
			MedalAni_B[idx].SetActive(value: true);
			MedalAni_B[idx].transform.DOLocalMove(new Vector3(-64f, 626f, 0f), 1f);
		}
		else
		{
			MedalAni_A[idx].SetActive(value: true);
			aniSpr[idx].sprite = coinImage[1];
			MedalAni_B[idx].transform.Find("Icon_Medal").GetComponent<Image>().sprite = coinImage[1];
		}
		AudioManager.PlayEffect(SoundCommon.GET_MEDAL);
		yield return new WaitForSeconds(0.667f);
		MedalAni_A[idx].SetActive(value: false);
		MedalAni_B[idx].SetActive(value: true);
		// Start heights for slots 0, 1 and 2 are 237, 4 and -229, the same spacing of about 233 as
		// the slot positions in InitPopup.
		if (idx == 0)
		{
			if (!isCoin)
			{
				MedalAni_B[idx].transform.localPosition = new Vector3(218f, 237f);
				MedalAni_B[idx].transform.DOLocalMove(new Vector3(189f, 626f, 0f), 0.5f);
			}
		}
		else if (idx == 1)
		{
			if (!isCoin)
			{
				MedalAni_B[idx].transform.localPosition = new Vector3(218f, 4f);
				MedalAni_B[idx].transform.DOLocalMove(new Vector3(189f, 626f, 0f), 0.5f);
			}
		}
		else if (idx == 2 && !isCoin)
		{
			MedalAni_B[idx].transform.localPosition = new Vector3(218f, -229f);
			MedalAni_B[idx].transform.DOLocalMove(new Vector3(189f, 626f, 0f), 0.5f);
		}
		yield return new WaitForSeconds(0.5f);
		MedalAni_B[idx].SetActive(value: false);
		if (!isCoin)
		{
			MedalAni_C.SetActive(value: true);
		}
		yield return new WaitForSeconds(0.667f);
		if (!isCoin)
		{
			Singleton<Lobby>.Instance.SetTopUIDepth(1);
		}
		MedalAni_C.SetActive(value: false);
	}

	/// <summary>
	/// Claim callback: the server has already updated userInfo. The gain is computed and the shown
	/// totals are set back to the saved values. With honor 100 before and 130 after,
	/// deferentHonorPoint is 30, the total shows 100, and ShowRewardAni adds the 30 back.
	/// </summary>
	private void showClaimAnimation()
	{
		deferentHonorPoint = Singleton<NetworkManager>.Instance.userInfo.league_honor_point - honorPoint;
		Singleton<NetworkManager>.Instance.userInfo.league_honor_point = honorPoint;
		deferentcoinPoint = Singleton<NetworkManager>.Instance.userInfo.coin - coinPoint;
		Singleton<NetworkManager>.Instance.userInfo.coin = coinPoint;
		Singleton<FacebookManager>.Instance.SendMedalPointEarned(deferentHonorPoint, "Quest");
		StartCoroutine(ShowRewardAni());
	}

	private IEnumerator ShowRewardAni()
	{
		isTween = true;
		// Puts the rolled-back honor total into the player's league row at leagueRank - 1, only
		// when the rank lies within 1..Count.
		if (Singleton<NetworkManager>.Instance.leagueMemberList != null && Singleton<NetworkManager>.Instance.leagueMemberList.Count != 0 && Singleton<NetworkManager>.Instance.userInfo.leagueRank <= Singleton<NetworkManager>.Instance.leagueMemberList.Count && Singleton<NetworkManager>.Instance.userInfo.leagueRank > 0)
		{
			Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;
		}
		if (!isCoinReward)
		{
			int num = 0;
			for (num = 0; num < Singleton<LocalDataManager>.Instance.var.EarnMedalLimitsQuest.Length && deferentHonorPoint > Singleton<LocalDataManager>.Instance.var.EarnMedalLimitsQuest[num]; num++)
			{
			}
			if (deferentHonorPoint > 0)
			{
				// One particle per ten points, at least one: a gain of 30 gives 3 and a gain of 5
				// gives 0, raised to 1.
				int num2 = (int)((float)deferentHonorPoint * 0.1f);
				if (num2 <= 0)
				{
					num2 = 1;
				}
				float allowTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(num2);
				Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.MedalPos, Goods.Type.MEDAL, num2, Singleton<LocalDataManager>.Instance.var.EarnMedalScaleLobby, effectStartPos[currentIdx].position, Singleton<Lobby>.Instance.MedalPos.position, allowTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
			}
		}
		else if (deferentcoinPoint > 0)
		{
			Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(deferentcoinPoint, "First Quest Reward", isTotalReward: true);
			int num3 = (int)((float)deferentcoinPoint * 0.1f);
			if (num3 <= 0)
			{
				num3 = 1;
			}
			float allowTime2 = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(num3);
			Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(base.transform, Goods.Type.COIN, num3, Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby, effectStartPos[currentIdx].position, Singleton<Lobby>.Instance.CoinPos.position, allowTime2);
		}
		// The total wait of 1.933 s lets the particles arrive before the real totals come back.
		yield return new WaitForSeconds(1.433f);
		yield return new WaitForSeconds(0.5f);
		// Adding the gains back restores the values the server sent, so the counters change when
		// the effect lands.
		Singleton<NetworkManager>.Instance.userInfo.league_honor_point += deferentHonorPoint;
		Singleton<NetworkManager>.Instance.userInfo.coin += deferentcoinPoint;
		Singleton<Lobby>.Instance.SetTopUIDepth(4);
		// Updates the player's own league row by ca_uid after the restore, so the rank check sees
		// the new honor total.
		if (Singleton<NetworkManager>.Instance.leagueMemberList != null && Singleton<NetworkManager>.Instance.leagueMemberList.Find((UserInfo Item) => Item.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid) != null)
		{
			Singleton<NetworkManager>.Instance.leagueMemberList.Find((UserInfo Item) => Item.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid).honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;
		}
		PopupSingleton<LeagueRankingPopup>.Instance.RiseRankCheck();
		isTween = false;
		// Rebuilds the slots for the list the claim returned, then moves the coin tutorial to step
		// 1.
		InitPopup();
		if (isTutorial)
		{
			isTutorial = false;
			SetQuestTutorial(1);
		}
	}

	/// <summary>
	/// Queues the player's current level, or the level below it when GameUtils reports the max
	/// level was reached.
	/// </summary>
	private void GotoNowLevel()
	{
		int game_level = Singleton<NetworkManager>.Instance.userInfo.game_level;
		if (GameUtils.IsUserReachedMaxLevel())
		{
			game_level = Singleton<NetworkManager>.Instance.userInfo.game_level - 1;
		}
		GameGlobalData.NowPlayLevel = game_level;
		POPUP_DEFINE.Add(1);
	}

	/// <summary>
	/// Picks a level for slot idx's goal. Goal 52 and goals up to 27 use GotoNowLevel; others
	/// search down from min(game level, GameMaxLevel) for the first level CheckGoal accepts. If
	/// none passes, nothing is queued.
	/// </summary>
	private void FindGoalLevel(int idx)
	{
		if (Singleton<NetworkManager>.Instance.questInfoList.Count <= idx)
		{
			return;
		}
		if (Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal == 52)
		{
			GotoNowLevel();
			return;
        }
		if (Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal <= 27)
		{
			GotoNowLevel();
			return;
		}
		int num = Singleton<NetworkManager>.Instance.userInfo.game_level;
		num = ((Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.GameMaxLevel) ? Singleton<NetworkManager>.Instance.userInfo.game_level : GameGlobalData.GameMaxLevel);
		// Searching downward picks the highest fitting level; at level 40 with goal 28 met at 38
		// and 12, level 38 is chosen.
		for (int num2 = num; num2 >= 0; num2--)
		{
			if (CheckGoal(Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal, num2))
			{
				GameGlobalData.NowPlayLevel = num2;
                if (Singleton<NetworkManager>.Instance.questInfoList[idx].q_goal == 50)
				{
					// Goal 50 also marks that crystal access comes from a quest.
					GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.QUEST;
                }

				POPUP_DEFINE.Add(1);
				break;
			}
		}
	}

	/// <summary>
	/// Tests whether the level has what the goal needs, reading levelInfoList[level - 1]. Most
	/// goals parse block_data and look for one obstacleType or obstacleLayerType value or range; 31
	/// checks game_mode, 32 and 33 check tileType ranges, 50 needs three stars, and unknown goals
	/// pass.
	/// </summary>
	private bool CheckGoal(int goal, int level)
	{
		bool result = false;
		if (goal == 28)
		{
			// The data is parsed again on every call, so a long search in FindGoalLevel parses
			// once per level checked; a null or empty list leaves the result false.
			List<BlockDataObject> list = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list != null && list.Count > 0)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].obstacleType == 4)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 29)
		{
			List<BlockDataObject> list2 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list2 != null && list2.Count > 0)
			{
				for (int j = 0; j < list2.Count; j++)
				{
					if (list2[j].obstacleType == 3)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 30)
		{
			List<BlockDataObject> list3 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list3 != null && list3.Count > 0)
			{
				for (int k = 0; k < list3.Count; k++)
				{
					if (list3[k].obstacleType == 2)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 31)
		{
			if (Singleton<NetworkManager>.Instance.levelInfoList[level - 1].game_mode == 3)
			{
				result = true;
			}
		}
		else if (goal == 32)
		{
			// Tile goals look at tile_data rather than block_data; goal 32 accepts tileType 105 to
			// 110 inclusive and goal 33 accepts 111 to 124.
			List<TileDataObject> list4 = Singleton<DataParsingManager>.Instance.ConvertTextToTileDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].tile_data);
			if (list4 != null && list4.Count > 0)
			{
				for (int l = 0; l < list4.Count; l++)
				{
					if (list4[l].tileType >= 105 && list4[l].tileType <= 110)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 33)
		{
			List<TileDataObject> list5 = Singleton<DataParsingManager>.Instance.ConvertTextToTileDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].tile_data);
			if (list5 != null && list5.Count > 0)
			{
				for (int m = 0; m < list5.Count; m++)
				{
					if (list5[m].tileType >= 111 && list5[m].tileType <= 124)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 34)
		{
			List<BlockDataObject> list6 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list6 != null && list6.Count > 0)
			{
				for (int n = 0; n < list6.Count; n++)
				{
					if (list6[n].obstacleLayerType == 1)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 35)
		{
			List<BlockDataObject> list7 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list7 != null && list7.Count > 0)
			{
				for (int num = 0; num < list7.Count; num++)
				{
					if (list7[num].obstacleType == 0)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 36)
		{
			List<BlockDataObject> list8 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list8 != null && list8.Count > 0)
			{
				for (int num2 = 0; num2 < list8.Count; num2++)
				{
					if (list8[num2].obstacleLayerType >= 2 && list8[num2].obstacleLayerType <= 6)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 37)
		{
			List<BlockDataObject> list9 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list9 != null && list9.Count > 0)
			{
				for (int num3 = 0; num3 < list9.Count; num3++)
				{
					if (list9[num3].obstacleType == 8)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 47)
		{
			List<BlockDataObject> list10 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list10 != null && list10.Count > 0)
			{
				for (int num4 = 0; num4 < list10.Count; num4++)
				{
					if (list10[num4].obstacleType == 10)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 48)
		{
			List<BlockDataObject> list11 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list11 != null && list11.Count > 0)
			{
				for (int num5 = 0; num5 < list11.Count; num5++)
				{
					if (list11[num5].obstacleType == 9)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 50)
		{
			// Star-rated from local progress, not from level data: only exactly three stars
			// passes.
			if (Singleton<GameDataManager>.Instance.GetStarPoint(level) == 3)
			{
				result = true;
			}
		}
		else if (goal == 51)
		{
			List<BlockDataObject> list12 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list12 != null && list12.Count > 0)
			{
				for (int num6 = 0; num6 < list12.Count; num6++)
				{
					if (list12[num6].obstacleLayerType == 8)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 54)
		{
			List<BlockDataObject> list13 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list13 != null && list13.Count > 0)
			{
				for (int num7 = 0; num7 < list13.Count; num7++)
				{
					if (list13[num7].obstacleType == 14)
					{
						result = true;
						break;
					}
				}
			}
		}
		else if (goal == 55)
		{
			List<BlockDataObject> list14 = Singleton<DataParsingManager>.Instance.ConvertTextToBlockDataObjectList(Singleton<NetworkManager>.Instance.levelInfoList[level - 1].block_data);
			if (list14 != null && list14.Count > 0)
			{
				for (int num8 = 0; num8 < list14.Count; num8++)
				{
					if (list14[num8].obstacleLayerType >= 9 && list14[num8].obstacleLayerType <= 13)
					{
						result = true;
						break;
					}
				}
			}
		}
		else
		{
			// Every goal code not listed passes at once, so FindGoalLevel keeps the first level it
			// tries.
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Shows the New badge 0.5 s later, when the slot's 0.5 s slide-in ends.
	/// </summary>
	private IEnumerator ShowNewAni(int idx)
	{
		yield return new WaitForSeconds(0.5f);
		NewObj[idx].SetActive(value: true);
	}

	/// <summary>
	/// Turns each two-character backslash-n sequence into a real newline. Running it twice changes
	/// nothing, since no such sequence is left after the first run.
	/// </summary>
	private string ParseLineSwitch(string str)
	{
		if (str.Contains("\\n"))
		{
			return str.Replace("\\n", "\n");
		}
		return str;
	}

	/// <summary>
	/// Finger hint ping-pong: FingerMove1 jumps to y 753 and rises to 810 in 0.8 s, FingerMove2
	/// returns, and the chain runs until Close or Close1 kills the tweens.
	/// </summary>
	private void FingerMove1()
	{
		FingerObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(213f, 753f);
		FingerObject.GetComponent<RectTransform>().DOLocalMoveY(810f, 0.8f).OnComplete(FingerMove2);
	}

	private void FingerMove2()
	{
		FingerObject.GetComponent<RectTransform>().DOLocalMoveY(753f, 0.8f).OnComplete(FingerMove1);
	}

	/// <summary>
	/// Shows the tutorial overlay and starts the finger loop. Steps 0 and 1 use the first character
	/// image and step 2 the second; any other idx shows the overlay without changing its text.
	/// </summary>
	private void SetQuestTutorial(int idx)
	{
		TutorialObj.SetActive(value: true);
		isShowTutoObj = true;
		FingerMove1();
		if (idx == 0)
		{
			Singleton<LocaleManager>.Instance.SetString(TutorialText, "Tutorial_Description_Catch_Bunny_Bunny_Telling_2_level17");
			Singleton<LocaleManager>.Instance.SetString(tutoText, strID_Bunny);
			tutoImages[0].SetActive(value: true);
			tutoImages[1].SetActive(value: false);
		}
		else if (idx == 1)
		{
			Singleton<LocaleManager>.Instance.SetString(TutorialText, "Tutorial_Description_Catch_Bunny_Bunny_Telling_3_level17");
			Singleton<LocaleManager>.Instance.SetString(tutoText, strID_Bunny);
			tutoImages[0].SetActive(value: true);
			tutoImages[1].SetActive(value: false);
		}
		else if (idx == 2)
		{
			Singleton<LocaleManager>.Instance.SetString(TutorialText, "Tutorial_Description_Catch_Bunny_Joyce_Telling_2_level7");
			Singleton<LocaleManager>.Instance.SetString(tutoText, strID_Joyce);
			tutoImages[0].SetActive(value: false);
			tutoImages[1].SetActive(value: true);
		}
	}

	/// <summary>
	/// Rebuilds the whole popup from NetworkManager: hides every per-slot object, resets sliders,
	/// fills up to three slots, sets the empty-list and extra-reward parts, and finally lets
	/// CheckLevel override everything for low-level players.
	/// </summary>
	public void InitPopup()
	{
		isExtaraPopup = false;
		QuestObj[0].SetActive(value: false);
		QuestObj[1].SetActive(value: false);
		QuestObj[2].SetActive(value: false);
		QuestObj[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(27f, 213f);
		QuestObj[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(27f, -20f);
		QuestObj[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(27f, -253f);
		CompleteQuestObj[0].SetActive(value: false);
		CompleteQuestObj[1].SetActive(value: false);
		CompleteQuestObj[2].SetActive(value: false);
		QuestRewardAni[0].SetActive(value: false);
		QuestRewardAni[1].SetActive(value: false);
		QuestRewardAni[2].SetActive(value: false);
		MedalAni_A[0].SetActive(value: false);
		MedalAni_A[1].SetActive(value: false);
		MedalAni_A[2].SetActive(value: false);
		MedalAni_B[0].SetActive(value: false);
		MedalAni_B[1].SetActive(value: false);
		MedalAni_B[2].SetActive(value: false);
		MedalAni_C.SetActive(value: false);
		Complete3QuestGaugeAnimation.SetActive(value: false);
		Complete3QuestClaimAnimation.SetActive(value: false);
		NewObj[0].SetActive(value: false);
		NewObj[1].SetActive(value: false);
		NewObj[2].SetActive(value: false);
		RewardvedioObj[0].SetActive(value: false);
		RewardvedioObj[1].SetActive(value: false);
		RewardvedioObj[2].SetActive(value: false);
		TutorialObj.SetActive(value: false);
		CommingSoonObj.SetActive(value: false);
		GoButtonObj[0].SetActive(value: false);
		GoButtonObj[1].SetActive(value: false);
		GoButtonObj[2].SetActive(value: false);
		ClaimButtonObj[0].SetActive(value: false);
		ClaimButtonObj[1].SetActive(value: false);
		ClaimButtonObj[2].SetActive(value: false);
		CancelObject[0].SetActive(value: false);
		CancelObject[1].SetActive(value: false);
		CancelObject[2].SetActive(value: false);
		CancelRewardObject[0].SetActive(value: false);
		CancelRewardObject[1].SetActive(value: false);
		CancelRewardObject[2].SetActive(value: false);
		BonusTagObject[0].SetActive(value: false);
		BonusTagObject[1].SetActive(value: false);
		BonusTagObject[2].SetActive(value: false);
		for (int i = 0; i < QuestSlider.Length; i++)
		{
			QuestSlider[i].value = 0f;
		}
		if (Singleton<NetworkManager>.Instance.questBasicInfo != null)
		{
			CommingSoonText.text = Singleton<NetworkManager>.Instance.questBasicInfo.quest_status_message;
			// A missing server message falls back to a fixed English text.
			if (CommingSoonText.text == string.Empty)
			{
				CommingSoonText.text = "Coming Soon!";
			}
		}
		Singleton<Lobby>.Instance.Set3QuestsComplete();
		bool flag = false;
		if (Singleton<NetworkManager>.Instance.questInfoList != null)
		{
			if (Singleton<NetworkManager>.Instance.questInfoList.Count > 0)
			{
				CommingSoonObj.SetActive(value: false);
				Debug.Log(Singleton<NetworkManager>.Instance.questInfoList.Count);
				// Only three slots exist, so extra quests are ignored.
				int num = Singleton<NetworkManager>.Instance.questInfoList.Count;
				if (Singleton<NetworkManager>.Instance.questInfoList.Count > 3)
				{
					num = 3;
				}
				for (int j = 0; j < num; j++)
				{
					QuestObj[j].SetActive(value: true);
					// q_script is rewritten in the shared quest data, which is harmless because
					// ParseLineSwitch gives the same result when repeated.
					Singleton<NetworkManager>.Instance.questInfoList[j].q_script = ParseLineSwitch(Singleton<NetworkManager>.Instance.questInfoList[j].q_script);
					Singleton<LocaleManager>.Instance.UpdateFont(QuestDescriptionText[j]);
					Singleton<LocaleManager>.Instance.UpdateFont(GuageInfoText[j]);
					// Goal 1 shows q_goal_num plus q_limit_level_s as the number; 3 and 20 show
					// 23.
					if (Singleton<NetworkManager>.Instance.questInfoList[j].q_goal == 1)
					{
						QuestDescriptionText[j].text = string.Format(Singleton<LocaleManager>.Instance.GetStr(Singleton<NetworkManager>.Instance.questInfoList[j].q_script), (Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num + Singleton<NetworkManager>.Instance.questInfoList[j].q_limit_level_s).ToString());
					}
					else
					{
						QuestDescriptionText[j].text = string.Format(Singleton<LocaleManager>.Instance.GetStr(Singleton<NetworkManager>.Instance.questInfoList[j].q_script), Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num);
					}
					QuestInfoImage[j].sprite = CheckGoalImage(Singleton<NetworkManager>.Instance.questInfoList[j].q_goal);
					// The label is capped at the goal, so 7 of 5 shows 5/5.
					if (Singleton<NetworkManager>.Instance.questInfoList[j].process_value > Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num)
					{
						GuageInfoText[j].text = Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num + "/" + Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num;
					}
					else
					{
						GuageInfoText[j].text = Singleton<NetworkManager>.Instance.questInfoList[j].process_value + "/" + Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num;
					}
					// Declared inside the loop, so each slot's slide-in callback gets its own
					// copy.
					bool isShowTuto = false;
					if (Singleton<NetworkManager>.Instance.questInfoList[j].process_value == 0)
					{
						if (Singleton<NetworkManager>.Instance.questInfoList[j].q_reward_1 == 9 && Singleton<NetworkManager>.Instance.userInfo.game_level == 7)
						{
							isShowTuto = true;
						}
						// The first time a quest id appears this session it is recorded as a
						// string, slides in from x -1000 to 27 over 0.5 s, and gets the New badge.
						if (GameGlobalData.showedQuestList.IndexOf(Singleton<NetworkManager>.Instance.questInfoList[j].qid.ToString()) == -1)
						{
							GameGlobalData.showedQuestList.Add(Singleton<NetworkManager>.Instance.questInfoList[j].qid.ToString());
							if (j == 0)
							{
								QuestObj[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000f, 213f);
							}
							else if (j == 1)
							{
								QuestObj[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000f, -20f);
							}
							else if (j == 2)
							{
								QuestObj[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000f, -253f);
							}
							QuestObj[j].GetComponent<RectTransform>().DOLocalMoveX(27f, 0.5f).OnComplete(delegate
							{
								// Tutorial step 2 runs only once, since LocalDataManager's
								// quest-tutorial flag is set before it is shown.
								if (isShowTuto && Singleton<LocalDataManager>.Instance.GetQuestTutoStart() == 0)
								{
									Singleton<LocalDataManager>.Instance.SetQuestTutoStart();
									SetQuestTutorial(2);
								}
							});
							StartCoroutine(ShowNewAni(j));
						}
						else
						{
							NewObj[j].SetActive(value: false);
						}
					}
					else
					{
						NewObj[j].SetActive(value: false);
					}
					// The ratio is capped at 1 for the gauge; a full quest shows the claim button,
					// an unfinished one shows Go.
					float num2 = (float)Singleton<NetworkManager>.Instance.questInfoList[j].process_value / (float)Singleton<NetworkManager>.Instance.questInfoList[j].q_goal_num;
					QuestSlider[j].value = 0f;
					if (num2 >= 1f)
					{
						num2 = 1f;
						ClaimButtonObj[j].SetActive(value: true);
						Singleton<LocaleManager>.Instance.SetString(QuestButtonText[j], "Common_Button_CLAIM");
						// The coin-claim tutorial starts below level 18, except at level 17 once
						// GameGlobalData.isClearLevel is set.
						if (Singleton<NetworkManager>.Instance.questInfoList[j].q_reward_1 == 9 && Singleton<NetworkManager>.Instance.userInfo.game_level < 18 && (Singleton<NetworkManager>.Instance.userInfo.game_level != 17 || !GameGlobalData.isClearLevel))
						{
							SetQuestTutorial(0);
							isTutorial = true;
						}
					}
					else
					{
						GoButtonObj[j].SetActive(value: true);
						Singleton<LocaleManager>.Instance.SetString(QuestButtonText[j], strID_Button_Go);
						// Cancel is offered only while cancels remain and the quest allows it.
						// Paying users get the plain cancel; others get the ad cancel if an ad is
						// loaded, with one impression logged per rebuild through flag, or the
						// plain cancel if not.
						if (Singleton<NetworkManager>.Instance.questBasicInfo.quest_cancel_able_cnt > 0 && Singleton<NetworkManager>.Instance.questInfoList[j].q_cancelable == 1)
						{
							if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
							{
								CancelObject[j].SetActive(value: true);
							}
							else if (Singleton<AdManager>.Instance.IsAdLoaded())
							{
								if (!flag)
								{
									flag = true;
									Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_SKIP, GameConstant.ADActionType.IMPRESSION, Singleton<NetworkManager>.Instance.userInfo.game_level);
								}
								CancelRewardObject[j].SetActive(value: true);
							}
							else
							{
								CancelObject[j].SetActive(value: true);
							}
						}
					}
					// On the first build after ShowPopup the gauges animate from zero; on later
					// builds they are set at once and full quests play their effect right away.
					if (!isShowGaugeAni)
					{
						if (j == Singleton<NetworkManager>.Instance.questInfoList.Count - 1)
						{
							isShowGaugeAni = true;
						}
						StartCoroutine(ShowGaugeAni(j, num2));
					}
					else
					{
						QuestSlider[j].value = num2;
						if (num2 >= 1f)
						{
							QuestRewardAni[j].SetActive(value: true);
							AudioManager.PlayEffect(SoundCommon.QUEST_CLAIM_BAR);
						}
					}
					RewardInfoImage[j].sprite = CheckRewardImage(Singleton<NetworkManager>.Instance.questInfoList[j].q_reward_1);
					RewardInfoText[j].text = Singleton<NetworkManager>.Instance.questInfoList[j].q_reward_1_num.ToString();
					// With the medal buff, medal rewards show a bonus of half the reward using
					// integer division, so 25 shows (+12); coin rewards show no bonus.
					if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
					{
						if (Singleton<NetworkManager>.Instance.questInfoList[j].q_reward_1 == 9)
						{
							RewardInfoBuffText[j].text = string.Empty;
							BonusTagObject[j].SetActive(value: false);
						}
						else
						{
							BonusTagObject[j].SetActive(value: true);
							RewardInfoBuffText[j].text = "(+" + (Singleton<NetworkManager>.Instance.questInfoList[j].q_reward_1_num / 2) + ")";
						}
					}
					else
					{
						RewardInfoBuffText[j].text = string.Empty;
					}
				}
				if (Singleton<NetworkManager>.Instance.questInfoList.Count == 2)
				{
					CompleteQuestObj[2].SetActive(value: true);
				}
				else if (Singleton<NetworkManager>.Instance.questInfoList.Count == 1)
				{
					CompleteQuestObj[1].SetActive(value: true);
				}
			}
			else if (Singleton<NetworkManager>.Instance.questInfoList.Count == 0)
			{
				if (Singleton<NetworkManager>.Instance.questBasicInfo != null)
				{
					if (Singleton<NetworkManager>.Instance.questBasicInfo.ad_available_cnt > 0)
					{
						if (Singleton<NetworkManager>.Instance.adList.Find((ADList_Json Item) => Item.ad_type == 1) != null)
						{
							if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<NetworkManager>.Instance.adList.Find((ADList_Json Item) => Item.ad_type == 1).unlock_level)
							{
								if (Singleton<AdManager>.Instance.IsAdLoaded())
								{
									Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_ADD_1, GameConstant.ADActionType.IMPRESSION, Singleton<NetworkManager>.Instance.userInfo.game_level);
									RewardvedioObj[0].SetActive(value: true);
								}
								else
								{
									CompleteQuestObj[0].SetActive(value: true);
								}
							}
							else
							{
								CompleteQuestObj[0].SetActive(value: true);
							}
						}
						else
						{
							CompleteQuestObj[0].SetActive(value: true);
						}
					}
					else
					{
						CompleteQuestObj[0].SetActive(value: true);
					}
				}
				else
				{
					CommingSoonObj.SetActive(value: true);
				}
			}
		}
		else
		{
			CommingSoonObj.SetActive(value: true);
			Singleton<NetworkManager>.Instance.SendNetworkLog("999999999_didnt have quest info", "0");
		}
		// One pip per completed extra goal; the index check keeps values above three from reading
		// past the array. At three or more the claim is sent right away through ExtraClaimButton,
		// which only runs while isTween is false.
		if (Singleton<NetworkManager>.Instance.questExtraInfo != null)
		{
			CompletGuageObj[0].SetActive(value: false);
			CompletGuageObj[1].SetActive(value: false);
			CompletGuageObj[2].SetActive(value: false);
			if (Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess > 0)
			{
				for (int k = 0; k < Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess; k++)
				{
					if (k < CompletGuageObj.Length)
					{
						CompletGuageObj[k].SetActive(value: true);
					}
				}
				if (Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3)
				{
					ExtraClaimButton();
				}
				else
				{
					Complete3QuestButtonObj.SetActive(value: false);
				}
			}
			else
			{
				Complete3QuestButtonObj.SetActive(value: false);
			}
		}
		CheckLevel();
	}

	/// <summary>
	/// Below quest_min_level, hides the slots and animations that InitPopup may have shown and
	/// shows Coming Soon; it runs last, so it has the final say.
	/// </summary>
	private void CheckLevel()
	{
		if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.quest_min_level)
		{
			QuestObj[0].SetActive(value: false);
			QuestObj[1].SetActive(value: false);
			QuestObj[2].SetActive(value: false);
			QuestObj[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(27f, 213f);
			QuestObj[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(27f, -20f);
			QuestObj[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(27f, -253f);
			CompleteQuestObj[0].SetActive(value: false);
			CompleteQuestObj[1].SetActive(value: false);
			CompleteQuestObj[2].SetActive(value: false);
			QuestRewardAni[0].SetActive(value: false);
			QuestRewardAni[1].SetActive(value: false);
			QuestRewardAni[2].SetActive(value: false);
			MedalAni_A[0].SetActive(value: false);
			MedalAni_A[1].SetActive(value: false);
			MedalAni_A[2].SetActive(value: false);
			MedalAni_B[0].SetActive(value: false);
			MedalAni_B[1].SetActive(value: false);
			MedalAni_B[2].SetActive(value: false);
			MedalAni_C.SetActive(value: false);
			Complete3QuestGaugeAnimation.SetActive(value: false);
			Complete3QuestClaimAnimation.SetActive(value: false);
			CommingSoonObj.SetActive(value: false);
			CommingSoonObj.SetActive(value: true);
		}
	}

	/// <summary>
	/// Shows the three-quest gauge animation after a 0.8 s delay.
	/// </summary>
	private IEnumerator ShowExtraGuageAni()
	{
		yield return new WaitForSeconds(0.8f);
		Complete3QuestGaugeAnimation.SetActive(value: true);
	}

	/// <summary>
	/// Waits 0.8 s, fills slot i's slider to guageValue over 1 s, and once it is full turns on that
	/// slot's reward effect and plays its sound.
	/// </summary>
	private IEnumerator ShowGaugeAni(int i, float guageValue)
	{
		yield return new WaitForSeconds(0.8f);
		QuestSlider[i].DOValue(guageValue, 1f);
		yield return new WaitForSeconds(1f);
		if (guageValue >= 1f)
		{
			QuestRewardAni[i].SetActive(value: true);
			AudioManager.PlayEffect(SoundCommon.QUEST_CLAIM_BAR);
		}
	}

	/// <summary>
	/// Maps q_reward_1 to its icon: 1 uses questRewardImage[0], 9 uses [1], and any other value
	/// gives null.
	/// </summary>
	private Sprite CheckRewardImage(int idx)
	{
		Sprite result = null;
		if (idx == 1)
		{
			result = Singleton<ImageManager>.Instance.questRewardImage[0];
		}
		else if (idx == 9)
		{
			result = Singleton<ImageManager>.Instance.questRewardImage[1];
		}
		return result;
	}

	/// <summary>
	/// Maps a goal code to its icon. 1 uses questIconImage[0]; 2 to 7 use NormalBlock[idx - 1], so
	/// 5 gives NormalBlock[4]; 8 to 37 use questIconImage[idx - 7], so 10 gives [3]. Later codes
	/// are listed one by one, 56 to 60 use questIconImage[idx - 55], and 45, 46 and unlisted codes
	/// give null.
	/// </summary>
	private Sprite CheckGoalImage(int idx)
	{
		Sprite result = null;
		if (idx == 1)
		{
			result = Singleton<ImageManager>.Instance.questIconImage[0];
		}
		else if (idx > 1 && idx < 8)
		{
			result = Singleton<ImageManager>.Instance.NormalBlock[idx - 1];
		}
		else if (idx > 7 && idx < 38)
		{
			result = Singleton<ImageManager>.Instance.questIconImage[idx - 7];
		}
		else if (idx > 37)
		{
			if (idx == 38)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[8];
			}
			else if (idx == 39)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[6];
			}
			else if (idx == 40)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[7];
			}
			else if (idx == 41)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[2];
			}
			else if (idx == 42)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[3];
			}
			else if (idx == 43)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[4];
			}
			else if (idx == 44)
			{
				result = Singleton<ImageManager>.Instance.questRewardImage[5];
			}
			else if (idx != 45 && idx != 46)
			{
				if (idx == 47)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[32];
				}
				else if (idx == 48)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[31];
				}
				else if (idx == 49)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[34];
				}
				else if (idx == 50)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[33];
				}
				else if (idx == 51)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[35];
                }
				else if (idx == 52)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[0];
                }
				else if (idx == 53)
				{
					result = Singleton<ImageManager>.Instance.TreasureRewardIconImage[11];
				}
				else if (idx == 54)
				{
					result = Singleton<ImageManager>.Instance.BunnyImage;
				}
				else if (idx == 55)
				{
					result = Singleton<ImageManager>.Instance.JandiImage[0];
				}
				else if (idx >= 56 && idx <= 60)
				{
					result = Singleton<ImageManager>.Instance.questIconImage[idx - 55];
				}
				else if (idx == 61)
				{
					result = Singleton<ImageManager>.Instance.NormalBlock[7];
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Opens the popup unless busy. isTween is set only after InitPopup, so an automatic
	/// ExtraClaimButton call from InitPopup still passes its busy check; TweenComp clears the flag
	/// when the open tween ends.
	/// </summary>
	public void ShowPopup()
	{
		if (isTween)
		{
			return;
		}
		POPUP_DEFINE.POPUP_STATE = 36;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(value: true);
		isShowGaugeAni = false;
		isShowTutoObj = false;
		InitPopup();
		isTween = true;
		Singleton<Lobby>.Instance.Set3QuestsComplete();
		Switch.SetActive(value: true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
		// Subscribed on each open and removed in TweenCompClose, so each open adds exactly one
		// handler.
		animEvt.OnPlaySoundEvent += OnPlaySound;
	}

	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Close used before leaving for a level: besides the normal close, it sets the top UI depth to
	/// 4 and ends the coin tutorial state.
	/// </summary>
	public void Close1()
	{
		if (!isTween)
		{
			Singleton<Lobby>.Instance.SetTopUIDepth(4);
			isTween = true;
			isTutorial = false;
			TutorialObj.SetActive(value: false);
			GetComponent<PopupTween>().ClosePopup(TweenCompClose);
			FingerObject.GetComponent<RectTransform>().DOKill();
		}
	}

	/// <summary>
	/// Plain close; like Close1 it stops the finger loop, and TweenCompClose finishes the cleanup.
	/// </summary>
	public void Close()
	{
		if (!isTween)
		{
			TutorialObj.SetActive(value: false);
			isTween = true;
			GetComponent<PopupTween>().ClosePopup(TweenCompClose);
			FingerObject.GetComponent<RectTransform>().DOKill();
		}
	}

	/// <summary>
	/// End of the close tween: removes the sound handler, hides the root, resets POPUP_STATE, and
	/// hides the lobby blocker only when no other popup is queued.
	/// </summary>
	public void TweenCompClose()
	{
		animEvt.OnPlaySoundEvent -= OnPlaySound;
		Singleton<Lobby>.Instance.SetTopUIDepth(4);
		isTween = false;
		Switch.SetActive(value: false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(value: false);
		}
	}

	/// <summary>
	/// Starts the ad-backed cancel for 1-based slot idx. isRewardAD is cleared and cacelIdx stored
	/// so RewardVideoResult cancels that quest once the ad completes; if no ad is loaded the
	/// pending index is cleared.
	/// </summary>
	public void CancleQuestRewardAdClick(int idx)
	{
		if (Singleton<AdManager>.Instance.IsAdLoaded())
		{
			isRewardAD = false;
			Singleton<AdManager>.Instance.OnAdResult += RewardVideoResult;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
            af_scene = "Quest Cancel";
            dictionary.Add("ca_scene", af_scene);
            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", dictionary);
			cacelIdx = idx;
			Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_SKIP, GameConstant.ADActionType.START, Singleton<NetworkManager>.Instance.userInfo.game_level);
			// idx is 1-based, so slot button 1 reads questInfoList[0].
			QuestInfo_Json questInfo_Json = Singleton<NetworkManager>.Instance.questInfoList[idx - 1];
			if (questInfo_Json != null)
			{
				Singleton<FacebookManager>.Instance.SendAppEventQuestAdStarted(GameConstant.QuestADType.Quest_Cancel, questInfo_Json.qid, questInfo_Json.q_type, questInfo_Json.q_goal);
				Singleton<FacebookManager>.Instance.SendAppEventQuestCMReward("Quest Cancel Reward", questInfo_Json.qid, questInfo_Json.q_order);
				Singleton<NetworkManager>.Instance.SetAdLog(GameConstant.ADType.R_QUEST_SKIP, true, questInfo_Json.qid, questInfo_Json.q_type.ToString());
			}
			Singleton<AdManager>.Instance.ShowAd();
		}
		else
		{
			cacelIdx = 0;
		}
	}

	/// <summary>
	/// Cancels the quest in 1-based slot idx without an ad; ActionCancelQuest rebuilds the popup
	/// when the server replies.
	/// </summary>
	public void CancleQuestClick(int idx)
	{
		Singleton<NetworkManager>.Instance.CancelQuestForNetwork(Singleton<NetworkManager>.Instance.questInfoList[idx - 1].qid, ActionCancelQuest);
	}

	/// <summary>
	/// Cancel callback: rebuilds the slots from the updated quest list.
	/// </summary>
	private void ActionCancelQuest()
	{
		InitPopup();
	}
}
