/*
 * Shows the item-use bar during play, with one highlighted object for the chosen item. For ids 2,
 * 3, 4, 5 and 15, each slot shows either the owned count or an add marker, taken from the user's
 * item list. ShowPopup fills the slots through InitPopup and BotUIInit, then swaps one slot to a
 * free marker when a matching tutorial flag is set. CancelItem clears the item-mode flags in
 * GlobalDataManager, GameManager, GameGlobalData and InputManager and then closes. No tween runs:
 * TweenComp and TweenCompClose are called directly, so isTween is set and cleared within the same
 * call.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ItemUsePopup : Singleton<ItemUsePopup>
{
    public GameObject Switch;
    public GameObject Main;
    private bool isTween = false;

	//-------itemObj
	public GameObject itemObj1;
	public GameObject itemObj2;
	public GameObject itemObj3;
	public GameObject itemObj4;
	public GameObject itemObj5;

	//------itemCntObj
	public GameObject Item1CntObject;
	public GameObject Item2CntObject;
	public GameObject Item3CntObject;
	public GameObject Item4CntObject;
    public GameObject Item5CntObject;

    //------itemAddObj
    public GameObject Item1AddObject;
    public GameObject Item2AddObject;
    public GameObject Item3AddObject;
    public GameObject Item4AddObject;
    public GameObject Item5AddObject;

    //------ItemCnt
    public Text Item1Text;
    public Text Item2Text;
    public Text Item3Text;
    public Text Item4Text;
    public Text Item5Text;

    public GameObject FreeItem1Object;
    public GameObject FreeItem2Object;
    public GameObject FreeItem3Object;
    public GameObject FreeItem4Object;
    public GameObject FreeItem5Object;

    //--------ItemPos
    public RectTransform Item1Pos;
	public RectTransform Item2Pos;
	public RectTransform Item3Pos;
	public RectTransform Item4Pos;
	public RectTransform Item5Pos;

    protected ItemUsePopup()
    {
    }

    //-------BotUIInit
    private void BotUIInit()
    {
        // Slots 1 to 5 follow ids 2, 3, 4, 5 and 15. A count above zero shows the count object
        // with the number, and zero or less shows the add object. An id missing from myItemList
        // leaves its slot unchanged, and with duplicate ids the last entry wins.
        for (int i=0; i< NetworkManager.Instance.userInfo.myItemList.Count; i++)
        {
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 2)
            {
                if (NetworkManager.Instance.userInfo.myItemList[i].item_cnt> 0)
                {
                    Item1CntObject.SetActive(true);
                    Item1AddObject.SetActive(false);
                    Item1Text.text = NetworkManager.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item1CntObject.SetActive(false);
                    Item1AddObject.SetActive(true);
                }
            }
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 3)
            {
                if (NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item2CntObject.SetActive(true);
                    Item2AddObject.SetActive(false);
                    Item2Text.text = NetworkManager.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item2CntObject.SetActive(false);
                    Item2AddObject.SetActive(true);
                }
            }
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 4)
            {
                if (NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item3CntObject.SetActive(true);
                    Item3AddObject.SetActive(false);
                    Item3Text.text = NetworkManager.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item3CntObject.SetActive(false);
                    Item3AddObject.SetActive(true);
                }
            }
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 5)
            {
                if (NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item4CntObject.SetActive(true);
                    Item4AddObject.SetActive(false);
                    Item4Text.text = NetworkManager.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item4CntObject.SetActive(false);
                    Item4AddObject.SetActive(true);
                }
            }
            if (NetworkManager.Instance.userInfo.myItemList[i].iid == 15)
            {
                if (NetworkManager.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item5CntObject.SetActive(true);
                    Item5AddObject.SetActive(false);
                    Item5Text.text = NetworkManager.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item5CntObject.SetActive(false);
                    Item5AddObject.SetActive(true);
                }
            }

        }
    }


    /// <summary>
    /// Leaves item mode without using an item; does nothing while InputManager.isItemActive is set.
    /// </summary>
    public void CancelItem()
    {
		if(InputManager.Instance.isItemActive)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		// Has to run before isSapButton is cleared below. Only when that button was active are
		// GameManager.InitTile and InputManager.ResetShovelObject called.
		if(GlobalDataManager.Instance.isSapButton)
		{
			GameManager.Instance.InitTile();
			InputManager.Instance.ResetShovelObject();
		}

	    GlobalDataManager.Instance.isPunchGunButton = false;
        GlobalDataManager.Instance.isNetButton = false;
        GlobalDataManager.Instance.isDartButton = false;
        GlobalDataManager.Instance.isSapButton = false;
        GlobalDataManager.Instance.isScssorsButton = false;
        // Together with the flags around it, SetItemUse(false, -1) sets GameManager back to the
        // no-item state before the popup closes.
        GameManager.Instance.SetItemUse(false, -1);
        GameGlobalData.isUseInGameItem = false;

		GameGlobalData.isCheckItemTurn = false;

		InputManager.Instance.isItemTouchDown = false;
		Close();
    }

    /// <summary>
    /// BotUIInit runs first, then exactly one of the five item objects is shown for ids 2, 3, 4, 5
    /// or 15. Any other id leaves all five as they were.
    /// </summary>
    private void InitPopup(int itemIdx)
    {
        BotUIInit();
        if (itemIdx == 2)
        {
            itemObj1.SetActive(true);
            itemObj2.SetActive(false);
            itemObj3.SetActive(false);
            itemObj4.SetActive(false);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 3)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(true);
            itemObj3.SetActive(false);
            itemObj4.SetActive(false);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 4)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(false);
            itemObj3.SetActive(true);
            itemObj4.SetActive(false);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 5)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(false);
            itemObj3.SetActive(false);
            itemObj4.SetActive(true);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 15)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(false);
            itemObj3.SetActive(false);
            itemObj4.SetActive(false);
            itemObj5.SetActive(true);
        }
    }

    /// <summary>
    /// Returns early while isTween is set. All free markers are hidden, then at most one is shown:
    /// the first tutorial flag found true, checked in the order written, replaces that slot's count
    /// and add objects set by BotUIInit.
    /// </summary>
    public void ShowPopup(int itemIdx)
    {
        if (isTween)
            return;

        InitPopup(itemIdx);
        isTween = true;
        Switch.SetActive(true);

        FreeItem1Object.SetActive(false);
        FreeItem2Object.SetActive(false);
        FreeItem3Object.SetActive(false);
        FreeItem4Object.SetActive(false);
        FreeItem5Object.SetActive(false);

        if (GameGlobalData.isPunchGunTutorial)
        {
            FreeItem1Object.SetActive(true);
            Item1CntObject.SetActive(false);
            Item1AddObject.SetActive(false);
        }
        else if (GameGlobalData.isSandShovelGunTutorial)
        {
            FreeItem2Object.SetActive(true);
            Item2CntObject.SetActive(false);
            Item2AddObject.SetActive(false);
        }
        else if (GameGlobalData.isCrossDartTutorial)
        {
            FreeItem3Object.SetActive(true);
            Item3CntObject.SetActive(false);
            Item3AddObject.SetActive(false);
        }
        else if (GameGlobalData.isNetGunTutorial)
        {
            FreeItem4Object.SetActive(true);
            Item4CntObject.SetActive(false);
            Item4AddObject.SetActive(false);
        }
        else if (GameGlobalData.isScissorsTutorial)
        {
            FreeItem5Object.SetActive(true);
            Item5CntObject.SetActive(false);
            Item5AddObject.SetActive(false);
        }
        // Called directly instead of through a tween, so isTween is already false when ShowPopup
        // returns.
        TweenComp();
    }

    public void TweenComp()
    {
        isTween = false;
    }

	/// <summary>
	/// Closes at once through TweenCompClose, then calls InputManager.ResetItemFingerEffect.
	/// </summary>
	public void Close()
	{
		if(isTween)
			return;

		isTween = true;
		TweenCompClose();

		InputManager.Instance.ResetItemFingerEffect();
	}
	public void TweenCompClose()
	{		
		isTween = false;
		Switch.SetActive(false);
	}
}
