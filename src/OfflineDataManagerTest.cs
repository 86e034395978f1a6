/*
 * Logs at start whether OfflineDataManager holds queued offline data, and draws two labelled
 * buttons.
 */
using UnityEngine;

public class OfflineDataManagerTest : MonoBehaviour
{
	void Start ()
    {
        Debug.Log(Singleton<OfflineDataManager>.Instance.IsOfflineDataExist());
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(100, 100, 100, 100), "add"))
        {
        }

        if (GUI.Button(new Rect(200, 100, 100, 100), "add"))
        {
        }
    }
}
