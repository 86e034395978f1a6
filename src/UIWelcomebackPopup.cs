/*
 * Shows the welcome-back reward popup, built on UIBase, with a tween, a claim button, a reward
 * label, two reward objects and a reward position marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomebackPopup : UIBase
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private PopupTween tween;
    [SerializeField] private Button btnClaim;
    [SerializeField] private Transform trRewardPos;
    [SerializeField] private Text txtReward;
    [SerializeField] private GameObject goReward1;
    [SerializeField] private GameObject goReward2;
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

    public Button BtnClaim
    {
        get
        {
            return btnClaim;
        }
    }

    /// <summary>
    /// Returns the marker Transform itself, while RewardPosition returns a snapshot of its
    /// world-space position taken when read.
    /// </summary>
    public Transform RewardPosTrasnform
    {
        get
        {
            return trRewardPos;
        }
    }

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
    public void SetRewardText(string text)
    {
        txtReward.text = text;
    }

    /// <summary>
    /// The two reward objects are toggled independently, so showing one does not hide the other;
    /// the caller picks the combination.
    /// </summary>
    public void SetActiveReward1(bool bActive)
    {
        goReward1.SetActive(bActive);
    }

    public void SetActiveReward2(bool bActive)
    {
        goReward2.SetActive(bActive);
    }
    #endregion
}
