/*
 * Shares a texture or text through NativeShare and forwards the completion result to the caller's
 * callback. The static OnShareCompleted handler is attached only while the component is enabled.
 * Only one callback is held, so each share call replaces the previous one.
 */
using UnityEngine;
using System;
using System.Text;

public class NativeShareManager : Singleton<NativeShareManager>
{

    /// <summary>
    /// The no-texture ShareTexture picks one entry at random, so the array needs at least one
    /// texture.
    /// </summary>
    public Texture2D[] m_texture;

    const string StringTitleKey = "";
    const string StringContextKey = "Common_Description_Share_Function_Normal_01";


	System.Action<NativeShare.SharingResult> onComplete;

    // 생성되고 걸어둬야 함 

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps completion events from reaching a
        // disabled manager.
        NativeShare.OnShareCompleted += OnShareCompleted;
    }

    private void OnDisable()
    {
        NativeShare.OnShareCompleted -= OnShareCompleted;
    }

    /// <summary>
    /// Forwards the result to the most recently stored callback. The callback is not cleared, so a
    /// later completion reaches it again.
    /// </summary>
    private void OnShareCompleted(NativeShare.SharingResult result)
    {
        Debug.Log("OnShareCompleted Callback: " + result);
		if (onComplete != null) 
		{
			onComplete(result);
		}
    }

    public void ShareTexture(System.Action<NativeShare.SharingResult> completeAction)
    {
        string strTitle = string.Empty;
        string strContext = string.Empty;

		onComplete = completeAction;
        // Random.Range with ints excludes the upper bound, so the index runs from 0 to Length - 1.
        Texture2D texture = m_texture[UnityEngine.Random.Range(0, m_texture.Length)];
        NativeShare.ShareTexture(texture, strTitle, strContext, string.Empty);
    }

    /// <summary>
    /// Shares the given texture with an empty title and empty text.
    /// </summary>
    public void ShareTexture(System.Action<NativeShare.SharingResult> completeAction, Texture2D texture, string keyTitle, string keyMsg)
    {
        string strTitle = string.Empty;
        string strContext = string.Empty;

        onComplete = completeAction;

        NativeShare.ShareTexture(texture, strTitle, strContext, string.Empty);
    }

    /// <summary>
    /// Shares the localized message with the link appended; no title is sent.
    /// </summary>
    public void ShareText(System.Action<NativeShare.SharingResult> completeAction)
    {
        string strTitle = string.Empty;
        string strContext = MakeMessageContext();

        onComplete = completeAction;
        NativeShare.ShareText(strTitle, strContext, string.Empty);
    }

    /// <summary>
    /// Builds "&lt;localized text&gt; &lt;link&gt;" from the fixed key; the link string already
    /// starts with a space.
    /// </summary>
    string MakeMessageContext()
    {
        string deepLink = " https://share.example/link";

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("{0} {1}", Singleton<LocaleManager>.Instance.GetStr(StringContextKey), deepLink);
        Debug.Log(sb.ToString());

        return sb.ToString();
    }

    /// <summary>
    /// Same as the key-less version, but uses the caller's locale key.
    /// </summary>
    string MakeMessageContext(string keyMsg)
    {
        string deepLink = " https://share.example/link";

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("{0} {1}", Singleton<LocaleManager>.Instance.GetStr(keyMsg), deepLink);
        Debug.Log(sb.ToString());

        return sb.ToString();
    }
}
