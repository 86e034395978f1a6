/*
 * Runs the popup shown after a treasure level is cleared. InitPopup fills the level text, counts
 * the score up, reports the score through RefreshRankDataTbox and marks progress on five stage
 * slots; the current stage icon appears when the open tween finishes. Closing on stage 5 or 10
 * hands over to the treasure reward popup. Otherwise the close tween leads to CheckSuccessShare,
 * which may show a share popup before the in-game loading popup. While isSuceesTreasureResult is
 * set on NetworkManager, both close methods do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class LevelTreasureClearPopup : PopupSingleton<LevelTreasureClearPopup>
{

	public GameObject Switch;
	public GameObject Main;

	bool isTween;

	public Text levelText;
	public Text socreText;
	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Level;

	public GameObject clear5ObjectEffect;
	public GameObject clear5ObjectIdle;
	public GameObject[] ClearBallObject;
	public GameObject[] NoneClearBallObject;
	public GameObject[] ClearCheckObject;
	public GameObject[] TreasureIconObj;

	protected LevelTreasureClearPopup() { }

	/// <summary>
	/// Expects at least five elements in each array and a level counted from one. For level 3,
	/// slots 0 and 1 get a check and a clear ball, slot 2 a clear ball without a check, and slots 3
	/// and 4 the empty ball.
	/// </summary>
	void SetCheckUI(int level)
	{
		for (int i = 0; i < 5; ++i)
		{
			ClearBallObject[i].SetActive(false);
			NoneClearBallObject[i].SetActive(false);
			ClearCheckObject[i].SetActive(false);
			TreasureIconObj[i].SetActive(false);
		}

		for (int i = 0; i < 5; ++i)
		{
			if (i <= level - 2)
			{
				ClearCheckObject[i].SetActive(true);
				ClearBallObject[i].SetActive(true);
			}

			if (i == level - 1)
				ClearBallObject[i].SetActive(true);

			if (i > level - 1)
				NoneClearBallObject[i].SetActive(true);
		}
	}

	/// <summary>
	/// Counts the displayed score up in 40 steps 0.05 seconds apart, about two seconds in all; for
	/// a score of 1000, step i shows 25 * (i + 1), ending at 1000.
	/// </summary>
	IEnumerator ShowScore()
	{
		for (int i = 0; i < 40; ++i)
		{
			yield return new WaitForSeconds(0.05f);
			socreText.text = GameUtils.SetCommaText((int)(ScoreManager.Instance.currentScore / 40.0f * (i + 1)));
		}

		yield return new WaitForSeconds(0.6f);
	}

	void InitPopup()
	{
		if (GameGlobalData.isTreauseLevel)
		{
			clear5ObjectEffect.SetActive(false);

			LocaleManager.Instance.UpdateFont(levelText);
			levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel);
			socreText.text = ScoreManager.Instance.currentScore.ToString();

			StartCoroutine("ShowScore");

			Singleton<NetworkManager>.Instance.RefreshRankDataTbox(GameGlobalData.NowPlayTreasureLevel, ScoreManager.Instance.currentScore, 3);

			SetCheckUI(GameGlobalData.NowPlayTreasureLevel);

			// Reaching tbox level 5 triggers the final clear effect after 1.5 seconds; the
			// increment keeps it from triggering again.
			if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox == 5)
			{
				Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(_ =>
				{
					clear5ObjectIdle.SetActive(false);
					clear5ObjectEffect.SetActive(true);
				}).AddTo(gameObject);
				Singleton<NetworkManager>.Instance.userInfo.game_level_tbox++;
			}
		}
	}

	public void ShowPopup()
	{
		if (isTween)
		{
			return;
		}

		// Clearing the level that was last failed ends its failure streak.
		if (GameGlobalData.lastFailedLevel_Treasure == GameGlobalData.NowPlayTreasureLevel)
		{
			GameGlobalData.lastFailedCount_Treasure = 0;
			GameGlobalData.lastFailedLevel_Treasure = -1;
		}

		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.LEVEL_TREASURE_CLEAR;
		InitPopup();

		isTween = true;

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
		// NowPlayTreasureLevel counts from one, so level 3 reveals icon element 2.
		TreasureIconObj[GameGlobalData.NowPlayTreasureLevel - 1].SetActive(true);
	}

	public void Close()
	{
		if (isTween || Singleton<NetworkManager>.Instance.isSuceesTreasureResult)
			return;

		// On stages 5 and 10 an analytics event is logged and the reward popup opens instead of
		// the close tween; this popup is not closed here.
		if (GameGlobalData.NowPlayTreasureLevel == 5 || GameGlobalData.NowPlayTreasureLevel == 10)
		{
			// Totem Treasure Clear
			AppEventManager.Instance.LogFirebaseEvent((GameGlobalData.NowPlayTreasureLevel == 5 ? "Treasure_Reward_Silver" : "Treasure_Reward_Gold"), new Dictionary<string, object>
			{
				{"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
				{"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
				{"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
			});

			if (Singleton<NetworkManager>.Instance.treasureResult != null &&
				Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Count > 0)
			{
				TreasureRewardPopup.Instance.ShowPopup();
			}
			else
				TreasureRewardPopup.Instance.ShowPopup();
		}
		else
		{
			isTween = true;
			GetComponent<PopupTween>().ClosePopup(TweenCompClose);
		}
	}

	/// <summary>
	/// Skips the reward hand-off and always closes with the tween.
	/// </summary>
	public void Close1()
	{
		if (isTween || Singleton<NetworkManager>.Instance.isSuceesTreasureResult)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	public void TweenCompClose()
	{
		isTween = false;

		Switch.SetActive(false);

		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.NONE;

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
		}

		Singleton<GameManager>.Instance.HonorUI.SetActive(false);

		CheckSuccessShare(false, true);
	}

	/// <summary>
	/// Chooses a share popup to show before loading when the share manager is active. A success
	/// count that IsMultipleOf accepts wins; otherwise a fail count that IsGreater accepts is used
	/// and then reset. A no-more-move clear replaces any type but CONTINUOUS_FAIL, and its count
	/// stays 0 unless the success branch set it. Every path ends in the loading popup, either
	/// directly or through the share popup's callback.
	/// </summary>
	private void CheckSuccessShare(bool isRestart = false, bool isTreasure = false)
	{
		if (false == Singleton<MetaContentsManager>.Instance.hwShareManager.IsActivated)
		{
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, false);
			return;
		}

		var type = SuccessSharePopup.ShareType.NONE;
		var count = 0;

		if (Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureSuccess.IsMultipleOf())
		{
			count = Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureSuccess.Count;
			type = SuccessSharePopup.ShareType.CONTINUOUS_SUCCESS;
		}
		else if (Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureFail.IsGreater())
		{
			count = Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureFail.Count;
			Singleton<MetaContentsManager>.Instance.hwShareManager.TreasureFail.Reset();
			type = SuccessSharePopup.ShareType.CONTINUOUS_FAIL;
		}

		if (Singleton<MetaContentsManager>.Instance.hwShareManager.IsNoMoreMoveClear && type != SuccessSharePopup.ShareType.CONTINUOUS_FAIL)
		{
			type = SuccessSharePopup.ShareType.NO_MORE_MOVE;
		}

		if (type != SuccessSharePopup.ShareType.NONE)
		{
			PopupSingleton<SuccessSharePopup>.Instance.ShowPopup(type, count, () =>
			{
				PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, false);
			});
		}
		else
		{
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, false);
		}
	}
}
