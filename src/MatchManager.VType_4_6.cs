/*
 * Detects five-block shapes of a single colour around one board cell and, when a shape is found,
 * records a TNT special match for that cell. Each check reads neighbour positions from
 * ObjectUtils.Instance.GetPositionType and the blocks at those positions from
 * CreateManager.Instance.SelectBlockData, and collects the candidates in a local list. All checks
 * share the ref resultType: a check returns at once when resultType is already set, so the first
 * shape found wins. On success the collected blocks are merged into mainMatchList without
 * duplicates, the allMatched field is set, and resultType is filled with the blocks, the cell, the
 * colour and the TNT block type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public partial class MatchManager : Singleton<MatchManager>
{
    /// <summary>
    /// Looks for a shape made of the cell, the two cells straight below it, and a two-cell diagonal
    /// arm, all of the cell's colour. The vertical arm must match first. The diagonal arms are then
    /// tried in the order RightTop, RightDown, LeftTop, LeftDown, and the first one that matches
    /// produces the result. If no arm matches, resultType and mainMatchList are left unchanged.
    /// </summary>
    private void CheckMatchVType_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // An earlier check has already produced a special match, so this one does nothing. This is
        // what lets several checks run in a row with the first success taking priority.
        if (resultType != null)
            return;

        // Holds the candidate blocks in order: the cell first, then the vertical arm, then at most
        // one diagonal arm. A full match therefore always holds exactly five entries.
        List<HexaObject> tempMatchList = new List<HexaObject>();
        // A null block here means there is nothing at the cell. The whole body is then skipped and
        // the method ends without a result.
        HexaObject currentBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType cueType = HexaObjectDefine.ColorType.None;

        if (currentBlock != null)
        {
            // The cell's colour is the cue that every neighbour in the shape must equal.
            cueType = currentBlock.hexaObjectAttribute.colorType;

            // A cell with no colour, or one whose colour is TNT, cannot seed this shape.
            if (cueType == HexaObjectDefine.ColorType.None || cueType == HexaObjectDefine.ColorType.TNT)
            {
                return;
            }
            // Only the origin's colour is tested. The isRemoveAble flag is checked on the
            // neighbours alone.
            tempMatchList.Add(currentBlock);

            // Both downward cells are taken directly from the origin with the Down and Downx2
            // position types. The diagonal arms below work differently: they step twice in one
            // direction.
            DataPos down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            DataPos downx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

            // If either downward position is null, the else branch ends the method. If both exist
            // but the blocks do not match, the inner if is skipped and the method also ends
            // without a result.
            if (down != null && downx2 != null)
            {
                HexaObject downBlock = CreateManager.Instance.SelectBlockData(down.x, down.y);
                HexaObject downx2Block = CreateManager.Instance.SelectBlockData(downx2.x, downx2.y);

                // Each arm block must exist, be removable and share the cue colour. The && chain
                // stops at the first failed test, so a null block is never dereferenced.
                if( downBlock != null && downBlock.hexaObjectAttribute.isRemoveAble == true && cueType == downBlock.hexaObjectAttribute.colorType &&
                   downx2Block != null && downx2Block.hexaObjectAttribute.isRemoveAble == true && cueType == downx2Block.hexaObjectAttribute.colorType)
                {
                    // The vertical arm is committed now, and every diagonal attempt below builds
                    // on these three entries.
                    tempMatchList.Add(downBlock);
                    tempMatchList.Add(downx2Block);

                    // The far diagonal cell is found by applying RightTop again from the near one.
                    // If the near position is null, the far one is set to null without a lookup.
                    DataPos rightTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
                    DataPos x2RightTop = rightTop != null ? ObjectUtils.Instance.GetPositionType(rightTop.x, rightTop.y, ObjectUtils.PositionType.RightTop) : null;

                    HexaObject rightTopBlock;
                    HexaObject x2RightTopBlock;

                    // Blocks are appended only after both arm cells pass. A failed arm therefore
                    // leaves the list at its three vertical entries for the next arm.
                    if (rightTop != null && x2RightTop != null)
                    {
                        rightTopBlock = CreateManager.Instance.SelectBlockData(rightTop.x, rightTop.y);
                        x2RightTopBlock = CreateManager.Instance.SelectBlockData(x2RightTop.x, x2RightTop.y);

                        // Both diagonal cells get the same existence, removability and colour
                        // tests as the vertical arm.
                        if (rightTopBlock != null && rightTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == rightTopBlock.hexaObjectAttribute.colorType &&
                            x2RightTopBlock != null && x2RightTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2RightTopBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(rightTopBlock);
                            tempMatchList.Add(x2RightTopBlock);

                            // Merges the five blocks without duplicates. For example, if
                            // mainMatchList already holds the lower block from an earlier line
                            // match, Contains skips it and only four entries are appended. Only
                            // Add is used, so the caller's list is changed in place.
                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            // Sets the shared allMatched field; the lines that follow build a new
                            // Data_SpecialMatch for the caller.
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            // The result gets a new list of its own holding the same five block
                            // references.
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            // The special block is placed at the origin cell, not at the end of an
                            // arm.
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            // Every shape in this file yields a TNT block coloured with the cue
                            // colour.
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Second diagonal choice. Example: with a Red cue and a Red downward pair, a
                    // RightTop arm of Red then Blue fails and the list stays at 3; a Red RightDown
                    // pair then brings it to 5.
                    DataPos rightDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
                    DataPos x2RightDown = rightDown != null ? ObjectUtils.Instance.GetPositionType(rightDown.x, rightDown.y, ObjectUtils.PositionType.RightDown) : null;

                    HexaObject rightDownBlock;
                    HexaObject x2RightDownBlock;

                    // Both RightDown steps must resolve to positions before any block is looked
                    // up.
                    if (rightDown != null && x2RightDown != null)
                    {
                        rightDownBlock = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                        x2RightDownBlock = CreateManager.Instance.SelectBlockData(x2RightDown.x, x2RightDown.y);

                        // Same tests as the other arms; on failure control falls through to the
                        // LeftTop arm.
                        if (rightDownBlock != null && rightDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == rightDownBlock.hexaObjectAttribute.colorType &&
                            x2RightDownBlock != null && x2RightDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2RightDownBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(rightDownBlock);
                            tempMatchList.Add(x2RightDownBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Third diagonal choice, again stepping twice from the origin.
                    DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
                    DataPos x2LeftTop = leftTop != null ? ObjectUtils.Instance.GetPositionType(leftTop.x, leftTop.y, ObjectUtils.PositionType.LeftTop) : null;

                    HexaObject leftTopBlock;
                    HexaObject x2LeftTopBlock;

                    // Skipped when either LeftTop step has no position; the LeftDown arm is then
                    // the only choice left.
                    if (leftTop != null && x2LeftTop != null)
                    {
                        leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                        x2LeftTopBlock = CreateManager.Instance.SelectBlockData(x2LeftTop.x, x2LeftTop.y);

                        if (leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == leftTopBlock.hexaObjectAttribute.colorType &&
                            x2LeftTopBlock != null && x2LeftTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2LeftTopBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(leftTopBlock);
                            tempMatchList.Add(x2LeftTopBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Last diagonal choice. If it fails, the method leaves every branch without
                    // setting resultType.
                    DataPos leftDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
                    DataPos x2LeftDown = leftDown != null ? ObjectUtils.Instance.GetPositionType(leftDown.x, leftDown.y, ObjectUtils.PositionType.LeftDown) : null;

                    if (leftDown != null && x2LeftDown != null)
                    {
                        HexaObject leftDownBlock = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                        HexaObject x2LeftDownBlock = CreateManager.Instance.SelectBlockData(x2LeftDown.x, x2LeftDown.y);

                        // A match here is the final chance for this shape; the return below ends
                        // the method either way.
                        if (leftDownBlock != null && leftDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == leftDownBlock.hexaObjectAttribute.colorType &&
                            x2LeftDownBlock != null && x2LeftDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2LeftDownBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(leftDownBlock);
                            tempMatchList.Add(x2LeftDownBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when Down or Downx2 yields no position. No diagonal arm is tried and
                // resultType stays null.
                tempMatchList = null;
                return;
            }
        }
    }

    /// <summary>
    /// Looks for a shape whose required first arm is the two cells reached by stepping LeftDown
    /// twice from the cell. It then tries, in order, the straight upward pair (Top, Topx2), the
    /// RightDown pair, the straight downward pair (Down, Downx2) and the LeftTop pair. The first
    /// completing arm gives a five-block TNT result.
    /// </summary>
    private void CheckMatchVType_5(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Returns at once when an earlier check has already filled resultType.
        if (resultType != null)
            return;

        // Ordered candidates: the cell, the LeftDown arm, then one completing arm.
        List<HexaObject> tempMatchList = new List<HexaObject>();
        // A null block skips the body, so the method ends without a result.
        HexaObject currentBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType cueType = HexaObjectDefine.ColorType.None;

        if (currentBlock != null)
        {
            cueType = currentBlock.hexaObjectAttribute.colorType;

            // A cue of None or TNT ends the check before any neighbour is read.
            if (cueType == HexaObjectDefine.ColorType.None || cueType == HexaObjectDefine.ColorType.TNT)
            {
                return;
            }
            // The origin is kept on colour alone; removability is only tested on the arms.
            tempMatchList.Add(currentBlock);

            // The far cell comes from stepping LeftDown again from the near cell. It is null
            // whenever the near cell is null.
            DataPos leftDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos x2LeftDown = leftDown != null ? ObjectUtils.Instance.GetPositionType(leftDown.x, leftDown.y, ObjectUtils.PositionType.LeftDown) : null;

            // Missing positions lead to the else branch. Existing positions with blocks that fail
            // the tests simply end the method.
            if (leftDown != null && x2LeftDown != null)
            {
                HexaObject leftDownBlock = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                HexaObject x2LeftDownBlock = CreateManager.Instance.SelectBlockData(x2LeftDown.x, x2LeftDown.y);

                // Both LeftDown cells must hold removable blocks of the cue colour for any other
                // arm to be tried.
                if (leftDownBlock != null && leftDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == leftDownBlock.hexaObjectAttribute.colorType &&
                    x2LeftDownBlock != null && x2LeftDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2LeftDownBlock.hexaObjectAttribute.colorType)
                {
                    // From here the list holds three entries, and each failed arm below leaves it
                    // that way.
                    tempMatchList.Add(leftDownBlock);
                    tempMatchList.Add(x2LeftDownBlock);

                    // The upward pair is read with Top and Topx2 directly from the origin, not by
                    // stepping from Top.
                    DataPos up = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
                    DataPos x2Up = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);

                    // Both upward positions must exist before their blocks are fetched.
                    if (up != null && x2Up != null)
                    {
                        HexaObject upBlock = CreateManager.Instance.SelectBlockData(up.x, up.y);
                        HexaObject x2UpBlock = CreateManager.Instance.SelectBlockData(x2Up.x, x2Up.y);

                        // If this arm fails, control moves on to the RightDown arm.
                        if (upBlock != null && upBlock.hexaObjectAttribute.isRemoveAble == true && cueType == upBlock.hexaObjectAttribute.colorType &&
                            x2UpBlock != null && x2UpBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2UpBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(upBlock);
                            tempMatchList.Add(x2UpBlock);

                            // Appends only blocks the caller's list does not already contain, so
                            // overlaps with earlier matches are counted once.
                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            // Flags that a match was found and builds the TNT result at the origin
                            // with the cue colour.
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            // The return keeps the later arms from overwriting this result.
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // RightDown arm, stepping twice. Together with the LeftDown arm it forms a
                    // straight diagonal line of five through the origin.
                    DataPos rightDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
                    DataPos x2RightDown = rightDown != null ? ObjectUtils.Instance.GetPositionType(rightDown.x, rightDown.y, ObjectUtils.PositionType.RightDown) : null;

                    HexaObject rightDownBlock;
                    HexaObject x2RightDownBlock;

                    // Skipped when either RightDown step has no position.
                    if (rightDown != null && x2RightDown != null)
                    {
                        rightDownBlock = CreateManager.Instance.SelectBlockData(rightDown.x, rightDown.y);
                        x2RightDownBlock = CreateManager.Instance.SelectBlockData(x2RightDown.x, x2RightDown.y);

                        if (rightDownBlock != null && rightDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == rightDownBlock.hexaObjectAttribute.colorType &&
                            x2RightDownBlock != null && x2RightDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2RightDownBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(rightDownBlock);
                            tempMatchList.Add(x2RightDownBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Straight downward pair, read from the origin with Down and Downx2.
                    DataPos down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
                    DataPos x2Down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

                    // Both downward positions must exist before their blocks are fetched.
                    if (down != null && x2Down != null)
                    {
                        HexaObject downBlock = CreateManager.Instance.SelectBlockData(down.x, down.y);
                        HexaObject x2DownBlock = CreateManager.Instance.SelectBlockData(x2Down.x, x2Down.y);

                        if (downBlock != null && downBlock.hexaObjectAttribute.isRemoveAble == true && cueType == downBlock.hexaObjectAttribute.colorType &&
                            x2DownBlock != null && x2DownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2DownBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(downBlock);
                            tempMatchList.Add(x2DownBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Last choice, the LeftTop pair. If it fails, the method ends without a
                    // result.
                    DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
                    DataPos x2LeftTop = leftTop != null ? ObjectUtils.Instance.GetPositionType(leftTop.x, leftTop.y, ObjectUtils.PositionType.LeftTop) : null;

                    // The far LeftTop cell is null whenever the near one is null, so this test
                    // covers both steps.
                    if (leftTop != null && x2LeftTop != null)
                    {
                        HexaObject leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                        HexaObject x2LeftTopBlock = CreateManager.Instance.SelectBlockData(x2LeftTop.x, x2LeftTop.y);

                        // A successful LeftTop arm completes the shape and returns; otherwise
                        // control falls out of every branch.
                        if (leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == leftTopBlock.hexaObjectAttribute.colorType &&
                            x2LeftTopBlock != null && x2LeftTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2LeftTopBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(leftTopBlock);
                            tempMatchList.Add(x2LeftTopBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when the LeftDown arm has no position. No other arm is tried.
                tempMatchList = null;
                return;
            }
        }
    }

    /// <summary>
    /// Looks for a shape whose required first arm is the two cells reached by stepping LeftTop
    /// twice from the cell. It then tries, in order, the RightTop pair, the upward pair, the
    /// downward pair and the LeftDown pair. The first completing arm gives a five-block TNT result
    /// coloured like the cell.
    /// </summary>
    private void CheckMatchVType_6(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Returns at once when resultType is already set by an earlier check.
        if (resultType != null)
            return;

        List<HexaObject> tempMatchList = new List<HexaObject>();
        // With no block at the cell, the body is skipped and nothing changes.
        HexaObject currentBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType cueType = HexaObjectDefine.ColorType.None;

        if (currentBlock != null)
        {
            cueType = currentBlock.hexaObjectAttribute.colorType;

            // None and TNT cues cannot start this shape.
            if (cueType == HexaObjectDefine.ColorType.None || cueType == HexaObjectDefine.ColorType.TNT)
            {
                return;
            }
            tempMatchList.Add(currentBlock);

            // The far LeftTop cell is derived from the near one and is null whenever the near one
            // is null.
            DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos x2LeftTop = leftTop != null ? ObjectUtils.Instance.GetPositionType(leftTop.x, leftTop.y, ObjectUtils.PositionType.LeftTop) : null;

            // If either LeftTop position is missing, the else branch ends the check.
            if (leftTop != null && x2LeftTop != null)
            {
                HexaObject leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
                HexaObject x2LeftTopBlock = CreateManager.Instance.SelectBlockData(x2LeftTop.x, x2LeftTop.y);

                // The first arm must pass before any completing arm is looked at.
                if (leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == leftTopBlock.hexaObjectAttribute.colorType &&
                x2LeftTopBlock != null && x2LeftTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2LeftTopBlock.hexaObjectAttribute.colorType)
                {
                    // The list now holds three entries, and a failed arm below adds nothing.
                    tempMatchList.Add(leftTopBlock);
                    tempMatchList.Add(x2LeftTopBlock);

                    // The RightTop arm, tried first, is also built by stepping twice.
                    DataPos rightTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
                    DataPos x2RightTop = rightTop != null ? ObjectUtils.Instance.GetPositionType(rightTop.x, rightTop.y, ObjectUtils.PositionType.RightTop) : null;

                    if (rightTop != null && x2RightTop != null)
                    {
                        // Same existence, removability and colour tests as the other arms.
                        HexaObject rithtTopBlock = CreateManager.Instance.SelectBlockData(rightTop.x, rightTop.y);
                        HexaObject x2RightTopBlock = CreateManager.Instance.SelectBlockData(x2RightTop.x, x2RightTop.y);
                        if (rithtTopBlock != null && rithtTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == rithtTopBlock.hexaObjectAttribute.colorType &&
                        x2RightTopBlock != null && x2RightTopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2RightTopBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(rithtTopBlock);
                            tempMatchList.Add(x2RightTopBlock);

                            // Appends the five candidates, skipping any block already in the
                            // caller's list.
                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            // Records the TNT result at the origin and returns, so no later arm is
                            // tried.
                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Upward pair, read directly from the origin with Top and Topx2.
                    DataPos top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
                    DataPos x2Top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);

                    // Both upward positions must exist for this arm to be tested.
                    if (top != null && x2Top != null)
                    {
                        HexaObject topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
                        HexaObject x2TopBlock = CreateManager.Instance.SelectBlockData(x2Top.x, x2Top.y);
                        if (topBlock != null && topBlock.hexaObjectAttribute.isRemoveAble == true && cueType == topBlock.hexaObjectAttribute.colorType &&
                        x2TopBlock != null && x2TopBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2TopBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(topBlock);
                            tempMatchList.Add(x2TopBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Downward pair, read directly from the origin with Down and Downx2.
                    DataPos down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
                    DataPos x2Down = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

                    // Skipped when either downward position is missing; control then moves to the
                    // LeftDown arm.
                    if (down != null && x2Down != null)
                    {
                        HexaObject downBlock;
                        HexaObject x2DownBlock;

                        downBlock = CreateManager.Instance.SelectBlockData(down.x, down.y);
                        x2DownBlock = CreateManager.Instance.SelectBlockData(x2Down.x, x2Down.y);

                        if (downBlock != null && downBlock.hexaObjectAttribute.isRemoveAble == true && cueType == downBlock.hexaObjectAttribute.colorType &&
                            x2DownBlock != null && x2DownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2DownBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(downBlock);
                            tempMatchList.Add(x2DownBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }

                    // Last choice, the LeftDown arm. Together with the LeftTop arm it makes a
                    // straight diagonal line through the origin.
                    DataPos leftDown = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
                    DataPos x2LeftDown = leftDown != null ? ObjectUtils.Instance.GetPositionType(leftDown.x, leftDown.y, ObjectUtils.PositionType.LeftDown) : null;

                    // The far LeftDown cell is null whenever the near one is, so this test guards
                    // both lookups.
                    if (leftDown != null && x2LeftDown != null)
                    {
                        HexaObject leftDownBlock = CreateManager.Instance.SelectBlockData(leftDown.x, leftDown.y);
                        HexaObject x2LeftDownBlock = CreateManager.Instance.SelectBlockData(x2LeftDown.x, x2LeftDown.y);
                        // If this final arm fails, the method ends without setting resultType.
                        if (leftDownBlock != null && leftDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == leftDownBlock.hexaObjectAttribute.colorType &&
                        x2LeftDownBlock != null && x2LeftDownBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2LeftDownBlock.hexaObjectAttribute.colorType)
                        {
                            tempMatchList.Add(leftDownBlock);
                            tempMatchList.Add(x2LeftDownBlock);

                            for (int i = 0; i < tempMatchList.Count; i++)
                            {
                                if (mainMatchList.Contains(tempMatchList[i]) == false)
                                {
                                    mainMatchList.Add(tempMatchList[i]);
                                }
                            }

                            allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();
                            resultType.sourceBlocks.AddRange(tempMatchList);
                            resultType.posX = data.x;
                            resultType.posY = data.y;
                            resultType.specialMatchColorType = cueType;
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when the LeftTop arm has no position. No completing arm is tried.
                tempMatchList = null;
                return;
            }
        }
    }

    /// <summary>
    /// Public entry for the X-family shape checks. It passes the same list and result references
    /// through a fixed sequence of nine helpers.
    /// </summary>
    public void CheckMatchXType(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Nothing runs if a special match was already found before this call.
        if (resultType != null)
            return;

        // Call order matters for helpers that, like CheckMatchXType_1_4 below, return at once when
        // resultType is set. An earlier shape that fills it stops later ones from adding anything.
        CheckMatchXType_1(ref mainMatchList, data, ref resultType);
        CheckMatchXType_2(ref mainMatchList, data, ref resultType);
        CheckMatchXType_3(ref mainMatchList, data, ref resultType);

        CheckMatchXType_4(ref mainMatchList, data, ref resultType);
        CheckMatchXType_5(ref mainMatchList, data, ref resultType);

        // The _1_x helpers run after the numbered ones, so they only matter when none of those has
        // set a result.
        CheckMatchXType_1_1(ref mainMatchList, data, ref resultType);
        CheckMatchXType_1_2(ref mainMatchList, data, ref resultType);
        CheckMatchXType_1_3(ref mainMatchList, data, ref resultType);
        // CheckMatchXType_1_4 runs last; it requires an upward arm and a rightward arm meeting at
        // the cell.
        CheckMatchXType_1_4(ref mainMatchList, data, ref resultType);
    }

    /// <summary>
    /// Checks a shape of the cell, the two cells above it (Top, Topx2) and the two cells to its
    /// right (Right, Rightx2), all removable and of the cell's colour. Each cell is tested in that
    /// order, and the first failure ends the method. When all four pass, the blocks may be passed
    /// to ChangeSplashTile, are merged into the caller's list, and a TNT result is recorded at the
    /// cell.
    /// </summary>
    private void CheckMatchXType_1_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Does nothing when an earlier check already produced a result.
        if (resultType != null)
            return;

        // Ordered candidates: the cell, the upward pair, then the rightward pair.
        List<HexaObject> tempMatchList = new List<HexaObject>();
        HexaObject currentBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);

        HexaObjectDefine.ColorType cueType = HexaObjectDefine.ColorType.None;

        // When the cell is empty, the body is skipped and control reaches the size test with an
        // empty list, which fails.
        if (currentBlock != null)
        {
            cueType = currentBlock.hexaObjectAttribute.colorType;

            // A None or TNT cue ends the check before any neighbour is read.
            if (cueType == HexaObjectDefine.ColorType.None || cueType == HexaObjectDefine.ColorType.TNT)
            {
                return;
            }
            // The origin is accepted on colour alone; the neighbours must also be removable.
            tempMatchList.Add(currentBlock);

            // Unlike the diagonal arms above, each straight cell here is read directly from the
            // origin with its own position type.
            DataPos up = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);

            if (up != null)
            {
                HexaObject upBlock = CreateManager.Instance.SelectBlockData(up.x, up.y);
                // A missing, unremovable or differently coloured upper block ends the check at
                // once.
                if (upBlock != null && upBlock.hexaObjectAttribute.isRemoveAble == true && cueType == upBlock.hexaObjectAttribute.colorType)
                {
                    tempMatchList.Add(upBlock);
                }
                else
                {
                    // Every failure path pairs clearing the list with a return, so the list is
                    // never null when the size test below runs.
                    tempMatchList = null;
                    return;
                }
            }
            else
            {
                tempMatchList = null;
                return;
            }

            // Second upward cell, read from the origin with Topx2.
            DataPos x2Up = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);
            if (x2Up != null)
            {
                HexaObject x2UpBlock = CreateManager.Instance.SelectBlockData(x2Up.x, x2Up.y);
                if (x2UpBlock != null && x2UpBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2UpBlock.hexaObjectAttribute.colorType)
                {
                    tempMatchList.Add(x2UpBlock);
                }
                else
                {
                    tempMatchList = null;
                    return;
                }
            }
            else
            {
                tempMatchList = null;
                return;
            }

            // First rightward cell; by this point the list holds three entries.
            DataPos right = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Right);
            if (right != null)
            {
                HexaObject rightBlock = CreateManager.Instance.SelectBlockData(right.x, right.y);
                if (rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble == true && cueType == rightBlock.hexaObjectAttribute.colorType)
                {
                    tempMatchList.Add(rightBlock);
                }
                else
                {
                    tempMatchList = null;
                    return;
                }
            }
            else
            {
                tempMatchList = null;
                return;
            }
            // Second rightward cell, read from the origin with Rightx2. Passing it brings the list
            // to five.
            DataPos x2Right = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Rightx2);
            if (x2Right != null)
            {
                HexaObject x2RightBlock = CreateManager.Instance.SelectBlockData(x2Right.x, x2Right.y);

                if (x2RightBlock != null && x2RightBlock.hexaObjectAttribute.isRemoveAble == true && cueType == x2RightBlock.hexaObjectAttribute.colorType)
                {

                    tempMatchList.Add(x2RightBlock);
                }
                else
                {
                    tempMatchList = null;
                    return;
                }
            }
            else
            {
                tempMatchList = null;
                return;
            }
        }

        // Only two paths reach here: an empty cell (Count 0, no result) or a full match (Count 5).
        // Example: a Red cell with Red removable blocks at Top, Topx2, Right and Rightx2 gives 5
        // and proceeds.
        if (tempMatchList.Count == 5)
        {
            // ChangeSplashTile runs only when CheckSplashTile accepts the five blocks, and it runs
            // before they are merged. The V-type checks above have no such step.
            if (CheckSplashTile(tempMatchList))
                ChangeSplashTile(tempMatchList);

            // Appends only blocks not already in the caller's list, so a block shared with an
            // earlier match appears once.
            for (int i = 0; i < tempMatchList.Count; i++)
            {
                if (mainMatchList.Contains(tempMatchList[i]) == false)
                {
                    mainMatchList.Add(tempMatchList[i]);
                }
            }

            // Sets the shared allMatched flag and builds a new result whose sourceBlocks is its
            // own list of the five blocks.
            allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(tempMatchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = cueType;
            // The result is a TNT block at the origin cell with the cue colour. No return follows
            // because this is the method's last statement.
            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
        }
    }
}
