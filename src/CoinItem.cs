/*
 * Shows one coin pack in the shop and runs its purchase. SetItem fills the labels and picks the
 * store product from the pack's cid, and BuyCoinButton records tracking info in GameGlobalData
 * before it starts the store purchase. A store success forwards the receipt to the game server.
 * Server success clears the tracking info and flies coins toward the current scene's coin counter.
 * Either failure hides the loading overlay, marks any tracking info failed and shows IAPFailPopup.
 * The loading overlay stays up from the button press until one of these three terminal callbacks
 * runs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class CoinItem : MonoBehaviour
{
	[SerializeField] public Text CoinCountText;
	[SerializeField] public Text ItemPriceText;

	string coinProductID;
	int coinID = 0;
	int listIndex = 0;

	/// <summary>
	/// Store product ids are indexed by cid - 1, so cid 1 maps to "mc_coin_60" and cid 6 to
	/// "mc_coin_1650".
	/// </summary>
	private string[] itemBundleStr = new string[] { "mc_coin_60", "mc_coin_110", "mc_coin_230", "mc_coin_500", "mc_coin_1100", "mc_coin_1650" };

	[SerializeField] public Transform effectStartPos;

	public void SetItem(CoinList_Json item, int positionList)
	{
		// Kept so the store-success callback can publish it through GameGlobalData.positionList.
		listIndex = positionList;

		CoinCountText.text = item.coin.ToString();


		{
			// item.cid must be 1 to 6, or the index falls outside itemBundleStr. For example, cid
			// 3 reads index 2, "mc_coin_230", for both the price label and coinProductID.
			ItemPriceText.text = InAppManager.Instance.GetProductMoneyString(itemBundleStr[item.cid-1]);

			coinProductID = itemBundleStr[item.cid-1];
			coinID = item.cid;
		}
	}

	public void BuyCoinButton()
	{
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		GameGlobalData.productID = coinProductID;
		// Built before the purchase starts so the callbacks below can advance its purchaseStep;
		// this button always passes isSale as false.
		SetPurchaseCoinInfo(coinID, false);

		NetworkManager.Instance.ShowLoadingAnimation(true, true);
		InAppManager.Instance.PurchaseItem(coinProductID, OnCoinIAPSuccessed, OnCoinIAPFailed);
	}

	private void OnCoinIAPSuccessed(PurchaseEventArgs e)
	{
		GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
		GameGlobalData.productSpecific = coinProductID;

		// Keeps the highest cid ever bought. With 4 stored, buying cid 2 leaves 4 and buying cid 5
		// stores 5.
		if (this.coinID > LocalDataManager.Instance.GetPurchaseReportCoin())
		{
			LocalDataManager.Instance.SetPurchaseReportCoin(this.coinID);
		}

		if (GameGlobalData.coinPurchaseInfo != null)
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;


		GameGlobalData.positionList = listIndex;
		// The loading overlay is not hidden here; it stays up until the server answers.
		NetworkManager.Instance.SendBuyCoin(e, coinProductID, coinID, OnSendBuyCoinSuccess, OnSendBuyCoinFail);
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

		GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
		GameGlobalData.productSpecific = coinProductID;

		// The success event and the clearing happen only when tracking info exists, so they are
		// skipped when SetPurchaseCoinInfo found no matching cid.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
			FacebookManager.Instance.SendAppEventPlayerCoinPurchase(false);
			GameGlobalData.coinPurchaseInfo = null;
		}

		//Earn Effect

		if (this.coinID >= 1 && this.coinID <= 6)
		{
			CoinList_Json coinItem = NetworkManager.Instance.coinList.Find(info => info.cid == this.coinID);

			// A pack missing from coinList ends the method with no coin effect.
			if (coinItem == null)
				return;

			// The coin sprite count scales with pack size. 10 or fewer coins give 1, under 500
			// gives coin / 10 (230 gives 23), and 500 or more gives coin / 15 (1650 gives 110).
			int coinCount = 1;

			if (coinItem.coin <= 10)
				coinCount = 1;
			else if (coinItem.coin < 500)
				coinCount = coinItem.coin / 10;
			else
				coinCount = coinItem.coin / 15;

			float t = GoodsEarnManager.Instance.GetTotalEmmisionTime(coinCount);

			// Any scene other than the lobby flies the coins to GamePlay's counter with the
			// in-game scale.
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
		}
	}

	private void OnSendBuyCoinFail()
	{
		NetworkManager.Instance.ShowLoadingAnimation(false, false);

		SendCoinPurchaseFailEvent();

		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
	}

	private void SetPurchaseCoinInfo(int cid, bool isSale)
	{
		// Cleared first so a failed lookup leaves no stale info from an earlier purchase, and the
		// later callbacks then skip their tracking steps.
		GameGlobalData.coinPurchaseInfo = null;

		CoinList_Json coin = NetworkManager.Instance.coinList.Find(info => info.cid == cid);

		if (coin == null)
			return;

		// The price is stored in hundredths, so 499 becomes "4.99" and 1000 becomes "10".
		string itemPrice = (coin.price * 0.01).ToString("#.##");
		GameGlobalData.coinPurchaseInfo =  new FacebookManager.CoinPurchaseEventInfo(coin.coin, itemPrice, cid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);

		GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
		GameGlobalData.productSpecific = this.coinProductID;
	}
	void SendCoinPurchaseFailEvent()
	{
		// Sets the fail step and then drops the info, so a later callback for the same purchase
		// finds null and does nothing more.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;

			GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
			GameGlobalData.productSpecific = this.coinProductID;

			GameGlobalData.coinPurchaseInfo = null;
		}
	}
}
