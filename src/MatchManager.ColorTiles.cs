/*
 * Resolves special-block combinations on a 9x9 board and the tile effects they leave behind. Each
 * combo turns on DestroyManager's BlockBlocker and marks the pieces with GotoDelete. It then
 * gathers the blocks to clear by a full-board scan, a 5x5 square, a colour match or three rows and
 * three columns, and hands them to DestroyManager after UniRx timers or coroutine waits. Empty
 * cells crossed by an effect can step down sand tiles or spread splash tiles, and colour tiles are
 * flagged for clearing. Work is shared through MatchManager fields such as allMatched, delay,
 * isTntNow, TntXTntBlock, createFXTntXTnt, matchList and changedPositionList.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UniRx;

using System.Linq;

public partial class MatchManager : Singleton<MatchManager>
{
    /// <summary>
    /// Flags the colour tile under a block so it will be cleared, whatever the tile's colour.
    /// </summary>
    private void checkDeleteColorTile(HexaObject block)
    {
        // A block on any obstacle layer other than Normal leaves the tile under it untouched.
        if (block.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.Normal)
            return;
        // Wood blocks, jack-in-the-boxes and teddy bears also shield their tile.
        if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock ||
            block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox ||
            block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
            return;
        // Looks up the tile by the block's current grid coordinates; a null result means that cell
        // has no tile.
        TileObject t_tile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if (t_tile != null)
        {
            if (t_tile.isColorTile)
            {
                t_tile.isDeleteColor = true;
            }
        }
    }
    
    /// <summary>
    /// Two rainbow (UFO) blocks swapped together: every removable block on the board is cleared and
    /// empty sand cells step down. The fixed 3 it returns is not tied to any timer here, while the
    /// visible clear happens at 2.5 seconds.
    /// </summary>
    float CheckRainBowXRainBow(HexaObject block, HexaObject block1, bool isSplash)
    {
        DestroyManager.Instance.BlockBlocker.SetActive(true);
        
        // Unlike the later timers, this one is not bound with AddTo, so it is not tied to this
        // object's lifetime.
        Observable.Timer(TimeSpan.FromSeconds(2.5)).Subscribe(_ =>
        {
            DestroyManager.Instance.DeleteImmediately1(block);
            DestroyManager.Instance.DeleteImmediately1(block1);
            ResetChangedPosition();
        });

        // The two swapped blocks are marked first, so the scan below skips them through the
        // isDeleting check.
        block.GotoDelete();
        block1.GotoDelete();

        List<HexaObject> blocks = new List<HexaObject>();
        List<TileObject> tileList = new List<TileObject>();

        // The scan covers coordinates 0 to 8 on both axes; the 9x9 range is written into the loop
        // bounds.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                var temp = CreateManager.Instance.SelectBlockData(i, j);
                
                if (temp != null)
                {
                    // A UFO on the Normal layer is left standing, while a UFO under an obstacle
                    // layer is cleared with the rest.
                    if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO &&
                        temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal )
                        continue;
                    // The Contains check guards against the same object being returned for two
                    // cells; isDeleting skips blocks that another effect is already removing.
                    if (!blocks.Contains(temp) && !temp.isDeleting)
                    {
                        blocks.Add(temp);
                        temp.GotoDelete();
                        // On a splash board only plain blocks carry the splash on; obstacles never
                        // get isRemoveSplashTile here.
                        if (isSplash)
                        {
                            if (!temp.hexaObjectAttribute.isObstacle)
                                    temp.isRemoveSplashTile = true;
                        }

                    }
                }
                else
                {
                    // An empty cell can still hold a sand tile. Those tiles are only collected
                    // here and are stepped down together with the block clear at 2.5 seconds.
                    var t_tile = CreateManager.Instance.SelectTileData(i, j);
                    if (t_tile != null) 
                    {
                        if (t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                           t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                           t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                           t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            tileList.Add(t_tile);
                        }
                    }
                  
                }
            }
        }
        AudioManager.PlayEffect(SoundCommon.WILD_WILD_ACTION);
        // The effect is taken from the Ingame_Special pool, placed at the first block's cell, and
        // returned to the pool at 4 seconds.
        Transform destroyFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWxWAction");
        destroyFX.localPosition = ObjectUtils.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        destroyFX.localScale = new Vector3(1f, 1f, 1f);
        GamePlay.Instance.boardShaker.Shake(ShakeType.UFO_X_UFO);

        Observable.Timer(TimeSpan.FromSeconds(2.5)).Subscribe(_ =>
        {
            // The block list gathered above goes to DestroyManager in one batch when the effect
            // peaks.
            DestroyManager.Instance.DestroyBlocks_All_Drop(blocks);
        }).AddTo(this.gameObject);

        Observable.Timer(TimeSpan.FromSeconds(2.5)).Subscribe(_ =>
        {
            for (int i = 0; i < tileList.Count; i++)
            {
                tileList[i].SetSandTile();
            }
        }).AddTo(this.gameObject);

        Observable.Timer(TimeSpan.FromSeconds(4f)).Subscribe(_ =>
        {
            // The IsSpawned check avoids despawning an instance the pool has already taken back.
            if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(destroyFX))
                PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(destroyFX);
        }).AddTo(this.gameObject);
        // allMatched is set at once, before any of the timed clears have run.
        allMatched = true;
        return 3;
    }

    //특수아이템 움직임 관련...
    void ChangeSplashTileForSpectial(HexaObject block)
    {
        // A null block is ignored. Otherwise the tile under the block's current cell is turned
        // into a splash tile.
        if (block != null)
        {
            TileObject t_tile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
            if (t_tile != null)
            {
                t_tile.ChangeSplashTile();
            }
        }
    }
    /// <summary>
    /// Rainbow (UFO) swapped with another block: every removable block of the partner's colour is
    /// hit by a line effect, and plain ones are turned into the partner's block type before all of
    /// them are destroyed by DestroyManager's rainbow routine. Run it with StartCoroutine, since
    /// its waits pace the line effects.
    /// </summary>
    IEnumerator CheckRainBowXSpecial(HexaObject block1, HexaObject block2,bool isSplash)
    {
        List<Transform> lineFXs = new List<Transform>();
        HexaObjectDefine.ColorType matchColor = HexaObjectDefine.ColorType.None;
        HexaObjectDefine.BlockType blockType = HexaObjectDefine.BlockType.Normal;
        List<HexaObject> blocks = new List<HexaObject>();
        List<HexaObject> _matchList = new List<HexaObject>();
        DestroyManager.Instance.BlockBlocker.SetActive(true);
        Transform actionAFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWild");
        actionAFX.localPosition = ObjectUtils.Instance.GetPosCollectFX(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y);
        actionAFX.localScale = new Vector3(1f, 1f, 1f);
        actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildAction1");

        // Whichever piece is the UFO supplies nothing; the colour and type come from the other
        // piece. If both are UFOs, the second check runs last, so block1's colour and type are
        // used. If neither is a UFO, matchColor stays None and blockType stays Normal.
        if (block1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
        {
            block1.SetDeleteBlock();
            matchColor = block2.hexaObjectAttribute.colorType;
            blockType = block2.hexaObjectAttribute.blockType;
        }
        if (block2.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
        {
            block2.SetDeleteBlock();
            matchColor = block1.hexaObjectAttribute.colorType;
            blockType = block1.hexaObjectAttribute.blockType;
        }
        block1.SetActive(false);
        block1.GotoDelete();
        block2.SetActive(false);
        block2.GotoDelete();
        if (isSplash)
        {
            block1.isRemoveSplashTile = true;
            block2.isRemoveSplashTile = true;
        }
        // Collects all non-deleting, removable blocks whose colour equals matchColor. Unlike the
        // rainbow-pair scan, UFOs are not skipped here, and empty cells are not examined.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                var temp = CreateManager.Instance.SelectBlockData(i, j);
                if (temp != null)
                {
                    if (!temp.isDeleting)
                    {
                        if (temp.hexaObjectAttribute.isRemoveAble)
                        {
                                    if (matchColor == temp.hexaObjectAttribute.colorType)
                            {
                                blocks.Add(temp);
                                
                            }
                        }
                          
                    }
                }
            }
        }
        // Both rainBowDelay and delay grow with the hit count; for example, 20 matched blocks give
        // 0.03 * 20 + 1.4 = 2.0 seconds.
        rainBowDelay = 0.03f * blocks.Count + 1.4f;
        allMatched = true;
        AudioManager.PlayEffect(SoundCommon.WILD_RAISER);
       delay=rainBowDelay;
        for (int i = 0; i < blocks.Count; i++)
        {
            // tmpBlock is a fresh local on each pass, so every tween callback changes and records
            // its own block and not the last one in the loop.
            HexaObject tmpBlock = blocks[i];
            Transform tempLineFX = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWildLine");
            tempLineFX.localPosition = ObjectUtils.Instance.GetPosFX(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y);
            tempLineFX.localScale = new Vector3(1f, 1f, 1f);

            // Each line effect starts at block1's cell and flies to its target in 0.35 seconds.
            // The block is only changed and added to _matchList when that flight ends.
            tempLineFX.DOLocalMove(ObjectUtils.Instance.GetPosFX(blocks[i].hexaObjectAttribute.x, blocks[i].hexaObjectAttribute.y), 0.35f).OnComplete(() =>
            {
                if (tmpBlock.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
                {
                    // ChangeBlock returns the block that replaces the old one. tmpBlock is
                    // reassigned so that _matchList holds the new object.
                    tmpBlock = ObjectUtils.Instance.ChangeBlock(tmpBlock, blockType, true, true);
                }
                _matchList.Add(tmpBlock);
                if (isSplash == true)
                {
                    ChangeSplashTileForSpectial(tmpBlock);
                }
               
            });

            lineFXs.Add(tempLineFX);
            // Starts one line every 0.03 seconds, so n targets take n * 0.03 seconds to launch.
            yield return new WaitForSeconds(0.03f);
        }

        // For n targets the last flight ends at (n - 1) * 0.03 + 0.35 seconds after the first
        // launch, and this wait ends at 2n * 0.03 + 0.5 seconds. Every callback has therefore
        // filled _matchList before it is used below.
        yield return new WaitForSeconds(blocks.Count * 0.03f + 0.5f);
        ResetChangedPosition();

        DestroyManager.Instance.DeleteImmediately1(block1);
        DestroyManager.Instance.DeleteImmediately1(block2);
        blocks.Clear();
        // From here the list holds the changed blocks from _matchList, not the blocks originally
        // found.
        blocks = _matchList;
        
        actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildAction2");
        for (int i = 0; i < lineFXs.Count; i++)
        {
            if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(lineFXs[i]))
                PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(lineFXs[i]);
        }
        AudioManager.StopEffect(SoundCommon.WILD_RAISER);
        // Gives BlockWildAction2 0.833 seconds to play before the effect goes back to the pool and
        // the destruction starts.
        yield return new WaitForSeconds(0.833f);
        if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
            PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
        StartCoroutine(DestroyManager.Instance.DestoryBlocks_reByRainBow(blocks));
    }
   
    //같은색..
    private void checkDeleteColorTile(HexaObject block, HexaObjectDefine.ColorType color1, HexaObjectDefine.ColorType color2)
    {
        if (block.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.Normal)
            return;
        if(block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock ||
            block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox||
            block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
            return;
        TileObject t_tile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        if(t_tile != null)
        {
            if (t_tile.isColorTile)
            {
                if (t_tile.colorType == color1)
                {
                    t_tile.isDeleteColor = true;
                }
                if (t_tile.colorType == color2)
                {
                    t_tile.isDeleteColor = true;
                }
            }
        }
    }
    /// <summary>
    /// Turns a paper tile in the given cell into a sand tile with no colour. The two block
    /// arguments are not read.
    /// </summary>
    private void CheckTileByNoBlock(TileObject tmpTile, HexaObject block1, HexaObject block2)
    {
        if (tmpTile != null && tmpTile.isPaperTile)
        {
            tmpTile.SetSandTile(HexaObjectDefine.ColorType.None);
        }
    }
    /// <summary>
    /// Runs the second TNT blast. It centres on TntXTntBlock, which GetTriangleXTriangleBlock
    /// stored during the first blast, and passes a null partner so no further phase is queued. The
    /// returned time is not used.
    /// </summary>
    public void MatchTntAfterDrop()
    {
        matchList.Clear();
        isTntNow = false;
        float t_time = GetTriangleXTriangleBlock(TntXTntBlock, null, IsSplashTile(TntXTntBlock));
    }
    /// <summary>
    /// TNT blast: clears a 5x5 square around block. With a partner block1, it also stores block in
    /// TntXTntBlock and sets isTntNow so MatchTntAfterDrop can fire a second blast later. Whether
    /// createFXTntXTnt already exists tells a first blast apart from that follow-up. Returns 0.667.
    /// </summary>
    private float GetTriangleXTriangleBlock(HexaObject block, HexaObject block1,bool isSplash)
    {
        List<HexaObject> blocks = new List<HexaObject>();
        DestroyManager.Instance.BlockBlocker.SetActive(true);
        
        block.SetActive(false);
        block.GotoDelete();
        if (isSplash)
        {
            block.isRemoveSplashTile = true;

        }
        // Only the paired call records the follow-up state. The single-block call from
        // MatchTntAfterDrop leaves isTntNow as that method set it.
        if (block1 != null)
        {

            block1.GotoDelete();
            isTntNow = true;
            TntXTntBlock = block;
            block1.SetActive(false);
            if (isSplash)
            {
                block1.isRemoveSplashTile = true;

            }
        }

        // (5 - 1) / 2 = 2 centres the square on the block; for example, a block at x = 4 gives
        // columns 2 to 6. Cells off the board are expected to come back null from both lookups.
        int startX = block.hexaObjectAttribute.x - (5 - 1) / 2;
        int startY = block.hexaObjectAttribute.y - (5 - 1) / 2;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // j steps along x and i along y, so the square is scanned row by row.
                var temp = CreateManager.Instance.SelectBlockData(startX+j, startY+i);

                if (temp != null)
                {
                    if (temp.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO &&
                        temp.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal)
                        continue;
                    if (!blocks.Contains(temp) && !temp.isDeleting)
                    {
                        if (isSplash)
                        {
                            if(!temp.hexaObjectAttribute.isObstacle)
                            temp.isRemoveSplashTile = true;
                        }

                        blocks.Add(temp);
                        temp.GotoDelete();


                    }
                }
                else if(temp == null)
                {
                    // An empty cell can still change its tile. This happens at once, during the
                    // scan, and not on the blast timer.
                    TileObject t_tile = CreateManager.Instance.SelectTileData(startX + j, startY + i);
                    if (t_tile != null)
                    {
                        if (t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                            t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                            t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                            t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            t_tile.SetSandTile();
                        }
                        else if (t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            // Finding a splash tile turns on spreading for the rest of the scan.
                            // Only normal tiles and blocks met later in row order are affected,
                            // and the later timer callback sees the new value too.
                            isSplash = true;
                        }
                        else if (t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplash)
                                t_tile.ChangeSplashTile();
                        }
                    }
                }
            }
        }
       allMatched = true;
        
        // A null effect means a first blast: the effect is attached to the block, offset 750 units
        // on z and played from BlockTNTxTNTAction1. The blocks are then destroyed after 1 second.
        if (createFXTntXTnt == null)
        {
            createFXTntXTnt = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockTNT");
            createFXTntXTnt.SetParent(block.transform);
            createFXTntXTnt.localPosition = new Vector3(0f, 0f, 0f) - new Vector3(0f, 0f, 750f);
            createFXTntXTnt.localScale = new Vector3(1f, 1f, 1f);
            createFXTntXTnt.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTxTNTAction1");
            createFXTntXTnt.GetComponent<SpecialAniControl>().SetImage(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType
                , block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);

            GamePlay.Instance.boardShaker.Shake(ShakeType.TNT_X_TNT);
            Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
            {
                AudioManager.PlayEffect(SoundCommon.TNTXTNT_BOMB);
                DestroyManager.Instance.DestroyBlocks_All_Drop(blocks);
                // After a paired first blast the effect is kept and moved to BlockTNTxTNTAction2,
                // ready for the follow-up. After a lone blast it is returned to the pool and the
                // field is cleared.
                if (block1 != null)
                {
                    createFXTntXTnt.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTxTNTAction2");
                }
                else
                {

                    if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(createFXTntXTnt))
                    {
                        PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(createFXTntXTnt);
                        createFXTntXTnt = null;
                    }
                }
            });
        }
        else
        {
            // The effect already exists, so this is the follow-up blast. It plays
            // BlockTNTxTNTAction3, destroys the square after only 0.02 seconds, and removes the
            // centre block itself.
            createFXTntXTnt.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTxTNTAction3");
            GamePlay.Instance.boardShaker.Shake(ShakeType.TNT_X_TNT);
            Observable.Timer(TimeSpan.FromSeconds(0.02f)).Subscribe(_ =>
            {
                AudioManager.PlayEffect(SoundCommon.TNTXTNT_BOMB);
                DestroyManager.Instance.DestroyBlocks_All_Drop(blocks);
                if (block1 != null)
                {
                    createFXTntXTnt.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTxTNTAction2");
                }
                else
                {

                    if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(createFXTntXTnt))
                    {
                        PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(createFXTntXTnt);
                        // Clearing the field means the next TNT blast starts again from the
                        // first-blast branch.
                        createFXTntXTnt = null;
                    }
                }
                DestroyManager.Instance.DeleteImmediately1(block);
            });
        }
        AudioManager.PlayEffect(SoundCommon.TNTXTNT_ACTION);
       
        // Only a paired blast does anything here. After 1 second the partner is removed and the
        // tile under the centre block is stepped down, and it becomes a splash tile if spreading
        // is on and it is a normal tile.
        Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
        {
            if (block1 != null)
            {
                

                DestroyManager.Instance.DeleteImmediately1(block1);
                var t_tile= CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
                if (t_tile != null)
                {
                    t_tile.SetSandTile();
                    if(isSplash)
                    {
                        if(t_tile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        t_tile.ChangeSplashTile();
                    }
                }
            }

        });

        return 0.667f;
    }
    /// <summary>
    /// Pauses dropping in column x and in the columns on either side, clamped to 0 through 8; for
    /// example, x = 0 pauses only columns 0 and 1. Each column is released by its own CheckDropLine
    /// coroutine.
    /// </summary>
    void CheckDropStopLineSpecila(int x)
    {
        DropManager.Instance.isStopToLint[x] = true;
        StartCoroutine(CheckDropLine(x));
        if (x - 1 >= 0)
        {
            DropManager.Instance.isStopToLint[x - 1] = true;
            StartCoroutine(CheckDropLine(x - 1));
        }
        if (x + 1 <= 8)
        {
            DropManager.Instance.isStopToLint[x + 1] = true;
            StartCoroutine(CheckDropLine(x + 1));
        }

    }
    IEnumerator CheckDropLine(int x)
    {
        // After 1.2 seconds the column's stop flag is cleared and GameGlobalData.isDropStart is
        // set so dropping can resume.
        yield return new WaitForSeconds(1.2f);
        DropManager.Instance.isStopToLint[x] = false;
        GameGlobalData.isDropStart = true;
    }
    
    /// <summary>
    /// Rocket swapped with TNT: sweeps three full rows at once and three full columns 0.3 seconds
    /// later. isRight picks which of the two blocks is moved to changedPositionList[1] before both
    /// are removed at 0.4 seconds. Returns 1.767, which matches the time the combo effect is
    /// despawned.
    /// </summary>
    float GetTriangleXStripeBlock(HexaObject block, HexaObject targetBlock,bool isRight,bool isSplash)
    {
        List<DataPos> positionList = new List<DataPos>();
        DestroyManager.Instance.BlockBlocker.SetActive(true);

        HintManager.Instance.ResetHintList();
        Transform createFXA = null;

        if (isSplash)
        {
            block.isRemoveSplashTile = true;
            targetBlock.isRemoveSplashTile = true;

        }

        block.GotoDelete();
        targetBlock.GotoDelete();
        Debug.Log("isSplashTile" + isSplash);
        createFXA = PathologicalGames.PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocketCombi");
        createFXA.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketxTNT");
        createFXA.GetComponent<SpecialAniControl>().SetCombiImage(block, targetBlock,0);
        createFXA.localPosition = ObjectUtils.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        createFXA.localScale = new Vector3(1f, 1f, 1f);
        DataPos startPos = new DataPos(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        // Pauses dropping in the block's column and its two neighbours before startPos is moved.
        CheckDropStopLineSpecila(startPos.x);
        ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Left, ref positionList);
        // Every row pass uses the Left type, even for the Right direction. The type only decides
        // how rockets in the path are turned in CheckBlocks, so all row hits turn vertical rockets
        // horizontal.
        CheckBlocks(positionList, ObjectUtils.PositionType.Left, isSplash);
        // CheckBlocks already empties the list it is given; these Clear calls only repeat that.
        positionList.Clear();
        ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Right, ref positionList);
        CheckBlocks(positionList, ObjectUtils.PositionType.Left,isSplash);
        positionList.Clear();

                //-----------
                startPos.y = startPos.y - 1;
        ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Left, ref positionList);
        CheckBlocks(positionList, ObjectUtils.PositionType.Left, isSplash);
        positionList.Clear();
        ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Right, ref positionList);
        CheckBlocks(positionList, ObjectUtils.PositionType.Left, isSplash);
        positionList.Clear();

        //----------
        startPos.y = startPos.y + 2;
        ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Left, ref positionList);
        CheckBlocks(positionList, ObjectUtils.PositionType.Left, isSplash);
        positionList.Clear();
        ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Right, ref positionList);
        CheckBlocks(positionList,ObjectUtils.PositionType.Left, isSplash);
        positionList.Clear();
        AudioManager.PlayEffect(SoundCommon.TNTXROCKET_ACTION);

        Observable.Timer(TimeSpan.FromSeconds(0.4f)).Subscribe(_ =>
        {

            // The second entry of changedPositionList is written into one block's coordinates
            // before both blocks are deleted and the list is reset.
            if (isRight)
            {
                targetBlock.hexaObjectAttribute.x = changedPositionList[1].x;
                targetBlock.hexaObjectAttribute.y = changedPositionList[1].y;
            }
            else
            {
                block.hexaObjectAttribute.x = changedPositionList[1].x;
                block.hexaObjectAttribute.y = changedPositionList[1].y;
            }
            DestroyManager.Instance.DeleteImmediately1(block);
            DestroyManager.Instance.DeleteImmediately1(targetBlock);
            ResetChangedPosition();
            GamePlay.Instance.boardShaker.Shake(ShakeType.TNT_X_ROCKET);
        });

        // The timer sees startPos as the row passes left it, at y + 1. Subtracting 2 puts the
        // column passes at row y - 1, in columns x, x - 1 and x + 1.
        Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
        {
            startPos.y = startPos.y - 2;
            ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Top, ref positionList);
            // Column passes use the Top type, so horizontal rockets they hit become vertical.
            CheckBlocks(positionList, ObjectUtils.PositionType.Top, isSplash);
            positionList.Clear();
            ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Down, ref positionList);
            CheckBlocks(positionList, ObjectUtils.PositionType.Top, isSplash);
            positionList.Clear();

            //------------------
            startPos.x = startPos.x- 1;
            ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Top, ref positionList);
            CheckBlocks(positionList, ObjectUtils.PositionType.Top, isSplash);
            positionList.Clear();
            ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Down, ref positionList);
            CheckBlocks(positionList, ObjectUtils.PositionType.Top, isSplash);
            positionList.Clear();

            //---------
            startPos.x = startPos.x+ 2;
            ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Top, ref positionList);
            CheckBlocks(positionList, ObjectUtils.PositionType.Top, isSplash);
            positionList.Clear();
            ObjectUtils.Instance.GetPositionsOfDirection_StarStripe(startPos, ObjectUtils.PositionType.Down, ref positionList);
            CheckBlocks(positionList, ObjectUtils.PositionType.Top, isSplash);
            positionList.Clear();

            HintManager.Instance.ResetHintList();
            startPos.y = startPos.x - 2;
            matchList.Clear();
        });
        Observable.Timer(TimeSpan.FromSeconds(1.767f)).Subscribe(_ =>
        {
            if (PathologicalGames.PoolManager.Pools["Ingame_Special"].IsSpawned(createFXA))
            {
                PathologicalGames.PoolManager.Pools["Ingame_Special"].Despawn(createFXA);
                createFXA = null;
            }
            

        });
        return 1.767f;
    }
    /// <summary>
    /// Walks one line of positions and collects blocks to destroy. It stops at a Normal-layer
    /// shield, turns rockets across the sweep, steps down sand tiles, and spreads splash along the
    /// walk. The collected blocks go to DestroyBlocks_Coroutine, and the caller's list is emptied
    /// when it finishes.
    /// </summary>
    void CheckBlocks(List<DataPos> positionList, ObjectUtils.PositionType posType, bool isSplash)
    {
        Debug.Log(isSplash);
        HexaObject t_block = null;
        List<HexaObject> blocks = new List<HexaObject>();
        // Spreading starts from the caller's flag and can be turned on or off as the walk goes on.
        bool _isSplashTile = isSplash;
        TileObject _tileData = null;
        for (int i = 0; i < positionList.Count; i++)
        {
            t_block = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);
            if (t_block != null)
            {
                // Normal-layer UFOs are passed over without stopping the walk.
                if (t_block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO &&
                        t_block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Normal)
                    continue;
                if (!blocks.Contains(t_block) && !t_block.isDeleting)
                {
                    blocks.Add(t_block);
                    // Left passes turn vertical rockets into horizontal ones, and any other type
                    // turns horizontal rockets into vertical ones.
                    // SpecialBlockSelector.ChangeBlockType is called after the type field is
                    // changed.
                    if (posType == ObjectUtils.PositionType.Left)
                    {
                        if (t_block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
                        {
                            t_block.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                            t_block.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }
                    }
                    else
                    {
                        if (t_block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
                        {
                            t_block.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                            t_block.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }
                    }
                    t_block.GotoDelete();
                    // An obstacle cuts off the splash, so blocks after it are not marked until a
                    // new source turns spreading back on.
                    if (t_block.hexaObjectAttribute.isObstacle)
                    {
                        _isSplashTile = false;
                    }
                    // A shield on the Normal layer is already added and marked for deletion, but
                    // the walk ends there. Cells beyond it are not reached, and the shield itself
                    // gets no splash mark.
                    if (t_block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield&&
                        t_block.hexaObjectAttribute.obstacleLayerType== HexaObjectDefine.ObstacleLayerType.Normal)
                    {
                        break;
                    }
                    // A block that is not carrying the splash can start it: IsSplashTile on that
                    // block decides whether later cells are marked.
                    if (_isSplashTile)
                        t_block.isRemoveSplashTile = true;
                    else
                        _isSplashTile = IsSplashTile(t_block);

                }


            }
            else
            {
                // An empty cell acts on its tile at once: sand steps down, a splash tile starts
                // spreading, and a normal tile becomes a splash tile while spreading is on.
                _tileData = CreateManager.Instance.SelectTileData(positionList[i].x, positionList[i].y);
                if (_tileData != null)
                {
                    if(_tileData.tileObjectAttribute.tileType== TileObjectDefine.TileType.Sand_Tile_Lv1|| _tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2|| _tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3|| _tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        _tileData.SetSandTile();
                    }
                    else if (_tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                    {
                        _isSplashTile = true;

                    }
                    else if (_tileData.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                    {
                        if (_isSplashTile)
                            _tileData.ChangeSplashTile();
                    }
                }

            }
        }
        // The batch is passed to the coroutine with the values 0.9 and 0.45. The list is empty
        // when the walk started from a shield or found only skipped blocks.
        StartCoroutine(DestroyManager.Instance.DestroyBlocks_Coroutine(blocks, 0.9f, 0.45f));
        // positionList is the caller's own list, so this also empties it for the caller's next
        // pass.
        positionList.Clear();
    }


}
