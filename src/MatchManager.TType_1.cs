/*
 * Recognises TNT-forming block shapes around one board cell and runs a fixed chain of V-shape
 * checks for the same cell. Each TType check reads the centre block through
 * CreateManager.Instance.SelectBlockData and keeps its colour. It then requires two fixed
 * neighbours, found with ObjectUtils.Instance.GetPositionType, to be removable and of that colour,
 * and tries one or more further pairs of positions in order. On the first pair that passes, the
 * blocks are merged into mainMatchList and allMatched is set. resultType is then filled with a TNT
 * at the centre's coordinates. A non-null resultType makes every method here return at once, so
 * the first match found wins.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MatchManager : Singleton<MatchManager>
{
    /// <summary>
    /// Tests one TNT shape: the centre, its RightDown and LeftTop neighbours, and the Top and Down
    /// cells of that LeftTop neighbour, all of one colour. Only one pair is tried here, so any
    /// missing or mismatched cell ends the method with mainMatchList and resultType untouched.
    /// Example: centre red at (x,y), RightDown red, LeftTop red, and the LeftTop cell's Top and
    /// Down also red. The result then holds five blocks, and posX/posY are the centre's x and y.
    /// </summary>
    private void CheckMatchTType_1_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // resultType works as a shared "already found" marker. When an earlier check has set it,
        // this method does no work, so it never overwrites an earlier result.
        if (resultType != null)
            return;

        // Collects the candidate blocks in pattern order: the centre first, then the two fixed
        // neighbours, then the passing pair. It is only copied out when the whole shape passes.
        List<HexaObject> matched = new List<HexaObject>();

        //중앙색
        HexaObject centerHexa = CreateManager.Instance.SelectBlockData(data.x, data.y);

        // An empty centre cell (null from SelectBlockData) ends the check with no result.
        if (centerHexa != null)
        {
            // Every other block in the shape is compared against this centre colour with ==.
            HexaObjectDefine.ColorType colorType = centerHexa.hexaObjectAttribute.colorType;

            // Blocks with no colour or the Colorless type can never seed a TNT, so the check stops
            // here before any neighbour lookup.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.Colorless)
            {
                return;
            }

            // The centre is checked only for colour, not for isRemoveAble. The neighbours, by
            // contrast, must pass both tests.
            matched.Add(centerHexa);

            // A null DataPos from GetPositionType means there is no such neighbour. That null is
            // handled in the else branch as a failed shape.
            DataPos rightdownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            if (rightdownData != null)
            {
                HexaObject rightdownHexa = CreateManager.Instance.SelectBlockData(rightdownData.x, rightdownData.y);
                // The neighbour must exist, be flagged removable, and share the centre colour. If
                // any of the three fails, the whole shape fails, because this neighbour is
                // mandatory.
                if (rightdownHexa != null && rightdownHexa.hexaObjectAttribute.isRemoveAble && colorType == rightdownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(rightdownHexa);
                }
                else
                {
                    // Returning here leaves mainMatchList and resultType exactly as they were on
                    // entry. No partial match escapes the method.
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }
            // This is the second mandatory neighbour. Its position is kept because the final pair
            // below is looked up relative to this cell, not to the centre.
            DataPos leftTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            if (leftTopData != null)
            {
                HexaObject leftTopHexa = CreateManager.Instance.SelectBlockData(leftTopData.x, leftTopData.y);
                if (leftTopHexa != null && leftTopHexa.hexaObjectAttribute.isRemoveAble && colorType == leftTopHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(leftTopHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }

            // Both cells of the final pair are taken from leftTopData. The shape therefore reaches
            // one step beyond the centre's LeftTop neighbour in the Top and Down directions.
            DataPos csdata = ObjectUtils.Instance.GetPositionType(leftTopData.x, leftTopData.y, ObjectUtils.PositionType.Top);
            DataPos csdata2 = ObjectUtils.Instance.GetPositionType(leftTopData.x, leftTopData.y, ObjectUtils.PositionType.Down);

            // If either pair position is off the board, or either block fails the test, the method
            // falls out of the if blocks and ends with no result. There is no fallback pattern
            // here.
            if (csdata != null && csdata2 != null)
            {
                HexaObject csData1 = CreateManager.Instance.SelectBlockData(csdata.x, csdata.y);
                HexaObject csData2 = CreateManager.Instance.SelectBlockData(csdata2.x, csdata2.y);

                if (csData1 != null && csData1.hexaObjectAttribute.isRemoveAble &&
                    csData2 != null && csData2.hexaObjectAttribute.isRemoveAble &&
                    colorType == csData1.hexaObjectAttribute.colorType && colorType == csData2.hexaObjectAttribute.colorType)
                {
                    matched.Add(csData1);
                    matched.Add(csData2);

                    // Merges the five entries into the caller's list, skipping any already
                    // present. Example: if an earlier line match already put the centre and the
                    // RightDown block in mainMatchList, only three new blocks are appended.
                    // Contains is a linear search, so each addition scans the whole list.
                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    // allMatched is class state. It is only set to true here and never reset in
                    // this code.
                    allMatched = true;
                    // A fresh Data_SpecialMatch is created on success. Its non-null value signals
                    // all later checks that share this ref to skip.
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    // sourceBlocks gets all entries of matched, including any that were already in
                    // mainMatchList before the merge.
                    resultType.sourceBlocks.AddRange(matched);
                    // The special block is placed at the centre cell that was passed in, not at
                    // any neighbour.
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    // Records the colour shared by all blocks of the shape, which was read from
                    // the centre.
                    resultType.specialMatchColorType = colorType;
                    // Every success path in this file reports BlockType.TNT, whichever shape
                    // triggered it.
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    // Returning right after success stops any further pattern tests in this call,
                    // so resultType is set at most once.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Tests a mirrored TNT shape: the centre, its LeftDown and RightTop neighbours, and the Top
    /// and Down cells of that RightTop neighbour. As with the RightDown/LeftTop variant, a single
    /// pair is tried and any miss ends the method with no change.
    /// </summary>
    private void CheckMatchTType_1_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Skips all work when another check has already produced a result through the shared ref.
        if (resultType != null)
            return;

        List<HexaObject> matched = new List<HexaObject>();

        //중앙색
        HexaObject centerHexa = CreateManager.Instance.SelectBlockData(data.x, data.y);

        // A null centre means the cell is empty, and the method ends with nothing added.
        if (centerHexa != null)
        {
            HexaObjectDefine.ColorType colorType = centerHexa.hexaObjectAttribute.colorType;

            // Uncoloured and Colorless centres are rejected before any neighbour lookup.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.Colorless)
            {
                return;
            }

            // The centre is always the first entry of matched, so it is the first block in
            // sourceBlocks on success.
            matched.Add(centerHexa);

            // Here rightdownData holds the LeftDown neighbour, despite its name. It is a mandatory
            // cell, so a null position or a failed test ends the check.
            DataPos rightdownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            if (rightdownData != null)
            {
                HexaObject rightdownHexa = CreateManager.Instance.SelectBlockData(rightdownData.x, rightdownData.y);
                // The mandatory neighbour must exist, be removable, and match the centre colour
                // exactly.
                if (rightdownHexa != null && rightdownHexa.hexaObjectAttribute.isRemoveAble && colorType == rightdownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(rightdownHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }
            // Here leftTopData holds the RightTop neighbour. The final pair is measured from this
            // cell.
            DataPos leftTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            if (leftTopData != null)
            {
                HexaObject leftTopHexa = CreateManager.Instance.SelectBlockData(leftTopData.x, leftTopData.y);
                if (leftTopHexa != null && leftTopHexa.hexaObjectAttribute.isRemoveAble && colorType == leftTopHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(leftTopHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }

            // The final pair is the Top and Down cells of the RightTop neighbour, not of the
            // centre.
            DataPos csdata = ObjectUtils.Instance.GetPositionType(leftTopData.x, leftTopData.y, ObjectUtils.PositionType.Top);
            DataPos csdata2 = ObjectUtils.Instance.GetPositionType(leftTopData.x, leftTopData.y, ObjectUtils.PositionType.Down);

            if (csdata != null && csdata2 != null)
            {
                HexaObject csData1 = CreateManager.Instance.SelectBlockData(csdata.x, csdata.y);
                HexaObject csData2 = CreateManager.Instance.SelectBlockData(csdata2.x, csdata2.y);

                // All four conditions on both pair blocks must hold: each must be non-null,
                // removable, and of the centre colour. Otherwise nothing is recorded.
                if (csData1 != null && csData1.hexaObjectAttribute.isRemoveAble &&
                    csData2 != null && csData2.hexaObjectAttribute.isRemoveAble &&
                    colorType == csData1.hexaObjectAttribute.colorType && colorType == csData2.hexaObjectAttribute.colorType)
                {
                    matched.Add(csData1);
                    matched.Add(csData2);

                    // Adds the five candidate entries to mainMatchList, skipping blocks the list
                    // already contains.
                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    // On success, allMatched is raised and the result is built with the centre's
                    // coordinates and colour, typed as TNT.
                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }
        }
    }

    //TNTType 1
    private void CheckMatchTType_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Tests the centre together with its LeftDown and RightTop neighbours, and then tries four
        // pair branches in order. The first branch that passes produces the TNT, so when more than
        // one would pass, the earlier branch decides which blocks end up in sourceBlocks.
        if (resultType != null)
            return;

        // Failed pair branches add nothing to matched. Because each passing branch returns
        // immediately, matched holds exactly five entries at the point of success.
        List<HexaObject> matched = new List<HexaObject>();

        //중앙색
        HexaObject centerHexa = CreateManager.Instance.SelectBlockData(data.x, data.y);

        // An empty centre cell skips all branches.
        if (centerHexa != null)
        {
            HexaObjectDefine.ColorType colorType = centerHexa.hexaObjectAttribute.colorType;

            // A centre with no colour, or with the Colorless type, cannot seed this shape.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.Colorless)
            {
                return;
            }

            matched.Add(centerHexa);

            // The LeftDown neighbour is mandatory for every branch below. If it is missing or does
            // not match, none of the four pairs are tried.
            DataPos rightdownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            if (rightdownData != null)
            {
                HexaObject rightdownHexa = CreateManager.Instance.SelectBlockData(rightdownData.x, rightdownData.y);
                if (rightdownHexa != null && rightdownHexa.hexaObjectAttribute.isRemoveAble && colorType == rightdownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(rightdownHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }
			
            // The RightTop neighbour is the second mandatory cell. Both of these must pass before
            // any pair is considered.
            DataPos leftTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            if (leftTopData != null)
            {
                HexaObject leftTopHexa = CreateManager.Instance.SelectBlockData(leftTopData.x, leftTopData.y);
                if (leftTopHexa != null && leftTopHexa.hexaObjectAttribute.isRemoveAble && colorType == leftTopHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(leftTopHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }
            DataPos tntTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos tntDownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);

            // When this branch's positions are missing or its blocks fail the test, control
            // continues to the Top/Topx2 branch instead of returning.
            if (tntTopData != null && tntDownData != null)
            {
                HexaObject tntTopHexa = CreateManager.Instance.SelectBlockData(tntTopData.x, tntTopData.y);
                HexaObject tntDownHexa = CreateManager.Instance.SelectBlockData(tntDownData.x, tntDownData.y);

                if (tntTopHexa != null && tntTopHexa.hexaObjectAttribute.isRemoveAble &&
                    tntDownHexa != null && tntDownHexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == tntTopHexa.hexaObjectAttribute.colorType && colorType == tntDownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(tntTopHexa);
                    matched.Add(tntDownHexa);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }


            // This branch tests the centre's Top neighbour and its Topx2 cell.
            DataPos bottomdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            DataPos bottomdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);

            // Both cells must exist before either block is read. A null from either lookup skips
            // this branch.
            if (bottomdata != null && bottomdata2 != null)
            {
                HexaObject bottomHexa = CreateManager.Instance.SelectBlockData(bottomdata.x, bottomdata.y);
                HexaObject bottom2Hexa = CreateManager.Instance.SelectBlockData(bottomdata2.x, bottomdata2.y);

                // Both blocks must be removable and share the centre colour. Otherwise the
                // Down/Downx2 branch is tried next.
                if (bottomHexa != null && bottomHexa.hexaObjectAttribute.isRemoveAble &&
                    bottom2Hexa != null && bottom2Hexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == bottomHexa.hexaObjectAttribute.colorType && colorType == bottom2Hexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(bottomHexa);
                    matched.Add(bottom2Hexa);

                    // Merges the centre, the two mandatory neighbours and the Top pair into
                    // mainMatchList without adding duplicates.
                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    // Records the TNT at the centre cell, using the centre colour.
                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

            // Branch three tests the Down neighbour and the Downx2 cell below the centre. It is
            // reached only when the two earlier branches did not pass.
            DataPos downdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            DataPos downdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

            if (downdata != null && downdata2 != null)
            {
                HexaObject downHexa = CreateManager.Instance.SelectBlockData(downdata.x, downdata.y);
                HexaObject down2Hexa = CreateManager.Instance.SelectBlockData(downdata2.x, downdata2.y);

                // Both downward blocks must exist, be removable, and match the centre colour for
                // this branch to count.
                if (downHexa != null && downHexa.hexaObjectAttribute.isRemoveAble &&
                    down2Hexa != null && down2Hexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == downHexa.hexaObjectAttribute.colorType && colorType == down2Hexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(downHexa);
                    matched.Add(down2Hexa);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

            // The last branch reads positions from the RightDown direction. If it also fails, the
            // method ends with resultType still null.
            DataPos csdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            DataPos csdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);

            if (csdata != null && csdata2 != null)
            {
                HexaObject csData1 = CreateManager.Instance.SelectBlockData(csdata.x, csdata.y);
                HexaObject csData2 = CreateManager.Instance.SelectBlockData(csdata2.x, csdata2.y);

                // Same acceptance test as the earlier branches: both blocks must be non-null,
                // removable, and of the centre colour.
                if (csData1 != null && csData1.hexaObjectAttribute.isRemoveAble &&
                    csData2 != null && csData2.hexaObjectAttribute.isRemoveAble &&
                    colorType == csData1.hexaObjectAttribute.colorType && colorType == csData2.hexaObjectAttribute.colorType)
                {
                    matched.Add(csData1);
                    matched.Add(csData2);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }
        }
    }

    //TNT 2
    private void CheckMatchTType_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Tests a TNT centred on a vertical triple: the centre plus its Top and Down neighbours
        // must all match. Then four diagonal pair branches are tried in the order LeftTop,
        // LeftDown, RightTop, RightDown, and the first one that passes wins.
        if (resultType != null)
            return;

        // Skips all work when resultType was already set by an earlier check.
        List<HexaObject> matched = new List<HexaObject>();

        //중앙색
        HexaObject centerHexa = CreateManager.Instance.SelectBlockData(data.x, data.y);

        // An empty centre cell means no shape can form.
        if (centerHexa != null)
        {
            HexaObjectDefine.ColorType colorType = centerHexa.hexaObjectAttribute.colorType;

            // Colourless or uncoloured centres end the check before any neighbour is read.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.Colorless)
            {
                return;
            }

            // The centre is entered first, so it leads sourceBlocks on success.
            matched.Add(centerHexa);

            //위
            DataPos bottomdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            // The Top neighbour is mandatory. A null position or a failed block test ends the
            // whole method.
            if (bottomdata != null)
            {
                HexaObject bottomHexa = CreateManager.Instance.SelectBlockData(bottomdata.x, bottomdata.y);
                // The block must be removable and have the centre colour. Here bottomHexa holds
                // the block at Top.
                if (bottomHexa != null && bottomHexa.hexaObjectAttribute.isRemoveAble && colorType == bottomHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(bottomHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }

            //아래
            DataPos downdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            // The Down neighbour is the second mandatory cell. Together with the centre and Top it
            // forms the vertical triple that every branch below builds on.
            if (downdata != null)
            {
                HexaObject downHexa = CreateManager.Instance.SelectBlockData(downdata.x, downdata.y);
                // Checks that the Down block exists, is removable, and has the centre colour. Any
                // failure returns before the diagonal branches.
                if (downHexa != null && downHexa.hexaObjectAttribute.isRemoveAble && colorType == downHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(downHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }


            DataPos csdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos csdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);

            // A failed branch falls through to the next diagonal branch. mainMatchList and
            // resultType stay untouched until one branch passes.
            if (csdata != null && csdata2 != null)
            {
                HexaObject csData1 = CreateManager.Instance.SelectBlockData(csdata.x, csdata.y);
                HexaObject csData2 = CreateManager.Instance.SelectBlockData(csdata2.x, csdata2.y);

                if (csData1 != null && csData1.hexaObjectAttribute.isRemoveAble &&
                    csData2 != null && csData2.hexaObjectAttribute.isRemoveAble &&
                    colorType == csData1.hexaObjectAttribute.colorType && colorType == csData2.hexaObjectAttribute.colorType)
                {
                    matched.Add(csData1);
                    matched.Add(csData2);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    // The first passing diagonal branch sets allMatched and the TNT result at the
                    // centre's x and y.
                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

            // Next branch: positions taken from the centre's LeftDown direction, tried only after
            // the LeftTop branch did not pass.
            DataPos leftTopData1 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos leftTopData2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);

            if (leftTopData1 != null && leftTopData2 != null)
            {
                HexaObject leftTopHexa = CreateManager.Instance.SelectBlockData(leftTopData1.x, leftTopData1.y);
                HexaObject leftTopHexa2 = CreateManager.Instance.SelectBlockData(leftTopData2.x, leftTopData2.y);

                if (leftTopHexa != null && leftTopHexa.hexaObjectAttribute.isRemoveAble &&
                    leftTopHexa2 != null && leftTopHexa2.hexaObjectAttribute.isRemoveAble &&
                    colorType == leftTopHexa.hexaObjectAttribute.colorType && colorType == leftTopHexa2.hexaObjectAttribute.colorType)
                {
                    matched.Add(leftTopHexa);
                    matched.Add(leftTopHexa2);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }

            }

            // Third branch: positions taken from the centre's RightTop direction.
            DataPos tntTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            DataPos tntDownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);

            if (tntTopData != null && tntDownData != null)
            {
                HexaObject tntTopHexa = CreateManager.Instance.SelectBlockData(tntTopData.x, tntTopData.y);
                HexaObject tntDownHexa = CreateManager.Instance.SelectBlockData(tntDownData.x, tntDownData.y);

                if (tntTopHexa != null && tntTopHexa.hexaObjectAttribute.isRemoveAble &&
                    tntDownHexa != null && tntDownHexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == tntTopHexa.hexaObjectAttribute.colorType && colorType == tntDownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(tntTopHexa);
                    matched.Add(tntDownHexa);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

            // Fourth and last branch: RightDown. If it fails too, the method returns with no
            // result and no change to mainMatchList.
            DataPos rightdownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            DataPos rightdownData2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);

            if (rightdownData != null && rightdownData2 != null)
            {
                HexaObject rightdownHexa = CreateManager.Instance.SelectBlockData(rightdownData.x, rightdownData.y);
                HexaObject rightdownHexa2 = CreateManager.Instance.SelectBlockData(rightdownData2.x, rightdownData2.y);

                if (rightdownHexa != null && rightdownHexa.hexaObjectAttribute.isRemoveAble &&
                    rightdownHexa2 != null && rightdownHexa2.hexaObjectAttribute.isRemoveAble &&
                    colorType == rightdownHexa.hexaObjectAttribute.colorType && colorType == rightdownHexa2.hexaObjectAttribute.colorType)
                {
                    matched.Add(rightdownHexa);
                    matched.Add(rightdownHexa2);

                    // Copies the passing shape into mainMatchList, using Contains so blocks
                    // already matched by other checks are not added twice.
                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

        }
    }

    //TNT 3
    private void CheckMatchTType_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Tests a TNT whose fixed part is the centre with its LeftTop and RightDown neighbours. It
        // then tries pair branches in the order RightTop, Top/Topx2, Down/Downx2 and LeftDown, and
        // the first one to pass produces the TNT.
        if (resultType != null)
            return;

        // Only passing branches add their pair, and each passing branch returns at once. A success
        // therefore always leaves five entries here.
        List<HexaObject> matched = new List<HexaObject>();

        //중앙색
        HexaObject centerHexa = CreateManager.Instance.SelectBlockData(data.x, data.y);

        // An empty centre cell yields no result.
        if (centerHexa != null)
        {
            HexaObjectDefine.ColorType colorType = centerHexa.hexaObjectAttribute.colorType;

            // The shape is not checked for centres with no colour or the Colorless type.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.Colorless)
            {
                return;
            }

            // The centre is added without an isRemoveAble test. Only its colour matters.
            matched.Add(centerHexa);

            // Here rightdownData holds the LeftTop neighbour. It is mandatory for every branch.
            DataPos rightdownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            if (rightdownData != null)
            {
                HexaObject rightdownHexa = CreateManager.Instance.SelectBlockData(rightdownData.x, rightdownData.y);
                if (rightdownHexa != null && rightdownHexa.hexaObjectAttribute.isRemoveAble && colorType == rightdownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(rightdownHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }

            // Here leftTopData holds the RightDown neighbour, the second mandatory cell.
            DataPos leftTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            if (leftTopData != null)
            {
                HexaObject leftTopHexa = CreateManager.Instance.SelectBlockData(leftTopData.x, leftTopData.y);
                if (leftTopHexa != null && leftTopHexa.hexaObjectAttribute.isRemoveAble && colorType == leftTopHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(leftTopHexa);
                }
                else
                {
                    matched = null;
                    return;
                }
            }
            else
            {
                matched = null;
                return;
            }
            // The first pair branch reads positions from the RightTop direction. If it fails, the
            // vertical branches are tried next.
            DataPos tntTopData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            DataPos tntDownData = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);

            if (tntTopData != null && tntDownData != null)
            {
                HexaObject tntTopHexa = CreateManager.Instance.SelectBlockData(tntTopData.x, tntTopData.y);
                HexaObject tntDownHexa = CreateManager.Instance.SelectBlockData(tntDownData.x, tntDownData.y);

                if (tntTopHexa != null && tntTopHexa.hexaObjectAttribute.isRemoveAble &&
                    tntDownHexa != null && tntDownHexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == tntTopHexa.hexaObjectAttribute.colorType && colorType == tntDownHexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(tntTopHexa);
                    matched.Add(tntDownHexa);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }


            // Second branch: the Top and Topx2 cells above the centre. Both must exist and match.
            DataPos bottomdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            DataPos bottomdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);

            if (bottomdata != null && bottomdata2 != null)
            {
                HexaObject bottomHexa = CreateManager.Instance.SelectBlockData(bottomdata.x, bottomdata.y);
                HexaObject bottom2Hexa = CreateManager.Instance.SelectBlockData(bottomdata2.x, bottomdata2.y);

                // The pair passes only if both blocks are removable and share the centre colour.
                if (bottomHexa != null && bottomHexa.hexaObjectAttribute.isRemoveAble &&
                    bottom2Hexa != null && bottom2Hexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == bottomHexa.hexaObjectAttribute.colorType && colorType == bottom2Hexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(bottomHexa);
                    matched.Add(bottom2Hexa);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

            // Third branch: the Down and Downx2 cells below the centre.
            DataPos downdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            DataPos downdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

            if (downdata != null && downdata2 != null)
            {
                HexaObject downHexa = CreateManager.Instance.SelectBlockData(downdata.x, downdata.y);
                HexaObject down2Hexa = CreateManager.Instance.SelectBlockData(downdata2.x, downdata2.y);

                // Same acceptance test: both downward blocks must be non-null, removable, and of
                // the centre colour.
                if (downHexa != null && downHexa.hexaObjectAttribute.isRemoveAble &&
                    down2Hexa != null && down2Hexa.hexaObjectAttribute.isRemoveAble &&
                    colorType == downHexa.hexaObjectAttribute.colorType && colorType == down2Hexa.hexaObjectAttribute.colorType)
                {
                    matched.Add(downHexa);
                    matched.Add(down2Hexa);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }

            // The final branch reads positions from the LeftDown direction. If it fails, the
            // method ends with resultType still null.
            DataPos csdata = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos csdata2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);

            if (csdata != null && csdata2 != null)
            {
                HexaObject csData1 = CreateManager.Instance.SelectBlockData(csdata.x, csdata.y);
                HexaObject csData2 = CreateManager.Instance.SelectBlockData(csdata2.x, csdata2.y);

                if (csData1 != null && csData1.hexaObjectAttribute.isRemoveAble &&
                    csData2 != null && csData2.hexaObjectAttribute.isRemoveAble &&
                    colorType == csData1.hexaObjectAttribute.colorType && colorType == csData2.hexaObjectAttribute.colorType)
                {
                    matched.Add(csData1);
                    matched.Add(csData2);

                    for (int i = 0; i < matched.Count; i++)
                    {
                        if (!mainMatchList.Contains(matched[i]))
                            mainMatchList.Add(matched[i]);
                    }

                    // Raises allMatched and stores the TNT at the centre's coordinates, with the
                    // centre colour and all five entries as sourceBlocks.
                    allMatched = true;
                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(matched);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = colorType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;

                    return;
                }
            }
        }
    }
    /// <summary>
    /// Runs a fixed sequence of V-shape checks for one cell, passing the same mainMatchList and
    /// resultType by reference to each. Whatever one check writes to resultType or mainMatchList is
    /// therefore visible to every later call in the sequence.
    /// </summary>
    public void CheckMatchVType_re(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Skips the whole chain when a result was already found before this call.
        if (resultType != null)
            return;

        // The calls run in this fixed order: VType_1 to VType_6 first, then VType_1_1 to
        // VType_1_5. A shape seen by an earlier call therefore gets the first chance to set
        // resultType.
        CheckMatchVType_1(ref mainMatchList, data, ref resultType);
        CheckMatchVType_2(ref mainMatchList, data, ref resultType);
        CheckMatchVType_3(ref mainMatchList, data, ref resultType);
        CheckMatchVType_4(ref mainMatchList, data, ref resultType);
        CheckMatchVType_5(ref mainMatchList, data, ref resultType);
        CheckMatchVType_6(ref mainMatchList, data, ref resultType);
        // The second group of checks runs after the first six and receives their result, if any,
        // through the shared ref argument.
        CheckMatchVType_1_1(ref mainMatchList, data, ref resultType);
        CheckMatchVType_1_2(ref mainMatchList, data, ref resultType);
        CheckMatchVType_1_3(ref mainMatchList, data, ref resultType);
        CheckMatchVType_1_4(ref mainMatchList, data, ref resultType);
        CheckMatchVType_1_5(ref mainMatchList, data, ref resultType);
    }
}
