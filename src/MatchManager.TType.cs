/*
 * Finds special match shapes of same-coloured, removable blocks around one board cell and records
 * the first shape found as a Data_SpecialMatch. Cell positions come from
 * ObjectUtils.GetPositionType in named directions and blocks from CreateManager.SelectBlockData,
 * and a null from either ends that line of search. colStreak and rowStreak_1 count a straight run
 * through a cell and accept exactly four blocks as a rocket. CheckMatchTType runs a fixed sequence
 * of checks; the _1_3 to _1_6 checks need a three-block line plus a two-block arm and produce TNT.
 * Every method here returns at once if resultType is already set, so the first success wins; a
 * success adds its blocks to mainMatchList without duplicates and sets allMatched.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MatchManager : Singleton<MatchManager>
{
    /// <summary>
    /// Counts the same-coloured, removable blocks in the Top/Down line through (_x, _y), with block
    /// at that cell as the base, and records a HorizontalRocket match only when the line holds
    /// exactly four blocks. The match list is changed in place, and resultType is filled only on
    /// success.
    /// </summary>
    private void colStreak(ref List<HexaObject> mainMatchList, int _x, int _y, HexaObject block, ref Data_SpecialMatch resultType)
    {
        // An earlier check has already found a match, so this one must not replace it or add more
        // blocks to the list.
        if (resultType != null) return;

        // The run starts with the base block itself. Its own removability is not tested here; only
        // its colour is used as the reference for the neighbours.
        List<HexaObject> tmpBlockList = new List<HexaObject>();
        tmpBlockList.Add(block);

        // Both walk starts are resolved from the base cell before either walk runs, so each walk
        // begins one step away and the base block is counted once.
        DataPos selPositionType = ObjectUtils.Instance.GetPositionType(_x, _y, ObjectUtils.PositionType.Top);
        HexaObject top = null;

        DataPos selDownPositionType = ObjectUtils.Instance.GetPositionType(_x, _y, ObjectUtils.PositionType.Down);
        HexaObject down = null;

        // Walks upward one cell at a time. The walk stops at the first null position, empty cell,
        // non-removable block or block of another colour, so it only collects an unbroken run.
        while (selPositionType != null)
        {
            top = CreateManager.Instance.SelectBlockData(selPositionType.x, selPositionType.y);

            if (top != null && top.hexaObjectAttribute.isRemoveAble == true && top.hexaObjectAttribute.colorType == block.hexaObjectAttribute.colorType)
            {
                tmpBlockList.Add(top);
                // Steps on from the block just accepted, not from the base cell, so the run grows
                // by one cell for each pass.
                selPositionType = ObjectUtils.Instance.GetPositionType(selPositionType.x, selPositionType.y, ObjectUtils.PositionType.Top);
                continue;
            }
            else
            {
                break;
            }
        }

        // Walks downward under the same rules. Blocks above and below both go into one list, so
        // the count is the full length of the line.
        while (selDownPositionType != null)
        {
            down = CreateManager.Instance.SelectBlockData(selDownPositionType.x, selDownPositionType.y);

            if (down != null && down.hexaObjectAttribute.isRemoveAble == true && down.hexaObjectAttribute.colorType == block.hexaObjectAttribute.colorType)
            {
                tmpBlockList.Add(down);
                selDownPositionType = ObjectUtils.Instance.GetPositionType(selDownPositionType.x, selDownPositionType.y, ObjectUtils.PositionType.Down);
                continue;
            }
            else
            {
                break;
            }
        }

        // Only an exact length of four qualifies. For example, two matching blocks above and one
        // below give 1 + 2 + 1 = 4 and make a rocket. Two above and two below give 5, and nothing
        // is recorded.
        if (tmpBlockList.Count == 4)
        {
            // Blocks already placed in the match list by other checks are skipped, so each block
            // appears there once.
            for (int i = 0; i < tmpBlockList.Count; i++)
            {
                if (mainMatchList.Contains(tmpBlockList[i]) == false)
                {
                    mainMatchList.Add(tmpBlockList[i]);
                }
            }
            // Sets the class-wide flag that a match was found in this pass.
            allMatched = true;

            // sourceBlocks gets its own new list, so later changes to tmpBlockList or
            // mainMatchList do not alter the recorded blocks.
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(tmpBlockList);
            // The match is anchored at the base cell passed in, which need not be an end of the
            // run.
            resultType.posX = _x;
            resultType.posY = _y;
            resultType.specialMatchColorType = block.hexaObjectAttribute.colorType;
            // A run along the Top/Down line is recorded with the HorizontalRocket type.
            resultType.specialMatchType = HexaObjectDefine.BlockType.HorizontalRocket;
        }
    }

    /// <summary>
    /// Mirrors colStreak along the Right/Left line. It walks right and then left from (_x, _y)
    /// through unbroken same-coloured, removable blocks, and records a VerticalRocket match only
    /// when the run totals exactly four.
    /// </summary>
    private void rowStreak_1(ref List<HexaObject> mainMatchList, int _x, int _y, HexaObject block, ref Data_SpecialMatch resultType)
    {
        // Leaves an already chosen match untouched.
        if (resultType != null) return;

        // The base block seeds the run and sets the colour every neighbour must share.
        List<HexaObject> tmpBlockList = new List<HexaObject>();
        tmpBlockList.Add(block);

        // Both starting neighbours are taken from the base cell, so the two walks cover opposite
        // sides without counting the base twice.
        DataPos selPositionType = ObjectUtils.Instance.GetPositionType(_x, _y, ObjectUtils.PositionType.Right);
        HexaObject right = null;

        DataPos selLeftPositionType = ObjectUtils.Instance.GetPositionType(_x, _y, ObjectUtils.PositionType.Left);
        HexaObject left = null;

        // The rightward walk ends at the first missing position, empty cell, non-removable block
        // or colour change.
        while (selPositionType != null)
        {
            right = CreateManager.Instance.SelectBlockData(selPositionType.x, selPositionType.y);

            if (right != null && right.hexaObjectAttribute.isRemoveAble == true && right.hexaObjectAttribute.colorType == block.hexaObjectAttribute.colorType)
            {
                tmpBlockList.Add(right);
                // Advances from the last accepted cell, not from the base cell.
                selPositionType = ObjectUtils.Instance.GetPositionType(selPositionType.x, selPositionType.y, ObjectUtils.PositionType.Right);
                continue;
            }
            else
            {
                break;
            }
        }

        // The leftward walk adds to the same list, so the count covers both sides plus the base.
        while (selLeftPositionType != null)
        {
            left = CreateManager.Instance.SelectBlockData(selLeftPositionType.x, selLeftPositionType.y);

            if (left != null && left.hexaObjectAttribute.isRemoveAble == true && left.hexaObjectAttribute.colorType == block.hexaObjectAttribute.colorType)
            {
                tmpBlockList.Add(left);
                selLeftPositionType = ObjectUtils.Instance.GetPositionType(selLeftPositionType.x, selLeftPositionType.y, ObjectUtils.PositionType.Left);
                continue;
            }
            else
            {
                break;
            }
        }

        // Requires exactly four. For example, one block to the right and two to the left give 1 +
        // 1 + 2 = 4. Three to the right and one to the left give 5, which is not taken.
        if (tmpBlockList.Count == 4)
        {
            // Adds only blocks the caller's list does not already hold.
            for (int i = 0; i < tmpBlockList.Count; i++)
            {
                if (mainMatchList.Contains(tmpBlockList[i]) == false)
                {
                    mainMatchList.Add(tmpBlockList[i]);
                }
            }
            // Marks that this pass produced a match.
            allMatched = true;

            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(tmpBlockList);
            // Anchors the match at the base cell rather than at an end of the run.
            resultType.posX = _x;
            resultType.posY = _y;
            resultType.specialMatchColorType = block.hexaObjectAttribute.colorType;
            // A Right/Left run is recorded with the VerticalRocket type.
            resultType.specialMatchType = HexaObjectDefine.BlockType.VerticalRocket;
        }
    }

    /// <summary>
    /// Tries each T-style shape check around data in a fixed order. resultType is used as a shared
    /// out-slot. Each _1_x check below returns at its first line once resultType is set, so after
    /// one of them succeeds the later ones do nothing. Reordering the calls changes which shape
    /// wins when several fit.
    /// </summary>
    public void CheckMatchTType(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Nothing to do if a match was chosen before this method was called.
        if (resultType != null) return;

        CheckMatchTType_1(ref mainMatchList, data, ref resultType);
        CheckMatchTType_2(ref mainMatchList, data, ref resultType);
        CheckMatchTType_3(ref mainMatchList, data, ref resultType);

        // These run after the first three calls. Because of their guards, they only act if the
        // earlier calls left resultType null.
        CheckMatchTType_1_1(ref mainMatchList, data, ref resultType);
        CheckMatchTType_1_2(ref mainMatchList, data, ref resultType);
        CheckMatchTType_1_3(ref mainMatchList, data, ref resultType);
        CheckMatchTType_1_4(ref mainMatchList, data, ref resultType);
        CheckMatchTType_1_5(ref mainMatchList, data, ref resultType);
        CheckMatchTType_1_6(ref mainMatchList, data, ref resultType);

    }

    /// <summary>
    /// Needs data, its LeftTop neighbour and its RightDown neighbour to share one colour, forming a
    /// three-block line. From the RightDown cell, it then tries an arm of RightTop plus LeftDown,
    /// and after that an arm of Top plus Down. The first arm that matches yields a five-block TNT
    /// match anchored at data.
    /// </summary>
    private void CheckMatchTType_1_6(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Keeps the first match already found.
        if (resultType != null) return;

        List<HexaObject> tmpBlockList = new List<HexaObject>();
        HexaObject _curBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);


        // An empty centre cell produces no match.
        if (_curBlock != null)
        {
            HexaObjectDefine.ColorType _curType = _curBlock.hexaObjectAttribute.colorType;
            // A block with the None colour or the zero enum value has no colour to match and
            // cannot start a shape.
            if (_curType == HexaObjectDefine.ColorType.None || _curType == 0)
            {
                return;
            }

            // The centre block goes into the candidate list first; its removability is not tested.
            tmpBlockList.Add(_curBlock);

            #region LeftTop
            // First line cell. A missing position or a mismatched block ends the whole check,
            // because neither arm can form without a full line.
            DataPos selPositionType_2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            if (selPositionType_2 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_2.x, selPositionType_2.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            #region RightDown
            // Second line cell, on the opposite side of the centre from LeftTop. Both arms below
            // are built around this cell.
            DataPos selPositionType_7 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);

            if (selPositionType_7 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_7.x, selPositionType_7.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            // First arm: the two positions on either side of the RightDown cell in the
            // RightTop/LeftDown directions.
            DataPos selPositionType_8 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.RightTop);
            DataPos selPositionType_9 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.LeftDown);

            // Both arm positions must exist. If either is missing, this arm is skipped and the
            // second arm is tried.
            if (selPositionType_8 != null && selPositionType_9 != null)
            {
                HexaObject _selBlock_8 = CreateManager.Instance.SelectBlockData(selPositionType_8.x, selPositionType_8.y);
                HexaObject _selBlock_9 = CreateManager.Instance.SelectBlockData(selPositionType_9.x, selPositionType_9.y);

                // Both arm blocks must be present, removable and of the centre colour. A partial
                // arm adds nothing to the candidate list, so the second arm starts again from the
                // three line blocks.
                if (_selBlock_8 != null && _selBlock_8.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_9 != null && _selBlock_9.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_8.hexaObjectAttribute.colorType && _curType == _selBlock_9.hexaObjectAttribute.colorType)
                {
                    // The candidate list now holds five blocks: centre, LeftTop, RightDown and the
                    // two arm blocks.
                    tmpBlockList.Add(_selBlock_8);
                    tmpBlockList.Add(_selBlock_9);

                    // Adds each of the five blocks unless the caller's list already has it. For
                    // example, if two of them came from an earlier check, only three are added.
                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Flags that a match was found in this pass.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    // The TNT match is anchored at the centre cell data, not at the RightDown cell
                    // where the arm joins.
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    // Returning here stops the second arm from also matching and overwriting
                    // resultType.
                    return;
                }
            }

            // Second arm: the Top and Down positions of the same RightDown cell.
            DataPos selPositionType_10 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.Top);
            DataPos selPositionType_11 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.Down);

            // Both positions must exist. If this arm fails too, the method ends with no result.
            if (selPositionType_10 != null && selPositionType_11 != null)
            {
                HexaObject _selBlock_10 = CreateManager.Instance.SelectBlockData(selPositionType_10.x, selPositionType_10.y);
                HexaObject _selBlock_11 = CreateManager.Instance.SelectBlockData(selPositionType_11.x, selPositionType_11.y);

                // Same rule as the first arm: both blocks present, removable and of the centre
                // colour.
                if (_selBlock_10 != null && _selBlock_10.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_11 != null && _selBlock_11.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_10.hexaObjectAttribute.colorType && _curType == _selBlock_11.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_10);
                    tmpBlockList.Add(_selBlock_11);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Marks the pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    // Anchored at the centre cell, as in the first arm.
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Needs data and its Top and Down neighbours to share one colour. From the Down cell, it then
    /// tries an arm of RightTop plus LeftDown, and after that one of RightDown plus LeftTop. A
    /// matching arm gives a five-block TNT match at data.
    /// </summary>
    private void CheckMatchTType_1_5(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Skips work once any earlier check has set a result.
        if (resultType != null) return;

        List<HexaObject> tmpBlockList = new List<HexaObject>();
        HexaObject _curBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);


        // No block at the centre cell means no shape.
        if (_curBlock != null)
        {
            HexaObjectDefine.ColorType _curType = _curBlock.hexaObjectAttribute.colorType;
            // None and the zero value are both treated as colourless and rejected.
            if (_curType == HexaObjectDefine.ColorType.None || _curType == 0)
            {
                return;
            }

            tmpBlockList.Add(_curBlock);

            #region Top
            // The Top neighbour must exist and match, or the check stops.
            DataPos selPositionType_2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            if (selPositionType_2 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_2.x, selPositionType_2.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            #region Down
            // The Down neighbour completes the three-block line. Both arms are taken around this
            // Down cell.
            DataPos selPositionType_7 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);

            if (selPositionType_7 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_7.x, selPositionType_7.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            // First arm, RightTop and LeftDown of the Down cell. The base is non-null here, so
            // both lookups can run without a guard.
            DataPos selPositionType_8 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.RightTop);
            DataPos selPositionType_9 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.LeftDown);

            if (selPositionType_8 != null && selPositionType_9 != null)
            {
                HexaObject _selBlock_8 = CreateManager.Instance.SelectBlockData(selPositionType_8.x, selPositionType_8.y);
                HexaObject _selBlock_9 = CreateManager.Instance.SelectBlockData(selPositionType_9.x, selPositionType_9.y);

                // Each arm block must be non-null, removable and the centre colour.
                if (_selBlock_8 != null && _selBlock_8.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_9 != null && _selBlock_9.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_8.hexaObjectAttribute.colorType && _curType == _selBlock_9.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_8);
                    tmpBlockList.Add(_selBlock_9);

                    // Merges the five blocks into the caller's list, skipping ones it already
                    // holds.
                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Records that this pass matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    // The result sits at the centre cell, not at the Down cell.
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    // Stops here so the second arm cannot run after a success.
                    return;
                }
            }

            // Second arm: the RightDown and LeftTop positions of the same Down cell.
            DataPos selPositionType_10 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.RightDown);
            DataPos selPositionType_11 = ObjectUtils.Instance.GetPositionType(selPositionType_7.x, selPositionType_7.y, ObjectUtils.PositionType.LeftTop);

            if (selPositionType_10 != null && selPositionType_11 != null)
            {
                HexaObject _selBlock_10 = CreateManager.Instance.SelectBlockData(selPositionType_10.x, selPositionType_10.y);
                HexaObject _selBlock_11 = CreateManager.Instance.SelectBlockData(selPositionType_11.x, selPositionType_11.y);

                // Same membership rule as the first arm. If this fails too, the method returns
                // with resultType still null.
                if (_selBlock_10 != null && _selBlock_10.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_11 != null && _selBlock_11.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_10.hexaObjectAttribute.colorType && _curType == _selBlock_11.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_10);
                    tmpBlockList.Add(_selBlock_11);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Marks the pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Needs data, the cell one RightDown step away and the cell two RightDown steps away to share
    /// one colour. It then tries four arms in order: Top and Topx2 from the middle cell, Down and
    /// Downx2 from data, two RightTop steps from data, and two LeftDown steps from data. The first
    /// arm that matches gives a five-block TNT match at data.
    /// </summary>
    private void CheckMatchTType_1_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Respects a result set by an earlier check.
        if (resultType != null) return;

        List<HexaObject> tmpBlockList = new List<HexaObject>();
        HexaObject _curBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);


        if (_curBlock != null)
        {
            HexaObjectDefine.ColorType _curType = _curBlock.hexaObjectAttribute.colorType;
            // Rejects None and the zero colour value as a start.
            if (_curType == HexaObjectDefine.ColorType.None || _curType == 0)
            {
                return;
            }

            // The centre block seeds the list without a removability test.
            tmpBlockList.Add(_curBlock);

            #region RightDown
            DataPos selPositionType_2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            // Takes a second RightDown step only if the first one exists. Either missing step
            // leaves the position null, and the else branch below ends the check.
            if (selPositionType_2 != null) selPositionType_2 = ObjectUtils.Instance.GetPositionType(selPositionType_2.x, selPositionType_2.y, ObjectUtils.PositionType.RightDown);
            if (selPositionType_2 != null)
            {
                // This is the far end of the line, added to the list before the middle cell.
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_2.x, selPositionType_2.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion
            #region RightDown
            // The middle cell, one RightDown step from data. After this the list holds centre, far
            // end and middle.
            DataPos selPositionType_3 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);

            if (selPositionType_3 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_3.x, selPositionType_3.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            // First arm, anchored at the middle cell rather than at data, using the Top and Topx2
            // positions given for it.
            DataPos selPositionType_4 = ObjectUtils.Instance.GetPositionType(selPositionType_3.x, selPositionType_3.y, ObjectUtils.PositionType.Top);
            DataPos selPositionType_5 = ObjectUtils.Instance.GetPositionType(selPositionType_3.x, selPositionType_3.y, ObjectUtils.PositionType.Topx2);

            // selPositionType_3 is known to be non-null here, so both positions can be looked up
            // directly; a missing one just skips this arm.
            if (selPositionType_4 != null && selPositionType_5 != null)
            {
                HexaObject _selBlock_4 = CreateManager.Instance.SelectBlockData(selPositionType_4.x, selPositionType_4.y);
                HexaObject _selBlock_5 = CreateManager.Instance.SelectBlockData(selPositionType_5.x, selPositionType_5.y);

                // Both arm blocks must be present, removable and of the centre colour.
                if (_selBlock_4 != null && _selBlock_4.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_5 != null && _selBlock_5.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_4.hexaObjectAttribute.colorType && _curType == _selBlock_5.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_4);
                    tmpBlockList.Add(_selBlock_5);

                    // Adds the five blocks, skipping any already in the caller's list.
                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Flags a match for this pass.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    // Returning here keeps the later arms from overwriting the result.
                    return;
                }
            }

            // Second arm, taken from data itself with the Down and Downx2 positions.
            DataPos selPositionType_6 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            DataPos selPositionType_7 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

            // Skipped if either position is missing.
            if (selPositionType_6 != null && selPositionType_7 != null)
            {
                HexaObject _selBlock_6 = CreateManager.Instance.SelectBlockData(selPositionType_6.x, selPositionType_6.y);
                HexaObject _selBlock_7 = CreateManager.Instance.SelectBlockData(selPositionType_7.x, selPositionType_7.y);

                if (_selBlock_6 != null && _selBlock_6.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_7 != null && _selBlock_7.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_6.hexaObjectAttribute.colorType && _curType == _selBlock_7.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_6);
                    tmpBlockList.Add(_selBlock_7);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Marks the pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }


            // Third arm: two chained RightTop steps from data. The ternary avoids stepping from a
            // null position when the first step leaves the board data.
            DataPos selPositionType_8 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            DataPos selPositionType_9 = selPositionType_8 != null ? ObjectUtils.Instance.GetPositionType(selPositionType_8.x, selPositionType_8.y, ObjectUtils.PositionType.RightTop) : null;

            // Both steps must exist before any block is read.
            if (selPositionType_8 != null && selPositionType_9 != null)
            {
                HexaObject _selBlock_8 = CreateManager.Instance.SelectBlockData(selPositionType_8.x, selPositionType_8.y);
                HexaObject _selBlock_9 = CreateManager.Instance.SelectBlockData(selPositionType_9.x, selPositionType_9.y);

                // Both blocks must be removable and match the centre colour.
                if (_selBlock_8 != null && _selBlock_8.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_9 != null && _selBlock_9.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_8.hexaObjectAttribute.colorType && _curType == _selBlock_9.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_8);
                    tmpBlockList.Add(_selBlock_9);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Flags the match.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }

            // Fourth arm: two chained LeftDown steps from data, guarded the same way as the third
            // arm.
            DataPos selPositionType_10 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos selPositionType_11 = selPositionType_10 != null ? ObjectUtils.Instance.GetPositionType(selPositionType_10.x, selPositionType_10.y, ObjectUtils.PositionType.LeftDown) : null;

            // If this arm also fails, the method ends with resultType unchanged.
            if (selPositionType_10 != null && selPositionType_11 != null)
            {
                HexaObject _selBlock_10 = CreateManager.Instance.SelectBlockData(selPositionType_10.x, selPositionType_10.y);
                HexaObject _selBlock_11 = CreateManager.Instance.SelectBlockData(selPositionType_11.x, selPositionType_11.y);

                if (_selBlock_10 != null && _selBlock_10.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_11 != null && _selBlock_11.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_10.hexaObjectAttribute.colorType && _curType == _selBlock_11.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_10);
                    tmpBlockList.Add(_selBlock_11);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Marks the pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Needs data, its Downx2 cell and its Down cell to share one colour. It then tries four arms
    /// in order: two RightTop steps from the Down cell, then two RightDown, two LeftTop and two
    /// LeftDown steps from data. The first arm that matches gives a five-block TNT match at data.
    /// </summary>
    private void CheckMatchTType_1_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Does nothing if a match was already chosen.
        if (resultType != null) return;

        List<HexaObject> tmpBlockList = new List<HexaObject>();
        HexaObject _curBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);


        // A missing centre block gives no shape.
        if(_curBlock != null)
        {
            HexaObjectDefine.ColorType _curType = _curBlock.hexaObjectAttribute.colorType;
            // None or the zero colour value cannot start a match.
            if (_curType == HexaObjectDefine.ColorType.None || _curType == 0)
            {
                return;
            }

            // The centre block is added first and is not tested for removability.
            tmpBlockList.Add(_curBlock);

            #region Downx2
            // The Downx2 cell must exist and match; otherwise the whole check ends.
            DataPos selPositionType_2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);
            if (selPositionType_2 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_2.x, selPositionType_2.y);

                if(_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            #region Down
            // The Down cell is checked after Downx2. The line in the list is therefore centre,
            // Downx2, Down.
            DataPos selPositionType_3 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
             
            if (selPositionType_3 != null)
            {
                HexaObject _selBlock = CreateManager.Instance.SelectBlockData(selPositionType_3.x, selPositionType_3.y);

                if (_selBlock != null && _selBlock.hexaObjectAttribute.isRemoveAble == true && _curType == _selBlock.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock);
                }
                else
                {
                    tmpBlockList = null;
                    return;
                }
            }
            else
            {
                tmpBlockList = null;
                return;
            }
            #endregion

            // First arm, anchored at the Down cell: one RightTop step and then a second from that
            // cell. The ternary keeps a missing first step from being used as a base.
            DataPos selPositionType_4 = ObjectUtils.Instance.GetPositionType(selPositionType_3.x, selPositionType_3.y, ObjectUtils.PositionType.RightTop);
            DataPos selPositionType_5 = selPositionType_4 != null ? ObjectUtils.Instance.GetPositionType(selPositionType_4.x, selPositionType_4.y, ObjectUtils.PositionType.RightTop) : null;

            if (selPositionType_4 != null && selPositionType_5 != null)
            {
                HexaObject _selBlock_4 = CreateManager.Instance.SelectBlockData(selPositionType_4.x, selPositionType_4.y);
                HexaObject _selBlock_5 = CreateManager.Instance.SelectBlockData(selPositionType_5.x, selPositionType_5.y);

                // Both arm cells need a removable block of the centre colour.
                if (_selBlock_4 != null && _selBlock_4.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_5 != null && _selBlock_5.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_4.hexaObjectAttribute.colorType && _curType == _selBlock_5.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_4);
                    tmpBlockList.Add(_selBlock_5);

                    // Merges the five candidates into the caller's list without duplicates.
                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Flags this pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    // Recorded as TNT at the centre cell, whichever arm matched.
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }

            // Second arm, from data itself: two chained RightDown steps.
            DataPos selPositionType_6 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            DataPos selPositionType_7 = selPositionType_6 != null ? ObjectUtils.Instance.GetPositionType(selPositionType_6.x, selPositionType_6.y, ObjectUtils.PositionType.RightDown) : null;

            // Skipped when either step is missing.
            if (selPositionType_6 != null && selPositionType_7 != null)
            {
                HexaObject _selBlock_6 = CreateManager.Instance.SelectBlockData(selPositionType_6.x, selPositionType_6.y);
                HexaObject _selBlock_7 = CreateManager.Instance.SelectBlockData(selPositionType_7.x, selPositionType_7.y);

                if (_selBlock_6 != null && _selBlock_6.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_7 != null && _selBlock_7.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_6.hexaObjectAttribute.colorType && _curType == _selBlock_7.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_6);
                    tmpBlockList.Add(_selBlock_7);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Marks the pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }


            // Third arm: two chained LeftTop steps from data.
            DataPos selPositionType_8 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos selPositionType_9 = selPositionType_8 != null ? ObjectUtils.Instance.GetPositionType(selPositionType_8.x, selPositionType_8.y, ObjectUtils.PositionType.LeftTop) : null;

            if (selPositionType_8 != null && selPositionType_9 != null)
            {
                HexaObject _selBlock_8 = CreateManager.Instance.SelectBlockData(selPositionType_8.x, selPositionType_8.y);
                HexaObject _selBlock_9 = CreateManager.Instance.SelectBlockData(selPositionType_9.x, selPositionType_9.y);

                if (_selBlock_8 != null && _selBlock_8.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_9 != null && _selBlock_9.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_8.hexaObjectAttribute.colorType && _curType == _selBlock_9.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_8);
                    tmpBlockList.Add(_selBlock_9);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Flags the match for this pass.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    return;
                }
            }

            // Last arm: two chained LeftDown steps from data. If it fails, no TNT is recorded by
            // this check.
            DataPos selPositionType_10 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos selPositionType_11 = selPositionType_10 != null ? ObjectUtils.Instance.GetPositionType(selPositionType_10.x, selPositionType_10.y, ObjectUtils.PositionType.LeftDown) : null;

            if (selPositionType_10 != null && selPositionType_11 != null)
            {
                HexaObject _selBlock_10 = CreateManager.Instance.SelectBlockData(selPositionType_10.x, selPositionType_10.y);
                HexaObject _selBlock_11 = CreateManager.Instance.SelectBlockData(selPositionType_11.x, selPositionType_11.y);

                if (_selBlock_10 != null && _selBlock_10.hexaObjectAttribute.isRemoveAble == true &&
                    _selBlock_11 != null && _selBlock_11.hexaObjectAttribute.isRemoveAble == true &&
                    _curType == _selBlock_10.hexaObjectAttribute.colorType && _curType == _selBlock_11.hexaObjectAttribute.colorType)
                {
                    tmpBlockList.Add(_selBlock_10);
                    tmpBlockList.Add(_selBlock_11);

                    for (int i = 0; i < tmpBlockList.Count; i++)
                    {
                        if (mainMatchList.Contains(tmpBlockList[i]) == false)
                        {
                            mainMatchList.Add(tmpBlockList[i]);
                        }
                    }
                    // Marks the pass as matched.
                    allMatched = true;

                    resultType = new Data_SpecialMatch();
                    resultType.sourceBlocks = new List<HexaObject>();
                    resultType.sourceBlocks.AddRange(tmpBlockList);
                    resultType.posX = data.x;
                    resultType.posY = data.y;
                    resultType.specialMatchColorType = _curType;
                    resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
                    // Returning is the last step either way. It is kept so that every success path
                    // ends as soon as resultType is set.
                    return;
                }
            }
        }
    }
}
