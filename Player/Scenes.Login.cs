using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The Login part of the start's scene list and prefab table.
public static partial class Scenes
{
    static void AddLogin()
    {
        Scene("Login", "Login");
        SceneSetup("Login", WireLogin);
        // LocaleManager's fonts: 0 for the Latin languages, 1 for Korean (LocaleManager.SetFontIndex)
        Length("LocaleManager.fonts", 2);

        // the consent popups: COPPA's birth month and year wheels (rows made from goPrefabItem; the month wheel is
        // endless), GDPR's accept toggle and OK button
        Prefab("CoppaPopup2", "CoppaPopup2", "goPrefabItem=CoppaScrollItem", "scrollMonth:UnityEngine.UI.Extensions.UI_InfiniteScroll",
            "btnON:Text", "btnON:Button", "btnOFF:Text");
    }

    // What the consent popups' prefabs hold beside their placeholders: the wheels scroll their row lists, a row is
    // 50 units high; GDPR's OK button is in its "on" group, which shows once the terms are ticked.
    static void ConsentPrefabs()
    {
        CoppaPopup2 coppa = Resources.Load<GameObject>("CoppaPopup2").GetComponent<CoppaPopup2>();
        coppa.itemHeight = 50f;
        // the OK button (OnClickOK) and its greyed form while no month and year are chosen
        ((GameObject)LoginField(coppa, "btnON")).GetComponent<Text>().text = "OK";
        ((GameObject)LoginField(coppa, "btnOFF")).GetComponent<Text>().text = "OK";
        Add<CoppaOKButton>((GameObject)LoginField(coppa, "btnON"));
        foreach (string wheel in new[] { "Month", "Year" })
        {
            var scroll = (ScrollRect)LoginField(coppa, "scroll" + wheel);
            scroll.content = (RectTransform)LoginField(coppa, "content" + wheel);
        }
        UIGDPRPopup gdpr = (UIGDPRPopup)LoginField(Resources.Load<GameObject>("GDPR_Popup").GetComponent<GDPR_Popup>(), "ui");
        var okOn = (GameObject)LoginField(gdpr, "goButtonOK_On");
        gdpr.BtnOK_On.transform.SetParent(okOn.transform, false);
        okOn.SetActive(false);
    }

    // The OK button as the editor wires it: its click calls OnClickOK of the popup it is on (each copy wires its own).
    class CoppaOKButton : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(GetComponentInParent<CoppaPopup2>().OnClickOK);
        }
    }

    // The title scene: the language manager (kept for the whole run) with the embedded language files, and the
    // localized labels of the title buttons.
    static void WireLogin()
    {
        if (Object.FindObjectOfType<LocaleManager>() == null)
        {
            var go = new GameObject("LocaleManager");
            go.SetActive(false);
            LocaleManager locale = go.AddComponent<LocaleManager>();
            SetLoginField(locale, "embededLocale_EN", Resources.Load<TextAsset>("Locale/Locale_EN"));
            SetLoginField(locale, "embededLocale_KR", Resources.Load<TextAsset>("Locale/Locale_KR"));
            Object.DontDestroyOnLoad(go);
            go.SetActive(true);
        }
        ConsentPrefabs();
        Login login = Object.FindObjectOfType<Login>();
        Label(login.guestLoginButton, "Title_Button_Guest");
        Label(login.facebookLoginButton, "Title_Button_Facebook");
    }

    // A button's text, kept in the current language by a LocaleSingle.
    static void Label(Button button, string localeKey)
    {
        var go = new GameObject("label");
        go.SetActive(false);
        go.transform.SetParent(button.transform, false);
        Text text = go.AddComponent<Text>();
        LocaleSingle single = go.AddComponent<LocaleSingle>();
        if (single.uiText != null && single.uiText != text)
            Object.DestroyImmediate(single.uiText.gameObject);
        single.uiText = text;
        single.localeKey = localeKey;
        go.SetActive(true);
    }

    static void SetLoginField(object owner, string name, object value)
    {
        owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
    }

    static object LoginField(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }
}
