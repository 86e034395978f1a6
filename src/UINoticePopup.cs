/*
 * Fills the notice popup from a NoticeInfo_Json record and manages its image and loading
 * indicator. SetupUI resolves the title, subtitle and description through LocaleManager and hands
 * three pairs of reward id and amount to fixed slots. The image is set and cleared separately from
 * SetupUI, and SetActiveLoading shows or hides the loading object independently of the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UINoticePopup : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private Text txtTitle;     // 타이틀
    [SerializeField] private Text txtSubTitle;  // 서브 타이틀
    [SerializeField] private Text txtDesc;      // 설명

    [SerializeField] private RawImage rawImage; // 유아이 이미지

    [SerializeField] private Button btnOK;      // 확인 버튼

    [SerializeField] private GameObject goLoading;

    [SerializeField] private List<UINoticeSlot> listSlots = new List<UINoticeSlot>(); // 슬롯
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
    #endregion

    // ------------------------------------------------------------------
    #region Function
    // ------------------------------------------------------------------
    public void SetupUI(ref NoticeInfo_Json info)
    {
        // Fonts are updated before the text is assigned, so the localized strings are drawn with
        // the locale's font.
        Singleton<LocaleManager>.Instance.UpdateFont(txtTitle);
        Singleton<LocaleManager>.Instance.UpdateFont(txtSubTitle);
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);

        // The info fields are passed to GetStr as keys, and the strings it returns, not the raw
        // fields, are what the labels show.
        txtTitle.text = Singleton<LocaleManager>.Instance.GetStr(info.top_title);
        txtSubTitle.text = Singleton<LocaleManager>.Instance.GetStr(info.desc_title);
        txtDesc.text = Singleton<LocaleManager>.Instance.GetStr(info.desc);

        // listSlots needs at least three entries; each slot hides itself when its reward id is 0.
        listSlots[0].Setup(info.reward_1, info.reward_1_num);
        listSlots[1].Setup(info.reward_2, info.reward_2_num);
        listSlots[2].Setup(info.reward_3, info.reward_3_num);
    }

    public void SetTexture(Texture2D texture)
    {
        rawImage.texture = texture;
    }

    public void SetActiveLoading(bool bActive)
    {
        goLoading.SetActive(bActive);
    }

    public void RefreshTexture()
    {
        // Clearing to null leaves the RawImage with no texture, so the previous image is not shown
        // while a new one is set.
        rawImage.texture = null;
    }
    #endregion
}
