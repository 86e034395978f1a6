/*
 * Tests whether a fixed four-cell shape of same-colored blocks on the hex board is anchored at a
 * given cell and, if so, records it as a Boomerang special match. Every method reads blocks
 * through CreateManager.Instance.SelectBlockData and neighbor positions through
 * ObjectUtils.Instance.GetPositionType, so the board itself lives outside this class. The 2x2
 * variants step to one neighbor of the origin and then to two neighbors of that block, while the
 * 3x1 variants take three neighbors of the origin directly. Each method writes into the caller's
 * mainMatchList and resultType by ref and sets the shared allMatched field. Each does nothing once
 * resultType is non-null, so when several run in a row only the first shape found is kept.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class MatchManager : Singleton<MatchManager>
{
    #region 2x2
    /// <summary>
    /// Shape: the origin, its RightDown neighbor, and that neighbor's Down and LeftDown cells. The
    /// origin is checked only for a non-None color, while each of the other three must also be
    /// removable.
    /// </summary>
    private void CheckMatchTwoByTwo_2_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // A result that is already set means an earlier check claimed a shape; returning keeps
        // that first result and leaves mainMatchList untouched.
        if (resultType != null)
            return;

        // Candidate cells collect here first and reach mainMatchList only if all four pass.
        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        // When the origin cell has no block, the walk is skipped and matchList stays empty, so the
        // Count test below fails and nothing is recorded.
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            // A None color cannot match anything, so the method ends with no result; setting the
            // local list to null only drops it.
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            // A null position is treated as having no neighbor in that direction, and that rejects
            // the shape.
            var rightDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            if (rightDown != null)
            {
                var rightDownObject = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                // Each candidate must exist, be removable and share the origin's color; the &&
                // order checks for null before any attribute is read.
                if (rightDownObject != null && rightDownObject.hexaObjectAttribute.isRemoveAble && colorType == rightDownObject.hexaObjectAttribute.colorType)
                {
                    matchList.Add(rightDownObject);

                    // The next two cells are found from the coordinates stored on the matched
                    // block, not from the origin.
                    var down = ObjectUtils.Instance.GetPositionType(rightDownObject.hexaObjectAttribute.x, rightDownObject.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
                    var leftDown = ObjectUtils.Instance.GetPositionType(rightDownObject.hexaObjectAttribute.x, rightDownObject.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
                    // Both positions must exist before either block is looked up; if either is
                    // missing, the shape is rejected.
                    if (down != null && leftDown != null)
                    {
                        var downObject = CreateManager.Instance.SelectBlockData(down.x, down.y);
                        var leftDownObject = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                        // Both cells must pass together; if either one fails, the whole shape is
                        // rejected and nothing already collected is kept.
                        if (
                            downObject != null && downObject.hexaObjectAttribute.isRemoveAble && colorType == downObject.hexaObjectAttribute.colorType &&
                            leftDownObject != null && leftDownObject.hexaObjectAttribute.isRemoveAble && colorType == leftDownObject.hexaObjectAttribute.colorType
                            )
                        {
                            matchList.Add(downObject);
                            matchList.Add(leftDownObject);
                        }
                        else
                        {
                            matchList = null;
                            return;
                        }
                    }
                    else
                    {
                        matchList = null;
                        return;
                    }
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // Only a full walk reaches four entries (the origin plus three neighbors), so this is the
        // success test. For example, with a Red origin, a Red RightDown and a Blue Down cell, the
        // method has already returned inside the walk and never gets here.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                // Contains skips blocks that are already listed, for example by an overlapping
                // shape, so a shared block appears once; each lookup scans the whole list.
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }


            // allMatched is class-wide state that is set here and never cleared by these methods.
            allMatched = true;

            // The result is anchored at the origin cell and carries the origin's color.
            resultType = new Data_SpecialMatch();
            // sourceBlocks is a fresh list, so later edits to matchList or mainMatchList do not
            // change it, though the block objects themselves are shared.
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            // Every check in this file reports Boomerang, so the shape decides only whether a
            // special match forms, not which kind.
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }

    /// <summary>
    /// Left-hand mirror of the RightDown check: the origin, its LeftDown neighbor, and that
    /// neighbor's Down and RightDown cells. The guards, rejections and result are the same.
    /// </summary>
    private void CheckMatchTwoByTwo_2_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            // The first step goes LeftDown; a missing position ends the check with no result.
            var leftDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            if (leftDown != null)
            {
                var leftDownObject = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                if (leftDownObject != null && leftDownObject.hexaObjectAttribute.isRemoveAble && colorType == leftDownObject.hexaObjectAttribute.colorType)
                {
                    matchList.Add(leftDownObject);

                    // The Down and RightDown cells are taken from the LeftDown block's stored
                    // coordinates, so the square closes back under the origin.
                    var down = ObjectUtils.Instance.GetPositionType(leftDownObject.hexaObjectAttribute.x, leftDownObject.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
                    var rightDown = ObjectUtils.Instance.GetPositionType(leftDownObject.hexaObjectAttribute.x, leftDownObject.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
                    if (down != null && rightDown != null)
                    {
                        var downObject = CreateManager.Instance.SelectBlockData(down.x, down.y);
                        var rightDownObject = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                        // Both lower cells have to be removable and share the origin's color, or
                        // the shape is rejected.
                        if (
                            downObject != null && downObject.hexaObjectAttribute.isRemoveAble && colorType == downObject.hexaObjectAttribute.colorType &&
                            rightDownObject != null && rightDownObject.hexaObjectAttribute.isRemoveAble && colorType == rightDownObject.hexaObjectAttribute.colorType
                            )
                        {
                            matchList.Add(downObject);
                            matchList.Add(rightDownObject);
                        }
                        else
                        {
                            matchList = null;
                            return;
                        }
                    }
                    else
                    {
                        matchList = null;
                        return;
                    }
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // Reaching four entries means the origin and all three neighbors matched.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                // Blocks already present from another shape are not added twice.
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }


            allMatched = true;

            // The result is recorded at the origin even though the other three cells lie below and
            // to the left of it.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }

    /// <summary>
    /// Upward mirror of the RightDown check: the origin, its RightTop neighbor, and that neighbor's
    /// Top and LeftTop cells.
    /// </summary>
    private void CheckMatchTwoByTwo_2_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            // A missing RightTop position rejects the shape before any block beyond the origin is
            // read.
            var rightTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            if (rightTop != null)
            {
                var rightTopObject = CreateManager.Instance.SelectBlockData(rightTop.x, rightTop.y);
                if (rightTopObject != null && rightTopObject.hexaObjectAttribute.isRemoveAble && colorType == rightTopObject.hexaObjectAttribute.colorType)
                {
                    matchList.Add(rightTopObject);

                    // The Top and LeftTop cells are located from the RightTop block, so the four
                    // cells close over the origin.
                    var top = ObjectUtils.Instance.GetPositionType(rightTopObject.hexaObjectAttribute.x, rightTopObject.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
                    var leftTop = ObjectUtils.Instance.GetPositionType(rightTopObject.hexaObjectAttribute.x, rightTopObject.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
                    if (top != null && leftTop != null)
                    {
                        var topObject = CreateManager.Instance.SelectBlockData(top.x, top.y);
                        var leftTopObject = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                        // Both upper cells need a removable block of the origin's color; a single
                        // failure discards the whole shape.
                        if (
                            topObject != null && topObject.hexaObjectAttribute.isRemoveAble && colorType == topObject.hexaObjectAttribute.colorType &&
                            leftTopObject != null && leftTopObject.hexaObjectAttribute.isRemoveAble && colorType == leftTopObject.hexaObjectAttribute.colorType
                            )
                        {
                            matchList.Add(topObject);
                            matchList.Add(leftTopObject);
                        }
                        else
                        {
                            matchList = null;
                            return;
                        }
                    }
                    else
                    {
                        matchList = null;
                        return;
                    }
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // On success the list holds exactly the origin, RightTop, Top and LeftTop blocks, in that
        // order.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            allMatched = true;

            // The first check that succeeds sets resultType, which makes every later check in this
            // group return at its first line.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }

    /// <summary>
    /// The origin, its LeftTop neighbor, and that neighbor's RightTop and Top cells; this is the
    /// upward-left mirror of the LeftDown check.
    /// </summary>
    private void CheckMatchTwoByTwo_2_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            // The walk starts from the LeftTop position of the origin.
            var leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            if (leftTop != null)
            {
                var leftTopObject = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                if (leftTopObject != null && leftTopObject.hexaObjectAttribute.isRemoveAble && colorType == leftTopObject.hexaObjectAttribute.colorType)
                {
                    matchList.Add(leftTopObject);

                    // Here RightTop is looked up before Top, so on success the order in
                    // sourceBlocks is origin, LeftTop, RightTop, Top.
                    var rightTop = ObjectUtils.Instance.GetPositionType(leftTopObject.hexaObjectAttribute.x, leftTopObject.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
                    var top = ObjectUtils.Instance.GetPositionType(leftTopObject.hexaObjectAttribute.x, leftTopObject.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
                    if (rightTop != null && top != null)
                    {
                        var rightTopObject = CreateManager.Instance.SelectBlockData(rightTop.x, rightTop.y);
                        var topObject = CreateManager.Instance.SelectBlockData(top.x, top.y);
                        // If either upper cell is empty, not removable or of another color, the
                        // method returns with nothing recorded.
                        if (
                            rightTopObject != null && rightTopObject.hexaObjectAttribute.isRemoveAble && colorType == rightTopObject.hexaObjectAttribute.colorType &&
                            topObject != null && topObject.hexaObjectAttribute.isRemoveAble && colorType == topObject.hexaObjectAttribute.colorType
                            )
                        {
                            matchList.Add(rightTopObject);
                            matchList.Add(topObject);
                        }
                        else
                        {
                            matchList = null;
                            return;
                        }
                    }
                    else
                    {
                        matchList = null;
                        return;
                    }
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // Four entries mean a complete shape; an empty origin cell leaves zero entries and ends
        // here.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            // allMatched is set only on success, never on a failed check.
            allMatched = true;

            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }
    #endregion

    #region 3x1
    /// <summary>
    /// Three-in-one-step shape: the origin plus its own Top, LeftTop and LeftDown neighbors, all
    /// found from the origin rather than by chaining.
    /// </summary>
    private void CheckMatchTwoByTwo_3_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            // All three neighbor positions are fetched together, so a cell on the board edge that
            // lacks any of them cannot form this shape.
            var top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            var leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            var leftDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            // Every position must exist before any block is looked up.
            if (top != null && leftTop != null && leftDown != null)
            {
                var topObject = CreateManager.Instance.SelectBlockData(top.x, top.y);
                var leftTopObject = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                var leftDownObject = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                // The three neighbors are tested in one expression; the origin's own removability
                // is not part of it.
                if (
                    topObject != null && topObject.hexaObjectAttribute.isRemoveAble && colorType == topObject.hexaObjectAttribute.colorType &&
                    leftTopObject != null && leftTopObject.hexaObjectAttribute.isRemoveAble && colorType == leftTopObject.hexaObjectAttribute.colorType &&
                    leftDownObject != null && leftDownObject.hexaObjectAttribute.isRemoveAble && colorType == leftDownObject.hexaObjectAttribute.colorType
                    )
                {
                    matchList.Add(topObject);
                    matchList.Add(leftTopObject);
                    matchList.Add(leftDownObject);
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // Only the origin plus three passing neighbors gives four entries.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                // A block already claimed by another shape is kept once in mainMatchList.
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            allMatched = true;

            // The result is anchored at the origin cell, which sits at the right edge of this
            // shape.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }

    /// <summary>
    /// The origin plus its own Top, RightTop and RightDown neighbors; this mirrors the Top, LeftTop
    /// and LeftDown check to the right.
    /// </summary>
    private void CheckMatchTwoByTwo_3_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            var top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            var rightTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            var rightDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            // If any of the three positions is missing, the check fails with no result.
            if (top != null && rightTop != null && rightDown != null)
            {
                var topObject = CreateManager.Instance.SelectBlockData(top.x, top.y);
                var rightTopObject = CreateManager.Instance.SelectBlockData(rightTop.x, rightTop.y);
                var rightDownObject = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                // All three blocks must be removable and match the origin's color.
                if (
                    topObject != null && topObject.hexaObjectAttribute.isRemoveAble && colorType == topObject.hexaObjectAttribute.colorType &&
                    rightTopObject != null && rightTopObject.hexaObjectAttribute.isRemoveAble && colorType == rightTopObject.hexaObjectAttribute.colorType &&
                    rightDownObject != null && rightDownObject.hexaObjectAttribute.isRemoveAble && colorType == rightDownObject.hexaObjectAttribute.colorType
                    )
                {
                    matchList.Add(topObject);
                    matchList.Add(rightTopObject);
                    matchList.Add(rightDownObject);
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // Success requires all four blocks to be collected.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            allMatched = true;

            // The same Boomerang result is built, anchored at the origin.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }

    /// <summary>
    /// The origin plus its own Down, LeftDown and LeftTop neighbors; this is the downward
    /// counterpart of the Top, LeftTop and LeftDown check.
    /// </summary>
    private void CheckMatchTwoByTwo_3_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            var down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            var leftDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            var leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            // All three positions must exist; a missing Down position alone is enough to reject.
            if (down != null && leftDown != null && leftTop != null)
            {
                var downObject = CreateManager.Instance.SelectBlockData(down.x, down.y);
                var leftDownObject = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                var leftTopObject = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                // Any empty, unremovable or differently colored neighbor rejects the whole shape.
                if (
                    downObject != null && downObject.hexaObjectAttribute.isRemoveAble && colorType == downObject.hexaObjectAttribute.colorType &&
                    leftDownObject != null && leftDownObject.hexaObjectAttribute.isRemoveAble && colorType == leftDownObject.hexaObjectAttribute.colorType &&
                    leftTopObject != null && leftTopObject.hexaObjectAttribute.isRemoveAble && colorType == leftTopObject.hexaObjectAttribute.colorType
                    )
                {
                    matchList.Add(downObject);
                    matchList.Add(leftDownObject);
                    matchList.Add(leftTopObject);
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // Four entries mean the origin and its three listed neighbors all matched.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            allMatched = true;

            // The result carries the origin's position and color, plus its own copy of the four
            // blocks.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }

    /// <summary>
    /// The origin plus its own Down, RightDown and RightTop neighbors; this is the right-hand
    /// mirror of the previous check.
    /// </summary>
    private void CheckMatchTwoByTwo_3_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject selectedObject = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (selectedObject != null)
        {
            colorType = selectedObject.hexaObjectAttribute.colorType;
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(selectedObject);
            var down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            var rightDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            var rightTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            // As in the other 3x1 checks, all three positions are required before any block is
            // read.
            if (down != null && rightDown != null && rightTop != null)
            {
                var downObject = CreateManager.Instance.SelectBlockData(down.x, down.y);
                var rightDownObject = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                var rightTopObject = CreateManager.Instance.SelectBlockData(rightTop.x, rightTop.y);
                // Each neighbor must hold a removable block whose color equals the origin's.
                if (
                    downObject != null && downObject.hexaObjectAttribute.isRemoveAble && colorType == downObject.hexaObjectAttribute.colorType &&
                    rightDownObject != null && rightDownObject.hexaObjectAttribute.isRemoveAble && colorType == rightDownObject.hexaObjectAttribute.colorType &&
                    rightTopObject != null && rightTopObject.hexaObjectAttribute.isRemoveAble && colorType == rightTopObject.hexaObjectAttribute.colorType
                    )
                {
                    matchList.Add(downObject);
                    matchList.Add(rightDownObject);
                    matchList.Add(rightTopObject);
                }
                else
                {
                    matchList = null;
                    return;
                }
            }
            else
            {
                matchList = null;
                return;
            }
        }

        // When the list holds four blocks, the shape is complete and merged into mainMatchList.
        if (matchList.Count >= 4)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            allMatched = true;

            // Once this result is set, any later check in the same pass returns at its guard.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
        }
    }
    #endregion
}
