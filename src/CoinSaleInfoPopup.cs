/*
 * Shows a coin-sale promotion with its sale rate, banner image and live countdown. ShowPopup uses
 * the banner cached in GameGlobalData.receiveSaleImage if present; otherwise InitPopup downloads
 * it, waits for the request callback and then opens the popup. Update refreshes the countdown each
 * frame while the popup is shown and closes it when the remaining time reaches zero. Close also
 * queues the coin shop popup, while Close_Only just closes.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using BestHTTP;

public class CoinSaleInfoPopup : PopupSingleton<CoinSaleInfoPopup>
{
  public GameObject Switch;
  public GameObject Main;
  public Text timeText;

  private bool isTween;
  public RawImage MainImage;


  public Text TitleText;
  public Text DesText1;
  public Text DesText2;
  public Text Button;

  public Text SaleRateText;
  #region Properties

    #endregion

    private void SaveLargeImagefile()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true);
        // The download has a five-second timeout and shows the loading animation until the
        // callback runs.
        HTTPRequest request = new HTTPRequest(new Uri(Singleton<NetworkManager>.Instance.coinSaleInfo.cont_imgsrc), OnRequestFinishedLargeImage);
        request.Timeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }

    /// <summary>
    /// Cleared by the download callback; InitPopup polls it every 0.1 s to know when to open the
    /// popup.
    /// </summary>
    private bool isGetImage = true;
    private void OnRequestFinishedLargeImage(HTTPRequest _request, HTTPResponse response)
    {
        // 0 means success, -1 an error and 1 a timeout; only 0 stores the texture.
        int nResult = 0;

        switch (_request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (_request.Response.IsSuccess)
                {
                    nResult = 0;
                }
                else
                {
                    nResult = -1;
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                nResult = -1;
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                nResult = 1;
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                nResult = 1;
                break;
        }

        if (nResult == 0)
        {
            // Caching the texture globally lets later shows skip the download.
            GameGlobalData.receiveSaleImage = response.DataAsTexture2D;
            MainImage.texture = GameGlobalData.receiveSaleImage;
        }
        else
        {
            Debug.Log("error");
        }
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        // Cleared on every outcome, so the popup still opens after a failed download, with the
        // image keeping its previous texture.
        isGetImage = false;
    }

    void Update()
    {
        if (Switch.activeSelf && Singleton<NetworkManager>.Instance.coinSaleInfo != null)
        {
            RemainSaleTimeCal(Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time);
            if (Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time <= 0)
            {
                Close_Only();
            }
        }
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS, or as "dD HH:MM:SS" once hours reach 100. Example: 3725 gives 5
    /// s, 2 min and 1 h, shown as "01:02:05"; 360000 gives 100 hours, so 100 % 24 = 4 and 100 / 24
    /// = 4, shown as "4D 04:00:00".
    /// </summary>
    void RemainSaleTimeCal(int time)
    {
        string sec = "";
        int secNum = time % 60;
        sec = secNum.ToString();
        if (sec.Length == 1)
            sec = "0" + sec;

        time = time / 60;

        string min = "";
        int minNum = time % 60;
        min = minNum.ToString();
        if (min.Length == 1)
            min = "0" + min;

        time = time / 60;

        // Below 100 the hours are not split into days, so 99 hours shows as "99:MM:SS".
        if (time < 100)
        {
            string hour = "";
            int hourNum = time;
            hour = hourNum.ToString();
            if (hour.Length == 1)
                hour = "0" + hour;

            timeText.text = hour + ":" + min + ":" + sec;
        }
        else
        {
            string hour = "";
            int hourNum = time % 24;
            hour = hourNum.ToString();
            if (hour.Length == 1)
                hour = "0" + hour;

            time = time / 24;
            {
                string day = time.ToString() + "D ";
                timeText.text = day + hour + ":" + min + ":" + sec;
            }
        }
    }

    #region Main
    protected CoinSaleInfoPopup() {

  }

    IEnumerator InitPopup()
    {
        SaveLargeImagefile();
        while (isGetImage)
            yield return new WaitForSeconds(0.1f);

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

  public void ShowPopup()
  {
    if (isTween)
      return;

        if (Singleton<NetworkManager>.Instance.coinSaleInfo != null)
        {
            SaleRateText.text = Singleton<NetworkManager>.Instance.coinSaleInfo.content_value + "%";
        }


        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.COIN_SALE_INFO_POPUP;

        // Only a missing cached banner triggers the download path.
        if (GameGlobalData.receiveSaleImage == null)
        {
            isGetImage = true;
            StartCoroutine("InitPopup");
        }
        else
        {
            MainImage.texture = GameGlobalData.receiveSaleImage;
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
            isTween = true;
            Switch.SetActive(true);
            GetComponent<PopupTween>().ShowPopup(TweenComp);
        }
    }

  public void TweenComp()
  {
    isTween = false;
  }

  public void Close()
  {
    if (isTween)
      return;
      // Sets the coin shop location to 0 and queues the coin shop popup before closing.
      GameGlobalData.CoinShopLocation = 0;
      POPUP_DEFINE.Add(POPUP_DEFINE.COIN_SHOP);
      isTween = true;
    GetComponent<PopupTween>().ClosePopup(this.TweenCompClose);
  }

    /// <summary>
    /// Closes without queuing the coin shop; Update uses it when the sale time runs out.
    /// </summary>
    public void Close_Only()
    {
        if (isTween)
            return;
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(this.TweenCompClose);
    }
    
    public void TweenCompClose()
  {
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
    isTween = false;
    Switch.SetActive(false);

    if (POPUP_DEFINE.IsEmpty())
      Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
  }
  #endregion
}
