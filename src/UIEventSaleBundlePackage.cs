/*
 * Extends the shared sale package view with a price label, a package icon and a list of
 * image-and-text item entries. The item methods address entries by their position in listItems and
 * silently ignore any index outside the list, so callers can loop over more items than the prefab
 * holds without an exception.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIEventSaleBundlePackage : UIEventSalePackageBase
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Text txtPrice;
    [SerializeField] private Image imgPackageIcon;

    [SerializeField] private List<UIImageTextPair> listItems;
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetPrice(string price)
    {
        txtPrice.text = price;
    }

    public void SetPackageIcon(Sprite newSprite)
    {
        imgPackageIcon.sprite = newSprite;
    }

    /// <summary>
    /// UIImageTextPair 활성화/비활성화
    /// </summary>
    public void SetActiveItem(int idxItem, bool bActive)
    {
        // Accepts 0 through Count-1; with three entries, an index of 3 or -1 returns without
        // changing anything.
        if(idxItem < 0 || listItems.Count <= idxItem)
        {
            return;
        }

        listItems[idxItem].gameObject.SetActive(bActive);
    }
    
    /// <summary>
    /// 설정한 UIImageTextPair 에 이미지, 텍스트 설정
    /// </summary>
    public void SetItemImageText(int idxItem, Sprite sprite, string txt)
    {
        if (idxItem < 0 || listItems.Count <= idxItem)
        {
            return;
        }

        // The image and text are passed together to the entry's Init. This method does not change
        // the entry's visibility, which SetActiveItem controls.
        listItems[idxItem].Init(sprite, txt);
    }
    #endregion
}
