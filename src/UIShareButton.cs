/*
 * Share button that opens the native text share sheet and reports the outcome to an action
 * supplied by the caller. Awake finds its child icons and label by name, wires the click handler
 * and shows the Android icon. OnEnable hides the coin icon and, when no share reward can be
 * claimed, shifts the label right once. A click first checks connectivity, then shows the loading
 * animation around the share call. If a reward is claimable and the share ended as Shared or
 * Unknown, it passes on Saved instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIShareButton : MonoBehaviour
{
    /// <summary>
    /// Set through SetAfterSharingAction. If no action is set, a click after sharing only logs an
    /// error, and an offline click passes nothing on.
    /// </summary>
    Action<NativeShare.SharingResult> afterSharingAction;
    private Transform iconCoin;
    private Transform textShare;
    private Vector3 v3TextPosOrigin;
    private bool isMoved;
    
    public void SetAfterSharingAction(Action<NativeShare.SharingResult> action)
    {
        afterSharingAction = action;
    }
    private void Awake()
    {
        Transform iconIOS = transform.Find("Icon_share_IOS");
        Transform iconAOS = transform.Find("Icon_share_AOS");
        iconCoin = transform.Find("Icon_coin");
        textShare = transform.Find("Text_share");

        v3TextPosOrigin = textShare.localPosition;

        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClickShareButton);

        iconIOS.gameObject.SetActive(false);
        iconAOS.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        if (iconCoin != null)
        {
            iconCoin.gameObject.SetActive(false);
        }
        
        if (!Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward())
        {
            if (iconCoin != null)
            {
                iconCoin.gameObject.SetActive(false);
            }
            
            if (textShare != null)
            {
                if (!isMoved)
                {
                    // isMoved stops the 25-unit offset from stacking over repeated enables.
                    textShare.localPosition = v3TextPosOrigin + new Vector3(25, 0, 0);
                    isMoved = true;
                }
            }

        }
    }

    public void OnClickShareButton()
    {
        // no internet
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POP.OFFLINE);
            // The caller gets Failed without the share sheet ever opening.
            this.afterSharingAction?.Invoke(NativeShare.SharingResult.Failed);

            return;
        }
        
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        
        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("1. Share Button Click");
        
        Singleton<NativeShareManager>.Instance.ShareText(delegate (NativeShare.SharingResult ret) 
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
            
            Debug.LogFormat("호출 결과 : {0}", ret);
            
            bool isAbleToShare = Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward();

            // Unknown is treated as success, the same as Shared.
            if (ret == NativeShare.SharingResult.Unknown || ret == NativeShare.SharingResult.Shared)
            {
                if (isAbleToShare)
                {
                    Singleton<FacebookManager>.Instance.HardwareShareAppEvent("4. Share Completed");
                    
                    Debug.Log("공유 성공");

                    // Queues the current popup state again unless it is NONE or STORY.
                    if (POPUP_DEFINE.POPUP_STATE != POPUP_DEFINE.POP.NONE && POPUP_DEFINE.POPUP_STATE != POPUP_DEFINE.POP.STORY)
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_STATE);
                    }
                    
                    // When a reward is claimable, the result is rewritten to Saved. After a
                    // successful share, the callback sees Shared or Unknown only when no reward
                    // was claimable.
                    ret = NativeShare.SharingResult.Saved;
                }
            }
            
            if(this.afterSharingAction != null)
            {
                this.afterSharingAction(ret);
            }
            else
            {
                Debug.LogError("afterSharingAction == null");
            }
        });
    }
}
