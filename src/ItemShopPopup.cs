/*
 * Shows the in-game shop for one item at a time, chosen by CurrentItem, with three coin bundles.
 * Prices, counts and sale rates for the bundles come from the matching entry in NetworkManager's
 * itemList. ShowPopup rebuilds the view through InitPopup and plays the open tween. BuyItem either
 * sends a purchase through NetworkManager.ItemBuy or, when offline or short of coins, closes and
 * adds other popup numbers to POPUP_DEFINE. OnItemBuySuccessed plays a flying-goods effect for the
 * bought bundle and closes, while OnItemBuyFailed acts only when offline. isTween blocks show,
 * close and buy during a tween, and isItem blocks a second purchase until the close completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class ItemShopPopup : PopupSingleton<ItemShopPopup>
{
	public GameObject Switch;
	public GameObject Main;
	/// <summary>
	/// True from the start of an open or close tween until its completion callback runs; ShowPopup,
	/// Close and BuyItem return early while it is set.
	/// </summary>
	public bool isTween = false;

	/// <summary>
	/// Bundle number (1 to 3) of the last purchase attempt, or -1 when none. OnItemBuySuccessed
	/// subtracts one to index ItemShop and fromPositions.
	/// </summary>
	private int buyItemIndex = -1;

	public Text ItemNameText;
	/// <summary>
	/// Indexed by InitPopup as follows: item id 2 uses 0, 3 uses 1, 4 uses 2, 5 uses 3, 8 uses 4, 6
	/// uses 5, 7 uses 6 and 15 uses 7, so at least eight sprites are needed.
	/// </summary>
	public Sprite[] ItemImage;
	public Text Item1CoinText;
	public Text Item2CoinText;
	public Text Item3CoinText;

	public Text Item1CntText;
	public Text Item2CntText;
	public Text Item3CntText;

	public Text Item2SaleText;
	public Text Item3SaleText;

	public Image Item1Image;
	public Image Item2Image;
	public Image Item3Image;

	public GameObject itemObj1;
	public GameObject itemObj2;
	public GameObject itemObj3;
	public GameObject itemObj4;
	public GameObject itemObj5;
	public GameObject itemObj6;
	public GameObject itemObj7;
	public GameObject itemObj8;

	/// <summary>
	/// Item id read by InitPopup's branches, by the itemList lookups and by OnItemBuySuccessed. The
	/// handled ids are 2 to 8 and 15, and the value has to be set before ShowPopup runs.
	/// </summary>
	public int CurrentItem;

	/// <summary>
	/// Purchase gate. It is cleared when ItemBuy is sent and set again only in TweenCompClose, so
	/// BuyItem ignores further presses until the popup has finished closing.
	/// </summary>
	private bool isItem = true;
	//-----------EarnItems-----
	[Header("EarnItems")]
	public Transform[] fromPositions;
	/// <summary>
	/// Landing points for the earn effect, one per item type, picked by CurrentItem in
	/// OnItemBuySuccessed. The fromPositions array above supplies start points per bundle, indexed
	/// by buyItemIndex - 1, so it needs at least three entries.
	/// </summary>
	[HideInInspector]
	public Vector3 move3Pos;
	[HideInInspector]
	public Vector3 ufoPos;
	[HideInInspector]
	public Vector3 turtlePos;
	[HideInInspector]
	public Vector3 punchGunPos;
	[HideInInspector]
	public Vector3 sandShovelPos;
	[HideInInspector]
	public Vector3 crossDartPos;
	[HideInInspector]
	public Vector3 netGunPos;
	[HideInInspector]
	public Vector3 scissorsGunPos;
	//----------STRING ID--------
	[Header("STRING_ID")]

	[SerializeField]
	string strID_Move_Name = null;
	[SerializeField]
	string strID_UFO_Name = null;
	[SerializeField]
	string strID_TURTLE_Name = null;
	[SerializeField]
	string strID_PUNCH_Name = null;
	[SerializeField]
	string strID_SHOVEL_Name = null;
	[SerializeField]
	string strID_DART_Name = null;
	[SerializeField]
	string strID_NETGUN_Name = null;
	[SerializeField]
	string strID_SCISSORS_Name = null;
	//---------------------------
	public GameObject InGameTutoObject;
	/// <summary>
	/// Needs at least five entries. InitPopup hides indices 0 to 4 and shows one of them for ids 2,
	/// 3, 4, 5 and 15; ids 6, 7 and 8 show no tutorial object.
	/// </summary>
	public GameObject[] InGameTutoObjects;

	protected ItemShopPopup()
	{
	}

	/// <summary>
	/// Resets the view for CurrentItem. It clears buyItemIndex, hides all eight item objects and
	/// every tutorial object, then turns on only the ones for the current id. An id outside the
	/// handled set leaves everything hidden and the texts unchanged.
	/// </summary>
	void InitPopup()
	{
		buyItemIndex = -1;

		itemObj1.SetActive(false);
		itemObj2.SetActive(false);
		itemObj3.SetActive(false);
		itemObj4.SetActive(false);
		itemObj5.SetActive(false);
		itemObj6.SetActive(false);
		itemObj7.SetActive(false);
		itemObj8.SetActive(false);

		InGameTutoObject.SetActive(false);
		InGameTutoObjects[0].SetActive(false);
		InGameTutoObjects[1].SetActive(false);
		InGameTutoObjects[2].SetActive(false);
		InGameTutoObjects[3].SetActive(false);
		InGameTutoObjects[4].SetActive(false);

		if(CurrentItem == 2)
		{
			LocaleManager.Instance.SetString(ItemNameText, strID_PUNCH_Name);
			Item1Image.sprite = ItemImage[0];
			Item2Image.sprite = ItemImage[0];
			Item3Image.sprite = ItemImage[0];
			itemObj1.SetActive(true);
			// SetNativeSize sizes each Image to its new sprite. The UFO (6) and turtle (7)
			// branches leave the sizes as they were.
			Item1Image.SetNativeSize();
			Item2Image.SetNativeSize();
			Item3Image.SetNativeSize();

			// Copies the prices, counts and sale rates of the entry whose iid matches. The loop
			// does not stop at a match, so with duplicate ids the last entry wins; with no match
			// the texts keep their previous values. For example, bundle_2_cnt 5 and
			// bundle_2_sale_rate 10 show as "X 5" and "10%".
			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					// Only bundles 2 and 3 have a sale label.
					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";

				}
			}
			InGameTutoObject.SetActive(true);
			InGameTutoObjects[0].SetActive(true);
		}
		else if(CurrentItem == 3)
		{
			LocaleManager.Instance.SetString(ItemNameText, strID_SHOVEL_Name);
			Item1Image.sprite = ItemImage[1];
			Item2Image.sprite = ItemImage[1];
			Item3Image.sprite = ItemImage[1];
			itemObj2.SetActive(true);
			Item1Image.SetNativeSize();
			Item2Image.SetNativeSize();
			Item3Image.SetNativeSize();

			InGameTutoObject.SetActive(true);
			InGameTutoObjects[1].SetActive(true);

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";

				}
			}
		}
		else if(CurrentItem == 4)
		{			
			LocaleManager.Instance.SetString(ItemNameText, strID_DART_Name);
			Item1Image.sprite = ItemImage[2];
			Item2Image.sprite = ItemImage[2];
			Item3Image.sprite = ItemImage[2];
			itemObj3.SetActive(true);
			Item1Image.SetNativeSize();
			Item2Image.SetNativeSize();
			Item3Image.SetNativeSize();

			InGameTutoObject.SetActive(true);
			InGameTutoObjects[2].SetActive(true);

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";
				}
			}
		}
		else if(CurrentItem == 5)
		{
			LocaleManager.Instance.SetString(ItemNameText, strID_NETGUN_Name);
			Item1Image.sprite = ItemImage[3];
			Item2Image.sprite = ItemImage[3];
			Item3Image.sprite = ItemImage[3];
			itemObj4.SetActive(true);
			Item1Image.SetNativeSize();
			Item2Image.SetNativeSize();
			Item3Image.SetNativeSize();

			InGameTutoObject.SetActive(true);
			InGameTutoObjects[3].SetActive(true);

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";
				}
			}
		}
		else if(CurrentItem == 8)
		{
			// Id 8 shows itemObj5 and ItemImage[4] and, unlike ids 2 to 5 and 15, no tutorial
			// object.
			LocaleManager.Instance.SetString(ItemNameText, strID_Move_Name);
			Item1Image.sprite = ItemImage[4];
			Item2Image.sprite = ItemImage[4];
			Item3Image.sprite = ItemImage[4];
			itemObj5.SetActive(true);
			Item1Image.SetNativeSize();
			Item2Image.SetNativeSize();
			Item3Image.SetNativeSize();

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";
				}
			}
		}
		else if(CurrentItem == 6)
		{
			// Ids 6 and 7 turn on no tutorial object and do not call SetNativeSize.
			LocaleManager.Instance.SetString(ItemNameText, strID_UFO_Name);
			Item1Image.sprite = ItemImage[5];
			Item2Image.sprite = ItemImage[5];
			Item3Image.sprite = ItemImage[5];
			itemObj6.SetActive(true);

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";
				}
			}
		}
		else if(CurrentItem == 7)
		{
			LocaleManager.Instance.SetString(ItemNameText, strID_TURTLE_Name);
			Item1Image.sprite = ItemImage[6];
			Item2Image.sprite = ItemImage[6];
			Item3Image.sprite = ItemImage[6];
			itemObj7.SetActive(true);

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";
				}
			}
		}
		else if(CurrentItem == 15)
		{
			LocaleManager.Instance.SetString(ItemNameText, strID_SCISSORS_Name);
			Item1Image.sprite = ItemImage[7];
			Item2Image.sprite = ItemImage[7];
			Item3Image.sprite = ItemImage[7];
			itemObj8.SetActive(true);
			Item1Image.SetNativeSize();
			Item2Image.SetNativeSize();
			Item3Image.SetNativeSize();

			InGameTutoObject.SetActive(true);
			InGameTutoObjects[4].SetActive(true);

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					Item1CoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
					Item2CoinText.text = NetworkManager.Instance.itemList[i].bundle_2_price.ToString();
					Item3CoinText.text = NetworkManager.Instance.itemList[i].bundle_3_price.ToString();

					Item1CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_1_cnt.ToString();
					Item2CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_2_cnt.ToString();
					Item3CntText.text = "X "+NetworkManager.Instance.itemList[i].bundle_3_cnt.ToString();

					Item2SaleText.text = NetworkManager.Instance.itemList[i].bundle_2_sale_rate.ToString()+"%";
					Item3SaleText.text = NetworkManager.Instance.itemList[i].bundle_3_sale_rate.ToString()+"%";
				}
			}
		}
	}

	/// <summary>
	/// Opens the popup; the early return keeps a call during a tween from restarting it.
	/// POPUP_STATE 18 is the same number BuyItem adds back to POPUP_DEFINE. InitPopup runs before
	/// the tween so the content is filled in first. TweenComp is handed to PopupTween as the
	/// completion callback that clears isTween.
	/// </summary>
	public void ShowPopup()
	{
		if(isTween)
			return;

		GameManager.Instance.popUpBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 18;
		InitPopup();
		isTween = true;
		GameManager.Instance.CoinUI.SetActive(true);
		GameManager.Instance.LifeUI.SetActive(true);
		Switch.SetActive(true);

		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}
	public void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// Starts the close tween, and the state reset happens in TweenCompClose when PopupTween calls
	/// it back. A call during any tween, including the opening one, is ignored.
	/// </summary>
	public void Close()
	{
		if(isTween)
			return;

		isTween = true;

		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}
	/// <summary>
	/// Finishes closing: clears both gates, hides the view and the coin and life bars, and resets
	/// POPUP_STATE to 0. The shared blocker is hidden only when POPUP_DEFINE reports it is empty,
	/// so entries added after Close keep the blocker up.
	/// </summary>
	public void TweenCompClose()
	{
		isTween = false;
		isItem = true;
		Switch.SetActive(false);

		POPUP_DEFINE.POPUP_STATE = 0;

		GameManager.Instance.CoinUI.SetActive(false);
		GameManager.Instance.LifeUI.SetActive(false);
		if(POPUP_DEFINE.IsEmpty())
			GameManager.Instance.popUpBlocker.SetActive(false);
	}

	/// <summary>
	/// Handles a press on bundle idx (1 to 3). When offline it closes and adds 18 and 4 to
	/// POPUP_DEFINE. When online it records idx, checks the bundle price against the user's coins,
	/// and either sends ItemBuy or takes the coin shop path. For example, bundle_2_price 300 with
	/// 250 coins takes the coin shop path, while with 300 coins ItemBuy(CurrentItem, 2, "normal")
	/// is sent.
	/// </summary>
	public void BuyItem(int idx)
	{
		if(!isItem)
			return;
		if(isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		if(Application.internetReachability == NetworkReachability.NotReachable) 
		{
			Close();
			// Adds 18, the number ShowPopup uses for this popup, and 4 to POPUP_DEFINE after
			// starting the close.
			POPUP_DEFINE.Add(18);
			POPUP_DEFINE.Add(4);
		}
		else
		{
			// Stored before the coin check, so it stays set even when the purchase goes to the
			// coin shop path; InitPopup resets it on the next open.
			buyItemIndex = idx;

			int state;
			// state is only passed to CheckStarterPack: 4 for ids 6 to 8 and 5 for the others.
			if(CurrentItem >= 6 && CurrentItem <= 8)
				state = 4;
			else
				state = 5;

			for(int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
			{
				if(NetworkManager.Instance.itemList[i].iid == CurrentItem)
				{
					// -1 marks an idx outside 1 to 3. In that case the coin check is skipped and
					// execution falls through to ItemBuy.
					int cost = -1;
					if(idx == 1)
					{
						cost =NetworkManager.Instance.itemList[i].bundle_1_price;
					}
					else if(idx == 2)
					{
						cost =NetworkManager.Instance.itemList[i].bundle_2_price;
					}
					else if(idx == 3)
					{
						cost =NetworkManager.Instance.itemList[i].bundle_3_price;
					}

					if(cost >= 0)
					{
						// Not enough coins: closes this popup, re-adds 18, builds the event
						// payload and adds 3 to POPUP_DEFINE. It then calls CheckStarterPack with
						// state, and the return keeps ItemBuy from being sent.
						if(NetworkManager.Instance.userInfo.coin < cost)
						{
							Close();
							POPUP_DEFINE.Add(18);

							Dictionary<string, object> _eventPayload = new Dictionary<string, object>
							{
								{ "FROM_WHERE", "InGame Item Shop Popup" },
								{ "PLAYER_LEVEL", NetworkManager.Instance.userInfo.game_level },
								{ "LEVEL", GameGlobalData.NowPlayLevel },
								{ "CURRENT_COINS", NetworkManager.Instance.userInfo.coin },
								{ "CURRENT_LIVES", NetworkManager.Instance.userInfo.life },
								{ "TARGET_ITEM", CurrentItem },
								{ "TARGET_PRICE", cost },
							};

							// CoinShopLocation is 1 for ids 6 to 8 and 2 for the others, the same
							// split as state above.
							if(CurrentItem >= 6 && CurrentItem <= 8)
								GameGlobalData.CoinShopLocation = 1;
							else
								GameGlobalData.CoinShopLocation = 2;
							PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(_eventPayload);
							POPUP_DEFINE.Add(3);

							// The same dictionary instance is handed to both PackageCoinShop and
							// InGameStarterPackPopup.
							PopupSingleton<InGameStarterPackPopup>.Instance.setAppEventPayload(_eventPayload);
							NetworkManager.Instance.CheckStarterPack(state);
							return;
						}
					}
				}
			}

			// Reached when no entry matches, idx is out of range, or the coins suffice. isItem is
			// cleared before the request so repeated presses send no second ItemBuy before the
			// popup closes.
			isItem = false;
			NetworkManager.Instance.ItemBuy(CurrentItem, idx, "normal");

		}
	}

	/// <summary>
	/// Maps CurrentItem to a goods type and its landing point, defaulting to NONE and this popup's
	/// own position. The effect runs only for a known type after BuyItem has set buyItemIndex, and
	/// it uses that bundle's count and time from LocalDataManager. For example, buyItemIndex 3
	/// reads ItemShop[2] and starts at fromPositions[2].
	/// </summary>
	public void OnItemBuySuccessed()
	{
		Goods.Type type = Goods.Type.NONE;
		Vector3 targetPos = this.transform.position;

		switch(CurrentItem)
		{
		case 2:
			type = Goods.Type.PUNCH_GUN;
			targetPos = punchGunPos;
			break;
		case 3:
			type = Goods.Type.SAND_SHOVEL;
			targetPos = sandShovelPos;
			break;
		case 4:
			type = Goods.Type.CROSS_DART;
			targetPos = crossDartPos;
			break;
		case 5:
			type = Goods.Type.NET_GUN;
			targetPos = netGunPos;
			break;
		case 6:
			type = Goods.Type.UFO;
			targetPos = ufoPos;
			break;
		case 7:
			type = Goods.Type.TURTLE;
			targetPos = turtlePos;
			break;
		case 8:
			type = Goods.Type.MOVE_3;
			targetPos = move3Pos;
			break;
		case 15:
			type = Goods.Type.SCISSORS;
			targetPos = scissorsGunPos;
			break;
		}
		if(type != Goods.Type.NONE && buyItemIndex != -1)
		{
			GoodsEarnManager.Instance.ShowEarnEffect(
				this.transform, type, LocalDataManager.Instance.var.ItemShop[buyItemIndex-1].count, 
				LocalDataManager.Instance.var.ItemShopScaleInGame, fromPositions[buyItemIndex-1].position,
				targetPos,  LocalDataManager.Instance.var.ItemShop[buyItemIndex-1].time,
				GameConstant.EARN_GOODS_MOVE_AROUND_SPEED, LocalDataManager.Instance.var.ItemShopMoveSpeed);
		}
		// Close is ignored while a tween runs, in which case the popup stays open.
		Close();
	}

	/// <summary>
	/// Acts only when the device is offline, doing the same as BuyItem's offline path. Otherwise
	/// nothing changes here, so isItem stays false and BuyItem keeps returning early until the
	/// popup closes.
	/// </summary>
	public void OnItemBuyFailed()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable) 
		{
			Close();
			POPUP_DEFINE.Add(18);
			POPUP_DEFINE.Add(4);
		}
	}
}
