/*
 * Runs the level start, finale and fail sequences. ShowSlide_GameStart opens the start popup. When
 * the booster ad is available and the popup has a pivot, it pools an InGameStartBooster onto that
 * pivot and stretches the wait from 1.5 to 5 seconds. ClosingSlider then closes the popup and
 * returns the booster to its pool, and 0.8 seconds later SetReadyToPlay starts the music and
 * reports ready to GameManager. The finale and fail paths block input with
 * DestroyManager.BlockBlocker, stop all audio, and hand off after 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using System.Collections;
using DG.Tweening;
using UniRx;

public class SlideManager : Singleton<SlideManager>
{
    public GameObject slide_Start;

    public GameObject FailSkipObject;

    /// <summary>
    /// Handle of the wait started at the end of showslideGameStart, kept so OnClickSkipBooster can
    /// cancel it before closing the slider itself.
    /// </summary>
    private Coroutine CoroutineSlideWaiting = null;

    /// <summary>
    /// Set whenever the booster spawn runs. ClosingSlider undoes the booster setup only when this
    /// is non-null.
    /// </summary>
    private Transform boosterAD = null;
    private InGameStartBoosterAD boosterUI = null;

    protected SlideManager()
    {
    }

    /// <summary>
    /// 마지막 블럭 터트리고 나서 - finale 때문
    /// </summary>
    public void ShowFinaleEffect()
    {
        AudioManager.StopAll();

        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);

        // After 0.1 seconds the music restarts with the same track choice as the start sequence.
        // The finale flag is then raised and input released before GameManager.ShowFinaleReal
        // takes over.
        Observable.Timer(System.TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
        {
            if (GameGlobalData.isTreauseLevel)
            {
                AudioManager.PlayBGM(SoundCommon.INGAME_BGM_TREASURE, true);
            }
            else
            {
                if (Singleton<GamePlay>.Instance.ingameBGMIdx == 0)
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM, true);
                else
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM_2, true);
            }

            GameGlobalData.isFinale = true;
            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
            Singleton<GameManager>.Instance.ShowFinaleReal();
            return;
        });
    }


    /// <summary>
    /// 슬라이드 연출
    /// </summary>
    public void ShowSlide_GameStart()
    {
        StartCoroutine(showslideGameStart());
    }

    IEnumerator showslideGameStart()
    {
        Debug.Log("[목표 슬라이드 연출] - 시작");

        Singleton<ScoreManager>.Instance.AddScore(0, null, false, null, true);
        yield return new WaitForSeconds(0.3f);

        Transform pivotBooster = ShowSliderPopup();

        yield return new WaitForSeconds(0.5f);

        // The booster is attached only when it is available for this level, the popup exposes a
        // pivot, and the spawn and its InGameStartBoosterAD component exist. Only then does the
        // popup blocker go up and the wait grow to 5 seconds.
        bool showBooster = Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.IsBoosterAvailable(GameGlobalData.NowPlayLevel);
        float sliderWaitTime = 1.5f;
        if (showBooster && pivotBooster != null)
        {
            boosterAD = PoolManager.Pools["PoolManager_Popup"].Spawn("InGameStartBooster");
            if (boosterAD != null)
            {
                boosterUI = boosterAD.GetComponent<InGameStartBoosterAD>();
                if (boosterUI != null)
                {
                    boosterUI.Initialize();

                    GameUtils.ShowPopupBlocker(true);
                    // Parented under the popup's pivot with zero local offset and unit scale so it
                    // sits inside the popup.
                    boosterAD.parent = pivotBooster;
                    boosterAD.localPosition = Vector3.zero;
                    boosterAD.localScale = Vector3.one;
                    sliderWaitTime = 5f;
                }
            }
        }

        CoroutineSlideWaiting = StartCoroutine(Timer(sliderWaitTime, ClosingSlider));
    }

    void ClosingSlider()
    {
        CloseSliderPopup();

        if (boosterAD != null)
        {
            if (boosterUI != null)
            {
                boosterUI.Terminate();
            }

            GameUtils.ShowPopupBlocker(false);
            boosterAD.gameObject.SetActive(false);
            // Moved back under the pool's transform before Despawn so the instance does not stay
            // inside the popup's hierarchy.
            boosterAD.parent = PoolManager.Pools["PoolManager_Popup"].transform;
            PoolManager.Pools["PoolManager_Popup"].Despawn(boosterAD);
        }
        // This 0.8 second gap is separate from the slide wait and is not stored, so
        // OnClickSkipBooster cannot cancel it.
        StartCoroutine(Timer(0.8f, SetReadyToPlay));
    }

    /// <summary>
    /// Stops the pending wait first so the timer does not call ClosingSlider again after this
    /// direct call.
    /// </summary>
    public void OnClickSkipBooster()
    {
        StopSlideWating();
        ClosingSlider();
    }

    public void StopSlideWating()
    {
        if (CoroutineSlideWaiting != null)
        {
            StopCoroutine(CoroutineSlideWaiting);
        }
    }

    System.Collections.IEnumerator Timer(float sec, System.Action OnFinish)
    {
        yield return new WaitForSeconds(sec);

        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    Transform ShowSliderPopup()
    {
        AudioManager.PlayEffect(SoundCommon.INGAME_START_POPUP, false);

        Transform pivotBooster = null;

        PopupSingleton<InGameStartPopup>.Instance.ShowPopup();
        pivotBooster = PopupSingleton<InGameStartPopup>.Instance.pivotBoosterAD;
        return pivotBooster;
    }

    void CloseSliderPopup()
    {
        AudioManager.PlayEffect(SoundCommon.POPUP_CLOSE, false);

        PopupSingleton<InGameStartPopup>.Instance.Close();
    }

    void SetReadyToPlay()
    {
        Debug.Log("[목표 슬라이드 연출] - 입력 시작");

        // Outside challenge mode, the music starts and GameManager is told at once. In challenge
        // mode, ScoreManager.ShowChallengeFX plays first and calls OnReadyToStartComplet after its
        // 3.25 second delay.
        if (GameGlobalData.isChallenge == false)
        {
            if (GameGlobalData.isTreauseLevel)
            {
                AudioManager.PlayBGM(SoundCommon.INGAME_BGM_TREASURE);
            }
            else
            {
                if (Singleton<GamePlay>.Instance.ingameBGMIdx == 0)
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM);
                else
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM_2);
            }
            Singleton<GameManager>.Instance.OnReadyToStartComplet();
        }
        else
        {
            Singleton<ScoreManager>.Instance.ShowChallengeFX(Singleton<GameManager>.Instance.OnReadyToStartComplet);
        }
    }

    #region ShowFailEffect
    /// <summary>
    /// 클리어 못하고 풀려날 때까지 나오는 연출 - 실패할 떄
    /// </summary>
    public void ShowFailEffect()
    {
        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
        AudioManager.StopAll();

        Singleton<FacebookManager>.Instance.SendAppEventFailSkip("Show Fail Animation");

        // Started by name so SkipFailAnimation can stop it with StopCoroutine using the same name.
        StartCoroutine("startFailAnimation");
    }

    IEnumerator startFailAnimation()
    {
        yield return new WaitForSeconds(0.1f);

        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
        AudioManager.PlayBGM(SoundCommon.INGAME_FAIL_POPUP, false);

        if (GameGlobalData.isTreauseLevel)
        {
            PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup();
        }
        else
        {
            PopupSingleton<LevelFailPopup>.Instance.ShowPopup();
        }
    }

    /// <summary>
    /// Shows the same fail popup at once. Stopping the named coroutine keeps it from showing the
    /// popup a second time if its 0.1 second wait has not yet passed.
    /// </summary>
    public void SkipFailAnimation()
    {
        Singleton<FacebookManager>.Instance.SendAppEventFailSkip("Click Skip Animation");

        FailSkipObject.SetActive(false);

        StopCoroutine("startFailAnimation");

        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
        AudioManager.PlayBGM(SoundCommon.INGAME_FAIL_POPUP, false);
        if (GameGlobalData.isTreauseLevel)
        {
            PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup();
        }
        else
        {
            PopupSingleton<LevelFailPopup>.Instance.ShowPopup();
        }
    }
    #endregion
}
