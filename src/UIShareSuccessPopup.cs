/*
 * Shows a share success popup with a description, an image, and close and share buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShareSuccessPopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Text txtDesc;
    [SerializeField] private RawImage img;
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnShare;
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetDesc(string desc)
    {
        // The font is updated for the current locale before the text is set.
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);
        this.txtDesc.text = desc;

        // The Korean locale gets a line spacing of 1 and every other locale 0.75. The spacing
        // follows the LocaleCode at the time of the call, so a later locale change does not update
        // it.
        if (Singleton<LocaleManager>.Instance.LocaleCode == LocaleManager.LOCALE_CODE.ko)
        {
            this.txtDesc.lineSpacing = 1f;
        }
        else
        {
            this.txtDesc.lineSpacing = 0.75f;
        }
    }

    public void SetImage(Texture2D newTexture)
    {
        this.img.texture = newTexture;
    }

    public Button CloseButton
    {
        get
        {
            return this.btnClose;
        }
    }
    
    public Button ShareButton
    {
        get
        {
            return this.btnShare;
        }
    }
    #endregion
}
