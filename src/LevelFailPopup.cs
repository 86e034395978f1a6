/*
 * Runs the popup shown when a normal level is failed. ShowPopup counts repeat failures and fills
 * the level text, the medal frame and the one-clear hat effect through InitPopup, then plays the
 * open tween. isTween blocks every show, close and retry request until the current tween callback
 * clears it. League honor points earned on failure are written at once into the league member
 * list. They are held in two pending fields and added to the player total only after the medal
 * animation or when the popup finishes closing, whichever comes first. Closing either opens the
 * in-game loading popup or, from the retry button, leaves follow-up life popups queued in
 * POPUP_DEFINE.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

public class LevelFailPopup : PopupSingleton<LevelFailPopup>
{
	public GameObject Switch;
	public GameObject Main;

	/// <summary>
	/// True from the start of an open or close tween until its completion callback runs.
	/// </summary>
	bool isTween;

	public Text levelText;

	public GameObject noMedalFrame;
	public GameObject medalFrame;
	public Text medalNumText;
	public Text medalBuffNumText;
	public GameObject MedalAni_A;
	public GameObject MedalAni_B;
	public GameObject ItemBuff;
	public GameObject MedalTagObject;
	/// <summary>
	/// Guards the honor point credit so InitPopup adds it once; within this class it is only ever
	/// set to true.
	/// </summary>
	public bool medalSumComp;
	[Header("EarnEffect")]
	public Transform effectStartPos;
	public ScrollFriendRankView friendRankView;
	/// <summary>
	/// Pending honor points, shown in the UI but not yet added to userInfo.league_honor_point;
	/// ShowMedalAni or BaseClosePopupCompleted adds them and zeroes both fields.
	/// </summary>
	int tempHonorPoint;
	int tempHonorBuffPoint;

	/// <summary>
	/// Seconds after the hat falls on the medal frame before the hat-off sound plays.
	/// </summary>
	[SerializeField] private float hatOffSoundDelay = 0.8f;

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Level;

	/// <summary>
	/// Set after the first repeat failure of the same level is counted; once true, later repeats of
	/// that level leave lastFailedCount unchanged here.
	/// </summary>
	bool counted;

	protected LevelFailPopup() { }

	/// <summary>
	/// Disabling the animator freezes the pulse mid-scale, so the scale is reset to one by hand.
	/// </summary>
	void StopPlayButtonAnimMedal()
	{
		animatorMedalRetryBtn.enabled = false;
		animatorMedalRetryBtn.transform.localScale = Vector3.one;
	}

	void PlayPlayButtonAnimMedal()
	{
		animatorMedalRetryBtn.enabled = true;
		animatorMedalRetryBtn.Play("FX_ButtonScale_Start", 0, 0.0f);
	}

	void StopPlayButtonAnimNoMedal()
	{
		animatorNoMedalRetryBtn.enabled = false;
		animatorNoMedalRetryBtn.transform.localScale = Vector3.one;
	}

	void PlayPlayButtonAnimNoMedal()
	{
		animatorNoMedalRetryBtn.enabled = true;
		animatorNoMedalRetryBtn.Play("FX_ButtonScale_Start", 0, 0.0f);
	}

	[Header("OneClearBooster")]
	[SerializeField] private GameObject goPivotHatFX;
	[SerializeField] private GameObject[] aryHatFX;

	[SerializeField] private GameObject goPivotHatMedal;
	[SerializeField] private Animator animatorMedalRetryBtn;

	[SerializeField] private GameObject goPivotHatNoMedal;
	[SerializeField] private Animator animatorNoMedalRetryBtn;

	private void SetActiveHatRoot(bool bActive)
	{
		goPivotHatFX.SetActive(bActive);
	}

	/// <summary>
	/// Shows only the effect for the failed booster step, counted from one: step 2 activates
	/// element 1, while step 0 or a step above the array length activates none.
	/// </summary>
	private void SetActiveHatFallFX(int step)
	{
		for (int i = 0; i < aryHatFX.Length; i++)
		{
			aryHatFX[i].SetActive(i == step - 1);
		}
	}

	/// <summary>
	/// Moves the shared hat effect under the medal frame's retry button and plays it; the button
	/// pulse is paused and restarts two seconds later. AddTo ties the timers to gameObject, so
	/// destroying the popup cancels them.
	/// </summary>
	private void ShowHatFallMedal()
	{
		StopPlayButtonAnimMedal();

		goPivotHatFX.transform.parent = goPivotHatMedal.transform;
		goPivotHatFX.transform.localPosition = Vector3.zero;

		SetActiveHatRoot(true);
		SetActiveHatFallFX(GameGlobalData.oneClearInfo.boosterFailedStep);

		Observable.Timer(TimeSpan.FromSeconds(hatOffSoundDelay)).Subscribe(_ =>
		{
			AudioManager.PlayEffect(SoundCommon.ONE_CLEAR_HAT_OFF);
		}).AddTo(gameObject);

		Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
		{
			PlayPlayButtonAnimMedal();
		}).AddTo(gameObject);

		// Clearing the step keeps the hat effect from replaying when the popup opens again.
		GameGlobalData.oneClearInfo.boosterFailedStep = 0;
	}

	/// <summary>
	/// Same as ShowHatFallMedal but anchored under the no-medal retry button and without the
	/// hat-off sound.
	/// </summary>
	private void ShowHatFallNoMedal()
	{
		StopPlayButtonAnimNoMedal();

		goPivotHatFX.transform.parent = goPivotHatNoMedal.transform;
		goPivotHatFX.transform.localPosition = Vector3.zero;

		SetActiveHatRoot(true);
		SetActiveHatFallFX(GameGlobalData.oneClearInfo.boosterFailedStep);

		Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
		{
			PlayPlayButtonAnimNoMedal();
		}).AddTo(gameObject);

		GameGlobalData.oneClearInfo.boosterFailedStep = 0;
	}

	/// <summary>
	/// Resets the animated medal parts, then picks the medal or no-medal frame. The medal frame
	/// needs the player at or above max(16, leagueStartLevel), league enabled, a valid one-clear
	/// level and a reward entry with clear_type 0; e.g. leagueStartLevel 10 gives a threshold of
	/// 16, and 20 gives 20.
	/// </summary>
	void InitPopup()
	{
		MedalAni_A.SetActive(false);
		MedalAni_B.SetActive(false);
		MedalTagObject.SetActive(false);

		SetActiveHatRoot(false);

		if (LifeManager.Instance.isMedalBuff == 1)
			ItemBuff.SetActive(true);
		else
			ItemBuff.SetActive(false);

		bool medalShown = false;

		if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel) &&
			 !Singleton<NetworkManager>.Instance.noLeague &&
			 GameGlobalData.oneClearInfo.IsVaildLevel() == true)
		{
			LeagueHonorInfo_Json peek = Singleton<NetworkManager>.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == 0);
			if (peek != null)
			{
				medalShown = true;

				medalFrame.SetActive(true);
				noMedalFrame.SetActive(false);

				if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
				{
					ShowHatFallMedal();
				}

				int honorPoint = peek.honor_point;
				medalNumText.text = honorPoint.ToString();

				// The buff adds one extra point, and only when the base reward is positive.
				if (honorPoint > 0)
				{
					if (LifeManager.Instance.isMedalBuff == 1)
						tempHonorBuffPoint = 1;
					else
						tempHonorBuffPoint = 0;
				}
				else
					tempHonorBuffPoint = 0;

				// The member list entry gets the new total immediately; userInfo is raised the
				// same way and then lowered back below, leaving the real credit to ShowMedalAni or
				// the close handler.
				if (!medalSumComp)
				{
					if (Singleton<NetworkManager>.Instance.leagueMemberList != null &&
						Singleton<NetworkManager>.Instance.leagueMemberList.Count > 0)
					{
						// leagueRank counts from one: a rank from 1 to Count indexes the list
						// directly, zero or less is resolved by matching ca_uid, and a rank past
						// the end updates no entry.
						if (Singleton<NetworkManager>.Instance.userInfo.leagueRank <= Singleton<NetworkManager>.Instance.leagueMemberList.Count)
						{
							if (Singleton<NetworkManager>.Instance.userInfo.leagueRank > 0)
							{
								// Each chained assignment adds to userInfo first and copies the
								// running total into the member entry, so after both lines the
								// entry holds old total + honorPoint + buff.
								Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
								Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
							}
							else
							{
								for (int i = 0; i < Singleton<NetworkManager>.Instance.leagueMemberList.Count; i++)
								{
									if (Singleton<NetworkManager>.Instance.leagueMemberList[i].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
									{
										Singleton<NetworkManager>.Instance.userInfo.leagueRank = Singleton<NetworkManager>.Instance.leagueMemberList[i].leagueRank;
										Singleton<NetworkManager>.Instance.leagueMemberList[i].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
										Singleton<NetworkManager>.Instance.leagueMemberList[i].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
										break;
									}
								}
							}
						}
						else
						{
							Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
							Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
						}
					}
					else
					{
						Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
						Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
					}

					// Subtracting both amounts restores userInfo.league_honor_point to its value
					// before this block; the amounts now live only in the pending fields.
					tempHonorPoint = honorPoint;
					Singleton<NetworkManager>.Instance.userInfo.league_honor_point -= honorPoint;
					Singleton<NetworkManager>.Instance.userInfo.league_honor_point -= tempHonorBuffPoint;

					if (tempHonorPoint > 0)
					{
						Singleton<GameManager>.Instance.HonorUI.SetActive(true);

						// Add FB Link
						Singleton<FacebookManager>.Instance.SendMedalPointEarned((honorPoint + tempHonorBuffPoint), "Other Reward");

						StartCoroutine("ShowMedalAni");

						// 보상 이펙트
						int num = (int) (tempHonorPoint * 0.1f);
						if (num <= 0)
							num = 1;
						float time = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(num);
						Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<GamePlay>.Instance.MedalPos, Goods.Type.MEDAL, num, Singleton<LocalDataManager>.Instance.var.EarnMedalScaleInGame, effectStartPos.position, Singleton<GamePlay>.Instance.MedalPos.position, time, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
					}

					medalSumComp = true;
				}
			}
		}

		// Also covers the case where the level passes the checks but no clear_type 0 entry exists.
		if (!medalShown)
		{
			medalFrame.SetActive(false);
			noMedalFrame.SetActive(true);

			if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
			{
				ShowHatFallNoMedal();
			}
		}

		// The buff tag appears only when points are still pending, the buff is active and it added
		// a point, shown as "(+1)".
		if (tempHonorPoint > 0)
		{
			if (LifeManager.Instance.isMedalBuff == 1)
			{
				if (tempHonorBuffPoint > 0)
				{
					MedalTagObject.SetActive(true);
					medalBuffNumText.text = "(+" + tempHonorBuffPoint.ToString() + ")";
				}
				else
					medalBuffNumText.text = string.Empty;
			}
			else
				medalBuffNumText.text = string.Empty;
		}
		else
			medalBuffNumText.text = string.Empty;

		LocaleManager.Instance.UpdateFont(levelText);
		levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel);
		GameRank_Json FriendRanking = GameDataManager.LevelRnakingManager.GetCurrentLevelRankingList();
	}

	/// <summary>
	/// Waits about 1.33 seconds for the medal animation, then credits the pending points only if
	/// the popup is still open; if it was closed first, BaseClosePopupCompleted has already
	/// credited them and zeroed the fields.
	/// </summary>
	IEnumerator ShowMedalAni()
	{
		yield return new WaitForSeconds(0.667f);
		yield return new WaitForSeconds(0.667f);

		if (Switch.activeSelf == true)
		{
			Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorPoint;
			Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;

			tempHonorPoint = 0;
			tempHonorBuffPoint = 0;

			yield return new WaitForSeconds(1f);

			Singleton<GameManager>.Instance.HonorUI.SetActive(false);
		}
	}

	/// <summary>
	/// recommed_retry_count rises on every shown failure and is compared in RetryButton against
	/// start_item_use_buy_count.
	/// </summary>
	public void ShowPopup()
	{
		if (isTween)
			return;


		GameGlobalData.recommed_retry_count++;


		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.LEVEL_FAIL;
		InitPopup();

		if (friendRankView)
		{
			friendRankView.SetLevel(GameGlobalData.NowPlayLevel);
		}

		isTween = true;

		// Failing the same level again raises lastFailedCount once, guarded by counted; failing a
		// different level starts its count at 1.
		if (GameGlobalData.lastFailedLevel == GameGlobalData.NowPlayLevel)
		{
			if (!counted)
			{
				GameGlobalData.lastFailedCount++;
				counted = true;
			}
		}
		else
		{
			GameGlobalData.lastFailedLevel = GameGlobalData.NowPlayLevel;
			GameGlobalData.lastFailedCount = 1;
		}

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Cancels any flying medal effect before the close tween; completion leads to TweenCompClose
	/// and the loading popup.
	/// </summary>
	public void Close()
	{
		if (isTween)
			return;

		Singleton<GoodsEarnManager>.Instance.CancelEarnEffect();

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	/// <summary>
	/// Close work shared by both close paths: hides the popup, credits any points ShowMedalAni did
	/// not, and resets the popup state.
	/// </summary>
	void BaseClosePopupCompleted()
	{
		Singleton<GameManager>.Instance.HonorUI.SetActive(false);
		isTween = false;
		Switch.SetActive(false);
		Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorPoint;
		Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;

		tempHonorPoint = 0;
		tempHonorBuffPoint = 0;

		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.NONE;

		if (friendRankView != null) friendRankView.OnClose();
	}

	/// <summary>
	/// Marks the level as failed and hides the blocker before opening the loading popup with all
	/// three flags false.
	/// </summary>
	public void TweenCompClose()
	{
		BaseClosePopupCompleted();
		GameGlobalData.InGameLevelFail = true;
		Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
		PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
	}

	/// <summary>
	/// Starts closing first, then decides which popups follow. With lives or a free life,
	/// IN_GAME_FREE_LIFE is always queued. RECOM_START_LIFE is added only when the level has
	/// reached start_item_use_level, the retry count has reached start_item_use_buy_count and
	/// exactly one life remains. With no lives, the choice depends on whether the first-zero-life
	/// free life was already earned.
	/// </summary>
	public void RetryButton()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		// Close1 only starts the tween; its completion handler checks the queue that the lines
		// below fill and keeps the blocker up when follow-up popups exist.
		Close1();

		GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.RETRY_FROM_FAIL;

		if (LifeManager.Instance.life > 0 || LifeManager.Instance.isFreeLife == 1)
		{
			if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level)
			{
				if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count && LifeManager.Instance.life == 1)
				{
					POPUP_DEFINE.Add(PopupDefine.PopUpIndex.IN_GAME_FREE_LIFE);
					POPUP_DEFINE.Add(PopupDefine.PopUpIndex.RECOM_START_LIFE);
				}
				else
				{
					POPUP_DEFINE.Add(PopupDefine.PopUpIndex.IN_GAME_FREE_LIFE);
				}
			}
			else
			{
				POPUP_DEFINE.Add(PopupDefine.PopUpIndex.IN_GAME_FREE_LIFE);
			}
		}
		else
		{
			if (!Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
			{
				InGameFreeLifePopup.Instance.lifeLocation = 2; // zero life
				POPUP_DEFINE.Add(PopupDefine.PopUpIndex.IN_GAME_FREE_LIFE);
				POPUP_DEFINE.Add(PopupDefine.PopUpIndex.OUT_GAME_LACK_LIFE);
			}
			else
			{
				// Queues this popup again together with the earn-life popup.
				POPUP_DEFINE.Add(PopupDefine.PopUpIndex.LEVEL_FAIL);
				POPUP_DEFINE.Add(PopupDefine.PopUpIndex.GAME_START_EARN_LIFE);
			}

			Singleton<FacebookManager>.Instance.SendAppEventFirstZeroLife();
		}
	}

	public void Close1()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
	}

	/// <summary>
	/// Unlike TweenCompClose, opens no loading popup and leaves the blocker up while queued popups
	/// remain.
	/// </summary>
	public void TweenCompClose1()
	{
		BaseClosePopupCompleted();
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
		}
	}
}
