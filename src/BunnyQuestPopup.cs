/*
 * Shows the quest popup while stage scrolling is stopped, and closes it through the ShowTuto
 * coroutine. Close hides the popup at once and sets isTween. ShowTuto then holds the lobby blocker
 * for half a second, restores scrolling, turns on the quest button, clears isTween and the popup
 * state, and queues RUNNING_POPUP unless a home popup is already queued.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BunnyQuestPopup : PopupSingleton<BunnyQuestPopup> {

  public GameObject Switch;
  public GameObject Main;
  public bool isTween;

  #region Properties

  #endregion

  #region Main
  protected BunnyQuestPopup() {

  }

  void InitPopup()
  {
      
  }

  public void ShowPopup()
  {
    if (isTween)
      return;

    Singleton<StageManager>.Instance.stageScroll.enabled = false;

    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.BUNNY_QUEST_POPUP;
    Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);

    InitPopup();
    Switch.SetActive(true);
      // Counts this view against the quest popup only in the lobby scene.
      if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
          Singleton<Lobby>.Instance.DecreseViewCount(GameConstant.POPUP_QUEST);
  }

  private IEnumerator ShowTuto()
  {
      Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
      yield return new WaitForSeconds(0.50f);
      Singleton<StageManager>.Instance.stageScroll.enabled = true;
      Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
      Singleton<Lobby>.Instance.SetQuestButton(true);

      isTween = false;
      POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
      if(!POPUP_DEFINE.IsContain(POPUP_DEFINE.HOME_ON))
      {
          POPUP_DEFINE.Add(POPUP_DEFINE.RUNNING_POPUP);
      }
  }

  public void TweenComp()
  {
    
  }

  public void Close()
  {
    if (isTween)
      return;
    isTween = true;

    Switch.SetActive(false);
      // The coroutine is started by name, so it must keep the name ShowTuto.
      StartCoroutine("ShowTuto");
    
  }

  public void TweenCompClose()
  {
    isTween = false;
    Switch.SetActive(false);

    if (POPUP_DEFINE.IsEmpty())
      Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
  }
  #endregion
}
