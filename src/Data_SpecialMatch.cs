/*
 * Holds one special match's grid position, block type and color, plus source blocks, which start
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

public class Data_SpecialMatch
{
    public int posX;
    public int posY;
    public HexaObjectDefine.BlockType specialMatchType;
    public HexaObjectDefine.ColorType specialMatchColorType;
    public List<HexaObject> sourceBlocks = null;
}
