/*
 * Answers whether the current board offers at least one move that would remove blocks;
 * ShuffleManager uses it to accept a shuffled board. CheckRemoveAble walks the 9x9 grid and tries
 * three tests in order on each swappable block. The tests are: a UFO with no obstacle layer beside
 * a qualifying block, a special block beside another special block, and a trial swap with the
 * right or lower neighbour that makes ObjectUtils.isStreak_1 true. The trial swap goes through
 * CreateManager.ConvertBlockData and is followed on every path by RevertBlockData before the
 * method returns. The changed-position list and its two helpers keep DataPos entries apart from
 * this check.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwapAbleManager : Singleton<SwapAbleManager>
{
    /// <summary>
    /// Filled by AddChangedPosition and emptied by ResetChangerdPosition. CheckRemoveAble neither
    /// reads nor writes it.
    /// </summary>
    List<DataPos> changedPositionList = new List<DataPos>();

    protected SwapAbleManager() { }

    void AddChangedPosition(int _x, int _y)
    {
        changedPositionList.Add(new DataPos { x = _x, y = _y });
    }

    void ResetChangerdPosition()
    {
        changedPositionList.Clear();
    }

    /// <summary>
    /// Returns true at the first block that offers any move, and false only after all 81 cells
    /// fail. Null cells and blocks with isSwapAble false are skipped before any test runs.
    /// </summary>
    public bool CheckRemoveAble()
    {
        HexaObject hexaObject;
        bool removeAble = false;

        for (int x = 0; x < 9; ++x)
        {
            for (int y = 0; y < 9; ++y)
            {
                hexaObject = CreateManager.Instance.SelectBlockData(x, y);

                if(hexaObject == null) continue;
                if (!hexaObject.hexaObjectAttribute.isSwapAble) continue;
                
                // The UFO test runs first. A UFO without a layer that fails it still goes on to
                // the special and normal tests.
                if(hexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    if(CheckUseRainBow(hexaObject))
                    {
                        removeAble = true;
                        return removeAble;
                    }
                }
                // Special blocks covered by an obstacle layer skip this test but still get the
                // normal swap test below.
                if(hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    if(CheckUseSpecialXSpecial(hexaObject))
                    {
                        removeAble = true;
                        return removeAble;
                    }
                }
                if(hexaObject.hexaObjectAttribute.isSwapAble)
                {
                    if(CheckRemoveAbleByNormal(hexaObject))
                    {
                        removeAble = true;
                        return removeAble;
                    }
                }
            }
        }
        return removeAble;
    }

    /// <summary>
    /// Tries only the right and down neighbours. Every cell is visited and both blocks must be
    /// swappable, so a pair with a left or upper neighbour is covered when that neighbour is the
    /// origin. A null position from GetPositionType skips that direction.
    /// </summary>
    bool CheckRemoveAbleByNormal(HexaObject block)
    {
        bool rempoveAble = false;
        TileObject tile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        TileObject nextTile = null;
        DataPos positionRight = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
        if(positionRight != null)
        {
            HexaObject swapBlockRight = CreateManager.Instance.SelectBlockData(positionRight.x, positionRight.y);
            nextTile = CreateManager.Instance.SelectTileData(positionRight.x, positionRight.y);
            if(swapBlockRight != null && swapBlockRight.hexaObjectAttribute.isSwapAble)
            {
                
                // Trial swap. isStreak_1 is checked at the coordinates each block reports after
                // ConvertBlockData. RevertBlockData runs before either return and after a miss, so
                // the probe leaves the block data as it found it.
                CreateManager.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y,swapBlockRight.hexaObjectAttribute.x, swapBlockRight.hexaObjectAttribute.y);
                if (ObjectUtils.Instance.isStreak_1(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y))
                {
                    CreateManager.Instance.RevertBlockData();
                    rempoveAble = true;
                    return rempoveAble;
                }
                else if (ObjectUtils.Instance.isStreak_1(swapBlockRight.hexaObjectAttribute.x, swapBlockRight.hexaObjectAttribute.y))
                {
                    CreateManager.Instance.RevertBlockData();
                    rempoveAble = true;
                    return rempoveAble;
                }
                CreateManager.Instance.RevertBlockData();
                
            }
            
        }
        DataPos positionDown = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if(positionDown != null)
        {
            HexaObject swapBlockDown = CreateManager.Instance.SelectBlockData(positionDown.x, positionDown.y);
            nextTile = CreateManager.Instance.SelectTileData(positionDown.x, positionDown.y);
            if(swapBlockDown != null && swapBlockDown.hexaObjectAttribute.isSwapAble)
            {
                // Same probe as for the right neighbour. Down is tried only after the right-hand
                // probe has been reverted, so the two probes never stack.
                CreateManager.Instance.ConvertBlockData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, swapBlockDown.hexaObjectAttribute.x, swapBlockDown.hexaObjectAttribute.y);
                if (ObjectUtils.Instance.isStreak_1(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y))
                {
                    CreateManager.Instance.RevertBlockData();
                    rempoveAble = true;
                    return rempoveAble;
                }
                else if (ObjectUtils.Instance.isStreak_1(swapBlockDown.hexaObjectAttribute.x, swapBlockDown.hexaObjectAttribute.y))
                {
                    CreateManager.Instance.RevertBlockData();
                    rempoveAble = true;
                    return rempoveAble;
                }
                CreateManager.Instance.RevertBlockData();
            }
        }
        return rempoveAble;
    }
    /// <summary>
    /// Checks all four neighbours, Top, Right, Down and Left, without moving anything. It is true
    /// when any neighbour is swappable, has isSpecialBlock set and has no obstacle layer. A null
    /// position skips that direction.
    /// </summary>
    bool CheckUseSpecialXSpecial(HexaObject block)
    {
        bool rempoveAble = false;
        TileObject tile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        TileObject nextTile = null;
        DataPos positionTop = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        if(positionTop != null)
        {
            HexaObject BlockTop = CreateManager.Instance.SelectBlockData(positionTop.x, positionTop.y);
            nextTile = CreateManager.Instance.SelectTileData(positionTop.x, positionTop.y);
            if(BlockTop != null && BlockTop.hexaObjectAttribute.isSwapAble && BlockTop.hexaObjectAttribute.isSpecialBlock && BlockTop.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
            {
                rempoveAble = true;
                return rempoveAble;
                
            }
            
        }

        DataPos positionRight = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
        if(positionRight != null)
        {
            HexaObject BlockRight = CreateManager.Instance.SelectBlockData(positionRight.x, positionRight.y);
            nextTile = CreateManager.Instance.SelectTileData(positionRight.x, positionRight.y);
            if(BlockRight != null && BlockRight.hexaObjectAttribute.isSwapAble && BlockRight.hexaObjectAttribute.isSpecialBlock && BlockRight.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
            {
                rempoveAble = true;
                return rempoveAble;
            }
            
        }

        DataPos positionDown = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if(positionDown != null)
        {
            HexaObject BlockDown = CreateManager.Instance.SelectBlockData(positionDown.x, positionDown.y);
            nextTile = CreateManager.Instance.SelectTileData(positionDown.x, positionDown.y);
            if(BlockDown != null && BlockDown.hexaObjectAttribute.isSwapAble && BlockDown.hexaObjectAttribute.isSpecialBlock && BlockDown.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
            {
                rempoveAble = true;
                return rempoveAble;
            }
            
        }
        
        DataPos positionLeft = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
        if(positionLeft != null)
        {
            HexaObject BlockLeft = CreateManager.Instance.SelectBlockData(positionLeft.x, positionLeft.y);
            nextTile = CreateManager.Instance.SelectTileData(positionLeft.x, positionLeft.y);
            if(BlockLeft != null && BlockLeft.hexaObjectAttribute.isSwapAble && BlockLeft.hexaObjectAttribute.isSpecialBlock && BlockLeft.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
            {
                rempoveAble = true;
                return rempoveAble;
            }
            
        }
        return rempoveAble;
    }
    
    /// <summary>
    /// Checks all four neighbours without moving anything. It is true when any neighbour is
    /// swappable and its blockType is Normal, Boomerang, UFO, HorizontalRocket, VerticalRocket or
    /// TNT. Other block types and null positions do not count.
    /// </summary>
    bool CheckUseRainBow(HexaObject block)
    {
        bool rempoveAble = false;
        TileObject tile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        TileObject nextTile = null;
        DataPos positionTop = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        if(positionTop != null)
        {
            HexaObject BlockTop = CreateManager.Instance.SelectBlockData(positionTop.x, positionTop.y);
            nextTile = CreateManager.Instance.SelectTileData(positionTop.x, positionTop.y);
            if(BlockTop != null && BlockTop.hexaObjectAttribute.isSwapAble)
            {
                if(BlockTop.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal || BlockTop.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang || BlockTop.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO
                || BlockTop.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket || BlockTop.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket
                || BlockTop.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
                {
                    rempoveAble = true;
                    return rempoveAble;
                }
            }
            
        }

        DataPos positionRight = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
        if(positionRight != null)
        {
            HexaObject BlockRight = CreateManager.Instance.SelectBlockData(positionRight.x, positionRight.y);
            nextTile = CreateManager.Instance.SelectTileData(positionRight.x, positionRight.y);
            if(BlockRight != null && BlockRight.hexaObjectAttribute.isSwapAble)
            {
                if(BlockRight.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal || BlockRight.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang || BlockRight.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO
                || BlockRight.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket || BlockRight.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket
                || BlockRight.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
                {
                    rempoveAble = true;
                    return rempoveAble;
                }
            }
            
        }

        DataPos positionDown = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if(positionDown != null)
        {
            HexaObject BlockDown = CreateManager.Instance.SelectBlockData(positionDown.x, positionDown.y);
            nextTile = CreateManager.Instance.SelectTileData(positionDown.x, positionDown.y);
            if(BlockDown != null && BlockDown.hexaObjectAttribute.isSwapAble)
            {
                if(BlockDown.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal || BlockDown.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang || BlockDown.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO
                || BlockDown.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket || BlockDown.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket
                || BlockDown.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
                {
                    rempoveAble = true;
                    return rempoveAble;
                }
            }
        }
        
        DataPos positionLeft = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
        if(positionLeft != null)
        {
            HexaObject BlockLeft = CreateManager.Instance.SelectBlockData(positionLeft.x, positionLeft.y);
            nextTile = CreateManager.Instance.SelectTileData(positionLeft.x, positionLeft.y);
            if(BlockLeft != null && BlockLeft.hexaObjectAttribute.isSwapAble)
            {
                if(BlockLeft.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal || BlockLeft.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang || BlockLeft.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO
                || BlockLeft.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket || BlockLeft.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket
                || BlockLeft.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
                {
                    rempoveAble = true;
                    return rempoveAble;
                }
            }
        }
        return rempoveAble;
    }
}
