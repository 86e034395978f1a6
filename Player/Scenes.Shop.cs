using System;
using UnityEngine;

// The Shop part of the start's prefab table: coin shops, purchases, the event sale, rewarded ads and the gacha.
public static partial class Scenes
{
    static void AddShop()
    {
        // the lobby's coin and medal counters are nested canvases (the shops raise them above the popup); the store
        // (InAppManager) and the ads (AdManager) are up with the lobby, so prices and an ad are ready when a shop opens
        sceneSetups.TryGetValue("Lobby", out Action lobbySetup);
        SceneSetup("Lobby", () =>
        {
            lobbySetup?.Invoke();
            Lobby lobby = UnityEngine.Object.FindObjectOfType<Lobby>();
            foreach (RectTransform counter in new[] { lobby.CoinUI, lobby.HonorUI })
                if (counter != null && counter.GetComponent<Canvas>() == null)
                    counter.gameObject.AddComponent<Canvas>();
            _ = Singleton<InAppManager>.Instance;
            _ = Singleton<AdManager>.Instance;
        });

        // the package coin shop fills its list from the item prefabs it links
        Prefab("PackageCoinShop", "PackageCoinShop", "PopupTween", "PrefabItemsPackageItem=PackageItem", "PrefabItemsCoinItem=CoinItem",
            "PrefabItemsMoreButton=MoreButton");
        Prefab("PackageItem", "TagObject:Image", "PackageItem");
        Prefab("MoreButton", "Button");
        Length("PackageItem.ItemObject", 8);
        Length("PackageItem.ItemText", 8);
        Length("PackageItem.ItemImage", 8);
        // the event sale: its popup's face and its three package slots (free, coin and bundle package)
        Prefab("Prefabs/UI/EventSalePopup", "UIEventSalePopup");
        Length("UIEventSalePopup.listSlots", 3);
        Length("UIEventSalePopup.listCompleteMark", 3);
        Length("UIEventSalePopup.listPivotCompleteMark", 3);
        Prefab("EventSaleFreePackage", "UIEventSaleFreePackage");
        Prefab("EventSaleCoinPackage", "UIEventSaleCoinPackage");
        Prefab("EventSaleBundlePackage", "UIEventSaleBundlePackage");
        Length("UIEventSaleBundlePackage.listItems", 8);
        Prefab("Prefabs/UI/EventSaleCompletePopup", "UIEventSaleCompletePopup");

        // the gacha: its machine buttons animate; the balls it opens and the card idle effect are pool objects
        Prefab("GachaPopup", "MainCoinButtonObject:Animator", "MainFreeButtonObject:Animator", "MainSaleButtonObject:Animator",
            "GachaPopup", "PopupTween");
        Length("GachaPopup.freeItemImage", 3);
        Length("GachaPopup.coinItemImage", 6);
        foreach (string balls in new[] { "GoldOpenAniBallUpImage", "GoldOpenAniBallDownImage", "GoldIdleBallUpImage", "GoldIdleBallDownImage", "GoldIdleBallObject" })
            Length("GachaPopup." + balls, 3);
        Prefab("FX_GachaBallOpen", "GachaBallItem");
        Prefab("FX_GachaBallCardIdle", "GachaBallCard");

        // the rewarded ad popups' descriptions
        PrefabSetup("AdRewardPopup", go =>
        {
            foreach (string reward in new[] { "Item", "Heart", "Coin" })
                SetLobbyKey(go.GetComponent<AdRewardPopup>(), "strID_Reward_" + reward, "Popup_Description_RewardAd_" + reward);
        });
        PrefabSetup("AdExhaustedPopup", go => SetLobbyKey(go.GetComponent<AdExhaustedPopup>(), "strID_desc", "Popup_Description_RewardAd_Exhausted"));

        // the booster offered for an ad (or coins) on the level's start slide
        Prefab("InGameStartBooster", "InGameStartBoosterAD");

        // the classic coin shop: five coin rows, each with its sale marks and its coin effect
        foreach (string rows in new[] { "SaleLineObj", "Origin", "SaleLabelObj", "effectStartPos" })
        {
            Length("CoinShopPopup." + rows, 5);
            Length("InGameCoinShopPopup." + rows, 5);
        }
    }
}
