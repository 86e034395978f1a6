using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MatchManager : Singleton<MatchManager>
{
    /// <summary>
    /// Five or more blocks of one color in a vertical or horizontal line through the position make a UFO.
    /// </summary>
    public void CheckMatch_5LineMatch_re(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // A result already set means an earlier check found its special match, so nothing here may
        // replace it.
        if (resultType != null)
            return;

        // Both checks share the one result, so the column is checked first and the row check only
        // counts if the column found nothing.
        colStreak_1(ref mainMatchList, data.x, data.y, ref resultType);
        rowStreak_1_1(ref mainMatchList, data.x, data.y, ref resultType);
    }

    // The TNT shapes of five blocks of one color around the checked block.
    // T shapes, the checked block in the middle of a line of three with a stem of two more going out from it:
    //   _1: stem up, line left-right     _2: stem down, line left-right
    //   _3: stem left, line up-down      _4: stem right, line up-down
    // _5: cross, the checked block in the middle of a vertical and a horizontal line of three.
    // L shapes, the checked block at the corner of two arms of two blocks:
    //   _1_1: right and down   _1_2: down and left   _1_3: left and up   (_1_4, up and right, is in the other part)

    private void CheckMatchXType_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Top, ObjectUtils.PositionType.Topx2, ObjectUtils.PositionType.Left, ObjectUtils.PositionType.Right);
    }

    private void CheckMatchXType_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Down, ObjectUtils.PositionType.Downx2, ObjectUtils.PositionType.Left, ObjectUtils.PositionType.Right);
    }

    private void CheckMatchXType_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Left, ObjectUtils.PositionType.LeftX2, ObjectUtils.PositionType.Top, ObjectUtils.PositionType.Down);
    }

    private void CheckMatchXType_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Right, ObjectUtils.PositionType.Rightx2, ObjectUtils.PositionType.Top, ObjectUtils.PositionType.Down);
    }

    private void CheckMatchXType_5(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Top, ObjectUtils.PositionType.Down, ObjectUtils.PositionType.Left, ObjectUtils.PositionType.Right);
    }

    private void CheckMatchXType_1_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Right, ObjectUtils.PositionType.Rightx2, ObjectUtils.PositionType.Down, ObjectUtils.PositionType.Downx2);
    }

    private void CheckMatchXType_1_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Down, ObjectUtils.PositionType.Downx2, ObjectUtils.PositionType.Left, ObjectUtils.PositionType.LeftX2);
    }

    private void CheckMatchXType_1_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        CheckMatchXShape(ref mainMatchList, data, ref resultType,
            ObjectUtils.PositionType.Left, ObjectUtils.PositionType.LeftX2, ObjectUtils.PositionType.Top, ObjectUtils.PositionType.Topx2);
    }

    /// <summary>
    /// The checked block and the blocks at the given positions around it (all removable, all of its color) make a TNT,
    /// as CheckMatchXType_1_4 does for its shape.
    /// </summary>
    private void CheckMatchXShape(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType, params ObjectUtils.PositionType[] shape)
    {
        // The first shape that matches wins. The order in which the shape checks are called
        // decides which one is recorded.
        if (resultType != null)
            return;

        HexaObject currentBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        if (currentBlock == null)
            return;

        HexaObjectDefine.ColorType cueType = currentBlock.hexaObjectAttribute.colorType;
        // A block with no color or a TNT block cannot start a TNT shape.
        if (cueType == HexaObjectDefine.ColorType.None || cueType == HexaObjectDefine.ColorType.TNT)
            return;

        List<HexaObject> tempMatchList = new List<HexaObject>();
        tempMatchList.Add(currentBlock);

        // Every position must hold a block. One missing cell, or one off the board (null), drops
        // the whole shape. The blocks go into a local list, so nothing reaches mainMatchList until
        // every position has passed.
        for (int i = 0; i < shape.Length; i++)
        {
            DataPos pos = ObjectUtils.Instance.GetPositionType(data.x, data.y, shape[i]);
            if (pos == null)
                return;

            HexaObject block = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            // Each neighbour must be removable and the same color as the checked block. The
            // checked block itself is not tested for removability.
            if (block == null || block.hexaObjectAttribute.isRemoveAble == false || cueType != block.hexaObjectAttribute.colorType)
                return;

            tempMatchList.Add(block);
        }

        if (CheckSplashTile(tempMatchList))
            ChangeSplashTile(tempMatchList);

        // A block may already be in the list from another match, so it is added only once.
        for (int i = 0; i < tempMatchList.Count; i++)
        {
            if (mainMatchList.Contains(tempMatchList[i]) == false)
            {
                mainMatchList.Add(tempMatchList[i]);
            }
        }

        allMatched = true;
        // For example, shape _1 gives five source blocks: the checked block first, then Top,
        // Topx2, Left and Right in that order.
        resultType = new Data_SpecialMatch();
        resultType.sourceBlocks = new List<HexaObject>();
        resultType.sourceBlocks.AddRange(tempMatchList);
        resultType.posX = data.x;
        resultType.posY = data.y;
        resultType.specialMatchColorType = cueType;
        resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
    }
}
