/*
 * Loads UI and FX prefabs by name: each static method fills the name into its folder's format
 * pattern and passes the resulting path to Resources.Load as a GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetManager
{
    private static readonly string UI_PREFAB_PATH = "Prefabs/UI/{0}";
    private static readonly string FX_PREFAB_PATH = "Prefabs/FX/{0}";

    public AssetManager()
    {
    }

    #region Util

    public static GameObject LoadUI(string name)
    {
        return Resources.Load<GameObject>(string.Format(UI_PREFAB_PATH, name));
    }

    public static GameObject LoadFX(string name)
    {
        return Resources.Load<GameObject>(string.Format(FX_PREFAB_PATH, name));
    }

    #endregion
}
