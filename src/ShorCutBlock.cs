/*
 * Stores a special block's type and color, then picks the matching sprite for its idle and drop
 * renderers from one flat image array.
 */
using UnityEngine;

public class SpecialBlockSelector : MonoBehaviour
{
    private HexaObjectAttribute hexaObjectAttribute;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer dropRenderer;

    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        spriteRenderer = GetComponent<HexaObject>().IdleObj.GetComponent<SpriteRenderer>();
        dropRenderer = GetComponent<HexaObject>().objImg.GetComponent<SpriteRenderer>();
    }

    public void SetTypeAndColor(HexaObjectDefine.BlockType blockType, HexaObjectDefine.ColorType colorType)
    {
        hexaObjectAttribute.blockType = blockType;
        hexaObjectAttribute.colorType = colorType;

        // Type and color are stored even when the color is the enum default; only the sprite
        // update is skipped.
        if (colorType == default(HexaObjectDefine.ColorType))
            return;

        if (blockType == HexaObjectDefine.BlockType.UFO)
        {
            // UFO blocks use the fixed slot 32 whatever their color.
            spriteRenderer.sprite = ImageManager.Instance.SpecialBlock[32];
            dropRenderer.sprite = ImageManager.Instance.SpecialBlock[32];
        }
        else
        {
            // Each type from value 2 up owns eight consecutive slots, offset by color; type value
            // 3 with color value 2 gives (3 - 2) * 8 + 2 = 10.
            var index = ((int)blockType - 2) * 8 + (int)colorType;
            spriteRenderer.sprite = ImageManager.Instance.SpecialBlock[((int)blockType - 2) * 8 + (int)colorType];
            dropRenderer.sprite = ImageManager.Instance.SpecialBlock[((int)blockType - 2) * 8 + (int)colorType];
        }

    }

    public void ChangeBlockType()
    {
        
    }
}
