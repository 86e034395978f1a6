/*
 * Gives each MonoBehaviour type T one lazily found instance. The first access looks for an
 * existing T in the loaded scenes, and if none exists it creates a new GameObject carrying T that
 * survives scene loads. Once the application is quitting, every access returns null instead of
 * creating anything.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    protected Singleton() { }

    public static T Instance
    {
        get {
            // After quit starts, callers get null, so they must check the result.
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
                    // A destroyed Unity object compares equal to null, so a destroyed instance is
                    // searched for again.
                    _instance = (T) FindObjectOfType(typeof(T));

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }

    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    /// <summary>
    /// The flag is static per closed generic type, so each T keeps its own flag.
    /// </summary>
    public virtual void OnApplicationQuit() {
        applicationIsQuitting = true;
    }
}
