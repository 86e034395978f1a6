/*
 * Exposes the purchase failure popup's description Text and its OK and close buttons. Callers get
 * the Text component itself rather than a setter, so they write the message and can change other
 * label properties directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIAPFailPopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Text txtDesc;
    [SerializeField] private Button _btnOK;
    [SerializeField] private Button _btnClose;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Text Desc
    {
        get
        {
            return txtDesc;
        }
    }

    public Button BtnOK
    {
        get
        {
            return _btnOK;
        }
    }

    public Button BtnClose
    {
        get
        {
            return _btnClose;
        }
    }
    #endregion
}
