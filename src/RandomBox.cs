/*
 * Sets a random box block's color and swaps its idle and drop sprites to the matching entry of the
 * random box image array.
 */
using UnityEngine;

public class RandomBox_Block : MonoBehaviour
{
    private HexaObjectAttribute hexaObjectAttribute;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer dropRenderer;
    private SpriteRenderer ReadyRenderer;

    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        spriteRenderer = GetComponent<HexaObject>().IdleObj.GetComponent<SpriteRenderer>();
        dropRenderer = GetComponent<HexaObject>().objImg.GetComponent<SpriteRenderer>();
    }

    public void SetColor(HexaObjectDefine.ColorType colorType)
    {
        // The enum default and None leave both the color and the sprites untouched.
        if (colorType == default(HexaObjectDefine.ColorType) || colorType == HexaObjectDefine.ColorType.None)
            return;

        hexaObjectAttribute.colorType = colorType;

        // Image slots are one below the color value, so a color whose value is 1 reads slot 0.
        spriteRenderer.sprite = ImageManager.Instance.randomBoxImage[(int)colorType - 1];
        dropRenderer.sprite = ImageManager.Instance.randomBoxImage[(int)colorType - 1];
        if (ReadyRenderer != null)
            ReadyRenderer.sprite = ImageManager.Instance.randomBoxImage[(int)colorType - 1];
    }
}
