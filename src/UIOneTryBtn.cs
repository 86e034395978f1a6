/*
 * Drives the one-clear button's lock icon, unlock-level text, remaining-time text and a row of hat
 * images, of which at most one shows. It subscribes to locale changes in Awake and unsubscribes on
 * destroy. On each change it refreshes both fonts and rebuilds the unlock-level text from
 * GameGlobalData.oneClearInfo.startLevel.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class UIOneTryBtn : MonoBehaviour
{
    [SerializeField] Button btnOneClear;

    [SerializeField] GameObject goLockIcon;
    [SerializeField] Text txtUnlockLevel;

    [SerializeField] Text txtRemain;
    [SerializeField] Image[] imgHats;

    public Button BtnOneClear { get { return btnOneClear; } }

    private void Awake()
    {
        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);
    }

    /// <summary>
    /// The unlock text is reformatted and not only given a new font, because its format string
    /// comes from the locale.
    /// </summary>
    void OnLocaleChange()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(txtUnlockLevel);
        SetUnlockLevelText(GameGlobalData.oneClearInfo.startLevel.Value);

        Singleton<LocaleManager>.Instance.UpdateFont(txtRemain);
    }

    /// <summary>
    /// Pairs with the subscription in Awake so a destroyed button no longer receives locale
    /// callbacks.
    /// </summary>
    private void OnDestroy()
    {
        if(Singleton<LocaleManager>.Instance != null)
        {
            Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);
        }
    }

    public void SetActiveLockIcon(bool bActive)
    {
        goLockIcon.SetActive(bActive);
    }

    public void SetActiveUnlockText(bool bActive)
    {
        txtUnlockLevel.gameObject.SetActive(bActive);
    }

    public void SetUnlockLevelText(int level)
    {
        txtUnlockLevel.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), level);
    }

    public void SetActiveRemainText(bool bActive)
    {
        txtRemain.gameObject.SetActive(bActive);        
    }

    public void SetRemainTime(int sec)
    {
        txtRemain.text = GameUtils.SecToDHMS(sec);
    }

    /// <summary>
    /// step is one-based: step 1 shows imgHats[0], and a step of 0 or above Length hides every hat.
    /// </summary>
    public void SetHatStep(int step)
    {
        for(int i=0; i<imgHats.Length; ++i)
        {
            imgHats[i].gameObject.SetActive(i == step-1);
        }
    }

    /// <summary>
    /// Tints all hats, hidden ones too, so the colour remains when SetHatStep switches the visible
    /// one.
    /// </summary>
    public void SetHatColor(Color color)
    {
        for (int i = 0; i < imgHats.Length; ++i)
        {
            imgHats[i].color = color;
        }
    }
}
