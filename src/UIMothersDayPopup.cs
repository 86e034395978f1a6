/*
 * Shows a reward popup with a reward count label, close and claim buttons, and a marker Transform
 * for the reward's location.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMothersDayPopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Text txtRewardCount;
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnClaim;
    [SerializeField] private Transform trRewardPos;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button BtnClose
    {
        get
        {
            return btnClose;
        }
    }

    public Button BtnClaim
    {
        get
        {
            return btnClaim;
        }
    }

    /// <summary>
    /// Returns the marker's world-space position at the moment it is read, so a moved or
    /// re-laid-out popup gives the current point rather than a cached one.
    /// </summary>
    public Vector3 RewardPosition
    {
        get
        {
            return trRewardPos.position;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetRewardCount(int count)
    {
        // Writes the int with plain ToString; for example, 25 shows as "25" with no x prefix.
        txtRewardCount.text = count.ToString();
    }
    #endregion
}
