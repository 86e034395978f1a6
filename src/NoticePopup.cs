/*
 * Shows server notices one at a time from GameGlobalData.noticeInfo.listNoticeInfos, with
 * noticeIndex as the cursor into that list. ShowPopup fills the UI from the entry at noticeIndex,
 * starts its image download and attaches a one-shot OK handler. OK sends a claim request for the
 * notice id. On success it grants up to three rewards and removes the entry; on failure it moves
 * the cursor on. After each close animation, OnCloseTweenCompleted either reopens for the next
 * entry or resets the cursor and clears the popup state. isTween blocks opening or closing while
 * an animation is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using DG.Tweening;

public class NoticePopup : PopupSingleton<NoticePopup>
{
    [SerializeField]
    private GameObject Switch = null;
    [SerializeField]
    private PopupTween tween = null;
    [SerializeField]
    private UINoticePopup ui = null;

    private bool isTween = false;
    private int noticeIndex = 0;
    private NoticeInfo_Json noticeInfo = null;
    private Coroutine coroutineImageDownload = null;

    /// <summary>
    /// Shared payload, refilled on every showing, that is sent with the shown, clicked and earned
    /// events of the current notice.
    /// </summary>
    private Dictionary<string, object> appEventPayload = new Dictionary<string, object>();

    protected NoticePopup() { }

    /// <summary>
    /// 팝업을 띄운다
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        POPUP_DEFINE.POPUP_STATE = (POPUP_DEFINE.STATE.POPUP_NOTICE);

        //info
        InitPopup();
        // InitPopup has already moved the cursor and started closing when the entry was null, so
        // nothing more is shown here.
        if (noticeInfo == null)
            return;

        Switch.SetActive(true);
        GameUtils.ShowPopupBlocker(true);

        isTween = true;
        tween.ShowPopup(OnShowTweenCompleted);
    }

    private void InitPopup()
    {
        // Reads the list directly, so noticeIndex must be below Count; OnCloseTweenCompleted
        // checks this before it shows the popup again.
        noticeInfo = GameGlobalData.noticeInfo.listNoticeInfos[noticeIndex];
        if (noticeInfo == null)
        {
            noticeIndex += 1;
            Close();
            return;
        }

        ui.SetupUI(ref noticeInfo);

        appEventPayload["CA_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
        appEventPayload["NID"] = noticeInfo.nid;

        ui.RefreshTexture();
        ui.SetActiveLoading(true);
        // The handle is kept so that Close can stop a download that is still running.
        coroutineImageDownload = StartCoroutine(imageDownloader(noticeInfo.desc_img_src));

        // First() takes only one click per showing, so the claim request cannot be sent twice for
        // the same notice.
        ui.BtnOK
            .OnClickAsObservable()
            .First()
            .Subscribe(_ => OnOKClicked());

        Singleton<AppEventManager>.Instance.LogFacebookEvent("NOTICE_SHOWED_M", 0f, appEventPayload, true);
    }

    private IEnumerator imageDownloader(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            // The loading indicator is only turned off after a successful download with a texture;
            // on an error it stays on.
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                ui.SetTexture(www.texture);
                ui.SetActiveLoading(false);
            }
        }
    }

    private void OnOKClicked()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<AppEventManager>.Instance.LogFacebookEvent("NOTICE_CLICKED_M", 0f, appEventPayload, true);

        Singleton<NetworkManager>.Instance.ReqNotice(noticeInfo.nid)
            .Subscribe(result =>
            {
                if (result)
                {
                    HandleReward(noticeInfo.reward_1, noticeInfo.reward_1_num);
                    HandleReward(noticeInfo.reward_2, noticeInfo.reward_2_num);
                    HandleReward(noticeInfo.reward_3, noticeInfo.reward_3_num);

                    // Removing the entry moves later entries down one place, so the index already
                    // points at the next notice: with 3 entries and index 0, the count becomes 2
                    // and index 0 holds what was the second entry.
                    GameGlobalData.noticeInfo.listNoticeInfos.RemoveAt(noticeIndex);

                    Singleton<AppEventManager>.Instance.LogFacebookEvent("NOTICE_EARNED_M", 0f, appEventPayload, true);
                }
                else
                {
                    // A failed claim leaves the entry in the list, so the cursor steps past it
                    // instead.
                    noticeIndex += 1;
                }

                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

                Close();
            });
    }

    /// <summary>
    /// Life rewards add to the free-life tick while free life is already active; otherwise they
    /// reset the tick, turn free life on and add to freeFeedTime. HEART adds to an active medal
    /// buff, or starts the buff with exactly count. All other IDs are ignored.
    /// </summary>
    private void HandleReward(int rewardID, int count)
    {
        if (rewardID == (int)Item_ID_Define.LIFE_1 || rewardID == (int)Item_ID_Define.LIFE_2)
        {
            if (Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                Singleton<LifeManager>.Instance.lastLifeTick += count;
            }
            else
            {
                Singleton<LifeManager>.Instance.InitLifeTick();
                Singleton<LifeManager>.Instance.isFreeLife = 1;
                Singleton<LifeManager>.Instance.freeFeedTime += count;
            }
        }
        else if (rewardID == (int)Item_ID_Define.HEART)
        {
            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                Singleton<LifeManager>.Instance.medalBuffTime += count;
            }
            else
            {
                Singleton<LifeManager>.Instance.InitMedalTick();
                Singleton<LifeManager>.Instance.isMedalBuff = 1;
                Singleton<LifeManager>.Instance.medalBuffTime = count;
            }
        }
    }

    /// <summary>
    /// 열기 애니메이션 완료 처리
    /// </summary>
    private void OnShowTweenCompleted()
    {
        isTween = false;
    }

    /// <summary>
    /// 팝업을 닫는다
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;

        // Stopping the download keeps a late texture from being applied after the popup has
        // closed.
        if (coroutineImageDownload != null)
            StopCoroutine(coroutineImageDownload);

        isTween = true;
        tween.ClosePopup(OnCloseTweenCompleted);
    }

    /// <summary>
    /// 닫는 애니메이션 종료 처리
    /// </summary>
    private void OnCloseTweenCompleted()
    {
        // Loops through the remaining notices: with 2 entries, claiming index 0 leaves a count of
        // 1, and 0 < 1 reopens the popup for the former second entry.
        if (noticeIndex < GameGlobalData.noticeInfo.listNoticeInfos.Count)
        {
            isTween = false;
            ShowPopup();
            return;
        }

        // Resets the cursor so the next ShowPopup starts again at the first remaining notice.
        noticeIndex = 0;

        POPUP_DEFINE.POPUP_STATE = (POPUP_DEFINE.STATE.NONE);

        isTween = false;
        Switch.SetActive(false);

        // 모든 애니메이션이 끝나고 팝업 리스트에 추가된 팝업이 없을 경우
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }
}
