/*
 * Switches a warp hole between its idle object and its effect object. TileObject uses this prefab
 * for a warp end and sets the sprites of its two renderers.
 */
using UnityEngine;

public class WarpHole_1 : Singleton<WarpHole_1>
{

    public GameObject idleObject;
    public GameObject EffectObject;
    public SpriteRenderer warpHoleImage1;
    public SpriteRenderer idleImage1;

    /// <summary>
    /// Starts in the idle state regardless of how the prefab was saved.
    /// </summary>
    private void Awake()
    {
        idleObject.SetActive(true);
        EffectObject.SetActive(false);
    }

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
