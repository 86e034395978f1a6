/*
 * Board helpers shared through one singleton instance. They turn grid cells into local positions,
 * step from a cell to its neighbours in fixed directions, and collect the cells along a straight
 * line. They also look for three-in-a-row and two-by-two groups, swap a block for a pooled special
 * block, and pick a random target for a flying effect. Every board lookup goes through
 * CreateManager's SelectTileData and SelectBlockData, so the tile-checked neighbour queries treat
 * a cell without a tile as absent and return null for it. Rows grow downward: Top is y - 1, Down
 * is y + 1, and larger y maps to smaller local y. The class keeps no state of its own;
 * GetRandomBlockByFly reads and raises DestroyManager.flyCount, and ChangeBlock rewrites
 * CreateManager's block data.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class ObjectUtils : Singleton<ObjectUtils>
{
    /// <summary>
    /// Protected, so no other class can call new ObjectUtils(); code elsewhere reaches the class
    /// through Singleton&lt;ObjectUtils&gt;.Instance, as this file itself does in several places.
    /// </summary>
    protected ObjectUtils()
    {
    }

    /// <summary>
    /// Hands the object to Unity's Destroy and does nothing for null. Unity's overloaded null
    /// comparison also reports an object that has already been destroyed as null, so such an object
    /// is skipped as well.
    /// </summary>
    public void DestroyGameObject(GameObject obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    /// <summary>
    /// Returns the smallest row index that holds a tile anywhere in columns 0 to 8, looking at rows
    /// 9 down to 0. Only tiles count; whether a block sits on the tile is not checked. Example: if
    /// column 4 has a tile at row 2 and every other column starts at row 3, the result is 2. A
    /// board with no tile in that range returns 9, the same value as one whose only tiles are in
    /// row 9.
    /// </summary>
    public int GetNewblockAbleTopPosY()
    {
        // The start value 9 doubles as the answer when no tile is found, because the update below
        // can only lower it.
        int result = 9;
        for (int i = 0; i < 9; i++)
        {
            // The downward scan order does not change the outcome: every row of the column is
            // visited, and result keeps the minimum seen so far.
            for (int j = 9; j >= 0; j--)
            {
                TileObject tileData = Singleton<CreateManager>.Instance.SelectTileData(i, j);
                if (tileData != null && result > j)
                {
                    result = j;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Counts how many empty tiled cells lie straight below (x, y) before the first cell that holds
    /// a block or has no tile. Example: starting at (2, 1), with (2, 2) and (2, 3) tiled and empty
    /// and a block at (2, 4), the loop counts 2 and stops. The starting cell itself is never
    /// inspected. x and y are parameters, so moving them along does not affect the caller.
    /// </summary>
    public int WhatIsMyTopPostion(int x, int y)
    {
        int result = 0;
        // The 200-step cap bounds the walk; each pass that does not break moves exactly one row
        // down.
        for (int i = 0; i < 200; i++)
        {
            // GetPositionType returns null when the cell below has no tile, which ends the count
            // at a gap or at the bottom of the tiled area.
            DataPos positionType = this.GetPositionType(x, y, ObjectUtils.PositionType.Down);
            if (positionType != null)
            {
                HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
                // A block below stops the count before it is incremented, so the occupied cell is
                // not included.
                if (hexaObject != null)
                {
                    break;
                }
                result++;
                // Advance to the cell just checked so the next pass looks one row further down.
                x = positionType.x;
                y = positionType.y;
            }
            else
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Collects the orthogonal neighbours of (posX, posY) that have a tile, in the order Top,
    /// Right, Left, Down. Each direction calls GetPositionType twice, once to test and once to add,
    /// so the added DataPos is a different object from the one tested. Neighbours are included
    /// whether or not a block sits on them.
    /// </summary>
    public List<DataPos> GetAroundPositionList(int posX, int posY)
    {
        List<DataPos> list = new List<DataPos>();
        if (this.GetPositionType(posX, posY, ObjectUtils.PositionType.Top) != null)
        {
            list.Add(this.GetPositionType(posX, posY, ObjectUtils.PositionType.Top));
        }
        if (this.GetPositionType(posX, posY, ObjectUtils.PositionType.Right) != null)
        {
            list.Add(this.GetPositionType(posX, posY, ObjectUtils.PositionType.Right));
        }
        if (this.GetPositionType(posX, posY, ObjectUtils.PositionType.Left) != null)
        {
            list.Add(this.GetPositionType(posX, posY, ObjectUtils.PositionType.Left));
        }
        if (this.GetPositionType(posX, posY, ObjectUtils.PositionType.Down) != null)
        {
            list.Add(this.GetPositionType(posX, posY, ObjectUtils.PositionType.Down));
        }
        // When no neighbour has a tile the method returns null rather than an empty list, so
        // callers must test for null before reading Count; GetPositionsOfDirection does so.
        if (list.Count == 0)
        {
            list = null;
        }
        return list;
    }

    /// <summary>
    /// Converts a grid cell into a local position using the block spacing. x grows to the right and
    /// y grows downward in the grid, so y is multiplied by the negated block height. Example with
    /// BlockWidth and BlockHeight 0.7 and both anchors 2.8: cell (4, 2) gives x = 4 * 0.7 - 2.8 = 0
    /// and y = -2 * 0.7 + 2.8 = 1.4. ChangeBlock places new special blocks with this method.
    /// </summary>
    public Vector2 GetPos(int x, int y)
    {
        float num = 0f;
        float num2 = 0f;
        num = (float)x * Singleton<GlobalDataManager>.Instance.BlockWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        num2 = (float)y * -Singleton<GlobalDataManager>.Instance.BlockHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y;
        return new Vector2(num, num2);
    }

    /// <summary>
    /// Same conversion as GetPos but with TileWidth and TileHeight, so its results match GetPos
    /// only when tile and block sizes are equal. Both subtract the same TilePosAnchor values, so
    /// cell (0, 0) maps to (-TilePosAnchor_X, TilePosAnchor_Y) in either method.
    /// </summary>
    public Vector2 GetPosTile(int x, int y)
    {
        float num = 0f;
        float num2 = 0f;
        num = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        num2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y;
        return new Vector2(num, num2);
    }

    /// <summary>
    /// The GetPosFX methods that follow repeat the tile-spacing conversion of GetPosTile and return
    /// a Vector3 whose z is fixed by each method. Effects placed at the same cell through different
    /// methods therefore end up at different depths.
    /// </summary>
    public Vector3 GetPosFX_Tile(int x, int y, float offsetY)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y;
        return new Vector3(x2, y2, -350f);
    }

    /// <summary>
    /// Tile-spacing position shifted vertically by offsetY, which defaults to 0, at z = -300.
    /// Example: offsetY 0.2 puts the result 0.2 units above GetPosTile's y for the same cell.
    /// </summary>
    public Vector3 GetPosFX_TilePaper(int x, int y, float offsetY = 0f)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y + offsetY;
        return new Vector3(x2, y2, -300f);
    }

    /// <summary>
    /// Gives the same x and y as GetPosFX_TilePaper for equal arguments; only z differs, -750 here.
    /// </summary>
    public Vector3 GetPosFX(int x, int y, float offsetY = 0f)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y + offsetY;
        return new Vector3(x2, y2, -750f);
    }

    /// <summary>
    /// Like GetPosFX, but offsetY has no default and z is -800, so every caller must pass the
    /// vertical shift explicitly.
    /// </summary>
    public Vector3 GetPosFXForGoal(int x, int y, float offsetY)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y + offsetY;
        return new Vector3(x2, y2, -800f);
    }

    /// <summary>
    /// The only variant that also shifts x, by offsetX; both offsets default to 0. Its z of -1401
    /// is the most negative in this group, one below GetPosCollectFX.
    /// </summary>
    public Vector3 GetPosFXTuto(int x, int y, float offsetX = 0f, float offsetY = 0f)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X + offsetX;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y + offsetY;
        return new Vector3(x2, y2, -1401f);
    }

    /// <summary>
    /// Same z as GetPosFXTuto, but with no horizontal offset and a required offsetY.
    /// </summary>
    public Vector3 GetPosFXTutoFinger(int x, int y, float offsetY)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y + offsetY;
        return new Vector3(x2, y2, -1401f);
    }

    /// <summary>
    /// The vertical offset defaults to 0. z is -1400, between the goal depth of -800 and the -1401
    /// used by the two tutorial variants.
    /// </summary>
    public Vector3 GetPosCollectFX(int x, int y, float offsetY = 0f)
    {
        float x2 = (float)x * Singleton<GlobalDataManager>.Instance.TileWidth - Singleton<GlobalDataManager>.Instance.TilePosAnchor_X;
        float y2 = (float)y * -Singleton<GlobalDataManager>.Instance.TileHeight + Singleton<GlobalDataManager>.Instance.TilePosAnchor_Y + offsetY;
        return new Vector3(x2, y2, -1400f);
    }

    /// <summary>
    /// Walks straight down from (posX, posY) one tiled cell at a time and returns the last tiled
    /// cell before the first gap. Example: from (4, 2), with tiles at (4, 3), (4, 4) and (4, 5) but
    /// none at (4, 6), the result is (4, 5). If the cell below the start has no tile, the start
    /// position itself comes back, even when the start has no tile either. Blocks are ignored; only
    /// tiles matter.
    /// </summary>
    public DataPos GetVerticalLine_BottomPostion(int posX, int posY)
    {
        DataPos dataPos = new DataPos();
        dataPos.x = posX;
        dataPos.y = posY;
        // dataPos2 tracks the furthest tiled cell reached and is what the method returns; it
        // starts as a fresh DataPos for the start cell.
        DataPos dataPos2 = dataPos;
        // The 100-step cap bounds the walk; each successful pass moves one row.
        for (int i = 0; i < 100; i++)
        {
            // GetPositionWithPositionTypeForDrop returns null for a cell without a tile, which
            // ends the walk through the else branch.
            DataPos positionWithPositionTypeForDrop = this.GetPositionWithPositionTypeForDrop(dataPos2.x, dataPos2.y, ObjectUtils.PositionType.Down);
            if (positionWithPositionTypeForDrop != null)
            {
                TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(positionWithPositionTypeForDrop.x, positionWithPositionTypeForDrop.y);
                if (tileObject != null)
                {
                    dataPos2 = positionWithPositionTypeForDrop;
                }
            }
            else
            {
                break;
            }
        }
        return dataPos2;
    }

    /// <summary>
    /// Mirror of GetVerticalLine_BottomPostion that walks upward (y - 1), returning the highest
    /// tiled cell reachable without crossing a gap. Example: from (4, 5), with tiles at (4, 4) and
    /// (4, 3) and none at (4, 2), the result is (4, 3).
    /// </summary>
    public DataPos GetVerticalLine_TopPostion(int posX, int posY)
    {
        DataPos dataPos = new DataPos();
        dataPos.x = posX;
        dataPos.y = posY;
        DataPos dataPos2 = dataPos;
        for (int i = 0; i < 100; i++)
        {
            DataPos positionWithPositionTypeForDrop = this.GetPositionWithPositionTypeForDrop(dataPos2.x, dataPos2.y, ObjectUtils.PositionType.Top);
            if (positionWithPositionTypeForDrop != null)
            {
                TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(positionWithPositionTypeForDrop.x, positionWithPositionTypeForDrop.y);
                if (tileObject != null)
                {
                    dataPos2 = positionWithPositionTypeForDrop;
                }
            }
            else
            {
                break;
            }
        }
        return dataPos2;
    }

    /// <summary>
    /// Returns the cell reached from (srcX, srcY) by one PositionType step, or null when
    /// CreateManager has no tile there. Top and Down change y by one, Right and Left change x by
    /// one, the x2 kinds move two cells, and the four diagonal kinds change both. Only the tile is
    /// checked, so the returned cell may hold no block. Example: (3, 4) with Topx2 gives (3, 2) if
    /// that cell has a tile. Whether coordinates off the board yield null depends on
    /// SelectTileData.
    /// </summary>
    public DataPos GetPositionType(int srcX, int srcY, ObjectUtils.PositionType posType)
    {
        DataPos dataPos = new DataPos();
        // Up has the same value as Top, so this branch handles it as well.
        if (posType == ObjectUtils.PositionType.Top)
        {
            dataPos.x = srcX;
            // Rows grow downward, so Top is y - 1.
            dataPos.y = srcY - 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Right)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Down)
        {
            dataPos.x = srcX;
            dataPos.y = srcY + 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Left)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Topx2)
        {
            // The x2 kinds jump over the adjacent cell. Only the destination's tile is tested, not
            // the one in between, so a gap between the two cells does not stop the step.
            dataPos.x = srcX;
            dataPos.y = srcY - 2;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Rightx2)
        {
            dataPos.x = srcX + 2;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Downx2)
        {
            dataPos.x = srcX;
            dataPos.y = srcY + 2;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.LeftX2)
        {
            dataPos.x = srcX - 2;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.LeftTop)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY - 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.LeftDown)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY + 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.RightTop)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY - 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.RightDown)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY + 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else
        {
            // A value outside the named members, such as one cast from an int, falls through to
            // here and returns null.
            dataPos = null;
        }
        return dataPos;
    }

    /// <summary>
    /// Uses the same offsets and the same tile check as GetPositionType, returning null when the
    /// destination has no tile. The two vertical-line walkers step through this method rather than
    /// through GetPositionType.
    /// </summary>
    public DataPos GetPositionWithPositionTypeForDrop(int srcX, int srcY, ObjectUtils.PositionType posType)
    {
        DataPos dataPos = new DataPos();
        if (posType == ObjectUtils.PositionType.Top)
        {
            dataPos.x = srcX;
            dataPos.y = srcY - 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Right)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Down)
        {
            dataPos.x = srcX;
            dataPos.y = srcY + 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Left)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Topx2)
        {
            dataPos.x = srcX;
            dataPos.y = srcY - 2;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Rightx2)
        {
            dataPos.x = srcX + 2;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.Downx2)
        {
            dataPos.x = srcX;
            dataPos.y = srcY + 2;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.LeftX2)
        {
            dataPos.x = srcX - 2;
            dataPos.y = srcY;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.LeftTop)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY - 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.LeftDown)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY + 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.RightTop)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY - 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else if (posType == ObjectUtils.PositionType.RightDown)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY + 1;
            if (Singleton<CreateManager>.Instance.SelectTileData(dataPos.x, dataPos.y) == null)
            {
                dataPos = null;
            }
        }
        else
        {
            dataPos = null;
        }
        return dataPos;
    }

    /// <summary>
    /// Computes the raw destination of one PositionType step as a Vector2 of grid coordinates, with
    /// no tile or bounds check, so it can return cells off the board such as (9, 4).
    /// GetPositionsOfDirection uses it to keep walking across cells that have no tile. A
    /// PositionType outside the named values leaves the vector at (0, 0), which looks the same as a
    /// real step to cell (0, 0).
    /// </summary>
    public Vector2 GetPositionWithPositionType(int srcX, int srcY, ObjectUtils.PositionType posType)
    {
        Vector2 zero = Vector2.zero;
        if (posType == ObjectUtils.PositionType.Top)
        {
            zero.x = (float)srcX;
            zero.y = (float)(srcY - 1);
        }
        else if (posType == ObjectUtils.PositionType.Right)
        {
            zero.x = (float)(srcX + 1);
            zero.y = (float)srcY;
        }
        else if (posType == ObjectUtils.PositionType.Down)
        {
            zero.x = (float)srcX;
            zero.y = (float)(srcY + 1);
        }
        else if (posType == ObjectUtils.PositionType.Left)
        {
            zero.x = (float)(srcX - 1);
            zero.y = (float)srcY;
        }
        else if (posType == ObjectUtils.PositionType.Topx2)
        {
            zero.x = (float)srcX;
            zero.y = (float)(srcY - 2);
        }
        else if (posType == ObjectUtils.PositionType.Rightx2)
        {
            zero.x = (float)(srcX + 2);
            zero.y = (float)srcY;
        }
        else if (posType == ObjectUtils.PositionType.Downx2)
        {
            zero.x = (float)srcX;
            zero.y = (float)(srcY + 2);
        }
        else if (posType == ObjectUtils.PositionType.LeftX2)
        {
            zero.x = (float)(srcX - 2);
            zero.y = (float)srcY;
        }
        else if (posType == ObjectUtils.PositionType.LeftTop)
        {
            zero.x = (float)(srcX - 1);
            zero.y = (float)(srcY - 1);
        }
        else if (posType == ObjectUtils.PositionType.LeftDown)
        {
            zero.x = (float)(srcX - 1);
            zero.y = (float)(srcY + 1);
        }
        else if (posType == ObjectUtils.PositionType.RightTop)
        {
            zero.x = (float)(srcX + 1);
            zero.y = (float)(srcY - 1);
        }
        else if (posType == ObjectUtils.PositionType.RightDown)
        {
            zero.x = (float)(srcX + 1);
            zero.y = (float)(srcY + 1);
        }
        return zero;
    }

    /// <summary>
    /// DataPos version of GetPositionWithPositionType: the same offsets, never null and no tile
    /// check. This lets the star-stripe walk step across holes and find the board edge itself. For
    /// a PositionType outside the named values, the DataPos keeps whatever values its constructor
    /// gives it.
    /// </summary>
    public DataPos GetPositionWithPositionType_SS(int srcX, int srcY, ObjectUtils.PositionType posType)
    {
        DataPos dataPos = new DataPos();
        if (posType == ObjectUtils.PositionType.Top)
        {
            dataPos.x = srcX;
            dataPos.y = srcY - 1;
        }
        else if (posType == ObjectUtils.PositionType.Right)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY;
        }
        else if (posType == ObjectUtils.PositionType.Down)
        {
            dataPos.x = srcX;
            dataPos.y = srcY + 1;
        }
        else if (posType == ObjectUtils.PositionType.Left)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY;
        }
        else if (posType == ObjectUtils.PositionType.Topx2)
        {
            dataPos.x = srcX;
            dataPos.y = srcY - 2;
        }
        else if (posType == ObjectUtils.PositionType.Rightx2)
        {
            dataPos.x = srcX + 2;
            dataPos.y = srcY;
        }
        else if (posType == ObjectUtils.PositionType.Downx2)
        {
            dataPos.x = srcX;
            dataPos.y = srcY + 2;
        }
        else if (posType == ObjectUtils.PositionType.LeftX2)
        {
            dataPos.x = srcX - 2;
            dataPos.y = srcY;
        }
        else if (posType == ObjectUtils.PositionType.LeftTop)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY - 1;
        }
        else if (posType == ObjectUtils.PositionType.LeftDown)
        {
            dataPos.x = srcX - 1;
            dataPos.y = srcY + 1;
        }
        else if (posType == ObjectUtils.PositionType.RightTop)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY - 1;
        }
        else if (posType == ObjectUtils.PositionType.RightDown)
        {
            dataPos.x = srcX + 1;
            dataPos.y = srcY + 1;
        }
        return dataPos;
    }

    /// <summary>
    /// Appends every cell on a straight line from nowPos in the given direction, up to the edge of
    /// the 0 to 8 range, ignoring tiles and blocks. Example: from (3, 4) going Right it adds (3,
    /// 4), then (4, 4) through (8, 4); the next step, (9, 4), is out of range, so the loop ends. x2
    /// kinds skip every other cell, and diagonals run until either coordinate leaves the range. The
    /// list is only extended in place; nothing is removed.
    /// </summary>
    public void GetPositionsOfDirection_StarStripe(DataPos nowPos, ObjectUtils.PositionType positionType, ref List<DataPos> positionList)
    {
        Vector2 vector = default(Vector2);
        DataPos positionWithPositionType_SS = null;
        Vector2 vector2 = Vector2.zero;
        vector.x = (float)nowPos.x;
        vector.y = (float)nowPos.y;
        // The start is added unconditionally and is not range-checked, even if the caller's list
        // already contains it.
        positionList.Add(nowPos);
        // 1000 passes is only a safety cap: every named PositionType changes at least one
        // coordinate, so a walk starting inside the range leaves it within nine steps.
        for (int i = 0; i < 1000; i++)
        {
            positionWithPositionType_SS = Singleton<ObjectUtils>.Instance.GetPositionWithPositionType_SS((int)vector.x, (int)vector.y, positionType);
            // The range test uses 0 to 8 on both axes rather than the tile map, so a line runs
            // through holes in the board and stops only at this fixed edge.
            if (positionWithPositionType_SS.x > 8 || positionWithPositionType_SS.y > 8 || positionWithPositionType_SS.x < 0 || positionWithPositionType_SS.y < 0)
            {
                // The last in-range cell has already been added, either as nowPos or in the
                // previous pass. This new DataPos is appended again unless Contains, using
                // DataPos's own equality, reports it as present.
                DataPos dataPos = new DataPos();
                dataPos.x = (int)vector.x;
                dataPos.y = (int)vector.y;
                if (!positionList.Contains(dataPos))
                {
                    positionList.Add(dataPos);
                }
                break;
            }
            // Each in-range step is appended without a duplicate check, so several lines gathered
            // into one shared list can overlap.
            positionList.Add(positionWithPositionType_SS);
            // The walk position is kept in a Vector2 and cast back to int on each pass; the values
            // stay whole numbers, so the casts are exact.
            vector.x = (float)positionWithPositionType_SS.x;
            vector.y = (float)positionWithPositionType_SS.y;
        }
    }

    /// <summary>
    /// Gathers the cells on a straight line from block's cell in the given direction, up to the
    /// edge of the 0 to 8 range, into positionList. Each step is computed raw, so a cell without a
    /// tile is passed over rather than ending the line, and only tiled cells are added. When
    /// additionalType is anything but Normal, the tiled orthogonal neighbours of every step are
    /// added too, widening the line into a band three cells across. A null block adds nothing.
    /// </summary>
    public void GetPositionsOfDirection(HexaObject block, ObjectUtils.PositionType positionType, ref List<DataPos> positionList, HexaObjectDefine.BlockType additionalType = HexaObjectDefine.BlockType.Normal)
    {
        if (block == null)
        {
            return;
        }
        Vector2 vector = Vector2.zero;
        Vector2 zero = Vector2.zero;
        Vector2 zero2 = Vector2.zero;
        // The walk starts at the block's own attribute coordinates. That cell is not added up
        // front; it enters the list only in the edge case handled below.
        vector.x = (float)block.hexaObjectAttribute.x;
        vector.y = (float)block.hexaObjectAttribute.y;
        DataPos dataPos = null;
        List<DataPos> list = new List<DataPos>();
        for (int i = 0; i < 1000; i++)
        {
            // zero is the raw next cell, possibly off the board or without a tile, and drives the
            // walk. dataPos is the same cell, or null when it has no tile, and decides whether the
            // cell is added.
            zero = Singleton<ObjectUtils>.Instance.GetPositionWithPositionType((int)vector.x, (int)vector.y, positionType);
            dataPos = Singleton<ObjectUtils>.Instance.GetPositionType((int)vector.x, (int)vector.y, positionType);
            // Neighbours are taken around the next cell, not the current one. The list may be null
            // when none of them has a tile, which both band loops check before use.
            list = this.GetAroundPositionList((int)zero.x, (int)zero.y);
            if (dataPos == null)
            {
                // An untiled next cell inside the range is skipped and the walk continues past it;
                // only a next cell outside 0 to 8 ends the line.
                if (zero.x > 8f || zero.y > 8f || zero.x < 0f || zero.y < 0f)
                {
                    // At the edge, the current cell is added if a block sits on it. This is how a
                    // block already on the edge gets its own cell into the list. Example: a block
                    // at (8, 3) going Right has (9, 3) as its next cell, which is out of range, so
                    // (8, 3) is added.
                    HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData((int)vector.x, (int)vector.y);
                    if (hexaObject != null)
                    {
                        DataPos dataPos2 = new DataPos();
                        dataPos2.x = (int)vector.x;
                        dataPos2.y = (int)vector.y;
                        if (!positionList.Contains(dataPos2))
                        {
                            positionList.Add(dataPos2);
                        }
                    }
                    // The band neighbours of the off-range next cell are added here, before the
                    // break, because the break skips the band loop that follows.
                    if (additionalType != HexaObjectDefine.BlockType.Normal && list != null)
                    {
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (!positionList.Contains(list[j]))
                            {
                                positionList.Add(list[j]);
                            }
                        }
                    }
                    break;
                }
            }
            else
            {
                // Tiled cells on the line are appended without a duplicate check, whether or not a
                // block sits on them.
                positionList.Add(dataPos);
            }
            // Band neighbours are checked against the whole list, so a neighbour shared by
            // adjacent steps is added once, as far as DataPos equality detects it.
            if (additionalType != HexaObjectDefine.BlockType.Normal && list != null)
            {
                for (int k = 0; k < list.Count; k++)
                {
                    if (!positionList.Contains(list[k]))
                    {
                        positionList.Add(list[k]);
                    }
                }
            }
            // Clearing the per-pass values and moving vector to the raw next cell makes the next
            // pass step on from there, including across untiled cells.
            dataPos = null;
            list = null;
            vector = zero;
        }
    }

    /// <summary>
    /// True only when (dstX, dstY) is one of the four orthogonal neighbours of (srcX, srcY).
    /// Diagonal cells, cells two apart and the source cell itself give false. Example: (3, 3) and
    /// (3, 2) give true; (3, 3) and (4, 4) give false. No tile or block is consulted.
    /// </summary>
    public bool IsAroundPosition(int srcX, int srcY, int dstX, int dstY)
    {
        bool result = false;
        if (srcX == dstX && srcY - 1 == dstY)
        {
            result = true;
        }
        else if (srcX == dstX && srcY + 1 == dstY)
        {
            result = true;
        }
        else if (srcX - 1 == dstX && srcY == dstY)
        {
            result = true;
        }
        else if (srcX + 1 == dstX && srcY == dstY)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Replaces a block with a pooled special block of blockType at the same cell, keeping its
    /// colour and obstacle layer, and returns the new block. The coordinates, colour and layer are
    /// read before the old block is despawned back to the pool and removed from CreateManager's
    /// block data. The new object is then parented, positioned, given its attributes, initialised
    /// and registered, in that order. When isUfo is true, the new block is also marked for deletion
    /// at once.
    /// </summary>
    public HexaObject ChangeBlock(HexaObject block, HexaObjectDefine.BlockType blockType, bool isUfo = false, bool isNoRandom = true)
    {
        int x = block.hexaObjectAttribute.x;
        int y = block.hexaObjectAttribute.y;
        bool isMoving = false;
        HexaObjectDefine.ColorType colorType = block.hexaObjectAttribute.colorType;
        HexaObjectDefine.ObstacleLayerType obstacleLayerType = block.hexaObjectAttribute.obstacleLayerType;
        PoolManager.Pools["PoolManager_GameBlock"].Despawn(block.transform);
        Singleton<CreateManager>.Instance.DeleteBlockData(block, false);
        Transform transform = null;
        // Every replacement, whatever its type, is spawned from the Special_Block entry of the
        // same pool; SpecialBlockSelector then sets its type and colour.
        transform = PoolManager.Pools["PoolManager_GameBlock"].Spawn("Special_Block");
        if (blockType == HexaObjectDefine.BlockType.HorizontalRocket || blockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            // With isNoRandom true, a requested rocket gets a random orientation; with false, the
            // orientation asked for is kept. Random.Range with int bounds excludes the upper
            // bound, so index 0 or 1 is chosen with equal chance.
            if (isNoRandom)
            {
                HexaObjectDefine.BlockType[] array = new HexaObjectDefine.BlockType[]
                {
                    HexaObjectDefine.BlockType.HorizontalRocket,
                    HexaObjectDefine.BlockType.VerticalRocket
                };
                blockType = array[UnityEngine.Random.Range(0, 2)];
            }
        }
        transform.GetComponent<SpecialBlockSelector>().SetTypeAndColor(blockType, colorType);
        // With no sub-level shown, the block goes under CreateManager.Blocks; otherwise it goes
        // under the SubBlocks entry for the shown sub-level, indexed from 0, hence the minus one.
        // Example: showedSubLevelCount 2 uses SubBlocks[1]. SetParent with false keeps the local
        // values, so the position set next is relative to that parent.
        if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
        {
            transform.SetParent(Singleton<CreateManager>.Instance.Blocks, false);
        }
        else
        {
            transform.SetParent(Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount - 1].transform, false);
        }
        // Assigning a Vector2 to localPosition sets z to 0. The 0.03 upward shift is added to the
        // GetPos cell position.
        transform.localPosition = this.GetPos(x, y) + new Vector2(0f, 0.03f);
        transform.localScale = new Vector3(1f, 1f, 1f);
        if (transform != null)
        {
            transform.GetComponent<HexaObjectMoveController>().InitMoving();
        }
        HexaObject component = transform.GetComponent<HexaObject>();
        component.hexaObjectAttribute.x = x;
        component.hexaObjectAttribute.y = y;
        // A UFO is stored with ColorType.None, and every other type keeps the old block's colour.
        // SetTypeAndColor above still received the old colour in both cases.
        if (blockType == HexaObjectDefine.BlockType.UFO)
        {
            component.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
        }
        else
        {
            component.hexaObjectAttribute.colorType = colorType;
        }
        // The new block always drops the obstacle type, while the obstacle layer is carried over
        // from the old block.
        component.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;
        component.hexaObjectAttribute.blockType = blockType;
        component.hexaObjectAttribute.obstacleLayerType = obstacleLayerType;
        component.hexaObjectAttribute.isSwapAble = true;
        component.hexaObjectAttribute.isDropAble = true;
        component.hexaObjectAttribute.isShuffleAble = false;
        component.hexaObjectAttribute.isSpecialBlock = true;
        component.hexaObjectAttribute.isRemoveAble = true;
        // Clay layers 1 to 4 pin the block: it can no longer be swapped, dropped or shuffled,
        // overriding the defaults set just above. Other layers leave swap and drop enabled.
        if (component.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1 || component.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2 || component.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3 || component.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4)
        {
            component.hexaObjectAttribute.isSwapAble = false;
            component.hexaObjectAttribute.isDropAble = false;
            component.hexaObjectAttribute.isShuffleAble = false;
        }
        // All attributes, including the coordinates, are assigned before InitBlock and
        // InsertBlockData run, so both see the final values.
        component.InitBlock();
        Singleton<CreateManager>.Instance.InsertBlockData(component, 0);
        // With isUfo, the block is flagged for deletion right after registration, so the caller
        // receives it already marked.
        if (isUfo)
        {
            component.SetDeleteBlock();
        }
        return component;
    }

    /// <summary>
    /// Reports whether block matches any entry of GoalManager.collectList whose colCount at the
    /// same index is above 0; collectList and colCount are read as parallel lists. A goal with a
    /// non-Normal blockType matches by block type, a Normal goal without an obstacle matches by
    /// colour, and a Normal goal with an obstacle matches by obstacle type. The first match returns
    /// true. Example: a goal (Normal, no obstacle, Red) with colCount 5 accepts any red block; once
    /// colCount is 0 it accepts none.
    /// </summary>
    private bool isContainCollect(HexaObject block)
    {
        for (int i = 0; i < Singleton<GoalManager>.Instance.collectList.Count; i++)
        {
            // The first branch takes goals that name a special block type or carry no obstacle;
            // the else branch takes Normal goals that name an obstacle.
            if (Singleton<GoalManager>.Instance.collectList[i].collectObjectType.blockType != HexaObjectDefine.BlockType.Normal || Singleton<GoalManager>.Instance.collectList[i].collectObjectType.obstacleType == HexaObjectDefine.ObstacleType.None)
            {
                if (Singleton<GoalManager>.Instance.collectList[i].collectObjectType.blockType == HexaObjectDefine.BlockType.Normal)
                {
                    // Colour goals compare only colorType, so a red special block also matches a
                    // red colour goal.
                    if (block.hexaObjectAttribute.colorType == Singleton<GoalManager>.Instance.collectList[i].collectObjectType.colorType && Singleton<GoalManager>.Instance.colCount[i] > 0)
                    {
                        return true;
                    }
                }
                else if (block.hexaObjectAttribute.blockType == Singleton<GoalManager>.Instance.collectList[i].collectObjectType.blockType && Singleton<GoalManager>.Instance.colCount[i] > 0)
                {
                    return true;
                }
            }
            else if (Singleton<GoalManager>.Instance.collectList[i].collectObjectType.obstacleType != HexaObjectDefine.ObstacleType.None && block.hexaObjectAttribute.obstacleType == Singleton<GoalManager>.Instance.collectList[i].collectObjectType.obstacleType && Singleton<GoalManager>.Instance.colCount[i] > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks a block for a flying effect to hit. It scans columns and rows 0 to 8, ignoring cells
    /// without a tile and blocks that are null or deleting, and sorts the rest by game mode into
    /// four priority tiers (list to list4) and two fallback pools: list5 for goal, obstacle and
    /// normal blocks, and list6 for special blocks. Blocks in exceptBlock are then removed from all
    /// six lists. While DestroyManager.flyCount is 0, the first non-empty tier wins; after that,
    /// list5 is used, then list6. flyBlock is returned when nothing qualifies.
    /// </summary>
    public HexaObject GetRandomBlockByFly(HexaObject flyBlock, List<HexaObject> exceptBlock = null, bool isSlashTile = false)
    {
        HexaObject result = null;
        List<HexaObject> list = new List<HexaObject>();
        List<HexaObject> list2 = new List<HexaObject>();
        List<HexaObject> list3 = new List<HexaObject>();
        List<HexaObject> list4 = new List<HexaObject>();
        List<HexaObject> list5 = new List<HexaObject>();
        List<HexaObject> list6 = new List<HexaObject>();
        // flyBlock is appended to the caller's own exceptBlock list, so it cannot pick itself, and
        // the caller sees the addition afterwards. With a null exceptBlock, nothing is excluded
        // and flyBlock can come back as an ordinary pick.
        if (exceptBlock != null && !exceptBlock.Contains(flyBlock))
        {
            exceptBlock.Add(flyBlock);
        }
        // The tile under flyBlock is read once here; only the splash-mode branch uses it.
        TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(flyBlock.hexaObjectAttribute.x, flyBlock.hexaObjectAttribute.y);
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(i, j);
                TileObject tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(i, j);
                // Blocks already deleting are skipped, so a block on its way out is never picked.
                if (!(hexaObject == null) && !hexaObject.isDeleting)
                {
                    if (!(tileObject2 == null))
                    {
                        // Collect mode uses one else-if chain, so each block lands in at most one
                        // tier. Goal blocks come first, then obstacles or blocks with an obstacle
                        // layer (JackInTheBox excepted) in list2, then normal blocks in list3,
                        // with non-UFO specials last in list4. A special UFO block that matches no
                        // goal fits none of these branches and is left out.
                        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT)
                        {
                            if (this.isContainCollect(hexaObject))
                            {
                                list.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            else if ((hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.JackInTheBox) || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                            {
                                list2.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                            {
                                list4.Add(hexaObject);
                                list6.Add(hexaObject);
                            }
                            else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                            {
                                list3.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                        }
                        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_BRINGDOWN)
                        {
                            // Bring-down mode: goal blocks other than BringDown_1 go to the top
                            // tier. This test stands apart from the chain below, so such a block
                            // is also sorted into an obstacle, special or normal tier. It can then
                            // appear twice in list5, which doubles its chance there.
                            if (this.isContainCollect(hexaObject) && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.BringDown_1)
                            {
                                list.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            if (hexaObject.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
                            {
                                // For a BringDown_1 block, the top tier gets the block directly
                                // below it (y + 1) if that block exists, is not deleting and is
                                // not BringDown_1 itself. list5 receives the BringDown_1 block
                                // itself.
                                HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(hexaObject.hexaObjectAttribute.x, hexaObject.hexaObjectAttribute.y + 1);
                                if (hexaObject2 != null && !hexaObject2.isDeleting && hexaObject2.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.BringDown_1)
                                {
                                    list.Add(hexaObject2);
                                    list5.Add(hexaObject);
                                }
                            }
                            else if ((hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.JackInTheBox) || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                            {
                                // Apart from the goal and BringDown_1 tests, bring-down mode sorts
                                // like collect mode: obstacles and obstacle layers to list2,
                                // non-UFO specials to list4 and normal blocks to list3.
                                list2.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                            {
                                list4.Add(hexaObject);
                                list6.Add(hexaObject);
                            }
                            else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                            {
                                list3.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                        }
                        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH)
                        {
                            // Splash mode: as in bring-down, a goal block enters the top tier and
                            // is then sorted again by the splash rules below.
                            if (this.isContainCollect(hexaObject))
                            {
                                list.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            // The tier order depends on whether this flight spreads splash, which
                            // it does when flyBlock has isRemoveSplashTile or sits on a
                            // Splash_Tile. A spreading flight ranks blocks on unsplashed tiles
                            // first: normal blocks there go to the top tier, specials including
                            // UFOs to list2, and obstacles to list3. On tiles already splashed,
                            // obstacles and normal blocks fall to list3 and specials to list4.
                            if (flyBlock.isRemoveSplashTile || tileObject.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                            {
                                // Example: a spreading flight, with a plain red block on an
                                // unsplashed tile and an obstacle on another, puts the red block
                                // in the top tier and the obstacle in list3. The red block is
                                // therefore chosen over the obstacle whenever flyCount is 0.
                                if (tileObject2.tileObjectAttribute.tileType != TileObjectDefine.TileType.Splash_Tile)
                                {
                                    if ((hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.JackInTheBox) || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                                    {
                                        list3.Add(hexaObject);
                                        list5.Add(hexaObject);
                                    }
                                    else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                                    {
                                        list2.Add(hexaObject);
                                        list6.Add(hexaObject);
                                    }
                                    else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                                    {
                                        list.Add(hexaObject);
                                        list5.Add(hexaObject);
                                    }
                                    else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
                                    {
                                        list2.Add(hexaObject);
                                        list6.Add(hexaObject);
                                    }
                                }
                                else if ((hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.JackInTheBox) || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                                {
                                    list3.Add(hexaObject);
                                    list5.Add(hexaObject);
                                }
                                else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                                {
                                    list4.Add(hexaObject);
                                    list6.Add(hexaObject);
                                }
                                else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                                {
                                    list3.Add(hexaObject);
                                    list5.Add(hexaObject);
                                }
                            }
                            else if (tileObject2.tileObjectAttribute.tileType != TileObjectDefine.TileType.Splash_Tile)
                            {
                                // A flight that does not spread splash ranks obstacles and blocks
                                // with an obstacle layer first, on any tile. On unsplashed tiles
                                // JackInTheBox is kept out of that tier; on splashed tiles it is
                                // not. Specials go to list4 and normal blocks to list3 either way.
                                if ((hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.JackInTheBox) || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                                {
                                    list.Add(hexaObject);
                                    list5.Add(hexaObject);
                                }
                                else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                                {
                                    list4.Add(hexaObject);
                                    list6.Add(hexaObject);
                                }
                                else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                                {
                                    list3.Add(hexaObject);
                                    list5.Add(hexaObject);
                                }
                            }
                            else if (hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                            {
                                list.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                            {
                                list4.Add(hexaObject);
                                list6.Add(hexaObject);
                            }
                            else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                            {
                                list3.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                        }
                        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
                        {
                            // Tile mode: goal blocks enter the top tier through a separate test. A
                            // block whose tile is not Tile_Normal and is listed in
                            // GameManager.midddleLayerDatas also goes to the top tier, ahead of
                            // obstacles in list2, normal blocks in list3 and specials in list4.
                            if (this.isContainCollect(hexaObject))
                            {
                                list.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            if (tileObject2.tileObjectAttribute.tileType != TileObjectDefine.TileType.Tile_Normal && Singleton<GameManager>.Instance.midddleLayerDatas.Contains(tileObject2))
                            {
                                list.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            else if ((hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.None && hexaObject.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.JackInTheBox) || hexaObject.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None)
                            {
                                list2.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                            else if (hexaObject.hexaObjectAttribute.isSpecialBlock && hexaObject.hexaObjectAttribute.blockType != HexaObjectDefine.BlockType.UFO)
                            {
                                list4.Add(hexaObject);
                                list6.Add(hexaObject);
                            }
                            else if (!hexaObject.hexaObjectAttribute.isSpecialBlock)
                            {
                                list3.Add(hexaObject);
                                list5.Add(hexaObject);
                            }
                        }
                    }
                }
            }
        }
        // Exclusions are applied after sorting, so a block listed in exceptBlock leaves every list
        // it was put into.
        if (exceptBlock != null)
        {
            for (int k = 0; k < exceptBlock.Count; k++)
            {
                if (list.Contains(exceptBlock[k]))
                {
                    list.Remove(exceptBlock[k]);
                }
                if (list2.Contains(exceptBlock[k]))
                {
                    list2.Remove(exceptBlock[k]);
                }
                if (list3.Contains(exceptBlock[k]))
                {
                    list3.Remove(exceptBlock[k]);
                }
                if (list4.Contains(exceptBlock[k]))
                {
                    list4.Remove(exceptBlock[k]);
                }
                if (list5.Contains(exceptBlock[k]))
                {
                    list5.Remove(exceptBlock[k]);
                }
                if (list6.Contains(exceptBlock[k]))
                {
                    list6.Remove(exceptBlock[k]);
                }
            }
        }
        Debug.LogError("exceptBlock : " + (exceptBlock != null ? exceptBlock.Count : 0));
        Debug.LogError("firstBlocks : " + list.Count);
        Debug.LogError("secondBlocks : " + list2.Count);
        Debug.LogError("thirdBlocks : " + list3.Count);
        Debug.LogError("fourthBlocks : " + list4.Count);
        // Only a call made while flyCount is 0 uses the priority tiers, taking a uniformly random
        // member of the first non-empty one. Example: with list empty and list2 holding three
        // obstacles, each obstacle has a one-in-three chance, and flyCount then becomes 1.
        if (Singleton<DestroyManager>.Instance.flyCount == 0)
        {
            if (list.Count > 0)
            {
                result = list[UnityEngine.Random.Range(0, list.Count)];
            }
            else if (list2.Count > 0)
            {
                result = list2[UnityEngine.Random.Range(0, list2.Count)];
            }
            else if (list3.Count > 0)
            {
                result = list3[UnityEngine.Random.Range(0, list3.Count)];
            }
            else if (list4.Count > 0)
            {
                result = list4[UnityEngine.Random.Range(0, list4.Count)];
            }
            else
            {
                result = flyBlock;
            }
        }
        else if (list5.Count > 0)
        {
            // Later calls ignore the tiers and draw from list5, falling back to list6, the
            // specials, only when list5 is empty. A block entered twice in list5 is twice as
            // likely to be drawn.
            result = list5[UnityEngine.Random.Range(0, list5.Count)];
        }
        else if (list6.Count > 0)
        {
            result = list6[UnityEngine.Random.Range(0, list6.Count)];
        }
        else
        {
            result = flyBlock;
        }
        // flyCount rises on every call, including calls that return flyBlock; this method never
        // sets it back to 0.
        Singleton<DestroyManager>.Instance.flyCount++;
        return result;
    }

    /// <summary>
    /// Reports whether the block at (_x, _y) forms a match in its own colour: three or more in a
    /// row or column, or a two-by-two square in any of its four placements. The block must exist,
    /// be removable and have a colour other than None; otherwise the result is false and the
    /// helpers are not called. That matters because the helpers read the block without a null
    /// check.
    /// </summary>
    public bool isStreak_1(int _x, int _y)
    {
        bool result = false;
        HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y);
        if (hexaObject != null && hexaObject.hexaObjectAttribute.isRemoveAble && hexaObject.hexaObjectAttribute.colorType != HexaObjectDefine.ColorType.None)
        {
            // Short-circuit evaluation stops at the first check that passes. All six checks only
            // read the board, so their order changes the cost, not the answer.
            result = (this.rowStreak_1_1(_x, _y) > 2 || this.colStreak_1(_x, _y) > 2 || this.NemoCheck_1_1(_x, _y) || this.NemoCheck_2_1(_x, _y) || this.NemoCheck_3_1(_x, _y) || this.NemoCheck_4_1(_x, _y));
        }
        return result;
    }

    /// <summary>
    /// Counts the vertical run of removable blocks that share the colour of the block at (_x, _y),
    /// that block included. It walks up, then down, through tiled cells, stopping in each direction
    /// at an untiled cell, an empty cell, a non-removable block or another colour. The block at
    /// (_x, _y) must exist, since its colour is read without a null check. Example: colours R, R,
    /// R, B at rows 2 to 5 of a column, starting at row 3, give 1 + 1 up + 1 down = 3.
    /// </summary>
    public int colStreak_1(int _x, int _y)
    {
        HexaObjectDefine.ColorType colorType = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y).hexaObjectAttribute.colorType;
        int num = 1;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObject hexaObject = null;
        DataPos dataPos2 = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject hexaObject2 = null;
        // GetPositionType returns null past the last tiled cell, which ends this loop just as a
        // colour break does.
        while (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject != null && hexaObject.hexaObjectAttribute.isRemoveAble && hexaObject.hexaObjectAttribute.colorType == colorType)
            {
                dataPos = this.GetPositionType(dataPos.x, dataPos.y, ObjectUtils.PositionType.Top);
                num++;
            }
            else
            {
                break;
            }
        }
        while (dataPos2 != null)
        {
            hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(dataPos2.x, dataPos2.y);
            if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isRemoveAble && hexaObject2.hexaObjectAttribute.colorType == colorType)
            {
                dataPos2 = this.GetPositionType(dataPos2.x, dataPos2.y, ObjectUtils.PositionType.Down);
                num++;
            }
            else
            {
                break;
            }
        }
        return num;
    }

    /// <summary>
    /// Horizontal counterpart of colStreak_1: counts the same-colour removable run through (_x,
    /// _y), walking right and then left. Example: R at x = 2, 3 and 4 and G at x = 5, starting from
    /// x = 2, gives 3 after the right walk; a different colour at x = 1 adds nothing on the left.
    /// </summary>
    public int rowStreak_1_1(int _x, int _y)
    {
        HexaObjectDefine.ColorType colorType = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y).hexaObjectAttribute.colorType;
        int num = 1;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        HexaObject hexaObject = null;
        DataPos dataPos2 = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        HexaObject hexaObject2 = null;
        while (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject != null && hexaObject.hexaObjectAttribute.isRemoveAble && hexaObject.hexaObjectAttribute.colorType == colorType)
            {
                dataPos = this.GetPositionType(dataPos.x, dataPos.y, ObjectUtils.PositionType.Right);
                num++;
            }
            else
            {
                break;
            }
        }
        while (dataPos2 != null)
        {
            hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(dataPos2.x, dataPos2.y);
            if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isRemoveAble && hexaObject2.hexaObjectAttribute.colorType == colorType)
            {
                dataPos2 = this.GetPositionType(dataPos2.x, dataPos2.y, ObjectUtils.PositionType.Left);
                num++;
            }
            else
            {
                break;
            }
        }
        return num;
    }

    /// <summary>
    /// True when the cells above, above-right and right of (_x, _y) all hold removable blocks of
    /// its colour, so the four form a two-by-two square with (_x, _y) at its lower left (rows grow
    /// downward). A missing tile, missing block or mismatch returns false at once.
    /// </summary>
    private bool NemoCheck_1_1(int _x, int _y)
    {
        bool result = false;
        HexaObjectDefine.ColorType colorType = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y).hexaObjectAttribute.colorType;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.RightTop);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Square check with (_x, _y) at the lower right: the cells above, above-left and left must be
    /// removable and match its colour.
    /// </summary>
    private bool NemoCheck_2_1(int _x, int _y)
    {
        bool result = false;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObjectDefine.ColorType colorType = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y).hexaObjectAttribute.colorType;
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.LeftTop);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Square check with (_x, _y) at the upper right: the cells below, below-left and left must be
    /// removable and match its colour.
    /// </summary>
    private bool NemoCheck_3_1(int _x, int _y)
    {
        bool result = false;
        HexaObjectDefine.ColorType colorType = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y).hexaObjectAttribute.colorType;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.LeftDown);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Square check with (_x, _y) at the upper left: the cells below, below-right and right must be
    /// removable and match its colour.
    /// </summary>
    private bool NemoCheck_4_1(int _x, int _y)
    {
        bool result = false;
        HexaObjectDefine.ColorType colorType = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y).hexaObjectAttribute.colorType;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.RightDown);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || !hexaObject.hexaObjectAttribute.isRemoveAble || hexaObject.hexaObjectAttribute.colorType != colorType)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// True when a block sits at (x, y) and at least one of its four tiled orthogonal neighbours
    /// holds a swappable block. The neighbours are checked in the order Top, Right, Down, Left, and
    /// the first hit returns. Colours are not compared. No block at (x, y) gives false.
    /// </summary>
    public bool isStreakForSpecial(int x, int y)
    {
        if (Singleton<CreateManager>.Instance.SelectBlockData(x, y) != null)
        {
            DataPos positionType = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Top);
            TileObject tileObject = Singleton<CreateManager>.Instance.SelectTileData(x, y);
            if (positionType != null)
            {
                HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
                TileObject tileObject2 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
                if (hexaObject != null && hexaObject.hexaObjectAttribute.isSwapAble)
                {
                    return true;
                }
            }
            positionType = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Right);
            if (positionType != null)
            {
                HexaObject hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
                TileObject tileObject3 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
                if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.isSwapAble)
                {
                    return true;
                }
            }
            positionType = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Down);
            if (positionType != null)
            {
                HexaObject hexaObject3 = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
                TileObject tileObject4 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
                if (hexaObject3 != null && hexaObject3.hexaObjectAttribute.isSwapAble)
                {
                    return true;
                }
            }
            positionType = Singleton<ObjectUtils>.Instance.GetPositionType(x, y, ObjectUtils.PositionType.Left);
            if (positionType != null)
            {
                HexaObject hexaObject4 = Singleton<CreateManager>.Instance.SelectBlockData(positionType.x, positionType.y);
                TileObject tileObject5 = Singleton<CreateManager>.Instance.SelectTileData(positionType.x, positionType.y);
                if (hexaObject4 != null && hexaObject4.hexaObjectAttribute.isSwapAble)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether (_x, _y) lies in a run of three or more, or in a two-by-two group, of
    /// swappable blocks with any colour other than None. Unlike isStreak_1, no colours are
    /// compared, and the block at (_x, _y) only has to exist; its own flags are not read. Example:
    /// red, blue and green blocks side by side, all swappable, make rowStreak_1 return 3 and the
    /// result true.
    /// </summary>
    public bool isStreak(int _x, int _y)
    {
        bool result = false;
        if (Singleton<CreateManager>.Instance.SelectBlockData(_x, _y) != null)
        {
            // The square checks are tried in the order 2, 3, 4, 1; since all of them only read the
            // board, the order affects only how soon a true result stops the evaluation.
            result = (this.rowStreak_1(_x, _y) > 2 || this.colStreak(_x, _y) > 2 || this.NemoCheck_2(_x, _y) || this.NemoCheck_3(_x, _y) || this.NemoCheck_4(_x, _y) || this.NemoCheck_1(_x, _y));
        }
        return result;
    }

    /// <summary>
    /// Counts the cell at (_x, _y) as 1 without inspecting it, then adds the unbroken vertical runs
    /// above and below it of swappable blocks with a colour other than None. Each run stops at an
    /// untiled cell, an empty cell or a block that fails either test.
    /// </summary>
    public int colStreak(int _x, int _y)
    {
        int num = 1;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObject hexaObject = null;
        DataPos dataPos2 = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject hexaObject2 = null;
        while (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject != null && hexaObject.hexaObjectAttribute.colorType != HexaObjectDefine.ColorType.None && hexaObject.hexaObjectAttribute.isSwapAble)
            {
                dataPos = this.GetPositionType(dataPos.x, dataPos.y, ObjectUtils.PositionType.Top);
                num++;
            }
            else
            {
                break;
            }
        }
        while (dataPos2 != null)
        {
            hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(dataPos2.x, dataPos2.y);
            if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.colorType != HexaObjectDefine.ColorType.None && hexaObject2.hexaObjectAttribute.isSwapAble)
            {
                dataPos2 = this.GetPositionType(dataPos2.x, dataPos2.y, ObjectUtils.PositionType.Down);
                num++;
            }
            else
            {
                break;
            }
        }
        return num;
    }

    /// <summary>
    /// Horizontal version of colStreak, walking right and then left under the same conditions.
    /// </summary>
    public int rowStreak_1(int _x, int _y)
    {
        int num = 1;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        HexaObject hexaObject = null;
        DataPos dataPos2 = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        HexaObject hexaObject2 = null;
        while (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject != null && hexaObject.hexaObjectAttribute.colorType != HexaObjectDefine.ColorType.None && hexaObject.hexaObjectAttribute.isSwapAble)
            {
                dataPos = this.GetPositionType(dataPos.x, dataPos.y, ObjectUtils.PositionType.Right);
                num++;
            }
            else
            {
                break;
            }
        }
        while (dataPos2 != null)
        {
            hexaObject2 = Singleton<CreateManager>.Instance.SelectBlockData(dataPos2.x, dataPos2.y);
            if (hexaObject2 != null && hexaObject2.hexaObjectAttribute.colorType != HexaObjectDefine.ColorType.None && hexaObject2.hexaObjectAttribute.isSwapAble)
            {
                dataPos2 = this.GetPositionType(dataPos2.x, dataPos2.y, ObjectUtils.PositionType.Left);
                num++;
            }
            else
            {
                break;
            }
        }
        return num;
    }

    /// <summary>
    /// Two-by-two check with (_x, _y) at the lower left: the cells above, above-right and right
    /// must each hold a swappable block with a colour other than None; colours are not compared.
    /// </summary>
    private bool NemoCheck_1(int _x, int _y)
    {
        bool result = false;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.RightTop);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Two-by-two check with (_x, _y) at the lower right: above, above-left and left, under the
    /// same swappable and coloured test.
    /// </summary>
    private bool NemoCheck_2(int _x, int _y)
    {
        bool result = false;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.LeftTop);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Two-by-two check with (_x, _y) at the upper left: below, below-right and right. The
    /// placement differs from NemoCheck_3_1, which checks the upper-right square.
    /// </summary>
    private bool NemoCheck_3(int _x, int _y)
    {
        bool result = false;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.RightDown);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Two-by-two check with (_x, _y) at the upper right: below, below-left and left, again without
    /// comparing colours.
    /// </summary>
    private bool NemoCheck_4(int _x, int _y)
    {
        bool result = false;
        DataPos dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject hexaObject = null;
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.LeftDown);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        dataPos = this.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        if (dataPos != null)
        {
            hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(dataPos.x, dataPos.y);
            if (hexaObject == null || hexaObject.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.None || !hexaObject.hexaObjectAttribute.isSwapAble)
            {
                return result;
            }
        }
        else
        {
            return result;
        }
        return true;
    }

    /// <summary>
    /// Compares the colour of the block at (_x, _y), as an int, with _currentColor, so
    /// _currentColor must use the same numbering as ColorType. Example: _currentColor equal to
    /// (int)ColorType.Red matches only red blocks. A missing block gives false, and Unity's bool
    /// conversion also treats a destroyed object as missing.
    /// </summary>
    public bool checkBlock(int _currentColor, int _x, int _y)
    {
        bool result = false;
        HexaObject hexaObject = Singleton<CreateManager>.Instance.SelectBlockData(_x, _y);
        if (!hexaObject)
        {
            return false;
        }
        int num = _currentColor;
        int num2 = (int)hexaObject.hexaObjectAttribute.colorType;
        return num == num2;
    }

    /// <summary>
    /// Step directions used throughout the class. Rows grow downward, so Top moves to y - 1 and
    /// Down to y + 1. The x2 kinds move two cells, and the diagonal kinds move one column and one
    /// row. The members take the values 0 to 11 in the order listed.
    /// </summary>
    public enum PositionType
    {
        Top,
        Right,
        Down,
        Left,
        Topx2,
        Rightx2,
        Downx2,
        LeftX2,
        RightDown,
        RightTop,
        LeftDown,
        LeftTop,
        /// <summary>
        /// Up is an alias with the same value as Top, so every branch that tests for Top also
        /// handles Up, and Up never reaches a fallback branch.
        /// </summary>
        Up = Top
    }
}
