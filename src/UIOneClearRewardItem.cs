/*
 * Shows one booster reward inside a one-clear slot: an icon, a count label with an x prefix and a
 * glow effect driven by an Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UIOneClearRewardItem : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region InspectorField
    // ------------------------------------------------------------------
    [SerializeField] private Animator animatorGlowFX;
    [SerializeField] private Image imgIcon;
    [SerializeField] private Text txtCount;
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetActiveGlow(bool bActive)
    {
        this.animatorGlowFX.gameObject.SetActive(bActive);
    }

    /// <summary>
    /// The glow object is activated now and its IDLE parameter is set on the next frame. The
    /// Subscribe call is what starts the NextFrame sequence; without a subscriber nothing runs.
    /// </summary>
    public void SetActiveGlowIdle()
    {
        SetActiveGlow(true);
        Observable.NextFrame()
                  .Do(_ => this.animatorGlowFX.SetBool("IDLE", true))
                  .Subscribe();
    }

    public void SetIcon(int id)
    {
        // id is 1-based: id 1 reads BoosterItemImage[0].
        this.imgIcon.sprite = Singleton<ImageManager>.Instance.BoosterItemImage[id-1];
    }

    public void SetCount(int count)
    {
        this.txtCount.text = $"x{count}";
    }
    #endregion
}
