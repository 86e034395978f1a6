/*
 * The lobby version of the life shop raises the lobby's blocker and sends bought hearts to the
 * lobby's heart position. They are scaled by EarnHeartScaleLobby, or by 1 when the game variables
 * are missing.
 */
using UnityEngine;

/// <summary>
/// The life shop in the lobby.
/// </summary>
public class LifeShopPopup : LifeShopPopupBase<LifeShopPopup>
{
    protected LifeShopPopup()
    {
    }

    protected override void SetBlocker(bool isActive)
    {
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(isActive);
    }

    protected override Transform GetHeartTarget()
    {
        return Singleton<Lobby>.Instance.HeartPos;
    }

    protected override float GetHeartScale()
    {
        GameVariables variables = Singleton<LocalDataManager>.Instance.var;
        return variables != null ? variables.EarnHeartScaleLobby : 1f;
    }
}
