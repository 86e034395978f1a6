/*
 * Runs the event sale popup. It loads the package list and the player's purchase records from
 * EventSaleManager, then fills a slot with a free, coin or bundle package view for each package
 * not yet bought. A buy click goes either to a server-side free claim or to an in-app purchase
 * followed by server confirmation. On success the item is registered, unlimited-life time is
 * applied, the slot slides away and a completion effect plays; once every package is bought, the
 * completion popup is queued and this popup closes. Analytics state for a purchase lives in
 * GameGlobalData.coinPurchaseInfo, which is set on click and cleared on success or failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

public class EventSalePopup : PopupSingleton<EventSalePopup>
{
	private static readonly string prefabEventSalePopup = "EventSalePopup";
	private static readonly string prefabFreePack = "EventSaleFreePackage";
	private static readonly string prefabCoinPack = "EventSaleCoinPackage";
	private static readonly string prefabBundlePack = "EventSaleBundlePackage";
	private static readonly string prefabFX_Completed = "FX_WelcomeCompleted";

	/// <summary>
	/// Written to POPUP_DEFINE.POPUP_STATE while the popup is open, and reset to 0 when it finishes
	/// closing.
	/// </summary>
	private static int popupID = 83;

	[SerializeField]
	private GameObject Switch;

	private UIEventSalePopup ui;

	private bool isTween;

	/// <summary>
	/// GetData refills this list and listPackages on every show; a package's index in listPackages
	/// is also its slot index in the UI.
	/// </summary>
	private List<EventSalePurchasedInfo> listPurchasedInfo;

	private List<PackageList_Json> listPackages;

	/// <summary>
	/// Package chosen by the last buy click; reset to null on each show and read by every purchase
	/// callback.
	/// </summary>
	private PackageList_Json purchaseItemInfo;

	/// <summary>
	/// One-based position of that package in listPackages, so the first package gives 1; 0 means
	/// nothing has been chosen since the last show.
	/// </summary>
	private int packagePositionInList;

	/// <summary>
	/// True while the success slide and completion effects run; Close returns early while it is
	/// set, so the animation cannot be cut short.
	/// </summary>
	private bool blockedBySFX;

	/// <summary>
	/// PlayerPrefs key that holds the count of purchases made in this sale, excluding the first
	/// package.
	/// </summary>
	private readonly string KEY_SALE_NAME = "BF_2018";

	/// <summary>
	/// Slot views and spawned effects, destroyed when the popup finishes closing.
	/// </summary>
	List<GameObject> listNeedToDestroy = new List<GameObject>();

	/// <summary>
	/// Package views indexed like listPackages; entries stay null for packages already bought, and
	/// the close cleanup skips null entries.
	/// </summary>
	GameObject[] goSlots = new GameObject[3];

	protected EventSalePopup()
	{
	}

	public void ShowPopup()
	{
		if (isTween)
		{
			return;
		}

		// Clears the previous selection so the purchase callbacks cannot reuse a package chosen
		// during an earlier show.
		purchaseItemInfo = null;
		packagePositionInList = 0;

		isTween = true;
		POPUP_DEFINE.POPUP_STATE = popupID;
		GameUtils.ShowPopupBlocker(true);
		InitPopup();

		// On failure, InitPopup calls TweenCompClose, which clears isTween, so a false flag here
		// means setup failed and the popup must not open.
		if (!isTween)
		{
			return;
		}

		Switch.SetActive(true);
		Singleton<FacebookManager>.Instance.SendAppEventSpecialPackOpen();
		ui.Tween.ShowPopup(delegate
		{
			isTween = false;
		});
	}

	/// <summary>
	/// Creates the popup UI once and reuses it on later shows; returns false only when the prefab
	/// cannot be instantiated.
	/// </summary>
	private bool CreatePopup()
	{
		if (ui != null)
		{
			return true;
		}

		ui = GameUtils.CreateUI<UIEventSalePopup>(prefabEventSalePopup);

		if (ui == null)
		{
			return false;
		}

		ui.transform.SetParent(Switch.transform);
		ui.transform.localPosition = Vector3.zero;
		return true;
	}

	/// <summary>
	/// Builds the content. It closes straight away if data or UI is missing, then hooks the title,
	/// background and remaining-time callbacks that TweenCompClose later removes, and creates one
	/// package view for each unbought package.
	/// </summary>
	private void InitPopup()
	{
		if (!GetData())
		{
			Debug.LogError("[EventSalePopup] Get sale dat from EventSaleManager failded");
			TweenCompClose();
			return;
		}

		if (!CreatePopup())
		{
			Debug.LogError("[EventSalePopup] Create popup failed");
			TweenCompClose();
			return;
		}

		Singleton<EventSaleManager>.Instance.AssignTitleImage(ui.SetTitleImage);
		Singleton<EventSaleManager>.Instance.AssignBGImage(ui.SetBGImage);

		// First makes each show's subscription handle a single close click.
		ui.CloseButton
		.OnClickAsObservable()
		.First()
			.Subscribe(_ =>
			{
				Close();
			});

		Singleton<EventSaleManager>.Instance.SubscribeRemainTimeChangeEvent(OnEventSaleRemainTimeChange);
		
		for (int i = 0; i < listPackages.Count; ++i)
		{
			PackageList_Json packageInfo = listPackages[i];

			// A package counts as bought when any purchase record's pay_id equals its pid; a
			// bought package shows only the complete mark and gets no slot view.
			if (listPurchasedInfo.Find((EventSalePurchasedInfo item) => { return item.pay_id == packageInfo.pid; }) != null)
			{
				ui.SetActiveComplteMark(i, true);
			}
			else
			{
				ui.SetActiveComplteMark(i, false);

				// The first package always uses the free package layout, whatever its bundle
				// fields hold.
				if (i == 0)
				{
					UIEventSaleFreePackage package = GameUtils.CreateUI<UIEventSaleFreePackage>(prefabFreePack);

					goSlots[i] = package.gameObject;

					package.transform.SetParent(ui.PivotSlot(i));
					package.transform.localPosition = Vector3.zero;
					package.transform.localScale = Vector3.one;

					// Bundle id 14 sets the medal count and id 10 sets the unlimited-life hours,
					// each read from whichever of the first two bundle fields holds that id.
					if (packageInfo.bundle_1_id == 14)
					{
						package.SetMedalCount(packageInfo.bundle_1_cnt.ToString());
					}
					else if (packageInfo.bundle_2_id == 14)
					{
						package.SetMedalCount(packageInfo.bundle_2_cnt.ToString());
					}

					if (packageInfo.bundle_1_id == 10)
					{
						package.SetUnlimitLifeHour(GameUtils.RewardCountToString(packageInfo.bundle_1_cnt));
					}
					else if (packageInfo.bundle_2_id == 10)
					{
						package.SetUnlimitLifeHour(GameUtils.RewardCountToString(packageInfo.bundle_2_cnt));
					}

					package.BuyButton.onClick.RemoveAllListeners();
					package.BuyButton.OnClickAsObservable()
						.Subscribe(_ =>
						{
							// packageInfo is declared inside the loop, so each lambda captures its
							// own package rather than the last one.
							OnBuyClick(packageInfo.pid);
						});
				}
				else if (packageInfo.bundle_2_id == 0)
				{
					// A later package with no second bundle item uses the coin layout, which shows
					// coins, life hours, and the original price beside the sale price.
					UIEventSaleCoinPackage package = GameUtils.CreateUI<UIEventSaleCoinPackage>(prefabCoinPack);

					goSlots[i] = package.gameObject;

					package.transform.SetParent(ui.PivotSlot(i));
					package.transform.localPosition = Vector3.zero;
					package.transform.localScale = Vector3.one;

					package.SetCoinCount(packageInfo.coin);
					package.SetUnlimitLifeHour(GameUtils.RewardCountToString(packageInfo.bundle_1_cnt));
					
					string productID = Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(packageInfo.pid);
					string info = Singleton<InAppManager>.Instance.GetProductCurrencyCode(productID);
					decimal priceNum = Singleton<InAppManager>.Instance.GetProductPrice(productID);
					// The tag is a whole percent: new decimal(1, 0, 0, false, 2) equals 0.01, so a
					// tag of 20 gives a rate of 0.20.
					decimal discountRate = new decimal(packageInfo.discountrate_tag) * new decimal(1, 0, 0, false, 2);
					// Back-computes the price before the discount from the store price: 3.99 at
					// 20% gives 3.99 / 0.80 = 4.9875, which the {1:0.00} format shows as 4.99.
					decimal originalPriceNum = priceNum / (new decimal(1.0) - discountRate);

					package.SetOriginalPrice(string.Format("{0} {1:0.00}", info, originalPriceNum));
					package.SetSalePrice(string.Format("{0} {1:0.00}", info, priceNum));
					package.SetActiveSaleTag(packageInfo.discountrate_tag != 0);

					if (packageInfo.discountrate_tag != 0)
					{
						package.SetSaleRate(string.Format("{0}%", packageInfo.discountrate_tag));
					}

					package.BuyButton.onClick.RemoveAllListeners();
					package.BuyButton.OnClickAsObservable()
						.Subscribe(_ =>
						{
							OnBuyClick(packageInfo.pid);
						});
				}
				else
				{
					// Any later package with a second bundle item uses the bundle layout, with the
					// store's price string and up to eight item rows.
					UIEventSaleBundlePackage package = GameUtils.CreateUI<UIEventSaleBundlePackage>(prefabBundlePack);

					goSlots[i] = package.gameObject;

					package.transform.SetParent(ui.PivotSlot(i));
					package.transform.localPosition = Vector3.zero;
					package.transform.localScale = Vector3.one;

					package.SetCoinCount(packageInfo.coin);
					
					package.SetPrice(Singleton<InAppManager>.Instance.GetProductMoneyString(Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(packageInfo.pid)));
					package.SetActiveSaleTag(packageInfo.discountrate_tag != 0);

					if (packageInfo.discountrate_tag != 0)
					{
						package.SetSaleRate(string.Format("{0}%", packageInfo.discountrate_tag));
					}
					
					package.SetPackageIcon(Singleton<ImageManager>.Instance.CoinPackageImage[i + 2]);

					package.SetActiveItem(0, packageInfo.bundle_1_id != 0);

					// Each of the eight item rows is shown only when its bundle id is non-zero,
					// and only then filled with that item's icon and count.
					if (packageInfo.bundle_1_id != 0)
					{
						package.SetItemImageText(0, GameUtils.GetItemIcon(packageInfo.bundle_1_id), GameUtils.RewardCountToString(packageInfo.bundle_1_cnt));
					}
					
					package.SetActiveItem(1, packageInfo.bundle_2_id != 0);

					if (packageInfo.bundle_2_id != 0)
					{
						package.SetItemImageText(1, GameUtils.GetItemIcon(packageInfo.bundle_2_id), GameUtils.RewardCountToString(packageInfo.bundle_2_cnt));
					}

					package.SetActiveItem(2, packageInfo.bundle_3_id != 0);

					if (packageInfo.bundle_3_id != 0)
					{
						package.SetItemImageText(2, GameUtils.GetItemIcon(packageInfo.bundle_3_id), GameUtils.RewardCountToString(packageInfo.bundle_3_cnt));
					}
					
					package.SetActiveItem(3, packageInfo.bundle_4_id != 0);

					if (packageInfo.bundle_4_id != 0)
					{
						package.SetItemImageText(3, GameUtils.GetItemIcon(packageInfo.bundle_4_id), GameUtils.RewardCountToString(packageInfo.bundle_4_cnt));
					}
					
					package.SetActiveItem(4, packageInfo.bundle_5_id != 0);

					if (packageInfo.bundle_5_id != 0)
					{
						package.SetItemImageText(4, GameUtils.GetItemIcon(packageInfo.bundle_5_id), GameUtils.RewardCountToString(packageInfo.bundle_5_cnt));
					}

					package.SetActiveItem(5, packageInfo.bundle_6_id != 0);

					if (packageInfo.bundle_6_id != 0)
					{
						package.SetItemImageText(5, GameUtils.GetItemIcon(packageInfo.bundle_6_id), GameUtils.RewardCountToString(packageInfo.bundle_6_cnt));
					}

					package.SetActiveItem(6, packageInfo.bundle_7_id != 0);

					if (packageInfo.bundle_7_id != 0)
					{
						package.SetItemImageText(6, GameUtils.GetItemIcon(packageInfo.bundle_7_id), GameUtils.RewardCountToString(packageInfo.bundle_7_cnt));
					}

					package.SetActiveItem(7, packageInfo.bundle_8_id != 0);

					if (packageInfo.bundle_8_id != 0)
					{
						package.SetItemImageText(7, GameUtils.GetItemIcon(packageInfo.bundle_8_id), GameUtils.RewardCountToString(packageInfo.bundle_8_cnt));
					}
					
					package.BuyButton.onClick.RemoveAllListeners();
					package.BuyButton.OnClickAsObservable()
						.Subscribe(_ =>
						{
							OnBuyClick(packageInfo.pid);
						});
				}
			}
		}
	}

	/// <summary>
	/// EventSaleManager calls this with the remaining seconds, which SecToDHMS formats for the
	/// timer label.
	/// </summary>
	private void OnEventSaleRemainTimeChange(int remainTime)
	{
		ui.SetReaminTime(GameUtils.SecToDHMS(remainTime));
	}

	/// <summary>
	/// Starts a purchase for pid. It records the chosen package and its position, stores analytics
	/// info and shows the loading animation. A package with coin 0 is then claimed from the server
	/// directly, while any other package goes through the in-app store first.
	/// </summary>
	private void OnBuyClick(int pid)
	{
		Debug.Log("[EventSale] OnBuyClick " + pid);

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

		// The loop has no break, so if pids repeat, the last match wins.
		for (int i = 0; i < listPackages.Count; ++i)
		{
			if (listPackages[i].pid == pid)
			{
				purchaseItemInfo = listPackages[i];
				packagePositionInList = i + 1;
			}
		}

		// An unknown pid queues popup id 4, the state ConnetionPopup sets, and closes this popup.
		if (purchaseItemInfo == null)
		{
			Debug.LogError("[EventSale] Can't find package info " + pid);
			POPUP_DEFINE.Add(4);
			Close();
			return;
		}

		GameGlobalData.productID = Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(purchaseItemInfo.pid);
		
		// 구매 정보 저장
		SetPurchaseInfo(pid, true);
		
		// OnIAPFailed, OnSendBuyPackageSuccess and OnSendBuyPacakgeFail each hide the loading
		// animation again.
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

		if (purchaseItemInfo.coin == 0)
		{
			Singleton<NetworkManager>.Instance.SendBuyFreePacakge(purchaseItemInfo.pid, OnSendBuyPackageSuccess, OnSendBuyPacakgeFail);
		}
		else
		{
			Singleton<InAppManager>.Instance.PurchaseItem(Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(purchaseItemInfo.pid), OnIAPSuccessed, OnIAPFailed);
		}
	}

	/// <summary>
	/// After the store reports success, the purchase event goes to the server together with the
	/// bundle id and pid, and the server's reply picks the success or failure handler.
	/// </summary>
	private void OnIAPSuccessed(PurchaseEventArgs e)
	{
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
		}

		Singleton<NetworkManager>.Instance.SendBuyPacakge(e,
			Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(purchaseItemInfo.pid),
			purchaseItemInfo.pid,
			OnSendBuyPackageSuccess,
			OnSendBuyPacakgeFail);
	}

	/// <summary>
	/// When the store fails, this hides loading, reports the failure reason, marks and clears the
	/// analytics info, and shows the IAP failure popup; the package is not registered.
	/// </summary>
	private void OnIAPFailed(UnityEngine.Purchasing.Product item, PurchaseFailureReason r)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

		Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());

		SendCoinPurchaseFailEvent();

		// IAP 실패 팝업 출력
		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
	}

	private void OnSendBuyPackageSuccess()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

		// Analytics run only while coinPurchaseInfo is still set, and it is cleared at the end so
		// the same purchase is not reported twice.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			SetGlobalProductType(purchaseItemInfo.pid);
			GameGlobalData.productSpecific = purchaseItemInfo.name;
			GameGlobalData.productTypeSpecific = purchaseItemInfo.name;
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
			
			if (purchaseItemInfo.coin != 0)
			{
				Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase(false);
			}

			// The first package (position 1) is not counted: a stored count of 2 becomes 3 after
			// buying the package at position 3, but stays 2 after the first package.
			int purchaseCount = GetPurchaseCount();

			if (packagePositionInList != 1)
			{
				purchaseCount++;
				SetPurchaseCount(purchaseCount);
			}

			Singleton<FacebookManager>.Instance.SendAppEventSpecialPackPurchased(packagePositionInList, purchaseCount);

			GameGlobalData.coinPurchaseInfo = null;
		}

		// Registering the pid with EventSaleManager lets the next GetData mark the package as
		// bought.
		if (purchaseItemInfo != null)
		{
			Singleton<EventSaleManager>.Instance.RegistPurchasedItem(purchaseItemInfo.pid);
			SpawnCoins();
			SetInfinitiItems();
		}

		Debug.Log("Purchase Success!!");
		ShowPurchseSuccessFX();
	}

	private int GetPurchaseCount()
	{
		return PlayerPrefs.GetInt(KEY_SALE_NAME, 0);
	}

	private void SetPurchaseCount(int count)
	{
		PlayerPrefs.SetInt(KEY_SALE_NAME, count);
	}

	/// <summary>
	/// Finds the slot view and complete-mark pivot for the bought package; it does nothing if
	/// either is missing, for example when the slot was never created.
	/// </summary>
	private void ShowPurchseSuccessFX()
	{
		if (purchaseItemInfo == null)
		{
			return;
		}

		GameObject target = null;
		Transform pivotComplete = null;

		for (int i = 0; i < listPackages.Count; ++i)
		{
			if (listPackages[i].pid == purchaseItemInfo.pid)
			{
				target = goSlots[i];
				pivotComplete = ui.PivotComplteMark(i);
				break;
			}
		}

		if (target == null || pivotComplete == null)
		{
			return;
		}

		// The slot slides 800 units left over 0.2 seconds with an InBack ease, then the completion
		// effect spawns at that package's mark pivot; the slot is queued for destruction at close.
		blockedBySFX = true;
		
		listNeedToDestroy.Add(target);
		target.transform.DOLocalMoveX(-800f, 0.2f, false)
			.SetEase(Ease.InBack)
			.OnComplete(() =>
			{
				ShowCompleteFX(pivotComplete);
			});
	}

	private void ShowCompleteFX(Transform pivot)
	{
		GameObject fxSpawned = GameUtils.CreateFX(prefabFX_Completed);
		GameGlobalData.showWelcomebackCompleteFX = false;

		if (fxSpawned != null)
		{
			listNeedToDestroy.Add(fxSpawned);
			fxSpawned.transform.SetParent(pivot);
			fxSpawned.transform.localPosition = Vector3.zero;
			fxSpawned.transform.localScale = Vector3.one * 1.4f;
			// Turning the object off and then on runs its activation callbacks again, so the
			// effect plays from the start.
			fxSpawned.gameObject.SetActive(false);
			fxSpawned.SetActive(true);
			AudioManager.PlayEffect(SoundCommon.WELCOMEBACK_COMPLETE, false);
		}

		// When every package is bought, blockedBySFX stays set until the coroutine finishes;
		// otherwise the popup can be closed again right away.
		if (Singleton<EventSaleManager>.Instance.IsPurchasedAll())
		{
			StartCoroutine((showAllPacakgePurchased()));
		}
		else
		{
			blockedBySFX = false;
		}
	}

	/// <summary>
	/// Waits 1.5 seconds, shows the background, waits 1 second more, marks the sale complete and
	/// saves the pending reward, then queues popup 84 (EventSaleCompletePopup's id) and closes.
	/// blockedBySFX is cleared before Close so the close is not refused.
	/// </summary>
	IEnumerator showAllPacakgePurchased()
	{
		yield return new WaitForSeconds(1.5f);
		
		ui.ShowBG();
		
		yield return new WaitForSeconds(1.0f);

		Singleton<EventSaleManager>.Instance.SetPurchaseComplete();

		blockedBySFX = false;

		Singleton<EventSaleManager>.Instance.SaveNeedToReward();

		POPUP_DEFINE.Add(84);

		Close();
	}

	private void ShowPurchaseAllPacakgeFX()
	{

	}

	/// <summary>
	/// Handles a server failure after the store purchase or free claim by showing the game-server
	/// variant of the failure popup.
	/// </summary>
	private void OnSendBuyPacakgeFail()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

		SendCoinPurchaseFailEvent();

		// IAP이후 지급 실패 팝업 출력
		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
	}

	private void SpawnCoins()
	{
	}

	/// <summary>
	/// Checks all eight bundle fields; only id 10 has an effect, adding its count as seconds of
	/// free life.
	/// </summary>
	private void SetInfinitiItems()
	{
		if (purchaseItemInfo == null)
		{
			return;
		}

		CheckInfinityType(purchaseItemInfo.bundle_1_id, purchaseItemInfo.bundle_1_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_2_id, purchaseItemInfo.bundle_2_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_3_id, purchaseItemInfo.bundle_3_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_4_id, purchaseItemInfo.bundle_4_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_5_id, purchaseItemInfo.bundle_5_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_6_id, purchaseItemInfo.bundle_6_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_7_id, purchaseItemInfo.bundle_7_cnt);
		CheckInfinityType(purchaseItemInfo.bundle_8_id, purchaseItemInfo.bundle_8_cnt);
	}

	private void CheckInfinityType(int iid, int sec)
	{
		if (iid == 10)
		{
			SetInfinityLife(sec);
		}
	}

	/// <summary>
	/// If free life is already on, the seconds extend it; otherwise the life tick is reset first,
	/// then free life is switched on and the seconds added.
	/// </summary>
	private void SetInfinityLife(int sec)
	{
		if (Singleton<LifeManager>.Instance.isFreeLife == 1)
		{
			Singleton<LifeManager>.Instance.freeFeedTime += sec;
		}
		else
		{
			Singleton<LifeManager>.Instance.InitLifeTick();
			Singleton<LifeManager>.Instance.isFreeLife = 1;
			Singleton<LifeManager>.Instance.freeFeedTime += sec;
		}
	}

	private void SetPurchaseInfo(int pid, bool isSale = false)
	{
		if (purchaseItemInfo == null)
		{
			return;
		}

		GameGlobalData.coinPurchaseInfo = null;
		// The price is stored in hundredths: 499 gives "4.99", 500 gives "5" because "#.##" drops
		// trailing zeros, and 0 gives an empty string, which is replaced by "0.00".
		string price = ((float)purchaseItemInfo.price * 0.01).ToString("#.##");
		if (string.IsNullOrEmpty(price))
		{
			price = "0.00";
		}

		GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(purchaseItemInfo.coin, price, pid, GameConstant.PURCHASE_COIN_USER_CLICK, isSale);

		SetGlobalProductType(pid);
		GameGlobalData.productSpecific = purchaseItemInfo.name;
	}

	/// <summary>
	/// pids 17 to 32 inclusive set LABOR_PACK; any other pid leaves productType as it was.
	/// </summary>
	private void SetGlobalProductType(int pid)
	{
		if (17 <= pid && pid <= 32)
		{
			GameGlobalData.productType = GameGlobalData.eProductType.LABOR_PACK;
		}
	}

	/// <summary>
	/// Fails if either list cannot be fetched; both are passed by ref for the manager to fill.
	/// </summary>
	private bool GetData()
	{
		if (!Singleton<EventSaleManager>.Instance.TryToGetEventSalePackageList(ref listPackages))
		{
			return false;
		}
		
		if (!Singleton<EventSaleManager>.Instance.TryToGetPurchasedInfo(ref listPurchasedInfo))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// blockedBySFX is checked before isTween, so a running success animation blocks closing even
	/// when no tween is active.
	/// </summary>
	public void Close()
	{
		if (blockedBySFX)
		{
			return;
		}

		if (isTween)
		{
			return;
		}
		
		isTween = true;
		ui.Tween.ClosePopup(new Action(TweenCompClose));
	}

	/// <summary>
	/// Runs after the close tween, and also directly when InitPopup fails. It unhooks the manager
	/// callbacks only if ui exists, destroys spawned effects and slot views, and releases the
	/// blocker only when no popup is queued.
	/// </summary>
	private void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);

		if (ui != null)
		{
			Singleton<EventSaleManager>.Instance.CancelAssignTitleImage(ui.SetTitleImage);
			Singleton<EventSaleManager>.Instance.CancelAssignBGImage(ui.SetBGImage);
			Singleton<EventSaleManager>.Instance.UnsubscribeRemainTimeChangeEvent(OnEventSaleRemainTimeChange);
		}

		// In Unity a destroyed object compares equal to null, so entries already gone are skipped.
		for (int i = 0; i < listNeedToDestroy.Count; ++i)
		{
			if (listNeedToDestroy[i] != null)
			{
				UnityEngine.Object.DestroyImmediate(listNeedToDestroy[i]);
			}
		}

		for (int i = 0; i < goSlots.Length; ++i)
		{
			if (goSlots[i] != null)
			{
				UnityEngine.Object.DestroyImmediate(goSlots[i]);
			}
		}

		POPUP_DEFINE.POPUP_STATE = 0;

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}

	/// <summary>
	/// Marks the tracked purchase as failed and fills in the product details, then clears the info
	/// so the failure is reported once.
	/// </summary>
	private void SendCoinPurchaseFailEvent()
	{
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_FAIL;
			SetGlobalProductType(purchaseItemInfo.pid);
			GameGlobalData.productSpecific = purchaseItemInfo.name;
			GameGlobalData.coinPurchaseInfo = null;
		}
	}
}
