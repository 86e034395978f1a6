/*
 * Holds the challenge progress popup: an OK button, a remaining-time label and three
 * UIAwsChallengeProgressRow rows for the 30 level, 100 level and treasure entries. The rows are
 * public fields, so callers configure each row through its own methods rather than through this
 * class.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAwsChallengeProgress : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Button btnOK;

    [Header("Level 30")]
    public UIAwsChallengeProgressRow rowLv30;

    [Header("Level 100")]
    public UIAwsChallengeProgressRow rowLv100;

    [Header("Treasure")]
    public UIAwsChallengeProgressRow rowTreasure;

    [SerializeField] private Text txtRemainTime;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button uiBtnOK
    {
        get
        {
            return btnOK;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetRemainTime(string txtTime)
    {
        // The string is written as given; formatting the remaining time is left to the caller.
        txtRemainTime.text = txtTime;
    }
    #endregion
}
