/*
 * Passive view for an offer popup with a shared title, claim and close buttons and a price field,
 * plus four content tabs: bonus item, package, coin with life, and coin only. The class holds no
 * state and never switches tabs itself. The caller activates the tabs it needs through the
 * SetActive methods and fills the matching texts with strings it has already formatted. Only the
 * title and the claim button text get a font refresh through LocaleManager; prices and counts are
 * written as given.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIOptimovePopup : MonoBehaviour
{
    [Header("공통")]
    [SerializeField]
    private Text txtTitle;

    [SerializeField]
    private Button btnClaim;

    [SerializeField]
    private Text txtClaimButton;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private GameObject goPriceField;

    [SerializeField]
    private Text txtOriginalPrice;

    [SerializeField]
    private Text txtSalePrice;


    [Header("보너스 아이템")]
    [SerializeField]
    private GameObject goBonusTab;

    [SerializeField]
    private Image imgBonusItem;

    [SerializeField]
    private Text txtBonusCount;

    [Header("특별패키지")]
    [SerializeField]
    private GameObject goPackageTab;

    [SerializeField]
    private Text txtPackageCoin;

    /// <summary>
    /// Entries of the package tab; the caller fills each one through PackageImageTextList with
    /// UIImageTextPair.Init.
    /// </summary>
    [SerializeField]
    private List<UIImageTextPair> listPackageImgText;

    [Header("코인/라이프")]
    [SerializeField]
    private GameObject goCoinLifeTab;

    [SerializeField]
    private Text txtCoin;

    [SerializeField]
    private Text txtLife;

    [Header("코인")]
    [SerializeField]
    private GameObject goCoinTab;


    [SerializeField]
    private Text txtCoinOnly;

   

    public void SetTitle(string value)
    {
        Singleton<LocaleManager>.Instance.UpdateFont(this.txtTitle);
        this.txtTitle.text = value;
    }

    /// <summary>
    /// The buttons are exposed so the owner can attach listeners, since the popup has no click
    /// handlers of its own.
    /// </summary>
    public Button ClaimButton { get { return this.btnClaim; } }

    public void SetClaimButtonText(string value)
    {
        Singleton<LocaleManager>.Instance.UpdateFont(this.txtClaimButton);
        this.txtClaimButton.text = value;
    }

    public Button CloseButton { get { return this.btnClose; } }

    public void SetActivePriceField(bool bActive)
    {
        this.goPriceField.SetActive(bActive);
    }

    public void SetOriginalPrice(string value)
    {
        this.txtOriginalPrice.text = value;
    }

    public void SetSalePrice(string value)
    {
        this.txtSalePrice.text = value;
    }

    public void SetActiveBonusTab(bool bActive)
    {
        this.goBonusTab.SetActive(bActive);
    }

    public void SetBonusItemIcon(Sprite icon)
    {
        this.imgBonusItem.sprite = icon;
    }

    /// <summary>
    /// Returns the bonus icon's world position rather than its local one.
    /// </summary>
    public Vector3 BonusItemIconWorldPos()
    {
        return this.imgBonusItem.transform.position;
    }

    public void SetBonusCount(string value)
    {
        this.txtBonusCount.text = value;
    }


    public void SetActivePackageTab(bool bActive)
    {
        this.goPackageTab.SetActive(bActive);
    }

    public void SetPackageCoinCount(string value)
    {
        this.txtPackageCoin.text = value;
    }

    public List<UIImageTextPair> PackageImageTextList { get { return this.listPackageImgText; } }



    public void SetActiveCoinLifeTab(bool bActive)
    {
        this.goCoinLifeTab.SetActive(bActive);
    }

    public void SetCoinCount(string value)
    {
        this.txtCoin.text = value;
    }

    public void SetLifeCount(string value)
    {
        this.txtLife.text = value;
    }

    public void SetActiveCoinTab(bool bActive)
    {
        this.goCoinTab.SetActive(bActive);
    }

    public void SetCoinOnlyCount(string value)
    {
        this.txtCoinOnly.text = value;
    }

}
