/*
 * Gives lazy, shared access to a single popup component of type T. The first read looks for an
 * existing T in the scene. If none exists, it asks PopupManager to build a popup prefab named
 * after the type and keeps that prefab's T component. After OnApplicationQuit, the getter returns
 * null instead of creating anything.
 */
using UnityEngine;

public class PopupSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get {
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
                                 "' already destroyed on application quit." +
                                 " Won't create again - returning null.");
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T) FindObjectOfType(typeof(T));

                    // When duplicates exist, an error is logged and the first one found is kept.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                                       " - there should never be more than 1 singleton!" +
                                       " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        var singleton = Singleton<PopupManager>.Instance.MakePopupPrefab(typeof(T).ToString());
                        _instance = singleton.GetComponent<T>();
                    }
                }

                return _instance;
            }
        }
    }

    private static object _lock = new object();
    /// <summary>
    /// Static fields in a generic class exist per closed type T, so each popup type has its own
    /// flag and lock.
    /// </summary>
    private static bool applicationIsQuitting = false;

    public void OnApplicationQuit() {
        applicationIsQuitting = true;
    }
}
