/*
 * Exposes the completion popup's PopupTween and OK button through read-only properties and holds
 * no logic of its own. Both references come from the Inspector and are returned as they are, so a
 * missing assignment reaches the caller as null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleCompletePopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private PopupTween tween;
    [SerializeField] private Button btnOK;      // 확인 버튼
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public PopupTween Tween
    {
        get
        {
            return tween;
        }
    }
    
    public Button OkButton
    {
        get
        {
            return btnOK;
        }
    }
    #endregion
}
