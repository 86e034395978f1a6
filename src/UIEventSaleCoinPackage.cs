/*
 * Extends the shared sale package view with original price, sale price and txtUnlimitLifeHour
 * labels, each written as a string the caller has already formatted.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleCoinPackage : UIEventSalePackageBase
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Text txtOriginalPrice;
    [SerializeField] private Text txtSalePrice;
    [SerializeField] private Text txtUnlimitLifeHour;
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetOriginalPrice(string price)
    {
        // The original and sale prices are separate labels, and neither setter compares or formats
        // them, so keeping the two prices consistent is up to the caller.
        txtOriginalPrice.text = price;
    }

    public void SetSalePrice(string price)
    {
        txtSalePrice.text = price;
    }
    
    public void SetUnlimitLifeHour(string txt)
    {
        txtUnlimitLifeHour.text = txt;
    }
    #endregion
}
