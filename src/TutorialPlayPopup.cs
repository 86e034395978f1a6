/*
 * Shows one tutorial page, picked by tutoIDX, with its localized title and description, then shows
 * the Next button after a delay. ShowPopup builds the page through InitPopup and plays the open
 * tween. Close plays the close tween, and TweenCompClose then either advances the tutorial manager
 * (tutoIDX below 4) or, after a first showing of pages 4 to 6, plays a button animation. For
 * tutoIDX 6 the arrow handlers slide the shield and colorpaper pages past each other. isTween is
 * shared by opening and closing, so neither can start while the other runs.
 */
using System;
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPlayPopup : PopupSingleton<TutorialPlayPopup>
{
	public GameObject Switch;

	public GameObject Main;

	public GameObject Blocker;

	public GameObject tuto1;

	public GameObject tuto2;

	public GameObject tuto3;

	public GameObject tuto4;

	public GameObject tuto5;

	/// <summary>
	/// True from the start of an open or close tween until its completion callback. ShowPopup and
	/// Close do nothing while it is set.
	/// </summary>
	private bool isTween;

	public Text descriptionText;

	public Text titleText;

	/// <summary>
	/// Pages 1 to 3 stand alone, 4 and 5 are the shield and colorpaper pages, and 6 shows both with
	/// arrow navigation. Any other value leaves every page hidden.
	/// </summary>
	public int tutoIDX;

	public GameObject NextButton;

	public GameObject RightButton;

	public GameObject LeftButton;

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Airplanes_title;
	[SerializeField]
	private string strID_Airplanes_desc;

	[SerializeField]
	private string strID_jack_title;
	[SerializeField]
	private string strID_jack_desc;

	[SerializeField]
	private string strID_toytop_title;
	[SerializeField]
	private string strID_toytop_desc;

	[SerializeField]
	private string strID_colorpaper_title;
	[SerializeField]
	private string strID_colorpaper_desc;

	[SerializeField]
	private string strID_shield_title;
	[SerializeField]
	private string strID_shield_desc;

	/// <summary>
	/// Set by a caller before ShowPopup so the Next button shows at once. InitPopup clears it, so
	/// it covers one opening only.
	/// </summary>
	public bool isShowButton;

	/// <summary>
	/// Set only when page 4, 5 or 6 is shown for the first time. TweenCompClose then plays the
	/// hand-back animation.
	/// </summary>
	private bool isShowButtonAni;

	/// <summary>
	/// True while a 1 second slide runs, so a second arrow tap before it ends is ignored.
	/// </summary>
	private bool isTutoMove;

	protected TutorialPlayPopup()
	{
	}

	private void InitPopup()
	{
		// Every page and button is reset first, so state from an earlier opening, such as page 6's
		// arrows, never shows through.
		tuto1.SetActive(false);
		tuto2.SetActive(false);
		tuto3.SetActive(false);
		tuto4.SetActive(false);
		tuto5.SetActive(false);
		NextButton.SetActive(false);
		RightButton.SetActive(false);
		LeftButton.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 82;
		isShowButtonAni = false;
		// Seconds before the Next button appears; it stays 1 for an unknown tutoIDX. For tutoIDX 2
		// the button appears 1.5 seconds after opening.
		float num = 1f;
		if (tutoIDX == 1)
		{
			tuto1.SetActive(true);
			num = 2.5f;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_jack_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_jack_desc);
		}
		else if (tutoIDX == 2)
		{
			tuto2.SetActive(true);
			num = 1.5f;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_Airplanes_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_Airplanes_desc);
		}
		else if (tutoIDX == 3)
		{
			tuto3.SetActive(true);
			num = 3f;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_toytop_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_toytop_desc);
		}
		else if (tutoIDX == 4)
		{
			tuto4.SetActive(true);
			tuto4.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -593.3f);
			num = 3f;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_shield_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_shield_desc);
			// Zero means this page was not yet recorded. The event goes out with true and the flag
			// is stored, so later openings send false and leave the obstacle tutorial button
			// alone.
			if (Singleton<LocalDataManager>.Instance.GetShowSheildTutorial() == 0)
			{
				Singleton<FacebookManager>.Instance.SendAppeventTreasureTutorial("Shield", 4, true);
				Singleton<LocalDataManager>.Instance.SetShowSheildTutorial();
				Singleton<GamePlay>.Instance.ObstacleTutorialButtonObject.SetActive(false);
				isShowButtonAni = true;
			}
			else
			{
				Singleton<FacebookManager>.Instance.SendAppeventTreasureTutorial("Shield", 4, false);
			}
		}
		else if (tutoIDX == 5)
		{
			tuto5.SetActive(true);
			tuto5.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -589.3f);
			num = 3f;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_colorpaper_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_colorpaper_desc);
			if (Singleton<LocalDataManager>.Instance.GetShowColorPaperTutorial() == 0)
			{
				Singleton<FacebookManager>.Instance.SendAppeventTreasureTutorial("ColorPaper", 5, true);
				Singleton<LocalDataManager>.Instance.SetShowColorPaperTutorial();
				Singleton<GamePlay>.Instance.ObstacleTutorialButtonObject.SetActive(false);
				isShowButtonAni = true;
			}
			else
			{
				Singleton<FacebookManager>.Instance.SendAppeventTreasureTutorial("ColorPaper", 5, false);
			}
		}
		else if (tutoIDX == 6)
		{
			// Opens on the colorpaper page at x 0 with the shield page parked at x 450, where
			// CLickNextTutoButton slides it in from.
			tuto5.SetActive(true);
			tuto5.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -593.3f);
			tuto4.GetComponent<RectTransform>().anchoredPosition = new Vector2(450f, -589.3f);
			num = 3f;
			RightButton.SetActive(true);
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_colorpaper_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_colorpaper_desc);
			if (Singleton<LocalDataManager>.Instance.GetShowSheildColorPaperTutorial() == 0)
			{
				Singleton<FacebookManager>.Instance.SendAppeventTreasureTutorial("ColorPaper&Shield", 6, true);
				Singleton<LocalDataManager>.Instance.SetShowSheildColorPaperTutorial();
				Singleton<GamePlay>.Instance.ObstacleTutorialButtonObject.SetActive(false);
				isShowButtonAni = true;
			}
			else
			{
				Singleton<FacebookManager>.Instance.SendAppeventTreasureTutorial("ColorPaper&Shield", 6, false);
			}
		}
		if (isShowButton)
		{
			isShowButton = false;
			NextButton.SetActive(true);
		}
		// The timer runs even if the button is already shown; it only ever turns the button on.
		Observable.Timer(TimeSpan.FromSeconds((double)num)).Subscribe(delegate
		{
			NextButton.SetActive(true);
		});
	}

	/// <summary>
	/// Moves the colorpaper page to x -450 while the shield page moves to 0, both over 1 second. On
	/// completion the colorpaper page is hidden, the arrows swap and the texts switch to shield.
	/// </summary>
	public void CLickNextTutoButton()
	{
		if (isTutoMove)
		{
			return;
		}
		isTutoMove = true;
		tuto5.SetActive(false);
		tuto5.SetActive(true);
		tuto5.GetComponent<RectTransform>().DOAnchorPosX(-450f, 1f).OnComplete(delegate
		{
			tuto5.SetActive(false);
			RightButton.SetActive(false);
			LeftButton.SetActive(true);
			isTutoMove = false;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_shield_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_shield_desc);
		});
		tuto4.SetActive(true);
		tuto4.GetComponent<RectTransform>().DOAnchorPosX(0f, 1f);
	}

	/// <summary>
	/// Reverses CLickNextTutoButton: the shield page returns to x 450 and the colorpaper page to 0,
	/// then the arrows and texts switch back.
	/// </summary>
	public void ClickPrevTutoButton()
	{
		if (isTutoMove)
		{
			return;
		}
		isTutoMove = true;
		tuto4.SetActive(false);
		tuto4.SetActive(true);
		tuto4.GetComponent<RectTransform>().DOAnchorPosX(450f, 1f).OnComplete(delegate
		{
			tuto4.SetActive(false);
			RightButton.SetActive(true);
			LeftButton.SetActive(false);
			isTutoMove = false;
			Singleton<LocaleManager>.Instance.SetString(titleText, strID_colorpaper_title);
			Singleton<LocaleManager>.Instance.SetString(descriptionText, strID_colorpaper_desc);
		});
		tuto5.SetActive(true);
		tuto5.GetComponent<RectTransform>().DOAnchorPosX(0f, 1f);
	}

	public void ShowPopup()
	{
		if (!isTween)
		{
			Blocker.SetActive(true);
			InitPopup();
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
		if (!isTween)
		{
			if (tutoIDX == 1)
			{
				InitialLaunchFunnelManager.SendAppEvent("11-2. Level 6 : Jack in the Box Play Button Clicked");
			}
			isTween = true;
			GetComponent<PopupTween>().ClosePopup(TweenCompClose);
		}
	}

	public void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		Blocker.SetActive(false);
		// Closing pages 1 to 3 moves the tutorial manager on. Pages 4 to 6 only play the
		// animation, and only after their first showing.
		if (tutoIDX < 4)
		{
			Singleton<TutorialManager>.Instance.CLoseNextStep();
		}
		else if (isShowButtonAni)
		{
			Singleton<UIManager>.Instance.TutoButtonAin.SetActive(true);
			// Started by name, so renaming CloseTutoAni breaks this call without a compile error.
			StartCoroutine("CloseTutoAni");
		}
	}

	private IEnumerator CloseTutoAni()
	{
		// After 1.9 seconds the animation is hidden and the obstacle tutorial button, which
		// InitPopup hid, is shown again.
		yield return new WaitForSeconds(1.9f);
		Singleton<UIManager>.Instance.TutoButtonAin.SetActive(false);
		Singleton<GamePlay>.Instance.ObstacleTutorialButtonObject.SetActive(true);
	}
}
