using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading curtain of the lobby (state POPUP_LOADING). It covers the lobby while a level is loaded
/// (a normal level, or a treasure level) or while the lobby switches between the stage map and the treasure map.
/// isTest / testnum: show one loading picture without loading anything (test menu).
/// </summary>
public class LoadingPopup : PopupSingleton<LoadingPopup>
{
    public GameObject Switch;
    public GameObject Main;

    // 0 normal level, 1 treasure, 2 champion league
    public GameObject[] loadingImages = new GameObject[3];

    public bool isTest = false;
    public int testnum = 0;

    public float loadDelay = 0.5f;
    public float mapSwitchTime = 1.0f;

    private bool isTween = false;

    public const string GAME_SCENE = "GamePlay";

    protected LoadingPopup()
    {
    }

    /// <summary>
    /// isTreasureLevel: the level to load is a treasure level; isTreasureMap: only cover the switch to or from the
    /// treasure map (no scene is loaded); isChampLeague: champion league loading picture.
    /// </summary>
    public void ShowPopup(bool isTreasureLevel = false, bool isTreasureMap = false, bool isChampLeague = false)
    {
        // A second call while the curtain is up is dropped; isTween is cleared only in HideAfter
        // or just before the game scene loads.
        if (isTween)
        {
            return;
        }

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LOADING;
        Switch.SetActive(true);

        // Treasure level and treasure map share picture 1; champion league gets 2 only when
        // neither treasure flag is set, so (false, false, true) gives 2 and (true, false, true)
        // gives 1.
        int imageIndex = isTreasureLevel || isTreasureMap ? 1 : (isChampLeague ? 2 : 0);
        if (isTest)
        {
            imageIndex = testnum;
        }
        ShowImage(imageIndex);

        // Test mode and the map switch load no scene; they only hold the curtain for mapSwitchTime
        // seconds.
        if (isTest || isTreasureMap)
        {
            StartCoroutine(HideAfter(mapSwitchTime));
        }
        else
        {
            // Set before the start request, so the flags already hold when the answer comes and
            // the scene loads.
            GameGlobalData.isTreauseLevel = isTreasureLevel;
            GameGlobalData.isPlayerEverPlayLevel = true;
            SendLevelStart(isTreasureLevel, OnGameStarted);
        }
    }

    // The server hears of the level and its start boosters first (also on a retry from the game scene); its answer
    // may bring newer level data. Every level started is counted: the event sale, the targeted offer, the booster ad
    // and the review come after a number of plays, and the app events tell the plays of the session.
    public static void SendLevelStart(bool isTreasureLevel, System.Action onStarted)
    {
        Singleton<EventSaleManager>.Instance.IncreasePlayCount();
        Singleton<MetaContentsManager>.Instance.optimoveManager.IncreasePlayCount();
        Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.IncreasePlayCount();
        GameGlobalData.sessionPlayCount++;
        GameGlobalData.review_currentPlayCount++;

        List<int> boosters = TakeStartBoosters();
        if (isTreasureLevel)
        {
            Singleton<NetworkManager>.Instance.SendGameStarttBox(GameGlobalData.NowPlayTreasureLevel, boosters, onStarted);
        }
        else
        {
            Singleton<NetworkManager>.Instance.SendGameStart(GameGlobalData.NowPlayLevel, boosters, onStarted);
        }
    }

    private void OnGameStarted()
    {
        StartCoroutine(LoadScene(GAME_SCENE));
    }

    // The start boosters chosen in the level info popup that the player holds (a buff or a tutorial makes one free):
    // item ids 8 (3 moves), 6 (UFO), 7 (turtle), taken from the player's items.
    private static List<int> TakeStartBoosters()
    {
        LifeManager lives = Singleton<LifeManager>.Instance;
        List<int> chosen = new List<int>();
        // A buff value of 1 makes the booster free, so no item is taken for it.
        if (GameGlobalData.useRocket && lives.isRocketBuff != 1)
        {
            chosen.Add(8);
        }
        if (GameGlobalData.useUFO && lives.isUFOBuff != 1)
        {
            chosen.Add(6);
        }
        if (GameGlobalData.useTNT && lives.isTurtleBuff != 1)
        {
            chosen.Add(7);
        }

        List<int> boosters = new List<int>();
        foreach (int iid in chosen)
        {
            MyItem_Json item = Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(i => i.iid == iid);
            // A booster no longer held is left out without notice; the local count drops before
            // the server has answered.
            if (item != null && item.item_cnt > 0)
            {
                item.item_cnt--;
                boosters.Add(iid);
            }
        }
        return boosters;
    }

    private void ShowImage(int index)
    {
        for (int i = 0; i < loadingImages.Length; i++)
        {
            if (loadingImages[i] != null)
            {
                loadingImages[i].SetActive(i == index);
            }
        }
    }

    private IEnumerator HideAfter(float seconds)
    {
        // Real time, so the curtain still closes while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(seconds);

        // Test mode leaves the map as it is and clears isTest, so the next call shows the normal
        // picture.
        if (!isTest)
        {
            Singleton<Lobby>.Instance.ActiveTreasureMap(GameGlobalData.isTreasureMap);
        }
        isTest = false;
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
    }

    private IEnumerator LoadScene(string sceneName)
    {
        Time.timeScale = 1f;
        AudioManager.StopAll();

        yield return new WaitForSecondsRealtime(loadDelay);

        // Cleared before the load, so ShowPopup is accepted again and the state does not stay on
        // POPUP_LOADING.
        isTween = false;
        POPUP_DEFINE.POPUP_STATE = 0;
        SceneManager.LoadScene(sceneName);
    }
}
