/*
 * Describes one suggested move: the blocks that would match, the block to swipe (moveBlock), the
 * block it swaps with (targetBlock), the swipe direction and the match color. ShowHintMotion plays
 * each block's hint motion and adds one looping nudge tween along the swipe axis. When forced, it
 * also shows the blocker and marks the blocks and their tiles for the tutorial. StopHintMotion
 * undoes both: it pauses and drops the tween, stops each block's motion and resets the tutorial
 * marks on blocks and tiles. Callers fill the list through setHintAbleBlock and set moveBlock and
 * targetBlock before calling ShowHintMotion.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HintList
{
    /// <summary>
    /// Blocks that take part in the hinted match; ShowHintMotion reads and may reorder it.
    /// </summary>
    public List<HexaObject> hintAbleList;
    public HexaObject moveBlock;
    public HexaObject targetBlock;

    public bool isFly = false;
    public bool isRocket = false;
    public bool isTNT = false;
    public bool isUFO = false;
    public bool isTurtle = false;

    public bool isSpecialSpcial = false;

    public ObjectUtils.PositionType swipeDirection;

    /// <summary>
    /// Match color; a swap block already of this color gets the nudge tween instead of the hint
    /// motion.
    /// </summary>
    public HexaObjectDefine.ColorType color = HexaObjectDefine.ColorType.None;

    /// <summary>
    /// The single looping nudge tween; it is reused through Restart while it is not null.
    /// </summary>
    Sequence tr1;
    Sequence tr2;

    public HintList()
    {
        hintAbleList = new List<HexaObject>();
        color = HexaObjectDefine.ColorType.None;
    }

    public void setHintAbleBlock(HexaObject block)
    {
        hintAbleList.Add(block);
    }

    public void ShowHintMotion(bool isForce)
    {
        bool hintAbleEx = false;
        // With more than two blocks, both swap blocks are taken out so they can be handled by
        // color, then appended back (target, then move) so the later passes still reach them.
        if(hintAbleList.Count > 2)
        {
            hintAbleEx = true;
            if (hintAbleList.Contains(moveBlock)) { hintAbleList.Remove(moveBlock); }
            if (hintAbleList.Contains(targetBlock)) { hintAbleList.Remove(targetBlock); }

            for (int i = 0; i < hintAbleList.Count; i++) { hintAbleList[i].ShowHintMotion(); }

            // A swap block of another color shows the hint motion; one of the match color stops
            // it, since it gets the tween below.
            if(moveBlock.hexaObjectAttribute.colorType != color) { moveBlock.ShowHintMotion(); }
            else { moveBlock.StopHintMotion(); }

            if (targetBlock.hexaObjectAttribute.colorType != color) { targetBlock.ShowHintMotion(); }
            else { targetBlock.StopHintMotion(); }
           

            hintAbleList.Add(targetBlock);
            hintAbleList.Add(moveBlock);
        }
        else
        {
            // With two or fewer blocks, only listed blocks get the motion; the swap blocks are
            // touched here only if they are in the list.
            for (int i = 0; i < hintAbleList.Count; i++) { hintAbleList[i].ShowHintMotion(); }
        }

        if(isForce)
        {
            // Forced mode shows the blocker and marks every hinted block and its tile at the
            // block's x and y.
            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
            for (int i = 0; i < hintAbleList.Count; i++)
            {
                hintAbleList[i].SetTutorialBlock();

                TileObject getTile = Singleton<CreateManager>.Instance.SelectTileData(hintAbleList[i].hexaObjectAttribute.x, hintAbleList[i].hexaObjectAttribute.y);
                if (getTile != null)
                {
                    getTile.SetTutorialTile();
                }
            }

            if (moveBlock != null)
            {
                moveBlock.SetTutorialBlock();

                TileObject getTile = Singleton<CreateManager>.Instance.SelectTileData(moveBlock.hexaObjectAttribute.x, moveBlock.hexaObjectAttribute.y);
                if (getTile != null)
                {
                    getTile.SetTutorialTile();
                }
            }

            if (targetBlock != null)
            {
                targetBlock.SetTutorialBlock();
                TileObject getTile = Singleton<CreateManager>.Instance.SelectTileData(targetBlock.hexaObjectAttribute.x, targetBlock.hexaObjectAttribute.y);
                if (getTile != null)
                {
                    getTile.SetTutorialTile();
                }
            }
        }



        // The nudge is 0.1 units along the swipe axis, e.g. Left gives x = -0.1, y = 0. Any other
        // direction leaves both at zero, so the tween has no offset.
        float x = 0.0f;
        float y = 0.0f;
        float moveValue = 0.1f;
        float time = 0.5f;

        if (swipeDirection == ObjectUtils.PositionType.Up)
        {
            x = 0.0f;
            y = moveValue;
        }
        else if (swipeDirection == ObjectUtils.PositionType.Left)
        {
            x = -moveValue;
            y = 0.0f;
        }
        else if (swipeDirection == ObjectUtils.PositionType.Down)
        {
            x = 0.0f;
            y = -moveValue;
        }
        else if (swipeDirection == ObjectUtils.PositionType.Right)
        {
            x = moveValue;
            y = 0.0f;
        }

        // targetBlock gets the opposite offset (-x, -y). If both swap blocks have the match color
        // and tr1 is null, the first branch creates the tween on moveBlock and the second only
        // restarts it, so a single tween exists.
        if(hintAbleEx)
        {
            if(moveBlock.hexaObjectAttribute.colorType == color)
            {
                if (tr1 != null) { tr1.Restart(true); }
                else { tr1 = Singleton<TweenManager>.Instance.MoveLoop(moveBlock.transform, x, y, time); }
            }

            if (targetBlock.hexaObjectAttribute.colorType == color)
            {
                if (tr1 != null) { tr1.Restart(true); }
                else { tr1 = Singleton<TweenManager>.Instance.MoveLoop(targetBlock.transform, -x, -y, time); }
            }
        }
        else
        {
            // With two or fewer blocks, moveBlock is nudged whatever its color.
            if(tr1 != null) { tr1.Restart(true); }
            else { tr1 = Singleton<TweenManager>.Instance.MoveLoop(moveBlock.transform, x, y, time); }
        }
    }

    public void StopHintMotion()
    {
        if (tr1 != null && tr1.IsPlaying())
        {
            tr1.Pause();
        }
        // Cleared so the next ShowHintMotion builds a new tween rather than restarting the paused
        // one.
        tr1 = null;

        for (int i = 0; i < hintAbleList.Count; i++)
        {
            hintAbleList[i].StopHintMotion();
            hintAbleList[i].SetTutorialBlockInit();

            TileObject getTile = Singleton<CreateManager>.Instance.SelectTileData(hintAbleList[i].hexaObjectAttribute.x, hintAbleList[i].hexaObjectAttribute.y);
            if(getTile != null)
            {
                getTile.initTutorialTile();
            }
        }

        // The swap blocks are reset even if they are in the list, so they may be reset twice.
        if (targetBlock != null)
        {
            targetBlock.StopHintMotion();
            targetBlock.SetTutorialBlockInit();
            TileObject getTile = Singleton<CreateManager>.Instance.SelectTileData(targetBlock.hexaObjectAttribute.x, targetBlock.hexaObjectAttribute.y);
            if (getTile != null)
            {
                getTile.initTutorialTile();
            }
        }

        if (moveBlock != null)
        {
            moveBlock.StopHintMotion();
            moveBlock.SetTutorialBlockInit();
            TileObject getTile = Singleton<CreateManager>.Instance.SelectTileData(moveBlock.hexaObjectAttribute.x, moveBlock.hexaObjectAttribute.y);
            if (getTile != null)
            {
                getTile.initTutorialTile();
            }
        }
    }


}
