/*
 * Exposes the event button, shows the remaining seconds formatted by GameUtils.SecToMinSec, and
 * shows at most one tier image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMothersEventBtn : MonoBehaviour
{
    [SerializeField] Button btnMothersEvent;

    [SerializeField] Image[] aryTierImage;
    [SerializeField] Text txtRemainTime;

    public Button BtnMothersEvent { get { return btnMothersEvent; } }

    /// <summary>
    /// tier is one-based: tier 2 shows index 1 and hides the rest, and a tier outside 1 to Length
    /// hides every image.
    /// </summary>
    public void SetTier(int tier)
    {
        int tierIdx = tier - 1;
        for(int i=0; i<aryTierImage.Length; ++i)
        {
            aryTierImage[i].gameObject.SetActive(i == tierIdx);
        }
    }

    public void SetRemainTime(int sec)
    {
        txtRemainTime.text = GameUtils.SecToMinSec(sec);
    }
}
