/*
 * Runs the lobby item shop popup, which offers three bundles of one item that the caller chooses
 * through CurrentItem (iid 8, 6 or 7). ShowPopup lowers the lobby's top UI depth, blocks input and
 * calls InitPopup, which shows the matching item object and fills each bundle's price, count and
 * sale rate from the NetworkManager catalogue before the popup tweens in. BuyItem checks
 * connectivity and the coin balance for the chosen bundle, then either reroutes to the coin shop
 * or sends the purchase; OnItemBuySuccessed and OnItemBuyFailed handle the result. isTween and
 * isItem gate input, and TweenCompClose restores the UI depth, the blocker and isItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyItemShopPopup : PopupSingleton<LobbyItemShopPopup>
{
	public bool isTween;

	public GameObject Switch;

	public GameObject Main;

	public Text ItemNameText;

	public Sprite[] ItemImage;

	/// <summary>
	/// Set to 8, 6 or 7 before ShowPopup; any other value shows no item object and leaves the
	/// bundle texts unchanged.
	/// </summary>
	public int CurrentItem;

	public Text Item1CoinText;

	public Text Item2CoinText;

	public Text Item3CoinText;

	public Text Item1CntText;

	public Text Item2CntText;

	public Text Item3CntText;

	public Text Item2SaleText;

	public Text Item3SaleText;

	public GameObject itemObj5;

	public GameObject itemObj6;

	public GameObject itemObj7;

	/// <summary>
	/// Earn effect start points, one per bundle, indexed by buyItemIndex - 1.
	/// </summary>
	[Header("EarnItems")]
	public Transform[] fromPositions;

	/// <summary>
	/// Earn effect destinations for each item type; they are hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public Vector3 move3Pos;

	[HideInInspector]
	public Vector3 ufoPos;

	[HideInInspector]
	public Vector3 turtlePos;

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Move_Name;

	[SerializeField]
	private string strID_UFO_Name;

	[SerializeField]
	private string strID_TURTLE_Name;

	/// <summary>
	/// Bundle chosen by the last BuyItem call (1 to 3); InitPopup resets it to -1, which
	/// OnItemBuySuccessed treats as no effect.
	/// </summary>
	private int buyItemIndex = -1;

	/// <summary>
	/// Cleared once a purchase request is sent; TweenCompClose and ShowPopup set it back.
	/// </summary>
	private bool isItem = true;

	protected LobbyItemShopPopup()
	{
	}


	/// <summary>
	/// Resets the chosen bundle and hides all item objects so that only the one for CurrentItem is
	/// shown.
	/// </summary>
	private void InitPopup()
	{
		this.buyItemIndex = -1;
		this.itemObj5.SetActive(false);
		this.itemObj6.SetActive(false);
		this.itemObj7.SetActive(false);
		if (this.CurrentItem == 8)
		{
			Singleton<LocaleManager>.Instance.SetString(this.ItemNameText, this.strID_Move_Name);
			this.itemObj5.SetActive(true);
			// Fills all three bundle rows from the catalogue entry with the same iid; if several
			// entries match, the last one wins, and if none match, the texts keep their previous
			// values.
			for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; i++)
			{
				if (Singleton<NetworkManager>.Instance.itemList[i].iid == this.CurrentItem)
				{
					this.Item1CoinText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price.ToString();
					this.Item2CoinText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_2_price.ToString();
					this.Item3CoinText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_3_price.ToString();
					this.Item1CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[i].bundle_1_cnt;
					this.Item2CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[i].bundle_2_cnt;
					this.Item3CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[i].bundle_3_cnt;
					this.Item2SaleText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_2_sale_rate + "%";
					this.Item3SaleText.text = Singleton<NetworkManager>.Instance.itemList[i].bundle_3_sale_rate + "%";
				}
			}
		}
		if (this.CurrentItem == 6)
		{
			Singleton<LocaleManager>.Instance.SetString(this.ItemNameText, this.strID_UFO_Name);
			this.itemObj6.SetActive(true);
			for (int j = 0; j < Singleton<NetworkManager>.Instance.itemList.Count; j++)
			{
				if (Singleton<NetworkManager>.Instance.itemList[j].iid == this.CurrentItem)
				{
					this.Item1CoinText.text = Singleton<NetworkManager>.Instance.itemList[j].bundle_1_price.ToString();
					this.Item2CoinText.text = Singleton<NetworkManager>.Instance.itemList[j].bundle_2_price.ToString();
					this.Item3CoinText.text = Singleton<NetworkManager>.Instance.itemList[j].bundle_3_price.ToString();
					this.Item1CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[j].bundle_1_cnt;
					this.Item2CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[j].bundle_2_cnt;
					this.Item3CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[j].bundle_3_cnt;
					this.Item2SaleText.text = Singleton<NetworkManager>.Instance.itemList[j].bundle_2_sale_rate + "%";
					this.Item3SaleText.text = Singleton<NetworkManager>.Instance.itemList[j].bundle_3_sale_rate + "%";
				}
			}
		}
		if (this.CurrentItem == 7)
		{
			Singleton<LocaleManager>.Instance.SetString(this.ItemNameText, this.strID_TURTLE_Name);
			this.itemObj7.SetActive(true);
			for (int k = 0; k < Singleton<NetworkManager>.Instance.itemList.Count; k++)
			{
				if (Singleton<NetworkManager>.Instance.itemList[k].iid == this.CurrentItem)
				{
					this.Item1CoinText.text = Singleton<NetworkManager>.Instance.itemList[k].bundle_1_price.ToString();
					this.Item2CoinText.text = Singleton<NetworkManager>.Instance.itemList[k].bundle_2_price.ToString();
					this.Item3CoinText.text = Singleton<NetworkManager>.Instance.itemList[k].bundle_3_price.ToString();
					this.Item1CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[k].bundle_1_cnt;
					this.Item2CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[k].bundle_2_cnt;
					this.Item3CntText.text = "X " + Singleton<NetworkManager>.Instance.itemList[k].bundle_3_cnt;
					this.Item2SaleText.text = Singleton<NetworkManager>.Instance.itemList[k].bundle_2_sale_rate + "%";
					this.Item3SaleText.text = Singleton<NetworkManager>.Instance.itemList[k].bundle_3_sale_rate + "%";
				}
			}
		}
	}

	public void ShowPopup()
	{
		if (this.isTween)
		{
			return;
		}
		// SetTopUIDepth(1) in TweenCompClose undoes this depth change.
		Singleton<Lobby>.Instance.SetTopUIDepth(0);
		this.isItem = true;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 9;
		this.InitPopup();
		this.isTween = true;
		this.Switch.SetActive(true);
		base.GetComponent<PopupTween>().ShowPopup(new Action(this.TweenComp));
	}

	public void TweenComp()
	{
		this.isTween = false;
	}

	public void Close()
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
		this.isItem = true;
		POPUP_DEFINE.POPUP_STATE = 0;
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
		this.Switch.SetActive(false);
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}

	/// <summary>
	/// idx is the bundle tier from the pressed button, 1 to 3.
	/// </summary>
	public void BuyItem(int idx)
	{
		if (!this.isItem || this.isTween)
		{
			return;
		}
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
		// When offline, the popup closes and queues other popups instead of sending a request.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.Close();
			POPUP_DEFINE.Add(9);
			POPUP_DEFINE.Add(4);
		}
		else
		{
			this.buyItemIndex = idx;
			for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; i++)
			{
				if (Singleton<NetworkManager>.Instance.itemList[i].iid == this.CurrentItem)
				{
					// num stays -1 for an idx outside 1 to 3; that skips the coin check below and
					// lets the request go out.
					int num = -1;
					if (idx == 1)
					{
						num = Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price;
					}
					else if (idx == 2)
					{
						num = Singleton<NetworkManager>.Instance.itemList[i].bundle_2_price;
					}
					else if (idx == 3)
					{
						num = Singleton<NetworkManager>.Instance.itemList[i].bundle_3_price;
					}
					// For example, 10 coins with idx 2 and bundle_2_price 25 gives 10 < 25, so the
					// coin shop path runs and no request is sent.
					if (num >= 0 && Singleton<NetworkManager>.Instance.userInfo.coin < num)
					{
						this.Close();
						POPUP_DEFINE.Add(9);
						GameGlobalData.CoinShopLocation = 1;
						// Analytics payload describing where the coin shop was opened from and for
						// what; the same dictionary is passed to both PackageCoinShop and
						// StarterPackPopup.
						Dictionary<string, object> obj = new Dictionary<string, object>
						{
							{
								"FROM_WHERE",
								"Lobby Item Shop Popup"
							},
							{
								"PLAYER_LEVEL",
								Singleton<NetworkManager>.Instance.userInfo.game_level
							},
							{
								"LEVEL",
								PopupSingleton<LevelInfoPopup>.Instance.GetCurrentLevel()
							},
							{
								"CURRENT_COINS",
								Singleton<NetworkManager>.Instance.userInfo.coin
							},
							{
								"CURRENT_LIVES",
								Singleton<NetworkManager>.Instance.userInfo.life
							},
							{
								"TARGET_ITEM",
								this.CurrentItem
							},
							{
								"TARGET_PRICE",
								num
							}
						};
						PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(obj);
						POPUP_DEFINE.Add(3);
						PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(obj);
						Singleton<NetworkManager>.Instance.CheckStarterPack(4);
						return;
					}
				}
			}
			// Set before the request so that taps during the network round trip are ignored.
			this.isItem = false;
			Singleton<NetworkManager>.Instance.ItemBuy(this.CurrentItem, idx, "normal");
		}
	}

	/// <summary>
	/// Purchase callback: plays the earn effect from the chosen bundle's slot to the item's
	/// destination, then closes.
	/// </summary>
	public void OnItemBuySuccessed()
	{
		Goods.Type type = Goods.Type.NONE;
		Vector3 position = base.transform.position;
		switch (this.CurrentItem)
		{
		case 6:
			type = Goods.Type.UFO;
			position = this.ufoPos;
			Debug.Log("CURRENT_ITEM : UFO" + this.CurrentItem);
			break;
		case 7:
			type = Goods.Type.TURTLE;
			position = this.turtlePos;
			Debug.Log("CURRENT_ITEM : TURTLE" + this.CurrentItem);
			break;
		case 8:
			type = Goods.Type.MOVE_3;
			position = this.move3Pos;
			Debug.Log("CURRENT_ITEM : MOVE+3" + this.CurrentItem);
			break;
		}
		// For example, bundle 3 reads ItemShop[2] and fromPositions[2]; a buyItemIndex of -1 skips
		// the effect.
		if (type != Goods.Type.NONE && this.buyItemIndex != -1)
		{
			Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(base.transform, type, Singleton<LocalDataManager>.Instance.var.ItemShop[this.buyItemIndex - 1].count, Singleton<LocalDataManager>.Instance.var.ItemShopScaleLobby, this.fromPositions[this.buyItemIndex - 1].position, position, Singleton<LocalDataManager>.Instance.var.ItemShop[this.buyItemIndex - 1].time, GameConstant.EARN_GOODS_MOVE_AROUND_SPEED, Singleton<LocalDataManager>.Instance.var.ItemShopMoveSpeed);
		}
		// Close returns early if a tween is still running.
		this.Close();
	}

	/// <summary>
	/// Acts only when offline; any other failure leaves the popup open with isItem false, so
	/// BuyItem ignores taps until the popup closes or is shown again.
	/// </summary>
	public void OnItemBuyFailed()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.Close();
			POPUP_DEFINE.Add(9);
			POPUP_DEFINE.Add(4);
		}
	}
}
