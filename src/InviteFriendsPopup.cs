/*
 * Shows an invite popup with a share button and a Facebook login button. Awake hands the share
 * button a callback, so a completed KakaoTalk or SMS share closes the popup while any other result
 * leaves it open. Show and close are tweened, with isTween rejecting overlapping calls. The shared
 * popup state and the blocker are restored only after the close tween ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InviteFriendsPopup : PopupSingleton<InviteFriendsPopup>
{
    public GameObject Switch;
    public GameObject Main;
    
    bool isTween;

    [SerializeField]
    UIShareButton shareButtonScript;

    //---------------------------------------------------------------------------------------------------
	protected InviteFriendsPopup()
	{

	}
    private void Awake()
    {
        // ShareButton에 AfterSharingAction에 붙일 함수 설정
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
    }

    /// <summary>
    /// Called by the share button once sharing finishes, with the result it reports.
    /// </summary>
    private void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        Debug.LogFormat("호출 결과 : {0}", result);
        switch (result)
        {
            //카카오톡으로 공유시 성공적으로 메시지를 전달했을 때
            case NativeShare.SharingResult.KakaoTalk_Default:
            //문자로 공유시 성공적으로 메시지를 전달했을 때
            case NativeShare.SharingResult.Default_SMS:
                // 창 닫기
                Close();
                // Results not listed in the switch fall through, so the popup stays open.
                break;
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void ShowPopup()
    {
        if(isTween)
        {
            return;
        }

        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-2. Invite Friends Popup Opened");
        
        GameUtils.ShowPopupBlocker(true);
        
        // 팝업이 할 것들
        isTween = true;

        // 팝업 스위치 켜기
        Switch.SetActive(true);

        // 공유 하기 팝업 상태로 전환
        POPUP_DEFINE.POPUP_STATE = 76;

        // 팝업 트윈 끝난 다음에 isTween = false
        GetComponent<PopupTween>().ShowPopup(TweenComp); // 대리자 초기화
    }
    
    //---------------------------------------------------------------------------------------------------
    public void TweenComp()
    {
        isTween = false;
    }

    //---------------------------------------------------------------------------------------------------
	public void Close()
	{
        if(isTween)
        {
            return;
        }
        
        // 팝업이 할 것들
        isTween = true;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose); // 대리자 초기화
	}
    
    //---------------------------------------------------------------------------------------------------
    public void TweenCompClose()
    {
        isTween = false;

        // 팝업 스위치 끄기
        Switch.SetActive(false);

        // The popup state goes back to 0, but the blocker is hidden only when POPUP_DEFINE reports
        // nothing else waiting, so a queued popup keeps it up.
        POPUP_DEFINE.POPUP_STATE = 0;

        if(POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void LoginButton()
    {
        // 인터넷 단절 체크
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // When offline, the popup closes (ignored if a tween is running) and another popup is
            // queued through POPUP_DEFINE.Add instead of trying to log in.
            Close();

            // 인터넷 팝업 열기
            POPUP_DEFINE.Add(4);
            return;
        }
        // The online path reports a login event, then starts the login with no completion
        // callback.
        Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN(GameGlobalData.FBLoginAppEventString , 1);
        Singleton<FacebookManager>.Instance.CallFBLogin(null);
    }
}
