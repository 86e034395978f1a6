using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading curtain of the game scene (state POPUP_LOADING): plays the level again (isRestart) or goes back to
/// the lobby; isTreasure keeps the player on the treasure map, isChampLeague shows the champion league picture.
/// </summary>
public class InGameLoadingPopup : PopupSingleton<InGameLoadingPopup>
{
    public GameObject Switch;
    public GameObject Main;

    // 0 normal level, 1 treasure, 2 champion league
    public GameObject[] loadingImages = new GameObject[3];

    public float loadDelay = 0.5f;

    private bool isTween = false;

    public const string GAME_SCENE = "GamePlay";
    public const string LOBBY_SCENE = "Lobby";

    protected InGameLoadingPopup()
    {
    }

    public void ShowPopup(bool isRestart, bool isTreasure = false, bool isChampLeague = false)
    {
        // Blocks repeated calls. isTween is only cleared inside LoadScene, right before the scene
        // changes.
        if (isTween)
        {
            return;
        }

        isTween = true;
        GameManager.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LOADING;
        Switch.SetActive(true);

        int imageIndex = isTreasure ? 1 : (isChampLeague ? 2 : 0);
        for (int i = 0; i < loadingImages.Length; i++)
        {
            if (loadingImages[i] != null)
            {
                loadingImages[i].SetActive(i == imageIndex);
            }
        }

        if (isTreasure)
        {
            // A false isTreasure never clears the flag, so restarting a treasure level stays a
            // treasure level.
            GameGlobalData.isTreauseLevel = true;
        }

        if (isRestart)
        {
            // A restart first reports the level start, and the scene load waits for its callback.
            LoadingPopup.SendLevelStart(GameGlobalData.isTreauseLevel, () => StartCoroutine(LoadScene(GAME_SCENE)));
        }
        else
        {
            StartCoroutine(LoadScene(LOBBY_SCENE));
        }
    }

    private IEnumerator LoadScene(string sceneName)
    {
        // Resets the time scale in case an earlier popup paused the game (0), so the next scene
        // runs.
        Time.timeScale = 1f;
        AudioManager.StopAll();

        // Realtime wait, so it finishes even while the game is paused.
        yield return new WaitForSecondsRealtime(loadDelay);

        isTween = false;
        POPUP_DEFINE.POPUP_STATE = 0;
        SceneManager.LoadScene(sceneName);
    }
}
