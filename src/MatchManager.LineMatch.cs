/*
 * Detects straight-line matches on the hex board around a single cell. Blocks come from
 * CreateManager.Instance.SelectBlockData and neighbour cells from
 * ObjectUtils.Instance.GetPositionType, which returns null past the board edge. Each detector
 * collects same-colour removable blocks along one axis and merges them into the caller's
 * mainMatchList, skipping blocks already there, and sets the shared allMatched flag. The five-run
 * and four-cell detectors also fill the ref Data_SpecialMatch resultType with the special block to
 * create at the origin cell. Several detectors return at once when resultType is already set, so a
 * chain of calls keeps the first special result, while the three-in-a-row checks only add blocks
 * and never touch resultType.
 */
using System.Collections.Generic;
using HexaPuzzle;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using static Data_Setting;
using static HexaObjectDefine;
using static MoveManager;
using static ObjectUtils;
using Random = UnityEngine.Random;

public partial class MatchManager : Singleton<MatchManager>
{
    #region  Col 가 5개인 Vertical Line 매칭.
    /// <summary>
    /// Col 가 5개인 Vertical Line 매칭.
    /// </summary>
    /// <param name="mainMatchList">Block Data</param>
    /// <param name="_x">Block Position x</param>
    /// <param name="_y">Block Position y</param>
    /// <param name="resultType">Streak Match Result.</param>
    private void colStreak_1(ref List<HexaObject> mainMatchList, int _x, int _y, ref Data_SpecialMatch resultType)
    {
        // The origin block anchors the run; an empty cell returns with mainMatchList and
        // resultType unchanged. Unlike the row and diagonal streaks, this method doesn't return
        // early when resultType is already set, so a five-run here replaces any earlier result.
        var mainBlock = CreateManager.Instance.SelectBlockData(_x, _y);
        if (mainBlock == null)
        {
            return;
        }

        // Colourless and ColorLock blocks can't start a streak. Only the colour of the origin is
        // tested here; its isRemoveAble flag is not, while every neighbour must be removable.
        var mainBlockType = mainBlock.hexaObjectAttribute.colorType;
        if (mainBlockType == ColorType.None || mainBlockType == ColorType.ColorLock)
        {
            return;
        }

        // matchList starts with the origin, so a count of 5 means the origin plus four neighbours
        // in the column, split in any way between above and below.
        var matchList = new List<HexaObject>();
        matchList.Add(mainBlock);
        DataPos topPos = ObjectUtils.Instance.GetPositionType(_x, _y, PositionType.Top);
        HexaObject topBlock = null;
        DataPos downPos = ObjectUtils.Instance.GetPositionType(_x, _y, PositionType.Down);
        HexaObject downBlock = null;
        // Walks upward until the board edge (null position), an empty cell, a non-removable block
        // or a different colour. topPos is moved on before the block is added, so each pass tests
        // the next cell up.
        while (topPos != null)
        {
            topBlock = CreateManager.Instance.SelectBlockData(topPos.x, topPos.y);
            if (topBlock != null && topBlock.hexaObjectAttribute.isRemoveAble &&
                topBlock.hexaObjectAttribute.colorType == mainBlockType)
            {
                topPos = ObjectUtils.Instance.GetPositionType(topPos.x, topPos.y, PositionType.Top);
                matchList.Add(topBlock);
            }
            else
            {
                break;
            }
        }

        // Same walk downward; the two walks together give the whole contiguous column run through
        // the origin, e.g. 2 above plus 2 below plus the origin gives 5.
        while (downPos != null)
        {
            downBlock = CreateManager.Instance.SelectBlockData(downPos.x, downPos.y);
            if (downBlock != null && downBlock.hexaObjectAttribute.isRemoveAble &&
                downBlock.hexaObjectAttribute.colorType == mainBlockType)
            {
                downPos = ObjectUtils.Instance.GetPositionType(downPos.x, downPos.y, PositionType.Down);
                matchList.Add(downBlock);
            }
            else
            {
                break;
            }
        }

        // Five or more qualifies; a run of 4 or fewer leaves every output of this method
        // unchanged.
        if (matchList.Count >= 5)
        {
            // Splash-tile conversion runs on this run's blocks before they join mainMatchList.
            if (CheckSplashTile(matchList))
            {
                ChangeSplashTile(matchList);
            }

            // Merges by reference and skips blocks an earlier detector already collected, so a
            // block shared by two lines appears in mainMatchList once.
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!(mainMatchList.Contains(matchList[i])))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            // The result is a colourless UFO at the origin cell. sourceBlocks is its own list
            // holding only this run, separate from mainMatchList, which may also hold blocks from
            // other lines.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = _x;
            resultType.posY = _y;
            resultType.specialMatchType = BlockType.UFO;
            resultType.specialMatchColorType = ColorType.None;
        }
    }
    #endregion
    #region Row 가 5개인 Horizontal Line 매칭.

    /// <summary>
    /// Row 가 5개인 Horizontal Line 매칭.
    /// </summary>
    /// <param name="mainMatchList">Block Data</param>
    /// <param name="_x">Block Position x</param>
    /// <param name="_y">Block Position y</param>
    /// <param name="resultType">Streak Match Result.</param>
    private void rowStreak_1_1(ref List<HexaObject> mainMatchList, int _x, int _y, ref Data_SpecialMatch resultType)
    {
        // A special result found earlier wins: the method then does nothing at all, not even
        // merging this row's blocks into mainMatchList.
        if (resultType != null)
        {
            return;
        }

        var mainBlock = CreateManager.Instance.SelectBlockData(_x, _y);
        if (mainBlock == null)
        {
            return;
        }

        var mainBlockType = mainBlock.hexaObjectAttribute.colorType;
        if (mainBlockType == ColorType.None || mainBlockType == ColorType.ColorLock)
        {
            return;
        }

        if (mainBlockType == ColorType.None || mainBlockType == ColorType.ColorLock)
        {
            return;
        }

        // Same scheme as the column streak, but along the Left/Right axis; the origin counts as
        // the first of the five.
        var matchList = new List<HexaObject>();
        matchList.Add(mainBlock);
        DataPos leftPos = ObjectUtils.Instance.GetPositionType(_x, _y, PositionType.Left);
        HexaObject leftBlock = null;
        DataPos rightPos = ObjectUtils.Instance.GetPositionType(_x, _y, PositionType.Right);
        HexaObject rightBlock = null;
        // Walks left until the board edge, an empty cell, a non-removable block or another colour
        // stops it.
        while (leftPos != null)
        {
            leftBlock = CreateManager.Instance.SelectBlockData(leftPos.x, leftPos.y);
            if (leftBlock != null && leftBlock.hexaObjectAttribute.isRemoveAble &&
                leftBlock.hexaObjectAttribute.colorType == mainBlockType)
            {
                leftPos = ObjectUtils.Instance.GetPositionType(leftPos.x, leftPos.y, PositionType.Left);
                matchList.Add(leftBlock);
            }
            else
            {
                break;
            }
        }

        // Walks right the same way; e.g. 1 to the left, 3 to the right and the origin give 5 and
        // qualify.
        while (rightPos != null)
        {
            rightBlock = CreateManager.Instance.SelectBlockData(rightPos.x, rightPos.y);
            if (rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble &&
                rightBlock.hexaObjectAttribute.colorType == mainBlockType)
            {
                rightPos = ObjectUtils.Instance.GetPositionType(rightPos.x, rightPos.y, PositionType.Right);
                matchList.Add(rightBlock);
            }
            else
            {
                break;
            }
        }

        // Runs of 4 or fewer in this row leave mainMatchList, allMatched and resultType unchanged.
        if (matchList.Count >= 5)
        {
            if (CheckSplashTile(matchList))
            {
                ChangeSplashTile(matchList);
            }

            for (int i = 0; i < matchList.Count; i++)
            {
                if (!(mainMatchList.Contains(matchList[i])))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            // Same colourless UFO result as the vertical case, anchored at the origin cell.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = _x;
            resultType.posY = _y;
            resultType.specialMatchType = BlockType.UFO;
            resultType.specialMatchColorType = ColorType.None;
        }
    }
    #endregion

    #region Row 가 5개인 Cross Line 매칭.

    /// <summary>
    /// Row 가 5개인 Cross Line 매칭.
    /// </summary>
    /// <param name="mainMatchList">Block Data</param>
    /// <param name="_x">Block Position x</param>
    /// <param name="_y">Block Position y</param>
    /// <param name="resultType">Streak Match Result.</param>
    private void rowStreak_2_1(ref List<HexaObject> mainMatchList, int _x, int _y, ref Data_SpecialMatch resultType)
    {
        // Skips entirely when an earlier detector already produced a special result.
        if (resultType != null)
        {
            return;
        }

        var mainBlock = CreateManager.Instance.SelectBlockData(_x, _y);
        if (mainBlock == null)
        {
            return;
        }

        var mainBlockType = mainBlock.hexaObjectAttribute.colorType;
        if (mainBlockType == ColorType.None || mainBlockType == ColorType.ColorLock)
        {
            return;
        }

        var matchList = new List<HexaObject>();
        matchList.Add(mainBlock);
        // This streak follows the LeftTop–RightDown diagonal through the origin rather than a row.
        DataPos leftTopPos = ObjectUtils.Instance.GetPositionType(_x, _y, PositionType.LeftTop);
        HexaObject leftTopBlock = null;
        DataPos rightDownPos = ObjectUtils.Instance.GetPositionType(_x, _y, PositionType.RightDown);
        HexaObject rightDownBlock = null;
        // Walks toward LeftTop with the same stop rules as the row and column walks.
        while (leftTopPos != null)
        {
            leftTopBlock = CreateManager.Instance.SelectBlockData(leftTopPos.x, leftTopPos.y);
            if (leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble &&
                leftTopBlock.hexaObjectAttribute.colorType == mainBlockType)
            {
                leftTopPos = ObjectUtils.Instance.GetPositionType(leftTopPos.x, leftTopPos.y, PositionType.LeftTop);
                matchList.Add(leftTopBlock);
            }
            else
            {
                break;
            }
        }

        // Walks toward RightDown; both diagonal halves plus the origin must reach five.
        while (rightDownPos != null)
        {
            rightDownBlock = CreateManager.Instance.SelectBlockData(rightDownPos.x, rightDownPos.y);
            if (rightDownBlock != null && rightDownBlock.hexaObjectAttribute.isRemoveAble &&
                rightDownBlock.hexaObjectAttribute.colorType == mainBlockType)
            {
                rightDownPos = ObjectUtils.Instance.GetPositionType(rightDownPos.x, rightDownPos.y, PositionType.RightDown);
                matchList.Add(rightDownBlock);
            }
            else
            {
                break;
            }
        }

        // Unlike the row and column streaks, this diagonal branch does no splash-tile check before
        // merging.
        if (matchList.Count >= 5)
        {
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!(mainMatchList.Contains(matchList[i])))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }

            // Produces the same colourless UFO at the origin as the other five-runs.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = _x;
            resultType.posY = _y;
            resultType.specialMatchType = BlockType.UFO;
            resultType.specialMatchColorType = ColorType.None;
        }
    }
    #endregion
    
    /// <summary>
    /// 4줄
    /// </summary>
    /// <param name="data"></param>
    public void CheckMatch_4LineMatch(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Nothing runs once a special result exists. The four sub-checks then all run in turn;
        // none of them tests resultType, so when several match, the last one to match decides
        // resultType while mainMatchList gathers the blocks of all of them. Example: five
        // same-colour blocks in a column centred on the origin match both the Top/Topx2/Down and
        // the Top/Down/Downx2 patterns; mainMatchList gets 5 distinct blocks and resultType comes
        // from the second.
        if (resultType != null){
            return;
        }
        
        // X-1 O X-2 O X-3 O X-4 +   
        CheckMatch_4LineMatch_1_1(ref mainMatchList, data, ref resultType);
        
        // X-1 O X-2 O X-3 + X-4 O   
        CheckMatch_4LineMatch_1_2(ref mainMatchList, data, ref resultType);
        
        // X-1 + X-2 O X-3 O X-4 O   
        CheckMatch_4LineMatch_1_3(ref mainMatchList, data, ref resultType);
        
        // X-1 O X-2 + X-3 O X-4 O   
        CheckMatch_4LineMatch_1_4(ref mainMatchList, data, ref resultType);

    }
    
    /// <summary>
    /// Runs the Left/Right check and then the Top/Down check from one cell. Each adds its own line
    /// independently, so a cross or corner shape through the cell adds both arms with the shared
    /// origin once; neither touches resultType.
    /// </summary>
    public void CheckMatch_3LineMatch(ref List<HexaObject> mainMatchList, DataPos data)
    {
        CheckMatchLine_HorizonTal(ref mainMatchList, data);
        CheckMatchLine_Vertical(ref mainMatchList, data);
        
        
    }

    /// <summary>
    /// Collects the contiguous same-colour run through the cell along Left/Right and keeps it only
    /// when it has at least three blocks.
    /// </summary>
    private void CheckMatchLine_HorizonTal(ref List<HexaObject> mainMatchList, DataPos _data)
    {
        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x,_data.y);
        // An empty cell or a non-removable origin adds nothing to mainMatchList.
        if (blockData != null && blockData.hexaObjectAttribute.isRemoveAble)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;
            // checkList was just created, so the origin is always its first entry.
            if (!(checkList.Contains(blockData)))
            {
                checkList.Add(blockData);    
            }

            
            // A colourless origin isn't extended, so its list stays at one block and is discarded
            // below.
            if (matchColor != ColorType.None)
            {
                // The helper grows checkList in place through the ref parameter.
                CheckMatchLine_LeftTopRightDown_Rotation(_data, matchColor, ref checkList);
            }

            // Three or more qualifies, e.g. the origin with one match on each side, or two matches
            // on one side.
            if (checkList.Count >= 3)
            {
                allMatched = true;
                // Only the origin block gets isPoint; the other members of the run are not marked.
                blockData.hexaObjectAttribute.isPoint = true;
                if (CheckSplashTile(checkList))
                {
                    ChangeSplashTile(checkList);
                }
            }
            else
            {
                // Setting the list to null is what makes the merge step below skip this line.
                checkList = null;
            }
        }
        else
        {
            checkList = null;
        }

        // A null mainMatchList is tolerated here: the line is found and flags are set, but nothing
        // is merged.
        if (checkList != null && mainMatchList != null)
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }
        }
    }
    
    /// <summary>
    /// Recursive flood from data along Left and Right. Each accepted neighbour is added before
    /// recursing, and the Contains test stops the walk from turning back onto listed cells, so
    /// recursion depth grows with run length. Example: origin in column 3 with matches in 2 and 4:
    /// the left step adds 2, recursion from 2 finds 1 unmatched and 3 already listed; then the
    /// right step adds 4.
    /// </summary>
    private void CheckMatchLine_LeftTopRightDown_Rotation(DataPos data, ColorType matchColor, ref List<HexaObject> matchList)
    {
        DataPos pos = ObjectUtils.Instance.GetPositionType(data.x, data.y, PositionType.Left);
        HexaObject nextBlockData;
        if (pos != null)
        {
            nextBlockData = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            if (nextBlockData != null &&
                nextBlockData.hexaObjectAttribute.colorType == matchColor &&
                nextBlockData.hexaObjectAttribute.isRemoveAble &&
                !(matchList.Contains(nextBlockData)))
            {
                matchList.Add(nextBlockData);
                CheckMatchLine_LeftTopRightDown_Rotation(pos, matchColor, ref matchList);
            }
        }

        // The right-hand step runs after the whole left side is explored; cells the left recursion
        // already added fail the Contains test.
        pos = ObjectUtils.Instance.GetPositionType(data.x, data.y, PositionType.Right);
        if (pos != null)
        {
            nextBlockData = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            if (nextBlockData != null &&
                nextBlockData.hexaObjectAttribute.colorType == matchColor &&
                nextBlockData.hexaObjectAttribute.isRemoveAble &&
                !(matchList.Contains(nextBlockData)))
            {
                matchList.Add(nextBlockData);
                CheckMatchLine_LeftTopRightDown_Rotation(pos, matchColor, ref matchList);
            }
        }
    }
    
     /// <summary>
     /// Vertical twin of the horizontal check: same three-block threshold, isPoint marking and
     /// null-based merge skip, along Top/Down.
     /// </summary>
     private void CheckMatchLine_Vertical(ref List<HexaObject> mainMatchList, DataPos data)
    {
        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(data.x, data.y);
        
        // An empty cell or a non-removable origin contributes nothing.
        if (blockData != null && blockData.hexaObjectAttribute.isRemoveAble)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;
            if (!(checkList.Contains(blockData)))
            {
                checkList.Add(blockData);    
            }

            
            // Colourless origins are not extended, so they can never reach three.
            if (matchColor != ColorType.None)
            {
                CheckMatchLine_Vertical_Rotation(data, matchColor, ref checkList);
            }

            // Example: origin with one match above and one below gives 3 and qualifies.
            if (checkList.Count >= 3)
            {
                allMatched = true;
                // As in the horizontal case, only the origin gets isPoint.
                blockData.hexaObjectAttribute.isPoint = true;
                if (CheckSplashTile(checkList))
                {
                    ChangeSplashTile(checkList);
                }
            }
            else
            {
                checkList = null;
            }
        }
        else
        {
            checkList = null;
        }

        // Skipped when the run was too short or mainMatchList is null.
        if (checkList != null && mainMatchList != null)
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }
        }
    }
    
    /// <summary>
    /// Recursive flood along Top and Down; the Contains test keeps it from revisiting cells, so
    /// every same-colour removable cell in the column run is added exactly once.
    /// </summary>
    private void CheckMatchLine_Vertical_Rotation(DataPos data, ColorType matchColor, ref List<HexaObject> matchList)
    {
        DataPos pos = ObjectUtils.Instance.GetPositionType(data.x, data.y, PositionType.Top);
        HexaObject nextBlockData;
        if (pos != null)
        {
            nextBlockData = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            if (nextBlockData != null &&
                nextBlockData.hexaObjectAttribute.colorType == matchColor &&
                nextBlockData.hexaObjectAttribute.isRemoveAble &&
                !(matchList.Contains(nextBlockData)))
            {
                matchList.Add(nextBlockData);
                CheckMatchLine_Vertical_Rotation(pos, matchColor, ref matchList);
            }
        }

        // The downward step runs after the upward side is fully explored.
        pos = ObjectUtils.Instance.GetPositionType(data.x, data.y, PositionType.Down);
        if (pos != null)
        {
            nextBlockData = CreateManager.Instance.SelectBlockData(pos.x, pos.y);
            if (nextBlockData != null &&
                nextBlockData.hexaObjectAttribute.colorType == matchColor &&
                nextBlockData.hexaObjectAttribute.isRemoveAble &&
                !(matchList.Contains(nextBlockData)))
            {
                matchList.Add(nextBlockData);
                CheckMatchLine_Vertical_Rotation(pos, matchColor, ref matchList);
            }
        }
    }
    
    /// <summary>
    ///  4줄
    /// </summary>
    /// <param name="_data"></param>
    void CheckMatch_4LineMatch_1_1(ref List<HexaObject> mainMatchList, DataPos _data, ref Data_SpecialMatch resultType)
    {

        // Fixed four-cell pattern: origin, Top, Topx2 and Down, so the origin is third from the
        // top of a vertical run of four.
        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x, _data.y);

        // With an empty origin cell checkList stays empty, the Count test below fails and nothing
        // changes.
        if (blockData != null)
        {
            // The origin colour is used as it is: unlike the streak methods, None and ColorLock
            // are not filtered and the origin's isRemoveAble isn't checked.
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;

            checkList.Add( blockData);
            DataPos checkPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Top);
            DataPos secondCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Topx2);
            DataPos thirdCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Down);
            // Any of the three pattern cells lying off the board ends the check.
            if (checkPos != null && secondCheckPos != null && thirdCheckPos != null)
            {
                HexaObject checkBlockData = CreateManager.Instance.SelectBlockData(checkPos.x, checkPos.y);
                HexaObject secondCheckBlock = CreateManager.Instance.SelectBlockData(secondCheckPos.x, secondCheckPos.y);
                HexaObject thirdCheckBlock = CreateManager.Instance.SelectBlockData(thirdCheckPos.x, thirdCheckPos.y);
                // All three neighbours must exist, be removable and share the origin's colour; any
                // failure returns without touching the outputs.
                if (checkBlockData != null && checkBlockData.hexaObjectAttribute.isRemoveAble &&
                    matchColor == checkBlockData.hexaObjectAttribute.colorType &&
                    secondCheckBlock != null && secondCheckBlock.hexaObjectAttribute.isRemoveAble && matchColor ==
                    secondCheckBlock
                        .hexaObjectAttribute.colorType && thirdCheckBlock != null &&
                    thirdCheckBlock.hexaObjectAttribute.isRemoveAble &&
                    matchColor == thirdCheckBlock.hexaObjectAttribute.colorType)
                {
                    checkList.Add(checkBlockData);
                    checkList.Add(secondCheckBlock);
                    checkList.Add(thirdCheckBlock);
                }
                else
                {
                    checkList = null;
                    return;
                }
            }
            else
            {
                checkList = null;
                return;
            }
        }

        // Reached with four entries only after a full match, because every failing branch returns
        // first.
        if (checkList.Count == 4)
        {
            // Splash-tile conversion is applied to the four blocks before merging.
            if (CheckSplashTile(checkList))
            {
                ChangeSplashTile(checkList);
            }

            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }

            // The result is a VerticalRocket of the origin's colour placed at the origin cell.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(checkList);
            resultType.posX = _data.x;
            resultType.posY = _data.y;
            resultType.specialMatchColorType = blockData.hexaObjectAttribute.colorType;
            resultType.specialMatchType =  BlockType.VerticalRocket;
        }

    }

    /// <summary>
    /// Pattern origin, Top, Down and Downx2: the origin is second from the top of a vertical run of
    /// four.
    /// </summary>
    void CheckMatch_4LineMatch_1_2(ref List<HexaObject> mainMatchList, DataPos _data, ref Data_SpecialMatch resultType)
    {

        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x, _data.y);

        if (blockData != null)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;

            checkList.Add( blockData);
            DataPos checkPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Top);
            DataPos secondCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Down);
            DataPos thirdCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Downx2);
            // All three cells must be on the board; otherwise the method returns with no effect.
            if (checkPos != null && secondCheckPos != null && thirdCheckPos != null)
            {
                HexaObject checkBlockData = CreateManager.Instance.SelectBlockData(checkPos.x, checkPos.y);
                HexaObject secondCheckBlock = CreateManager.Instance.SelectBlockData(secondCheckPos.x, secondCheckPos.y);
                HexaObject thirdCheckBlock = CreateManager.Instance.SelectBlockData(thirdCheckPos.x, thirdCheckPos.y);
                // Every pattern cell must hold a removable block of the origin's colour.
                if (checkBlockData != null && checkBlockData.hexaObjectAttribute.isRemoveAble &&
                    matchColor == checkBlockData.hexaObjectAttribute.colorType &&
                    secondCheckBlock != null && secondCheckBlock.hexaObjectAttribute.isRemoveAble && matchColor ==
                    secondCheckBlock
                        .hexaObjectAttribute.colorType && thirdCheckBlock != null &&
                    thirdCheckBlock.hexaObjectAttribute.isRemoveAble &&
                    matchColor == thirdCheckBlock.hexaObjectAttribute.colorType)
                {
                    checkList.Add(checkBlockData);
                    checkList.Add(secondCheckBlock);
                    checkList.Add(thirdCheckBlock);
                }
                else
                {
                    checkList = null;
                    return;
                }
            }
            else
            {
                checkList = null;
                return;
            }
        }

        // Only a full four-block match gets here.
        if (checkList.Count == 4)
        {
            if (CheckSplashTile(checkList))
            {
                ChangeSplashTile(checkList);
            }

            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }

            // Also yields a VerticalRocket of the origin's colour at the origin cell.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(checkList);
            resultType.posX = _data.x;
            resultType.posY = _data.y;
            resultType.specialMatchColorType = blockData.hexaObjectAttribute.colorType;
            resultType.specialMatchType =  BlockType.VerticalRocket;
        }

    }

    /// <summary>
    /// Pattern LeftX2, Left, origin and Right: the origin is third from the left of a horizontal
    /// run of four.
    /// </summary>
    void CheckMatch_4LineMatch_1_3(ref List<HexaObject> mainMatchList, DataPos _data, ref Data_SpecialMatch resultType)
    {

        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x, _data.y);

        if (blockData != null)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;

            checkList.Add( blockData);
            DataPos checkPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Left);
            DataPos secondCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.LeftX2);
            DataPos thirdCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Right);
            // Any pattern cell off the board ends the check.
            if (checkPos != null && secondCheckPos != null && thirdCheckPos != null)
            {
                HexaObject checkBlockData = CreateManager.Instance.SelectBlockData(checkPos.x, checkPos.y);
                HexaObject secondCheckBlock = CreateManager.Instance.SelectBlockData(secondCheckPos.x, secondCheckPos.y);
                HexaObject thirdCheckBlock = CreateManager.Instance.SelectBlockData(thirdCheckPos.x, thirdCheckPos.y);
                if (checkBlockData != null && checkBlockData.hexaObjectAttribute.isRemoveAble &&
                    matchColor == checkBlockData.hexaObjectAttribute.colorType &&
                    secondCheckBlock != null && secondCheckBlock.hexaObjectAttribute.isRemoveAble && matchColor ==
                    secondCheckBlock
                        .hexaObjectAttribute.colorType && thirdCheckBlock != null &&
                    thirdCheckBlock.hexaObjectAttribute.isRemoveAble &&
                    matchColor == thirdCheckBlock.hexaObjectAttribute.colorType)
                {
                    checkList.Add(checkBlockData);
                    checkList.Add(secondCheckBlock);
                    checkList.Add(thirdCheckBlock);
                }
                else
                {
                    checkList = null;
                    return;
                }
            }
            else
            {
                checkList = null;
                return;
            }
        }

        // Only a full four-block match gets here.
        if (checkList.Count == 4)
        {
            if (CheckSplashTile(checkList))
            {
                ChangeSplashTile(checkList);
            }

            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }

            // A horizontal run of four yields a HorizontalRocket of the origin's colour.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(checkList);
            resultType.posX = _data.x;
            resultType.posY = _data.y;
            resultType.specialMatchColorType = blockData.hexaObjectAttribute.colorType;
            resultType.specialMatchType =  BlockType.HorizontalRocket;
        }

    }

    /// <summary>
    /// Pattern Left, origin, Right and Rightx2: the origin is second from the left of a horizontal
    /// run of four.
    /// </summary>
    void CheckMatch_4LineMatch_1_4(ref List<HexaObject> mainMatchList, DataPos _data, ref Data_SpecialMatch resultType)
    {

        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x, _data.y);

        if (blockData != null)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;

            checkList.Add( blockData);
            DataPos checkPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Left);
            DataPos secondCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Right);
            DataPos thirdCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.Rightx2);
            // Any pattern cell off the board ends the check.
            if (checkPos != null && secondCheckPos != null && thirdCheckPos != null)
            {
                HexaObject checkBlockData = CreateManager.Instance.SelectBlockData(checkPos.x, checkPos.y);
                HexaObject secondCheckBlock = CreateManager.Instance.SelectBlockData(secondCheckPos.x, secondCheckPos.y);
                HexaObject thirdCheckBlock = CreateManager.Instance.SelectBlockData(thirdCheckPos.x, thirdCheckPos.y);
                if (checkBlockData != null && checkBlockData.hexaObjectAttribute.isRemoveAble &&
                    matchColor == checkBlockData.hexaObjectAttribute.colorType &&
                    secondCheckBlock != null && secondCheckBlock.hexaObjectAttribute.isRemoveAble && matchColor ==
                    secondCheckBlock
                        .hexaObjectAttribute.colorType && thirdCheckBlock != null &&
                    thirdCheckBlock.hexaObjectAttribute.isRemoveAble &&
                    matchColor == thirdCheckBlock.hexaObjectAttribute.colorType)
                {
                    checkList.Add(checkBlockData);
                    checkList.Add(secondCheckBlock);
                    checkList.Add(thirdCheckBlock);
                }
                else
                {
                    checkList = null;
                    return;
                }
            }
            else
            {
                checkList = null;
                return;
            }
        }

        // Only a full four-block match gets here.
        if (checkList.Count == 4)
        {
            if (CheckSplashTile(checkList))
            {
                ChangeSplashTile(checkList);
            }

            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }

            // Yields a HorizontalRocket of the origin's colour at the origin cell.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(checkList);
            resultType.posX = _data.x;
            resultType.posY = _data.y;
            resultType.specialMatchColorType = blockData.hexaObjectAttribute.colorType;
            resultType.specialMatchType =  BlockType.HorizontalRocket;
        }

    }

     /// <summary>
     /// Four-cell check along the LeftDown/RightTop diagonal; the rocket direction comes from how
     /// the move was made, not from the axis of the line.
     /// </summary>
     void CheckMatch_4LineMatch_1_5(ref List<HexaObject> mainMatchList, DataPos _data, ref Data_SpecialMatch resultType)
    {
         
        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x, _data.y);

        if (blockData != null)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;

            checkList.Add( blockData);
            DataPos checkPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.LeftDown);
            DataPos secondCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.LeftDown);
            DataPos thirdCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.RightTop);
            if (checkPos != null && secondCheckPos != null && thirdCheckPos != null)
            {
                HexaObject checkBlockData = CreateManager.Instance.SelectBlockData(checkPos.x, checkPos.y);
                HexaObject secondCheckBlock = CreateManager.Instance.SelectBlockData(secondCheckPos.x, secondCheckPos.y);
                HexaObject thirdCheckBlock = CreateManager.Instance.SelectBlockData(thirdCheckPos.x, thirdCheckPos.y);
                if (checkBlockData != null && checkBlockData.hexaObjectAttribute.isRemoveAble &&
                    matchColor == checkBlockData.hexaObjectAttribute.colorType &&
                    secondCheckBlock != null && secondCheckBlock.hexaObjectAttribute.isRemoveAble && matchColor ==
                    secondCheckBlock
                        .hexaObjectAttribute.colorType && thirdCheckBlock != null &&
                    thirdCheckBlock.hexaObjectAttribute.isRemoveAble &&
                    matchColor == thirdCheckBlock.hexaObjectAttribute.colorType)
                {
                    checkList.Add(checkBlockData);
                    checkList.Add(secondCheckBlock);
                    checkList.Add(thirdCheckBlock);
                }
                else
                {
                    checkList = null;
                    return;
                }
            }
            else
            {
                checkList = null;
                return;
            }
        }

        // This branch merges without any splash-tile check.
        if (checkList.Count == 4)
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }

            // Colour and position come from the origin, as in the other four-cell checks.
            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(checkList);
            resultType.posX = _data.x;
            resultType.posY = _data.y;
            resultType.specialMatchColorType = blockData.hexaObjectAttribute.colorType;

            // Blocks that arrived by dropping always give a VerticalRocket.
            if (Singleton<MoveManager>.Instance.blockMovePositionType == BlockMovePositionType.Drop)
            {
                resultType.specialMatchType =  BlockType.VerticalRocket;

            }
            else
            {
                // For swipes the rocket runs across the swipe axis: Top/Down swipes give
                // HorizontalRocket and Left/Right swipes give VerticalRocket. Any other direction
                // leaves specialMatchType at its default.
                switch (Singleton<MoveManager>.Instance.swipeDirection)
                {
                    case PositionType.Top:
                    case PositionType.Down:
                        resultType.specialMatchType =  BlockType.HorizontalRocket;
                        break;
                    case PositionType.Right:
                    case PositionType.Left:
                        resultType.specialMatchType =  BlockType.VerticalRocket;
                        break;        
                }
            }
        }
    }
     
     
    /// <summary>
    /// Four-cell check along the LeftTop/RightDown diagonal; the rocket type depends only on the
    /// last swipe direction.
    /// </summary>
    void CheckMatch_4LineMatch_1_6(ref List<HexaObject> mainMatchList, DataPos _data, ref Data_SpecialMatch resultType)
    {
        List<HexaObject> checkList = new List<HexaObject>();
        HexaObject blockData = CreateManager.Instance.SelectBlockData(_data.x, _data.y);

        if (blockData != null)
        {
            ColorType matchColor = blockData.hexaObjectAttribute.colorType;
            checkList.Add( blockData);
            DataPos checkPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.LeftTop);
            DataPos secondCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.LeftTop);
            DataPos thirdCheckPos = ObjectUtils.Instance.GetPositionType(_data.x, _data.y, PositionType.RightDown);
            if (checkPos != null && secondCheckPos != null && thirdCheckPos != null)
            {
                HexaObject checkBlockData = CreateManager.Instance.SelectBlockData(checkPos.x, checkPos.y);
                HexaObject secondCheckBlock = CreateManager.Instance.SelectBlockData(secondCheckPos.x, secondCheckPos.y);
                HexaObject thirdCheckBlock = CreateManager.Instance.SelectBlockData(thirdCheckPos.x, thirdCheckPos.y);
                if (checkBlockData != null && checkBlockData.hexaObjectAttribute.isRemoveAble &&
                    matchColor == checkBlockData.hexaObjectAttribute.colorType &&
                    secondCheckBlock != null && secondCheckBlock.hexaObjectAttribute.isRemoveAble && matchColor ==
                    secondCheckBlock
                        .hexaObjectAttribute.colorType && thirdCheckBlock != null &&
                    thirdCheckBlock.hexaObjectAttribute.isRemoveAble &&
                    matchColor == thirdCheckBlock.hexaObjectAttribute.colorType)
                {
                    checkList.Add(checkBlockData);
                    checkList.Add(secondCheckBlock);
                    checkList.Add(thirdCheckBlock);
                }
                else
                {
                    checkList = null;
                    return;
                }
            }
            else
            {
                checkList = null;
                return;
            }
        }

        // As in the other diagonal check, blocks are merged without a splash-tile check.
        if (checkList.Count == 4)
        {
            for (int i = 0; i < checkList.Count; i++)
            {
                if (!(mainMatchList.Contains(checkList[i])))
                {
                    mainMatchList.Add(checkList[i]);
                }
            }

            this.allMatched = true;
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(checkList);
            resultType.posX = _data.x;
            resultType.posY = _data.y;
            resultType.specialMatchColorType = blockData.hexaObjectAttribute.colorType;
            Debug.LogError( Singleton<MoveManager>.Instance.swipeDirection);
            // Top/Down swipes give HorizontalRocket and Left/Right swipes give VerticalRocket;
            // there is no Drop case here, and any other direction leaves specialMatchType at its
            // default.
            switch (Singleton<MoveManager>.Instance.swipeDirection)
            {
                case PositionType.Top:
                case PositionType.Down:
                    resultType.specialMatchType =  BlockType.HorizontalRocket;
                    break;
                case PositionType.Right:
                case PositionType.Left:
                    resultType.specialMatchType =  BlockType.VerticalRocket;
                    break;       
            }
        }
    }
    
}
