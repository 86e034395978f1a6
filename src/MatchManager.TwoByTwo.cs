/*
 * Handles two kinds of board event: a fly block combined with a stripe rocket or with another fly
 * block, and four blocks of one color forming a two-by-two shape that yields a Boomerang special.
 * The combine methods mark both source blocks for deletion and remove them 0.2 seconds later.
 * Meanwhile they sweep or pick target blocks, start DestroyManager effects, and return an effect
 * duration for the caller to wait on. CheckMatchTwoByTwo tries four shape checks in a fixed order
 * on one board position; the first that succeeds fills the shared resultType and adds its blocks
 * to mainMatchList. Both paths set the class field allMatched to true, and all board lookups go
 * through the CreateManager and ObjectUtils singletons.
 */
using System;
using System.Collections.Generic;
using UniRx;

public partial class MatchManager : Singleton<MatchManager> {

    /// <summary>
    /// 스트라이프 블럭과 윙폭발 블럭이 혼합되는 경우를 처리한다
    /// </summary>
    /// <param name="stripeBlock">스트라이프 블럭</param>
    /// <param name="movedBlock">윙폭발 블럭</param>
    /// <returns>소요되는 이펙트에 따라 주어지는 대기 시간</returns>
    float GetFlyXStripeBlock(HexaObject stripeBlock, HexaObject movedBlock, bool isStripe = false, bool isSplash = false)
    {
        #region 주변 블럭을 재정의
        // Holds the positions in the current sweep direction. GetPositionsOfDirection fills it
        // through its ref parameter, and the list is emptied between the two directions.
        List<DataPos> comparePosList = new List<DataPos>();
        // Collects blocks hit by the first direction's sweep (Top for a horizontal rocket, Left
        // for a vertical one). targetBlockList2 collects the opposite direction. Each list goes to
        // its own destroy coroutine, and the Contains check only sees blocks from its own
        // direction.
        List<HexaObject> targetBlockList = new List<HexaObject>();
        List<HexaObject> targetBlockList2 = new List<HexaObject>();

        #endregion

        #region 시간 설정
        // The returned wait time is the largest of the stripe effect duration and the three fly
        // effect durations. For example, a stripe effect of 0.8 and fly effects of 0.5, 1.1 and
        // 0.7 give 1.1.
        float resultTimer = 0f;
        float resultFXTimer = 0f;
        float resultFXTimer2 = 0f;

        #endregion

        //블록 삭제 지정
        stripeBlock.GotoDelete();
        // Both source blocks are marked right away; their actual removal waits for the timer
        // below.
        movedBlock.GotoDelete();

        // With isSplash, both source blocks are flagged to remove their splash tile, and the same
        // value seeds isSplashCheck for the sweeps.
        if (isSplash)
        {
            stripeBlock.isRemoveSplashTile = true;
            movedBlock.isRemoveSplashTile = true;
        }

        // Removal of the two source blocks is deferred by 0.2 seconds. The sweeps and effect setup
        // below run synchronously first, so movedBlock is still present as the sweep origin and
        // effect source. ResetChangedPosition runs only after both deletions.
        Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
        {
            DestroyManager.Instance.DeleteImmediately1(movedBlock);
            DestroyManager.Instance.DeleteImmediately1(stripeBlock);

            ResetChangedPosition();
        });

        // Exactly one block of the pair has isRemoveTile cleared here: the moved block when
        // isStripe is true, the stripe block otherwise.
        if (isStripe)
        {
            movedBlock.isRemoveTile = false;
        }
        else
        {
            stripeBlock.isRemoveTile = false;
        }

        // A running splash flag is carried cell by cell along each sweep. An obstacle block turns
        // it off and an empty cell with a Splash_Tile turns it on. While it is on, it marks blocks
        // to remove their splash tile and turns empty Tile_Normal cells into splash tiles. It is
        // not reset between the two directions, so the second sweep starts with whatever value the
        // first sweep left.
        bool isSplashCheck = isSplash;

        // Turns on DestroyManager's BlockBlocker object; nothing in this method turns it off
        // again.
        DestroyManager.Instance.BlockBlocker.SetActive(true);
        // c1 and c2 are scratch references reused by every sweep loop: c1 is the block at a
        // scanned position, and c2 is the tile, read only when that position has no block.
        HexaObject c1 = null;
        TileObject c2 = null;


        #region 스트라이프 방향에 따라 분류 (수평)
        // A horizontal rocket sweeps the Top and then the Down positions from the moved block. If
        // stripeBlock has no attribute, or is neither rocket type, both sweeps are skipped and
        // only the effects and fly targets below run.
        if (stripeBlock.hexaObjectAttribute != null && stripeBlock.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket) {     //스트라이프 블럭이 수평형 일 경우
            // Fills comparePosList with positions in the Top direction from movedBlock, passing
            // BlockType.Normal as the type argument.
            ObjectUtils.Instance.GetPositionsOfDirection(movedBlock, ObjectUtils.PositionType.Top, ref comparePosList, HexaObjectDefine.BlockType.Normal);
            #region 위쪽
            for (int i = 0; i < comparePosList.Count; i++) {      //위쪽줄
                c1 = CreateManager.Instance.SelectBlockData(comparePosList[i].x, comparePosList[i].y);
                if (c1 != null) {
                    // An upper-layer UFO is skipped: it is not added or marked, and the sweep goes
                    // on to the next position.
                    if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                    {
                        continue;
                    }
                    // Blocks already collected, or already flagged isDeleting, are ignored, so a
                    // block reached twice is handled once.
                    if (!targetBlockList.Contains(c1) && !c1.isDeleting) {
                        // Called with both source colors before the block joins the destroy list.
                        checkDeleteColorTile(c1, stripeBlock.hexaObjectAttribute.colorType, movedBlock.hexaObjectAttribute.colorType);

                        targetBlockList.Add(c1);
                        //만약 중첩된 상태라면
                        if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket) {
                            // A horizontal rocket in this line is switched to a vertical rocket
                            // before it is marked for deletion. Its SpecialBlockSelector is
                            // refreshed so that its look matches the new type.
                            c1.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                            c1.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        //장애물에 따라 분류
                        c1.GotoDelete();
                        // Any obstacle turns the splash flag off before this block's own splash
                        // decision, so splash spreading stops at the obstacle.
                        if (c1.hexaObjectAttribute.isObstacle)
                        {
                            isSplashCheck = false;
                        }

                        // An upper-layer shield ends this direction's sweep. It is already queued
                        // and marked for deletion, but its splash handling is skipped and
                        // positions beyond it are never reached.
                        if (c1.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                        {
                            break;
                        }

                        // While the flag is on, the block removes its splash tile. Otherwise,
                        // IsSplashTile on this block decides whether the flag turns on for the
                        // positions that follow.
                        if (isSplashCheck)
                        {
                            c1.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashCheck = IsSplashTile(c1);
                        }
                    }
                    
                } else {
                    // An empty position affects the tile underneath instead.
                    c2 = CreateManager.Instance.SelectTileData(comparePosList[i].x, comparePosList[i].y);
                    if (c2 != null) {
                        // Any of the four sand levels is reset through SetSandTile with
                        // ColorType.None.
                        if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4) {     //모래 타일 무효
                            c2.SetSandTile(HexaObjectDefine.ColorType.None);
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            // Passing an empty splash tile turns the flag on for the rest of this
                            // line and for the next direction.
                            isSplashCheck = true;
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            // A plain tile in an empty position becomes a splash tile only while
                            // the flag is on.
                            if (isSplashCheck)
                            {
                                c2.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            // The Top blocks are destroyed by their own coroutine, started before the Down sweep
            // is even collected; the same two timing values are passed to every such call.
            StartCoroutine(DestroyManager.Instance.DestroyBlocks_Coroutine(targetBlockList, 0.2f, 0.01f));

            #region 깊은 복사를 초기화
            // Emptied so the Down sweep starts from an empty list, whatever
            // GetPositionsOfDirection does with existing entries.
            comparePosList.Clear();

            #endregion

            #endregion

            #region 아래쪽

            // The Down direction keeps the same per-position rules as the Top sweep but collects
            // into targetBlockList2.
            ObjectUtils.Instance.GetPositionsOfDirection(movedBlock, ObjectUtils.PositionType.Down, ref comparePosList, HexaObjectDefine.BlockType.Normal);

            for (int i = 0; i < comparePosList.Count; i++) {      //아래쪽줄
                c1 = CreateManager.Instance.SelectBlockData(comparePosList[i].x, comparePosList[i].y);
                if (c1 != null) {
                    if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                    {
                        continue;
                    }

                    if (!targetBlockList2.Contains(c1) && !c1.isDeleting) {
                        checkDeleteColorTile(c1, stripeBlock.hexaObjectAttribute.colorType, movedBlock.hexaObjectAttribute.colorType);

                        targetBlockList2.Add(c1);
                        //만약 중첩된 상태라면
                        if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket) {
                            c1.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                            // The same flip as in the Top sweep, so every horizontal rocket on
                            // either side of the moved block becomes vertical.
                            c1.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        c1.GotoDelete();
                        if (c1.hexaObjectAttribute.isObstacle)
                        {
                            isSplashCheck = false;
                        }


                        // As in the Top sweep, an upper-layer shield stops the Down sweep right
                        // after it is queued.
                        if (c1.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                        {
                            break;
                        }
                        //장애물에 따라 분류

                        if (isSplashCheck)
                        {
                            c1.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashCheck = IsSplashTile(c1);
                        }
                    }
                    
                } else {
                    c2 = CreateManager.Instance.SelectTileData(comparePosList[i].x, comparePosList[i].y);
                    if (c2 != null) {
                        if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4) {     //모래 타일 무효
                            c2.SetSandTile(HexaObjectDefine.ColorType.None);
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            isSplashCheck = true;
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplashCheck)
                            {
                                c2.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            // The Down blocks get their own destroy coroutine with the same timing values as the
            // Top blocks.
            StartCoroutine(DestroyManager.Instance.DestroyBlocks_Coroutine(targetBlockList2, 0.2f, 0.01f));

            #region 깊은 복사를 초기화
            comparePosList.Clear();
            // Set to null after the last sweep; nothing below reads it.
            comparePosList = null;

            #endregion

            #endregion
        }

            #endregion

        #region 스트라이프 방향에 따라 분류 (수직)
        else if (stripeBlock.hexaObjectAttribute != null && stripeBlock.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket) {           //스트라이프 블럭이 수직형 일 경우
            // A vertical rocket runs the same sweep rules over the Left and then the Right
            // positions. Vertical rockets found in these lines are switched to horizontal.
            ObjectUtils.Instance.GetPositionsOfDirection(movedBlock, ObjectUtils.PositionType.Left, ref comparePosList, HexaObjectDefine.BlockType.Normal);
            #region 왼쪽

            for (int i = 0; i < comparePosList.Count; i++) {      //왼쪽줄
                c1 = CreateManager.Instance.SelectBlockData(comparePosList[i].x, comparePosList[i].y);
                if (c1 != null) {
                    if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                    {
                        continue;
                    }

                    if (!targetBlockList.Contains(c1) && !c1.isDeleting) {
                        checkDeleteColorTile(c1, stripeBlock.hexaObjectAttribute.colorType, movedBlock.hexaObjectAttribute.colorType);

                        targetBlockList.Add(c1);
                        //만약 중첩된 상태라면
                        if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket) {
                            // This is the mirror of the horizontal case: a rocket of the stripe's
                            // own orientation is turned to the other orientation before deletion.
                            c1.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                            c1.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        c1.GotoDelete();
                        if (c1.hexaObjectAttribute.isObstacle)
                        {
                            isSplashCheck = false;
                        }

                        // An upper-layer shield stops the Left sweep after being queued; the Right
                        // sweep still runs, with the current splash flag.
                        if (c1.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                        {
                            break;
                        }
                        //장애물에 따라 분류
                        if (isSplashCheck)
                        {
                            c1.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashCheck = IsSplashTile(c1);
                        }
                    }
                    
                } else {
                    c2 = CreateManager.Instance.SelectTileData(comparePosList[i].x, comparePosList[i].y);
                    if (c2 != null) {
                        if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4) {
                            c2.SetSandTile(HexaObjectDefine.ColorType.None);
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            isSplashCheck = true;
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplashCheck)
                            {
                                c2.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            // The Left blocks go to their own destroy coroutine before the Right positions are
            // gathered.
            StartCoroutine(DestroyManager.Instance.DestroyBlocks_Coroutine(targetBlockList, 0.2f, 0.01f));

            #region 깊은 복사를 초기화
            // Emptied so the Right sweep starts from an empty list.
            comparePosList.Clear();

            #endregion

            #endregion

            #region 오른쪽
            // The Right direction collects into targetBlockList2 and follows the same UFO, shield,
            // sand and splash rules.
            ObjectUtils.Instance.GetPositionsOfDirection(movedBlock, ObjectUtils.PositionType.Right, ref comparePosList, HexaObjectDefine.BlockType.Normal);
            for (int i = 0; i < comparePosList.Count; i++) {      //오른쪽줄
                c1 = CreateManager.Instance.SelectBlockData(comparePosList[i].x, comparePosList[i].y);
                if (c1 != null) {
                    if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                    {
                        continue;
                    }

                    // The Contains check only sees Right-side blocks; blocks queued by the Left
                    // sweep are filtered only through isDeleting.
                    if (!targetBlockList2.Contains(c1) && !c1.isDeleting) {
                        checkDeleteColorTile(c1, stripeBlock.hexaObjectAttribute.colorType, movedBlock.hexaObjectAttribute.colorType);

                        targetBlockList2.Add(c1);
                        //만약 중첩된 상태라면
                        if (c1.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket) {
                            c1.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                            c1.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                        }

                        c1.GotoDelete();
                        if (c1.hexaObjectAttribute.isObstacle)
                        {
                            isSplashCheck = false;
                        }

                        // An upper-layer shield ends the Right sweep as well.
                        if (c1.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && c1.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.UpLayer)
                        {
                            break;
                        }

                        if (isSplashCheck)
                        {
                            c1.isRemoveSplashTile = true;
                        }
                        else
                        {
                            isSplashCheck = IsSplashTile(c1);
                        }
                    }
                } else {
                    c2 = CreateManager.Instance.SelectTileData(comparePosList[i].x, comparePosList[i].y);
                    if (c2 != null) {
                        if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 || c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4) {     //모래 타일 무효
                            c2.SetSandTile(HexaObjectDefine.ColorType.None);
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                        {
                            isSplashCheck = true;
                        }
                        else if (c2.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                        {
                            if (isSplashCheck)
                            {
                                c2.ChangeSplashTile();
                            }
                        }
                    }
                }
            }
            // The Right blocks are destroyed by a separate coroutine.
            StartCoroutine(DestroyManager.Instance.DestroyBlocks_Coroutine(targetBlockList2, 0.2f, 0.01f));

            #region 깊은 복사를 초기화
            comparePosList.Clear();
            // Set to null after the last sweep; nothing below reads it.
            comparePosList = null;

            #endregion

            #endregion
        }
        #endregion

        #region 스트라이프 이펙트
        // The combined stripe effect's duration starts the running maximum for resultTimer.
        resultFXTimer = DestroyManager.Instance.ShowSpecialBlockFX(stripeBlock, movedBlock);
        if (resultFXTimer > resultTimer)
            resultTimer = resultFXTimer;

        #endregion

        #region 나는 블럭 이펙트
        // Holds the blocks the fly targets must avoid. stripeBlock is added first so it is never
        // offered as a target, and each chosen target is added before the next pick.
        List<HexaObject> ignoreList = new List<HexaObject>();  //무시 리스트

        //스트라이프 블럭은 무시 리스트에 미리 넣어 놓기
        ignoreList.Add(stripeBlock);

        HexaObject targetBlock = null;

        // Three fly effects start from movedBlock, each toward a target picked by
        // GetRandomBlockByFly. A duration longer than the current resultTimer replaces it.
        for (int i = 0; i < 3; i++) {
            targetBlock = ObjectUtils.Instance.GetRandomBlockByFly(movedBlock, ignoreList);    //랜덤 블럭 지정
            ignoreList.Add(targetBlock);
            // The original isSplash argument is passed here, not the sweep's running
            // isSplashCheck.
            resultFXTimer2 = DestroyManager.Instance.ShowFlyBlockFX(movedBlock, targetBlock, isSplash);
            if (resultFXTimer2 > resultTimer)
                resultTimer = resultFXTimer2;

            #region 칸 수 체크
            ignoreList.Add(targetBlock);

            // CollectCheck runs on iterations 1 and 2, so the moved block's type, color and
            // obstacle type are counted twice per combination and not for the first flight.
            if (i >= 1) {
                GoalManager.Instance.CollectCheck(movedBlock.hexaObjectAttribute.blockType, movedBlock.hexaObjectAttribute.colorType, movedBlock.hexaObjectAttribute.obstacleType, movedBlock);
            }
            #endregion
        }
        #endregion
        // Set after all effects have been started; the two-by-two checks below set the same field.
        allMatched = true;

        return resultTimer;
    }

    /// <summary>
    /// 나는 블럭과 나는 블럭이 혼합되는 경우를 처리한다
    /// </summary>
    /// <param name="block">나는 블럭</param>
    /// <param name="targetBlock">나는 블럭</param>
    /// <returns>소요되는 이펙트에 따라 주어지는 대기 시간</returns>
    float GetFlyXFlyBlock(HexaObject block, HexaObject targetBlock, bool isSplash)
    {
        #region 시간 설정
        // Overwritten by each fly effect, so this method returns the duration of the third effect,
        // not the longest one.
        float resultTimer = 0f;

        #endregion

        #region 나는 블럭 이펙트
        // Starts empty here, unlike the stripe combination, so only targets picked earlier in this
        // call are excluded.
        List<HexaObject> ignoreList = new List<HexaObject>();   //무시 리스트

        // Turns on the same BlockBlocker object as the stripe combination; this method does not
        // turn it off.
        DestroyManager.Instance.BlockBlocker.SetActive(true);
        HexaObject createBlock = null;

        // Each source block is marked for deletion only when its reference is present.
        if (block != null)
        {
            block.GotoDelete();
        }

        if (targetBlock != null)
        {
            targetBlock.GotoDelete();
        }

        // Both source blocks are removed 0.2 seconds later, after the flights below have been
        // started, and then ResetChangedPosition runs.
        Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
        {
            DestroyManager.Instance.DeleteImmediately1(block);
            DestroyManager.Instance.DeleteImmediately1(targetBlock);

            ResetChangedPosition();
        });

        // Only the second block has isRemoveTile cleared.
        targetBlock.isRemoveTile = false;

        // Three flights are made. Targets are always picked around block, while the effect starts
        // from block, or from targetBlock when block is null.
        for (int i = 0; i < 3; i++) {
            createBlock = ObjectUtils.Instance.GetRandomBlockByFly(block, ignoreList);    //랜덤 블럭 지정
            if (block != null)
            {
                resultTimer = DestroyManager.Instance.ShowFlyBlockFX(block, createBlock, isSplash);
            }
            else
            {
                resultTimer = DestroyManager.Instance.ShowFlyBlockFX(targetBlock, createBlock, isSplash);
            }
            // Each target is added after its effect starts, so the next pick can exclude it.
            ignoreList.Add(createBlock);

            #region 칸 수 체크
            // Goal collection runs once, on the last iteration, using block's type, color and
            // obstacle type.
            if (i >= 2) {
                GoalManager.Instance.CollectCheck(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, block.hexaObjectAttribute.obstacleType, block);
            }
            #endregion
        }

        #endregion

        // Set after the three flights are started.
        allMatched = true;

        return resultTimer;
    }

    /// <summary>
    /// Runs the four two-by-two shape checks for one position, in order 1_1 to 1_4. Each check
    /// returns at once when resultType is already set, so the first matching shape wins and the
    /// later ones add nothing. A resultType that is already non-null on entry skips all four.
    /// </summary>
    public void CheckMatchTwoByTwo(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        CheckMatchTwoByTwo_1_1(ref mainMatchList, data, ref resultType);
        CheckMatchTwoByTwo_1_2(ref mainMatchList, data, ref resultType);
        CheckMatchTwoByTwo_1_3(ref mainMatchList, data, ref resultType);
        CheckMatchTwoByTwo_1_4(ref mainMatchList, data, ref resultType);
    }

    /// <summary>
    /// Looks one step from data in nextPositionType and appends the block there if it has
    /// matchColor and is not yet listed. It returns that neighbour position, or null when there is
    /// none, so calls can be chained from it. Unlike the shape checks, it does not test
    /// isRemoveAble.
    /// </summary>
    private DataPos CheckBlockPositions(DataPos data, HexaObjectDefine.ColorType matchColor, ObjectUtils.PositionType nextPositionType, ref List<HexaObject> matchList)
    {
        DataPos currentPosType = ObjectUtils.Instance.GetPositionType(data.x, data.y, nextPositionType);
        if (currentPosType != null) {
            HexaObject currentBlock = CreateManager.Instance.SelectBlockData(currentPosType.x, currentPosType.y);
            if (currentBlock != null && currentBlock.hexaObjectAttribute.colorType == matchColor && !matchList.Contains(currentBlock))
            {
                matchList.Add(currentBlock);
            }
        }

        return currentPosType;
    }

    /// <summary>
    /// Rewrites the given list in place, because resultList is the same object as degrees, and
    /// returns that same list with each entry passed through RotateClockwise. For example,
    /// [LeftTop, Down] becomes [RightTop, Down] in both the argument and the result.
    /// </summary>
    public List<ObjectUtils.PositionType> RotateDirections(List<ObjectUtils.PositionType> degrees)
    {
        List<ObjectUtils.PositionType> resultList = degrees;

        for(int i=0; i < resultList.Count; i++) {
            resultList[i] = RotateClockwise(degrees[i]);
        }

        return resultList;
    }

    /// <summary>
    /// Only LeftTop is mapped, to RightTop; every other direction is returned unchanged.
    /// </summary>
    ObjectUtils.PositionType RotateClockwise(ObjectUtils.PositionType currentDegree)
    {
        ObjectUtils.PositionType result = currentDegree;

        switch (currentDegree)
        {
            //오른쪽 상단
            case ObjectUtils.PositionType.LeftTop:
                result = ObjectUtils.PositionType.RightTop;
                break;
        }

        return result;
    }
 
    
    /// <summary>
    /// Shape 1 uses four cells: the origin block, its Right neighbour, and the LeftDown and Down
    /// cells of that neighbour. All four must share the origin's color. The three other cells must
    /// also be isRemoveAble, while the origin itself only needs a color other than None.
    /// </summary>
    private void CheckMatchTwoByTwo_1_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        // The origin block is at data; its color becomes the color every other cell must match.
        HexaObject targetBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;

        // With no block at data, the list stays empty, Count is 0, and nothing is recorded.
        if (targetBlock != null)
        {
            colorType = targetBlock.hexaObjectAttribute.colorType;

            // A block whose color is None can never start a shape.
            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(targetBlock);

            DataPos currentPosType = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Right);
            if (currentPosType != null)
            {
                HexaObject currentBlock = CreateManager.Instance.SelectBlockData(currentPosType.x, currentPosType.y);
                // The neighbour must exist, be isRemoveAble and have the origin's color, or the
                // shape fails at once.
                if (currentBlock != null && currentBlock.hexaObjectAttribute.isRemoveAble && colorType == currentBlock.hexaObjectAttribute.colorType)
                {
                    matchList.Add(currentBlock);

                    // The last two cells are located from the Right neighbour's own coordinates,
                    // not from the origin.
                    DataPos lefdownPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
                    DataPos downPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);

                    // A null position in either direction fails the shape, just as a missing,
                    // unremovable or differently colored block does.
                    if (lefdownPosType != null && downPosType != null)
                    {
                        HexaObject leftdownBlock = CreateManager.Instance.SelectBlockData(lefdownPosType.x, lefdownPosType.y);
                        HexaObject downBlock = CreateManager.Instance.SelectBlockData(downPosType.x, downPosType.y);

                        if (leftdownBlock != null && leftdownBlock.hexaObjectAttribute.isRemoveAble && colorType == leftdownBlock.hexaObjectAttribute.colorType
                            && downBlock != null && downBlock.hexaObjectAttribute.isRemoveAble && colorType == downBlock.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(leftdownBlock);
                            matchList.Add(downBlock);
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

        // Count reaches 4 only when all four cells pass, because every failure returns early, so
        // this test never sees a partial list.
        if (matchList.Count >= 4)
        {
            // The matched blocks go through ChangeSplashTile only when CheckSplashTile accepts the
            // list.
            if (CheckSplashTile(matchList))
            {
                ChangeSplashTile(matchList);
            }

            #region matchList에 해당 아이템 집어 넣기
            // Blocks are merged into mainMatchList without duplicates, so a block already matched
            // by another pattern is listed once.
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }
            #endregion

            allMatched = true;       //부스터가 발동될 수 있도록 예외

            #region 자동 부스터 체크값 컨트롤
            // The result holds a copy of the four blocks, the origin position from data, the
            // shared color, and Boomerang as the special type. Because it is now non-null, the
            // later shape checks return immediately.
            resultType = new Data_SpecialMatch();

            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
            #endregion
        }
    }

    /// <summary>
    /// Shape 2 mirrors shape 1 horizontally: the Left neighbour, then that neighbour's RightDown
    /// and Down cells, with the same color and isRemoveAble rules.
    /// </summary>
    private void CheckMatchTwoByTwo_1_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject targetBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;

        if (targetBlock != null)
        {
            colorType = targetBlock.hexaObjectAttribute.colorType;

            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(targetBlock);

            DataPos currentPosType = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Left);
            if (currentPosType != null)
            {
                HexaObject currentBlock = CreateManager.Instance.SelectBlockData(currentPosType.x, currentPosType.y);
                if (currentBlock != null && currentBlock.hexaObjectAttribute.isRemoveAble && colorType == currentBlock.hexaObjectAttribute.colorType)
                {
                    matchList.Add(currentBlock);

                    // The two remaining cells are found from the Left neighbour's coordinates.
                    DataPos rightdownPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
                    DataPos downPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);

                    if (rightdownPosType != null && downPosType != null)
                    {
                        HexaObject rightdownBlock = CreateManager.Instance.SelectBlockData(rightdownPosType.x, rightdownPosType.y);
                        HexaObject downBlock = CreateManager.Instance.SelectBlockData(downPosType.x, downPosType.y);

                        if (rightdownBlock != null && rightdownBlock.hexaObjectAttribute.isRemoveAble && colorType == rightdownBlock.hexaObjectAttribute.colorType
                            && downBlock != null && downBlock.hexaObjectAttribute.isRemoveAble && colorType == downBlock.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightdownBlock);
                            matchList.Add(downBlock);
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

        // As in shape 1, four entries mean every cell passed.
        if (matchList.Count >= 4)
        {
            if (CheckSplashTile(matchList))
            {
                ChangeSplashTile(matchList);
            }

            #region matchList에 해당 아이템 집어 넣기
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }
            #endregion

            allMatched = true;       //부스터가 발동될 수 있도록 예외

            #region 자동 부스터 체크값 컨트롤
            // The result is the same as shape 1's: a Boomerang anchored at the origin position
            // with the shared color.
            resultType = new Data_SpecialMatch();

            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
            #endregion
        }
    }

    /// <summary>
    /// Shape 3 starts upward: the Top neighbour, then that neighbour's Left and LeftDown cells.
    /// </summary>
    private void CheckMatchTwoByTwo_1_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject targetBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;

        if (targetBlock != null)
        {
            colorType = targetBlock.hexaObjectAttribute.colorType;

            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(targetBlock);

            DataPos currentPosType = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            if (currentPosType != null)
            {
                HexaObject currentBlock = CreateManager.Instance.SelectBlockData(currentPosType.x, currentPosType.y);
                if (currentBlock != null && currentBlock.hexaObjectAttribute.isRemoveAble && colorType == currentBlock.hexaObjectAttribute.colorType)
                {
                    matchList.Add(currentBlock);

                    // Left and LeftDown are taken relative to the Top neighbour, so the four cells
                    // form the block above the origin and the two cells to their left.
                    DataPos leftPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
                    DataPos lefDownPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);

                    if (leftPosType != null && lefDownPosType != null)
                    {
                        HexaObject leftBlock = CreateManager.Instance.SelectBlockData(leftPosType.x, leftPosType.y);
                        HexaObject leftDownBlock = CreateManager.Instance.SelectBlockData(lefDownPosType.x, lefDownPosType.y);

                        if (leftBlock != null && leftBlock.hexaObjectAttribute.isRemoveAble && colorType == leftBlock.hexaObjectAttribute.colorType
                            && leftDownBlock != null && leftDownBlock.hexaObjectAttribute.isRemoveAble && colorType == leftDownBlock.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(leftBlock);
                            matchList.Add(leftDownBlock);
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

        // Reached with four entries only after all checks pass.
        if (matchList.Count >= 4)
        {
            if (CheckSplashTile(matchList))
            {
                ChangeSplashTile(matchList);
            }

            #region matchList에 해당 아이템 집어 넣기
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }
            #endregion

            allMatched = true;       //부스터가 발동될 수 있도록 예외

            #region 자동 부스터 체크값 컨트롤
            // The result is recorded as a Boomerang at the origin position, which also blocks
            // shape 4 from running.
            resultType = new Data_SpecialMatch();

            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
            #endregion
        }
    }

    /// <summary>
    /// Shape 4 mirrors shape 3: the Top neighbour, then that neighbour's Right and RightDown cells.
    /// As the last check, it runs only when shapes 1 to 3 all failed.
    /// </summary>
    private void CheckMatchTwoByTwo_1_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchList = new List<HexaObject>();
        HexaObject targetBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;

        if (targetBlock != null)
        {
            colorType = targetBlock.hexaObjectAttribute.colorType;

            if (colorType == HexaObjectDefine.ColorType.None)
            {
                matchList = null;
                return;
            }

            matchList.Add(targetBlock);

            DataPos currentPosType = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            if (currentPosType != null)
            {
                HexaObject currentBlock = CreateManager.Instance.SelectBlockData(currentPosType.x, currentPosType.y);
                if (currentBlock != null && currentBlock.hexaObjectAttribute.isRemoveAble && colorType == currentBlock.hexaObjectAttribute.colorType)
                {
                    matchList.Add(currentBlock);

                    // Right and RightDown are taken relative to the Top neighbour's coordinates.
                    DataPos rightPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
                    DataPos rightDownPosType = ObjectUtils.Instance.GetPositionType(currentBlock.hexaObjectAttribute.x, currentBlock.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);

                    if (rightPosType != null && rightDownPosType != null)
                    {
                        HexaObject rightBlock = CreateManager.Instance.SelectBlockData(rightPosType.x, rightPosType.y);
                        HexaObject rightDownBlock = CreateManager.Instance.SelectBlockData(rightDownPosType.x, rightDownPosType.y);

                        if (rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble && colorType == rightBlock.hexaObjectAttribute.colorType
                            && rightDownBlock != null && rightDownBlock.hexaObjectAttribute.isRemoveAble && colorType == rightDownBlock.hexaObjectAttribute.colorType)
                        {
                            matchList.Add(rightBlock);
                            matchList.Add(rightDownBlock);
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

        // Four entries again mean every cell passed; the steps that follow match the other shapes.
        if (matchList.Count >= 4)
        {
            if (CheckSplashTile(matchList))
            {
                ChangeSplashTile(matchList);
            }

            #region matchList에 해당 아이템 집어 넣기
            for (int i = 0; i < matchList.Count; i++)
            {
                if (!mainMatchList.Contains(matchList[i]))
                {
                    mainMatchList.Add(matchList[i]);
                }
            }
            #endregion

            allMatched = true;       //부스터가 발동될 수 있도록 예외

            #region 자동 부스터 체크값 컨트롤
            // A success here is reported to CheckMatchTwoByTwo's caller through the ref
            // resultType.
            resultType = new Data_SpecialMatch();

            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = colorType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Boomerang;
            #endregion
        }
    }
}
