/*
 * Builds and animates the coin shop popup from NetworkManager package and coin data. ShowPopup
 * stores an optional close callback and sets up the lobby or in-game blocker. InitPopup then
 * builds either a short tier list with a more button or the full list, depending on the public
 * isShowAll flag. Both builders destroy the Content children, instantiate prefabs at fixed
 * anchored positions and spawn a pooled effect on each package. When the close tween ends,
 * TweenCompClose clears the list and either hands the close callback to the coin ad popup and
 * queues it, or invokes the callback itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using System;
using PathologicalGames;

public class PackageCoinShop : PopupSingleton<PackageCoinShop>
{
    protected PackageCoinShop()
    {
    }


    public GameObject Switch;
    /// <summary>
    /// Set while an open or close tween runs; ShowPopup and Close return early while it is true.
    /// </summary>
    public bool isTween = false;

    private Dictionary<string, object> appEventPayload;
    /// <summary>
    /// A null argument is ignored, keeping any earlier payload; Close logs with the payload and
    /// then clears it.
    /// </summary>
    public void setAppEventPayload(Dictionary<string, object> p)
    {
        if(p!= null)appEventPayload = p;
    }

    public GameObject PrefabItemsPackageItem;
    public GameObject PrefabItemsCoinItem;
    public GameObject PrefabItemsMoreButton;
    public GameObject Content;


    public List<GameObject> listObj = new List<GameObject>();
    public bool isShowAll = false;
    /// <summary>
    /// Local y offsets for the package effects, five entries indexed by position in the full list
    /// and by pid - 12 in the tier list.
    /// </summary>
    private float[] fxY = new float[] { 113.1f, 120f, 107.6f, 107.6f, 105.3f };
    /// <summary>
    /// Set only by the more button, so ShowAllPackageItem marks didCLickMoreButton only when the
    /// full list came from a click, not from isShowAll.
    /// </summary>
    private bool isAbleClickMorebutton;


    private System.Action OnCloseHandler;

    /// <summary>
    /// isShowAll is a one-shot request: the full list is shown once and the flag is reset, so the
    /// next opening shows the tier list.
    /// </summary>
    void InitPopup()
    {
        isAbleClickMorebutton = false;
        GameGlobalData.isShowAllPackageItem = false;
        if (!isShowAll)
        {
            ShowTierPackageItem();
        }
        else
        {
            GameGlobalData.isShowAllPackageItem = true;
            ShowAllPackageItem();
            isShowAll = false;
        }

    }
    void ShowAllPackageItem()
    {
        if (isAbleClickMorebutton)
        {
            GameGlobalData.didCLickMoreButton = true;
        }

        // Unity's Destroy takes effect at the end of the frame, so old children go after the loop
        // while the items added below stay.
        foreach (Transform child in Content.transform)
            Destroy(child.gameObject);

        // Five packages with pid 16 down to 12 at y 849, 514, 179, -156 and -491. Effects run from
        // FX_CoinPackage5 to FX_CoinPackage1, and only the first item gets 2 as its second
        // argument.
        for (int i = 0; i < 5; i++)
        {
            GameObject obj = Instantiate(PrefabItemsPackageItem) as GameObject;
            obj.transform.SetParent(Content.transform, false);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (849 - 335 * i));

            var fx = PoolManager.Pools["PoolManager_Goods"].Spawn("FX_CoinPackage" + (5 - i).ToString());
            fx.SetParent(obj.transform);
            fx.localPosition = new Vector3(126.52f, fxY[i], -30);
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                fx.localScale = new Vector3(1, 1, 1);
                foreach (Transform c in fx)
                    c.localScale = new Vector3(1, 1, 1);
            }

            if (i == 0)
                obj.GetComponent<PackageItem>().SetItem(NetworkManager.Instance.packageList.Find(Item => Item.pid == (16 - i)), 2, i + 1);
            else
                obj.GetComponent<PackageItem>().SetItem(NetworkManager.Instance.packageList.Find(Item => Item.pid == (16 - i)), 0, i + 1);
        }
        // Six coin items with cid 1 to 6 at y -833 down to -1343 in steps of 102, given slot
        // numbers 6 to 11. Content is then sized to 2300 to fit the longer list.
        for (int i = 0; i < 6; i++)
        {
            GameObject obj = Instantiate(PrefabItemsCoinItem) as GameObject;
            obj.transform.SetParent(Content.transform, false);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-833 - (102 * i)));
            obj.GetComponent<CoinItem>().SetItem(NetworkManager.Instance.coinList.Find(Item => Item.cid == (1 + i)), (i + 6));
        }
        Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(4.31f, -614f);
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(470f, 2300f);
    }

    /// <summary>
    /// Reads shopPackageList and shopCoinList, which need at least two and three entries. idx = pid
    /// - 12 must be 0 to 4 to index fxY; for example, pid 14 gives idx 2, FX_CoinPackage3 and
    /// fxY[2] = 107.6.
    /// </summary>
    private void ShowTierPackageItem()
    {
        foreach (Transform child in Content.transform)
            Destroy(child.gameObject);

        for (int i = 0; i < 2; i++)
        {
            GameObject obj = Instantiate(PrefabItemsPackageItem) as GameObject;
            obj.transform.SetParent(Content.transform, false);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (230 - 335 * i));
            int idx = NetworkManager.Instance.shopListInfo.shopPackageList[i].pid - 12;
            var fx = PoolManager.Pools["PoolManager_Goods"].Spawn("FX_CoinPackage" + (idx + 1).ToString());

            fx.SetParent(obj.transform);

            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                fx.localScale = new Vector3(1, 1, 1);
                foreach (Transform c in fx)
                    c.localScale = new Vector3(1, 1, 1);
            }

            fx.localPosition = new Vector3(126.52f, fxY[idx], -30);

            if (i == 0)
                obj.GetComponent<PackageItem>().SetItem(NetworkManager.Instance.shopListInfo.shopPackageList[i], 1, i + 1);
            else
                obj.GetComponent<PackageItem>().SetItem(NetworkManager.Instance.shopListInfo.shopPackageList[i], 0, i + 1);
        }

        for (int i = 0; i < 3; i++)
        {
            GameObject obj = Instantiate(PrefabItemsCoinItem) as GameObject;
            obj.transform.SetParent(Content.transform, false);
            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-446 - 102 * i));
            obj.GetComponent<CoinItem>().SetItem(NetworkManager.Instance.shopListInfo.shopCoinList[i], (i + 3));
        }

        GameObject MoreButton = Instantiate(PrefabItemsMoreButton) as GameObject;
        MoreButton.transform.SetParent(Content.transform, false);
        MoreButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -492f);
        // Listeners are cleared before adding one, so a click runs only the full-list rebuild.
        MoreButton.GetComponent<Button>().onClick.RemoveAllListeners();
        MoreButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            isAbleClickMorebutton = true;
            ShowAllPackageItem();
        });


        Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(4.31f, 0);
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(470f, 1f);

    }

    /// <summary>
    /// Clears didCLickMoreButton and sets POPUP_STATE to 3. In the lobby it raises the lobby
    /// blocker and sets the depth; in any other scene it uses the GameManager blocker and coin UI.
    /// The Firebase event name differs by scene.
    /// </summary>
    public void ShowPopup(System.Action OnClose = null)
    {

        if (isTween)
            return;

        OnCloseHandler = OnClose;

        GameGlobalData.didCLickMoreButton = false;
        POPUP_DEFINE.POPUP_STATE = 3;
        Switch.SetActive(true);

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
            Singleton<Lobby>.Instance.SetTopUIDepth(0);
            AppEventManager.Instance.LogFirebaseEvent("OPEN_COIN_SHOP", appEventPayload, true);
        }
        else
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
            Singleton<GameManager>.Instance.CoinUI.SetActive(true);
            Singleton<AppEventManager>.Instance.LogFirebaseEvent("OPEN_COIN_SHOP_INGAME", appEventPayload, true );
        }


        isTween = true;
        InitPopup();
        GetComponent<PopupTween>().ShowPopup(TweenComp);

    }
    void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        
        AppEventManager.Instance.LogFirebaseEvent("CLOSE_COIN_SHOP", appEventPayload, true );
        appEventPayload = null;
    }
    /// <summary>
    /// If IsADAvailable passes and no coin ad is pending, the callback moves to CoinShopADPopup and
    /// id 63 is queued; POPUP_DEFINE is then not empty, so the blocker stays up. The last call runs
    /// the callback only if it was not moved.
    /// </summary>
    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = 0;

        isTween = false;

        foreach (Transform child in Content.transform)
            Destroy(child.gameObject);
        Switch.SetActive(false);

        if(IsADAvailable() && !Singleton<LifeManager>.Instance.isCoinADWaiting)
        {
            CoinShopADPopup.Instance.OnCloseHandler = OnCloseHandler;
            OnCloseHandler = null;
            POPUP_DEFINE.Add(63);
        }

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            if (POPUP_DEFINE.IsEmpty())
            {
                
                Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            }
   

            Singleton<Lobby>.Instance.SetTopUIDepth(1);
        }
        else
        {
            Singleton<GameManager>.Instance.CoinUI.SetActive(false);
            if (POPUP_DEFINE.IsEmpty())
            {
                Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
            }
        }

        if (OnCloseHandler != null)
            OnCloseHandler();
    }


    /// <summary>
    /// Every check must pass, and the ad-load check runs last. Registration age and level must be
    /// strictly above their thresholds, so a level equal to AD_For_Coin_UnlockLV is refused.
    /// </summary>
    private bool IsADAvailable()
    {
        if (AdManager.Instance.IsAdBlocked())
            return false;

        if (NetworkManager.Instance.userInfo.pay_count != 0) //결제이력이 있으면 대상에서 제외 
            return false;

        if (NetworkManager.Instance.ad_coin_available_cnt <= 0) //서버에 기록된 1일 수량 확인
            return false;

        if (NetworkManager.Instance.userInfo.reg_since_ago <= GameGlobalData.AD_For_Coin_SinceAgo) //가입 후 경과 시간으로 광고 시청 가능한 유저인지 판별
            return false;

        if (NetworkManager.Instance.userInfo.game_level <= GameGlobalData.AD_For_Coin_UnlockLV) // 레벨 제한 확인
            return false;

        if (!AdManager.Instance.IsAdLoaded()) //광고가 준비되지 않음.
            return false;

        return true;
    }

}
