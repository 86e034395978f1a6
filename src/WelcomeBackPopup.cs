/*
 * Shows the welcome-back reward popup for NetworkManager.welcomeback, which has one or two
 * rewards, with show and close tweens run by ui.Tween. Claiming sends the reward request, applies
 * the rewards locally without waiting for the reply, sends an app event and closes with a tween.
 * isTween blocks input while a tween runs and is cleared by the tween callbacks.
 */
using DG.Tweening;
using JsonFx.Json;
using System.Collections.Generic;
using LanroRo.Popups;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class WelcomeBackPopup : PopupSingleton<WelcomeBackPopup>
{
  private static readonly string uiPrefabName = "Popup_WelcomBack";

  [SerializeField] private GameObject Switch;
  [SerializeField] private float closeDelay = 2f;
  private UIWelcomebackPopup ui;
  private bool isTween;

  protected WelcomeBackPopup() { }

  public void ShowPopup()
  {
    if (isTween)
    {
      return;
    }   
    // Unlike ShowPopup in the other two popups, isTween is not set before InitPopup; a failed
    // creation leaves ui null, and the method returns before the popup is shown.
    POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.POPUP_TYPE.WELCOMEBACK;
    InitPopup();
    if (ui == null) return;
    Switch.SetActive(true);
    GameUtils.ShowPopupBlocker(true);

    isTween = true;
    ui.Tween.ShowPopup(OnShowTweenCompleted);
  }

  private bool CreatePopup()
  {
    if (ui != null)
    {
      return true;
    }
    // Loads the prefab through AssetManager and instantiates it once, under Switch at the origin
    // with unit scale; later calls reuse the cached ui.
    GameObject obj = AssetManager.LoadUI(uiPrefabName);
    if (obj != null)
    {
      ui = Instantiate(obj).GetComponent<UIWelcomebackPopup>();
      ui.transform.parent = Switch.transform;
      ui.transform.localPosition = Vector3.zero;
      ui.transform.localScale = Vector3.one;
      return true;
    }
    Debug.LogError("[TP Popup] Create Popup failed!! - " + uiPrefabName);
    return false;
  }
    
  private void InitPopup()
  {
    if (!CreatePopup())
    {
      OnCloseTweenCompleted();
      return;
    }

    // A zero reward_2 selects the one-reward layout; any other value selects the two-reward
    // layout.
    ui.SetActiveReward1(Singleton<NetworkManager>.Instance.welcomeback.reward_2 == 0);
    ui.SetActiveReward2(Singleton<NetworkManager>.Instance.welcomeback.reward_2 != 0);

    ui.BtnClaim.OnClickAsObservable().First().Subscribe(_ =>
    {
      OnClickClaim();
    });
  }
    
  private void OnClickClaim()
  {
    if (isTween)
    {
      return;
    }
    isTween = true;

    // The reply is only logged; the rewards below are applied at once, whatever the server
    // returns.
    Singleton<NetworkManager>.Instance.ReqSetWelcomebackReward()
      .Subscribe((bool a) => { Debug.Log(a); });
    rewardProcess(Singleton<NetworkManager>.Instance.welcomeback.reward_1, Singleton<NetworkManager>.Instance.welcomeback.reward_1_num);
    rewardProcess(Singleton<NetworkManager>.Instance.welcomeback.reward_2, Singleton<NetworkManager>.Instance.welcomeback.reward_2_num);

    SendAppEvent();
        
    // Cleared before Close because Close returns at once while isTween is set.
    isTween = false;
    Close();
  }

  private void rewardProcess(int iid, int count)
  {
    // An iid of 0 grants nothing; any iid other than 10 or 17 is also passed over.
    if (iid == 0)
    {
      return;    // 因表格結構關係，此情況發生在 reward_2 可能為 0 時發生
    }
    
    // If the flag is already 1, count is added to the running time; otherwise InitLifeTick runs
    // first, then the flag is set and count is added.
    if (iid == 10)
    {
      if (Singleton<LifeManager>.Instance.isFreeLife == 1)
      {
        Singleton<LifeManager>.Instance.freeFeedTime += count;
      }
      else
      {
        Singleton<LifeManager>.Instance.InitLifeTick ();
        Singleton<LifeManager>.Instance.isFreeLife = 1;
        Singleton<LifeManager>.Instance.freeFeedTime += count;
      }
    }
    else if (iid == 17)
    {
      // If the buff is already active, count is added; otherwise the flag is set, the tick is
      // started and the time is set to count rather than added to.
      if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
      {
        Singleton<LifeManager>.Instance.TurtleBuffTime += count;
      }
      else
      {
        Singleton<LifeManager>.Instance.isTurtleBuff = 1;
        Singleton<LifeManager>.Instance.InitTurtleTick ();
        Singleton<LifeManager>.Instance.TurtleBuffTime = count;
      }
    }
  }

  private void SendAppEvent()
  {
    var data = new Dictionary<string, object>();    
    
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_APP_VERSION);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);

    // Marks this event with a fixed reward-type tag, so it can be told apart from the over-7-days
    // claim event.
    data["WELCOMEBACK_REWARD_TYPE"] = "D4~6";
    
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLATFORM);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_UID);
    AppEventParam.AppEventParameters.SetParam(data, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);

    Singleton<FacebookManager>.Instance.SendAppEvent("WELCOMEBACK_REWARD_RECEIVED_M", valueToSum: 0, eventParameters: data);
  }

  private void OnShowTweenCompleted()
  {
    isTween = false;
  }

  public void Close()
  {
    if (isTween)
    {
      return;
    }
    isTween = true;

    // isTween stays set during the close tween; OnCloseTweenCompleted clears it and resets the
    // state.
    ui.Tween.ClosePopup(OnCloseTweenCompleted);
  }

  private void OnCloseTweenCompleted()
  {
    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE_EMPTY;
    isTween = false;
    Switch.SetActive(false);
    // The blocker is hidden only when POPUP_DEFINE reports that it is empty.
    if (POPUP_DEFINE.IsEmpty())
    {
      GameUtils.ShowPopupBlocker(false);
    }
  }
}
