/*
 * Recommends one of three items, identified by iid 8, 6 and 7 and mapped to slots 0, 1 and 2 for
 * name, sprite and price. The player can use an owned item or buy one with coins. InitPopup picks
 * an owned item at random if any qualifies, otherwise a random item with the Buy button, unless
 * currentItem still holds an iid from a previous showing. Use and a successful purchase both set
 * the matching GameGlobalData.is_use_* flag, clear currentItem and close through Close1. Running
 * short of coins hands over to the coin shop through POPUP_DEFINE.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class InGameItemRecommedPopup : PopupSingleton<InGameItemRecommedPopup>
{
    public GameObject Switch;
    public GameObject Main;

    public bool isTween = false;
    /// <summary>
    /// Set true on each show and false once a buy request is sent, so repeated Buy presses do
    /// nothing until the popup is shown again.
    /// </summary>
    private bool isItem = true;

    public Text itemName;
    public Text itemDescription;

    public Sprite[] itemImage;
    public GameObject effect1;
    public GameObject effect2;
    public Image img1;
    public Image img2;
    public GameObject UseButtonObj;
    public GameObject BuyButtonObj;

    /// <summary>
    /// ItemBuyButton sets this to 1 before each buy; OnItemBuySuccessed reads ItemShop and
    /// fromPositions at buyItemIndex - 1, which is index 0.
    /// </summary>
    private int buyItemIndex = 1;

    public Transform[] fromPositions;
    public Vector3 move3Pos; //캐릭터 이동 아이템 : 단일수량

    public Text coinText;

    [Header("STRING_ID")]
    [SerializeField]
    private string strID_Move_Name;
    [SerializeField]
    private string strID_UFO_Name;
    [SerializeField]
    private string strID_TURTLE_Name;

    /// <summary>
    /// iid of the shown item, or 0 after use, purchase or Close. The coin-shortage path closes
    /// without clearing it, so the next showing picks the same item again.
    /// </summary>
    private int currentItem;

    protected InGameItemRecommedPopup()
    {
    }

    private void InitPopup()
    {
        GameGlobalData.recommed_retry_count = 0;
        int arrItem = 0;

        List<int> myItem = new List<int>();

        // An owned iid with a count above zero adds its slot. UFO (6) and turtle (7) are skipped
        // while their LifeManager buff flag is nonzero.
        for (int i = 0; i < NetworkManager.Instance.userInfo.myItemList.Count; i++)
        {
            //moveItem 0 / 8
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 8 && NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
            {
                myItem.Add(0);
            }

            //ufoItem 1 / 6
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 6 && NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
            {
                if (LifeManager.Instance.isUFOBuff == 0)    //ufo아이템 버프중이 아니면
                {
                    myItem.Add(1);
                }
            }

            //trunkItem 2 / 7
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 7 && NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
            {
                if (LifeManager.Instance.isTurtleBuff == 0)    //turtle아이템 버프중이 아니면
                {
                    myItem.Add(2);
                }
            }

        }

        bool useItemBuy = false;

        if (myItem.Count > 0)
        {
            // Records which path was taken, so that Close sends its event in the same argument
            // position: first for owned items, second for buy.
            GameGlobalData.is_use_item_buy = true;
            FacebookManager.Instance.SendAppEventStartItem("Popup Impression", "NULL", "NULL", "NULL", "NULL", "NULL");
        }
        else
        {
            GameGlobalData.is_use_item_buy = false;
            FacebookManager.Instance.SendAppEventStartItem("NULL", "Popup Impression", "NULL", "NULL", "NULL", "NULL");

            useItemBuy = true;
        }

        if (useItemBuy)
        {
            BuyButtonObj.SetActive(true);
            UseButtonObj.SetActive(false);
            // The integer Random.Range excludes its upper bound, giving 0, 1 or 2; likewise the
            // owned pick below never indexes past the last element.
            arrItem = Random.Range(0, 3);
        }
        else
        {
            BuyButtonObj.SetActive(false);
            UseButtonObj.SetActive(true);
            arrItem = myItem[Random.Range(0, myItem.Count)];
        }
        
        LocaleManager.Instance.UpdateFont(itemDescription);

        // A nonzero currentItem overrides the random slot, but the Use or Buy buttons chosen above
        // still follow ownership.
        if (currentItem == 8)
        {
            arrItem = 0;
        }
        else if (currentItem == 6)
        {
            arrItem = 1;
        }
        else if (currentItem == 7)
        {
            arrItem = 2;
        }

        if (arrItem == 0)
        {
            LocaleManager.Instance.SetString(itemName, strID_Move_Name);
            itemDescription.text = string.Format(LocaleManager.Instance.GetStr("Popup_Description_Item_Inducement_02"), itemName.text);
            img1.sprite = itemImage[0];
            img2.sprite = itemImage[0];

            // The price comes from the server item's bundle_1_price. If itemList has no iid 8
            // entry, the text falls back to 15, and to 20 for the other two items.
            currentItem = 8;
            //coin
            if (NetworkManager.Instance.itemList.Find(Item => Item.iid == 8) != null)
                coinText.text = NetworkManager.Instance.itemList.Find(Item => Item.iid == 8).bundle_1_price.ToString();
            else
                coinText.text = "15";
        }

        if (arrItem == 1)
        {

            LocaleManager.Instance.SetString(itemName, strID_UFO_Name);
            itemDescription.text = string.Format(LocaleManager.Instance.GetStr("Popup_Description_Item_Inducement_02"), itemName.text);
            img1.sprite = itemImage[1];
            img2.sprite = itemImage[1];

            currentItem = 6;
            //coin
            if (NetworkManager.Instance.itemList.Find(Item => Item.iid == 6) != null)
                coinText.text = NetworkManager.Instance.itemList.Find(Item => Item.iid == 6).bundle_1_price.ToString();
            else
                coinText.text = "20";
        }

        if (arrItem == 2)
        {

            LocaleManager.Instance.SetString(itemName, strID_TURTLE_Name);
            itemDescription.text = string.Format(LocaleManager.Instance.GetStr("Popup_Description_Item_Inducement_02"), itemName.text);
            img1.sprite = itemImage[2];
            img2.sprite = itemImage[2];

            currentItem = 7;
            //coin
            if (NetworkManager.Instance.itemList.Find(Item => Item.iid == 7) != null)
                coinText.text = NetworkManager.Instance.itemList.Find(Item => Item.iid == 7).bundle_1_price.ToString();
            else
                coinText.text = "20";
        }

        StartCoroutine("ShowAnimmation");
    }

    /// <summary>
    /// Shows effect1, plays the new-item sound after 0.3 s, and after another 0.7 s (1.0 s in
    /// total) swaps effect1 for effect2. WaitForSeconds runs on scaled time, so a time scale of 0
    /// holds the sequence.
    /// </summary>
    private IEnumerator ShowAnimmation()
    {
        effect1.SetActive(true);
        effect2.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        AudioManager.PlayEffect(SoundCommon.NEW_ITEM);
        yield return new WaitForSeconds(0.7f);
        effect1.SetActive(false);
        effect2.SetActive(true);
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        isItem = true;
        // The coin and life HUD appear with the popup and are hidden again in TweenCompClose.
        GameManager.Instance.CoinUI.SetActive(true);
        GameManager.Instance.LifeUI.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 49;
        GameManager.Instance.popUpBlocker.SetActive(true);
        InitPopup();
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
        if (GameGlobalData.is_use_item_buy)
        {
            FacebookManager.Instance.SendAppEventStartItem("Close Button Clicked", "NULL", "NULL", "NULL", "NULL", "NULL");
        }
        else
        {
            FacebookManager.Instance.SendAppEventStartItem("NULL", "Close Button Clicked", "NULL", "NULL", "NULL", "NULL");
        }


        // Clearing currentItem means the next showing picks freshly instead of repeating this
        // item.
        currentItem = 0;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Closes without analytics and without clearing currentItem. Callers that finished an action
    /// clear currentItem themselves before calling it.
    /// </summary>
    public void Close1()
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
        GameManager.Instance.CoinUI.SetActive(false);
        GameManager.Instance.LifeUI.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }

    public void ItemUseButton()
    {
        if (isTween)
        {
            return;
        }

        // All three flags are reset before one is set, so at most one is true; with currentItem 0,
        // all stay false.
        GameGlobalData.is_use_move_item = false;
        GameGlobalData.is_use_ufo_item = false;
        GameGlobalData.is_use_turtle_item = false;

        if (currentItem == 8)
        {
            GameGlobalData.is_use_move_item = true;
        }
        else if (currentItem == 6)
        {
            GameGlobalData.is_use_ufo_item = true;
        }
        else if (currentItem == 7)
        {
            GameGlobalData.is_use_turtle_item = true;
        }
        currentItem = 0;
        FacebookManager.Instance.SendAppEventStartItem("Use Button Clicked", "NULL", "NULL", "NULL", "NULL", "NULL");
        Close1();
    }

    public void ItemBuyButton()
    {
        if (!isItem)
        {
            return;
        }

        buyItemIndex = 1;
        // Looks up the server entry for currentItem. If no entry matches, the buy request is sent
        // with no coin check.
        for (int i = 0; i < NetworkManager.Instance.itemList.Count; i++)
        {
            if (NetworkManager.Instance.itemList[i].iid == currentItem)
            {
                if(buyItemIndex == 1)
                {
                    // Short of coins, for example 12 coins for a 20-coin item: the popup closes
                    // and adds 49 (this popup's own state value) and then 3 to POPUP_DEFINE. It
                    // sets CoinShopLocation to 2 and calls CheckStarterPack(1), keeping
                    // currentItem.
                    if (NetworkManager.Instance.userInfo.coin < NetworkManager.Instance.itemList[i].bundle_1_price)
                    {
                        Close1();
                        POPUP_DEFINE.Add(49);
                        GameGlobalData.CoinShopLocation = 2;
                        POPUP_DEFINE.Add(3);
                        NetworkManager.Instance.CheckStarterPack(1);
                        return;
                    }
                }
            }
        }
        FacebookManager.Instance.SendAppEventStartItem("NULL", "Buy Button Clicked", "NULL", "NULL", "NULL", "NULL");
        isItem = false;
        // OnItemBuySuccessed reads currentItem, so it has to run before Close or a new showing
        // changes it.
        NetworkManager.Instance.ItemBuy(currentItem, buyItemIndex, "recommended");
    }

    /// <summary>
    /// Maps the iid to a Goods type; all three items fly to move3Pos. With buyItemIndex 1, the
    /// count, duration and start point come from index 0. If currentItem is 0, the type stays NONE
    /// and no effect plays.
    /// </summary>
    public void OnItemBuySuccessed()
    {
        Goods.Type type = Goods.Type.NONE;
        Vector3 toPosition = transform.position;
        switch (currentItem)
        {
            case 8:
                type = Goods.Type.MOVE_3;
                toPosition = move3Pos;
                break;
            case 6:
                type = Goods.Type.UFO;
                toPosition = move3Pos;
                break;
            case 7:
                type = Goods.Type.TURTLE;
                toPosition = move3Pos;
                break;
        }

        if (type != Goods.Type.NONE && buyItemIndex != -1)
        {
            GoodsEarnManager.Instance.ShowEarnEffect(transform,
                type,
                LocalDataManager.Instance.var.ItemShop[buyItemIndex-1].count,
                LocalDataManager.Instance.var.ItemShopScaleInGame,
                fromPositions[buyItemIndex - 1].position,
                toPosition,
                LocalDataManager.Instance.var.ItemShop[buyItemIndex-1].time,
                GameConstant.EARN_GOODS_MOVE_AROUND_SPEED,
                LocalDataManager.Instance.var.ItemShopMoveSpeed);
        }

        // Marks the bought item for use exactly as ItemUseButton does, then closes through Close1.
        GameGlobalData.is_use_move_item = false;
        GameGlobalData.is_use_ufo_item = false;
        GameGlobalData.is_use_turtle_item = false;

        if (currentItem == 8)
        {
            GameGlobalData.is_use_move_item = true;
        }
        else if (currentItem == 6)
        {
            GameGlobalData.is_use_ufo_item = true;
        }
        else if (currentItem == 7)
        {
            GameGlobalData.is_use_turtle_item = true;
        }
        currentItem = 0;

        Close1();
    }
}
