/*
 * Drives the seven-day welcome-back popup: continue and close buttons, a remaining-time label, a
 * list of image-and-text pairs and a list of reward boxes. Pairs are filled and toggled by index,
 * with a guard against indexes past the end of the list and against null entries. GetBox hands out
 * a reward box for the caller to set up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIWelcomeback7DaysPopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Button btnContinue;
    [SerializeField] private Button btnClose;
    [SerializeField] private Text txtRemainTime;
    [SerializeField] private List<UIImageTextPair> listImgTxtPair;
    [SerializeField] private List<UIWelcomeback7DaysRewardBox> listRewardBox;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button BtnContinue
    {
        get
        {
            return btnContinue;
        }
    }

    public Button BtnClose
    {
        get
        {
            return btnClose;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetReaminTime(string text)
    {
        txtRemainTime.text = text;
    }

    public UIWelcomeback7DaysRewardBox GetBox(int index)
    {
        // No bounds check here: index must be within listRewardBox (for example, 0 to 6 when it
        // holds seven boxes), or the list throws ArgumentOutOfRangeException.
        return listRewardBox[index];
    }

    public void InitImageText(int index, Sprite sprite, string txt)
    {
        // An index at or past Count, or a null entry, is skipped without an error.
        if(index < listImgTxtPair.Count && listImgTxtPair[index] != null)
        {
            listImgTxtPair[index].Init(sprite, txt);
        }
    }

    public void SetActiveImageTextPair(int index, bool bActive)
    {
        if (index < listImgTxtPair.Count && listImgTxtPair[index] != null)
        {
            listImgTxtPair[index].gameObject.SetActive(bActive);
        }
    }

    public void SetActive(bool bActive)
    {
        // Toggles the popup's own GameObject.
        this.gameObject.SetActive(bActive);
    }
    #endregion
}
