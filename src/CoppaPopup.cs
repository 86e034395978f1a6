/*
 * Birth year and month picker used for COPPA. ShowPopup stores the accept callback, builds two
 * snapping scroll columns from one item prefab and shows the Switch object. Each column's stop
 * callback maps the snapped index back to a month or year, highlights that slot and refreshes the
 * OK button, which is active only when both values are nonzero. OnClickOK hands the pair to
 * CoppaGDPRChecker.SaveCoppaYearMonth, invokes the callback, sends an app event and hides the
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CoppaPopup2 : PopupSingleton<CoppaPopup2>
{
	[SerializeField]
	private GameObject Switch;

	[SerializeField]
	private Canvas canvas;

	[SerializeField]
	private GameObject btnON;

	[SerializeField]
	private GameObject btnOFF;

	[Header("공통")]
	[SerializeField]
	private GameObject goPrefabItem;

	[SerializeField]
	private Color colorText;

	[SerializeField]
	private Color colorLine;

	public float itemHeight;

	[Header("Month")]
	[SerializeField]
	private Transform contentMonth;

	[SerializeField]
	private ScrollRect scrollMonth;

	[Header("Year")]
	[SerializeField]
	private Transform contentYear;

	[SerializeField]
	private ScrollRect scrollYear;

	/// <summary>
	/// 0 means the "----" placeholder is selected or nothing is chosen yet.
	/// </summary>
	private int selectedMonth;

	private int selectedYear;

	private readonly int YEAR_MIN = 1900;

	private readonly int YEAR_MAX = 2018;

	/// <summary>
	/// A "----" row sits before this year and is the starting position. The list reads 1900..1971,
	/// ----, 1972..2018, so rows after it display one year less than their loop value.
	/// </summary>
	private readonly int YEAR_SPLIT = 1972;

	private List<CoppaScrollItem> listMonthSlot = new List<CoppaScrollItem>();

	private List<CoppaScrollItem> listYearSlot = new List<CoppaScrollItem>();

	private Action OnAcceptHandler;

	/// <summary>
	/// Slot index currently drawn bold, or -1 for none; the OnBeginDrag handlers use it to undo the
	/// highlight.
	/// </summary>
	private int indexSelectedMonth = -1;

	private int indexSelectedYear = -1;

	protected CoppaPopup2()
	{
	}

	public void ShowPopup(Action OnAccept)
	{
		// App event 0 marks the popup being shown; OnClickOK sends 1.
		Singleton<FacebookManager>.Instance.SendAppEventCoppa(0);
		OnAcceptHandler = OnAccept;
		Initialize();
		Switch.SetActive(true);
	}

	private void Initialize()
	{
		InitMonthScroll();
		InitYearScroll();
		UpdateButtonState();
	}

	private void UpdateButtonState()
	{
		if (selectedMonth == 0 || selectedYear == 0)
		{
			btnON.SetActive(false);
			btnOFF.SetActive(true);
		}
		else
		{
			btnON.SetActive(true);
			btnOFF.SetActive(false);
		}
	}

	public void DestroyPopup()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnClickOK()
	{
		Singleton<CoppaGDPRChecker>.Instance.SaveCoppaYearMonth(selectedYear, selectedMonth);
		OnAcceptHandler();
		Singleton<FacebookManager>.Instance.SendAppEventCoppa(1);
		Close();
	}

	private void Close()
	{
		base.gameObject.SetActive(value: false);
	}

	private void InitYearScroll()
	{
		// Two blank rows at each end let the first and last real rows reach the centre. clampMin 2
		// and clampMax Count-2 bound the snap.
		for (int i = 0; i < 2; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(goPrefabItem);
			CoppaScrollItem component = obj.GetComponent<CoppaScrollItem>();
			component.SetText(string.Empty, colorText);
			component.transform.SetParent(contentYear);
			component.transform.localScale = Vector3.one;
			listYearSlot.Add(component);
		}
		for (int j = YEAR_MIN; j <= YEAR_MAX + 1; j++)
		{
			GameObject obj2 = UnityEngine.Object.Instantiate(goPrefabItem);
			CoppaScrollItem component2 = obj2.GetComponent<CoppaScrollItem>();
			int num = j;
			if (num == YEAR_SPLIT)
			{
				component2.SetText("----", colorLine);
				component2.transform.SetParent(contentYear);
				component2.transform.localScale = Vector3.one;
				listYearSlot.Add(component2);
				// The placeholder lands at index 2 + (1972 - 1900) = 74 and starts as the
				// highlighted slot.
				indexSelectedYear = listYearSlot.Count - 1;
			}
			else
			{
				if (num > YEAR_SPLIT)
				{
					num--;
				}
				component2.SetText(num.ToString(), colorText);
				component2.transform.SetParent(contentYear);
				component2.transform.localScale = Vector3.one;
				listYearSlot.Add(component2);
			}
		}
		for (int k = 0; k < 2; k++)
		{
			GameObject obj3 = UnityEngine.Object.Instantiate(goPrefabItem);
			CoppaScrollItem component3 = obj3.GetComponent<CoppaScrollItem>();
			component3.SetText(string.Empty, colorText);
			component3.transform.SetParent(contentYear);
			component3.transform.localScale = Vector3.one;
			listYearSlot.Add(component3);
		}
		ScrollSnaper scrollSnaper = scrollYear.gameObject.AddComponent<ScrollSnaper>();
		scrollSnaper.itemHeight = itemHeight;
		scrollSnaper.OnStoped = OnYearStop;
		scrollSnaper.useClamp = true;
		scrollSnaper.clampMin = 2;
		scrollSnaper.clampMax = listYearSlot.Count - 2;
		scrollSnaper.OnBeginDrag = delegate
		{
			if (indexSelectedYear != -1)
			{
				listYearSlot[indexSelectedYear].SetBold(active: false);
				listYearSlot[indexSelectedYear].SetColor(colorText);
			}
		};
		// The index is 74, the placeholder row. The offset 74 * itemHeight plus half an item is
		// applied one frame later through skipFrame.
		int splitIndex = YEAR_SPLIT - YEAR_MIN + 2;
		StartCoroutine(skipFrame(delegate
		{
			scrollYear.content.anchoredPosition = new Vector2(0f, (float)splitIndex * itemHeight + itemHeight * 0.5f);
		}));
	}

	private void OnYearStop(int index)
	{
		// Index to year: 1900 + index - 2. Index 74 gives 1972, the placeholder, so selectedYear
		// becomes 0. Index 75 gives 1973, shifted to 1972. Indices below 2, or past 2018 after the
		// shift, leave the selection unchanged.
		if (index >= 2)
		{
			int num = YEAR_MIN + index - 2;
			if (num == YEAR_SPLIT)
			{
				UnityEngine.Debug.Log((object)"Year : ---");
				selectedYear = 0;
				indexSelectedYear = index;
				listYearSlot[index].SetBold(active: true);
				listYearSlot[index].SetColor(colorLine);
				UpdateButtonState();
				return;
			}
			if (num > YEAR_SPLIT)
			{
				num--;
			}
			if (num <= YEAR_MAX)
			{
				UnityEngine.Debug.Log((object)("Year : " + num));
				selectedYear = num;
				indexSelectedYear = index;
				listYearSlot[index].SetBold(active: true);
				listYearSlot[index].SetColor(colorLine);
				UpdateButtonState();
			}
		}
	}

	private void InitMonthScroll()
	{
		// 13 slots: index 0 is the "----" placeholder, and 1 to 12 are localized abbreviations
		// keyed with two digits, such as _03.
		for (int i = 0; i <= 12; i++)
		{
			CoppaScrollItem component = UnityEngine.Object.Instantiate(goPrefabItem).GetComponent<CoppaScrollItem>();
			if (i == 0)
			{
				component.SetText("----", colorLine);
			}
			else
			{
				component.SetText(Singleton<LocaleManager>.Instance.GetStr($"Popup_Description_Month_Abbreviation_{i:00}"), colorText);
			}
			component.transform.SetParent(contentMonth);
			component.transform.localScale = Vector3.one;
			listMonthSlot.Add(component);
		}
		ScrollSnaper scrollSnaper = scrollMonth.gameObject.AddComponent<ScrollSnaper>();
		scrollSnaper.itemHeight = itemHeight;
		scrollSnaper.OnStoped = OnMonthStop;
		indexSelectedMonth = 0;
		scrollSnaper.OnBeginDrag = delegate
		{
			if (indexSelectedMonth != -1)
			{
				listMonthSlot[indexSelectedMonth].SetBold(active: false);
				listMonthSlot[indexSelectedMonth].SetColor(colorText);
			}
		};
		// The month column is wrapped by UI_InfiniteScroll, so stop indices can be negative or
		// beyond 12; OnMonthStop folds them back.
		scrollMonth.GetComponent<UI_InfiniteScroll>().Init(50f);
		StartCoroutine(skipFrame(delegate
		{
			scrollMonth.content.anchoredPosition = new Vector2(0f, itemHeight * 0.5f);
		}));
	}

	/// <summary>
	/// Runs the action after yielding one frame.
	/// </summary>
	private IEnumerator skipFrame(Action OnComplete)
	{
		yield return null;
		OnComplete();
	}

	private void OnMonthStop(int index)
	{
		int num = 0;
		// C# % keeps the sign of the dividend, so negative indices are shifted by 13. Index 14
		// becomes 1 and -1 becomes 12; -13 becomes 0, the placeholder.
		num = ((index < 0) ? ((index % 13 != 0) ? (13 + index % 13) : 0) : (index % 13));
		indexSelectedMonth = num;
		listMonthSlot[num].SetBold(active: true);
		listMonthSlot[num].SetColor(colorLine);
		UnityEngine.Debug.Log((object)("REAL : " + num));
		selectedMonth = num;
		UpdateButtonState();
	}
}
