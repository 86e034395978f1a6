// Stand-in for the EasyFontTextMesh text-mesh component, written from the game's calls: holds its text and outline colour.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
	[SerializeField]
	private string text = string.Empty;

	[SerializeField]
	private Color outlineColor = Color.black;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color OutlineColor
	{
		get { return outlineColor; }
		set { outlineColor = value; }
	}
}
