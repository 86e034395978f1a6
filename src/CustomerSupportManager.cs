/*
 * Opens the support request page or the help center with a query string describing the player. A
 * lazily created private instance backs the two static entry points. Each entry point builds
 * parameters from NetworkManager user info, login state, platform and OS version, merges in
 * page-specific values, and escapes the result into an https URL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 고객지원 관리팀 
/// 
/// 유저가 고객지원에 필요한 정보들을 준비하고 연결함
/// 
/// ex)Zendesk일 경우 ticket_form_id 를 통해 게임의 고객지원을 연결
/// </summary>
public class CustomerSupportManager
{
    #region Singleton
    private static CustomerSupportManager _instance = null;
    private CustomerSupportManager()
    {
        if (_instance != null)
        {
            throw new System.Exception("CustomerSupportManager cannot have multiple instances.");
        }
    }
    /// <summary>
    /// Created on first use. Assignments through the setter have no effect.
    /// </summary>
    private static CustomerSupportManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CustomerSupportManager();
            }
            return _instance;
        }
        set
        {
        }
    }
    #endregion
    #region Member - For Application
    /// <summary>
    /// A host and path without a scheme; BuildURL supplies https.
    /// </summary>
    private string supportRequestURL = "support.example/hc/en-us/requests/new";
    private string supportRequestFormID = "SUPPORT_REQUEST_FORM_ID";
    private string helpCenterURL = "support.example/hc/en-us/categories/help-center";
    #endregion
    #region Member - VIP Users Only
    private string vipSupportRequestURL = "vip-support.example/hc/en-us/requests/new";
    private string vipSupportRequestFormID = "VIP_SUPPORT_REQUEST_FORM_ID";
    private string vipHelpCenterURL = "vip-support.example/hc/en-us/categories/help-center";
    #endregion

    #region Public Functions
    public static void ShowSupportRequest()
    {
        instance.SendToSupportRequest();
    }

    public static void ShowHelpCenter()
    {
        instance.SendToHelpCenter();
    }
    #endregion

    #region Private Functions
    private void SendToSupportRequest()
    {
        string urlBase = supportRequestURL;
        Dictionary<string, string> urlBaseParams = new Dictionary<string, string>()
        {
            { "ticket_form_id", supportRequestFormID },
            { "game", "MagicCatMatch"}
        };
        Application.OpenURL(BuildURL(urlBase, BuildParameters(urlBaseParams)));
    }

    private void SendToHelpCenter()
    {
        string urlBase = helpCenterURL;
        Dictionary<string, string> urlBaseParams = new Dictionary<string, string>()
        {
            { "ticket_form_id", supportRequestFormID },
            { "game", "MagicCatMatch"}
        };
        Application.OpenURL(BuildURL(urlBase, BuildParameters(urlBaseParams)));
    }

    /// <summary>
    /// Base parameters are written after the common ones, so they win on matching keys. dvid is
    /// always sent empty.
    /// </summary>
    private Dictionary<string, string> BuildParameters(Dictionary<string, string> baseParams = null)
    {
        Dictionary<string, string> emissionParams = new Dictionary<string, string>()
        {
            { "ca_uid", Singleton<NetworkManager>.Instance.userInfo.ca_uid },
            { "fb_uid", Singleton<NetworkManager>.Instance.userInfo.fb_uid },
            { "vip_grade", GetVipGrade() },
            { "platform", GetPlatform() },
            { "g_version", Application.version },
            { "os_version", GetOSVersion() },
            { "dvid", string.Empty },
            { "login_type", Singleton<FacebookManager>.Instance.isFBLogin ? "Facebook" : "Guest" }
        };

        if(baseParams != null)
        {
            foreach (KeyValuePair<string, string> kv in baseParams)
            {
                emissionParams[kv.Key] = kv.Value;
            }
        }

        return emissionParams;
    }

    private string BuildURL(string urlBase, Dictionary<string, string> urlParams = null)
    {
        UriBuilder uriBuilder = new UriBuilder("https", urlBase);
        if(urlParams != null)
        {
            string query = string.Empty;
            foreach(KeyValuePair<string, string> kv in urlParams)
            {
                if (query != string.Empty) query += "&";
                query += kv.Key + "=" + WWW.EscapeURL(kv.Value);
            }
            uriBuilder.Query = query;
        }
        return uriBuilder.Uri.AbsoluteUri;
    }

    /// <summary>
    /// Only players with pay_price above 0 get a grade such as vip_3. Everyone else, including a
    /// price of 0, is reported as non-payer.
    /// </summary>
    private string GetVipGrade()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.pay_price > 0) return "vip_" + Singleton<NetworkManager>.Instance.userInfo.vip_grade.ToString();
        return "non-payer";
    }

    /// <summary>
    /// Maps the device text to a prefixed platform label. Unknown values give an empty string,
    /// which is still sent.
    /// </summary>
    private string GetPlatform()
    {
        string platform = Singleton<Version_TP>.Instance.Device_Text;
        if(platform == "ios")
            return "ca-ios";
        if (platform == "android")
            return "ca-android";
        if (platform == "aws")
            return "ca-amazon";
        return string.Empty;
    }

    /// <summary>
    /// Keeps the text before the first '/', or the whole string if there is none.
    /// </summary>
    private string GetOSVersion()
    {
        return SystemInfo.operatingSystem.Split('/')[0];
    }

    private bool CanUseVipSupport()
    {
        // VIP 지원 팀을 사용하고 싶은 게임에서 해당 로직을 구현해야 합니다.
        return true;
    }
    #endregion
}
