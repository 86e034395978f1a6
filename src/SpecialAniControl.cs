/*
 * Plays the creation animation for a special block at one board cell, then puts the real block
 * there. SetImage must run first: it stores the cell, block type and colour, picks the matching
 * sprites, and chooses two animator trigger names. SetDelayAni fires the first trigger with a
 * sound. DownAnimation fires the second, plays a type-specific sound and starts ChangeBlock. After
 * 0.3 seconds ChangeBlock shakes the board, clears whatever occupies the cell, spawns the block
 * under the main board or the current sub-level parent, and starts its move controller.
 * SetCombiImage is a separate path that paints the rocket halves for a two-block combination.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpecialAniControl : MonoBehaviour
{
    public SpriteRenderer VerticalRocketImage;
    public SpriteRenderer HorizontalRocketImage;
    public SpriteRenderer BoomeranImage;

    public SpriteRenderer UpRocketImage;
    public SpriteRenderer DownRocketImage;

    public SpriteRenderer TNTImage;

    /// <summary>
    /// Paired by index with DownRocketImageCombi, which must be at least as long, because the loops
    /// are bounded by this array's length.
    /// </summary>
    public SpriteRenderer[] UpRocketImageCombi;
    public SpriteRenderer[] DownRocketImageCombi;

    public Animator animator;

    /// <summary>
    /// The board cell captured by SetImage; ChangeBlock uses it to find, clear and respawn the
    /// block.
    /// </summary>
    int posX = 0;
    int posY = 0;

    HexaObjectDefine.BlockType blockType;
    HexaObjectDefine.ColorType colorType;

    /// <summary>
    /// Trigger names chosen in SetImage; SetImage leaves them unchanged for block types it does not
    /// handle.
    /// </summary>
    string downTriggerStr = string.Empty;
    string delayTriggerStr = string.Empty;

    /// <summary>
    /// Set when the drop animation starts and cleared by SetImage, so it shows whether
    /// DownAnimation has run since the last setup.
    /// </summary>
    public bool isFlag = false;

    /// <summary>
    /// Only Boomerang, VerticalRocket, HorizontalRocket, TNT and UFO change anything beyond the
    /// stored cell, type and colour.
    /// </summary>
    public void SetImage(HexaObjectDefine.BlockType block, HexaObjectDefine.ColorType color, int x, int y)
    {
        posX = x;
        posY = y;
        blockType = block;
        colorType = color;
        isFlag = false;

        if(block == HexaObjectDefine.BlockType.Boomerang)
        {
            if (BoomeranImage != null)
            {
                // Boomerang sprites are indexed by colour directly, while the rocket and TNT
                // branches add 16, 8 or 24. For colour 2 these give 2, 18, 10 or 26.
                BoomeranImage.sprite = Singleton<ImageManager>.Instance.SpecialBlock[((int)color)];
            }

            delayTriggerStr = "Block2x2Creation1";
            downTriggerStr = "Block2x2Creation2";
        }
        else if(block == HexaObjectDefine.BlockType.VerticalRocket)
        {
            delayTriggerStr = "BlockRocketCreation_1";
            downTriggerStr = "BlockRocketCreationH_2";
            VerticalRocketImage.sprite = Singleton<ImageManager>.Instance.SpecialBlock[16 + (int)color];
            // The rocket half arrays are indexed by colour minus one, so colour 1 maps to element
            // 0 and the colour must be at least 1.
            UpRocketImage.sprite = Singleton<ImageManager>.Instance.rocketUpImage[(int)color - 1];
            DownRocketImage.sprite = Singleton<ImageManager>.Instance.rocketDownImage[(int)color - 1];
        }
        else if(block == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            delayTriggerStr = "BlockRocketCreation_1";
            downTriggerStr = "BlockRocketCreationV_2";
            HorizontalRocketImage.sprite = Singleton<ImageManager>.Instance.SpecialBlock[8 + (int)color];
            UpRocketImage.sprite = Singleton<ImageManager>.Instance.rocketUpImage[(int)color - 1];
            DownRocketImage.sprite = Singleton<ImageManager>.Instance.rocketDownImage[(int)color - 1];
        }
        else if(block == HexaObjectDefine.BlockType.TNT)
        {
            delayTriggerStr = "BlockTNTCreation1";
            downTriggerStr = "BlockTNTCreation2";
            if (TNTImage != null)
            {
                TNTImage.sprite = Singleton<ImageManager>.Instance.SpecialBlock[24 + (int)color];
            }
        }
        else if(block == HexaObjectDefine.BlockType.UFO)
        {
            delayTriggerStr = "BlockWildCreation1";
            downTriggerStr = "BlockWildCreation1_1";
            // The colour is cleared for UFO, so ChangeBlock spawns it with no colour.
            colorType = HexaObjectDefine.ColorType.None;
        }
    }
    
    /// <summary>
    /// With idx 0, only the combination rocket halves are recoloured; idx 1 also sets the single
    /// vertical and horizontal rocket sprites; any other idx changes nothing. block1 supplies the
    /// upper halves and the vertical sprite, and block2 the lower halves and the horizontal sprite.
    /// </summary>
    public void SetCombiImage(HexaObject block1, HexaObject block2, int idx)
    {
        if(idx == 0)
        {
            for(int i = 0; i<UpRocketImageCombi.Length; i++)
            {
                UpRocketImageCombi[i].sprite = Singleton<ImageManager>.Instance.rocketUpImage[(int)block1.hexaObjectAttribute.colorType - 1];
                DownRocketImageCombi[i].sprite = Singleton<ImageManager>.Instance.rocketDownImage[(int)block2.hexaObjectAttribute.colorType - 1];
            }
        }
        else if(idx == 1)
        {
            for (int i = 0; i < UpRocketImageCombi.Length; i++)
            {
                UpRocketImageCombi[i].sprite = Singleton<ImageManager>.Instance.rocketUpImage[(int)block1.hexaObjectAttribute.colorType - 1];
                DownRocketImageCombi[i].sprite = Singleton<ImageManager>.Instance.rocketDownImage[(int)block2.hexaObjectAttribute.colorType - 1];
            }

            VerticalRocketImage.sprite = Singleton<ImageManager>.Instance.SpecialBlock[16 + (int)block1.hexaObjectAttribute.colorType];
            HorizontalRocketImage.sprite = Singleton<ImageManager>.Instance.SpecialBlock[8 + (int)block2.hexaObjectAttribute.colorType];
        }
    }

    /// <summary>
    /// Does nothing when no animator is assigned.
    /// </summary>
    public void SetAnimation(string triggerStr)
    {
        if(animator != null)
        {
            animator.SetTrigger(triggerStr);
        }
    }

    /// <summary>
    /// The sound and the trigger are both skipped when no animator is assigned.
    /// </summary>
    public void SetDelayAni()
    {
        if (animator != null)
        {
            AudioManager.PlayEffect(SoundCommon.SPECIAL_CREATION);
            animator.SetTrigger(delayTriggerStr);
        }
    }

    public void DownAnimation()
    {
        if (animator != null)
        {
            // isFlag and the coroutine both depend on the animator; without one, the cell is never
            // replaced.
            isFlag = true;
            animator.SetTrigger(downTriggerStr);

            if (blockType == HexaObjectDefine.BlockType.Boomerang)
            {
                AudioManager.PlayEffect(SoundCommon.FLY_CREATIVE);
            }
            else if(blockType == HexaObjectDefine.BlockType.VerticalRocket)
            {
                // Both rocket directions share one sound; types not listed play none.
                AudioManager.PlayEffect(SoundCommon.ROCKET_CREATIVE);
            }
            else if(blockType == HexaObjectDefine.BlockType.HorizontalRocket)
            {
                AudioManager.PlayEffect(SoundCommon.ROCKET_CREATIVE);
            }
            else if(blockType == HexaObjectDefine.BlockType.TNT)
            {
                AudioManager.PlayEffect(SoundCommon.TNT_ACTION);
            }
            else if(blockType == HexaObjectDefine.BlockType.UFO)
            {
                AudioManager.PlayEffect(SoundCommon.WILD_CREATION);
            }

            // The coroutine runs on this component, so it needs this object to be active.
            StartCoroutine(ChangeBlock());
        }
    }

    IEnumerator ChangeBlock()
    {
        yield return new WaitForSeconds(0.3f);

        var block = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);
        // The cell is marked as changed before anything in it is destroyed or spawned.
        Singleton<MatchManager>.Instance.AddChangedPosition(posX, posY);

        Transform newSpawnedTrans = null;

        Singleton<GamePlay>.Instance.boardShaker.Shake(ShakeType.TURTLE);

        if (block != null)
        {
            // Any occupant other than a BringDown_1 obstacle goes through DestroBlockOne and is
            // replaced by the new block.
            if (block.hexaObjectAttribute.obstacleType != HexaObjectDefine.ObstacleType.BringDown_1)
            {
                Singleton<DestroyManager>.Instance.DestroBlockOne(block);

                if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                {
                    // New blocks go under CreateManager.Blocks on the main board, or under the
                    // transform of the current sub-level; e.g. a showedSubLevelCount of 2 uses
                    // SubBlocks[1].
                    newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<CreateManager>.Instance.Blocks);
                }
                else
                {
                    newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount - 1].transform);
                }
            }
            else
            {
                // A BringDown_1 occupant is removed at once. The new block is then spawned, looked
                // up and passed to DestroBlockOne, and a new BringDown_1 obstacle is spawned in
                // the cell.
                Singleton<DestroyManager>.Instance.DeleteImmediatelyOnly(block);

                if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                {
                    newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<CreateManager>.Instance.Blocks);
                }
                else
                {
                    newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount - 1].transform);
                }

                block = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);
                Singleton<DestroyManager>.Instance.DestroBlockOne(block);


                if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                {
                    newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, HexaObjectDefine.ColorType.None, HexaObjectDefine.BlockType.None, HexaObjectDefine.ObstacleType.BringDown_1, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<CreateManager>.Instance.Blocks);
                }
                else
                {
                    newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, HexaObjectDefine.ColorType.None, HexaObjectDefine.BlockType.None, HexaObjectDefine.ObstacleType.BringDown_1, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount - 1].transform);
                }

                block = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);
                // The obstacle found after that spawn is explicitly switched on.
                block.gameObject.SetActive(true);
            }
        }
        else
        {
            // An empty cell only receives the new block. This is also the only branch that waits a
            // further 0.2 seconds, hides this animation object and sets the global drop flag.
            if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
            {
                newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<CreateManager>.Instance.Blocks);
            }
            else
            {
                newSpawnedTrans = Singleton<CreateManager>.Instance.SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount - 1].transform);
            }

            block = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);

            yield return new WaitForSeconds(0.2f);
            gameObject.SetActive(false);
            GameGlobalData.isDropStart = true;
        }
        
        // The block spawned last starts moving here: the new block, or in the BringDown_1 case the
        // new obstacle.
        if(newSpawnedTrans != null)
        {
            newSpawnedTrans.GetComponent<HexaObjectMoveController>().InitMoving();
        }
    }
}
