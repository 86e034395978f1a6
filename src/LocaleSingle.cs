/*
 * Shows a localized string in a UI Text and refreshes it whenever LocaleManager reports a language
 * change. Awake applies the current locale first, then subscribes. Each refresh swaps the font if
 * FontChange is set, then sets the text looked up by localeKey.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocaleSingle : MonoBehaviour
{
    public Text uiText;
    public string localeKey;

    public bool FontChange = true;

    void Awake()
    {
        UpdateLocale();

        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);
        
    }
    
    void OnDestroy()
    {
        if (Singleton<LocaleManager>.Instance != null)
        {
            Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);
        }
    }
    
    private void OnLocaleChange()
    {
        UpdateLocale();
    }

    private void UpdateLocale()
    {
        if(FontChange == true)
        {
            Singleton<LocaleManager>.Instance.UpdateFont(uiText);
        }
        UpdateText();
    }
    
    private void UpdateText()
    {
        // An empty key leaves the text untouched, though the font may already have been changed by
        // UpdateLocale.
        if (string.IsNullOrEmpty(localeKey))
        {
            return;
        }

        if (uiText == null)
        {
            Debug.LogError(string.Format("[LOCALE] Key {0}  hasn't text UI", localeKey));
            return;
        }
        
        uiText.text = Singleton<LocaleManager>.Instance.GetStr(localeKey);
    }
}
