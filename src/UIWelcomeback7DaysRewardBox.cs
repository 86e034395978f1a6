/*
 * Controls one day box in the seven-day popup: the box sprite, a completed icon, an arrow and a
 * day label, plus a pivot Transform for a completion effect. Each setter changes one element, so a
 * box's full state is built up by several calls from whoever owns the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomeback7DaysRewardBox : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Image imgBox;
    [SerializeField] private GameObject goCompletedIcon;
    [SerializeField] private Transform trFXCompletedPivot;
    [SerializeField] private GameObject goArrow;
    [SerializeField] private Text txtDay;
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetBoxImage(Sprite newImage)
    {
        imgBox.sprite = newImage;
    }

    /// <summary>
    /// The completed icon and the arrow are set independently; nothing here hides one when the
    /// other is shown.
    /// </summary>
    public void SetActiveCompletedIcon(bool bActive)
    {
        goCompletedIcon.SetActive(bActive);
    }
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Transform FXCompletedPivot
    {
        get
        {
            // Returned as assigned; this class never moves or reads it.
            return trFXCompletedPivot;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetActiveArror(bool bActive)
    {
        goArrow.SetActive(bActive);
    }

    public void SetDayText(string txt)
    {
        // The day label is written as given, with no formatting.
        txtDay.text = txt;
    }
    #endregion
}
