/*
 * Runs a follow-up popup in the review flow. ShowPopup sets the popup state, raises the lobby
 * blocker, sends an app event and plays the open tween. The later and close buttons send the same
 * event value and close, leaving the review state unchanged. The sure button also marks the review
 * as written and opens a customer support request. Every exit goes through ClosePopup, guarded by
 * isTween, and OnCloseCompleted resets the popup state and lowers the blocker when
 * POPUP_DEFINE.IsEmpty() returns true.
 */
using UnityEngine;
using DG.Tweening;
using Facebook.Unity;

/// <summary>
/// 리뷰 작성 실패 팝업
/// </summary>
public class ReviewSorryPopup : PopupSingleton<ReviewSorryPopup>
{
    [SerializeField]
    private PopupTween popupTween;

    public GameObject Main;
    public GameObject Switch;

    private bool isTween = false;

    protected ReviewSorryPopup()
    {
    }

    #region ShowPopup
    /// <summary>
    /// Shows the popup.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.REVIEW_SORRY_POP_UP;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
                
        isTween = true;
        Switch.SetActive(true);
        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("3");
        popupTween.ShowPopup(OnShowCompleted);
    }

    private void OnShowCompleted()
    {
        isTween = false;
    }
    #endregion ShowPopup

    #region OnLaterClick
    /// <summary>
    ///  나중에 쓰기 요청
    /// </summary>
    public void OnLaterClick()
    {
        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("4");
        ClosePopup();
    }
    #endregion OnLaterClick

    #region OnSureClick
    /// <summary>
    /// 문의 남기기
    /// </summary>
    public void OnSureClick()
    {
        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("5");
        // 리뷰 완료 처리
        Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_WRITE_COMPLETE);

        // 고객센터 문의하기
        CustomerSupportManager.ShowSupportRequest();
        ClosePopup();
    }
    #endregion OnSureClick

    #region OnCloseClick
    /// <summary>
    /// 닫기버튼 나중에 쓰기로 동작
    /// </summary>
    public void OnCloseClick()
    {
        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("4");
        ClosePopup();
    }
    #endregion OnCloseClick

    private void ClosePopup()
    {
        // Ignored while a tween runs, so a button pressed during the opening tween does not close
        // the popup.
        if (isTween) return;

        isTween = true;
        
        popupTween.ClosePopup(OnCloseCompleted);
    }

    private void OnCloseCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;

        // Keeps the blocker up while POPUP_DEFINE still reports queued popups.
        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
    }


}
