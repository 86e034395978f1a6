/*
 * ShowPopup fills the price and the life count from the NetworkManager.lifeList entry whose iid is
 * 1, then runs the subclass's OnShow hook and tweens in. OnBuyButton checks three things in turn:
 * the network, full lives, then coins. Each failed check closes the shop and lists the popups to
 * show next; if every check passes, the purchase request is sent. OnPurchaseSuccessed and
 * OnPurchaseFailed handle the outcome. The subclasses supply the blocker, the heart target and the
 * heart scale, and isTween ignores calls made during a tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The life shop: refills the lives for coins (NetworkManager.SendLifeBuy, item 1 of the life list).
/// LifeShopPopup shows it in the lobby and InGameLifeShopPopup in the game; they differ only in their
/// blocker and in where the bought hearts fly to.
/// </summary>
public abstract class LifeShopPopupBase<T> : PopupSingleton<T> where T : MonoBehaviour
{
    public GameObject Switch;
    public GameObject Main;

    public Text txtPrice;
    public Text txtLifeCount;

    [Header("EarnEffect")]
    public Transform effectStartPos;

    /// <summary>
    /// True while a show or close tween runs; ShowPopup, Close and OnBuyButton do nothing while it
    /// is set.
    /// </summary>
    public bool isTween = false;

    protected const int LIFE_ITEM_ID = 1;
    /// <summary>
    /// Fallback heart count, used when the life list has no entry with iid 1 or the game variables
    /// have no EarnHeartShop.
    /// </summary>
    protected const int DEFAULT_LIFE_COUNT = 5;

    protected abstract void SetBlocker(bool isActive);
    protected abstract Transform GetHeartTarget();
    protected abstract float GetHeartScale();
    protected virtual void OnShow() { }
    protected virtual void OnClosed() { }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        SetBlocker(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIFESHOP;

        // The texts are refreshed on every opening, before the subclass's OnShow hook runs.
        InitPopup();
        OnShow();

        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
        {
            return;
        }

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;

        // OnClosed runs before the blocker check; in the game scene it hides the coin and life
        // counters.
        OnClosed();

        if (POPUP_DEFINE.IsEmpty())
        {
            SetBlocker(false);
        }
    }

    /// <summary>
    /// Buy button: refills the lives, or sends the player to the coin shop (and back here) when coins are short.
    /// </summary>
    public void OnBuyButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // The checks run in this order, so an offline player sees the connection popup even when
        // the lives are full.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            // The life shop is listed before the connection popup so that the shop can come back
            // after it.
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIFESHOP);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_CONNECTION);
            return;
        }

        if (Singleton<LifeManager>.Instance.IsLifeFull())
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_FULLLIFE);
            return;
        }

        // When the life list has no entry, the price is 0 and this check passes at any coin count
        // of 0 or more.
        if (Singleton<NetworkManager>.Instance.userInfo.coin < GetPrice())
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIFESHOP);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_COINSHOP);
            return;
        }

        // The shop stays open here; the purchase outcome handlers close it or leave it open.
        Singleton<NetworkManager>.Instance.SendLifeBuy();
    }

    /// <summary>
    /// The server refilled the lives: hearts fly to the life counter and the shop closes.
    /// </summary>
    public void OnPurchaseSuccessed()
    {
        Transform target = GetHeartTarget();
        if (target != null)
        {
            // The hearts start at effectStartPos, or at the popup itself when that is unset.
            Vector3 from = effectStartPos != null ? effectStartPos.position : transform.position;

            // Without EarnHeartShop the effect shows 5 hearts with time 0.
            int count = DEFAULT_LIFE_COUNT;
            float time = 0f;
            GameVariables variables = Singleton<LocalDataManager>.Instance.var;
            if (variables != null && variables.EarnHeartShop != null)
            {
                count = variables.EarnHeartShop.count;
                time = variables.EarnHeartShop.time;
            }

            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(target, Goods.Type.HEART, count, GetHeartScale(), from, target.position, time);
        }

        Close();
    }

    public void OnPurchaseFailed()
    {
        // When the network is still reachable, a failure changes nothing and the shop stays open.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIFESHOP);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_CONNECTION);
        }
    }

    void InitPopup()
    {
        if (txtPrice != null)
        {
            txtPrice.text = GetPrice().ToString();
        }

        if (txtLifeCount != null)
        {
            LifList_json info = FindLifeInfo();
            // An entry with life_cnt 5 shows "x5"; without an entry the default 5 is shown.
            txtLifeCount.text = "x" + (info != null ? info.life_cnt : DEFAULT_LIFE_COUNT).ToString();
        }
    }

    int GetPrice()
    {
        LifList_json info = FindLifeInfo();
        return info != null ? info.price : 0;
    }

    static LifList_json FindLifeInfo()
    {
        List<LifList_json> lifeList = Singleton<NetworkManager>.Instance.lifeList;
        if (lifeList == null)
        {
            return null;
        }

        // Find returns the first entry with iid 1, or null when there is none.
        return lifeList.Find(item => item.iid == LIFE_ITEM_ID);
    }
}
