/*
 * Drives the lobby options popup. ShowPopup runs InitPopup, which copies the global sound, effect
 * and hint flags and the Facebook login state into paired on/off objects and labels, then plays an
 * open tween. The private isTween flag stays set while a tween or a locale change runs, and every
 * handler returns early while it is set, until TweenComp, TweenCompClose or OnLangChange clears
 * it. Toggle buttons write both GameGlobalData and LocalDataManager. The language panel lists
 * locales from langCodes and changes locale through a LocaleManager callback. A hidden button,
 * shown only for listed uids, toggles a debug object after five taps.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml.Serialization;

public class OptionPopup : PopupSingleton<OptionPopup>
{
    protected OptionPopup()
    {
    }

    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Set from the start of an open or close tween, or a language change, until its completion
    /// callback clears it; every public handler checks it first.
    /// </summary>
    bool isTween = false;

    public GameObject SoundOnObject;
    public GameObject SoundOffObject;
    public GameObject EffectOnObject;
    public GameObject EffectOffObject;
    public GameObject HintOnObject;
    public GameObject HintOffObject;

    public Text VersionText;
    public Text CA_UidText;
    public Text FB_UidText;
    public Text FaceBookText;
    public GameObject presentObj;

    [Header("LanguagePopup")]

    public GameObject languagePopup;
    /// <summary>
    /// These four lists are read at the same index as langCodes in ToggleLanguageButton, so each
    /// needs at least as many entries as langCodes, and langCodes[idx] gives the locale for
    /// OnLanguageSelect(idx).
    /// </summary>
    public List<Toggle> langToggles = new List<Toggle>();
    public List<LocaleManager.LOCALE_CODE> langCodes = new List<LocaleManager.LOCALE_CODE>();
    public List<GameObject> listLocks = new List<GameObject>();
    public List<GameObject> listCheck = new List<GameObject>();

    [Header("STRING_ID")]
    [SerializeField] string strID_FBLogin;
    [SerializeField] string strID_FBLogout;

    public GameObject txtComingSoon;

    public GameObject GoogleLoginObj;
    public GameObject GoogleLogOutObj;

    [SerializeField] private UIShareButton shareButtonScript;


    //Test Stuff
    public GameObject TestButton;
    /// <summary>
    /// Compared by exact string equality against userInfo.ca_uid; only matching users get
    /// TestButton.
    /// </summary>
    private string[] TelviLixUID = { "430", "9", "2" };
    private int testTouchCount;
    /// <summary>
    /// Resets the tap counter whenever the button is shown, so each opening starts a fresh count.
    /// </summary>
    private void InitTestButton()
    {
        if (isTelvilixMember(Singleton<NetworkManager>.Instance.userInfo.ca_uid)) {
            testTouchCount = 0;
            TestButton.SetActive(true);
        } else {
            TestButton.SetActive(false);
        }
    }

    private bool isTelvilixMember(string uid)
    {
        for (int i = 0; i < TelviLixUID.Length; i++) {
            if (TelviLixUID[i] == uid) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Acts on every fifth tap: tap five takes the count to 5, passes the &gt; 4 test and resets it
    /// to 0. If the Lobby cheat object is hidden, it creates a new GameObject with SRDebuggerInit
    /// under GameStart, shows the object and sets isRealServerCheat; otherwise it hides the object
    /// and clears the flag, leaving any created GameObject in place.
    /// </summary>
    public void ClickTestTouch()
    {
        testTouchCount += 1;
        if (testTouchCount > 4) {
            testTouchCount = 0;
            if (!Singleton<Lobby>.Instance.CheatGameObj.activeSelf) {
                GameObject srObj = new GameObject("SRDebugger.Init");
                srObj.transform.parent = Singleton<GameStart>.Instance.gameObject.transform;
                srObj.AddComponent<SRDebugger.SRDebuggerInit>();
                Singleton<Lobby>.Instance.CheatGameObj.SetActive(true);
                GameGlobalData.isRealServerCheat = true;
            } else {
                Singleton<Lobby>.Instance.CheatGameObj.SetActive(false);
                GameGlobalData.isRealServerCheat = false;
            }
        }
    }

    /// <summary>
    /// Registers the share callback when the component wakes, before any share can start from this
    /// popup.
    /// </summary>
    void Awake()
    {
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
    }

    /// <summary>
    /// Closes the popup only for the ErrorAndroid and UnityStandalone results; for any other result
    /// it stays open.
    /// </summary>
    void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        Debug.LogFormat("호출 결과 : {0}", result);
        if (result == NativeShare.SharingResult.ErrorAndroid || result == NativeShare.SharingResult.UnityStandalone) {
            Close();
        }
    }

    /// <summary>
    /// Rebuilds the shown state on every opening, closing the language panel and refreshing its
    /// toggles first.
    /// </summary>
    void InitPopup()
    {
		languagePopup.SetActive (false);
		ToggleLanguageButton ();
        InitTestButton();
        // Flag and shown object are inverted: isBGM true hides SoundOnObject and shows
        // SoundOffObject, matching SoundOffButton, which sets isBGM to true. The effect and hint
        // pairs below follow the same pattern.
        if (GameGlobalData.isBGM)
            {
                SoundOnObject.SetActive(false);
                SoundOffObject.SetActive(true);
            }
            else
            {
                SoundOnObject.SetActive(true);
                SoundOffObject.SetActive(false);
            }

            if (GameGlobalData.isEffect)
            {
                EffectOnObject.SetActive(false);
                EffectOffObject.SetActive(true);
            }
            else
            {
                EffectOnObject.SetActive(true);
                EffectOffObject.SetActive(false);
            }

            if (GameGlobalData.isHint)
            {
                HintOnObject.SetActive(false);
                HintOffObject.SetActive(true);
            }
            else
            {
                HintOnObject.SetActive(true);
                HintOffObject.SetActive(false);
            }

            // When not logged into Facebook, presentObj is shown and a login app event is sent
            // with 0; FacebookButton sends the same event with 1 on a real login attempt.
            if (FacebookManager.Instance.isFBLogin == false) { presentObj.SetActive(true); Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Lobby_Option", 0); }
            else { presentObj.SetActive(false); }

            VersionText.text = Version_TP.Instance.versionString;

            CA_UidText.text = "CA UID : " + LocalDataManager.Instance.GetCAUID();

            // The FB UID is shown only when fb_uid is non-null and the Facebook session is logged
            // in; a stored uid without a login gives an empty label.
            if (NetworkManager.Instance.userInfo.fb_uid != null) {
                FB_UidText.text = "FB UID : " + NetworkManager.Instance.userInfo.fb_uid;
                if (!FacebookManager.Instance.isFBLogin) {
                    FB_UidText.text = string.Empty;
                }
            } else {
                FB_UidText.text = string.Empty;
            }
            GoogleLoginObj.SetActive(false);
            GoogleLogOutObj.SetActive(false);
        }

        /// <summary>
        /// Sets POPUP_STATE to 11, shows the lobby blocker and fills the view through InitPopup,
        /// then marks isTween before starting the tween, so handlers stay blocked until TweenComp
        /// runs.
        /// </summary>
        public void ShowPopup()
        {
            if (isTween)
                return;

            FacebookManager.Instance.HardwareShareAppEvent("0-1. Lobby Option Popup Opened");

            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            POPUP_DEFINE.POPUP_STATE = 11;

            Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
            InitPopup();

			isTween = true;
            Switch.SetActive(true);
            GetComponent<PopupTween>().ShowPopup(TweenComp);

            // Reports the hint state on opening: KEEP-OFF when isHint is false, KEEP-ON otherwise.
            if (!GameGlobalData.isHint) FacebookManager.Instance.SendAppEventOptionPopup("KEEP-OFF");
            else FacebookManager.Instance.SendAppEventOptionPopup("KEEP-ON");

            UpdateLocaleText();
        }

        /// <summary>
        /// Uses the login string id when not logged in and the logout id when logged in, and does
        /// nothing if FaceBookText is unassigned. It runs on opening and again after a locale
        /// change, so the label follows the new language.
        /// </summary>
        private void UpdateLocaleText()
        {
            if(FacebookManager.Instance.isFBLogin == false)
            {
                if(FaceBookText != null)
			    {
				    LocaleManager.Instance.SetString(FaceBookText, strID_FBLogin);
			    }
            }
            else
            {
                if(FaceBookText != null)
			    {
				    LocaleManager.Instance.SetString(FaceBookText, strID_FBLogout);
			    }
            }
        }

        public void TweenComp()
        {
            isTween = false;
        }

        public void Close()
        {
            if (isTween)
                return;

            isTween = true;
            GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        }
        /// <summary>
        /// Clears isTween, hides Switch and resets POPUP_STATE to 0. The lobby blocker is hidden
        /// only when POPUP_DEFINE.IsEmpty(), so a popup queued before closing, as FacebookButton
        /// does, keeps it up.
        /// </summary>
        public void TweenCompClose()
        {
            isTween = false;
            Switch.SetActive(false);
            POPUP_DEFINE.POPUP_STATE = 0;
            if (POPUP_DEFINE.IsEmpty())
            {
                Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            }
            
        }
        /// <summary>
        /// Sets isBGM to true, stores 0 through SetBgmData and starts a lobby track: lobbyBGMIDX 0
        /// picks LOBBY_BGM, any other value LOBBY_BGM_2.
        /// </summary>
        public void SoundOffButton()
        {
            if (isTween)
                return;

            SoundOnObject.SetActive(false);
            SoundOffObject.SetActive(true);

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
            GameGlobalData.isBGM = true;
            Singleton<LocalDataManager>.Instance.SetBgmData(0);

            if (GameGlobalData.lobbyBGMIDX == 0)
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
            }
            else
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
            }
        }

        /// <summary>
        /// Reverse of SoundOffButton: isBGM becomes false, 1 is stored and AudioManager.StopAll is
        /// called after the click sound is played.
        /// </summary>
        public void SoundOnButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            SoundOnObject.SetActive(true);
            SoundOffObject.SetActive(false);
            GameGlobalData.isBGM = false;
            Singleton<LocalDataManager>.Instance.SetBgmData(1);

            AudioManager.StopAll();
        }

        /// <summary>
        /// Effect and hint buttons use the same encoding as the BGM pair: flag true stores 0, flag
        /// false stores 1.
        /// </summary>
        public void EffectOffButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            EffectOnObject.SetActive(false);
            EffectOffObject.SetActive(true);
            GameGlobalData.isEffect = true;
            Singleton<LocalDataManager>.Instance.SetEffectData(0);
        }

        public void EffectOnButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            EffectOnObject.SetActive(true);
            EffectOffObject.SetActive(false);
            GameGlobalData.isEffect = false;
            Singleton<LocalDataManager>.Instance.SetEffectData(1);
        }

        /// <summary>
        /// Hint changes also send an ON or OFF app event matching the new isHint value.
        /// </summary>
        public void HintOffButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            HintOnObject.SetActive(false);
            HintOffObject.SetActive(true);

            GameGlobalData.isHint = true;
            FacebookManager.Instance.SendAppEventOptionPopup("ON");
            Singleton<LocalDataManager>.Instance.SetHintData(0);

        }

        public void HintOnButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            HintOnObject.SetActive(true);
            HintOffObject.SetActive(false);

            GameGlobalData.isHint = false;
            FacebookManager.Instance.SendAppEventOptionPopup("OFF");
            Singleton<LocalDataManager>.Instance.SetHintData(1);
        }

        /// <summary>
        /// Logs in when not logged into Facebook; when logged in, it sets the logout flag, logs out
        /// and closes. With no network it instead closes and queues ids 11 and 4, in that order, on
        /// POPUP_DEFINE, the same offline path HelpMessageButton and FAQMessageButton take.
        /// </summary>
        public void FacebookButton()
        {
            if (isTween)
                return;
            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Close();
                POPUP_DEFINE.Add(11);
                POPUP_DEFINE.Add(4);
                return;
            }


            if (!FacebookManager.Instance.isFBLogin)
            {
                Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Lobby_Option", 1);
                FacebookManager.Instance.CallFBLogin(null);
            }
            else
            {
                // FB 로그인 해제 
                NetworkManager.Instance.fbLogoutFlag = true;
                Singleton<FacebookManager>.Instance.CallFBLogout();

                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
                Close();
            }
        }

        public void HelpMessageButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Close();
                POPUP_DEFINE.Add(11);
                POPUP_DEFINE.Add(4);
                return;
            }

            CustomerSupportManager.ShowSupportRequest();
        }


        public void FAQMessageButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Close();
                POPUP_DEFINE.Add(11);
                POPUP_DEFINE.Add(4);
                return;
            }
            CustomerSupportManager.ShowHelpCenter();
        }


        /// <summary>
        /// Only plays the click sound; nothing else happens.
        /// </summary>
        public void CreditButton()
        {
            if (isTween)
                return;

            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        }

        public void OnLanguageButtonClick()
        {
            if (isTween)
                return;
            AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
            languagePopup.SetActive(true);
        }

        /// <summary>
        /// Returns while isTween is set, which is why OnLangChange clears isTween before calling
        /// it.
        /// </summary>
        public void OnLanguagePopupClose()
        {
            if (isTween) return;
            languagePopup.SetActive(false);
        }

        /// <summary>
        /// Sets isTween and shows the loading animation so no other handler acts during the change;
        /// the lock is released only in OnLangChange. The callback is subscribed before
        /// ChangeLocale so it is in place when the change completes.
        /// </summary>
        public void OnLanguageSelect(int idx)
        {
            if (isTween) return;
            isTween = true;

            NetworkManager.Instance.ShowLoadingAnimation(true, true);

            LocaleManager.LOCALE_CODE code = langCodes[idx];
		    ToggleLanguageButton ();
		    Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLangChange);
			Singleton<LocaleManager>.Instance.ChangeLocale (code, false);
        }

        /// <summary>
        /// Unsubscribes itself so later locale changes do not run it again, then refreshes the
        /// toggles and the Facebook label in the new locale and closes the panel.
        /// </summary>
        private void OnLangChange()
        {
            NetworkManager.Instance.ShowLoadingAnimation(false, false);
            isTween = false;
		    Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange (OnLangChange);

		    ToggleLanguageButton ();
		    UpdateLocaleText ();
		
		    OnLanguagePopupClose ();
        }

        /// <summary>
        /// A server language version of 0 locks an entry: toggle disabled and off, check hidden,
        /// lock shown, and the shared coming-soon text shown. Other entries are unlocked with their
        /// check shown, and only the current LocaleCode is turned on. Example: with three codes
        /// where only the second has version 0, txtComingSoon ends visible and at most one of the
        /// other two is on.
        /// </summary>
        private void ToggleLanguageButton()
	    {
            // 미오픈 언어 처리
            txtComingSoon.SetActive (false);

		    for(int i = 0; i < langCodes.Count; i ++)
		    {
                if (Singleton<LocaleManager>.Instance.GetServerLanguageVersion(langCodes[i]) == 0) {
                    txtComingSoon.SetActive (true);
                    langToggles [i].interactable = false;
                    langToggles [i].isOn = false;
                    listCheck [i].SetActive (false);
                    listLocks [i].SetActive (true);
                } else {
                    listLocks[i].SetActive (false);
                    listCheck[i].SetActive (true);
                    langToggles [i].interactable = true;
                    langToggles [i].isOn = false;

                    // 현재 언어와 비교하여 체크 상태 처리
                    if (langCodes [i] == LocaleManager.Instance.LocaleCode) {
                        langToggles [i].isOn = true;
                    }
                }

            }
        }
}
