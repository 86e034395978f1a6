/*
 * Shows a challenge info panel with three description objects and three sold-out markers, one pair
 * each for the 30 level, 100 level and treasure entries, plus an OK button. Each public setter
 * forwards to the private SetActiveGO helper. The sold-out setters also write the new flag to the
 * Unity console before toggling.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAwsChallengeInfo : MonoBehaviour
{
    // ------------------------------------------------------------------
    #region Field
    // ------------------------------------------------------------------
    [SerializeField] private GameObject goDesc30Lv;
    [SerializeField] private GameObject goDesc100Lv;
    [SerializeField] private GameObject goDescTreasure;

    [SerializeField] private GameObject goSoldoutLv30;
    [SerializeField] private GameObject goSoldoutLv100;
    [SerializeField] private GameObject goSoldoutLvTreasure;

    [SerializeField] private Button btnOK;
    #endregion

    // ------------------------------------------------------------------
    #region Property
    // ------------------------------------------------------------------
    public Button uiBtnOK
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
    public void SetActiveDescLv30(bool bActive)
    {
        SetActiveGO(goDesc30Lv, bActive);
    }
    public void SetActiveDescLv100(bool bActive)
    {
        SetActiveGO(goDesc100Lv, bActive);
    }
    public void SetActiveDescTreasure(bool bActive)
    {
        SetActiveGO(goDescTreasure, bActive);
    }
    public void SetActiveSoldoutLv30(bool bActive)
    {
        // Logs on every call, including repeated false values, so the console shows each sold-out
        // update in order.
        Debug.Log("LV30 Soldout : " + bActive);
        SetActiveGO(goSoldoutLv30, bActive);
    }
    public void SetActiveSoldoutLv100(bool bActive)
    {
        Debug.Log("Lv100 Soldout : " + bActive);
        SetActiveGO(goSoldoutLv100, bActive);
    }
    public void SetActiveSoldoutTreasure(bool bActive)
    {
        Debug.Log("Treasure Soldout : " + bActive);
        SetActiveGO(goSoldoutLvTreasure, bActive);
    }

    /// <summary>
    /// All six setters end here, so a change to how these objects are shown only has to be made in
    /// this one place.
    /// </summary>
    private void SetActiveGO(GameObject go, bool bActive)
    {
        go.SetActive(bActive);
    }
    #endregion
}
