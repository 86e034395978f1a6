/*
 * Shows a lobby popup that recommends one of three items, keyed by iid 8, 6 and 7, and lets the
 * player either use one they own or buy a single bundle with coins. ShowPopup blocks the lobby and
 * calls InitPopup, which chooses the item and fills the name, description, sprites, price and use
 * or buy button, and then tweens the popup in. The chosen iid is kept in currentItem, which
 * ItemUseButton, ItemBuyButton and OnItemBuySuccessed read to set the matching GameGlobalData use
 * flag or to send the purchase. Every close path ends in TweenCompClose, which hides the popup and
 * frees the blocker only when no other popup is queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyItemRecommedPopup : PopupSingleton<LobbyItemRecommedPopup>
{
	/// <summary>
	/// True while a show or close tween runs; it is set before each tween and cleared by TweenComp
	/// or TweenCompClose, so ShowPopup, Close, Close1 and ItemUseButton return early meanwhile.
	/// </summary>
	private bool isTween;

	public GameObject Switch;

	public GameObject Main;

	public Text itemName;

	public Text itemDescription;

	/// <summary>
	/// Indexed by the choice InitPopup makes: 0 for iid 8, 1 for iid 6 and 2 for iid 7, so it needs
	/// at least three sprites.
	/// </summary>
	public Sprite[] itemImage;

	public GameObject effect1;

	public GameObject effect2;

	public Image img1;

	public Image img2;

	public GameObject UseButtonObj;

	public GameObject BuyButtonObj;

	/// <summary>
	/// Start points for the earn effect, indexed by buyItemIndex - 1; buyItemIndex is 1 in every
	/// purchase this class sends, so the first entry is the one read.
	/// </summary>
	public Transform[] fromPositions;

	public Vector3 move3Pos;

	public Text coinText;

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Move_Name;

	[SerializeField]
	private string strID_UFO_Name;

	[SerializeField]
	private string strID_TURTLE_Name;

	/// <summary>
	/// Bundle tier used for the purchase; ItemBuyButton sets it to 1, which selects bundle_1_price
	/// and ItemShop[0].
	/// </summary>
	private int buyItemIndex = 1;

	/// <summary>
	/// iid of the recommended item (8, 6 or 7), or 0 once the popup has been closed, used or bought
	/// through.
	/// </summary>
	private int currentItem;

	/// <summary>
	/// Cleared when a purchase request is sent so that repeated Buy taps send no second request;
	/// only ShowPopup sets it back.
	/// </summary>
	private bool isItem = true;

	protected LobbyItemRecommedPopup()
	{
	}


	private void InitPopup()
	{
		GameGlobalData.recommed_retry_count = 0;
		int num = 0;
		List<int> list = new List<int>();
		// Collects choice indices for owned items with a positive count; UFO and turtle are left
		// out while their LifeManager buff is nonzero. A second list entry with the same iid adds
		// its index again and raises its odds.
		for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
		{
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 8 && Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
			{
				list.Add(0);
			}
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 6 && Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0 && Singleton<LifeManager>.Instance.isUFOBuff == 0)
			{
				list.Add(1);
			}
			if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 7 && Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0 && Singleton<LifeManager>.Instance.isTurtleBuff == 0)
			{
				list.Add(2);
			}
		}
		// flag means nothing usable was found, so the popup offers a purchase instead;
		// is_use_item_buy records that mode for the analytics events here and in Close.
		bool flag = false;
		if (list.Count > 0)
		{
			GameGlobalData.is_use_item_buy = true;
			Singleton<FacebookManager>.Instance.SendAppEventStartItem("Popup Impression", "NULL", "NULL", "NULL", "NULL", "NULL");
		}
		else
		{
			flag = true;
			GameGlobalData.is_use_item_buy = false;
			Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "Popup Impression", "NULL", "NULL", "NULL", "NULL");
		}
		if (flag)
		{
			BuyButtonObj.SetActive(true);
			UseButtonObj.SetActive(false);
			// With int bounds Random.Range excludes the maximum, so this yields 0, 1 or 2.
			num = UnityEngine.Random.Range(0, 3);
		}
		else
		{
			BuyButtonObj.SetActive(false);
			UseButtonObj.SetActive(true);
			// Picks uniformly among the collected indices; for example, list [0, 2] gives Range(0,
			// 2), so position 0 or 1 and num 0 or 2.
			num = list[UnityEngine.Random.Range(0, list.Count)];
		}
		Singleton<LocaleManager>.Instance.UpdateFont(itemDescription);
		if (num == 0)
		{
			Singleton<LocaleManager>.Instance.SetString(itemName, strID_Move_Name);
			itemDescription.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Item_Inducement_02"), itemName.text);
			img1.sprite = itemImage[0];
			img2.sprite = itemImage[0];
			currentItem = 8;
			// When the catalogue has no entry for this iid, the price falls back to a fixed text.
			if (Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json Item) => Item.iid == 8) != null)
			{
				coinText.text = Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json Item) => Item.iid == 8).bundle_1_price.ToString();
			}
			else
			{
				coinText.text = "15";
			}
		}
		else if (num == 1)
		{
			Singleton<LocaleManager>.Instance.SetString(itemName, strID_UFO_Name);
			itemDescription.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Item_Inducement_02"), itemName.text);
			img1.sprite = itemImage[1];
			img2.sprite = itemImage[1];
			currentItem = 6;
			if (Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json Item) => Item.iid == 6) != null)
			{
				coinText.text = Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json Item) => Item.iid == 6).bundle_1_price.ToString();
			}
			else
			{
				coinText.text = "20";
			}
		}
		else if (num == 2)
		{
			Singleton<LocaleManager>.Instance.SetString(itemName, strID_TURTLE_Name);
			itemDescription.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Item_Inducement_02"), itemName.text);
			img1.sprite = itemImage[2];
			img2.sprite = itemImage[2];
			currentItem = 7;
			if (Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json Item) => Item.iid == 7) != null)
			{
				coinText.text = Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json Item) => Item.iid == 7).bundle_1_price.ToString();
			}
			else
			{
				coinText.text = "20";
			}
		}
		// Started by name, so renaming ShowAnimmation breaks this call without a compile error.
		StartCoroutine("ShowAnimmation");
	}

	/// <summary>
	/// Shows effect1, plays the sound 0.3 s in, and after one second in total swaps it for effect2.
	/// </summary>
	private IEnumerator ShowAnimmation()
	{
		effect1.SetActive(true);
		effect2.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		AudioManager.PlayEffect(SoundCommon.NEW_ITEM, false);
		yield return new WaitForSeconds(0.7f);
		effect1.SetActive(false);
		effect2.SetActive(true);
		yield break;
	}

	public void ShowPopup()
	{
		if (this.isTween)
		{
			return;
		}
		this.isItem = true;
		POPUP_DEFINE.POPUP_STATE = 49;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		// InitPopup runs before the tween so the popup opens with its content already set.
		this.InitPopup();
		this.isTween = true;
		this.Switch.SetActive(true);
		base.GetComponent<PopupTween>().ShowPopup(new Action(this.TweenComp));
	}

	public void TweenComp()
	{
		this.isTween = false;
	}

	/// <summary>
	/// Close by the player: reports the click in the mode InitPopup recorded and clears currentItem
	/// before the close tween.
	/// </summary>
	public void Close()
	{
		if (this.isTween)
		{
			return;
		}
		if (GameGlobalData.is_use_item_buy)
		{
			Singleton<FacebookManager>.Instance.SendAppEventStartItem("Close Button Clicked", "NULL", "NULL", "NULL", "NULL", "NULL");
		}
		else
		{
			Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "Close Button Clicked", "NULL", "NULL", "NULL", "NULL");
		}
		this.currentItem = 0;
		this.isTween = true;
		base.GetComponent<PopupTween>().ClosePopup(new Action(this.TweenCompClose));
	}

	/// <summary>
	/// Close without analytics or clearing currentItem, used by the use and purchase paths, which
	/// clear currentItem themselves.
	/// </summary>
	public void Close1()
	{
		if (this.isTween)
		{
			return;
		}
		this.isTween = true;
		base.GetComponent<PopupTween>().ClosePopup(new Action(this.TweenCompClose));
	}

	public void TweenCompClose()
	{
		this.isTween = false;
		this.Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		// The blocker stays up while other popups remain queued.
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}

	public void ItemUseButton()
	{
		if (this.isTween)
		{
			return;
		}
		// All three flags are cleared first, so only the flag for the current item ends up true;
		// with currentItem 0 none is set.
		GameGlobalData.is_use_move_item = false;
		GameGlobalData.is_use_ufo_item = false;
		GameGlobalData.is_use_turtle_item = false;
		if (this.currentItem == 8)
		{
			GameGlobalData.is_use_move_item = true;
		}
		else if (this.currentItem == 6)
		{
			GameGlobalData.is_use_ufo_item = true;
		}
		else if (this.currentItem == 7)
		{
			GameGlobalData.is_use_turtle_item = true;
		}
		Singleton<FacebookManager>.Instance.SendAppEventStartItem("Use Button Clicked", "NULL", "NULL", "NULL", "NULL", "NULL");
		this.currentItem = 0;
		this.Close1();
	}

	public void ItemBuyButton()
	{
		if (!this.isItem)
		{
			return;
		}
		this.buyItemIndex = 1;
		for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; i++)
		{
			// Only the first bundle's price is compared with the player's coin balance.
			if (Singleton<NetworkManager>.Instance.itemList[i].iid == this.currentItem && this.buyItemIndex == 1 && Singleton<NetworkManager>.Instance.userInfo.coin < Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price)
			{
				// With too few coins this popup closes, more popups are queued and the coin shop
				// location is set, and the method returns without sending a purchase.
				this.Close1();
				POPUP_DEFINE.Add(0x31);
				GameGlobalData.CoinShopLocation = 1;
				POPUP_DEFINE.Add(3);
				Singleton<NetworkManager>.Instance.CheckStarterPack(1);
				return;
			}
		}
		Singleton<FacebookManager>.Instance.SendAppEventStartItem("NULL", "Buy Button Clicked", "NULL", "NULL", "NULL", "NULL");
		this.isItem = false;
		Singleton<NetworkManager>.Instance.ItemBuy(this.currentItem, this.buyItemIndex, "recommended");
	}

	/// <summary>
	/// Purchase callback: plays the earn effect for the bought item, sets its use flag the way
	/// ItemUseButton does, and closes.
	/// </summary>
	public void OnItemBuySuccessed()
	{
		Goods.Type type = Goods.Type.NONE;
		Vector3 position = base.transform.position;
		switch (this.currentItem)
		{
		case 6:
			type = Goods.Type.UFO;
			position = this.move3Pos;
			break;
		case 7:
			type = Goods.Type.TURTLE;
			position = this.move3Pos;
			break;
		case 8:
			type = Goods.Type.MOVE_3;
			position = this.move3Pos;
			break;
		}
		// currentItem 0 leaves type NONE and skips the effect; buyItemIndex 1 reads ItemShop[0]
		// and fromPositions[0].
		if (type != Goods.Type.NONE && this.buyItemIndex != -1)
		{
			Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(base.transform, type, Singleton<LocalDataManager>.Instance.var.ItemShop[this.buyItemIndex - 1].count, Singleton<LocalDataManager>.Instance.var.ItemShopScaleLobby, this.fromPositions[this.buyItemIndex - 1].position, position, Singleton<LocalDataManager>.Instance.var.ItemShop[this.buyItemIndex - 1].time, GameConstant.EARN_GOODS_MOVE_AROUND_SPEED, Singleton<LocalDataManager>.Instance.var.ItemShopMoveSpeed);
		}
		GameGlobalData.is_use_move_item = false;
		GameGlobalData.is_use_ufo_item = false;
		GameGlobalData.is_use_turtle_item = false;
		if (this.currentItem == 8)
		{
			GameGlobalData.is_use_move_item = true;
		}
		else if (this.currentItem == 6)
		{
			GameGlobalData.is_use_ufo_item = true;
		}
		else if (this.currentItem == 7)
		{
			GameGlobalData.is_use_turtle_item = true;
		}
		this.currentItem = 0;
		this.Close1();
	}
}
