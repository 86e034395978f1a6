/*
 * Shows one one-clear step as a background animation and a hat animation plus three reward items.
 * Initialize fills the items from a OneClearBoosterRewardInfo and hides the effects. After that,
 * ActivateStepUpFX or ActiveStayFX turns the effects on and lights the glow on the items that
 * Initialize left visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UIOneClearSlot : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region InspectorField
    // ------------------------------------------------------------------
    [SerializeField] private Animator animFXBg;
    [SerializeField] private Animator AnimFXHat;

    [SerializeField] private UIOneClearRewardItem[] rewardItems;
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void Initialize(ref OneClearBoosterRewardInfo info)
    {
        SetActiveFX(false);

        // Always walks three positions, matching the three rewardItems; any listID entries past
        // the third are not shown.
        for (int i = 0; i < 3; ++i)
        {
            // listCount is read at the same index, so it must have at least as many entries as
            // listID.
            if (i < info.listID.Count)
            {
                int id = info.listID[i];
                int count = info.listCount[i];

                // An id or count of 0 means no reward; for example, id 2 with count 0 falls
                // through to the hide below.
                if (id != 0 && count != 0)
                {
                    rewardItems[i].gameObject.SetActive(true);
                    rewardItems[i].SetActiveGlow(false);

                    rewardItems[i].SetIcon(id);
                    rewardItems[i].SetCount(count);
                    continue;
                }
            }
            
            rewardItems[i].gameObject.SetActive(false);
        }
    }

    public void ActivateStepUpFX()
    {
        SetActiveFX(true);

        for (int i = 0; i < 3; ++i)
        {
            // activeSelf reflects what Initialize showed, so hidden reward positions get no glow.
            if(rewardItems[i].gameObject.activeSelf == true)
            {
                rewardItems[i].SetActiveGlow(true);
            }
        }
    }

    public void ActiveStayFX()
    {
        SetActiveFX(true);

        // Both animators get IDLE on the frame after SetActiveFX enables them; Subscribe is needed
        // to start the sequence.
        Observable.NextFrame()
                  .Do(_ => this.animFXBg.SetBool("IDLE", true))
                  .Do(_ => this.AnimFXHat.SetBool("IDLE", true))
                  .Subscribe();

        for (int i = 0; i < 3; ++i)
        {
            if (rewardItems[i].gameObject.activeSelf == true)
            {
                rewardItems[i].SetActiveGlowIdle();
            }
        }
    }

    public void SetActiveFX(bool bActive)
    {
        this.animFXBg.gameObject.SetActive(bActive);
        this.AnimFXHat.gameObject.SetActive(bActive);
    }
    #endregion
}
