/*
 * Runs the popup shown when a treasure level is failed: it shows the level, fills the stage slots,
 * updates the treasure failure streak and, after the open tween, reveals the stage icons. Close
 * and RetryButton end in the in-game loading popup in treasure mode; Close1 only hides the popup.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class LevelTreasureFailPopup : PopupSingleton<LevelTreasureFailPopup>
{

	public GameObject Switch;
	public GameObject Main;

	bool isTween;

	public Text levelText;
	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Level;

	bool counted;

	public GameObject[] ClearBallObject;
	public GameObject[] NoneClearBallObject;
	public GameObject[] ClearCheckObject;
	public GameObject[] TreasureIconObj;

	protected LevelTreasureFailPopup() { }

	/// <summary>
	/// Unlike the clear popup, no check marks are shown: level 3 gives clear balls on slots 0 to 2
	/// and empty balls on 3 and 4.
	/// </summary>
	void SetCheckUI(int level)
	{
		for (int i = 0; i < 5; ++i)
		{
			ClearBallObject[i].SetActive(false);
			NoneClearBallObject[i].SetActive(false);
			ClearCheckObject[i].SetActive(false);
			TreasureIconObj[i].SetActive(false);
		}

		for (int i = 0; i < 5; ++i)
		{
			if (i <= level - 1)
				ClearBallObject[i].SetActive(true);

			if (i > level - 1)
				NoneClearBallObject[i].SetActive(true);
		}
	}

	void InitPopup()
	{
		LocaleManager.Instance.UpdateFont(levelText);
		levelText.text = string.Format(LocaleManager.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel);

		SetCheckUI(GameGlobalData.NowPlayTreasureLevel);
	}

	public void ShowPopup()
	{
		if (isTween)
		{
			return;
		}

		Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.LEVEL_TREASURE_FAIL;
		InitPopup();

		isTween = true;

		// Same streak rule as the normal fail popup: a repeat of the same stage adds one once, and
		// a new stage starts at 1.
		if (GameGlobalData.lastFailedLevel_Treasure == GameGlobalData.NowPlayTreasureLevel)
		{
			if (!counted)
			{
				GameGlobalData.lastFailedCount_Treasure++;
				counted = true;
			}
		}
		else
		{
			GameGlobalData.lastFailedLevel_Treasure = GameGlobalData.NowPlayTreasureLevel;
			GameGlobalData.lastFailedCount_Treasure = 1;
		}

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;

		ShowIconAnimation();
	}

	/// <summary>
	/// Reveals icons for every stage up to the current one, e.g. slots 0 to 2 for stage 3.
	/// </summary>
	void ShowIconAnimation()
	{
		for (int i = 0; i < 5; ++i)
		{
			if (i <= GameGlobalData.NowPlayTreasureLevel - 1)
			{
				TreasureIconObj[i].SetActive(true);
			}
		}
	}

	public void Close()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	public void TweenCompClose()
	{
		Singleton<GameManager>.Instance.HonorUI.SetActive(false);
		isTween = false;

		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.NONE;

		Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
		PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, true, false);
	}

	/// <summary>
	/// Retrying is the same as closing: both open the loading popup in treasure mode.
	/// </summary>
	public void RetryButton()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		Close();
	}

	public void Close1()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
	}

	/// <summary>
	/// Leaves the blocker up while POPUP_DEFINE still holds queued popups, and opens no loading
	/// popup.
	/// </summary>
	public void TweenCompClose1()
	{
		Singleton<GameManager>.Instance.HonorUI.SetActive(false);
		isTween = false;

		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = (int) PopupDefine.PopUpIndex.NONE;

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
		}
	}
}
