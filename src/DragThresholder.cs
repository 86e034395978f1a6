/*
 * Scales the EventSystem drag threshold with screen density once at Start, and never lowers it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragThresholder : MonoBehaviour {

	// Use this for initialization
	void Start () {
		int defaultThreshold = EventSystem.current.pixelDragThreshold;
		// Scales relative to 160 dpi, so a default of 10 on a 480 dpi screen becomes 30. A dpi of
		// 0 leaves the default.
		EventSystem.current.pixelDragThreshold = Mathf.Max (defaultThreshold, (int)(defaultThreshold * Screen.dpi / 160f));
	}
}
