/*
 * Sets up Unity IAP with a fixed catalog of consumable products, then serves as the store listener
 * for initialization, purchase and failure callbacks. Awake builds the catalog and starts
 * initialization. OnInitialized stores the controller that the price getters and PurchaseItem
 * depend on, and IsReady reports the outcome. PurchaseItem puts the caller's callbacks in shared
 * fields before it starts a purchase, so ProcessPurchase and OnPurchaseFailed report to the most
 * recent buyer. A failed purchase also resets the global coin purchase state, sends a network log
 * and hides the loading animation.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.Purchasing;


public class InAppManager : Singleton<InAppManager>, IStoreListener
{
    /// <summary>
    /// Each PurchaseItem call sets this and nothing clears it, so it stays assigned for later
    /// purchases until the next call replaces it.
    /// </summary>
    public Action<PurchaseEventArgs> OnPurchased;
    public Action<Product, PurchaseFailureReason> purchaseFailedHandler;
    
    /// <summary>
    /// Null until OnInitialized runs, and the getters return fallback values while it is null.
    /// </summary>
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    
    protected InAppManager() { } // guarantee this will always be a singleton only - can't use the constructor!

    /// <summary>
    /// True only after OnInitialized, and OnInitializeFailed sets it back to false.
    /// </summary>
    public bool IsReady = false;


    public void Awake()
    {
        IniyIAP();
    }
    
    
    public void IniyIAP()
    {
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        builder.AddProduct("mc_coin_60", ProductType.Consumable);
        builder.AddProduct("mc_coin_110", ProductType.Consumable);
        builder.AddProduct("mc_coin_230", ProductType.Consumable);
        builder.AddProduct("mc_coin_500", ProductType.Consumable);
        builder.AddProduct("mc_coin_1100", ProductType.Consumable);
        builder.AddProduct("mc_coin_1650", ProductType.Consumable);
        builder.AddProduct("mc_starter_pack", ProductType.Consumable);
        builder.AddProduct("mc_toy_bundle_pack", ProductType.Consumable);
        builder.AddProduct("mc_super_bundle_pack", ProductType.Consumable);
        builder.AddProduct("mc_mega_bundle_pack", ProductType.Consumable);
        builder.AddProduct("mc_giant_bundle_pack", ProductType.Consumable);
        builder.AddProduct("mc_legendary_bundle_pack", ProductType.Consumable);
        foreach (string saleId in new[] { "tp_coin_60_sale", "tp_coin_110_sale", "tp_coin_230_sale", "tp_coin_500_sale", "tp_coin_1100_sale" })
            builder.AddProduct(saleId, ProductType.Consumable);
        // Adds each enum value from tp_exclusive_199 up to, but not including, BUNDLE_ID_END, and
        // uses its name as the product ID. The loop steps through the enum's numeric range, so
        // every value in that range needs a name that matches a store product.
        for (var bundle = EventSaleManager.BUNDLE_ID.tp_exclusive_199; bundle < EventSaleManager.BUNDLE_ID.BUNDLE_ID_END; bundle++)
            builder.AddProduct(bundle.ToString(), ProductType.Consumable);
        
        
        // Initialization is asynchronous, and the result arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.m_Controller = controller;
        this.m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        this.m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        IsReady = true;
        
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
            }
        }
    }
    
    /// <summary>
    /// Looks products up by their store-specific ID, while PurchaseItem uses the definition ID.
    /// Returns null before initialization.
    /// </summary>
    public Product GetProduct(string idString)
    {
        if (m_Controller is null)
            return null;
        
        return m_Controller.products.WithStoreSpecificID(idString);
    }
    
    /// <summary>
    /// Like the price and currency getters, returns a fallback value ("none" here) while the
    /// controller is not set.
    /// </summary>
    public string GetProductMoneyString(string idString)
    {
        Debug.Log("idString" + idString);
    
        if (m_Controller is null)
            return "none";
        
        return m_Controller.products.WithStoreSpecificID(idString).metadata.localizedPriceString;
    }

    public decimal GetProductPrice(string idString)
    {
        if (m_Controller is null)
            return 0;

        return m_Controller.products.WithStoreSpecificID(idString).metadata.localizedPrice;
    }
    
    public string GetProductCurrencyCode(string idString)
    {
        if (m_Controller is null)
            return string.Empty;
        
        return m_Controller.products.WithStoreSpecificID(idString).metadata.isoCurrencyCode;
    }
    
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // We return Complete, informing IAP that the processing on our side is done
        // and the transaction can be closed.

        if (OnPurchased != null)
        {
            OnPurchased(e);            
        }
        else
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log($"Purchase failed: " + item.definition.id);
        Debug.Log(r);
        
        // The step is marked as failed before the global reference is cleared, so other code that
        // still holds this object sees the failure.
        if(GameGlobalData.coinPurchaseInfo!=null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_FAIL;
            GameGlobalData.coinPurchaseInfo = null;
        }
        
        // Logs the reason to the server and hides the loading animation, then calls the failure
        // handler from PurchaseItem if one was given.
        Singleton<NetworkManager>.Instance.SendNetworkLog("9_99_InAppFail : "+ r, "0");
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        
        if (purchaseFailedHandler != null)
        {
            purchaseFailedHandler(item, r);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Billing failed to initialize!");
        // Any reason not listed here only gets the generic log line, and IsReady ends up false in
        // every case.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
        
        IsReady = false;
    }

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    /// iOS Specific.
    /// This is called as part of Apple's 'Ask to buy' functionality,
    /// when a purchase is requested by a minor and referred to a parent
    /// for approval.
    ///
    /// When the purchase is approved or rejected, the normal purchase events
    /// will fire.
    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    /// <summary>
    /// Replaces both stored callbacks, so a missing failure handler clears the old one, then starts
    /// the purchase by definition ID. Initialization must have succeeded first.
    /// </summary>
    public void PurchaseItem(string id, Action<PurchaseEventArgs> _onPurchased, Action<Product, PurchaseFailureReason> _onFailed = null)
    {
        OnPurchased = _onPurchased;
        purchaseFailedHandler = _onFailed;
        m_Controller.InitiatePurchase(m_Controller.products.WithID(id));
    }
}
