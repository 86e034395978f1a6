/*
 * Sizes a UI RectTransform once at Start: its width is the tk2dCamera's native width and its
 * height keeps the screen's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;


public class CanvasScalerForTk2dCamera : MonoBehaviour {

	public tk2dCamera sourceTk2dCamera;

	RectTransform rectTransform;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform> ();
	}

	void Start() {
		SetScale ();
	}

	void SetScale() {
		// For example, native width 640 on a 1080×1920 screen gives a height of 640 × 1920 / 1080
		// ≈ 1137.8.
		rectTransform.sizeDelta = new Vector2 (sourceTk2dCamera.nativeResolutionWidth, sourceTk2dCamera.nativeResolutionWidth / (float)Screen.width * Screen.height);
		rectTransform.anchoredPosition = new Vector2 (0, 0);
	}

	void Update()
	{
	}
}
