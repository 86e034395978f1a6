/*
 * Plain data classes for block types, obstacle types and drop rates used when levels fill the
 * board.
 */
using UnityEngine;

public class DropRateObject
{
    public DropObjectType dropObjectType;
    public short dropRate;
}
[System.Serializable]
public class DropObjectType
{
    public HexaObjectDefine.BlockType blockType;
    public HexaObjectDefine.ObstacleType obstacleType;
    /// <summary>
    /// Entries that do not set colorType default to None, and modeIndex defaults to 0.
    /// </summary>
    public HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
    public int modeIndex = 0;
}

[System.Serializable]
public class RandomObject
{
    public HexaObjectDefine.BlockType blockType;
    public HexaObjectDefine.ObstacleType obstacleType;
    public HexaObjectDefine.ObstacleLayerType obstacleLayrtType;
    public int modeIndex = 0;
}
