/*
 * Ranking popup view with a main toggle pair (world, friends) and a sub toggle trio (crystal,
 * gold, level), each with on/off graphics, plus one ranking tab view per sub toggle. Initialize
 * picks the default selection, resets the tab positions and wires listeners. These listeners react
 * only when a toggle turns on: they play a click sound and forward the choice through
 * notifyMainToggleOn or notifySubToggleOn. The owner decides what to show and drives the visuals
 * back through the SetActive and Set…ToggleOn methods. The close and login buttons forward to
 * RankingPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIRanking : MonoBehaviour {
    /// <summary>
    /// Club has no toggle in this view, so no listener here raises it.
    /// </summary>
    public enum eMainToggle
    {
        NONE = -1,

        WORLD,
        FRIENDS,
        Club,       // 동맹
    };

    public enum eSubToggle
    {
        NONE = -1,

        CRYSTAL,
        GOLD,
        LEVEL,
    };

    [SerializeField] private GameObject goWorldFriendsTab = null;
    [SerializeField] private GameObject toggleCrystalGoldLevel;
    [SerializeField] private GameObject goGuest = null;
    
    [Header("WORLD")]
    [SerializeField] private Toggle toggleWorld = null;
    [SerializeField] private GameObject goWorldOn = null;
    [SerializeField] private GameObject goWorldOff = null;

    [Header("FRIENDS")]
    [SerializeField] private Toggle toggleFriends = null;
    [SerializeField] private GameObject goFriendsOn = null;
    [SerializeField] private GameObject goFriendsOff = null;

    [Header("Crystal")]
    [SerializeField] private Toggle toggleCrystal = null;
    [SerializeField] private GameObject goCrystalOn = null;
    [SerializeField] private GameObject goCrystalOff = null;
    public ViewRankingTab viewCrystalTab = null;

    [Header("Gold")]
    [SerializeField] private Toggle toggleGold = null;
    [SerializeField] private GameObject goGoldOn = null;
    [SerializeField] private GameObject goGoldOff = null;
    public ViewRankingTab viewGoldTab = null;

    [Header("Level")]
    [SerializeField] private Toggle toggleLevel = null;
    [SerializeField] private GameObject goLevelOn = null;
    [SerializeField] private GameObject goLevelOff = null;
    public ViewRankingTab viewLevelTab = null;

    [Header("FB Permission")]
    public GameObject goPermission = null;

    /// <summary>
    /// Subscribers get only the newly selected tab; turn-off events are not forwarded.
    /// </summary>
    public Action<eMainToggle> notifyMainToggleOn;
    public Action<eSubToggle> notifySubToggleOn;

    /// <summary>
    /// Makes Initialize idempotent, so listeners are added only once even when a caller runs it
    /// before or after Awake.
    /// </summary>
    bool initialized = false;
    bool isGuest = false;

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (initialized) return;

        initialized = true;
        // Defaults are set before the listeners are attached, so these assignments raise no
        // notification and no click sound.
        toggleWorld.isOn = true;
        toggleFriends.isOn = false;

        toggleCrystal.isOn = true;
        toggleGold.isOn = false;
        toggleLevel.isOn = false;

        viewCrystalTab.InitPosition();
        viewGoldTab.InitPosition();
        viewLevelTab.InitPosition();

        toggleWorld.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn == true) OnMainToggleValueChanged(eMainToggle.WORLD);
        });

        toggleFriends.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn == true) OnMainToggleValueChanged(eMainToggle.FRIENDS);
        });

        toggleCrystal.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn == true) OnSubToggleValueChanged(eSubToggle.CRYSTAL);
        });

        toggleGold.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn == true) OnSubToggleValueChanged(eSubToggle.GOLD);
        });

        toggleLevel.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn == true) OnSubToggleValueChanged(eSubToggle.LEVEL);
        });
    }

    public void SetActiveWorldFriendsTab(bool value)
    {
        goWorldFriendsTab.SetActive(value);
    }

    private void OnMainToggleValueChanged(eMainToggle newToggle)
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        if (notifyMainToggleOn != null) notifyMainToggleOn(newToggle);
    }

    /// <summary>
    /// Assigning isOn fires the listeners, so switching tabs here plays the click sound and calls
    /// notifyMainToggleOn. Passing the tab that is already on changes nothing and notifies nothing,
    /// so a handler that calls back with the same value does not loop.
    /// </summary>
    public void SetMainToggleOn(eMainToggle newState)
    {
        toggleWorld.isOn = (newState == eMainToggle.WORLD);
        toggleFriends.isOn = (newState == eMainToggle.FRIENDS);
    }

    public void SetActiveWorldToggle(bool value)
    {
        goWorldOn.SetActive(value);
        goWorldOff.SetActive(!value);
    }

    public void SetActiveFriendsToggle(bool value)
    {
        goFriendsOn.SetActive(value);
        goFriendsOff.SetActive(!value);
    }

    private void OnSubToggleValueChanged(eSubToggle newToggle)
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        if (notifySubToggleOn != null) notifySubToggleOn(newToggle);
    }

    /// <summary>
    /// NONE matches no toggle, so SetSubToggleOn(NONE) turns all three off.
    /// </summary>
    public void SetSubToggleOn(eSubToggle newState)
    {
        toggleCrystal.isOn = (newState == eSubToggle.CRYSTAL);
        toggleGold.isOn = (newState == eSubToggle.GOLD);
        toggleLevel.isOn = (newState == eSubToggle.LEVEL);
    }

    public void SetActiveGuest(bool value)
    {
        goGuest.SetActive(value);
    }

    public void SetActivePermission(bool value)
    {
        goPermission.SetActive(value);
    }

    /// <summary>
    /// Unlike the main toggle setters, the sub toggle setters also show or hide the matching tab
    /// view.
    /// </summary>
    public void SetActiveCrystalToggle(bool value)
    {
        goCrystalOn.SetActive(value);
        goCrystalOff.SetActive(!value);
        viewCrystalTab.gameObject.SetActive(value);
    }

    public void SetActiveGoldToggle(bool value)
    {
        goGoldOn.SetActive(value);
        goGoldOff.SetActive(!value);
        viewGoldTab.gameObject.SetActive(value);
    }

    public void SetActiveLevelToggle(bool value)
    {
        goLevelOn.SetActive(value);
        goLevelOff.SetActive(!value);
        viewLevelTab.gameObject.SetActive(value);
    }

    #region BUTTON_CALLBACK

    /// <summary>
    /// Button callbacks reach the popup through its singleton rather than a held reference.
    /// </summary>
    public void OnCloseClick()
    {
        PopupSingleton<RankingPopup>.Instance.OnClose();
    }

    public void OnLoginClick()
    {
        PopupSingleton<RankingPopup>.Instance.OnFBLoginButton();
    }

    #endregion
}
