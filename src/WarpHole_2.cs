/*
 * Same idle and effect switch as WarpHole_1. TileObject spawns this prefab for a warp start and
 * colours its two renderers.
 */
using UnityEngine;

public class WarpHole_2 : Singleton<WarpHole_2>
{
    public GameObject idleObject;
    public GameObject EffectObject;
    public SpriteRenderer warpHoleImage1;
    public SpriteRenderer idleImage1;

    private void Awake()
    {
        idleObject.SetActive(true);
        EffectObject.SetActive(false);
    }

    /// <summary>
    /// true shows only the effect object and false shows only the idle object, so the two are never
    /// visible together.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            idleObject.SetActive(false);
            EffectObject.SetActive(true);
        }
        else
        {
            idleObject.SetActive(true);
            EffectObject.SetActive(false);
        }
    }

}
