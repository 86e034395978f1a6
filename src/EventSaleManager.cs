/*
 * Runs a time-limited sale event. Initialize stores the server's exposure info, purchase records
 * and package list, and the setters supply a base URL and three image file names. StartUp runs
 * once: it checks the remaining time and calls Verification, then fetches the images, registers
 * the lobby popup and starts a countdown. The countdown notifies subscribers each tick and removes
 * the popup when time runs out. IsEventOn gates the play-count popup and stays false until
 * Verification has passed. A comma-separated purchase order and a pending-reward flag are kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class EventSaleManager : Singleton<EventSaleManager>
{
    /// <summary>
    /// Set before the precondition checks in StartUp, so a failed check still blocks every later
    /// StartUp call.
    /// </summary>
    bool isStartUp = false;
    /// <summary>
    /// Only Verification sets this, and IsEventOn returns false until it does.
    /// </summary>
    private bool isVerified;

    /// <summary>
    /// Stays null until Initialize runs, so members that read it directly, such as
    /// SubscribeRemainTimeChangeEvent, need Initialize first.
    /// </summary>
    private EventSaleExposeInfo exposeInfo = null;

    #region InnterNal Using - AcessNotable
    public bool isShowThisSession = false;
    public bool isShownPreviousCoinsShop = false;
    /// <summary>
    /// Counts plays since the last ResetPlayCount and drives the popup trigger; totalPlayCount is
    /// never reset here.
    /// </summary>
    int playCount = 0;
    public int totalPlayCount = 0;
    #endregion
    List<EventSalePurchasedInfo> listPurchasedInfo = null;
    List<PackageList_Json> listEventSalePackages = null;

    /// <summary>
    /// GetIAPBundleIDByPid returns these member names through ToString, so renaming a member
    /// changes the bundle ID string it returns.
    /// </summary>
    public enum BUNDLE_ID
    {
        NONE = -1,
        tp_exclusive_199 = 0,
        tp_exclusive_299,
        tp_exclusive_399,
        tp_exclusive_499,
        tp_exclusive_599,
        tp_exclusive_699,
        tp_exclusive_899,
        tp_exclusive_999,
        tp_exclusive_1499,
        tp_exclusive_1999,
        tp_exclusive_2999,
        tp_exclusive_3999,
        BUNDLE_ID_END,
    }

    string url;
    string titleImageName;
    Texture texTitle = null;
    string bgImageName;
    Texture texBG = null;
    string buttonImageName;
    public Texture texButton = null;

    Coroutine coroutineTimer = null;

    System.Action<Texture> delayedAssignButtonImage = null;
    System.Action<Texture> delayedAssignBGImage = null;
    System.Action<Texture> delayedAssignTitleImage = null;

    readonly string KEY_PURCHASE_ORDER = "EVENTSALE_PURCHASE_ORDER";
    readonly string KEY_EVENT_SALE_REWARD = "EVENTSALE_NEED_REWARD";

    protected EventSaleManager()
        : base()
    {
    }

    /// <summary>
    /// Returns true on every trigger-th counted play. Groups a and b use 2, c and f use 3, d and g
    /// use 4, e and h use 5, and any other non-empty group keeps the default of 2.
    /// </summary>
    public bool IsPlayCountReachToShowPopup()
    {
        if (IsEventOn() == false)
            return false;

        // An empty group is what Initialize stores when it gets no exposure info.
        if (exposeInfo.group == string.Empty)
            return false;

        // Without this check, zero would pass the modulo test below, since 0 % n == 0.
        if (playCount == 0)
            return false;

        int trigger = 2;

        if (exposeInfo.group == "a"
            || exposeInfo.group == "b")
        {
            trigger = 2;
        }
        else if (exposeInfo.group == "c"
            || exposeInfo.group == "f")
        {
            trigger = 3;
        }
        else if (exposeInfo.group == "d"
            || exposeInfo.group == "g")
        {
            trigger = 4;
        }
        else if (exposeInfo.group == "e"
            || exposeInfo.group == "h")
        {
            trigger = 5;
        }

        // For example, group "d" with playCount 8 gives 8 % 4 == 0, so true; playCount 6 gives
        // false.
        return (playCount % trigger == 0);
    }

    public void IncreasePlayCount()
    {
        // Plays made before verification, or after the event ends, do not advance either counter.
        if (IsEventOn() == false)
            return;

        ++playCount;
        ++totalPlayCount;
    }

    public void ResetPlayCount()
    {
        playCount = 0;
    }

    /// <summary>
    /// Hands out the manager's own list reference, so changes the caller makes to it affect
    /// IsPurchasedAll and RegistPurchasedItem.
    /// </summary>
    public bool TryToGetPurchasedInfo(ref List<EventSalePurchasedInfo> list)
    {
        if (listPurchasedInfo == null)
            return false;

        list = listPurchasedInfo;
        return true;
    }

    /// <summary>
    /// Appends the position to a comma-separated string that persists across sessions until
    /// ClearPurchaseOrder. For example, stored "0" with position 2 becomes "0,2"; nothing stored
    /// with position 1 becomes "1".
    /// </summary>
    public string AddPurchaseOrder(int position)
    {
        string orderString = PlayerPrefs.GetString(KEY_PURCHASE_ORDER);

        if (string.IsNullOrEmpty(orderString))
            orderString = position.ToString();
        else
        {
			orderString = string.Format ("{0},{1}", orderString, position);
        }

        PlayerPrefs.SetString (KEY_PURCHASE_ORDER, orderString);

        return orderString;
    }

    public void ClearPurchaseOrder()
    {
        PlayerPrefs.DeleteKey (KEY_PURCHASE_ORDER);
    }

    public void SetPurchaseComplete()
    {
        // Only the persisted order string is cleared; purchase records are added separately
        // through RegistPurchasedItem.
        ClearPurchaseOrder ();
    }

    public void RegistPurchasedItem (int pid)
    {
        // A pid that is already listed is ignored, so records stay unique by pay_id. This needs
        // listPurchasedInfo, which only Initialize with non-null exposure info assigns.
        if (listPurchasedInfo.Find (item => item.pay_id == pid) == null)
        {
            EventSalePurchasedInfo info = new EventSalePurchasedInfo ();
            info.pay_id = pid;
            listPurchasedInfo.Add (info);
        }
    }

    /// <summary>
    /// True when every package pid has a matching purchase record. An empty package list also
    /// yields true.
    /// </summary>
    public bool IsPurchasedAll()
    {
        for (int i = 0; i < listEventSalePackages.Count; ++i)
        {
            if (listPurchasedInfo.Find (item => item.pay_id ==  listEventSalePackages[i].pid) == null)
                return false; 
        }

        return true;
    }

    public bool TryToGetEventSalePackageList(ref List<PackageList_Json> list)
    {
        if (listEventSalePackages == null)
            return false;

        list = listEventSalePackages;
        return true;
    }

    public string Url
    {
        set
        {
            url = value;
        }
    }

    public string TitleImageName
    {
        set
        {
            titleImageName = value;
        }
    }

    public string BGImageName
    {
        set
        {
            bgImageName = value;
        }
    }

    public string ButtonImageName
    {
        set
        {
            buttonImageName = value;
        }
    }

    /// <summary>
    /// Starts as a no-op delegate so it can be invoked without a null check.
    /// </summary>
    System.Action<int> notificationOnRemainTimerChange = (_) => { };
    public void SubscribeRemainTimeChangeEvent(System.Action<int> handler)
    {
        notificationOnRemainTimerChange += handler;
        // Subscribers get the current remaining time immediately, not only on the next tick.
        handler(this.exposeInfo.pack_remain_time);
    }

    public void UnsubscribeRemainTimeChangeEvent(System.Action<int> handler)
    {
        notificationOnRemainTimerChange -= handler;
    }

    public void Initialize(EventSaleExposeInfo _exposeInfo, List<EventSalePurchasedInfo> _purchasedInfo, List<PackageList_Json> _listPackage)
    {
        // With no exposure info, a placeholder with zero time and an empty group is stored, and
        // the lists are left as they were. Zero time keeps both StartUp and IsEventOn from going
        // further.
        if (_exposeInfo == null)
        { 
            exposeInfo = new EventSaleExposeInfo();
            exposeInfo.pack_remain_time = 0;
            exposeInfo.group = string.Empty;
        }
        else
        {
            exposeInfo = _exposeInfo;
            listPurchasedInfo = _purchasedInfo;
            listEventSalePackages = _listPackage;
        }
    }

    public bool IsEventOn()
    {
        if (isVerified == false)
            return false;

        // Players below game level 16 never see the event.
        if (Singleton<NetworkManager>.Instance.userInfo.game_level < 16)
            return false;

        // Once every package is bought, the event stays on only while a reward is pending;
        // RewardComplete then zeroes the time.
        if (IsPurchasedAll() && NeedToReward() == false)
            return false;

        if (exposeInfo.pack_remain_time <= 0)
            return false;

        return true;
    }

    /// <summary>
    /// Call this after Initialize and all four setters, because Verification checks the URL, the
    /// image names and the package count.
    /// </summary>
    public void StartUp()
    {
        if (isStartUp)
            return;

        isStartUp = true;

        #region precondition check
        if (exposeInfo.pack_remain_time <= 0)
            return;

        if (Verification() == false)
            return;
        #endregion

        // The image loads start here, and their textures arrive later through the Set*Texture
        // callbacks.
        CheckImagesDownloaded();

		GameGlobalData.showBeforeCoinshop.AddPopup (POPUP_KEY.SVC_EVENTSALE, USE_POPUP_TYPE.LOBBY_ONLY);

		// LifeManager receives OnTick as the tick callback; the handle is kept so OnTick can stop
		// the timer.
		coroutineTimer = Singleton<LifeManager>.Instance.CreateTimer(OnTick);

    }

    private void OnTick(int sec)
    {
        // For example, remaining time 5 with sec 1 leaves 4; subscribers are also told the final
        // value at or below zero.
        this.exposeInfo.pack_remain_time -= sec;
        notificationOnRemainTimerChange(this.exposeInfo.pack_remain_time);

        // Reaching zero, including by RewardComplete zeroing the time, removes the popup on this
        // tick.
        if (this.exposeInfo.pack_remain_time <= 0)
        {
            GameGlobalData.showBeforeCoinshop.RemovePopup (POPUP_KEY.SVC_EVENTSALE);
            
			if(coroutineTimer != null)
				StopCoroutine(coroutineTimer);
        }
    }

    /// <summary>
    /// If the texture is already loaded, the callback runs at once. Otherwise it is stored as
    /// pending and replaces any earlier pending callback, because it is assigned rather than
    /// combined.
    /// </summary>
    public void AssignButtonImage(System.Action<Texture> assignMethod)
    {
        if (texButton != null)
        {
            assignMethod(texButton);
        }
        else
        {
            delayedAssignButtonImage = assignMethod;
        }
    }

    /// <summary>
    /// Removal with -= clears the pending callback only if it is the same delegate.
    /// </summary>
    public void CancelAssignButtonImage(System.Action<Texture> assignMethd)
    {
        delayedAssignButtonImage -= assignMethd;
    }

    /// <summary>
    /// Caches the texture and hands it to any pending callback. The pending callback is not cleared
    /// afterwards.
    /// </summary>
    void SetButtonTexture(Texture2D newTexture)
    {
        texButton = newTexture;
        if (delayedAssignButtonImage != null)
            delayedAssignButtonImage(newTexture);
    }

    /// <summary>
    /// Same immediate-or-pending pattern as AssignButtonImage, for the background texture.
    /// </summary>
    public void AssignBGImage(System.Action<Texture> assignMethod)
    {
        if (texBG != null)
        {
            assignMethod(texBG);
        }
        else
        {
            delayedAssignBGImage = assignMethod;
        }
    }

    public void CancelAssignBGImage(System.Action<Texture> assignMethd)
    {
        delayedAssignBGImage -= assignMethd;
    }

    void SetBGTexture(Texture2D newTexture)
    {
        texBG = newTexture;
        if (delayedAssignBGImage != null)
            delayedAssignBGImage(newTexture);
    }

    /// <summary>
    /// Same immediate-or-pending pattern as AssignButtonImage, for the title texture.
    /// </summary>
    public void AssignTitleImage(System.Action<Texture> assignMethod)
    {
        if (texTitle != null)
        {
            assignMethod(texTitle);
        }
        else
        {
            delayedAssignTitleImage = assignMethod;
        }
    }

    public void CancelAssignTitleImage(System.Action<Texture> assignMethd)
    {
        delayedAssignTitleImage -= assignMethd;
    }
    
    void SetTitleTexture(Texture2D newTexture)
    {
        texTitle = newTexture;
        if (delayedAssignTitleImage != null)
            delayedAssignTitleImage(newTexture);
    }


    /// <summary>
    /// 이미지를 달라고 요청하는 클래스는 다운로드나 로드 완료되었을때 호출 될 Method를 지정해 줘야 함.
    /// </summary>
    void CheckImagesDownloaded()
    {
        // Each image is fetched independently, so the three textures may arrive in any order.
        CheckImage(buttonImageName, SetButtonTexture);
        CheckImage(titleImageName, SetTitleTexture);
        CheckImage(bgImageName, SetBGTexture);
    }

    /// <summary>
    /// A file already in persistentDataPath is loaded from there; otherwise it is downloaded and
    /// saved, so later runs load it locally.
    /// </summary>
    void CheckImage(string fileName, System.Action<Texture2D> completeHandler)
    {
        if(IsImageExistInDevice(fileName) == false)
        {
            // Image가 Device에 존재하지 않기 때문에, 다운로드 해야 함(내부적으로 SaveImage 생성되어 있음)
            DownloadAndSaveImage (fileName, completeHandler);
        }
        else
        {
            // Image가 로컬에 저장되어 있기 때문에, 바로 로드해도 됨.
            LoadImageFromDevice(fileName, completeHandler);
        }
    }

    /// <summary>
    /// Device내부에 존재하는 이미지를 로드하여 Texture를 생성 한 뒤, 설정함.
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="setter"></param>
    void LoadImageFromDevice(string fileName, System.Action<Texture2D> setter = null)
    {
        StartCoroutine(ImageLoader(fileName, setter));
    }

    IEnumerator ImageLoader(string fileName, System.Action<Texture2D> setter)
    {
        string fullPath = string.Format("file://{0}/{1}", Application.persistentDataPath, fileName);
        using (WWW www = new WWW(fullPath))
        {
            yield return www;

            if (setter != null)
            {
                // The 4x4 texture is only a starting size; LoadImageIntoTexture resizes it to the
                // image's dimensions.
                Texture2D newTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                www.LoadImageIntoTexture(newTexture);
                setter(newTexture);
            }
        }
    }

    #region Download & Save Image File
    /// <summary>
    /// The failure callback restarts this same download, so a failing image is retried
    /// indefinitely, one attempt per delay period.
    /// </summary>
    void DownloadAndSaveImage(string fileName, System.Action<Texture2D> setter = null)
    {
        StartCoroutine(
            ImageDownloader(
                fileName,
                setter,
                () => {
                    DownloadAndSaveImage(fileName, setter);
                }
                )
            );
    }


    /// <summary>
    /// 파일을 다운로드하고 저장한 뒤, Texture를 생성 후 설정함.
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="setter"></param>
    /// <returns></returns>
    IEnumerator ImageDownloader(string fileName, System.Action<Texture2D> setter, System.Action OnFailed, int delay = 30)
    {
        // Downloads from the base URL set through Url, joined to the file name with "/".
        string fullPath = url + "/" + fileName;
        using (WWW www = new WWW(fullPath))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error) == true)
            {
                // The bytes are saved under the same file name, so the next CheckImage finds the
                // file and loads it locally.
                File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, www.bytes);

                if (setter != null)
                {
                    Texture2D newTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    www.LoadImageIntoTexture(newTexture);
                    setter(newTexture);
                }
            }
            else
            {
                // Waits delay seconds (30 by default) before OnFailed starts the retry.
                yield return new WaitForSeconds(delay);
                OnFailed();
            }
        }
    }

    /// <summary>
    /// Unlike DownloadAndSaveImage, this takes its URL as a parameter, only saves the file and
    /// calls OnComplete without building a texture, and also retries on failure.
    /// </summary>
    public void DownloadImageFromURL(string url, string fileName, System.Action OnComplete)
    {
        StartCoroutine(
            downloadImage(url,
                          fileName,
                          OnComplete,
                          () => {
                              DownloadImageFromURL(url, fileName, OnComplete);
        }
                    ));
    }

    IEnumerator downloadImage(string url, string fileName, System.Action OnComplete, System.Action OnFail, int delay = 30)
    {
        string fullPath = url + "/" + fileName;
        using (WWW www = new WWW(fullPath))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, www.bytes);
                OnComplete();
            }
            else
            {
                // Logs every failed attempt, including each retry.
                Debug.LogErrorFormat("[EventSale] Image {0} download failed {1}", fileName, www.error);
                yield return new WaitForSeconds(delay);
                OnFail();
            }
        }
    }
    #endregion

    /// <summary>
    /// Requires a non-empty URL and three image names, and exactly three packages. It is the only
    /// place isVerified becomes true. The package list must be non-null here.
    /// </summary>
    bool Verification()
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("[EventSale] Integrity Check failed : url missing...");
            return false;
        }

        if(string.IsNullOrEmpty(titleImageName))
        {
            Debug.LogError("[EventSale] Integrity Check failed : title image name missing...");
            return false;
        }

        if(string.IsNullOrEmpty(bgImageName))
        {
            Debug.LogError("[EventSale] Integrity Check failed : bg image name missing...");
            return false;
        }

        if(string.IsNullOrEmpty(buttonImageName))
        {
            Debug.LogError("[EventSale] Integrity Check failed : button Image name missing...");
            return false;
        }

        // Any count other than three fails, including more than three.
        if(listEventSalePackages.Count != 3)
        {
            Debug.LogError("EventSale] Integrity Check failed : Not enough package need 3 but "+listEventSalePackages.Count);
            return false;
        }

        this.isVerified = true;
        return true;
    }

    public bool IsImageExistInDevice(string fileName)
    {
        // Load image from persistent data path
        return File.Exists(Application.persistentDataPath + "/" + fileName);
    }

    /// <summary>
    /// Writes everything at error log level; the package list must be non-null.
    /// </summary>
    public void PrintInfo()
    {
        Debug.LogErrorFormat("ExposeInfo - remainTime:{0}", exposeInfo.pack_remain_time);
        Debug.LogErrorFormat("ImageInfo - URL:{0} Title:{1} BG:{2} Button:{3}", url, titleImageName, bgImageName, buttonImageName);
        Debug.LogError("-- PACAKGE --");
        for (int i = 0; i < listEventSalePackages.Count; ++i)
        {
            Debug.LogErrorFormat("{0} : [{1}] {2}", i, listEventSalePackages[i].pid, listEventSalePackages[i].name);
        }
    }

    /// <summary>
    /// Maps a pid to a bundle ID name. pid 18 gives 399 and pid 19 gives 299, and pids 20 and 23
    /// share tp_exclusive_599. For example, pid 25 gives "tp_exclusive_1499", and any unlisted pid
    /// gives "N/A".
    /// </summary>
    public string GetIAPBundleIDByPid(int pid)
    {
        EventSaleManager.BUNDLE_ID bundleID = EventSaleManager.BUNDLE_ID.NONE;
        switch (pid)
        {
            case 17:
                bundleID = BUNDLE_ID.tp_exclusive_199;
                break;
            case 18:
                bundleID = BUNDLE_ID.tp_exclusive_399;
                break;
            case 19:
                bundleID = BUNDLE_ID.tp_exclusive_299;
                break;
            case 20:
            case 23:
                bundleID = BUNDLE_ID.tp_exclusive_599;
                break;
            case 21:
                bundleID = BUNDLE_ID.tp_exclusive_499;
                break;
            case 22:
                bundleID = BUNDLE_ID.tp_exclusive_899;
                break;
            case 24:
                bundleID = BUNDLE_ID.tp_exclusive_999;
                break;
            case 25:
                bundleID = BUNDLE_ID.tp_exclusive_1499;
                break;
            case 26:
                bundleID = BUNDLE_ID.tp_exclusive_2999;
                break;
            default:
                return "N/A";
        }

        return bundleID.ToString();
    }

    /// <summary>
    /// The persisted flag keeps IsEventOn true after all packages are bought, until RewardComplete.
    /// </summary>
    public void SaveNeedToReward()
    {
        PlayerPrefs.SetInt(this.KEY_EVENT_SALE_REWARD, 1);
    }

    public void RewardComplete()
    {
        // Zeroing the time turns IsEventOn off at once; the next OnTick then removes the popup and
        // stops the timer.
        this.exposeInfo.pack_remain_time = 0;
        PlayerPrefs.SetInt(this.KEY_EVENT_SALE_REWARD, 0);
    }

    public bool NeedToReward()
    {
        // Defaults to 0 when the key was never written, so no reward is pending.
        int needReward = PlayerPrefs.GetInt(this.KEY_EVENT_SALE_REWARD, 0);
        return needReward == 1;
    }

    /// <summary>
    /// Returns a label for groups a through e. Groups f, g and h, although
    /// IsPlayCountReachToShowPopup handles them, fall through to "N/A", as do null info and an
    /// empty group.
    /// </summary>
    public string GetUserGroup()
    {
        if(exposeInfo == null || string.IsNullOrEmpty(exposeInfo.group))
        {
            return "N/A";            
        }

        string popupHour = "N/A";
        switch(exposeInfo.group)
        {
            case "a":
                popupHour = "1";
                break;
            case "b":
                popupHour = "2";
                break;
            case "c":
                popupHour = "3-1";
                break;
            case "d":
                popupHour = "3-2";
                break;
            case "e":
                popupHour = "3-3";
                break;
        }
        return popupHour;
    }
}
