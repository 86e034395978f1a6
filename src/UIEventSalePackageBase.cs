/*
 * Base view shared by the coin and bundle sale cards, holding the buy button, sale tag, sale-rate
 * label and coin-count label that both use. The fields are private, so subclasses reach them only
 * through these methods and the BuyButton property.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSalePackageBase : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [Header("Base")]
    [SerializeField] private Button btnBuy;
    [SerializeField] private GameObject goSaleTag;
    [SerializeField] private Text txtSaleRate;
    [SerializeField] private Text txtCoinCount;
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
    public void SetActiveSaleTag(bool bActive)
    {
        goSaleTag.SetActive(bActive);
    }
    
    public void SetSaleRate(string rate)
    {
        txtSaleRate.text = rate;
    }

    public void SetCoinCount(int count)
    {
        // Takes an int and writes its plain ToString form, so 1200 shows as "1200" with no
        // grouping separators; the rate, by contrast, arrives already formatted.
        txtCoinCount.text = count.ToString();
    }
    #endregion
}
