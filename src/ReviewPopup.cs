/*
 * Runs the review request popup. ShowPopup sets the popup state, raises the lobby's popup blocker
 * and plays the open tween. Star clicks set a rate from 1 to 5 and reveal the rate button. Rating
 * sends that rate to the network, marks the review as written and opens a store page. Closing
 * instead records a zero rate and queues the sorry popup. Both paths end in ClosePoup, and isTween
 * blocks reentry while a tween runs until OnCloseCompleted clears the state and may hide the
 * blocker.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;

/// <summary>
/// 리뷰 작성 팝업
/// </summary>
public class ReviewPopup : PopupSingleton<ReviewPopup>
{
  
    [SerializeField]
    private PopupTween popupTween;

    public GameObject Main;
    public GameObject Switch;
    public Button buttonRate;
    public GameObject finger;
    private bool isTween = false;

    /// <summary>
    /// Stays -1 until a star is clicked, after which it holds index + 1.
    /// </summary>
    private int rate = -1;

    public List<GameObject> listStarts = new List<GameObject>();

    protected ReviewPopup() { }

    private void Initialize()
    { }

    #region ShowPopup
    /// <summary>
    /// Shows the popup.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.REVIEW_POP_UP;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        

        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("0");

        Initialize();
                
        isTween = true;
        Switch.SetActive(true);
        popupTween.ShowPopup(OnShowCompleted);
    }

    private void OnShowCompleted()
    {
        isTween = false;
    }
    #endregion ShowPopup
    #region OnStarClick
    /// <summary>
    /// Ons the star click.
    /// </summary>
    /// <param name="index">Index.</param>
    public void OnStarClick(int index)
    {
        finger.SetActive(false);
        buttonRate.gameObject.SetActive(true);

        rate = index + 1; // rate 값은 1~5 값

        for (int i = 0; i < listStarts.Count; i++)
        {
            // Shows stars up to and including the clicked one; for example, index 2 sets rate to 3
            // and activates entries 0, 1 and 2.
            listStarts[i].SetActive(i <= index);
        }
                
    }
    #endregion OnStarClick

    #region OnRateIt
    /// <summary>
    /// Ons the rate ot click.
    /// </summary>
    public void OnRateItClick()
    {
        if (isTween)
            return;

        // Set before the network call so that repeated clicks are ignored until OpenAppStore
        // clears it.
        isTween = true;
        Singleton<NetworkManager>.Instance.SendReviewEvent(rate);
        OpenAppStore();        
    }

    /// <summary>
    /// 작성 실패 팝업 연결
    /// </summary>
    private void OpenSorryPopup()
    {
        // Cleared because ClosePoup returns early while isTween is true, which would leave the
        // popup open if its open tween were still running.
        isTween = false;
        
        // Queues the sorry popup before this one closes, so OnCloseCompleted checks
        // POPUP_DEFINE.IsEmpty() with that entry already added.
        POPUP_DEFINE.Add(POPUP_DEFINE.REVIEW_SORRY_POP_UP);
        ClosePoup();
    }

    /// <summary>
    /// 스토어 리뷰 페이지 열기
    /// </summary>
    private void OpenAppStore()
    {
        // OnRateItClick left isTween true, and ClosePoup would skip closing unless it is reset
        // here.
        isTween = false;        
        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("2");
                              
        // 리뷰 작성 완료 처리
        Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_WRITE_COMPLETE);

        // The store link is chosen by the isAmazon flag on Version_TP.
        if (Singleton<Version_TP>.Instance.isAmazon)
        {
            Application.OpenURL("amzn://apps/android?p=" + "com.dorteria.toyparty");
        }
        else
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + "com.dorteria.magiccatmatch");
        }
     
        ClosePoup();
    }
    #endregion OnRateIt

    #region OnCloseClick
    /// <summary>
    /// Ons the close click.
    /// </summary>
    public void OnCloseClick()
    {
        Singleton<Lobby>.Instance.reviewRate = 0; // 점수 작성 실패
        Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("1");
        OpenSorryPopup();
    }
    #endregion OnCloseClick

    private void ClosePoup()
    {
        if (isTween)
            return;

        isTween = true;

        popupTween.ClosePopup(OnCloseCompleted);
    }

    private void OnCloseCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;

        // The blocker is hidden only when POPUP_DEFINE.IsEmpty() returns true.
        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
    }


}
