/*
 * Announces a newly unlocked item in the lobby. InitPopup reads the per-item tutorial flags in
 * GameGlobalData, clears each one that is set, and fills the name, the description and both images
 * for that item, then starts a timed effect sequence. Show and close are tweened, with isTween
 * rejecting overlapping calls. Closing restores the popup state and hides the lobby blocker when
 * nothing else is waiting.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

public class ItemUnLockPopup : PopupSingleton<ItemUnLockPopup>
{
    public GameObject Switch;
    public GameObject Main;
    //아이템 이미지
    public Sprite[] itemImage;

    /// <summary>
    /// True while a show or close tween runs; Show and Close ignore calls until it clears.
    /// </summary>
    bool isTween;

    public Text itemName;
    public Text itemDescription;
    //이펙트
    public GameObject effect1;
    public GameObject effect2;

    public Image img1;
    public Image img2;
    #region STRING_ID
    [Header("STRING_ID")]
    [SerializeField]
    string strID_PunchGunName;
    [SerializeField]
    string strID_PunchGunDesc;
    [SerializeField]
    string strID_SandShovelName;
    [SerializeField]
    string strID_SandShovelDesc;
    [SerializeField]
    string strID_DartName;
    [SerializeField]
    string strID_DartDesc;
    [SerializeField]
    string strID_NetGunName;
    [SerializeField]
    string strID_NetGunDesc;
    [SerializeField]
    string strID_ScissorsName;
    [SerializeField]
    string strID_ScissorsDesc;
    #endregion
    //---------------------------------------------------------------------------------------------------
	protected ItemUnLockPopup()
	{

	}

    //---------------------------------------------------------------------------------------------------
    private void InitPopup()
    {
        // The flags are checked in a fixed order. If several are set, all are cleared but the last
        // one's text and sprites remain; for example, punch gun and net gun both set shows net
        // gun. If none is set, the previous content stays.
        if (GameGlobalData.isPunchGunTutorial)
        {
            GameGlobalData.isPunchGunTutorial = false;
            LocaleManager.Instance.SetString(itemName, strID_PunchGunName);
            LocaleManager.Instance.SetString(itemDescription, strID_PunchGunDesc);
            // The sprite indexes 0 to 4 follow the check order: punch gun, sand shovel, dart, net
            // gun, scissors. The array must therefore hold at least 5 sprites before the scissors
            // case can run.
            img1.sprite = itemImage[0];
            img2.sprite = itemImage[0];
        }

        if (GameGlobalData.isSandShovelGunTutorial)
        {
            GameGlobalData.isSandShovelGunTutorial = false;
            LocaleManager.Instance.SetString(itemName, strID_SandShovelName);
            LocaleManager.Instance.SetString(itemDescription, strID_SandShovelDesc);
            img1.sprite = itemImage[1];
            img2.sprite = itemImage[1];
        }

        if (GameGlobalData.isCrossDartTutorial)
        {
            GameGlobalData.isCrossDartTutorial = false;
            LocaleManager.Instance.SetString(itemName, strID_DartName);
            LocaleManager.Instance.SetString(itemDescription, strID_DartDesc);
            img1.sprite = itemImage[2];
            img2.sprite = itemImage[2];
        }

        if(GameGlobalData.isNetGunTutorial)
        {
            GameGlobalData.isNetGunTutorial = false;
            LocaleManager.Instance.SetString(itemName, strID_NetGunName);
            LocaleManager.Instance.SetString(itemDescription, strID_NetGunDesc);
            img1.sprite = itemImage[3];
            img2.sprite = itemImage[3];
        }

        if(GameGlobalData.isScissorsTutorial)
        {
            GameGlobalData.isScissorsTutorial = false;
            LocaleManager.Instance.SetString(itemName, strID_ScissorsName);
            LocaleManager.Instance.SetString(itemDescription, strID_ScissorsDesc);
            img1.sprite = itemImage[4];
            img2.sprite = itemImage[4];
        }

        // The coroutine is started by name, so this string must match the method name exactly.
        StartCoroutine("ShowAnimmation");
    }

    //새로운 아이템입니다 이펙트는 대략 1초 정도 재생본 이미지로 교체되야함
    private IEnumerator ShowAnimmation()
    {
        // effect1 stays on for one second in total: the sound plays at 0.3 s and effect2 replaces
        // effect1 at 1.0 s.
        effect1.SetActive(true);
        effect2.SetActive(false);
        yield return new WaitForSeconds(0.3f);

        AudioManager.PlayEffect(SoundCommon.NEW_ITEM);

        yield return new WaitForSeconds(0.7f);
        effect1.SetActive(false);
        effect2.SetActive(true);
    }
    //---------------------------------------------------------------------------------------------------
    public void ShowPopup()
    {
        if(isTween)
        {
            return;
        }

        // The popup state is set before the content is filled in and the show tween starts.
        POPUP_DEFINE.POPUP_STATE = 6;
        // The lobby blocker is used directly, so this popup expects to be shown in the lobby
        // scene.
        Lobby.Instance.PopupBlocker.SetActive(true);
        // 팝업 초기화
        InitPopup();

        // 팝업이 할 것들
        isTween = true;

        // 팝업 스위치 켜기
        Switch.SetActive(true);

        // 팝업 트윈 끝난 다음에 isTween = false
        GetComponent<PopupTween>().ShowPopup(TweenComp); // 대리자 초기화
    }
    
    //---------------------------------------------------------------------------------------------------
    public void TweenComp()
    {
        isTween = false;
    }

    //---------------------------------------------------------------------------------------------------
	public void Close()
	{
        if(isTween)
        {
            return;
        }
        
        // 팝업이 할 것들
        isTween = true;

        // 팝업 트윈 끝난 다음에 isTween = false
        GetComponent<PopupTween>().ClosePopup(TweenCompClose); // 대리자 초기화
	}
    
    //---------------------------------------------------------------------------------------------------
    public void TweenCompClose()
    {
        isTween = false;

        // 팝업 스위치 끄기
        Switch.SetActive(false);

        // The state goes back to 0, and the lobby blocker is hidden only when POPUP_DEFINE reports
        // no other popup waiting.
        POPUP_DEFINE.POPUP_STATE = 0;
        if(POPUP_DEFINE.IsEmpty())
        {
            Lobby.Instance.PopupBlocker.SetActive(false);
        }
    }
}
