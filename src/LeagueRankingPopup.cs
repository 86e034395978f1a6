/*
 * Shows the league ranking popup. It holds a recycled vertical list built from
 * NetworkManager.leagueMemberList, tier badges faded above the player's highest tier, and a
 * countdown and medal-buff timer refreshed each frame while Switch is active. ShowPopup fills the
 * list at once, or, while GameGlobalData.isLeagueNetworking is true, shows loading and lets a
 * coroutine wait frame by frame before MemberSpawn runs. At most 11 row objects are created;
 * DynamicScrollRectVertical reuses them and calls GetReplaceObject to bind a member by index.
 * InitHighlightData precomputes the values UserRankHighlight uses to show the UserRank row at the
 * top or bottom when the player's row is out of view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine;
using UnityEngine.UI;

public class LeagueRankingPopup : PopupSingleton<LeagueRankingPopup>, IEventDynamicScrollRect
{
	public GameObject Switch;

	public GameObject Main;

	public GameObject userItem;

	public GameObject loadingTextAnime;

	public Transform UserRank;

	public Transform ScrollViewContent;

	/// <summary>
	/// Captured in Start. UserRankHighlight uses it directly for the bottom placement and adds 562
	/// to y for the top placement.
	/// </summary>
	public Vector2 userRankPosition;

	public GameObject[] tierHighLight = new GameObject[5];

	public Image[] bronzeTierImage = new Image[3];

	public Image[] silverTierImage = new Image[3];

	public Image[] goldTierImage = new Image[3];

	public Image[] SaphireTierImage = new Image[3];

	public Texture defaultTexture;

	public List<GameObject> listObj = new List<GameObject>();

	public GameObject leftTimeframe;

	public GameObject leftTimeText;

	public GameObject inProgressFrame;

	public GameObject MedalBuffObject;

	public Text BuffTimeText;

	public bool riseHighlight;

	public UserItem highLightObj;

	public Transform bronzeText;

	public Transform silverText;

	public Transform goldText;

	public Transform SaphireText;

	public RectTransform leagueTypeContent;

	public Text LeagueLeftTimeText;

	public bool isTween;

	public DynamicScrollRectVertical dynamicScrollRect;

	public float ItemHeightSize;

	public float ItemHeightSpacing;

	private int rank;

	private float bottomValue;

	private bool top;

	private bool bottom;

	/// <summary>
	/// Together with topPosition, this remembers the current placement so UserRank is moved only
	/// when it switches between top and bottom.
	/// </summary>
	private bool bottomPosition;

	private bool topPosition;

	private Vector2 userRankStandardPosition;

	/// <summary>
	/// Row pitch used only by the highlight math, kept apart from ItemHeightSize and
	/// ItemHeightSpacing, which go to the scroll rect.
	/// </summary>
	private float height = 93.4f;

	/// <summary>
	/// Rows taken as visible at once: bottomValue = (count - 7) * 93.4, so 30 members give 23 *
	/// 93.4 = 2148.2.
	/// </summary>
	public int showingItemCount = 7;

	/// <summary>
	/// The player's rank must lie this many places from an end of the list before the top or bottom
	/// highlight is enabled.
	/// </summary>
	private int topBottomFlagNum = 6;

	protected LeagueRankingPopup()
	{
	}

	public void Start()
	{
		userRankPosition = PopupSingleton<LeagueRankingPopup>.Instance.UserRank.localPosition;
	}

	/// <summary>
	/// Runs only while Switch is active; the countdown text stops updating once remainTime reaches
	/// 0, and the medal object is toggled only when its state changes.
	/// </summary>
	private void Update()
	{
		if (Switch.activeSelf)
		{
			if (Singleton<Lobby>.Instance.remainTime > 0)
			{
				RemainLeagueTimeCal(Singleton<Lobby>.Instance.remainTime);
			}
			if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
			{
				if (!MedalBuffObject.activeSelf)
				{
					MedalBuffObject.SetActive(true);
				}
				BuffTimeText.text = Singleton<LifeManager>.Instance.RefreshMedalTime();
			}
			else if (MedalBuffObject.activeSelf)
			{
				MedalBuffObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS below one day, otherwise as "nD HH:MM:SS" with hours taken
	/// modulo 24. For example, 3725 gives 01:02:05 and 90061 gives 1D 01:01:01.
	/// </summary>
	private void RemainLeagueTimeCal(int time)
	{
		string text;
		int num = time % 60;
		text = num.ToString();
		if (text.Length == 1)
		{
			text = "0" + text;
		}
		time /= 60;
		string text2;
		int num2 = time % 60;
		text2 = num2.ToString();
		if (text2.Length == 1)
		{
			text2 = "0" + text2;
		}
		time /= 60;
		if (time < 24)
		{
			string text3 = time.ToString();
			if (text3.Length == 1)
			{
				text3 = "0" + text3;
			}
			LeagueLeftTimeText.text = text3 + ":" + text2 + ":" + text;
			return;
		}
		string text4 = (time % 24).ToString();
		if (text4.Length == 1)
		{
			text4 = "0" + text4;
		}
		time /= 24;
		string text5 = time.ToString() + "D ";
		LeagueLeftTimeText.text = text5 + text4 + ":" + text2 + ":" + text;
	}

	/// <summary>
	/// Removes old rows first and closes the popup when the list is null or empty. highLightObj is
	/// bound to the first member whose ca_uid matches the user. Only min(11, count) rows are
	/// instantiated, so 40 members make 11 objects, and the scroll rect receives the full count so
	/// it can recycle them.
	/// </summary>
	private void LoadLeagueMemberList()
	{
		dynamicScrollRect.RemoveAllListObjects();
		listObj.Clear();
		if (Singleton<NetworkManager>.Instance.leagueMemberList == null || Singleton<NetworkManager>.Instance.leagueMemberList.Count == 0)
		{
			Close();
			return;
		}
		for (int i = 0; i < Singleton<NetworkManager>.Instance.leagueMemberList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.leagueMemberList[i].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
			{
				highLightObj.SetItem(Singleton<NetworkManager>.Instance.leagueMemberList[i]);
				break;
			}
		}
		for (int j = 0; j < Mathf.Min(11, Singleton<NetworkManager>.Instance.leagueMemberList.Count); j++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(userItem);
			gameObject.transform.SetParent(dynamicScrollRect.content.transform, false);
			gameObject.GetComponent<UserItem>().SetItem(Singleton<NetworkManager>.Instance.leagueMemberList[j]);
			listObj.Add(gameObject);
		}
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		dynamicScrollRect.Init(this, 0, listObj, 0, Singleton<NetworkManager>.Instance.leagueMemberList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize, false);
	}

	/// <summary>
	/// Scroll-rect callback that rebinds a recycled row to the member at index and returns the same
	/// object.
	/// </summary>
	public GameObject GetReplaceObject(GameObject replaceObj, int index)
	{
		UserItem component = replaceObj.GetComponent<UserItem>();
		component.SetItem(Singleton<NetworkManager>.Instance.leagueMemberList[index]);
		return replaceObj;
	}

	/// <summary>
	/// Clears every tier highlight because MemberSpawn only turns one on. UserRank stays hidden
	/// until UserRankHighlight decides to show it.
	/// </summary>
	private void InitPopup()
	{
		for (int i = 0; i < tierHighLight.Length; i++)
		{
			tierHighLight[i].gameObject.SetActive(false);
		}
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		UserRank.gameObject.SetActive(false);
		if (GameGlobalData.isLeagueNetworking)
		{
			Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, false);
		}
		CheckMyMaxLeague();
	}

	/// <summary>
	/// When no request is running, a null or empty member list is reported and the popup does not
	/// open.
	/// </summary>
	public void ShowPopup()
	{
		if (!isTween)
		{
			if (!GameGlobalData.isLeagueNetworking)
			{
				if (Singleton<NetworkManager>.Instance.leagueMemberList == null)
				{
					Singleton<NetworkManager>.Instance.SendOurServerCount("No League Member ", "0");
					return;
				}
				if (Singleton<NetworkManager>.Instance.leagueMemberList.Count == 0)
				{
					Singleton<NetworkManager>.Instance.SendOurServerCount("No League Member ", "0");
					return;
				}
			}
			POPUP_DEFINE.POPUP_STATE = 27;
			isTween = true;
			Switch.SetActive(true);
			GetComponent<PopupTween>().ShowPopup(TweenComp);
			// Scroll position is reset to the top on every opening.
			ScrollViewContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			if (!GameGlobalData.isLeagueNetworking)
			{
				Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
				// Rows are built only when the scroll rect has none, so rows from an earlier
				// opening are kept as they are.
				if (dynamicScrollRect.GetFirstListItem() == null)
				{
					if (Singleton<NetworkManager>.Instance.leagueMemberList == null || Singleton<NetworkManager>.Instance.leagueMemberList.Count == 0)
					{
						Close();
					}
					else
					{
						MemberSpawn();
					}
				}
			}
			else
			{
				InitPopup();
				StartCoroutine(ReserveMemberSpawn());
			}
			// Only league_type 4 shifts the tier strip 140 units left; every other value puts it
			// at the origin.
			switch (Singleton<NetworkManager>.Instance.userInfo.league_type)
			{
			case 0:
				leagueTypeContent.anchoredPosition = new Vector2(0f, 0f);
				break;
			case 1:
				leagueTypeContent.anchoredPosition = new Vector2(0f, 0f);
				break;
			case 2:
				leagueTypeContent.anchoredPosition = new Vector2(0f, 0f);
				break;
			case 3:
				leagueTypeContent.anchoredPosition = new Vector2(0f, 0f);
				break;
			case 4:
				leagueTypeContent.anchoredPosition = new Vector2(-140f, 0f);
				break;
			default:
				leagueTypeContent.anchoredPosition = new Vector2(0f, 0f);
				break;
			}
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			{
				Singleton<Lobby>.Instance.DecreseViewCount(GameConstant.POPUP_LEAGUE);
			}
		}
	}

	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Refused while tweening and while state 34 or 35, set by LeagueInformPopup for indexes 4 and
	/// 5, is current.
	/// </summary>
	public void Close()
	{
		if (!isTween && POPUP_DEFINE.POPUP_STATE != 34 && POPUP_DEFINE.POPUP_STATE != 35)
		{
			isTween = true;
			GetComponent<PopupTween>().ClosePopup(TweenCompClose);
		}
	}

	public void TweenCompClose()
	{
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
		// Also hides the loading animation in case the popup closes before the member data
		// arrived.
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		Switch.SetActive(false);
	}

	/// <summary>
	/// Checks once per frame with no timeout; MemberSpawn runs on the first frame that
	/// isLeagueNetworking is false.
	/// </summary>
	private IEnumerator ReserveMemberSpawn()
	{
		while (true)
		{
			yield return null;
			if (!GameGlobalData.isLeagueNetworking)
			{
				break;
			}
		}
		MemberSpawn();
	}

	public void InfoButton(int idx)
	{
		PopupSingleton<LeagueInformPopup>.Instance.QuestionMarkButton(idx);
	}

	/// <summary>
	/// A league_type of 0 or below shows the in-progress frame instead of the time frame. Values 0
	/// to 4 light the matching tier highlight, and any other value lights none. InitHighlightData
	/// runs after LoadLeagueMemberList because it reads the member count.
	/// </summary>
	public void MemberSpawn()
	{
		if (Singleton<NetworkManager>.Instance.userInfo.league_type <= 0)
		{
			inProgressFrame.SetActive(true);
			leftTimeframe.SetActive(false);
			leftTimeText.SetActive(false);
		}
		else
		{
			inProgressFrame.SetActive(false);
			leftTimeframe.SetActive(true);
			leftTimeText.SetActive(true);
		}
		switch (Singleton<NetworkManager>.Instance.userInfo.league_type)
		{
		case 0:
			tierHighLight[0].SetActive(true);
			break;
		case 1:
			tierHighLight[1].SetActive(true);
			break;
		case 2:
			tierHighLight[2].SetActive(true);
			break;
		case 3:
			tierHighLight[3].SetActive(true);
			break;
		case 4:
			tierHighLight[4].SetActive(true);
			break;
		}
		LoadLeagueMemberList();
		InitHighlightData();
	}

	/// <summary>
	/// Uses the higher of the stored maximum and the current league_type, and value n keeps the
	/// first n tiers opaque and fades the rest. For example, 2 keeps bronze and silver full and
	/// fades gold and sapphire, while 0 fades all four. Values outside 0 to 4 change nothing.
	/// </summary>
	public void CheckMyMaxLeague()
	{
		switch (Mathf.Max(Singleton<NetworkManager>.Instance.myMaxLeagueType, Singleton<NetworkManager>.Instance.userInfo.league_type))
		{
		case 0:
			AlphaValueSetting(bronzeTierImage, bronzeText, true);
			AlphaValueSetting(silverTierImage, silverText, true);
			AlphaValueSetting(goldTierImage, goldText, true);
			AlphaValueSetting(SaphireTierImage, SaphireText, true);
			break;
		case 1:
			AlphaValueSetting(bronzeTierImage, bronzeText);
			AlphaValueSetting(silverTierImage, silverText, true);
			AlphaValueSetting(goldTierImage, goldText, true);
			AlphaValueSetting(SaphireTierImage, SaphireText, true);
			break;
		case 2:
			AlphaValueSetting(bronzeTierImage, bronzeText);
			AlphaValueSetting(silverTierImage, silverText);
			AlphaValueSetting(goldTierImage, goldText, true);
			AlphaValueSetting(SaphireTierImage, SaphireText, true);
			break;
		case 3:
			AlphaValueSetting(bronzeTierImage, bronzeText);
			AlphaValueSetting(silverTierImage, silverText);
			AlphaValueSetting(goldTierImage, goldText);
			AlphaValueSetting(SaphireTierImage, SaphireText, true);
			break;
		case 4:
			AlphaValueSetting(bronzeTierImage, bronzeText);
			AlphaValueSetting(silverTierImage, silverText);
			AlphaValueSetting(goldTierImage, goldText);
			AlphaValueSetting(SaphireTierImage, SaphireText);
			break;
		}
	}

	/// <summary>
	/// Only element 2 of the image array is changed. When faded, the text alpha is 0.067 and the
	/// outline and image alpha are 0.255; otherwise all are 1, and RGB is kept throughout.
	/// </summary>
	public void AlphaValueSetting(Image[] tierImage, Transform tierText, bool fade = false)
	{
		if (fade)
		{
			tierImage[2].color = new Color(1f, 1f, 1f, 0.255f);
			Text component = tierText.GetComponent<Text>();
			BetterOutline component2 = tierText.GetComponent<BetterOutline>();
			component.color = new Color(component.color.r, component.color.g, component.color.b, 0.067f);
			component2.effectColor = new Color(component2.effectColor.r, component2.effectColor.g, component2.effectColor.b, 0.255f);
		}
		else
		{
			tierImage[2].color = new Color(1f, 1f, 1f, 1f);
			tierText.GetComponent<Text>().color = new Color(tierText.GetComponent<Text>().color.r, tierText.GetComponent<Text>().color.g, tierText.GetComponent<Text>().color.b, 1f);
			tierText.GetComponent<BetterOutline>().effectColor = new Color(tierText.GetComponent<BetterOutline>().effectColor.r, tierText.GetComponent<BetterOutline>().effectColor.g, tierText.GetComponent<BetterOutline>().effectColor.b, 1f);
		}
	}

	/// <summary>
	/// top is enabled when rank + 6 &lt;= count, and bottom when rank - 6 &gt; 0. For example, rank
	/// 3 of 30 enables only top, and rank 15 enables both.
	/// </summary>
	public void InitHighlightData()
	{
		rank = Singleton<NetworkManager>.Instance.userInfo.leagueRank;
		bottomValue = (float)(Singleton<NetworkManager>.Instance.leagueMemberList.Count - showingItemCount) * height;
		top = false;
		bottom = false;
		if (rank + topBottomFlagNum <= Singleton<NetworkManager>.Instance.leagueMemberList.Count)
		{
			top = true;
		}
		if (rank - topBottomFlagNum > 0)
		{
			bottom = true;
		}
	}

	public void UserRankHighlight()
	{
		if (!ScrollViewContent.gameObject.activeInHierarchy)
		{
			return;
		}
		// Top case: the row offset rank * 93.4 falls below the content y plus 25. Rank 5 gives
		// 467, so UserRank is shown at the top once content y exceeds 442.
		if (top && (float)rank * height < ScrollViewContent.GetComponent<RectTransform>().localPosition.y + 25f)
		{
			if (!topPosition)
			{
				topPosition = true;
				bottomPosition = false;
				UserRank.localPosition = new Vector2(userRankPosition.x, userRankPosition.y + 562f);
			}
			UserRank.gameObject.SetActive(true);
		}
		else if (bottom && bottomValue - (float)(Singleton<NetworkManager>.Instance.leagueMemberList.Count - (rank - 1)) * height > ScrollViewContent.GetComponent<RectTransform>().localPosition.y - 25f)
		{
			if (!bottomPosition)
			{
				bottomPosition = true;
				topPosition = false;
				UserRank.localPosition = userRankPosition;
			}
			UserRank.gameObject.SetActive(true);
		}
		else if (UserRank.gameObject.activeInHierarchy)
		{
			UserRank.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Moves the player's entry up past each directly preceding member whose honor_point is at or
	/// below league_honor_point, then renumbers leagueRank from 1 to n. It relies on the player
	/// sitting at index leagueRank - 1. For example, at rank 5 with points beating ranks 4 and 3
	/// but not 2, the loop stops at index 1, the entry is reinserted at index 2, and the rank
	/// becomes 3.
	/// </summary>
	public void RiseRankCheck()
	{
		riseHighlight = false;
		int num = Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1;
		int num2 = 0;
		int num3 = num - 1;
		while (num3 >= 0 && num3 >= 0 && num3 < Singleton<NetworkManager>.Instance.leagueMemberList.Count && Singleton<NetworkManager>.Instance.userInfo.league_honor_point >= Singleton<NetworkManager>.Instance.leagueMemberList[num3].honor_point)
		{
			num2++;
			num3--;
		}
		if (num2 > 0)
		{
			UserInfo item = Singleton<NetworkManager>.Instance.leagueMemberList[num];
			Singleton<NetworkManager>.Instance.leagueMemberList.RemoveAt(num);
			Singleton<NetworkManager>.Instance.leagueMemberList.Insert(num3 + 1, item);
			Singleton<NetworkManager>.Instance.userInfo.leagueRank = num3 + 2;
			for (int i = 0; i < Singleton<NetworkManager>.Instance.leagueMemberList.Count; i++)
			{
				Singleton<NetworkManager>.Instance.leagueMemberList[i].leagueRank = i + 1;
			}
		}
	}
}
