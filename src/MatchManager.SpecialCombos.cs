    /*
     * Runs two special-block combination effects for the match manager. The first clears four
     * straight lines outward from the first block (top, down, left, right). The second clears the
     * ring of cells around the first block and then launches three fly effects from the second
     * block. Each method marks its two source blocks for deletion, raises DestroyManager's
     * BlockBlocker, sends the blocks it gathers to DestroyManager, and waits 0.2 seconds on a
     * UniRx timer before removing the sources. Each then sets allMatched and returns a delay,
     * while the timers are still pending. In the line combo, a splash flag spreads cell by cell
     * along each line and is reset at the start of every line.
     */
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using UnityEngine;
    using UniRx;
    using System;
    using DG.Tweening;
    using PathologicalGames;

    public partial class MatchManager : Singleton<MatchManager>
    {
        /// <summary>
        /// 로켓 두개
        /// </summary>
        private float GetStripeXStripeBlock(List<HexaObject> block, ref List<HexaObject> mainMatchList, bool isSplash)
        {
            // data is refilled for each of the four directions and cleared between them. Each
            // direction collects its blocks in its own list (tList top, bList down, mList left,
            // rList right), so each line gets its own destroy call.
            List<DataPos> data = new List<DataPos>();
            List<HexaObject> mList = new List<HexaObject>();
            List<HexaObject> tList = new List<HexaObject>();
            List<HexaObject> bList = new List<HexaObject>();
            List<HexaObject> rList = new List<HexaObject>();
            float finishDelay = 0;
            TileObject targetTileBlock = null;
            // BlockBlocker is raised before the block count is checked.
            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
            // With fewer than two blocks the method returns 0 here, and nothing below runs. Every
            // later line uses both block[0] and block[1].
            if (block.Count < 2)
            {
                return finishDelay;
            }
            block[0].SetActive(false);
            block[1].SetActive(false);

            // When the combo starts on a splash board, both source blocks are flagged to leave
            // splash behind when they are removed.
            if (isSplash)
            {
                block[0].isRemoveSplashTile = true;
                block[1].isRemoveSplashTile = true;
            }

            block[0].GotoDelete();
            block[1].GotoDelete();

            // isSplashTile1 carries the splash state along the current line. It starts from
            // isSplash and changes at each cell: an obstacle turns it off, a Splash_Tile turns it
            // on, and otherwise IsSplashTile on a hit block decides.
            bool isSplashTile1 = isSplash;

            // Flags block[0]'s column x in DropManager.isStopToLint, then starts CheckDropLine for
            // that same column.
            Singleton<DropManager>.Instance.isStopToLint[block[0].hexaObjectAttribute.x] = true;
            StartCoroutine(CheckDropLine(block[0].hexaObjectAttribute.x));

            // A combination effect is spawned from the "Ingame_Special" pool and placed at
            // block[0]'s cell, showing both source blocks. The 1.467 second timer further down
            // returns it to the pool.
            Transform effectObject = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocketCombi");
            effectObject.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketxRocket");
            effectObject.GetComponent<SpecialAniControl>().SetCombiImage(block[0], block[1], 1);
            HexaObject target = null;
            effectObject.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(block[0].hexaObjectAttribute.x, block[0].hexaObjectAttribute.y, 0);
            effectObject.localScale = new Vector3(1f, 1f, 1f);
            // Fills data with the positions in the Top direction from block[0]. The loop that
            // follows handles one position at a time, in the order the positions are returned.
            Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block[0], ObjectUtils.PositionType.Top, ref data, HexaObjectDefine.BlockType.Normal);
            for (int i = 0; i < data.Count; i++)
            {
                target = Singleton<CreateManager>.Instance.SelectBlockData(data[i].x, data[i].y);
                if (target != null)
                {
                    // A UFO on the top obstacle layer is passed over without being hit, and the
                    // line continues past it.
                    if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top) continue;
                    // The Contains check only prevents repeats within this direction's list.
                    // Blocks already deleting are also skipped.
                    if (!tList.Contains(target) && !target.isDeleting)
                    {
                        checkDeleteColorTile(target, block[0].hexaObjectAttribute.colorType, block[1].hexaObjectAttribute.colorType);
                        tList.Add(target);
                        
                        // A horizontal rocket hit by this vertical line becomes a vertical rocket
                        // before GotoDelete, and ChangeBlockType is called on its
                        // SpecialBlockSelector. The left and right lines do the opposite.
                        if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
                        {
                            target.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                            target.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }
                        target.GotoDelete();
                        
                        // The obstacle check comes before the shield check, so an obstacle
                        // switches splash off for every later cell, even when the line stops here.
                        if (target.hexaObjectAttribute.isObstacle)
                        {
                            isSplashTile1 = false;
                        }
                        
                        // A top-layer shield is added to the list and marked for deletion, and
                        // then it ends the line. Cells beyond it in this direction are never
                        // reached.
                        if (target.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top)
                        {
                            break;
                        }
                        
                        // Worked example with isSplash false: suppose the first cell holds a block
                        // for which IsSplashTile returns true. That block is not flagged, but the
                        // flag turns on, so the next block in the line gets isRemoveSplashTile
                        // set.
                        if (isSplashTile1)
                        {
                            target.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashTile1 = IsSplashTile(target);
                        }
                    }
                }
                else
                {
                    // An empty cell is checked for its tile instead. Positions with neither a
                    // block nor a tile do nothing.
                    targetTileBlock = Singleton<CreateManager>.Instance.SelectTileData(data[i].x, data[i].y);
                    if (targetTileBlock != null)
                    {
                        // Any of the four sand levels is reset through SetSandTile with
                        // ColorType.None.
                        if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            targetTileBlock.SetSandTile(HexaObjectDefine.ColorType.None, false);
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            // An existing splash tile turns the flag on, so later normal tiles and
                            // blocks in this line take splash.
                            isSplashTile1 = true;
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            // A plain tile becomes a splash tile only while the flag is on. Other
                            // tile types are left alone.
                            if (isSplashTile1)
                            {
                                targetTileBlock.ChangeSplashTile();
                            }
                        }
                    }
                }
            }

            // The top line's blocks go to DestroyManager's coroutine at once. All four lines use
            // the same timing arguments, so their destruction runs side by side.
            StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(tList, 0.9f, 0.45f, false));
            data.Clear();
            // The flag goes back to isSplash so that splash from the top line does not carry into
            // the down line. The same reset happens before the left and right lines.
            isSplashTile1 = isSplash;
            // The down line repeats the top line's rules cell by cell, including turning
            // horizontal rockets into vertical ones.
            Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block[0], ObjectUtils.PositionType.Down, ref data, HexaObjectDefine.BlockType.Normal);
            for (int i = 0; i < data.Count; i++)
            {
                target = Singleton<CreateManager>.Instance.SelectBlockData(data[i].x, data[i].y);
                if (target != null)
                {
                    if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top) continue;
                    if (!bList.Contains(target) && !target.isDeleting)
                    {
                        checkDeleteColorTile(target, block[0].hexaObjectAttribute.colorType, block[1].hexaObjectAttribute.colorType);
                        bList.Add(target);

                        if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
                        {
                            target.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                            target.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        target.GotoDelete();
                        
                        if (target.hexaObjectAttribute.isObstacle)
                        {
                            isSplashTile1 = false;
                        }
                        
                        if (target.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top)
                        {
                            break;
                        }
                        
                        if (isSplashTile1)
                        {
                            target.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashTile1 = IsSplashTile(target);
                        }
                    }
                }
                else
                {
                    targetTileBlock = Singleton<CreateManager>.Instance.SelectTileData(data[i].x, data[i].y);
                    if (targetTileBlock != null)
                    {
                        if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            targetTileBlock.SetSandTile(HexaObjectDefine.ColorType.None, false);
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            isSplashTile1 = true;
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplashTile1)
                            {
                                targetTileBlock.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(bList, 0.9f, 0.45f, false));
            data.Clear();
            isSplashTile1 = isSplash;
            // The left line follows the same rules, but here vertical rockets are turned into
            // horizontal ones.
            Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block[0], ObjectUtils.PositionType.Left, ref data, HexaObjectDefine.BlockType.Normal);
            for (int i = 0; i < data.Count; i++)
            {
                target = Singleton<CreateManager>.Instance.SelectBlockData(data[i].x, data[i].y);
                if (target != null)
                {
                    if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top) continue;
                    if (!mList.Contains(target) && !target.isDeleting)
                    {
                        checkDeleteColorTile(target, block[0].hexaObjectAttribute.colorType, block[1].hexaObjectAttribute.colorType);
                        mList.Add(target);


                        // A vertical rocket hit by this horizontal line becomes a horizontal
                        // rocket before deletion.
                        if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
                        {
                            target.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                            target.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        target.GotoDelete();
                        
                        if (target.hexaObjectAttribute.isObstacle)
                        {
                            isSplashTile1 = false;
                        }
                        
                        if (target.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top)
                        {
                            break;
                        }
                        
                        if (isSplashTile1)
                        {
                            target.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashTile1 = IsSplashTile(target);
                        }
                    }
                }
                else
                {
                    targetTileBlock = Singleton<CreateManager>.Instance.SelectTileData(data[i].x, data[i].y);
                    if (targetTileBlock != null)
                    {
                        if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            targetTileBlock.SetSandTile(HexaObjectDefine.ColorType.None, false);
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            isSplashTile1 = true;
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplashTile1)
                            {
                                targetTileBlock.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(mList, 0.9f, 0.45f, false));
            data.Clear();
            isSplashTile1 = isSplash;
            // The right line mirrors the left line, using rList.
            Singleton<ObjectUtils>.Instance.GetPositionsOfDirection(block[0], ObjectUtils.PositionType.Right, ref data, HexaObjectDefine.BlockType.Normal);
            for (int i = 0; i < data.Count; i++)
            {
                target = Singleton<CreateManager>.Instance.SelectBlockData(data[i].x, data[i].y);
                if (target != null)
                {
                    if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top) continue;
                    if (!rList.Contains(target) && !target.isDeleting)
                    {
                        checkDeleteColorTile(target, block[0].hexaObjectAttribute.colorType, block[1].hexaObjectAttribute.colorType);
                        rList.Add(target);


                        if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
                        {
                            target.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                            target.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        target.GotoDelete();
                        
                        if (target.hexaObjectAttribute.isObstacle)
                        {
                            isSplashTile1 = false;
                        }
                        
                        if (target.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top)
                        {
                            break;
                        }
                        
                        if (isSplashTile1)
                        {
                            target.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashTile1 = IsSplashTile(target);
                        }
                    }
                }
                else
                {
                    targetTileBlock = Singleton<CreateManager>.Instance.SelectTileData(data[i].x, data[i].y);
                    if (targetTileBlock != null)
                    {
                        if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            targetTileBlock.SetSandTile(HexaObjectDefine.ColorType.None, false);
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            isSplashTile1 = true;
                        }
                        else if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplashTile1)
                            {
                                targetTileBlock.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            StartCoroutine(Singleton<DestroyManager>.Instance.DestroyBlocks_Coroutine(rList, 0.9f, 0.45f, false));
            data.Clear();

            // isRemoveTile is cleared on the second source block only. block[0] keeps whatever
            // value it had.
            block[1].isRemoveTile = false;
            //효과음 로켓x로켓
            AudioManager.PlayEffect(SoundCommon.ROCKETXROCKET_SHOOT, false);
            // The returned delay is a fixed 0.5 seconds, however many blocks the four lines hit.
            finishDelay = 0.5f;

            // isDoppleRocket and allMatched are set before the method returns, while the timers
            // below are still pending.
            isDoppleRocket = true;
            allMatched = true;
            // After 1.467 seconds the combo effect is returned to its pool. IsSpawned guards
            // against despawning an object that has already gone back.
            Observable.Timer(TimeSpan.FromSeconds(1.467f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(effectObject))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(effectObject);
                }
            });
            // After 0.2 seconds the board shakes with the rocket-pair type, both source blocks are
            // deleted at once, and ResetChangedPosition runs. This happens after the caller has
            // already received the 0.5 second delay.
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
                {
                    Singleton<GamePlay>.Instance.boardShaker.Shake(ShakeType.ROCKET_X_ROCKET);
                    Singleton<DestroyManager>.Instance.DeleteImmediately1(block[0]);
                    Singleton<DestroyManager>.Instance.DeleteImmediately1(block[1]);
                    ResetChangedPosition();
                });
            allMatched = true;
            return finishDelay;
        }

        /// <summary>
        /// 혼합타입 폭탄
        /// </summary>
        private float GetFlyXTriangleBlock(HexaObject block, HexaObject targetBlock, bool isSplash)
        {
            // Only the eight cells around block are cleared here. The extra reach comes from the
            // three fly effects launched from targetBlock further down.
            List<DataPos> data = new List<DataPos>();
            List<HexaObject> bList = new List<HexaObject>();
            TileObject targetTileBlock = null;
            // Both source blocks are marked for deletion first. Their splash flags are set next,
            // and their final removal waits on the 0.2 second timer.
            block.GotoDelete();
            targetBlock.GotoDelete();
            

            if (isSplash)
            {
                block.isRemoveSplashTile = true;
                targetBlock.isRemoveSplashTile = true;
            }

            //로켓 + 폭탄 = 폭탄x3
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
            {
                Singleton<DestroyManager>.Instance.DeleteImmediately1(block);
                Singleton<DestroyManager>.Instance.DeleteImmediately1(targetBlock);
                ResetChangedPosition();
            });


            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);

            // finishDelay holds each effect's returned delay, and finishDelay1 keeps the largest
            // one seen. Because finishDelay1 starts at 0, the result is never below 0.
            float finishDelay = 0f;
            float finishDelay1 = 0f;

            DataPos dp = null;
            // Each of the eight directions around block is looked up on its own, and positions for
            // which GetPositionType returns null are skipped. The most data can hold is eight
            // cells.
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Left); if (dp != null) data.Add(dp);
            dp = Singleton<ObjectUtils>.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right); if (dp != null) data.Add(dp);

            HexaObject target = null;

            for (int i = 0; i < data.Count; i++)
            {
                target = Singleton<CreateManager>.Instance.SelectBlockData(data[i].x, data[i].y);
                if (target != null)
                {
                    // A top-layer UFO is skipped, as in the line combo. Unlike there, no shield
                    // ends the loop, no rockets change direction, and no splash spreads from cell
                    // to cell.
                    if (target.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && target.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayer.Top) continue;
                    if (!bList.Contains(target) && !target.isDeleting)
                    {
                        checkDeleteColorTile(target, block.hexaObjectAttribute.colorType, targetBlock.hexaObjectAttribute.colorType);
                        

                        bList.Add(target);
                        target.GotoDelete();

                        // Splash comes only from isSplash. Obstacles are still destroyed but never
                        // flagged to leave splash.
                        if (isSplash)
                        {
                            if (!target.hexaObjectAttribute.isObstacle) target.isRemoveSplashTile = true;

                        }
                    }
                }
                else
                {
                    targetTileBlock = Singleton<CreateManager>.Instance.SelectTileData(data[i].x, data[i].y);
                    if (targetTileBlock != null)
                    {
                        // Empty cells with sand at any level are reset to no colour. Splash_Tile
                        // cells get no special handling here, and normal tiles become splash only
                        // when isSplash is true.
                        if (targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                        {
                            targetTileBlock.SetSandTile(HexaObjectDefine.ColorType.None, false);
                        }
                        else if(targetTileBlock.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplash)
                            {
                                targetTileBlock.ChangeSplashTile();
                            }

                        }
                    }
                }
            }

            // The board shakes with the TNT type. The collected neighbours go to
            // DestroyBlocks_All_Drop as a direct call, not as a coroutine like the line combo
            // uses.
            Singleton<GamePlay>.Instance.boardShaker.Shake(ShakeType.TNT);
            Singleton<DestroyManager>.Instance.DestroyBlocks_All_Drop(bList);
            
            // The local lists are cleared and released once DestroyManager has been called with
            // them.
            data.Clear();
            bList.Clear();
            data = null;
            bList = null;

            if (targetBlock != null)
            {
                // The pair effect's delay becomes the first candidate for the returned maximum.
                finishDelay = Singleton<DestroyManager>.Instance.ShowSpecialBlockFX(block, targetBlock);
            }
            else
            {
                finishDelay = Singleton<DestroyManager>.Instance.ShowSpecialBlockFX(block, null);
            }
            if (finishDelay > finishDelay1)
            {
                finishDelay1 = finishDelay;
            }
            // maybeSpawnCandies collects each block already picked and is passed into the next
            // GetRandomBlockByFly call along with targetBlock.
            List<HexaObject> maybeSpawnCandies = new List<HexaObject>();
            HexaObject dropObject = null;
            // Three fly effects start from targetBlock, each toward a block chosen by
            // GetRandomBlockByFly. Worked example: with a pair effect delay of 0.6 and fly delays
            // of 0.4, 1.2 and 0.9, finishDelay1 ends at 1.2.
            for (int i = 0; i < 3; i++)
            {
                dropObject = Singleton<ObjectUtils>.Instance.GetRandomBlockByFly(targetBlock, maybeSpawnCandies);
                finishDelay = Singleton<DestroyManager>.Instance.ShowFlyBlockFX(targetBlock, dropObject, isSplash, false);

                if (finishDelay > finishDelay1)
                {
                    finishDelay1 = finishDelay;
                }
                maybeSpawnCandies.Add(dropObject);
                // CollectCheck runs only when i is 1 or 2. This gives two goal checks with
                // targetBlock's block type, colour and obstacle type across the three flights, and
                // none on the first flight.
                if (i >= 1)
                {
                    Singleton<GoalManager>.Instance.CollectCheck(targetBlock.hexaObjectAttribute.blockType, targetBlock.hexaObjectAttribute.colorType, targetBlock.hexaObjectAttribute.obstacleType, targetBlock);
                }
            }

            // allMatched is set, and the largest delay among the pair effect and the three fly
            // effects is returned.
            allMatched = true;
            return finishDelay1;
        }
    }
