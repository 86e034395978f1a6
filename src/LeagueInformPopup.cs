/*
 * Shows the league info popup in one of six layouts chosen by an index from 0 to 5, records a
 * matching POPUP_DEFINE.POPUP_STATE, and opens and closes through PopupTween. isTween blocks every
 * entry point while a tween runs. The button handlers either queue further popups through
 * POPUP_DEFINE.Add or AddFirst and then close, or, for a rejoin, start a coroutine. That coroutine
 * polls GameGlobalData and NetworkManager flags until the join finishes or no league is reported,
 * then queues state 27 and requests the league ranking.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LeagueInformPopup : PopupSingleton<LeagueInformPopup>
{
	public Transform MainBG;

	public GameObject Switch;

	public GameObject Main;

	public bool reservedLevelInform;

	public bool isTween;

	public GameObject LeagueOpenObj;

	public GameObject LeagueRewardObj;

	public GameObject LeagueJoinObj;

	public GameObject[] LeagueInfoButton;

	public bool rejoinWaitStateflag;

	protected LeagueInformPopup()
	{
	}

	/// <summary>
	/// Indexes 0 and 3 show only MainBG child 0, with its sub-child 2 for index 0 or sub-child 3
	/// for index 3. Any other index picks a MainBG child after subtracting 3 from values above 3,
	/// so 1 and 4 show child 1, 2 and 5 show child 2, and all other children are hidden.
	/// LeagueInfoButton[0] is used for indexes below 3, LeagueInfoButton[1] otherwise.
	/// </summary>
	private void InitPopup(int index)
	{
		if (index == 0 || index == 3)
		{
			MainBG.GetChild(0).gameObject.SetActive(true);
			MainBG.GetChild(1).gameObject.SetActive(false);
			MainBG.GetChild(2).gameObject.SetActive(false);
			if (index == 0)
			{
				MainBG.GetChild(0).GetChild(2).gameObject.SetActive(false);
				MainBG.GetChild(0).GetChild(3).gameObject.SetActive(false);
				MainBG.GetChild(0).GetChild(2).gameObject.SetActive(true);
			}
			else
			{
				MainBG.GetChild(0).GetChild(3).gameObject.SetActive(true);
				MainBG.GetChild(0).GetChild(2).gameObject.SetActive(false);
			}
		}
		else
		{
			int num = index;
			if (num > 3)
			{
				num -= 3;
			}
			for (int i = 0; i < MainBG.childCount; i++)
			{
				if (i == num)
				{
					if (index < 3)
					{
						LeagueInfoButton[0].SetActive(true);
						LeagueInfoButton[1].SetActive(false);
					}
					else
					{
						LeagueInfoButton[0].SetActive(false);
						LeagueInfoButton[1].SetActive(true);
					}
					MainBG.GetChild(i).gameObject.SetActive(true);
				}
				else
				{
					MainBG.GetChild(i).gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Ignored while a tween runs or while state 34 or 35 is current. The index sets POPUP_STATE as
	/// 0→28, 1→29, 2→30, 3→33, 4→34, 5→35; any other index leaves the state as it was.
	/// </summary>
	public void ShowPopup(int index)
	{
		if (isTween)
		{
			return;
		}
		if (POPUP_DEFINE.POPUP_STATE == 34 || POPUP_DEFINE.POPUP_STATE == 35)
		{
			return;
		}
		if (index == 0 || index == 3)
		{
			Singleton<Lobby>.Instance.SetTopUIDepth(1);
			Singleton<NetworkManager>.Instance.CheckLeagueJoinable();
		}
		if (index == 0)
		{
			POPUP_DEFINE.POPUP_STATE = 28;
		}
		else if (index == 1)
		{
			POPUP_DEFINE.POPUP_STATE = 29;
		}
		else if (index == 2)
		{
			POPUP_DEFINE.POPUP_STATE = 30;
		}
		else if (index == 3)
		{
			POPUP_DEFINE.POPUP_STATE = 33;
		}
		else if (index == 4)
		{
			POPUP_DEFINE.POPUP_STATE = 34;
		}
		else if (index == 5)
		{
			POPUP_DEFINE.POPUP_STATE = 35;
		}
		// Only index 1 hides the popup blocker; every other index shows it.
		if (index != 1)
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		}
		else
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
		InitPopup(index);
		if (index == 0 || index == 3)
		{
			Singleton<FacebookManager>.Instance.SendAppeventLeagueFinished();
		}
		AppEventInfo.leagueFinished.Reset();
		// Stays true until PopupTween calls TweenComp, so repeated ShowPopup, Close or button
		// calls during the open animation do nothing.
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	public void Close()
	{
		if (isTween)
		{
			return;
		}
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	/// <summary>
	/// Resets the state to 0 and hides the blocker only when POPUP_DEFINE has nothing left queued.
	/// </summary>
	public void TweenCompClose()
	{
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
		Switch.SetActive(false);
	}

	/// <summary>
	/// Used by OKButton: it leaves POPUP_STATE at 27 instead of 0 and moves the blocker to sibling
	/// index 0 rather than hiding it.
	/// </summary>
	public void TweenCompClose2()
	{
		POPUP_DEFINE.POPUP_STATE = 27;
		isTween = false;
		Singleton<Lobby>.Instance.PopupBlocker.transform.SetSiblingIndex(0);
		Switch.SetActive(false);
	}

	/// <summary>
	/// With no network, it hides the league icon and button, closes, and appends popup 4. Otherwise
	/// index 0 or 1 puts state 29 or 30 into the queue with AddFirst before closing.
	/// </summary>
	public void NextButton(int index)
	{
		if (!isTween)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Singleton<NetworkManager>.Instance.showLeagueIcon = false;
				Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
				Close();
				POPUP_DEFINE.Add(4);
			}
			else
			{
				if (index == 0)
				{
					POPUP_DEFINE.AddFirst(29);
				}
				else if (index == 1)
				{
					POPUP_DEFINE.AddFirst(30);
				}
				Close();
			}
		}
	}

	public void OKButton()
	{
		if (!isTween)
		{
			isTween = true;
			GetComponent<PopupTween>().ClosePopup(TweenCompClose2);
		}
	}

	/// <summary>
	/// Does nothing while tweening, while state 34 or 35 is already current, while the ranking list
	/// content is inactive in the hierarchy, or while a network request is running. After those
	/// checks, index 4 or 5 appends state 34 or 35.
	/// </summary>
	public void QuestionMarkButton(int index)
	{
		if (!isTween)
		{
			if (POPUP_DEFINE.POPUP_STATE == 34 || POPUP_DEFINE.POPUP_STATE == 35)
			{
				return;
			}
			if (!PopupSingleton<LeagueRankingPopup>.Instance.ScrollViewContent.gameObject.activeInHierarchy)
			{
				return;
			}
			if (Singleton<NetworkManager>.Instance.isNetWorking)
			{
				return;
			}
			if (index == 4)
			{
				POPUP_DEFINE.Add(34);
			}
			else if (index == 5)
			{
				POPUP_DEFINE.Add(35);
			}
		}
	}

	public void JoinButton(int index)
	{
		if (!isTween)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Singleton<NetworkManager>.Instance.showLeagueIcon = false;
				Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
				Close();
				POPUP_DEFINE.Add(4);
			}
			else
			{
				// isLeagueNetworking is set before RequestLeagueRank so that the queued ranking
				// popup shows loading and waits for the data.
				if (index == 0)
				{
					POPUP_DEFINE.AddFirst(27);
					GameGlobalData.isLeagueNetworking = true;
					Singleton<NetworkManager>.Instance.RequestLeagueRank();
					Close();
				}
				else if (index == 3)
				{
					Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
					StartCoroutine(WaitJoinRequest());
				}
			}
		}
	}

	/// <summary>
	/// Polls every 0.1 s with no timeout, and rejoinWaitStateflag is true only during the loop. A
	/// completed join is consumed by resetting leagueJoinComplete. If noLeague is set, it only
	/// hides loading and leaves this popup open.
	/// </summary>
	private IEnumerator WaitJoinRequest()
	{
		rejoinWaitStateflag = true;
		while (true)
		{
			yield return new WaitForSeconds(0.1f);
			if (GameGlobalData.leagueJoinComplete)
			{
				GameGlobalData.leagueJoinComplete = false;
				break;
			}
			if (Singleton<NetworkManager>.Instance.noLeague)
			{
				Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
				break;
			}
		}
		rejoinWaitStateflag = false;
		if (!Singleton<NetworkManager>.Instance.noLeague)
		{
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
			GameGlobalData.isLeagueNetworking = true;
			POPUP_DEFINE.AddFirst(27);
			Close();
			Singleton<NetworkManager>.Instance.RequestLeagueRank();
		}
	}
}
