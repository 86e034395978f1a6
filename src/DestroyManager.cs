/*
 * Removes blocks from the hex board when they are matched or hit, runs the area effects of special
 * blocks, and plays the pooled effects that go with each removal. DestroyBlocks_All_Swap,
 * DestroyBlocks_All_Drop, DestroyBlocks_Coroutine and DestroBlockOne sort each block. Unlayered
 * removable specials go to GetBlockBySpecialBlock, which runs the UFO colour sweep, boomerang
 * flight, TNT ring or rocket line and feeds the victims back into those entry points; every other
 * block goes to DestroyBlock. _deleteList, FlyExceptList and UseColorList carry state across such
 * a cascade. Most removal paths end by raising GameGlobalData.isDropStart, unless a special is
 * still working or isNotDrop is set.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Times its work with coroutines, DOTween tweens and UniRx Observable.Timer callbacks, so most
/// removals finish after the calling method has returned. GameGlobalData.isDropStart is the shared
/// flag these methods raise when the board may start dropping.
/// </summary>
public class DestroyManager : Singleton<DestroyManager>
{
    /// <summary>
    /// Switched on by ShowRainbowEffect and DestoryBlocks_reByRainBow while a UFO sweep runs, and
    /// switched off in Start.
    /// </summary>
    public GameObject BlockBlocker;

    /// <summary>
    /// Every block this manager has queued for removal in the current cascade. The bulk entry
    /// points add matched blocks, and GetBlockBySpecialBlock adds both the special and a
    /// boomerang's target. DestoryBlocks_reByRainBow skips specials already listed here, so one
    /// special is not fired twice by that path. Entries can repeat, because the bulk paths add
    /// without checking. Cleared by ResetDeleteList.
    /// </summary>
    public List<HexaObject> _deleteList = new List<HexaObject>();

    /// <summary>
    /// Holds the special block most recently fired by DestoryBlocks_reByRainBow.
    /// </summary>
    private HexaObject specialblock;

    /// <summary>
    /// Colours already claimed by earlier UFO sweeps. EffectUFO removes them from its candidate
    /// colours, so a later UFO picks another colour. When no colour is left, the UFO is removed
    /// without a sweep.
    /// </summary>
    private List<HexaObjectDefine.ColorType> UseColorList = new List<HexaObjectDefine.ColorType>();

    private int finaleDeletCount;

    public int flyCount;

    /// <summary>
    /// Creation animations spawned by MakeSpecialBlockForDelay. They wait here until
    /// CheckSpecialAni plays their down animation and deleteSpecialAni despawns them.
    /// </summary>
    private List<Transform> specialAniList;

    /// <summary>
    /// Blocks a boomerang must not pick as its target. It holds everything already in _deleteList
    /// when a boomerang fires, plus each target chosen so far, so two boomerangs in one cascade are
    /// steered away from the same block. Cleared by ResetDeleteList.
    /// </summary>
    private List<HexaObject> FlyExceptList = new List<HexaObject>();

    /// <summary>
    /// A protected constructor cannot be called with new from outside the class or its subclasses,
    /// so other code reaches this manager through the Singleton base.
    /// </summary>
    protected DestroyManager()
    {
    }

    // Use this for initialization
    void Start()
    {
        BlockBlocker.SetActive(false);
        // specialAniList has no initialiser at its declaration and stays null until this runs.
        // MakeSpecialBlockForDelay and CheckSpecialAni therefore depend on Start having run first.
        if (specialAniList == null)
        {
            specialAniList = new List<Transform>();
        }
        else
        {
            specialAniList.Clear();
        }
    }

    /// <summary>
    /// Applies the knock-on effect of a removed block to the cells around it, using the neighbour
    /// positions from ObjectUtils.GetAroundPositionList. Each neighbour gets at most one reaction,
    /// chosen by the first test that matches in the chain below. A Pack layer is peeled, and
    /// WoodBlock, ButtonBlock, JackInTheBox, Shield and Jandi obstacles change state through their
    /// own components. Neighbours of any other kind, Clay layers included, are left alone. Called
    /// by DestroyBlock and DeleteImmediately1.
    /// </summary>
    public void DeleteBlock_LogicEffect(HexaObject block)
    {
        // Only blocks flagged isAround go on. DestroyBlocks_All_Swap and DestroyBlocks_All_Drop
        // set that flag when their isAround argument is true, as ShowRainbowEffect passes it. A
        // removed WoodBlock never affects its neighbours.
        if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock || block.hexaObjectAttribute.isAround == false) return;
        List<DataPos> tempAroundList = ObjectUtils.Instance.GetAroundPositionList(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        // A null list means there are no neighbour positions, and nothing happens.
        if (tempAroundList != null)
        {
            for (int i = 0; i < tempAroundList.Count; i++)
            {
                // Empty cells give null and are skipped.
                HexaObject tHexaObj = CreateManager.Instance.SelectBlockData(tempAroundList[i].x, tempAroundList[i].y);
                if (tHexaObj != null)
                {
                    // Pack_1 to Pack_5 take precedence: such a neighbour loses one layer even if
                    // it is also one of the obstacle types tested below.
                    if (tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5)
                    {
                        tHexaObj.SetLayerDelete();
                    }
                    else if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock)
                    {
                        // Each obstacle type must carry its matching component (Lego_Block,
                        // ButtonBlock, PierotBlock, Cushion_Block or Jandi_Block), because the
                        // result of GetComponent is used directly.
                        tHexaObj.GetComponent<Lego_Block>().SetState(false);
                    }
                    else if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock)
                    {
                        tHexaObj.GetComponent<ButtonBlock>().SetState(false);
                    }
                    else if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
                    {
                        tHexaObj.GetComponent<PierotBlock>().SetState();
                    }
                    else if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield)
                    {
                        tHexaObj.GetComponent<Cushion_Block>().SetState();
                    }
                    else if (tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 ||
                        tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
                    {
                        tHexaObj.GetComponent<Jandi_Block>().SetState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes a block at once with goal counting, a tile update, a reset and a despawn with crush
    /// effect and colour quest count, but without neighbour damage. Unlike DeleteImmediately1, it
    /// does not peel Clay or Pack layers first, so a layered block is despawned whole.
    /// </summary>
    public void DeleteImmediately(HexaObject block)
    {
        // CollectCheck and CheckTileObject receive the block's type, colour, position and flags
        // before InitBlock is called on it.
        GoalManager.Instance.CollectCheck(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, block.hexaObjectAttribute.obstacleType, block);

        CheckTileObject(block);

        block.InitBlock();

        ShowDestroyEffectAndDespawnBlock(block);
    }

    /// <summary>
    /// Removes a block without the crush effect; in this class it is called for special blocks as
    /// they fire (UFO, boomerang, rocket origin). A block with a Clay or Pack layer only loses one
    /// layer and stays. Otherwise the tile underneath is updated, the goal counted, the neighbours
    /// hit through DeleteBlock_LogicEffect, and the block reset and returned to the pool with
    /// isEffect false, so no colour quest counter moves.
    /// </summary>
    public void DeleteImmediately1(HexaObject block)
    {
        // Clay_1 to Clay_4 and Pack_1 to Pack_5 mean the block still carries a layer.
        // SetLayerDelete takes one off, and nothing else in this method runs.
        if (block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4 ||
           block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5)
        {
            block.SetLayerDelete();
            return;
        }

        CheckTileObject(block);

        GoalManager.Instance.CollectCheck(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, block.hexaObjectAttribute.obstacleType, block);

        DeleteBlock_LogicEffect(block);

        block.InitBlock();

        ShowDestroyEffectAndDespawnBlock(block, false);
    }

    /// <summary>
    /// Resets and despawns a block with its crush effect. It does no goal counting, no tile update
    /// and no neighbour damage.
    /// </summary>
    public void DeleteImmediatelyOnly(HexaObject block)
    {
        block.InitBlock();

        ShowDestroyEffectAndDespawnBlock(block);
    }

    /// <summary>
    /// Runs a UFO: picks one colour present on the board, collects every removable block of that
    /// colour that is not already deleting, and hands them to ShowRainbowEffect. When sourceBlocks
    /// is given, as from a swap, the colour comes from the first source block, and the sources are
    /// sent to GotoDelete and left out of the sweep. Returns a delay in seconds, or 0 when no
    /// colour is left and the UFO is simply removed.
    /// </summary>
    public float EffectUFO(HexaObject UFOBlock, List<HexaObject> sourceBlocks = null)
    {
        float returnValue = 0;

        List<HexaObject> mainMatchList = new List<HexaObject>();

        List<HexaObjectDefine.ColorType> colorList = new List<HexaObjectDefine.ColorType>();

        // Decided from the UFO's own tile before anything changes. When true, every swept block is
        // flagged isRemoveSplashTile.
        bool isCheckSpTile = isCheckSplashTile(UFOBlock);

        Debug.Log("cc " + UFOBlock.isRemoveSplashTile);

        Debug.Log("cc " + isCheckSpTile);

        // Scans coordinates 0 to 8 on both axes. Cells without a block give null and are skipped,
        // and ColorType.None is never a candidate. The IndexOf test keeps each colour in colorList
        // only once.
        for (int y = 0; y < 9; y++)
        {
            for (int x = 0; x < 9; x++)
            {
                HexaObject tHexaObj = CreateManager.Instance.SelectBlockData(x, y);

                if (tHexaObj != null)
                {
                    if (tHexaObj.hexaObjectAttribute.colorType != HexaObjectDefine.ColorType.None && colorList.IndexOf(tHexaObj.hexaObjectAttribute.colorType) == -1)
                    {
                        colorList.Add(tHexaObj.hexaObjectAttribute.colorType);
                    }
                }
            }
        }

        if (colorList.Count > 0)
        {
            // Removes colours claimed by earlier UFOs. For example, board colours Red, Blue and
            // Green with Red already in UseColorList leave Blue and Green.
            for (int i = 0; i < UseColorList.Count; i++)
            {
                colorList.Remove(UseColorList[i]);
            }
        }

        // Either every colour on the board is taken or there are no coloured blocks. The UFO is
        // removed without an effect, and the returned 0 asks for no wait.
        if (colorList.Count == 0)
        {
            DeleteImmediately1(UFOBlock);
            return 0;
        }
        else
        {
            // Range with int arguments excludes its upper bound, so with 2 candidates the index is
            // 0 or 1.
            HexaObjectDefine.ColorType tempRndColor = colorList[UnityEngine.Random.Range(0, colorList.Count)];

            // A non-null but empty sourceBlocks keeps the random colour and excludes nothing.
            if (sourceBlocks != null)
            {
                if (sourceBlocks.Count > 0)
                {
                    tempRndColor = sourceBlocks[0].hexaObjectAttribute.colorType;
                }

                for (int i = 0; i < sourceBlocks.Count; i++)
                {
                    sourceBlocks[i].GotoDelete();
                }
            }

            // The colour is recorded before the sweep, so another UFO firing later in the same
            // cascade picks a different one.
            UseColorList.Add(tempRndColor);

            List<HexaObject> temp_Targetlist = new List<HexaObject>();

            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    HexaObject tHexaObj = CreateManager.Instance.SelectBlockData(x, y);

                    // Blocks already deleting or not removable are skipped, so a block taken by
                    // another effect is not swept a second time.
                    if (tHexaObj != null && tHexaObj.isDeleting != true && tHexaObj.hexaObjectAttribute.isRemoveAble == true && tHexaObj.hexaObjectAttribute.colorType == tempRndColor)
                    {
                        if (temp_Targetlist.IndexOf(tHexaObj) == -1)
                        {
                            if (isCheckSpTile)
                            {
                                tHexaObj.isRemoveSplashTile = true;
                            }
                            temp_Targetlist.Add(tHexaObj);
                        }
                    }
                }
            }

            // Blocks found in sourceBlocks stay out of mainMatchList. With no sourceBlocks, every
            // target goes in.
            for (int i = 0; i < temp_Targetlist.Count; i++)
            {
                bool existBlock = false;
                if(sourceBlocks != null)
                {
                    if (!sourceBlocks.Contains(temp_Targetlist[i]))
                    {
                        existBlock = true;
                    }
                }
                else
                {
                    existBlock = true;
                }

                if(existBlock)
                mainMatchList.Add(temp_Targetlist[i]);
            }

            // The UFO leaves through DeleteImmediately1 before the effect coroutine starts, and
            // ShowRainbowEffect keeps working on the same object reference.
            DeleteImmediately1(UFOBlock);

            StartCoroutine(ShowRainbowEffect(UFOBlock, mainMatchList));

            // The delay grows with the number of colour matches, source blocks included. For
            // example, 10 targets give 0.03 × 10 + 1.2 = 1.5 seconds.
            returnValue = 0.03f * temp_Targetlist.Count + 1.2f;
        }

        return returnValue;
    }

    /// <summary>
    /// Plays the UFO effect, then destroys the swept blocks. The UFO is marked for deletion and
    /// hidden, and a main effect spawns at its collect position. For each target, a line effect
    /// spawns at the UFO and flies to the target in 0.35 seconds. On arrival, the target is marked
    /// and starts its wild animation. After a pause, the lines are despawned and the main effect
    /// switches animation before it is despawned too. Finally, the targets go through
    /// DestroyBlocks_All_Drop with isAround set.
    /// </summary>
    IEnumerator ShowRainbowEffect(HexaObject rainbowBlock, List<HexaObject> mainMatchList)
    {
        List<Transform> lineFXs = new List<Transform>();
        rainbowBlock.SetDeleteBlock();
        BlockBlocker.SetActive(true);
        Transform actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWild");
        actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildAction1");
        actionAFX.localPosition = ObjectUtils.Instance.GetPosCollectFX(rainbowBlock.hexaObjectAttribute.x, rainbowBlock.hexaObjectAttribute.y);
        actionAFX.localScale = new Vector3(1f, 1f, 1f);
        rainbowBlock.SetActive(false);

        rainbowBlock.GotoDelete();
        AudioManager.PlayEffect(SoundCommon.WILD_RAISER, false);
        for (int i = 0; i < mainMatchList.Count; i++)
        {
            Transform tempLineFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWildLine");
            tempLineFX.localPosition = ObjectUtils.Instance.GetPosFX(rainbowBlock.hexaObjectAttribute.x, rainbowBlock.hexaObjectAttribute.y);
            tempLineFX.localScale = new Vector3(1f, 1f, 1f);
            // The end point is taken when the tween starts, so a block that moves during the 0.35
            // seconds is not followed.
            tempLineFX.DOLocalMove(ObjectUtils.Instance.GetPosFX(mainMatchList[i].hexaObjectAttribute.x, mainMatchList[i].hexaObjectAttribute.y), 0.35f);

            HexaObject tmpBlock = mainMatchList[i];
            // tmpBlock is declared inside the loop, so each timer callback gets its own block
            // rather than the loop's last one.
            Observable.Timer(TimeSpan.FromSeconds(0.35f)).Subscribe(_ =>
            {
                tmpBlock.SetDeleteBlock();
                tmpBlock.StartWildAni(true);
            });

            lineFXs.Add(tempLineFX);

            yield return new WaitForSeconds(0.03f);
        }
        // Waits a further count × 0.03 + 0.5 seconds. With 10 targets, the loop takes about 0.3 s,
        // this wait 0.8 s and the one below 0.833 s, so roughly 1.93 s pass before the targets are
        // destroyed.
        yield return new WaitForSeconds(mainMatchList.Count * 0.03f + 0.5f);
        actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildAction2");
        AudioManager.StopEffect(SoundCommon.WILD_RAISER);
        for (int i = 0; i < lineFXs.Count; i++)
        {
            // Each line is despawned only if the pool still counts it as spawned.
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(lineFXs[i]))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(lineFXs[i]);
            }
        }
        yield return new WaitForSeconds(0.833f);
        if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
        {
            PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
        }
        // isAround true makes each removed target hit its neighbours through
        // DeleteBlock_LogicEffect. DestroyBlocks_All_Drop also empties mainMatchList.
        DestroyBlocks_All_Drop(mainMatchList, null, true);
    }

    /// <summary>
    /// Plays the firing effect of a rocket or TNT block, at the block's cell or at
    /// effectTargetBlock's cell when one is passed. Rockets hide the block for 0.466 seconds while
    /// their effect plays, and TNT shakes the board. A timer despawns each effect: after 1.083 s
    /// for rockets and 0.667 s for TNT. Returns 0.2 seconds for these three types; any other type
    /// gets no effect and 0.
    /// </summary>
    public float ShowSpecialBlockFX(HexaObject block, HexaObject effectTargetBlock = null)
    {
        int createX = block.hexaObjectAttribute.x;
        int createY = block.hexaObjectAttribute.y;

        if (effectTargetBlock != null)
        {
            createX = effectTargetBlock.hexaObjectAttribute.x;
            createY = effectTargetBlock.hexaObjectAttribute.y;
        }

        float delayTime = 0f;

        if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            Transform actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
            actionAFX.localPosition = ObjectUtils.Instance.GetPosFX(createX, createY);
            actionAFX.localScale = new Vector3(1f, 1f, 1f);
            // The horizontal rocket plays the animation named BlockRocketActionV, which matches
            // the column sweep in GetHorizontalRocketBlocks; the vertical branch plays
            // BlockRocketActionH.
            actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketActionV");
            actionAFX.GetComponent<SpecialAniControl>().SetImage(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, createX, createY);
            // The block is hidden while the firing effect plays and is shown again by the
            // 0.466-second timer below.
            block.SetActive(false);

            AudioManager.PlayEffect(SoundCommon.ROCKET_ACTION, false);

            Observable.Timer(TimeSpan.FromSeconds(0.466f)).Subscribe(_ =>
            {
                block.SetActive(true);
            });

            Observable.Timer(TimeSpan.FromSeconds(1.083f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
                }
            });

            delayTime = 0.2f;
        }
        else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            Transform actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
            actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketActionH");
            actionAFX.GetComponent<SpecialAniControl>().SetImage(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, createX, createY);
            AudioManager.PlayEffect(SoundCommon.ROCKET_ACTION, false);
            actionAFX.localPosition = ObjectUtils.Instance.GetPosFX(createX, createY);
            actionAFX.localScale = new Vector3(1f, 1f, 1f);
            block.SetActive(false);

            Observable.Timer(TimeSpan.FromSeconds(0.466f)).Subscribe(_ =>
            {
                block.SetActive(true);
            });

            Observable.Timer(TimeSpan.FromSeconds(1.083f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
                }
            });

            delayTime = 0.2f;
        }
        else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
        {
            GamePlay.Instance.boardShaker.Shake(ShakeType.TNT);
            
            Transform actionAFX = null;
            AudioManager.PlayEffect(SoundCommon.TNT_BOMB, false);
            actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockTNT");
            actionAFX.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTAction");
            actionAFX.GetComponent<SpecialAniControl>().SetImage(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, createX, createY);
            actionAFX.localPosition = ObjectUtils.Instance.GetPosFX(createX, createY);
            actionAFX.localScale = new Vector3(1f, 1f, 1f);
            Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
                }
            });

            delayTime = 0.2f;
        }

        return delayTime;
    }

    /// <summary>
    /// Plays a boomerang flight from block to target and removes whatever sits on the target cell
    /// when it lands. For the first 0.5 s, a launch effect plays at the start cell with the
    /// boomerang hidden. Then a flying effect jumps to the target's world position over 0.65 s. At
    /// 1.0 s, that effect is despawned and the target cell is resolved. Returns 0.6, or 0 when
    /// block and target are the same.
    /// </summary>
    public float ShowFlyBlockFX(HexaObject block, HexaObject target, bool isSplashTile, bool isNotDrop = false)
    {
        int tartgetX = target.hexaObjectAttribute.x;
        int tartgetY = target.hexaObjectAttribute.y;

        // Flying to itself plays nothing and only raises the drop flag after 0.5 seconds.
        if (block == target)
        {
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                GameGlobalData.isDropStart = true;
            });
            return 0;
        }

        // Start cell and colour are copied now, because the timer callbacks run after the caller
        // has already passed the boomerang to DeleteImmediately1.
        int startX = block.hexaObjectAttribute.x;
        int startY = block.hexaObjectAttribute.y;
        HexaObjectDefine.ColorType color = block.hexaObjectAttribute.colorType;

        Transform action1FX = PoolManager.Pools["Ingame_Special"].Spawn("FX_Block2x2");
        action1FX.localPosition = ObjectUtils.Instance.GetPosFX(startX, startY);
        action1FX.localScale = new Vector3(1f, 1f, 1f);
        action1FX.GetComponent<SpecialAniControl>().SetAnimation("Block2x2Action");
        action1FX.GetComponent<SpecialAniControl>().SetImage(HexaObjectDefine.BlockType.Boomerang, block.hexaObjectAttribute.colorType, block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
        Transform action2FX = null;
        // Captured before the flight, so the jump aims at where the target stood at launch.
        Vector3 targetTransformPosition = target.transform.position;

        AudioManager.PlayEffect(SoundCommon.FLY_CREATIVE, false);

        block.SetActive(false);

        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
        {
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(action1FX))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(action1FX);
            }

            // action2FX is assigned inside this callback. The 1.0-second callback reads the same
            // captured variable, so it sees the transform spawned here.
            action2FX = PoolManager.Pools["Ingame_Special"].Spawn("FX_Block2x2");
            action2FX.GetComponent<SpecialAniControl>().SetAnimation("Block2x2ActionFly");
            action2FX.GetComponent<SpecialAniControl>().SetImage(HexaObjectDefine.BlockType.Boomerang, color, startX, startY);
            action2FX.localPosition = ObjectUtils.Instance.GetPosFXTuto(startX, startY);
            action2FX.localScale = new Vector3(1f, 1f, 1f);

            AudioManager.PlayEffect(SoundCommon.FLY_SHOOT, false);

            // Jumps with power 0.5, one jump, over 0.65 seconds.
            action2FX.DOJump(
                targetTransformPosition,
                0.5f,
                1,
                0.650f);
        });

        Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
        {
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(action2FX))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(action2FX);
            }

            // The cell is looked up again at landing instead of reusing target, so whichever block
            // occupies it then is hit.
            HexaObject tempBlock = CreateManager.Instance.SelectBlockData(tartgetX, tartgetY);

            if (tempBlock != null)
            {
                if (isSplashTile == true)
                {
                    Debug.Log("ve!");
                    tempBlock.isRemoveSplashTile = true;
                }
                // A special target fires its own effect through DestroBlockOne. Any other target
                // is destroyed, and the drop flag is raised.
                tempBlock.GotoDelete();

                DestroBlockOne(tempBlock);
            }
            else
            {
                //tileupdate
                if (isSplashTile == true)
                {
                    // An empty cell only gets splash paint. The drop then starts unless the flag
                    // is already up or isNotDrop was passed.
                    TileObject tTile = CreateManager.Instance.SelectTileData(tartgetX, tartgetY);
                    if(tTile != null)
                        tTile.ChangeSplashTile();
                }
                if (!GameGlobalData.isDropStart && !isNotDrop)
                {
                    GameGlobalData.isDropStart = true;
                }
            }
        });

        return 0.6f;
    }

    /// <summary>
    /// Returns a block to the PoolManager_GameBlock pool and removes it from CreateManager's board
    /// data, optionally with a colour-specific crush effect. Blocks not spawned in that pool are
    /// ignored, so a second call for the same block does nothing. With isEffect set, the matching
    /// per-colour quest counter in GameGlobalData goes up and the destroy sound plays.
    /// </summary>
    public void ShowDestroyEffectAndDespawnBlock(HexaObject block, bool isEffect = true)
    {
        if (PoolManager.Pools["PoolManager_GameBlock"].IsSpawned(block.transform))
        {
            if (isEffect)
            {

                // Colours without their own effect, None included, fall back to the blue crush
                // effect. Only the seven named colours move a quest counter.
                string effectName = "FX_BlockCrushB";
                if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Red)
                {
                    GameGlobalData.quest_red_block_remove++;

                    effectName = "FX_BlockCrushR";

                }
                else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Orange)
                {
                    GameGlobalData.quest_orange_block_remove++;

                    effectName = "FX_BlockCrushO";

                }
                else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Yellow)
                {
                    GameGlobalData.quest_yellow_block_remove++;

                    effectName = "FX_BlockCrushY";

                }
                else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Green)
                {
                    GameGlobalData.quest_green_block_remove++;

                    effectName = "FX_BlockCrushG";

                }
                else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Blue)
                {
                    GameGlobalData.quest_blue_block_remove++;

                    effectName = "FX_BlockCrushB";

                }
                else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Purple)
                {
                    GameGlobalData.quest_purple_block_remove++;

                    effectName = "FX_BlockCrushV";

                }
                else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Pink)
                {
                    GameGlobalData.quest_pink_block_remove++;

                    effectName = "FX_BlockCrushP";
                }
                else
                {
                    effectName = "FX_BlockCrushB";

                }

                AudioManager.PlayEffect(SoundCommon.DESTROY_BLOCK, false);

                Transform destroyFX = PoolManager.Pools["Ingame_Special"].Spawn(effectName);
                destroyFX.localPosition = ObjectUtils.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);

                // A crush effect lives for 0.5 seconds and is despawned only if still spawned.
                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(destroyFX))
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(destroyFX);
                    }
                });
            }
            // The block is despawned before its board data is deleted, and both steps happen only
            // inside the spawned check.
            PoolManager.Pools["PoolManager_GameBlock"].Despawn(block.transform);
            CreateManager.Instance.DeleteBlockData(block, true);
        }
    }

    /// <summary>
    /// Records a rocket's hit on a colour tile. The block must have no layer and must not be a
    /// WoodBlock, JackInTheBox or TeddyBear. If the tile under it is a colour tile of the rocket's
    /// colour, the tile's isDeleteColor is set; nothing else changes here.
    /// </summary>
    private void checkDeleteColorTile(HexaObject block, HexaObjectDefine.ColorType color1)
    {
        if (block.hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None) return;
        if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock
            || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox
            || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
            return;

        TileObject tTile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
                
        if (tTile != null && tTile.isColorTile && tTile.colorType == color1)
            tTile.isDeleteColor = true;

    }

    public void CheckDeleteFenceType(DataPos pos, int type)
    {
    }

    /// <summary>
    /// True in splash game mode when the block sits on a Splash_Tile or is already flagged
    /// isRemoveSplashTile. False outside splash mode or for a null block. It reads the tile's
    /// attributes directly, so it expects a tile at the block's position.
    /// </summary>
    private bool IsSplashTile(HexaObject block)
    {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH && block != null)
        {
            TileObject tTile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);

            if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
            {
                return true;
            }
            else if (block.isRemoveSplashTile)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Releases the column lock set by GetHorizontalRocketBlocks after 0.5 seconds; pos is the
    /// column's x index.
    /// </summary>
    IEnumerator StartDrop(int pos)
    {
        yield return new WaitForSeconds(0.5f);

        DropManager.Instance.isStopToLint[pos] = false;
    }

    /// <summary>
    /// Fires a horizontal rocket by sweeping its column: first the cells from
    /// GetPositionsOfDirection Top, then those from Down. Each half collects blocks into its own
    /// list and handles sand and splash on empty cells. It passes over unlayered UFOs, stops after
    /// a plain Shield, and turns hit horizontal rockets into vertical ones. The upper half's
    /// destroy coroutine starts before the lower half is scanned. The rocket itself then leaves
    /// through DeleteImmediately1, and the lower half's coroutine starts.
    /// </summary>
    private void GetHorizontalRocketBlocks(HexaObject block, bool isNotDrop = false)
    {
        List<DataPos> positionList = new List<DataPos>();
        List<HexaObject> listBlocksA = new List<HexaObject>();
        List<HexaObject> listBlocksB = new List<HexaObject>();
        HexaObject tHexaObj = null;
        TileObject tTile = null;

        ObjectUtils.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Top, ref positionList);

        // The rocket is marked before the sweep.
        block.GotoDelete();

        // Locks dropping in the rocket's column; StartDrop unlocks it 0.5 seconds later.
        DropManager.Instance.isStopToLint[block.hexaObjectAttribute.x] = true;

        StartCoroutine(StartDrop(block.hexaObjectAttribute.x));

        // The splash state starts from the rocket: its own Splash_Tile, or its isRemoveSplashTile
        // flag. The fallback to the flag also applies outside splash mode, where IsSplashTile is
        // always false.
        bool isSplashTile = IsSplashTile(block);

        if (isSplashTile == false)
        {
            isSplashTile = block.isRemoveSplashTile;
        }

        for (int i = 0; i < positionList.Count; i++)
        {
            tHexaObj = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);

            CheckDeleteFenceType(positionList[i], 1);

            if (tHexaObj != null)
            {
                // An unlayered UFO in the line is passed over: it is not collected and does not
                // stop the sweep.
                if(tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    continue;
                }
                // Blocks already collected or already deleting are ignored, so overlapping effects
                // do not take the same block twice.
                if (listBlocksA.Contains(tHexaObj) == false && tHexaObj.isDeleting == false)
                {
                    checkDeleteColorTile(tHexaObj, block.hexaObjectAttribute.colorType);
                    listBlocksA.Add(tHexaObj);
                    // A horizontal rocket in the column becomes a vertical one before it is
                    // destroyed, so when it fires it sweeps a row instead of this column again.
                    if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
                    {
                        tHexaObj.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                        tHexaObj.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                    }
                    tHexaObj.GotoDelete();
                    // An obstacle stops splash paint from carrying past it. The else branch below
                    // then rechecks the obstacle's own tile and flag.
                    if (tHexaObj.hexaObjectAttribute.isObstacle == true)
                        isSplashTile = false;

                    // A Shield with no layer is collected and hit, but it ends this direction;
                    // cells beyond it are untouched.
                    if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                        break;

                    // Splash spreads along the line: once it is on, each further block is flagged,
                    // and while it is off each block can switch it on from its own tile or flag.
                    if (isSplashTile)
                    {
                        tHexaObj.isRemoveSplashTile = true;
                    }
                    else
                    {
                        isSplashTile = IsSplashTile(tHexaObj);
                    }
                }
            }
            else
            {
                // On an empty cell, sand of any level is cleared with SetSandTile(None). A
                // Splash_Tile switches splash on for the rest of the line, and a normal tile is
                // painted while splash is on.
                tTile = CreateManager.Instance.SelectTileData(positionList[i].x, positionList[i].y);
                if ( tTile != null)
                {
                    if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        tTile.SetSandTile(HexaObjectDefine.ColorType.None);

                    }
                    else if(tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                    {
                        isSplashTile = true;
                    }
                    else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                    {
                        if (isSplashTile)
                        {
                            tTile.ChangeSplashTile();
                        }
                    }
                }
            }
        }

        // The upper half runs in its own coroutine. That coroutine waits 0.01 seconds first and
        // raises the drop flag at its end unless isNotDrop is set.
        StartCoroutine(DestroyBlocks_Coroutine(listBlocksA, 0.15f, 0.01f, isNotDrop));

        positionList.Clear();
        ObjectUtils.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Down, ref positionList);
        // The splash state is reset from the rocket for the lower half, so the upper half's state
        // does not carry over.
        isSplashTile = IsSplashTile(block);

        if (isSplashTile == false)
        {
            isSplashTile = block.isRemoveSplashTile;
        }

        for (int i = 0; i < positionList.Count; i++)
        {
            CheckDeleteFenceType(positionList[i], 1);

            tHexaObj = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);
            if (tHexaObj != null)
            {
                if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    continue;
                }
                if (listBlocksB.Contains(tHexaObj) == false && tHexaObj.isDeleting == false)
                {
                    checkDeleteColorTile(tHexaObj, block.hexaObjectAttribute.colorType);
                    listBlocksB.Add(tHexaObj);
                    if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
                    {
                        tHexaObj.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
                        tHexaObj.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                    }
                    tHexaObj.GotoDelete();
                    if (tHexaObj.hexaObjectAttribute.isObstacle == true)
                        isSplashTile = false;
                    if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                        break;
                    if (isSplashTile)
                    {
                        tHexaObj.isRemoveSplashTile = true;
                    }
                    else
                    {
                        isSplashTile = IsSplashTile(tHexaObj);
                    }
                }
            }
            else
            {
                tTile = CreateManager.Instance.SelectTileData(positionList[i].x, positionList[i].y);

                if (tTile != null)
                {
                    if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        tTile.SetSandTile(HexaObjectDefine.ColorType.None);

                    }
                    else if(tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                    {
                        isSplashTile = true;
                    }
                    else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                    {
                        if (isSplashTile)
                        {
                            tTile.ChangeSplashTile();
                        }
                    }
                }
            }
        }

        // The rocket leaves after both halves are collected, without a crush effect.
        DeleteImmediately1(block);

        StartCoroutine(DestroyBlocks_Coroutine(listBlocksB, 0.2f, 0.01f, isNotDrop));

        positionList.Clear();

        positionList = null;
    }

    /// <summary>
    /// Fires a vertical rocket by sweeping its row, first Right and then Left. Each cell follows
    /// the same rules as GetHorizontalRocketBlocks, except that hit vertical rockets become
    /// horizontal ones and no column lock is taken.
    /// </summary>
    private void GetVerticalRocketBlocks(HexaObject block, bool isNotDrop = false)
    {
        List<DataPos> positionList = new List<DataPos>();
        List<HexaObject> listBlocksA = new List<HexaObject>();
        List<HexaObject> listBlocksB = new List<HexaObject>();
        HexaObject tHexaObj = null;
        TileObject tTile = null;

        // The rocket is marked before the sweep, so the sweep treats it as already deleting.
        block.GotoDelete();

        ObjectUtils.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Right, ref positionList);
        bool isSplashTile = IsSplashTile(block);

        if (isSplashTile == false)
        {
            isSplashTile = block.isRemoveSplashTile;
        }

        for (int i = 0; i < positionList.Count; i++)
        {
            CheckDeleteFenceType(positionList[i], 2);

            tHexaObj = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);
            if (tHexaObj != null)
            {
                if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    continue;
                }
                if (listBlocksA.Contains(tHexaObj) == false && tHexaObj.isDeleting == false)
                {
                    checkDeleteColorTile(tHexaObj, block.hexaObjectAttribute.colorType);
                    listBlocksA.Add(tHexaObj);
                    if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
                    {
                        tHexaObj.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                        tHexaObj.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                    }
                    tHexaObj.GotoDelete();
                    if (tHexaObj.hexaObjectAttribute.isObstacle == true)
                        isSplashTile = false;
                    if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                        break;
                    if (isSplashTile)
                    {
                        tHexaObj.isRemoveSplashTile = true;
                    }
                    else
                    {
                        isSplashTile = IsSplashTile(tHexaObj);
                    }
                }
            }
            else
            {
                tTile = CreateManager.Instance.SelectTileData(positionList[i].x, positionList[i].y);
                if (tTile != null)
                {
                    if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        tTile.SetSandTile(HexaObjectDefine.ColorType.None);
                    }
                    else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                    {
                        isSplashTile = true;
                    }
                    else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                    {
                        if (isSplashTile)
                        {
                            tTile.ChangeSplashTile();
                        }
                    }
                }
            }
        }

        StartCoroutine(DestroyBlocks_Coroutine(listBlocksA, 0.2f, 0.01f, isNotDrop));

        positionList.Clear();
        ObjectUtils.Instance.GetPositionsOfDirection(block, ObjectUtils.PositionType.Left, ref positionList);

        isSplashTile = IsSplashTile(block);

        if(isSplashTile == false)
        {
            isSplashTile = block.isRemoveSplashTile;
        }

        for (int i = 0; i < positionList.Count; i++)
        {
            CheckDeleteFenceType(positionList[i], 2);

            tHexaObj = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);
            if (tHexaObj != null)
            {
                if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    continue;
                }
                if (listBlocksB.Contains(tHexaObj) == false && tHexaObj.isDeleting == false)
                {
                    checkDeleteColorTile(tHexaObj, block.hexaObjectAttribute.colorType);
                    listBlocksB.Add(tHexaObj);
                    if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
                    {
                        tHexaObj.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                        tHexaObj.GetComponent<SpecialBlockSelector>().ChangeBlockType();
                    }
                    tHexaObj.GotoDelete();
                    if (tHexaObj.hexaObjectAttribute.isObstacle == true)
                        isSplashTile = false;
                    if (tHexaObj.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                        break;
                    if (isSplashTile)
                    {
                        tHexaObj.isRemoveSplashTile = true;
                    }
                    else
                    {
                        isSplashTile = IsSplashTile(tHexaObj);
                    }
                }
            }
            else
            {
                tTile = CreateManager.Instance.SelectTileData(positionList[i].x, positionList[i].y);
                if (tTile != null)
                {
                    if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        tTile.SetSandTile(HexaObjectDefine.ColorType.None);

                    }
                    else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
                    {
                        isSplashTile = true;
                    }
                    else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                    {
                        if (isSplashTile)
                        {
                            tTile.ChangeSplashTile();
                        }
                    }
                }
            }
        }

        // As in the horizontal case, the rocket is removed between the starts of the two halves'
        // coroutines.
        DeleteImmediately1(block);

        StartCoroutine(DestroyBlocks_Coroutine(listBlocksB, 0.2f, 0.01f, isNotDrop));

        positionList.Clear();
        positionList = null;
    }

    /// <summary>
    /// Fires a TNT block on its ring of up to eight neighbours: Top, LeftTop, LeftDown, Down,
    /// RightDown, RightTop, Left and Right. A direction is skipped when GetPositionType returns
    /// null. Found blocks are collected and marked. Empty cells have sand cleared, and their normal
    /// tiles are painted when the TNT stands on splash. The TNT itself goes through DestroyBlock,
    /// and StartDelayTNT destroys the ring 0.2 seconds later.
    /// </summary>
    public void GetTriangleBlocks(HexaObject block, bool isItem = false, bool isNotDrop = false)
    {
        List<HexaObject> listBlocks = new List<HexaObject>();
        List<DataPos> positionList = new List<DataPos>();

        CheckDeleteFenceType(new DataPos(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y), 16);

        block.GotoDelete();

        DataPos tempDataPos = null;

        // Splash is decided once from the TNT's own cell and applies to the whole ring. Unlike in
        // the rocket sweeps, obstacles do not interrupt it and Shields stop nothing.
        bool isSplashTile = IsSplashTile(block);


        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
            CheckDeleteFenceType(tempDataPos, 4);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
            CheckDeleteFenceType(tempDataPos, 9);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
            CheckDeleteFenceType(tempDataPos, 8);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
            CheckDeleteFenceType(tempDataPos, 7);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
            CheckDeleteFenceType(tempDataPos, 6);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
            CheckDeleteFenceType(tempDataPos, 5);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }
        
        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        HexaObject tHexaObj;
        TileObject tTile;

        for (int i = 0; i < positionList.Count; i++)
        {
            tHexaObj = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);

            if (tHexaObj != null)
            {
                if (tHexaObj.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO && tHexaObj.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None)
                {
                    continue;
                }
                // Each block is collected at most once, and blocks already deleting stay out of
                // the list.
                if (listBlocks.Contains(tHexaObj) == false && tHexaObj.isDeleting == false)
                {
                    if (isSplashTile == true)
                    {
                        tHexaObj.isRemoveSplashTile = true;
                    }
                    checkDeleteColorTile(tHexaObj, block.hexaObjectAttribute.colorType);
                    listBlocks.Add(tHexaObj);
                }
                // GotoDelete is called on every block found, including ones already deleting or
                // already collected.
                tHexaObj.GotoDelete();
            }
            else
            {
                tTile = CreateManager.Instance.SelectTileData(positionList[i].x, positionList[i].y);
                if (tTile != null)
                {
                    if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3 ||
                        tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4)
                    {
                        tTile.SetSandTile(HexaObjectDefine.ColorType.None);

                    }
                    // This is a separate test, not an else branch of the sand test above.
                    if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
                    {
                        if (isSplashTile)
                        {
                            tTile.ChangeSplashTile();
                        }
                    }
                }
            }
        }

        positionList.Clear();
        positionList = null;

        // The TNT itself goes through DestroyBlock, with crush effect and neighbour logic, instead
        // of through DeleteImmediately1 as the rockets do.
        DestroyBlock(block);

        StartCoroutine(StartDelayTNT(listBlocks, isNotDrop));
    }

    /// <summary>
    /// After 0.2 seconds, destroys the collected ring with DestroyBlocks_All_Drop and passes
    /// isNotDrop on. That call already empties the list, which is then cleared again here.
    /// </summary>
    private IEnumerator StartDelayTNT(List<HexaObject> blocks, bool isNotDrop)
    {
        yield return new WaitForSeconds(0.2f);

        DestroyBlocks_All_Drop(blocks, null, false, isNotDrop);

        blocks.Clear();

        blocks = null;
    }

    /// <summary>
    /// Returns the distinct blocks in the TNT ring around block, up to eight, without marking,
    /// destroying or changing anything. Empty cells contribute nothing.
    /// </summary>
    public List<HexaObject> GetTriangleOnlyBlocks(HexaObject block)
    {
        List<HexaObject> listBlocks = new List<HexaObject>();
        List<DataPos> positionList = new List<DataPos>();

        DataPos tempDataPos = null;

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        tempDataPos = ObjectUtils.Instance.GetPositionType(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y, ObjectUtils.PositionType.Right);
        if (tempDataPos != null)
        {
            positionList.Add(tempDataPos);
        }

        HexaObject tHexaObj;

        for (int i = 0; i < positionList.Count; i++)
        {
            tHexaObj = CreateManager.Instance.SelectBlockData(positionList[i].x, positionList[i].y);

            if (tHexaObj != null && listBlocks.Contains(tHexaObj) == false)
            {
                listBlocks.Add(tHexaObj);
            }
        }

        return listBlocks;
    }

    /// <summary>
    /// Spawns the colour-specific crush effect at a spawned block's cell for 0.5 seconds. It does
    /// not despawn the block, touch quest counters or play a sound.
    /// </summary>
    private void ShowDestroyEffectOnly(HexaObject block)
    {

        if (PoolManager.Pools["PoolManager_GameBlock"].IsSpawned(block.transform))
        {

            string effectName = "FX_BlockCrushB";
            if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Red)
            {
                effectName = "FX_BlockCrushR";
            }
            else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Orange)
            {
                effectName = "FX_BlockCrushO";
            }
            else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Yellow)
            {
                effectName = "FX_BlockCrushY";
            }
            else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Green)
            {
                effectName = "FX_BlockCrushG";
            }
            else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Blue)
            {
                effectName = "FX_BlockCrushB";
            }
            else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Purple)
            {
                effectName = "FX_BlockCrushV";
            }
            else if (block.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Pink)
            {
                effectName = "FX_BlockCrushP";
            }
            else
            {
                effectName = "FX_BlockCrushB";
            }

            Transform destroyFX = PoolManager.Pools["Ingame_Special"].Spawn(effectName);
            destroyFX.localPosition = ObjectUtils.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);

            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(destroyFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(destroyFX);
                }
            });
        }
    }

    /// <summary>
    /// Plays the firing effect for the special type given in blockType, placed with GetPosFXTuto.
    /// Returns 0.1 seconds for rockets and TNT and 0 for any other type. GetBlockBySpecialBlock and
    /// DeleteSpecialBlcoksForSwap call it just before the sweep. Only the vertical branch hides the
    /// block.
    /// </summary>
    public float ShowSpecialMakeBlockFX(HexaObject block, HexaObjectDefine.BlockType blockType)
    {
        int createX = block.hexaObjectAttribute.x;
        int createY = block.hexaObjectAttribute.y;

        float delayTime = 0f;

        if (blockType == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            Transform actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
            SpecialAniControl tempSpecial = actionAFX.GetComponent<SpecialAniControl>();
            tempSpecial.SetImage(blockType, block.hexaObjectAttribute.colorType, createX, createY);
            tempSpecial.SetAnimation("BlockRocketActionV");
            actionAFX.localPosition = ObjectUtils.Instance.GetPosFXTuto(createX, createY);
            actionAFX.localScale = new Vector3(1f, 1f, 1f);

            AudioManager.PlayEffect(SoundCommon.ROCKET_ACTION, false);

            Observable.Timer(TimeSpan.FromSeconds(1.083f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
                }
            });

            delayTime = 0.1f;
        }
        else if (blockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            Transform actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
            SpecialAniControl tempSpecial = actionAFX.GetComponent<SpecialAniControl>();
            tempSpecial.SetImage(blockType, block.hexaObjectAttribute.colorType, createX, createY);
            tempSpecial.SetAnimation("BlockRocketActionH");
            AudioManager.PlayEffect(SoundCommon.ROCKET_ACTION, false);
            actionAFX.localPosition = ObjectUtils.Instance.GetPosFXTuto(createX, createY);
            actionAFX.localScale = new Vector3(1f, 1f, 1f);
            block.SetActive(false);

            Observable.Timer(TimeSpan.FromSeconds(1.083f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
                }
            });

            delayTime = 0.1f;
        }
        else if (blockType == HexaObjectDefine.BlockType.TNT)
        {
            Transform actionAFX = null;
            GamePlay.Instance.boardShaker.Shake(ShakeType.TNT);
            AudioManager.PlayEffect(SoundCommon.TNT_BOMB, false);
            actionAFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockTNT");
            SpecialAniControl tempSpecial = actionAFX.GetComponent<SpecialAniControl>();
            tempSpecial.SetImage(blockType, block.hexaObjectAttribute.colorType, createX, createY);
            tempSpecial.SetAnimation("BlockTNTAction");
            AudioManager.PlayEffect(SoundCommon.ROCKET_ACTION, false);
            actionAFX.localPosition = ObjectUtils.Instance.GetPosFXTuto(createX, createY);
            actionAFX.localScale = new Vector3(1f, 1f, 1f);
            Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(actionAFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(actionAFX);
                }
            });

            delayTime = 0.1f;
        }

        return delayTime;
    }


    /// <summary>
    /// Coroutine that raises BlockBlocker and then walks matchList firing special blocks. An
    /// unlayered removable special not yet in _deleteList goes through GetBlockBySpecialBlock; a
    /// layered special goes through DestroBlockOne. Each is followed by a 0.2-second pause. Plain
    /// blocks in the list are not touched. An empty list starts the drop, and in every case the
    /// combo count goes up by one at the end.
    /// </summary>
    public IEnumerator DestoryBlocks_reByRainBow(List<HexaObject> matchList)
    {
        Boolean isDeleteSpecialBlock = false;
        BlockBlocker.SetActive(true);
        // Null entries are removed from the caller's list itself.
        matchList.RemoveAll(item => item == null);
        for (int i = 0; i < matchList.Count; i++)
        {
            if (matchList[i].hexaObjectAttribute.isSpecialBlock && matchList[i].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None && matchList[i].hexaObjectAttribute.isRemoveAble && _deleteList.Contains(matchList[i]) == false)
            {
                isDeleteSpecialBlock = true;

                GetBlockBySpecialBlock(matchList[i]);

                specialblock = matchList[i];
                yield return new WaitForSeconds(0.2f);
            }
            else if (matchList[i].hexaObjectAttribute.isSpecialBlock && matchList[i].hexaObjectAttribute.obstacleLayerType != HexaObjectDefine.ObstacleLayerType.None && _deleteList.Contains(matchList[i]) == false)
            {
                DestroBlockOne(matchList[i]);
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Checked after nulls are removed, so a list of only nulls counts as empty.
        if (matchList.Count == 0)
        {
            Debug.Log("not !");
            GameGlobalData.isDropStart = true;
        }

        GameManager.Instance.ComboCount++;

    }

    /// <summary>
    /// Makes the same test as IsSplashTile, with a null check on the tile. True in splash mode when
    /// the block's tile is a Splash_Tile or the block is flagged isRemoveSplashTile.
    /// </summary>
    bool isCheckSplashTile(HexaObject block)
    {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH && block != null)
        {
            TileObject tTile = CreateManager.Instance.SelectTileData(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
            if (tTile != null && tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
            {
                return true;
            }
            if (block.isRemoveSplashTile)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes the blocks of a swap match and scores them. Each special match entry fires the block
    /// at its position as that entry's type through DeleteSpecialBlcoksForSwap, and a delayed
    /// creation animation is spawned there. Every matched block is then added to _deleteList and
    /// sent to GotoDelete; specials among them fire and the rest are destroyed. When no special
    /// fired, the drop starts 0.15 seconds later.
    /// </summary>
    public void DestroyBlocks_All_Swap(List<HexaObject> matchList, List<Data_SpecialMatch> specialMatchList, bool isAround)
    {
        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Destroy_Start);

        matchList.RemoveAll(item => item == null);

        int i;
        bool isDeleteSpecialBlock = false;

        if (matchList.Count > 0)
        {
            // Each matched block is worth 20 points, credited at the first block; 4 blocks give
            // 80.
            int matchedScore = matchList.Count * 20;
            ScoreManager.Instance.AddScore(matchedScore, matchList[0], false);
        }

        if (specialMatchList != null && specialMatchList.Count > 0)
        {
            specialMatchList.RemoveAll(item => item == null);
            for (i = 0; i < specialMatchList.Count; i++)
            {
                isDeleteSpecialBlock = true;

                // Runs before the matched blocks are added to _deleteList and sent to GotoDelete.
                DeleteSpecialBlcoksForSwap(specialMatchList[i].posX, specialMatchList[i].posY, specialMatchList[i].specialMatchType, specialMatchList[i].sourceBlocks);

                // The creation animation is parked in specialAniList until CheckSpecialAni plays
                // it out.
                MakeSpecialBlockForDelay(specialMatchList[i]);
            }
        }

        for (i = 0; i < matchList.Count; i++)
        {
			// With isAround, each removed block hits its neighbours in DeleteBlock_LogicEffect.
			if(isAround)
				matchList[i].hexaObjectAttribute.isAround = true;
			
            _deleteList.Add(matchList[i]);
            matchList[i].GotoDelete();

            if (matchList[i].hexaObjectAttribute.isSpecialBlock == true && matchList[i].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None && matchList[i].hexaObjectAttribute.isRemoveAble)
            {
                // isDeleteSpecialBlock is passed as isNotDrop. Once any special has fired in this
                // call, every later special suppresses its own drop trigger. The first special in
                // matchList keeps its drop trigger only when specialMatchList was empty.
                GetBlockBySpecialBlock(matchList[i],isDeleteSpecialBlock);
                isDeleteSpecialBlock = true;
            }
            else
            {
                DestroyBlock(matchList[i]);
            }

        }

        // If a special fired, starting the drop is left to that special's path.
        if (!isDeleteSpecialBlock)
        {
            StartCoroutine(StartSwapDelay());
        }
    }

    /// <summary>
    /// Raises the drop flag 0.15 seconds after a swap that fired no special.
    /// </summary>
    IEnumerator StartSwapDelay()
    {
        yield return new WaitForSeconds(0.15f);
        GameGlobalData.isDropStart = true;
    }

    /// <summary>
    /// Removes a list of blocks and scores them, adding each to _deleteList. Unlayered removable
    /// specials fire, and the others are destroyed. CreateManager then builds any new special
    /// blocks at once. The drop starts immediately unless a special was fired or created, or
    /// isNotDrop is set. The caller's matchList is emptied at the end.
    /// </summary>
    public void DestroyBlocks_All_Drop(List<HexaObject> matchList, List<Data_SpecialMatch> specialMatchList = null, bool isAround = false, bool isNotDrop = false)
    {
        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Destroy_Start);

        matchList.RemoveAll(item => item == null);
        
        int i;
        bool isDeleteSpecialBlock = false;

        if (matchList.Count > 0)
        {
            int matchedScore = matchList.Count * 20;
            ScoreManager.Instance.AddScore(matchedScore, matchList[0], false);
        }

        for (i = 0; i < matchList.Count; i++)
        {
			if(isAround)
				matchList[i].hexaObjectAttribute.isAround = true;
			
            _deleteList.Add(matchList[i]);
            if (matchList[i].hexaObjectAttribute.isSpecialBlock == true && matchList[i].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None && matchList[i].hexaObjectAttribute.isRemoveAble)
            {
                isDeleteSpecialBlock = true;
                GetBlockBySpecialBlock(matchList[i]);
            }
            else
            {
                DestroyBlock(matchList[i]);
            }

        }

        if (specialMatchList != null && specialMatchList.Count > 0)
        {
            specialMatchList.RemoveAll(item => item == null);
            
            for (i = 0; i < specialMatchList.Count; i++)
            {
                isDeleteSpecialBlock = true;

                // No delayed creation animation here: the special block is built directly, unlike
                // in the swap path.
                CreateManager.Instance.MakeSpecialBlock(specialMatchList[i].specialMatchColorType, specialMatchList[i].specialMatchType, specialMatchList[i].sourceBlocks, specialMatchList[i].posX, specialMatchList[i].posY);
            }
        }

        if (!isDeleteSpecialBlock && !isNotDrop)
        {
            GameGlobalData.isDropStart = true;
        }

        // Clear acts on the caller's list; setting the parameter to null only affects this
        // method's local copy of the reference.
        matchList.Clear();
        matchList = null;
    }

    /// <summary>
    /// Coroutine used by the rocket sweeps. It removes nulls, waits destroyDelay, scores the
    /// blocks, then destroys them in order: 0.04 seconds apart for ordinary blocks, with no pause
    /// after a fired special. After 0.1 seconds more it raises the drop flag unless isNotDrop. For
    /// 5 ordinary blocks and a destroyDelay of 0.01, the flag goes up after about 0.01 + 5 × 0.04 +
    /// 0.1 = 0.31 seconds. The caller's list is cleared.
    /// </summary>
    public IEnumerator DestroyBlocks_Coroutine(List<HexaObject> matchList, float delay = 0.2f, float destroyDelay = 0.01f, bool isNotDrop = false)
    {
        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Destroy_Start);

        matchList.RemoveAll(item => item == null);

        yield return new WaitForSeconds(destroyDelay);
        
        if (matchList.Count > 0)
        {
            int matchedScore = matchList.Count * 20;
            ScoreManager.Instance.AddScore(matchedScore, matchList[0], false);
        }

        for (int i = 0; i < matchList.Count; i++)
        {
            _deleteList.Add(matchList[i]);
            if (matchList[i].hexaObjectAttribute.isSpecialBlock == true && matchList[i].hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None && matchList[i].hexaObjectAttribute.isRemoveAble)
            {
                GetBlockBySpecialBlock(matchList[i]);
            }
            else
            {
                DestroyBlock(matchList[i]);

                yield return new WaitForSeconds(0.04f);
            }
        }

        yield return new WaitForSeconds(0.1f);
        if (!isNotDrop)
        {
            GameGlobalData.isDropStart = true;
        }
        matchList.Clear();
        matchList = null;
    }

    IEnumerator StartDropDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameGlobalData.isDropStart = true;
    }

    /// <summary>
    /// Destroys a single block. An unlayered removable special is fired. Any other block is
    /// destroyed, and the drop flag is raised at once. A null block only sets the timeline event.
    /// </summary>
    public void DestroBlockOne(HexaObject block)
    {
        TimelineManager.Instance.SetEventType(TimelineManager.EventType.Destroy_Start);

        if (block != null)
        {
            bool isDeleteSpecialBlock = false;

            if (block.hexaObjectAttribute.isSpecialBlock == true && block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.None && block.hexaObjectAttribute.isRemoveAble)
            {
                isDeleteSpecialBlock = true;
                GetBlockBySpecialBlock(block);
            }
            else
            {
                DestroyBlock(block);
            }

            if (!isDeleteSpecialBlock)
            {
                GameGlobalData.isDropStart = true;
            }
        }
    }


    /// <summary>
    /// Slides a combo image up from y −1000 to 0 in 1 second, then on to 1000 while it fades out
    /// over 0.6 seconds, and hides it. Nothing happens if the object is already active, so a banner
    /// in flight is not restarted.
    /// </summary>
    IEnumerator ComboEffect(GameObject comboObj)
    {
        if (comboObj.activeSelf == false)
        {
            comboObj.SetActive(true);
            comboObj.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            comboObj.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            comboObj.transform.localPosition = new Vector3(0f, -1000f, 0f);
            comboObj.transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutQuart);

            yield return new WaitForSeconds(1f);
            comboObj.transform.DOLocalMoveY(1000f, 0.6f).SetEase(Ease.OutQuart);
            comboObj.GetComponent<Image>().DOFade(0, 0.6f);
            yield return new WaitForSeconds(0.6f);
            comboObj.SetActive(false);
        }
    }

    /// <summary>
    /// Removes one ordinary block. Flagged blocks are skipped, and a block with a Clay or Pack
    /// layer loses one layer instead of being removed. A removable block is marked, counted for
    /// goals and flattened to z 0. Its tile is then updated, and it is reset and despawned with a
    /// crush effect before hitting its neighbours. A non-removable obstacle only changes state
    /// through its own component and is reset without being despawned.
    /// </summary>
    private void DestroyBlock(HexaObject block)
    {
        if (block == null || block.isFlag == true) return;

        if (block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4 ||
         block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5)
        {
            block.SetLayerDelete();
            return;
        }

        if (block.hexaObjectAttribute.isRemoveAble)
        {
            block.GotoDelete();

            GoalManager.Instance.CollectCheck(block.hexaObjectAttribute.blockType, block.hexaObjectAttribute.colorType, block.hexaObjectAttribute.obstacleType, block);

            // Sets local z to 0 and keeps x and y.
            block.gameObject.transform.localPosition = new Vector3(block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);

            CheckTileObject(block);

            block.InitBlock();

            ShowDestroyEffectAndDespawnBlock(block);

            // Neighbour effects come last, after the block has left the pool and the board data.
            DeleteBlock_LogicEffect(block);
        }
        else
        {
            // Each branch calls its obstacle component's state change and resets z to 0. An
            // unremovable block of any other kind only gets InitBlock.
            if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock)
            {
                block.GetComponent<Lego_Block>().SetState(false);
                block.gameObject.transform.localPosition = new Vector3(block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);
            }
            else if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock)
            {
                block.GetComponent<ButtonBlock>().SetState(false);
                block.gameObject.transform.localPosition = new Vector3(block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);
            }
            else if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield)
            {
                block.GetComponent<Cushion_Block>().SetState();
                block.gameObject.transform.localPosition = new Vector3(block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);
            }
            else if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
            {
                block.GetComponent<PierotBlock>().SetState();
                block.gameObject.transform.localPosition = new Vector3(block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);
            }
            else if (block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 ||
                block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 ||
                block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 ||
                block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 ||
                block.hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
            {
                block.GetComponent<Jandi_Block>().SetState();
                block.gameObject.transform.localPosition = new Vector3(block.gameObject.transform.localPosition.x, block.gameObject.transform.localPosition.y, 0f);
            }

            block.InitBlock();
        }
    }

    /// <summary>
    /// Applies a removed block's effect to the tile beneath it. Shield and TeddyBear blocks, and
    /// blocks with isRemoveTile off, leave the tile alone. On any tile other than Tile_Normal,
    /// SetSandTile receives the block's deletColorType and isDeleteColorTile, and a UFO first sets
    /// isDeleteColor. On a normal tile in splash mode, a block flagged isRemoveSplashTile paints
    /// the tile.
    /// </summary>
    private void CheckTileObject(HexaObject block)
    {
        if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield || block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear || !block.isRemoveTile)
            return;

        int posX = block.hexaObjectAttribute.x;
        int posY = block.hexaObjectAttribute.y;

        TileObject tTile = CreateManager.Instance.SelectTileData(posX, posY);

        if(tTile != null)
        {
            if (tTile.tileObjectAttribute.tileType != TileObjectDefine.TileType.Tile_Normal)
            {
                if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
                {
                    tTile.isDeleteColor = true;
                }

                tTile.SetSandTile(block.deletColorType, block.isDeleteColorTile);
            }
            else if (tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal && GameGlobalData.GAME_MODE == GameGlobalData.GAME_SPLASH && block.isRemoveSplashTile == true)
            {
                tTile.ChangeSplashTile();
            }
        }
    }

    /// <summary>
    /// Turns a tile into a splash tile if its Top, Down, Left or Right neighbour is already a
    /// Splash_Tile. The neighbours are checked in that order, stopping at the first hit. The
    /// LeftTop, LeftDown, RightTop and RightDown positions are not checked.
    /// </summary>
    void ArroundCheckSpalshTile(TileObject tile)
    {
        DataPos tempPos = null;
        TileObject tTile = null;

        tempPos = ObjectUtils.Instance.GetPositionType(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, ObjectUtils.PositionType.Top);
        if (tempPos != null)
        {
            tTile = CreateManager.Instance.SelectTileData(tempPos.x,tempPos.y);
            if (tTile != null && tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
            {
                tile.ChangeSplashTile();
                return;
            }
        }

        tempPos = ObjectUtils.Instance.GetPositionType(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, ObjectUtils.PositionType.Down);
        if (tempPos != null)
        {
            tTile = CreateManager.Instance.SelectTileData(tempPos.x, tempPos.y);
            if (tTile != null && tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
            {
                tile.ChangeSplashTile();
                return;
            }
        }

        tempPos = ObjectUtils.Instance.GetPositionType(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, ObjectUtils.PositionType.Left);
        if (tempPos != null)
        {
            tTile = CreateManager.Instance.SelectTileData(tempPos.x, tempPos.y);
            if (tTile != null && tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
            {
                tile.ChangeSplashTile();
                return;
            }
        }

        tempPos = ObjectUtils.Instance.GetPositionType(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y, ObjectUtils.PositionType.Right);
        if (tempPos != null)
        {
            tTile = CreateManager.Instance.SelectTileData(tempPos.x, tempPos.y);
            if (tTile != null && tTile.tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
            {
                tile.ChangeSplashTile();
                return;
            }
        }
    }

    /// <summary>
    /// Clears the state kept across one cascade: flyCount, the delete list and the boomerang
    /// exclusion list. UseColorList and specialAniList are not touched.
    /// </summary>
    public void ResetDeleteList()
    {
        flyCount = 0;

        if (_deleteList != null)
        {
            _deleteList.Clear();
        }

        FlyExceptList.Clear();
    }

    /// <summary>
    /// Fires one special block by type and records it in _deleteList; Normal and null blocks are
    /// ignored. A UFO runs EffectUFO, and a Boomerang picks a target and flies to it. TNT and both
    /// rockets play their firing effect, run their sweep and add one entry to
    /// MatchManager.effectSpecialList, as a boomerang with a target also does. isNotDrop is passed
    /// on to the effect path.
    /// </summary>
    private void GetBlockBySpecialBlock(HexaObject block, bool isNotDrop = false)
    {
        float delayTime = 0;

        if (block == null || block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal) return;

        if (_deleteList.Contains(block) == false)
        {
            _deleteList.Add(block);
        }

        if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
        {
            delayTime = EffectUFO(block);
        }
        else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang)
        {
            // Everything already queued for deletion is added to the exclusion list handed to
            // GetRandomBlockByFly.
            if (_deleteList.Count > 0)
            {
                for (int i = 0; i < _deleteList.Count; i++)
                {
                    if (FlyExceptList.Contains(_deleteList[i]) == false)
                    {
                        FlyExceptList.Add(_deleteList[i]);
                    }
                }
            }

            HexaObject TBlock = null;

            // In the boomerang tutorial, the target is the block at bmData's position. If bmData
            // is null or that cell is empty, GetRandomBlockByFly picks instead.
            if (TutorialManager.Instance.isBoomerang)
            {
                if (TutorialManager.Instance.bmData != null)
                {
                    TBlock = CreateManager.Instance.SelectBlockData(TutorialManager.Instance.bmData.x, TutorialManager.Instance.bmData.y);

                    if (TBlock == null)
                    {
                        TBlock = ObjectUtils.Instance.GetRandomBlockByFly(block, FlyExceptList);
                    }
                }
                else
                {
                    TBlock = ObjectUtils.Instance.GetRandomBlockByFly(block, FlyExceptList);
                }
            }
            else
            {
                TBlock = ObjectUtils.Instance.GetRandomBlockByFly(block, FlyExceptList);
            }

            if (TBlock != null)
            {
                // ShowFlyBlockFX's timers handle the landing. The boomerang itself is removed
                // right after with DeleteImmediately1.
                delayTime = ShowFlyBlockFX(block, TBlock, IsSplashTile(block), isNotDrop);

                if (FlyExceptList.Contains(TBlock) == false)
                {
                    FlyExceptList.Add(TBlock);
                }

                // The target goes into FlyExceptList and _deleteList, so later boomerangs in the
                // same cascade exclude it.
                _deleteList.Add(TBlock);
                MatchManager.Instance.effectSpecialList.Add(1);
                DeleteImmediately1(block);
            }
            else
            {
                // With no target, the boomerang is removed, and the drop starts unless isNotDrop
                // is set.
                DeleteImmediately1(block);
                if (!isNotDrop)
                {
                    GameGlobalData.isDropStart = true;
                }
            }
        }
        else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT)
        {
            delayTime = ShowSpecialMakeBlockFX(block, block.hexaObjectAttribute.blockType);

            GetTriangleBlocks(block, false, isNotDrop);

            MatchManager.Instance.effectSpecialList.Add(1);
        }
        else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            delayTime = ShowSpecialMakeBlockFX(block, block.hexaObjectAttribute.blockType);

            GetHorizontalRocketBlocks(block, isNotDrop);

            MatchManager.Instance.effectSpecialList.Add(1);
        }
        else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            delayTime = ShowSpecialMakeBlockFX(block, block.hexaObjectAttribute.blockType);

            GetVerticalRocketBlocks(block, isNotDrop);

            MatchManager.Instance.effectSpecialList.Add(1);
        }
    }

    /// <summary>
    /// Shows a special block being pulled into a match. A dummy sprite copied from the block rides
    /// on a glow effect that moves from the block's cell to matchTarget's local position in 0.5
    /// seconds. Meanwhile the sprite pulses to 1.15 times matchTarget's scale and back to 1 over
    /// 0.4 seconds. Both objects are despawned after 0.5 seconds. Returns 0 for a null block and
    /// 0.5 otherwise, even when the block is not spawned and nothing is shown.
    /// </summary>
    public float ShowSpecialEffectMatch(HexaObject block, Transform matchTarget)
    {
        float effectTime = 0.5f;

        if (block == null)
        {
            return 0f;
        }

        if (PoolManager.Pools["PoolManager_GameBlock"].IsSpawned(block.transform))
        {
            Transform dummyBlock = PoolManager.Pools["Ingame_Special"].Spawn(GameUtils.Instance.PREFAB_DUMMY_BLOCK);
            Transform glowFX = PoolManager.Pools["Ingame_Special"].Spawn(GameUtils.Instance.PREFAB_BLOCK_SPECIAL_GLOW);
            SpriteRenderer tempSpriteRender = dummyBlock.GetComponent<SpriteRenderer>();
            tempSpriteRender.sprite = block.objImg.sprite;
            dummyBlock.localScale = new Vector3(1f, 1f, 1f);
            dummyBlock.DOScale(matchTarget.localScale * 1.15f, 0.2f).SetEase(Ease.InCirc).OnComplete(() =>
            {
                dummyBlock.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutCirc);
            });

            // SetParent with worldPositionStays false keeps the dummy's local values under the
            // glow. Its local z is then set to −2 relative to the glow.
            dummyBlock.SetParent(glowFX, false);
            dummyBlock.localPosition = new Vector3(0f, 0f, -2f);
            glowFX.localPosition = ObjectUtils.Instance.GetPosFX(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);
            glowFX.DOLocalMove(matchTarget.localPosition, 0.5f).SetEase(Ease.InOutBack);

            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(dummyBlock))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(dummyBlock);
                }

                if (PoolManager.Pools["Ingame_Special"].IsSpawned(glowFX))
                {
                    PoolManager.Pools["Ingame_Special"].Despawn(glowFX);
                }
            });
        }

        return effectTime;
    }

    /// <summary>
    /// Fires the special at (x, y) as specialBlockType, which comes from the swap match rather than
    /// from the block's own type; an empty cell is ignored. Unlike GetBlockBySpecialBlock, it adds
    /// neither the block nor a boomerang target to _deleteList, and it passes sourceBlocks to the
    /// UFO. A rocket block has its own type flipped to the other orientation before the sweep.
    /// </summary>
    private void DeleteSpecialBlcoksForSwap(int x, int y, HexaObjectDefine.BlockType specialBlockType, List<HexaObject> sourceBlocks)
    {
        float delayTime = 0;

        HexaObject tBlock = CreateManager.Instance.SelectBlockData(x, y);

        if (tBlock == null) return;

        if (specialBlockType == HexaObjectDefine.BlockType.UFO)
        {
            delayTime = EffectUFO(tBlock, sourceBlocks);
        }
        else if (specialBlockType == HexaObjectDefine.BlockType.Boomerang)
        {
            HexaObject TBlock = null;

            if (TutorialManager.Instance.isBoomerang)
            {
                if (TutorialManager.Instance.bmData != null)
                {
                    TBlock = CreateManager.Instance.SelectBlockData(TutorialManager.Instance.bmData.x, TutorialManager.Instance.bmData.y);

                    if (TBlock == null)
                    {
                        TBlock = ObjectUtils.Instance.GetRandomBlockByFly(tBlock, FlyExceptList);
                        // In the tutorial, an empty target cell also switches boomerang tutorial
                        // mode off.
                        TutorialManager.Instance.isBoomerang = false;
                    }
                }
                else
                {
                    TBlock = ObjectUtils.Instance.GetRandomBlockByFly(tBlock, FlyExceptList);
                }
            }
            else
            {
                TBlock = ObjectUtils.Instance.GetRandomBlockByFly(tBlock, FlyExceptList);
            }

            if (TBlock != null)
            {
                delayTime = ShowFlyBlockFX(tBlock, TBlock, IsSplashTile(tBlock));

                if (FlyExceptList.Contains(TBlock) == false)
                {
                    FlyExceptList.Add(TBlock);
                }

                DeleteImmediately1(tBlock);

                MatchManager.Instance.effectSpecialList.Add(1);
            }
            else
            {
                DeleteImmediately1(tBlock);
            }
        }
        else if (specialBlockType == HexaObjectDefine.BlockType.TNT)
        {
            delayTime = ShowSpecialMakeBlockFX(tBlock, specialBlockType);

            GetTriangleBlocks(tBlock);

            MatchManager.Instance.effectSpecialList.Add(1);
        }
        else if (specialBlockType == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            if (tBlock.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
            {
                tBlock.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.VerticalRocket;
            }

          delayTime = ShowSpecialMakeBlockFX(tBlock, specialBlockType);

            GetHorizontalRocketBlocks(tBlock);

            MatchManager.Instance.effectSpecialList.Add(1);
        }
        else if (specialBlockType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            if (tBlock.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket)
            {
                tBlock.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
            }

            delayTime = ShowSpecialMakeBlockFX(tBlock, specialBlockType);

            GetVerticalRocketBlocks(tBlock);

            MatchManager.Instance.effectSpecialList.Add(1);
        }
    }

    /// <summary>
    /// Counts the creation of a special block for quests, spawns its creation animation at the
    /// match position in delayed mode, and parks it in specialAniList. Both rocket orientations
    /// share quest_rocket_create. specialMatchType must be Boomerang, either rocket, TNT or UFO,
    /// since createAnimation is only assigned in those branches.
    /// </summary>
    private void MakeSpecialBlockForDelay(Data_SpecialMatch blockInfo)
    {
        Transform createAnimation = null;

        if (blockInfo.specialMatchType == HexaObjectDefine.BlockType.Boomerang)
        {
            GameGlobalData.quest_boomerang_create++;

            createAnimation = PoolManager.Pools["Ingame_Special"].Spawn("FX_Block2x2");
        }
        else if (blockInfo.specialMatchType == HexaObjectDefine.BlockType.VerticalRocket)
        {
            GameGlobalData.quest_rocket_create++;

            createAnimation = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
        }
        else if (blockInfo.specialMatchType == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            GameGlobalData.quest_rocket_create++;

            createAnimation = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
        }
        else if (blockInfo.specialMatchType == HexaObjectDefine.BlockType.TNT)
        {
            GameGlobalData.quest_tnt_create++;

            createAnimation = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockTNT");
        }
        else if (blockInfo.specialMatchType == HexaObjectDefine.BlockType.UFO)
        {
            GameGlobalData.quest_ufo_create++;

            createAnimation = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWild");
        }

        SpecialAniControl tempSpecial = createAnimation.GetComponent<SpecialAniControl>();
        tempSpecial.SetImage(blockInfo.specialMatchType, blockInfo.specialMatchColorType, blockInfo.posX, blockInfo.posY);
        tempSpecial.SetDelayAni();
        createAnimation.localPosition = ObjectUtils.Instance.GetPosFX(blockInfo.posX, blockInfo.posY);
        createAnimation.localScale = new Vector3(1f, 1f, 1f);

        specialAniList.Add(createAnimation);
    }

    /// <summary>
    /// Plays out the parked creation animations: each one whose SpecialAniControl.isFlag is false
    /// gets DownAnimation. If any did, all parked animations are despawned 0.75 seconds later and
    /// true is returned. Otherwise the list is left as it is and false is returned.
    /// </summary>
    public bool CheckSpecialAni()
    {
        if (specialAniList.Count > 0)
        {
            bool isAni = false;

            for (int i = 0; i < specialAniList.Count; i++)
            {
                if (specialAniList[i].GetComponent<SpecialAniControl>().isFlag == false)
                {
                    isAni = true;
                    specialAniList[i].GetComponent<SpecialAniControl>().DownAnimation();
                }
            }

            if (isAni)
            {
                StartCoroutine(deleteSpecialAni());

                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// After 0.75 seconds, despawns every parked creation animation that is still spawned and
    /// empties specialAniList.
    /// </summary>
    IEnumerator deleteSpecialAni()
    {
        yield return new WaitForSeconds(0.75f);

        for (int i = 0; i < specialAniList.Count; i++)
        {
            if (PoolManager.Pools["Ingame_Special"].IsSpawned(specialAniList[i]))
            {
                PoolManager.Pools["Ingame_Special"].Despawn(specialAniList[i]);
            }
        }
        specialAniList.Clear();

        yield return new WaitForSeconds(0.2f);
    }
}
