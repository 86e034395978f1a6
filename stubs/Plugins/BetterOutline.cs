// Stand-in for the BetterOutline uGUI text-outline effect, written from the game's calls.
using UnityEngine;

public class BetterOutline : MonoBehaviour
{
	public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
}
