using UnityEngine;

/// <summary>
/// The life shop in the game scene; it shows the coin and life counters while it is open.
/// </summary>
public class InGameLifeShopPopup : LifeShopPopupBase<InGameLifeShopPopup>
{
    protected InGameLifeShopPopup()
    {
    }

    protected override void SetBlocker(bool isActive)
    {
        GameManager.Instance.popUpBlocker.SetActive(isActive);
    }

    protected override Transform GetHeartTarget()
    {
        return GameManager.Instance.LifeUI.transform;
    }

    /// <summary>
    /// Falls back to scale 1 while the local variables are not loaded.
    /// </summary>
    protected override float GetHeartScale()
    {
        GameVariables variables = Singleton<LocalDataManager>.Instance.var;
        return variables != null ? variables.EarnHeartScaleInGame : 1f;
    }

    /// <summary>
    /// The counters are visible only while the shop is open. OnClosed hides them again.
    /// </summary>
    protected override void OnShow()
    {
        GameManager.Instance.CoinUI.SetActive(true);
        GameManager.Instance.LifeUI.SetActive(true);
    }

    protected override void OnClosed()
    {
        GameManager.Instance.CoinUI.SetActive(false);
        GameManager.Instance.LifeUI.SetActive(false);
    }
}
