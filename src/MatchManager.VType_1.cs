/*
 * Detects four five-block TNT shapes around one board cell and, when one is found, records it as a
 * special match. Each check reads the block at the given DataPos through
 * CreateManager.Instance.SelectBlockData, walks neighbour positions with
 * ObjectUtils.Instance.GetPositionType, and requires every visited block to share the origin
 * block's colour. A check first confirms three blocks: the origin and two first-ring neighbours.
 * It then tries up to four two-block arms, all measured from one of those neighbours, in a fixed
 * order. On success it merges the five blocks into the caller's match list without duplicates,
 * sets the shared allMatched flag and fills resultType; since each check returns at once when
 * resultType is already set, calling them in sequence keeps only the first shape found.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Data;

public partial class MatchManager : Singleton<MatchManager>
{
    #region SPECIAL MATCH
    /// <summary>
    /// Looks for a TNT shape built from the origin, its LeftDown and RightTop neighbours, and two
    /// more blocks reached from the RightTop neighbour along one of four arms: RightDown twice,
    /// Down then Downx2, LeftTop twice, or Top then Topx2. Arms are tried in that order and the
    /// first full match is kept. When no arm matches, resultType and mainMatchList are left exactly
    /// as they came in.
    /// </summary>
    private void CheckMatchVType_1_5(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Another check earlier in the chain already produced a special match; returning keeps
        // that result and stops this method from adding a second set of blocks to mainMatchList.
        if (resultType != null)
        {
            return;
        }
        // /⚀\
        // \⚁/
        // /⚂\
        // \⚃/
        List<HexaObject> matchList = new List<HexaObject>();
        // The origin block fixes the colour every other block in the shape must match; with no
        // block at the origin there is nothing to compare against and the method ends with
        // resultType still null.
        HexaObject block = CreateManager.Instance.SelectBlockData(data.x, data.y);
        // Starts as None so that, if the origin is empty, the colour never holds a value taken
        // from a real block.
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (block != null)
        {
            colorType = block.hexaObjectAttribute.colorType;
            // Blocks coloured None or M_1 never start this shape, so the method returns before any
            // neighbour lookup is made.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.M_1)
            {
                return;
            }
            // matchList is local and is only copied out once all five blocks are confirmed; its
            // order is origin, the two first-ring blocks, then the two arm blocks.
            matchList.Add(block);
            // GetPositionType can return null for a direction, and both positions are null-tested
            // before any block lookup; right1 is kept because all four arms start from it.
            var center = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.LeftDown);
            var right1 = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.RightTop);
            // Both first-ring positions must exist; if either is null the else branch below ends
            // the check.
            if (center != null && right1 != null)
            {
                var leftDownBlock = CreateManager.Instance.SelectBlockData(center.x, center.y);
                var rightTopBlock = CreateManager.Instance.SelectBlockData(right1.x, right1.y);
                // Both first-ring blocks must exist, be removable and share the origin colour; if
                // either fails the method falls through to the end with no result, and nothing
                // outside matchList has changed.
                if (leftDownBlock != null
                    && leftDownBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == leftDownBlock.hexaObjectAttribute.colorType
                    && rightTopBlock != null
                    && rightTopBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == rightTopBlock.hexaObjectAttribute.colorType)
                {
                    // These two are added before any arm is tested, so every arm below that
                    // succeeds finishes with exactly five entries in matchList.
                    matchList.Add(leftDownBlock);
                    matchList.Add(rightTopBlock);
                    // First step of the RightDown arm, measured from right1 rather than from the
                    // origin.
                    var right2 = ObjectUtils.Instance.GetPositionType(right1.x,
                        right1.y, ObjectUtils.PositionType.RightDown);
                    // The second RightDown step is chained from right2, and the ternary skips it
                    // when right2 is null so GetPositionType is never called with a null position.
                    var right3 = right2 != null ? ObjectUtils.Instance.GetPositionType(right2.x,
                        right2.y, ObjectUtils.PositionType.RightDown) : null;
                    if (right2 != null && right3 != null)
                    {
                        var rightDownBlock = CreateManager.Instance.SelectBlockData(right2.x, right2.y);
                        var rightDownBlock2 = CreateManager.Instance.SelectBlockData(right3.x, right3.y);
                        // The whole arm is all-or-nothing: both blocks must be present, removable
                        // and of the origin colour before either is added to matchList.
                        if (rightDownBlock != null
                            && rightDownBlock.hexaObjectAttribute.isRemoveAble
                            && colorType == rightDownBlock.hexaObjectAttribute.colorType
                            && rightDownBlock2 != null
                            && rightDownBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == rightDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightDownBlock);
                            matchList.Add(rightDownBlock2);
                            // Merges into the caller's list with a Contains test so a block
                            // already matched by another rule is not listed twice; for example, if
                            // mainMatchList already holds the origin and its LeftDown block, only
                            // the other three are appended, while sourceBlocks below still
                            // receives all five.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            // allMatched is shared with the rest of MatchManager; this check only
                            // sets it to true on success and does not clear it when no shape is
                            // found.
                            allMatched = true;
                            // Writing a new Data_SpecialMatch to the ref parameter is what makes
                            // later checks in the chain return early through their null guard.
                            resultType = new Data_SpecialMatch();
                            // sourceBlocks gets a list of its own filled from matchList, so later
                            // additions to mainMatchList do not change it.
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            // The special block is placed at the origin cell, whichever arm
                            // completed the shape.
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            // The TNT keeps the origin colour, which every block in the shape was
                            // required to share.
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            // Returning here means the remaining arms are never examined, even if
                            // one of them would also match.
                            return;
                        }
                    }
                    // Down and Downx2 are both taken directly from right1, so unlike the diagonal
                    // arms the second position does not depend on the first.
                    var down1 = ObjectUtils.Instance.GetPositionType(right1.x,
                        right1.y, ObjectUtils.PositionType.Down);
                    var down2 = ObjectUtils.Instance.GetPositionType(right1.x,
                        right1.y, ObjectUtils.PositionType.Downx2);
                    // Reached only when the RightDown arm was missing or failed; matchList still
                    // holds just the first three blocks because arm blocks are added only after a
                    // full check.
                    if (down1 != null && down2 != null)
                    {
                        var downBlock1 = CreateManager.Instance.SelectBlockData(down1.x, down1.y);
                        var downBlock2 = CreateManager.Instance.SelectBlockData(down2.x, down2.y);
                        // Same all-or-nothing test as the first arm, applied to the Down and
                        // Downx2 cells below right1.
                        if (downBlock1 != null
                            && downBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == downBlock1.hexaObjectAttribute.colorType
                            && downBlock2 != null
                            && downBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == downBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(downBlock1);
                            matchList.Add(downBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Third arm: two chained LeftTop steps from right1, using the same
                    // null-guarded chaining as the RightDown arm.
                    var left1 = ObjectUtils.Instance.GetPositionType(right1.x,
                        right1.y, ObjectUtils.PositionType.LeftTop);
                    var left2 = left1 != null ? ObjectUtils.Instance.GetPositionType(left1.x,
                        left1.y, ObjectUtils.PositionType.LeftTop) : null;
                    // The ternary above leaves left2 null whenever left1 is null, so this single
                    // test covers both cases.
                    if (left1 != null && left2 != null)
                    {
                        var leftBlock1 = CreateManager.Instance.SelectBlockData(left1.x, left1.y);
                        var leftBlock2 = CreateManager.Instance.SelectBlockData(left2.x, left2.y);
                        if (leftBlock1 != null
                            && leftBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == leftBlock1.hexaObjectAttribute.colorType
                            && leftBlock2 != null
                            && leftBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == leftBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(leftBlock1);
                            matchList.Add(leftBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Last arm tried: Top and Topx2 taken directly from right1.
                    var up1 = ObjectUtils.Instance.GetPositionType(right1.x,
                        right1.y, ObjectUtils.PositionType.Top);
                    var up2 = ObjectUtils.Instance.GetPositionType(right1.x,
                        right1.y, ObjectUtils.PositionType.Topx2);
                    // If this arm also fails the method returns with resultType still null, even
                    // though the three-block line was found.
                    if (up1 != null && up2 != null)
                    {
                        var upBlock1 = CreateManager.Instance.SelectBlockData(up1.x, up1.y);
                        var upBlock2 = CreateManager.Instance.SelectBlockData(up2.x, up2.y);
                        if (upBlock1 != null
                            && upBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == upBlock1.hexaObjectAttribute.colorType
                            && upBlock2 != null
                            && upBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == upBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(upBlock1);
                            matchList.Add(upBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when GetPositionType returns null for LeftDown or RightTop of the
                // origin; clearing the local list has no effect on the caller, and resultType
                // stays null.
                matchList = null;
                return;
            }
        }

    }

    /// <summary>
    /// Looks for a TNT shape made of the origin with its Top and Down neighbours, plus a two-block
    /// arm leaving the Down neighbour diagonally: RightDown, RightTop, LeftDown or LeftTop, each
    /// taken twice in a chain. The first arm whose two blocks are present, removable and of the
    /// origin colour wins; later arms are then not examined.
    /// </summary>
    private void CheckMatchVType_1_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Returns at once if an earlier check in the chain has already filled resultType, so only
        // one special match is produced per call sequence.
        if (resultType != null)
        {
            return;
        }
        // \⚀/
        // ⚁⚂
        // /⚃\
        List<HexaObject> matchList = new List<HexaObject>();
        // The origin block supplies the colour; an empty origin means no shape, and the method
        // ends with resultType still null.
        HexaObject block = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (block != null)
        {
            colorType = block.hexaObjectAttribute.colorType;
            // None and M_1 origins are rejected before any neighbour is read.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.M_1)
            {
                return;
            }
            // The origin is always the first entry, so a completed shape lists it first in
            // sourceBlocks.
            matchList.Add(block);
            // Top and Down are the first-ring neighbours here; down1 is kept because every arm
            // below is measured from it rather than from the origin.
            var top = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.Top);
            var down1 = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.Down);
            // A null Top or Down position ends the check through the else branch without touching
            // mainMatchList.
            if (top != null && down1 != null)
            {
                var topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
                var downBlock = CreateManager.Instance.SelectBlockData(down1.x, down1.y);
                // Both vertical neighbours must be present, removable and of the origin colour; a
                // failure here falls through to the end of the method with no result.
                if (topBlock != null
                    && topBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == topBlock.hexaObjectAttribute.colorType
                    && downBlock != null
                    && downBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == downBlock.hexaObjectAttribute.colorType)
                {
                    matchList.Add(topBlock);
                    matchList.Add(downBlock);
                    // First arm: two RightDown steps from down1, the second chained from the
                    // first.
                    var rightDown1 = ObjectUtils.Instance.GetPositionType(down1.x,
                        down1.y, ObjectUtils.PositionType.RightDown);
                    // The ternary prevents a lookup from a null first step, so rightDown2 is null
                    // whenever rightDown1 is.
                    var rightDown2 = rightDown1 != null ? ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.RightDown) : null;
                    if (rightDown1 != null && rightDown2 != null)
                    {
                        var rightDownBlock1 = CreateManager.Instance.SelectBlockData(rightDown1.x, rightDown1.y);
                        var rightDownBlock2 = CreateManager.Instance.SelectBlockData(rightDown2.x, rightDown2.y);
                        // Both arm blocks must pass every test before either is added, which keeps
                        // matchList at three entries for the next arm if this one fails.
                        if (rightDownBlock1 != null
                            && rightDownBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == rightDownBlock1.hexaObjectAttribute.colorType
                            && rightDownBlock2 != null
                            && rightDownBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == rightDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightDownBlock1);
                            matchList.Add(rightDownBlock2);
                            // matchList holds exactly five entries here: origin, top, down and the
                            // two RightDown blocks; with an empty mainMatchList all five are
                            // appended, giving it a count of 5.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            // Shared flag set only on success; a failed check leaves it as it was.
                            allMatched = true;
                            // Filling the ref parameter publishes the result and makes later
                            // checks in the chain skip themselves.
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            // The result's source list is a separate list filled from matchList.
                            resultType.sourceBlocks.AddRange(matchList);
                            // The TNT is anchored at the origin cell, not at down1 where the arm
                            // starts.
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            // First matching arm wins; the RightTop, LeftDown and LeftTop arms are
                            // not tried.
                            return;
                        }
                    }
                    // Second arm: two RightTop steps from down1, tried only when the RightDown arm
                    // did not return.
                    var rightTop1 = ObjectUtils.Instance.GetPositionType(down1.x,
                        down1.y, ObjectUtils.PositionType.RightTop);
                    var rightTop2 = rightTop1 != null ? ObjectUtils.Instance.GetPositionType(rightTop1.x,
                        rightTop1.y, ObjectUtils.PositionType.RightTop) : null;
                    if (rightTop1 != null && rightTop2 != null)
                    {
                        var rightTopBlock1 = CreateManager.Instance.SelectBlockData(rightTop1.x, rightTop1.y);
                        var rightTopBlock2 = CreateManager.Instance.SelectBlockData(rightTop2.x, rightTop2.y);
                        // Same all-or-nothing removable-and-colour test as the first arm.
                        if (rightTopBlock1 != null
                            && rightTopBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == rightTopBlock1.hexaObjectAttribute.colorType
                            && rightTopBlock2 != null
                            && rightTopBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == rightTopBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightTopBlock1);
                            matchList.Add(rightTopBlock2);
                            // Duplicate-free merge: blocks already in mainMatchList from another
                            // rule are skipped, while sourceBlocks still records all five.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Third arm: two LeftDown steps from down1, chained and null-guarded like the
                    // other diagonal arms.
                    var leftDown1 = ObjectUtils.Instance.GetPositionType(down1.x,
                        down1.y, ObjectUtils.PositionType.LeftDown);
                    var leftDown2 = leftDown1 != null ? ObjectUtils.Instance.GetPositionType(leftDown1.x,
                        leftDown1.y, ObjectUtils.PositionType.LeftDown) : null;
                    if (leftDown1 != null && leftDown2 != null)
                    {
                        var leftDownBlock1 = CreateManager.Instance.SelectBlockData(leftDown1.x, leftDown1.y);
                        var leftDownBlock2 = CreateManager.Instance.SelectBlockData(leftDown2.x, leftDown2.y);
                        if (leftDownBlock1 != null
                            && leftDownBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == leftDownBlock1.hexaObjectAttribute.colorType
                            && leftDownBlock2 != null
                            && leftDownBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == leftDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(leftDownBlock1);
                            matchList.Add(leftDownBlock2);
                            // As in the other arms, only blocks not already in mainMatchList are
                            // appended.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Last arm: two LeftTop steps from down1; if it fails the method returns with
                    // resultType null.
                    var leftTop1 = ObjectUtils.Instance.GetPositionType(down1.x,
                        down1.y, ObjectUtils.PositionType.LeftTop);
                    var leftTop2 = leftTop1 != null ? ObjectUtils.Instance.GetPositionType(leftTop1.x,
                        leftTop1.y, ObjectUtils.PositionType.LeftTop) : null;
                    if (leftTop1 != null && leftTop2 != null)
                    {
                        var leftTopBlock1 = CreateManager.Instance.SelectBlockData(leftTop1.x, leftTop1.y);
                        var leftTopBlock2 = CreateManager.Instance.SelectBlockData(leftTop2.x, leftTop2.y);
                        if (leftTopBlock1 != null
                            && leftTopBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == leftTopBlock1.hexaObjectAttribute.colorType
                            && leftTopBlock2 != null
                            && leftTopBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == leftTopBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(leftTopBlock1);
                            matchList.Add(leftTopBlock2);
                            // Reaching here means the LeftTop arm completed the shape, so
                            // matchList again has five entries.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when the Top or Down position of the origin is null; resultType stays
                // null and mainMatchList is unchanged.
                matchList = null;
                return;
            }
        }
    }

    /// <summary>
    /// Looks for a TNT shape made of the origin with its LeftTop and RightDown neighbours, plus a
    /// two-block arm leaving the RightDown neighbour: Top then Topx2, RightTop twice, Down then
    /// Downx2, or LeftDown twice, tried in that order. Only the first arm that fully matches is
    /// used.
    /// </summary>
    private void CheckMatchVType_1_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Skips the whole check when an earlier check already produced a special match.
        if (resultType != null)
        {
            return;
        }
        // \⚀/
        // ⚁⚂
        // \⚃/
        List<HexaObject> matchList = new List<HexaObject>();
        // The origin block decides the colour; no block at the origin means no shape.
        HexaObject block = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (block != null)
        {
            colorType = block.hexaObjectAttribute.colorType;
            // Origins coloured None or M_1 are excluded before any neighbour lookup.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.M_1)
            {
                return;
            }
            matchList.Add(block);
            // The first-ring neighbours lie in the LeftTop and RightDown directions; rightDown is
            // kept as the starting point of all four arms.
            var leftTop = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.LeftTop);
            var rightDown = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.RightDown);
            if (leftTop != null && rightDown != null)
            {
                var leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                var rightDownBlock = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                // Both diagonal neighbours must exist, be removable and share the origin colour;
                // otherwise the method ends without a result.
                if (leftTopBlock != null
                    && leftTopBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == leftTopBlock.hexaObjectAttribute.colorType
                    && rightDownBlock != null
                    && rightDownBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == rightDownBlock.hexaObjectAttribute.colorType)
                {
                    matchList.Add(leftTopBlock);
                    matchList.Add(rightDownBlock);
                    // Top and Topx2 are both taken directly from rightDown, so neither depends on
                    // the other being non-null.
                    var top1 = ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.Top);
                    var top2 = ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.Topx2);
                    if (top1 != null && top2 != null)
                    {
                        var topBlock1 = CreateManager.Instance.SelectBlockData(top1.x, top1.y);
                        var topBlock2 = CreateManager.Instance.SelectBlockData(top2.x, top2.y);
                        // Both Top cells must pass the removable and colour tests before either is
                        // added.
                        if (topBlock1 != null
                            && topBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == topBlock1.hexaObjectAttribute.colorType
                            && topBlock2 != null
                            && topBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == topBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(topBlock1);
                            matchList.Add(topBlock2);
                            // Duplicate-free merge into the caller's list; e.g. if the LeftTop and
                            // RightDown blocks were already matched, only the origin and the two
                            // Top blocks are appended.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            // Set only when a full five-block shape is confirmed.
                            allMatched = true;
                            // A non-null resultType is the signal that stops later checks in the
                            // chain.
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            // The TNT is placed at the origin cell whichever arm matched.
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Second arm: two chained RightTop steps from rightDown, tried only after the
                    // Top arm failed or was missing.
                    var rightTop1 = ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.RightTop);
                    // The ternary keeps rightTop2 null when rightTop1 is null, so the following
                    // test covers both.
                    var rightTop2 = rightTop1 != null ? ObjectUtils.Instance.GetPositionType(rightTop1.x,
                        rightTop1.y, ObjectUtils.PositionType.RightTop) : null;
                    if (rightTop1 != null && rightTop2 != null)
                    {
                        var rightTopBlock1 = CreateManager.Instance.SelectBlockData(rightTop1.x, rightTop1.y);
                        var rightTopBlock2 = CreateManager.Instance.SelectBlockData(rightTop2.x, rightTop2.y);
                        if (rightTopBlock1 != null
                            && rightTopBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == rightTopBlock1.hexaObjectAttribute.colorType
                            && rightTopBlock2 != null
                            && rightTopBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == rightTopBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightTopBlock1);
                            matchList.Add(rightTopBlock2);
                            // matchList has five entries here: origin, leftTop, rightDown and the
                            // two RightTop blocks.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Third arm: Down and Downx2 taken directly from rightDown.
                    var down1 = ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.Down);
                    var down2 = ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.Downx2);
                    if (down1 != null && down2 != null)
                    {
                        var downBlock1 = CreateManager.Instance.SelectBlockData(down1.x, down1.y);
                        var downBlock2 = CreateManager.Instance.SelectBlockData(down2.x, down2.y);
                        // Failing this test leaves matchList at three entries so the last arm
                        // starts from the same state.
                        if (downBlock1 != null
                            && downBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == downBlock1.hexaObjectAttribute.colorType
                            && downBlock2 != null
                            && downBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == downBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(downBlock1);
                            matchList.Add(downBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            // Flag and result are set together, and the method returns before any
                            // further arm is tried.
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Last arm: two chained LeftDown steps from rightDown; if it fails resultType
                    // stays null.
                    var leftDown1 = ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.LeftDown);
                    var leftDown2 = leftDown1 != null ? ObjectUtils.Instance.GetPositionType(leftDown1.x,
                        leftDown1.y, ObjectUtils.PositionType.LeftDown) : null;
                    if (leftDown1 != null && leftDown2 != null)
                    {
                        var leftDownBlock1 = CreateManager.Instance.SelectBlockData(leftDown1.x, leftDown1.y);
                        var leftDownBlock2 = CreateManager.Instance.SelectBlockData(leftDown2.x, leftDown2.y);
                        if (leftDownBlock1 != null
                            && leftDownBlock1.hexaObjectAttribute.isRemoveAble
                            && colorType == leftDownBlock1.hexaObjectAttribute.colorType
                            && leftDownBlock2 != null
                            && leftDownBlock2.hexaObjectAttribute.isRemoveAble
                            && colorType == leftDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(leftDownBlock1);
                            matchList.Add(leftDownBlock2);
                            // Only blocks not yet in mainMatchList are appended, so repeated
                            // detection by other rules does not duplicate them.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when the LeftTop or RightDown position of the origin is null; the caller
                // sees resultType unchanged.
                matchList = null;
                return;
            }
        }
    }

    /// <summary>
    /// Looks for a TNT shape made of the origin with its LeftDown and RightDown neighbours, plus a
    /// two-block arm measured from the RightDown neighbour. Four arms are tried in order: one
    /// reading the LeftTop direction, then Top with Topx2, Down with Downx2, and finally RightDown
    /// twice in a chain. The first arm that matches produces a TNT at the origin and ends the
    /// search.
    /// </summary>
    private void CheckMatchVType_1_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // An earlier check in the chain already set resultType, so this one leaves it alone.
        if (resultType != null)
        {
            return;
        }
        // ⚀
        // /⚁\
        // ⚂⚃
        List<HexaObject> matchList = new List<HexaObject>();
        // The origin block's colour is the one every other block must share; an empty origin gives
        // no result.
        HexaObject block = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
        if (block != null)
        {
            colorType = block.hexaObjectAttribute.colorType;
            // None and M_1 origins never start this shape.
            if (colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.M_1)
            {
                return;
            }
            matchList.Add(block);
            // The first-ring neighbours lie in the LeftDown and RightDown directions; rightDown1
            // is kept because every arm starts from it.
            var leftDown = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.LeftDown);
            var rightDown1 = ObjectUtils.Instance.GetPositionType(data.x,
                data.y, ObjectUtils.PositionType.RightDown);
            // A null position for either neighbour sends control to the else branch and ends the
            // check.
            if (leftDown != null && rightDown1 != null)
            {
                var leftDownBlock = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                var rightDownBlock1 = CreateManager.Instance.SelectBlockData(rightDown1.x, rightDown1.y);
                // Both neighbours must be present, removable and of the origin colour; a failure
                // here falls through with no result.
                if (leftDownBlock != null
                    && leftDownBlock.hexaObjectAttribute.isRemoveAble
                    && colorType == leftDownBlock.hexaObjectAttribute.colorType
                    && rightDownBlock1 != null
                    && rightDownBlock1.hexaObjectAttribute.isRemoveAble
                    && colorType == rightDownBlock1.hexaObjectAttribute.colorType)
                {
                    matchList.Add(leftDownBlock);
                    matchList.Add(rightDownBlock1);
                    var leftTop = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.LeftTop);
                    var rightDown2_1 = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.LeftTop);
                    if (leftTop != null && rightDown2_1 != null)
                    {
                        var leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                        var rightDownBlock2 = CreateManager.Instance.SelectBlockData(rightDown2_1.x, rightDown2_1.y);
                        if (leftTopBlock != null
                             && colorType == leftTopBlock.hexaObjectAttribute.colorType
                             && rightDownBlock2 != null
                             && colorType == rightDownBlock2.hexaObjectAttribute.colorType
                             )
                        {
                            matchList.Add(leftTopBlock);
                            matchList.Add(rightDownBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Second arm: Top and Topx2 taken directly from rightDown1, so neither
                    // position depends on the other.
                    var top = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.Top);
                    var rightDown2_2 = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.Topx2);
                    if (top != null && rightDown2_2 != null)
                    {
                        var topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
                        var rightDownBlock2 = CreateManager.Instance.SelectBlockData(rightDown2_2.x, rightDown2_2.y);
                        // Both Top cells must be present, removable and of the origin colour
                        // before either is added.
                        if (topBlock != null
                             && topBlock.hexaObjectAttribute.isRemoveAble
                             && colorType == topBlock.hexaObjectAttribute.colorType
                             && rightDownBlock2 != null
                             && rightDownBlock2.hexaObjectAttribute.isRemoveAble
                             && colorType == rightDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(topBlock);
                            matchList.Add(rightDownBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            // Set only on a confirmed shape; the method returns right after
                            // filling resultType.
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Third arm: Down and Downx2 taken directly from rightDown1.
                    var down1 = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.Down);
                    var rightDown2_3 = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.Downx2);
                    if (down1 != null && rightDown2_3 != null)
                    {
                        var downBlock1 = CreateManager.Instance.SelectBlockData(down1.x, down1.y);
                        var rightDownBlock2 = CreateManager.Instance.SelectBlockData(rightDown2_3.x, rightDown2_3.y);
                        // Same all-or-nothing test; on failure matchList still holds only the
                        // first three blocks.
                        if (downBlock1 != null
                             && downBlock1.hexaObjectAttribute.isRemoveAble
                             && colorType == downBlock1.hexaObjectAttribute.colorType
                             && rightDownBlock2 != null
                             && rightDownBlock2.hexaObjectAttribute.isRemoveAble
                             && colorType == rightDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(downBlock1);
                            matchList.Add(rightDownBlock2);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                    // Last arm: two RightDown steps continuing from rightDown1.
                    var rightDown = ObjectUtils.Instance.GetPositionType(rightDown1.x,
                        rightDown1.y, ObjectUtils.PositionType.RightDown);
                    // The ternary avoids a lookup from a null first step, leaving rightDown2_4
                    // null in that case.
                    var rightDown2_4 = rightDown != null ? ObjectUtils.Instance.GetPositionType(rightDown.x,
                        rightDown.y, ObjectUtils.PositionType.RightDown) : null;
                    if (rightDown != null && rightDown2_4 != null)
                    {
                        var rightDownBlock = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                        var rightDownBlock2 = CreateManager.Instance.SelectBlockData(rightDown2_4.x, rightDown2_4.y);
                        if (rightDownBlock != null
                             && rightDownBlock.hexaObjectAttribute.isRemoveAble
                             && colorType == rightDownBlock.hexaObjectAttribute.colorType
                             && rightDownBlock2 != null
                             && rightDownBlock2.hexaObjectAttribute.isRemoveAble
                             && colorType == rightDownBlock2.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightDownBlock);
                            matchList.Add(rightDownBlock2);
                            // With an empty mainMatchList all five blocks are appended here;
                            // blocks already present from another rule are skipped.
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                if (!mainMatchList.Contains(matchList[i]))
                                {
                                    mainMatchList.Add(matchList[i]);
                                }
                            }
                            allMatched = true;
                            // Writing the result to the ref parameter is what makes later chained
                            // checks return early.
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(matchList);
                            // The TNT is anchored at the origin cell, not at the end of the
                            // matched arm.
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = colorType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when the LeftDown or RightDown position of the origin is null;
                // resultType stays null and mainMatchList is unchanged.
                matchList = null;
                return;
            }
        }
    }
    #endregion
}
