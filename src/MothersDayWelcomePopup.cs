/*
 * Shows a welcome reward popup with a claim button. Clicking claim requests the reward from the
 * server and plays a coin effect, and after closeDelay seconds it adds the coins locally and
 * closes. The isTween flag blocks overlapping show, claim and close actions, and each tween
 * callback clears it.
 */
using System;
using UnityEngine;
using UniRx;

public class MothersDayWelcomePopup : PopupSingleton<MothersDayWelcomePopup> {

    protected MothersDayWelcomePopup () {}

    [SerializeField]
    private GameObject  Switch;
    [SerializeField]
    private PopupTween  tween;
    [SerializeField]
    private float       closeDelay = 2f;
    [SerializeField]
    private UIWelcomebackPopup  ui;

    private bool        isTween = false;

    public void ShowPopup()
    {
        if(isTween) return;

        POPUP_DEFINE.POPUP_STATE = (int)PopupName.WelcomeMothersDay;
        InitPopup();

        Switch.SetActive(true);
        GameUtils.ShowPopupBlocker(true);

        isTween = true;
        tween.ShowPopup(OnShowTweenCompleted);
    }

    void InitPopup()
    {
        // Because of First(), only the first click on the claim button reaches OnClickClaim.
        ui.BtnClaim.OnClickAsObservable().First().Subscribe(_ => OnClickClaim());
    }

    void OnClickClaim()
    {
        if(isTween) return;

        isTween = true;
        // The server request is fired and forgotten, and its result is only logged. The local coin
        // total is updated separately when the timer ends.
        Singleton<NetworkManager>.Instance.ReqSetWelcomebackReward().Subscribe( a => Debug.Log(a) );
        
        Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(transform,
                                                            Goods.Type.COIN,
                                                            Singleton<NetworkManager>.Instance.welcomeback.reward_1_num,
                                                            1f,
                                                            ui.RewardPosition,
                                                            Singleton<Lobby>.Instance.CoinPos.position,
                                                            0.1f,
                                                            Singleton<LocalDataManager>.Instance.@var.EarnAroundTime,
                                                            Singleton<LocalDataManager>.Instance.@var.EarnMoveToTime );

        // Waits closeDelay seconds, 2 by default, so the coin effect can play before the popup
        // closes.
        Observable.Timer( TimeSpan.FromSeconds(closeDelay))
            .Subscribe(
                _ => {
                    Singleton<NetworkManager>.Instance.userInfo.coin += Singleton<NetworkManager>.Instance.welcomeback.reward_1_num;
                    // isTween must be cleared before Close, because Close returns at once while
                    // the flag is set.
                    isTween = false;
                    Close();
                }
            );
    }

    void OnShowTweenCompleted() {
        isTween = false;
    }

    public void Close() {
        if(isTween) return;
        
        isTween = true;
        tween.ClosePopup(OnCloseTweenCompleted);
    }

    void OnCloseTweenCompleted()
    {
        POPUP_DEFINE.POPUP_STATE = (int)PopupName.NONE;
        isTween = false;
        Switch.SetActive(false);

        // The shared popup blocker is hidden only when POPUP_DEFINE reports no further popups.
        if(POPUP_DEFINE.IsEmpty())
            GameUtils.ShowPopupBlocker(false);
    }
}
