/*
 * Fills in the reward popup's price, description and button labels from one call and exposes the
 * earn-reward button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAwsChallengeReward : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Button btnEarnReward;
    [SerializeField] private Text txtRewardPrice;
    [SerializeField] private Text txtRewardDesc;
    [SerializeField] private Text txtRewardButton;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button uiBtnEarnReward
    {
        get
        {
            return btnEarnReward;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    /// <summary>
    /// UI 초기값 설정
    /// </summary>
    public void SetRewardInfo(int level, int price, string desc)
    {
        // For price 5 the price label reads "$5" and the button reads "Accept your $5 gift card";
        // the literal dollar sign sits before the interpolated value.
        txtRewardPrice.text = $"${price}";
        // desc is used as a composite format string with level as {0}, so "Reach level {0}" with
        // level 30 becomes "Reach level 30". A stray brace or a placeholder beyond {0} makes
        // string.Format throw FormatException.
        txtRewardDesc.text = string.Format(desc, level);
        txtRewardButton.text = $"Accept your ${price} gift card";
    }
    #endregion
}
