/*
 * Drives the one-clear popup: OK and close buttons, a progress slider with an animation curve,
 * three step slots and a remaining-time label. Initialize reads
 * GameGlobalData.oneClearInfo.rewardInfo and fills each step slot from the entry for its step.
 * After that, the step methods trigger effects on a slot chosen by a 1-based step number. The
 * curve is only stored and returned here; SetSliderValue sets the slider value directly.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIOneClearPopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region InspectorField
    // ------------------------------------------------------------------
    [SerializeField] private Button btnOK;
    [SerializeField] private Button btnClose;

    [SerializeField] private Slider slider;
    [SerializeField] private AnimationCurve curveSlider;
    
    [SerializeField] private UIOneClearSlot[] stepSlots;

    [SerializeField] private Text txtRemain;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button BtnOK
    {
        get
        {
            return btnOK;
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
    public void SetSliderValue(float value)
    {
        slider.value = value;
    }

    public void ActiveStepUpFX(int step)
    {
        // step is 1-based, so step 1 drives stepSlots[0] and step 3 drives stepSlots[2].
        this.stepSlots[step - 1].ActivateStepUpFX();
    }

    public void ActiveStayFX(int step)
    {
        this.stepSlots[step - 1].ActiveStayFX();
    }

    public void SetRemainTime(int sec)
    {
        txtRemain.text = GameUtils.SecToDHMS(sec);
    }

    public AnimationCurve CurveSilder
    {
        get
        {
            return this.curveSlider;
        }
    }

    public void Initialize()
    {
        int step = 0;
        // Steps 1 to 3 map to stepSlots[0] through stepSlots[2], so stepSlots needs at least three
        // entries.
        for(int i = 0; i < 3; ++i)
        {
            step = i + 1;
            // FirstOrDefault takes the first entry with a matching step. A duplicated step uses
            // only its first entry, and a missing step yields null.
            OneClearBoosterRewardInfo info = GameGlobalData.oneClearInfo.rewardInfo.FirstOrDefault(item => item.step == step);
            if(info == null)
            {
                Debug.LogErrorFormat("[Error] OneClearPopup step{0} reward information not found!!", step);
                // A missing step is logged and skipped, leaving that slot as it was while the
                // other steps still load.
                continue;
            }

            this.stepSlots[i].Initialize(ref info);
        }
    }
    #endregion
}
