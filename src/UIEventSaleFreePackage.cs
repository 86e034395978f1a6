/*
 * Shows a free package card with a buy button, a medal count label and a txtUnlimitLifeHour label.
 * Unlike the coin and bundle cards, it derives directly from MonoBehaviour rather than
 * UIEventSalePackageBase, so it has no sale tag, sale rate or coin count and declares its own
 * BuyButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleFreePackage : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Button btnBuy;
    [SerializeField] private Text txtMedalCount;
    [SerializeField] private Text txtUnlimitLifeHour;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button BuyButton
    {
        get
        {
            return btnBuy;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetMedalCount(string price)
    {
        // The parameter is named price, but its value goes straight into the medal count label as
        // given.
        txtMedalCount.text = price;
    }
    
    public void SetUnlimitLifeHour(string txt)
    {
        txtUnlimitLifeHour.text = txt;
    }
    #endregion
}
