// Stand-in for 2D Toolkit's tk2dCamera, written from the game's calls.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	/// <summary>The width the camera's layout is made for (the stand-in screen's width).</summary>
	public int nativeResolutionWidth = 720;
}
