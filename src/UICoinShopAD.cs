/*
 * Runs the coin shop's reward-ad panel. Init fills the description with
 * GameGlobalData.ad_coin_reward, the two click handlers forward to optional Action fields, and a
 * coroutine spins the loading image while an ad is pending. SetADButtonActive only swaps the
 * button text for the loading image, and ShowLoadingImage and StopLoadingImage only start or stop
 * the spin, so the two kinds of call are used together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICoinShopAD : MonoBehaviour
{
    public System.Action NotificationShowADClicked;
    public System.Action NotificationCloseClicked;

    public Button btnAD;

    public GameObject goText;

    public Transform loadingImage;
    public Text txtDesc;
    private Coroutine coroutineLoading;
    public float rotateSpeed = 90f;

    public void Init() {
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);
        txtDesc.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_RewardAd_Quest_Medal"), GameGlobalData.ad_coin_reward);
    }

    public void OnShowADButtonClick() {
        if (this.NotificationShowADClicked != null) {
            this.NotificationShowADClicked();
        }
    }

    public void OnCloseButtonClicked() {
        if (this.NotificationCloseClicked != null) {
            this.NotificationCloseClicked();
        }
    }

    public void SetADButtonActive(bool bActive) {
        btnAD.interactable = bActive;
        goText.SetActive(bActive);
        loadingImage.gameObject.SetActive(!bActive);
    }

    public void ShowLoadingImage() {
        // The stored coroutine prevents a second spinner from starting. The image turns
        // rotateSpeed degrees per second, so at 90 it turns 45 degrees in half a second.
        if (this.coroutineLoading == null) {
            this.coroutineLoading = StartCoroutine(this.loading());
        }
    }

    IEnumerator loading() {
        while (true) {
            yield return null;
            this.loadingImage.Rotate(0, 0, Time.deltaTime * rotateSpeed);
        }
    }

    public void StopLoadingImage() {
        if (this.coroutineLoading != null) {
            this.StopCoroutine(this.coroutineLoading);
            this.coroutineLoading = null;
        }
    }
}
