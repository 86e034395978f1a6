/*
 * Presents the GDPR consent popup: an accept toggle and button, an OK button with separate on and
 * off visuals, header and footer texts, a policy button and its own Canvas. The controls are
 * exposed as read-only properties. This class itself only swaps the OK visuals, fills the texts
 * and sets the canvas order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGDPRPopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Toggle _toggleAccept;
    [SerializeField] private Button _btnAccpet;

    [SerializeField] private Button _btnOK_On;
    [SerializeField] private GameObject goButtonOK_On;
    [SerializeField] private GameObject goButtonOK_Off;

    [SerializeField] private Text txtHeaer;
    [SerializeField] private Text txtFooter;

    [SerializeField] private Button _btnPolicy;
    [SerializeField] private Canvas canvas;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Toggle ToggleAccept
    {
        get
        {
            return _toggleAccept;
        }
    }

    public Button BtnAccept
    {
        get
        {
            return _btnAccpet;
        }
    }

    public Button BtnOK_On
    {
        get
        {
            return _btnOK_On;
        }
    }

    public Button BtnPolicy
    {
        get
        {
            return _btnPolicy;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetActiveBtnOK(bool isOn)
    {
        // The on and off objects are always set to opposite states, so exactly one OK visual is
        // active after the call; the off visual has no Button reference here.
        goButtonOK_On.SetActive(isOn);
        goButtonOK_Off.SetActive(!isOn);
    }

    public void SetDesc(string descHeader, string descFooter)
    {
        // A null or empty argument keeps the text already in that label, so either part can be
        // updated alone; for example, SetDesc(null, footer) changes only the footer.
        if(string.IsNullOrEmpty(descHeader) == false)
        {
            txtHeaer.text = descHeader;
        }

        if(string.IsNullOrEmpty(descFooter) == false)
        {
            txtFooter.text = descFooter;
        }
    }

    /// <summary>
    /// 순서를 준다
    /// </summary>
    public void SetOrderInLayer(int order)
    {
        // Among canvases on the same sorting layer, a higher sortingOrder draws on top, so raising
        // this value places the popup above the others.
        canvas.sortingOrder = order;
    }
    #endregion
}
