/*
 * Shows the one-clear progress popup: a step slider, a remaining-time display and an OK button
 * that jumps to a level. Each showing stores its button and timer subscriptions in listDisposable,
 * and Close disposes them, so they stop while the popup is hidden. SetupUI either animates the
 * slider up from the previous step, only once per step-up because it clears showPopupStepUp, or
 * shows the current step with a stay effect. Steps are clamped to 0..3 and used as indices into
 * aryStepSliderValues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;

public class OneClearPopup : PopupSingleton<OneClearPopup>
{
    [SerializeField]
    private GameObject Switch = null;
    [SerializeField]
    private PopupTween tween = null;
    [SerializeField]
    private UIOneClearPopup ui = null;

    /// <summary>
    /// Slider positions for each step, indexed 0 to 3 by SetupStep.
    /// </summary>
    [SerializeField]
    private float[] aryStepSliderValues = null;

    private bool isTween = false;

    private static Action<long> ana;

    private List<IDisposable> listDisposable = new List<IDisposable>();

    protected OneClearPopup() { }

    /// <summary>
    /// 팝업을 띄운다
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        POPUP_DEFINE.POPUP_STATE = (POPUP_DEFINE.STATE.POPUP_ONE_CLEAR);

        //info
        InitPopup();

        Switch.SetActive(true);
        GameUtils.ShowPopupBlocker(true);

        isTween = true;
        tween.ShowPopup(OnShowTweenCompleted);
    }

    private void InitPopup()
    {
        listDisposable.Add(ui.BtnClose
            .OnClickAsObservable()
            .First()
            .Subscribe(_ => Close()));

        // OK first queues the level load through MoveToLastLevel, and then closes this popup.
        listDisposable.Add(ui.BtnOK
            .OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                MoveToLastLevel();
                Close();
            }));

        // Updates the remaining-time text for as long as this subscription is alive; Close
        // disposes it.
        listDisposable.Add(GameGlobalData.oneClearInfo.remainTime
            .Subscribe(sec =>
            {
                ui.SetRemainTime(sec);
            }));
        
        SetupUI();
    }

    private void MoveToLastLevel()
    {
        int level = Singleton<NetworkManager>.Instance.userInfo.game_level;

        // At max level the previous level is played instead: a game_level of 500 loads level 499.
        if(GameUtils.IsUserReachedMaxLevel())
        {
            level = Singleton<NetworkManager>.Instance.userInfo.game_level - 1;
        }

        GameGlobalData.NowPlayLevel = level;
        POPUP_DEFINE.Add(POPUP_DEFINE.STATE.POPUP_LOADING);
    }

    private void SetupUI()
    {
        ui.Initialize();

        // The step-up animation needs step > 0 because it starts from the slider value of step -
        // 1.
        if (GameGlobalData.oneClearInfo.stepUp.isStepUp && GameGlobalData.oneClearInfo.stepUp.showPopupStepUp && GameGlobalData.oneClearInfo.step.Value > 0)
        {
            SetupStep(GameGlobalData.oneClearInfo.step.Value - 1);

            ShowStepUpFX(GameGlobalData.oneClearInfo.step.Value);
            // Clearing the flag means a later opening shows the static stay state rather than
            // replaying the step-up.
            GameGlobalData.oneClearInfo.stepUp.showPopupStepUp = false;
        }
        else
        {
            SetupStep(GameGlobalData.oneClearInfo.step.Value);

            ShowStayFX(GameGlobalData.oneClearInfo.step.Value);
        }
    }

    private void SetupStep(int step)
    {
        // Clamps step to the range 0..3, for example 5 becomes 3 and -1 becomes 0.
        if (step < 0)
            step = 0;
        else if (3 < step)
            step = 3;

        ui.SetSliderValue(aryStepSliderValues[step]);
    }
    
    private void ShowStepUpFX(int targetStep)
    {
        // targetStep is at least 1 here, which the step > 0 check in SetupUI guarantees.
        StartCoroutine(SliderUp(0.5f, aryStepSliderValues[targetStep - 1], aryStepSliderValues[targetStep]));

        ui.ActiveStepUpFX(targetStep);

        Observable.Timer(TimeSpan.FromSeconds(0))
            .Subscribe(_ => AudioManager.PlayEffect(SoundCommon.ONE_CLEAR_STEP_UP, false))
            .AddTo(this.gameObject);
    }

    private void ShowStayFX(int step)
    {
        // Step 0 has no stay effect; higher steps are capped at 3.
        if (step == 0)
            return;

        if (3 < step)
            step = 3;
        
        ui.ActiveStayFX(step);
    }

    /// <summary>
    /// Eases the slider from one value to another along ui.CurveSilder. With duration 0.5 and
    /// elapsed 0.25, normalTime is 0.5 and the value is from + (to - from) * curve(0.5).
    /// </summary>
    IEnumerator SliderUp(float duration, float from, float to)
    {
        float elapsedTime = 0f;
        float normalTime = 0f;

        float distance = to - from;
        while (elapsedTime < duration)
        {
            normalTime = elapsedTime / duration;
            float curveVal = ui.CurveSilder.Evaluate(normalTime);
            
            ui.SetSliderValue(from + (distance * curveVal));

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop ends before normalTime reaches 1, so the exact end value is set here.
        ui.SetSliderValue(to);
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

        // Disposing stops the button and remaining-time callbacks from this showing.
        foreach (var disposable in listDisposable)
        {
            disposable.Dispose();
        }

        isTween = true;
        tween.ClosePopup(OnCloseTweenCompleted);
    }

    /// <summary>
    /// 닫는 애니메이션 종료 처리
    /// </summary>
    private void OnCloseTweenCompleted()
    {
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
