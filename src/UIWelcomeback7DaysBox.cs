/*
 * Wraps a box that has a tap-to-open button, a claim button and an effect pivot. Each button is
 * toggled by turning its whole GameObject on or off rather than by changing its interactable flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomeback7DaysBox : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Transform fxPiviot;
    [SerializeField] private Button btnTapToOpen;
    [SerializeField] private Button btnClaim;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public void SetActive(bool bActive)
    {
        // Toggles this component's own GameObject, not just the buttons.
        this.gameObject.SetActive(bActive);
    }

    public Transform FxPivot
    {
        get
        {
            // Returned as assigned; this class never moves or reads it.
            return this.fxPiviot;
        }
    }

    public Button BtnTapToOpen
    {
        get
        {
            return this.btnTapToOpen;
        }
    }

    public void SetActiveBtnTapToOpen(bool bActive)
    {
        this.btnTapToOpen.gameObject.SetActive(bActive);
    }

    public Button BtnClaim
    {
        get
        {
            return this.btnClaim;
        }
    }

    public void SetActiveBtnClaim(bool bActive)
    {
        this.btnClaim.gameObject.SetActive(bActive);
    }
    #endregion
}
