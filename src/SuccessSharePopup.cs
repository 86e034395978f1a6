using UnityEngine;
using System.Collections;
using System.IO;

public class SuccessSharePopup : PopupSingleton<SuccessSharePopup>
{

    #region 실패후 연속 성공 /연속 실패 / 횟수도 도전

    static string[] imgNames = {
                                    "img_ShareSuccess_1",   
                                    "img_ShareSuccess_2",   
                                    "img_ShareSuccess_3"    
                                    };

    static string[] keyValues = {
                                   "Popup_Description_Hardware_Share_Message_Successive_Success",
                                   "Popup_Description_Hardware_Share_Message_Success_After_Failure",
                                    "Popup_Description_Hardware_Share_Message_Success_Last_Move",
                                };

    public enum ShareType
    {
        NONE = -1,
        CONTINUOUS_SUCCESS,
        CONTINUOUS_FAIL,
        NO_MORE_MOVE
    }

    #endregion

    [SerializeField]
    private UIShareSuccessPopup ui;

    [SerializeField]
    private PopupTween tween;

    private bool isTween;

    private System.Action OnClosePopup;

    protected SuccessSharePopup()
    {
        
    }

    public void ShowPopup(ShareType type, int achiveCount, System.Action OnClosePopupHandler)
    {
        if ( isTween )
        {
            return;
        }

        if ( type == ShareType.NONE )
        {
            Debug.LogError("Unknown Share type...");
            type = ShareType.CONTINUOUS_SUCCESS;
        }

        // 앱 이벤트 전송
        if( type == ShareType.CONTINUOUS_SUCCESS )
        {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-7. Successive Success Popup Opened");
        }
        else if( type == ShareType.CONTINUOUS_FAIL )
        {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-8. Continuous Failure Popup Opened");
        }
        else if( type == ShareType.NO_MORE_MOVE )
        {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-9. Move Zero Success Popup Opened");
        }

        this.OnClosePopup = OnClosePopupHandler;

        GameUtils.ShowPopupBlocker(true);
        POPUP_DEFINE.POPUP_STATE = 90;
        this.InitPopup(type, achiveCount);

        this.isTween = true;

        this.gameObject.SetActive(true);
        this.tween.ShowPopup(OnShowPopupTweenCompleted);

    }

    public void OnShowPopupTweenCompleted()
    {
        this.isTween = false;
    }

    private void InitPopup(ShareType type, int achiveCount)
    {
        StartCoroutine(ImageLoad(type));

        ui.SetDesc(string.Format(Singleton<LocaleManager>.Instance.GetStr(keyValues[(int)type]), achiveCount));

        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener(OnCloseClick);

        ui.ShareButton.onClick.RemoveAllListeners();
        ui.ShareButton.onClick.AddListener(OnShareClick);
    }

    IEnumerator ImageLoad(ShareType type)
    {
        ResourceRequest resource = Resources.LoadAsync<Texture2D>("Images/HWShare/" + imgNames[(int)type]);

        while (!resource.isDone)
        {
            yield return null;
        }

        ui.SetImage(resource.asset as Texture2D);
    }

    private void OnCloseClick()
    {
        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("3. Close Button Click");
        this.Close();
    }

    private void OnShareClick()
    {
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.NETWORK_FAIL);
            this.OnShareCompleted(NativeShare.SharingResult.NetworkNotReachable);
            return;
        }

		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

		StartCoroutine( this.loadImageAndShare() );
	}

	IEnumerator loadImageAndShare()
	{
		string path = string.Empty;

		#if UNITY_ANDROID
		path = "jar:file://" + UnityEngine.Application.dataPath + "!/assets";
		#endif
		string fullPath = Path.Combine(path, "ShareImage1.jpg");
		Debug.Log(">>> fullPath : " + fullPath);

		using (WWW www = new WWW(fullPath))
		{
			// Wait for download to complete
			do
			{
				yield return null;
			} while( !www.isDone );

			if ( www.error != null )
			{
				this.OnShareCompleted( NativeShare.SharingResult.Failure );
				yield break;
			}

			if (www.texture == null)
			{
				this.OnShareCompleted( NativeShare.SharingResult.Failure );
				yield break;
			}
			Singleton<FacebookManager>.Instance.HardwareShareAppEvent("1. Share Button Click");
			Singleton<NativeShareManager>.Instance.ShareTexture(this.OnShareCompleted, www.texture, "Common_Title_Share_Function_Normal_01", "Common_Description_Share_Function_Normal_01");
		}
	}

    private void OnShareCompleted(NativeShare.SharingResult result)
    {
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		Debug.LogFormat("호출 결과 : {0}", result);
        if ( result == NativeShare.SharingResult.Cancelled || result == NativeShare.SharingResult.Success)
        {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("4. Share Completed");
            Debug.Log("공유 성공");
            this.Close();
        }
        else if( result == NativeShare.SharingResult.NetworkNotReachable )
        {
            Debug.Log("네트워크 연결 실패 ");
            this.Close();
        }
    }

    public void Close()
    {
        if (isTween)
        {
            return;
        }
        this.isTween = true;
        this.tween.ClosePopup(OnClosePopupTweenCompleted);
    }

    public void OnClosePopupTweenCompleted()
    {
        isTween = false;
        this.gameObject.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;

        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }

        if( OnClosePopup != null )
        {
            OnClosePopup.Invoke();
        }
    }
}
