/*
 * Row of a picker column whose single Text can be set with a colour, recoloured, or made bold to
 * mark the selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoppaScrollItem : MonoBehaviour
{
	[SerializeField]
	private Text txt;

	public void SetText(string msg, Color txtColor)
	{
		txt.text = msg;
		Singleton<LocaleManager>.Instance.UpdateFont(txt);
		txt.color = txtColor;
	}

	public void SetColor(Color color)
	{
		txt.color = color;
	}

	public void SetBold(bool active)
	{
		txt.fontStyle = ((!active) ? FontStyle.Normal : FontStyle.Bold);
	}
}
