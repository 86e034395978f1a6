/*
 * Runs the world or friends ranking list as a recycled scroll view and keeps a pinned copy of the
 * player's own row at the bottom. Initialize stores the list and sub-state, then calls UpdateList.
 * UpdateList fills the bottom row and builds at most nine row objects, which the DynamicScrollRect
 * reuses through GetReplaceObject for every index. Each frame, Update hides the bottom row while
 * the player's row in the list sits high enough, and shows it otherwise.
 */
using System;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// 월드,  우정 탭에 쓰이는 스크롤뷰 리스트
public class ViewRankingTab : MonoBehaviour, IEventDynamicScrollRect
{
	public GameObject PrefabItemsFriendRanking;
	public DynamicScrollRect dynamicScrollRect;
	public float ItemSize;
	public float ItemSpacing;

	public ItemsAllRanking MyBottomRankingInfo;
	/// <summary>
	/// The built row currently showing the player, or null when there is none; UpdateList and
	/// GetReplaceObject keep it current as rows are recycled.
	/// </summary>
	private ItemsAllRanking myItemInScrollView;
	public RectTransform viewContent;

	private bool isInit;
	
	private List<RankingPopup.RankInfo> rankingList = new List<RankingPopup.RankInfo>();
	private List<GameObject> listObj = new List<GameObject>();
	private GameObject _toolTipTargetItem;

	private RankingPopup.SubState viewState;
	private int myRanking = 1;

	/// <summary>
	/// How far the in-list row must sit above the bottom row before the bottom row hides: a bottom
	/// row at y 100 and an own row at y 400 give 400 - 229 = 171 &gt;= 100, so the bottom row
	/// hides.
	/// </summary>
	public float showMyRankOffset = 229f;

	public void InitPosition()
	{
		viewContent.anchoredPosition = new Vector2(0, 0);
	}
	
	// world & friends
	public void Initialize(List<RankingPopup.RankInfo> list, RankingPopup.SubState state)
	{
		rankingList = list;
		viewState = state;
		// Kept hidden until Update decides whether the player's row is in view.
		MyBottomRankingInfo.gameObject.SetActive(false);
		UpdateList();
	}

	/// <summary>
	/// Only rows that are currently built are searched; the first row with this ca_uid is marked as
	/// sent.
	/// </summary>
	public void UpdateLifeButton(string ca_uid)
	{
		if (listObj != null)
		{
			for(int i=0; i<listObj.Count; i++)
			{
				if (listObj[i].GetComponent<ItemsAllRanking>().ca_uid == ca_uid)
				{
					listObj[i].GetComponent<ItemsAllRanking>().SetLifeSended();
					break;
				}
			}
		}
	}

	public void UpdateList()
	{
		dynamicScrollRect.RemoveAllListObjects();
		RankingPopup.RankInfo myRankInfo = null;
		for (int i = 0; i < rankingList.Count; ++i)
		{
			if (rankingList[i].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
			{
				myRanking = i + 1;
				// When the player is entry 101 of the world list, myRanking takes the popup's
				// stored world rank for the current sub-state instead.
				if ((PopupSingleton<RankingPopup>.Instance.currentMainState == RankingPopup.MainState.WORLD) && (myRanking == 101))
				{
					if (viewState == RankingPopup.SubState.LEVEL)
					{
						myRanking = PopupSingleton<RankingPopup>.Instance.myWorldRankLevel;
					}
					if (viewState == RankingPopup.SubState.GOLD)
					{
						myRanking = PopupSingleton<RankingPopup>.Instance.myWorldRankGold;
					}
					if (viewState == RankingPopup.SubState.CRYSTAL)
					{
						myRanking = PopupSingleton<RankingPopup>.Instance.myWorldRankCrystal;
					}
				}
				myRankInfo = rankingList[i];
				break;
			}
		}
		
		myItemInScrollView = null;
		// 마이랭킹
		if (myRankInfo != null)
		{
			MyBottomRankingInfo.SetItem(PopupSingleton<RankingPopup>.Instance.currentMainState, viewState, myRankInfo.rank, myRankInfo.fb_uid, myRankInfo.fname, myRankInfo.value,
									myRankInfo.life_remain_time, myRankInfo.ca_uid, myRankInfo.champPoint);
		}

		listObj = new List<GameObject>();
		
		// At most nine objects are created: 40 entries give 9 rows that are reused across 40
		// indexes.
		for (int i = 0; i < Mathf.Min(9, rankingList.Count); ++i)
		{
			var item = Instantiate(PrefabItemsFriendRanking);
			item.transform.SetParent(dynamicScrollRect.content.transform, false);
			item.GetComponent<ItemsAllRanking>().SetItem(PopupSingleton<RankingPopup>.Instance.currentMainState, viewState, rankingList[i].rank, rankingList[i].fb_uid, rankingList[i].fname, rankingList[i].value,
				rankingList[i].life_remain_time, rankingList[i].ca_uid, rankingList[i].champPoint);

			listObj.Add(item);
			
			if (myRankInfo != null && rankingList[i].ca_uid == myRankInfo.ca_uid)
			{
				myItemInScrollView = item.GetComponent<ItemsAllRanking>();
			}
		}
		
		dynamicScrollRect.Init(this, 0, listObj, 0, rankingList.Count, ItemSize, ItemSpacing, 1, 0, 0, ItemSize * 1.5f, false);
	}

	private void Update()
	{
		if (rankingList.Count > 0)
		{
			if (!myItemInScrollView)
			{
				// The bottom row is shown only when a local ca_uid is stored, meaning GetCAUID
				// does not return "none".
				if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
				{
					if (MyBottomRankingInfo.gameObject.activeSelf == false)
					{
						MyBottomRankingInfo.gameObject.SetActive(true);
					}
				}
			}
			else
			{
				if (myItemInScrollView.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
				{
					Vector3 trgPos = myItemInScrollView.transform.position;
					
					if (trgPos.y - showMyRankOffset >= MyBottomRankingInfo.transform.position.y)
					{
						if (MyBottomRankingInfo.gameObject.activeSelf == true)
						{
							MyBottomRankingInfo.gameObject.SetActive(false);
						}
					}
					else
					{
						if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
						{
							if (MyBottomRankingInfo.gameObject.activeSelf == false)
							{
								MyBottomRankingInfo.gameObject.SetActive(true);
							}
						}
					}
				}
				else
				{
					if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none")
					{
						if (MyBottomRankingInfo.gameObject.activeSelf == false)
						{
							MyBottomRankingInfo.gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}
	
	public GameObject GetReplaceObject(GameObject replaceObj, int index)
	{
		// A recycled row that was showing the player stops being tracked, and it is tracked again
		// if its new index is the player's.
		ItemsAllRanking item = replaceObj.GetComponent<ItemsAllRanking>();

		if (item.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
			myItemInScrollView = null;
		
		if (rankingList[index].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
		{
			myItemInScrollView = item;
		}

		item.SetItem(PopupSingleton<RankingPopup>.Instance.currentMainState, viewState, rankingList[index].rank, rankingList[index].fb_uid, rankingList[index].fname, rankingList[index].value,
					rankingList[index].life_remain_time, rankingList[index].ca_uid, rankingList[index].champPoint);
		return replaceObj;
	}
}
