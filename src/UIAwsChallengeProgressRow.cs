/*
 * Controls one row of the challenge progress view: a slider, a progress label, reward and sold-out
 * icons, a gift card image and a Go button. SetSoldOut combines several of the single setters into
 * one sold-out state, while the other methods set each part on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAwsChallengeProgressRow : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Slider slider;
    [SerializeField] private Text txtProgress;
    [SerializeField] private GameObject goRewardIcon;
    [SerializeField] private GameObject goSoldOutIcon;
    [SerializeField] private Image imgGiftCard;
    [SerializeField] private Button btnGo;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button ButtonGo
    {
        get
        {
            return btnGo;
        }
    }
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetActiveRow(bool bActive)
    {
        this.gameObject.SetActive(bActive);
    }

    public void SetActiveSliderValue(float value)
    {
        slider.value = value;
    }

    /// <summary>
    /// txtProgress 에 Text 설정 
    /// </summary>
    public void SetProgressText(string text)
    {
        txtProgress.text = text;
    }

    public void SetActiveRewardIcon(bool bActive)
    {
        goRewardIcon.SetActive(bActive);
    }

    public void SetActiveSoldOutIcon(bool bActive)
    {
        goSoldOutIcon.SetActive(bActive);
    }

    public void SetActiveGoButton(bool bActive)
    {
        // Changes only whether the button reacts to clicks; the button stays visible either way.
        btnGo.interactable = bActive;
    }

    public void SetSoldOut(bool bSoldOut)
    {
        // Only the sold-out case overwrites the label and the slider. Passing false leaves both as
        // they were, so a caller clearing the state must set them again with SetProgressText and
        // SetActiveSliderValue.
        if(bSoldOut == true)
        {
            txtProgress.text = "Challenge ended";
            slider.value = 0;
        }

        SetActiveGoButton(!bSoldOut);
        SetActiveSoldOutIcon(bSoldOut);

        // Dims the gift card to half opacity when sold out and restores full opacity otherwise;
        // the color channels are reset to white, which replaces any tint set elsewhere.
        imgGiftCard.color = new Color(1, 1, 1, bSoldOut ? 0.5f : 1.0f);
    }
    #endregion
}
