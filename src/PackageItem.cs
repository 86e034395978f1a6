/*
 * Shows one bundle package in the shop and runs its purchase, following the same flow as a single
 * coin pack but keyed by package id 12 to 16. SetItem maps the pid to the store product, artwork
 * and title key, and fills up to eight content slots. ClickBuyButton stores tracking info and
 * starts the store purchase. Store success stamps the bundle product type and forwards the receipt
 * to the server. Server success plays the coin flight and, when the bundle's first item is id 10,
 * adds infinite-life time to LifeManager.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PackageItem : MonoBehaviour
{
	[SerializeField] public Text ItemNameText;
	[SerializeField] public GameObject[] ItemObject;
	[SerializeField] public Text[] ItemText;
	[SerializeField] public Image[] ItemImage;
	[SerializeField] public GameObject MostPopularObject;

	[SerializeField] public Text ItemPriceText;
	[SerializeField] public Text CoinCountText;
	[SerializeField] public Image PackageImage;
	[SerializeField] public Transform effectStartPos;

	[SerializeField] public GameObject TagObject;

	string coinProductID;
	/// <summary>
	/// Holds the package pid (12 to 16), not a coin pack cid.
	/// </summary>
	int coinID = 0;
	/// <summary>
	/// Set by SetItem together with infiniteLifeTime, and read only after the server confirms the
	/// purchase.
	/// </summary>
	bool isGetInfiniteLife = false;
	int infiniteLifeTime = 0;
	int listIndex = 0;

	/// <summary>
	/// Indexed by pid - 12, so pid 12 uses the first entry and pid 16 the last.
	/// </summary>
	private string[] bundleIdStr = new string[]{ "mc_toy_bundle_pack", "mc_super_bundle_pack", "mc_mega_bundle_pack"
		, "mc_giant_bundle_pack", "mc_legendary_bundle_pack" };

	public void SetItem(PackageList_Json item, int tagIdx, int positionList)
	{
		listIndex = positionList;

		LocaleManager.Instance.SetString(ItemNameText, GetTextKey(item.pid));

		CoinCountText.text = item.coin.ToString();

		// pid must be 12 to 16. For example, pid 14 reads index 2 of both bundleIdStr and
		// CoinPackageImage.
		coinProductID = bundleIdStr[item.pid - 12];
		coinID = item.pid;

		PackageImage.sprite = ImageManager.Instance.CoinPackageImage[item.pid - 12];

		ItemPriceText.text = InAppManager.Instance.GetProductMoneyString(bundleIdStr[item.pid - 12]);


		// tagIdx 0 hides the tag, 1 shows CoinTagImage[0], and every other value shows
		// CoinTagImage[1].
		if (tagIdx == 0)
		{
			TagObject.SetActive(false);
		}
		else
		{
			TagObject.SetActive(true);
			if (tagIdx == 1)
				TagObject.GetComponent<Image>().sprite = ImageManager.Instance.CoinTagImage[0];
			else
				TagObject.GetComponent<Image>().sprite = ImageManager.Instance.CoinTagImage[1];
		}



		// Only slot 1 is checked for id 10. Its count is in seconds and is shown as whole hours,
		// so 7200 gives "2hr".
		if (item.bundle_1_id == 10) // Inifinite Life
		{
			isGetInfiniteLife = true;

			infiniteLifeTime = item.bundle_1_cnt;

			ItemImage[0].sprite = getIconImage(item.bundle_1_id);
			ItemText[0].text = (item.bundle_1_cnt/3600).ToString() + "hr";
		}
		else
		{
			ItemImage[0].sprite = getIconImage(item.bundle_1_id);
			ItemText[0].text = "x" + item.bundle_1_cnt.ToString();
			// Reset here so a reused row doesn't keep an earlier package's infinite-life grant.
			isGetInfiniteLife = false;
		}
		// Slots 2 to 8 are hidden when their id is 0; slot 1 is always shown.
		ItemImage[1].sprite = getIconImage(item.bundle_2_id);
		ItemText[1].text = "x" + item.bundle_2_cnt.ToString();
		if (item.bundle_2_id == 0)
			ItemObject[1].SetActive(false);

		ItemImage[2].sprite = getIconImage(item.bundle_3_id);
		ItemText[2].text = "x" + item.bundle_3_cnt.ToString();
		if (item.bundle_3_id == 0)
			ItemObject[2].SetActive(false);

		ItemImage[3].sprite = getIconImage(item.bundle_4_id);
		ItemText[3].text = "x" + item.bundle_4_cnt.ToString();
		if (item.bundle_4_id == 0)
			ItemObject[3].SetActive(false);

		ItemImage[4].sprite = getIconImage(item.bundle_5_id);
		ItemText[4].text = "x" + item.bundle_5_cnt.ToString();
		if (item.bundle_5_id == 0)
			ItemObject[4].SetActive(false);

		ItemImage[5].sprite = getIconImage(item.bundle_6_id);
		ItemText[5].text = "x" + item.bundle_6_cnt.ToString();
		if (item.bundle_6_id == 0)
			ItemObject[5].SetActive(false);

		ItemImage[6].sprite = getIconImage(item.bundle_7_id);
		ItemText[6].text = "x" + item.bundle_7_cnt.ToString();
		if (item.bundle_7_id == 0)
			ItemObject[6].SetActive(false);

		ItemImage[7].sprite = getIconImage(item.bundle_8_id);
		ItemText[7].text = "x" + item.bundle_8_cnt.ToString();
		if (item.bundle_8_id == 0)
			ItemObject[7].SetActive(false);

	}

	/// <summary>
	/// Maps pid 12 to 16 to a localization key; any other pid returns string.Empty.
	/// </summary>
	private string GetTextKey(int pid)
	{
		string str = string.Empty;
		if (pid == 12) //Toy Bundle
		{
			str = "Popup_Title_Toy_Bundle";
		}
		else if (pid == 13) //Super Bundle
		{
			str = "Popup_Title_Super_Bundle";
		}
		else if (pid == 14) //Mega Bundle
		{
			str = "Popup_Title_Mega_Bundle";
		}
		else if (pid == 15) //Giant Bundle
		{
			str = "Popup_Title_Giant_Bundle";
		}
		else if (pid == 16) //Legendary Bundle
		{
			str = "Popup_Title_Legendary_Bundle";
		}
		return str;
	}

	/// <summary>
	/// Maps a reward id to a TreasureRewardIconImage slot. Ids 1 to 9, 11 and 13 use id - 1, id 10
	/// uses slot 10, id 15 uses slot 11, and any other id returns null. For example, 13 reads slot
	/// 12, while 10 and 11 both read slot 10.
	/// </summary>
	Sprite getIconImage(int idx)
	{
		Sprite img = null;
		if (idx == 1) //Life
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 1) //Golden Paw
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 2) //Firework
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 3) //Color Ball
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 4) //Adjacent Booster
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 5) //Arrow Booster
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 6) //Band Booster
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 7) //Fish Booster
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 8) //Mustache Booster
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 9) //Bomb Booster
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 10) //Infinite
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx];
		}
		else if (idx == 11) //Arrow_Tag
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 13) //Stripe
		{
			img = ImageManager.Instance.TreasureRewardIconImage[idx-1];
		}
		else if (idx == 15) //Color Pop
		{
			img = ImageManager.Instance.TreasureRewardIconImage[11];
		}

		return img;
	}

	/// <summary>
	/// Follows the same order as the coin pack: tracking info is set before the purchase, and the
	/// loading overlay stays up until a terminal callback.
	/// </summary>
	public void ClickBuyButton()
	{
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		GameGlobalData.productID = coinProductID;
		SetPurchaseCoinInfo(coinID, false);

		NetworkManager.Instance.ShowLoadingAnimation(true, true);
		InAppManager.Instance.PurchaseItem(coinProductID, OnCoinIAPSuccessed, OnCoinIAPFailed);
	}

	private void OnCoinIAPSuccessed(PurchaseEventArgs e)
	{
		// Stamps the product type from the pid; a pid outside 12 to 16 leaves the previous
		// productType in place.
		if (coinID == 12)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
		}
		else if (coinID == 13)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
		}
		else if (coinID == 14)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
		}
		else if (coinID == 15)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
		}
		else if (coinID == 16)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
		}
		GameGlobalData.productSpecific = coinProductID;


		// Shares the purchase-report maximum with coin packs. Since pids 12 to 16 exceed every
		// coin cid (1 to 6), a bundle purchase raises it past any coin pack.
		if (this.coinID > LocalDataManager.Instance.GetPurchaseReportCoin())
		{
			LocalDataManager.Instance.SetPurchaseReportCoin(this.coinID);
		}

		if (GameGlobalData.coinPurchaseInfo != null)
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;


		GameGlobalData.positionList = listIndex;
		// The loading overlay stays up until the server answers.
		NetworkManager.Instance.SendBuyPacakge(e, coinProductID, coinID, OnSendBuyCoinSuccess, OnSendBuyCoinFail);
	}

	private void OnCoinIAPFailed(Product item, PurchaseFailureReason r)
	{
		NetworkManager.Instance.ShowLoadingAnimation(false, false);

		FacebookManager.Instance.SendAppEventIAPFail(r.ToString());
		SendCoinPurchaseFailEvent();

		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
	}

	private void OnSendBuyCoinSuccess()
	{
		NetworkManager.Instance.ShowLoadingAnimation(false, false);

		// Unlike the coin pack, the product globals are refreshed here only when tracking info
		// exists.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			if (coinID == 12)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
			}
			else if (coinID == 13)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
			}
			else if (coinID == 14)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
			}
			else if (coinID == 15)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
			}
			else if (coinID == 16)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
			}
			GameGlobalData.productSpecific = coinProductID;

			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
			FacebookManager.Instance.SendAppEventPlayerCoinPurchase(false);
			GameGlobalData.coinPurchaseInfo = null;
		}

		if (this.coinID >= 12 && this.coinID <= 16)
		{
			PackageList_Json item = NetworkManager.Instance.packageList.Find(info => info.pid == this.coinID);

			// If the package is missing from packageList, the method returns here and skips both
			// the coin flight and the infinite-life grant below.
			if (item == null)
				return;

			// Uses the same coin count rule as a coin pack: 10 or fewer coins give 1, under 500
			// gives coin / 10, and otherwise coin / 15. For example, 800 coins give 53.
			int coinCount = 1;

			if (item.coin <= 10)
				coinCount = 1;
			else if (item.coin < 500)
				coinCount = item.coin / 10;
			else
				coinCount = item.coin / 15;

			float t = GoodsEarnManager.Instance.GetTotalEmmisionTime(coinCount);

			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			{
				GoodsEarnManager.Instance.ShowEarnEffect(
					// Target
						Lobby.Instance.CoinPos,
					// Item Type
						Goods.Type.COIN,
					// Count
						coinCount,
					// Size
						LocalDataManager.Instance.var.EarnCoinScaleLobby,

						effectStartPos.position,
						Lobby.Instance.CoinPos.position, t,
						LocalDataManager.Instance.var.EarnAroundTime,
						LocalDataManager.Instance.var.EarnMoveToTime
						);
			}
			else
			{
				GoodsEarnManager.Instance.ShowEarnEffect(
					// Target
						GamePlay.Instance.CoinPos,
					// Item Type
						Goods.Type.COIN,
					// Count
						coinCount,
					// Size
						LocalDataManager.Instance.var.EarnCoinScaleInGame,

						effectStartPos.position,
						GamePlay.Instance.CoinPos.position, t,
						LocalDataManager.Instance.var.EarnAroundTime,
						LocalDataManager.Instance.var.EarnMoveToTime
						);
			}

			if (isGetInfiniteLife)
			{
				// When infinite life is already active, the grant extends freeFeedTime, so 3600
				// plus a 7200 grant gives 10800.
				if (LifeManager.Instance.isFreeLife == 1)
				{
					LifeManager.Instance.freeFeedTime += infiniteLifeTime;
				}
				else
				{
					// Otherwise InitLifeTick runs before the flag is set to 1 and the grant is
					// added.
					LifeManager.Instance.InitLifeTick();
					LifeManager.Instance.isFreeLife = 1;
					LifeManager.Instance.freeFeedTime += infiniteLifeTime;
				}
			}
		}
	}

	private void OnSendBuyCoinFail()
	{
		NetworkManager.Instance.ShowLoadingAnimation(false, false);

		SendCoinPurchaseFailEvent();

		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
	}

	/// <summary>
	/// Works like the coin pack version but looks the pid up in packageList. productType is taken
	/// from the coinID field, which equals cid when called from ClickBuyButton.
	/// </summary>
	private void SetPurchaseCoinInfo(int cid, bool isSale)
	{
		GameGlobalData.coinPurchaseInfo = null;

		PackageList_Json coin = NetworkManager.Instance.packageList.Find(info => info.pid == cid);

		if (coin == null)
			return;

		// The price is in hundredths, so 1999 becomes "19.99".
		string itemPrice = (coin.price * 0.01).ToString("#.##");
		GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(coin.coin, itemPrice, cid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);
		if (coinID == 12)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
		}
		else if (coinID == 13)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
		}
		else if (coinID == 14)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
		}
		else if (coinID == 15)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
		}
		else if (coinID == 16)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
		}
		GameGlobalData.productSpecific = coinProductID;
	}
	void SendCoinPurchaseFailEvent()
	{
		// Only tracked purchases are marked failed, and clearing afterwards stops a second
		// callback from touching the info.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
			if (coinID == 12)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
			}
			else if (coinID == 13)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
			}
			else if (coinID == 14)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
			}
			else if (coinID == 15)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
			}
			else if (coinID == 16)
			{
				GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
			}
			GameGlobalData.productSpecific = coinProductID;
			GameGlobalData.coinPurchaseInfo = null;
		}
	}
}
