/*
 * Drives the in-game bottom item bar, whose slots 1 to 4 stand for item ids 2 to 5, plus the
 * pause, skip and obstacle tutorial buttons. BotUIInit fills each slot's count, add marker and
 * level lock from the user's item list and the item catalog in NetworkManager. InitFreeCheck marks
 * the slot being taught, and SetDepth and InitDepth reorder the slots. UseItem sends a slot tap to
 * the tutorial step, the item-use popup or the item shop, setting per-item GlobalDataManager flags
 * and GameGlobalData.isUseInGameItem, which block a second use. Most taps pass one gate: no turn
 * check, no item in use, the timeline at ReadyInput and no drop started.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : Singleton<UIManager>
{
	public GameObject object1;

	public GameObject Item1CntObject;

	public GameObject Item2CntObject;

	public GameObject Item3CntObject;

	public GameObject Item4CntObject;

	public GameObject Item1AddObject;

	public GameObject Item2AddObject;

	public GameObject Item3AddObject;

	public GameObject Item4AddObject;

	public Text Item1Text;

	public Text Item2Text;

	public Text Item3Text;

	public Text Item4Text;

	public RectTransform Item1Rect;

	public RectTransform Item2Rect;

	public RectTransform Item3Rect;

	public RectTransform Item4Rect;

	public GameObject FreeItem1Object;

	public GameObject FreeItem2Object;

	public GameObject FreeItem3Object;

	public GameObject FreeItem4Object;

	public Transform punchGunPos;

	public Transform sandShovelPos;

	public Transform crossDartPos;

	public Transform netGunPos;

	public GameObject SkipObject;

	public RectTransform BotUIRect;

	public bool isSkip;

	/// <summary>
	/// Indexes 0 to 3 hold slots 1 to 4, that is item ids 2 to 5; BotUIInit indexes up to 3 in each
	/// of these arrays.
	/// </summary>
	public Button[] ItemButton;

	public GameObject[] UnlockObject;

	public GameObject[] UnlockImageObject;

	public GameObject[] ItemObject;

	public Text[] unlockText;

	/// <summary>
	/// TutorialPlayPopup shows this after a first obstacle tutorial and hides it 1.9 seconds later.
	/// </summary>
	public GameObject TutoButtonAin;

	public bool isShowAni;

	protected UIManager()
	{
	}

	/// <summary>
	/// Brings the slot for item id idx to the end of its sibling list so it draws above the others.
	/// Ids outside 2 to 5 change nothing.
	/// </summary>
	public void SetDepth(int idx)
	{
		switch (idx)
		{
		case 2:
			Item1Rect.SetAsLastSibling();
			break;
		case 3:
			Item2Rect.SetAsLastSibling();
			break;
		case 4:
			Item3Rect.SetAsLastSibling();
			break;
		case 5:
			Item4Rect.SetAsLastSibling();
			break;
		}
	}

	/// <summary>
	/// Each call moves a rect to the front of the sibling list, so going from 4 down to 1 gives
	/// [4], then [3,4], [2,3,4] and finally [1,2,3,4]. This undoes any SetDepth.
	/// </summary>
	public void InitDepth()
	{
		Item4Rect.SetAsFirstSibling();
		Item3Rect.SetAsFirstSibling();
		Item2Rect.SetAsFirstSibling();
		Item1Rect.SetAsFirstSibling();
	}

	/// <summary>
	/// Shows a free marker only in tutorial mode and only when the user owns an item whose iid
	/// equals itemTutoIndex. For example, itemTutoIndex 3 with an owned iid 3 shows
	/// FreeItem2Object.
	/// </summary>
	public void InitFreeCheck()
	{
		FreeItem1Object.SetActive(false);
		FreeItem2Object.SetActive(false);
		FreeItem3Object.SetActive(false);
		FreeItem4Object.SetActive(false);
		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			if (!GameGlobalData.isTutorial || Singleton<TutorialManager>.Instance.itemTutoIndex != Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid)
			{
				continue;
			}
			if (Singleton<TutorialManager>.Instance.itemTutoIndex == 2)
			{
				FreeItem1Object.SetActive(true);
			}
			else if (Singleton<TutorialManager>.Instance.itemTutoIndex == 3)
			{
				FreeItem2Object.SetActive(true);
			}
			else if (Singleton<TutorialManager>.Instance.itemTutoIndex == 4)
			{
				FreeItem3Object.SetActive(true);
			}
			else if (Singleton<TutorialManager>.Instance.itemTutoIndex == 5)
			{
				FreeItem4Object.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Gives ItemShopPopup the world positions of the four item anchors, and resets the punch gun
	/// pose, the skip button and isSkip.
	/// </summary>
	public void InitPositions()
	{
		PopupSingleton<ItemShopPopup>.Instance.punchGunPos = punchGunPos.position;
		PopupSingleton<ItemShopPopup>.Instance.sandShovelPos = sandShovelPos.position;
		PopupSingleton<ItemShopPopup>.Instance.crossDartPos = crossDartPos.position;
		PopupSingleton<ItemShopPopup>.Instance.netGunPos = netGunPos.position;
		StopPunchGunAnimation();
		SkipObject.SetActive(false);
		isSkip = false;
	}

	/// <summary>
	/// The first pass shows each owned item's count when it is above zero, or its add marker
	/// otherwise. Slots with no list entry keep their earlier state.
	/// </summary>
	public void BotUIInit()
	{
		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 2)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
				{
					Item1CntObject.SetActive(true);
					Item1AddObject.SetActive(false);
					Item1Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
				}
				else
				{
					Item1CntObject.SetActive(false);
					Item1AddObject.SetActive(true);
				}
			}
			else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 3)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
				{
					Item2CntObject.SetActive(true);
					Item2AddObject.SetActive(false);
					Item2Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
				}
				else
				{
					Item2CntObject.SetActive(false);
					Item2AddObject.SetActive(true);
				}
			}
			else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 4)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
				{
					Item3CntObject.SetActive(true);
					Item3AddObject.SetActive(false);
					Item3Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
				}
				else
				{
					Item3CntObject.SetActive(false);
					Item3AddObject.SetActive(true);
				}
			}
			else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 5)
			{
				if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
				{
					Item4CntObject.SetActive(true);
					Item4AddObject.SetActive(false);
					Item4Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
				}
				else
				{
					Item4CntObject.SetActive(false);
					Item4AddObject.SetActive(true);
				}
			}
		}
		// Only items whose unlock_level is above the user's game_level are locked, and only if the
		// user has a list entry for them.
		for (int j = 0; j < Singleton<NetworkManager>.Instance.itemList.Count; j++)
		{
			int unlockLevel = Singleton<NetworkManager>.Instance.itemList[j].unlock_level;
			if (Singleton<NetworkManager>.Instance.userInfo.game_level >= unlockLevel)
			{
				continue;
			}
			MyItem_Json myItem_Json = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find((MyItem_Json item) => item.iid == Singleton<NetworkManager>.Instance.itemList[j].iid);
			if (myItem_Json == null)
			{
				continue;
			}
			if (Singleton<NetworkManager>.Instance.itemList[j].iid == 2)
			{
				ItemObject[0].SetActive(false);
				UnlockImageObject[0].SetActive(true);
				UnlockObject[0].SetActive(true);
				unlockText[0].text = "Lv " + unlockLevel;
				Item1CntObject.SetActive(false);
				Item1AddObject.SetActive(false);
				// A locked slot shows the count minus 3, and only when the count is above 3.
				// item_cnt 5 shows 2, while item_cnt 3 shows no count.
				if (myItem_Json.item_cnt > 3)
				{
					Item1CntObject.SetActive(true);
					Item1Text.text = (myItem_Json.item_cnt - 3).ToString();
				}
				// Turning off the Button component stops taps while the locked slot stays visible.
				ItemButton[0].enabled = false;
			}
			else if (Singleton<NetworkManager>.Instance.itemList[j].iid == 3)
			{
				ItemObject[1].SetActive(false);
				UnlockImageObject[1].SetActive(true);
				UnlockObject[1].SetActive(true);
				unlockText[1].text = "Lv " + unlockLevel;
				Item2CntObject.SetActive(false);
				Item2AddObject.SetActive(false);
				if (myItem_Json.item_cnt > 3)
				{
					Item2CntObject.SetActive(true);
					Item2Text.text = (myItem_Json.item_cnt - 3).ToString();
				}
				ItemButton[1].enabled = false;
			}
			else if (Singleton<NetworkManager>.Instance.itemList[j].iid == 4)
			{
				ItemObject[2].SetActive(false);
				UnlockImageObject[2].SetActive(true);
				UnlockObject[2].SetActive(true);
				unlockText[2].text = "Lv " + unlockLevel;
				Item3CntObject.SetActive(false);
				Item3AddObject.SetActive(false);
				if (myItem_Json.item_cnt > 3)
				{
					Item3CntObject.SetActive(true);
					Item3Text.text = (myItem_Json.item_cnt - 3).ToString();
				}
				ItemButton[2].enabled = false;
			}
			else if (Singleton<NetworkManager>.Instance.itemList[j].iid == 5)
			{
				ItemObject[3].SetActive(false);
				UnlockImageObject[3].SetActive(true);
				UnlockObject[3].SetActive(true);
				unlockText[3].text = "Lv " + unlockLevel;
				Item4CntObject.SetActive(false);
				Item4AddObject.SetActive(false);
				if (myItem_Json.item_cnt > 3)
				{
					Item4CntObject.SetActive(true);
					Item4Text.text = (myItem_Json.item_cnt - 3).ToString();
				}
				ItemButton[3].enabled = false;
			}
		}
	}

	/// <summary>
	/// Slot taps pass item ids 2 to 5; any other value returns right after the click sound.
	/// </summary>
	public void UseItem(int idx)
	{
		if (!GameGlobalData.isCheckingTurn && !GameGlobalData.isUseInGameItem && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !GameGlobalData.isDropStart)
		{
			AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
			// A running punch gun animation is stopped by a tap on any item, not only id 2.
			if (isShowAni)
			{
				StopPunchGunAnimation();
				isShowAni = false;
			}
			if (idx == 2)
			{
				for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid != 2)
					{
						continue;
					}
					// In tutorial mode only the taught item responds. It advances the tutorial and
					// sets the same flags as a real use, but never opens the popup or the shop;
					// other items do nothing.
					if (GameGlobalData.isTutorial)
					{
						if (Singleton<TutorialManager>.Instance.itemTutoIndex == Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid)
						{
							Singleton<TutorialManager>.Instance.CLoseNextStep();
							Singleton<GlobalDataManager>.Instance.isPunchGunButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
					{
						// isPunchGunButton stays set after a use starts, so repeat taps do not
						// reopen the use popup.
						if (!Singleton<GlobalDataManager>.Instance.isPunchGunButton)
						{
							Singleton<HintManager>.Instance.StopHint();
							Singleton<GameManager>.Instance.SetItemUse(true, 2);
							Singleton<ItemUsePopup>.Instance.ShowPopup(idx);
							Singleton<GlobalDataManager>.Instance.isPunchGunButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else
					{
						// With a count of zero or less, the shop opens on this item instead.
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 2;
						PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
					}
				}
			}
			else if (idx == 3)
			{
				// Same flow as id 2, with isSapButton as the per-item flag.
				for (int j = 0; j < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; j++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].iid != 3)
					{
						continue;
					}
					if (GameGlobalData.isTutorial)
					{
						if (Singleton<TutorialManager>.Instance.itemTutoIndex == Singleton<NetworkManager>.Instance.userInfo.myItemList[j].iid)
						{
							Singleton<TutorialManager>.Instance.CLoseNextStep();
							Singleton<GlobalDataManager>.Instance.isSapButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[j].item_cnt > 0)
					{
						if (!Singleton<GlobalDataManager>.Instance.isSapButton)
						{
							Singleton<HintManager>.Instance.StopHint();
							Singleton<GameManager>.Instance.SetItemUse(true, 3);
							Singleton<ItemUsePopup>.Instance.ShowPopup(idx);
							Singleton<GlobalDataManager>.Instance.isSapButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else
					{
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 3;
						PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
					}
				}
			}
			else if (idx == 4)
			{
				// Same flow, with isDartButton.
				for (int k = 0; k < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; k++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[k].iid != 4)
					{
						continue;
					}
					if (GameGlobalData.isTutorial)
					{
						if (Singleton<TutorialManager>.Instance.itemTutoIndex == Singleton<NetworkManager>.Instance.userInfo.myItemList[k].iid)
						{
							Singleton<TutorialManager>.Instance.CLoseNextStep();
							Singleton<GlobalDataManager>.Instance.isDartButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[k].item_cnt > 0)
					{
						if (!Singleton<GlobalDataManager>.Instance.isDartButton)
						{
							Singleton<HintManager>.Instance.StopHint();
							Singleton<GameManager>.Instance.SetItemUse(true, 4);
							Singleton<ItemUsePopup>.Instance.ShowPopup(idx);
							Singleton<GlobalDataManager>.Instance.isDartButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else
					{
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 4;
						PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
					}
				}
			}
			else
			{
				if (idx != 5)
				{
					return;
				}
				// Same flow, with isNetButton.
				for (int l = 0; l < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; l++)
				{
					if (Singleton<NetworkManager>.Instance.userInfo.myItemList[l].iid != 5)
					{
						continue;
					}
					if (GameGlobalData.isTutorial)
					{
						if (Singleton<TutorialManager>.Instance.itemTutoIndex == Singleton<NetworkManager>.Instance.userInfo.myItemList[l].iid)
						{
							Singleton<TutorialManager>.Instance.CLoseNextStep();
							Singleton<GlobalDataManager>.Instance.isNetButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else if (Singleton<NetworkManager>.Instance.userInfo.myItemList[l].item_cnt > 0)
					{
						if (!Singleton<GlobalDataManager>.Instance.isNetButton)
						{
							Singleton<HintManager>.Instance.StopHint();
							Singleton<GameManager>.Instance.SetItemUse(true, 5);
							Singleton<ItemUsePopup>.Instance.ShowPopup(idx);
							Singleton<GlobalDataManager>.Instance.isNetButton = true;
							GameGlobalData.isUseInGameItem = true;
						}
					}
					else
					{
						PopupSingleton<ItemShopPopup>.Instance.CurrentItem = 5;
						PopupSingleton<ItemShopPopup>.Instance.ShowPopup();
					}
				}
			}
		}
	}

	public void PauseButton()
	{
		// Any map tool data bypasses the gate and loads the map tool scene instead of pausing.
		if (GameGlobalData.mapToolData != string.Empty)
		{
			SceneManager.LoadScene("MapToolScene3");
		}
		else if (!GameGlobalData.isCheckingTurn && !GameGlobalData.isUseInGameItem && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput && !GameGlobalData.isDropStart)
		{
			// The first pause sets isCheat and shows devObject; later pauses skip this while
			// isCheat stays set.
			if (!GameGlobalData.isCheat)
			{
				GameGlobalData.isCheat = true;
				Singleton<GamePlay>.Instance.devObject.SetActive(true);
			}
			AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
			PopupSingleton<InGameOptionPopup>.Instance.ShowPopup();
		}
	}

	/// <summary>
	/// Resetting the pose before turning the Animator on makes each run start from the same rest
	/// pose. isShowAni lets UseItem stop it on the next tap.
	/// </summary>
	public void ShowPunchGunAnimation()
	{
		isShowAni = true;
		StopPunchGunAnimation();
		object1.GetComponent<Animator>().enabled = true;
	}

	/// <summary>
	/// Turning off the Animator leaves the object on whatever frame it reached, so the position and
	/// rotation are set back by hand.
	/// </summary>
	public void StopPunchGunAnimation()
	{
		object1.GetComponent<Animator>().enabled = false;
		object1.GetComponent<RectTransform>().anchoredPosition = new Vector2(168.8f, -17.2f);
		object1.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
	}

	/// <summary>
	/// Places the skip button at y -1500 and slides it to -595 over 1 second, while the bottom bar
	/// slides to -1500 in half a second. Nothing happens once skip has been used.
	/// </summary>
	public void ShowSkipButton()
	{
		if (!isSkip)
		{
			SkipObject.SetActive(true);
			SkipObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(SkipObject.GetComponent<RectTransform>().anchoredPosition.x, -1500f);
			SkipObject.GetComponent<RectTransform>().DOLocalMoveY(-595f, 1f);
			BotUIRect.DOLocalMoveY(-1500f, 0.5f);
		}
	}

	public void HideSkipButton()
	{
		SkipObject.SetActive(false);
	}

	/// <summary>
	/// Time.timeScale 5 runs scaled time, and tweens that follow it, five times faster. isSkip
	/// makes this once only until InitPositions clears it.
	/// </summary>
	public void ClickSkipButton()
	{
		if (!isSkip)
		{
			isSkip = true;
			Time.timeScale = 5f;
			SkipObject.SetActive(false);
		}
	}

	/// <summary>
	/// Uses UseItem's gate except for isDropStart. It reopens the popup with whatever tutoIDX it
	/// holds, with the Next button shown at once.
	/// </summary>
	public void ClickObstacleTutorialButton()
	{
		if (!GameGlobalData.isCheckingTurn && !GameGlobalData.isUseInGameItem && Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput)
		{
			Singleton<HintManager>.Instance.StopHint();
			PopupSingleton<TutorialPlayPopup>.Instance.isShowButton = true;
			PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
		}
	}
}
