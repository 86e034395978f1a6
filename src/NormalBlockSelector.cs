/*
 * Gives a normal block its color sprite, either a random look or a fixed color that is also stored
 * on the block's attribute.
 */
using UnityEngine;

public class NormalBlockSelector : MonoBehaviour
{
    HexaObjectAttribute hexaObjectAttribute;
    SpriteRenderer spriteRenderer;
    SpriteRenderer dropRenderer;

    /// <summary>
    /// Caches the attribute and the renderers of the idle image and the drop image. SetColor
    /// depends on these being set.
    /// </summary>
    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        spriteRenderer = GetComponent<HexaObject>().IdleObj.GetComponent<SpriteRenderer>();
        dropRenderer = GetComponent<HexaObject>().objImg.GetComponent<SpriteRenderer>();
    }

    public void SetColor(HexaObjectDefine.ColorType colorType)
    {
        if (colorType == HexaObjectDefine.ColorType.NONE)
        {
            // NONE picks a random sprite from index 1 to 6, because the upper bound is exclusive.
            // Only the idle image changes, and the stored color stays as it was.
            spriteRenderer.sprite = Singleton<ImageManager>.Instance.NormalBlock[UnityEngine.Random.Range(1, 7)];
        }
        else
        {
            hexaObjectAttribute.colorType = colorType;
            // The enum value is used directly as the index into the NormalBlock sprites.
            spriteRenderer.sprite = Singleton<ImageManager>.Instance.NormalBlock[(int)colorType];
            dropRenderer.sprite = Singleton<ImageManager>.Instance.NormalBlock[(int)colorType];
        }
    }
}
