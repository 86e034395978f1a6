/*
 * Animates a popup's parts in and out with DOTween and reports completion through a callback.
 * ShowPopup and ClosePopup run coroutines that set starting scales and positions, then launch
 * tweens staggered by short waits. ShowPopupimmediate snaps each assigned part to the end state
 * the opening tweens reach. Any part left unassigned is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PopupTween : MonoBehaviour
{
    public GameObject MainBG;
    public GameObject Button1;
    public GameObject Button2;
    public GameObject Button3;
    public GameObject Button4;
    public GameObject Button5;
    public GameObject FriendList;

    public GameObject slide1;
    public GameObject slide2;

    public GameObject CloseButton;

    /// <summary>
    /// The coroutine belongs to this component, so deactivating or destroying it stops the sequence
    /// before OnComplete runs.
    /// </summary>
    public void ShowPopup(Action OnComplete)
    {
        StartCoroutine(ShowTweenStart(OnComplete));
    }

    /// <summary>
    /// Produces the same final layout as ShowPopup without animation: scales of 1, slides at local
    /// x 0, and FriendList shown at anchored (0, 69). OnComplete runs before this method returns.
    /// </summary>
    public void ShowPopupimmediate(Action OnComplete)
    {
        
        if (MainBG != null)
        {
            MainBG.transform.localScale = new Vector3(1, 1, 1);
        }
        

        if (slide1 != null)
        {
            slide1.transform.DOLocalMoveX(0, 0);
        }

        if (slide2 != null)
        {
            slide2.transform.DOLocalMoveX(0, 0);
        }

        if (Button1 != null)
        {
            Button1.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button2 != null)
        {
            Button2.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button3 != null)
        {
            Button3.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button4 != null)
        {
            Button4.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button5 != null)
        {
            Button5.transform.localScale = new Vector3(1, 1, 1);
        }

        if (FriendList != null)
        {
            FriendList.SetActive(true);
            FriendList.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 69), 0);
        }

        if (CloseButton != null)
        {
            CloseButton.transform.localScale = new Vector3(1, 1, 1);
        }

        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    /// <summary>
    /// Scales and the FriendList position are reset before any tween starts, so each opening grows
    /// from the same pose. The slides are not reset and move to x 0 from wherever they are, such as
    /// 10 and -10 after a close.
    /// </summary>
    IEnumerator ShowTweenStart(Action OnComplete)
    {
        AudioManager.PlayEffect(SoundCommon.POPUP_OPEN);


        if (Button1 != null)
        {
            Button1.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button2 != null)
        {
            Button2.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button3 != null)
        {
            Button3.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button4 != null)
        {
            Button4.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button5 != null)
        {
            Button5.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }

        // FriendList starts hidden, 100 units below its anchor, and later slides up to y 69 over 1
        // second.
        if (FriendList != null)
        {
            FriendList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -100);
            FriendList.SetActive(false);
        }

        if (MainBG != null)
        {
            MainBG.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }

        if (CloseButton != null)
        {
            CloseButton.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }

        if (MainBG != null)
        {
             MainBG.transform.localPosition = new Vector3(0, 0.01f, 0.01f);
        }


        if (MainBG != null)
        {
            MainBG.transform.DOScale(1f, 0.5f).SetEase(Ease.OutExpo);
        }

        if (slide1 != null)
        {
            slide1.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutQuart);
        }
        if (slide2 != null)
        {
            slide2.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutQuart);
        }

        // The waits stagger the button pops: Button1 starts at 0.05 s, Button2 at 0.10 s, Button3
        // at 0.14 s, Button4 at 0.17 s, Button5 and FriendList at 0.19 s, and CloseButton at 0.20
        // s.
        yield return new WaitForSeconds(0.05f);
        
        if (Button1 != null)
        {
            Button1.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
        }

        yield return new WaitForSeconds(0.05f);
        
        if (Button2 != null)
        {
            Button2.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
        }

        yield return new WaitForSeconds(0.04f);
        
        if (Button3 != null)
        {
            Button3.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
        }

        yield return new WaitForSeconds(0.03f);
        
        if (Button4 != null)
        {
            Button4.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
        }

        yield return new WaitForSeconds(0.02f);
        
        if (Button5 != null)
        {
            Button5.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
        }

        if (FriendList != null)
        {
            FriendList.SetActive(true);
            FriendList.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 69), 1f).SetEase(Ease.OutQuart);
        }

        yield return new WaitForSeconds(0.01f);
        if (CloseButton != null)
        {
            CloseButton.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce);
        }

        // OnComplete fires at about 0.20 s, while the 0.5 s button tweens and the 1 s FriendList
        // tween are still running.
        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    /// <summary>
    /// Plays the close-click sound; ShowTweenClose then adds the popup-close sound.
    /// </summary>
    public void ClosePopup(Action OnComplete)
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLOSE_CLICK);
        StartCoroutine(ShowTweenClose(OnComplete));
    }

    /// <summary>
    /// The slides leave in opposite directions over 0.5 s while MainBG shrinks to zero over 0.2 s;
    /// FriendList is hidden at once.
    /// </summary>
    IEnumerator ShowTweenClose(Action OnComplete)
    {
        AudioManager.PlayEffect(SoundCommon.POPUP_CLOSE);

        if (FriendList != null)
        {
            FriendList.SetActive(false);
        }
        if (slide1 != null)
        {
            slide1.transform.DOLocalMoveX(10, 0.5f).SetEase(Ease.InQuart);
        }
        if (slide2 != null)
        {
            slide2.transform.DOLocalMoveX(-10, 0.5f).SetEase(Ease.InQuart);
        }
        if (MainBG != null)
        {
            MainBG.transform.DOScale(0f, 0.2f).SetEase(Ease.InBack);
        }

        yield return new WaitForSeconds(0.2f);
        // Without slides, the popup is done when MainBG finishes at 0.2 s, so the callback fires
        // here. With any slide, it waits until 0.5 s, when the slide tweens end. Either way,
        // OnComplete runs exactly once.
        if (OnComplete != null && slide1 == null && slide2 == null)
        {
            OnComplete();
        }

        yield return new WaitForSeconds(0.3f);
        
        if (OnComplete != null)
        {
            if (slide1 != null || slide2 != null)
            {
                OnComplete();
            }
        }  
    }
}
