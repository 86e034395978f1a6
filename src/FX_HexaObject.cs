/*
 * Drives one board block's visuals and obstacle-layer state. It builds the Clay or Pack overlay
 * from the block's attribute, strips one layer step per hit, and switches between idle, ready,
 * drop and hint displays. Awake caches the attribute component, then Start and InitBlock read
 * obstacleLayerType to pick an ImageManager sprite and a depth. SetLayerDelete lowers
 * obstacleLayerType one step, reporting the cell to MatchManager and points to ScoreManager. State
 * shared between calls lives in the attribute component and the isFlag and isDeleting fields,
 * which UniRx timers clear once the pooled effects they spawn are despawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UniRx;
using UnityEngine;

public class HexaObject : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake from the same GameObject. Every method below reads the grid position (x, y),
    /// the obstacle layer type and the movement permissions from here.
    /// </summary>
    public HexaObjectAttribute hexaObjectAttribute;                       //ë²¨ë¡ê·¸ íì¼ì ì¼ë¡ë°ì ë¶ë¦¬ìí¬ì ìê° ì¢ íì ìì´ ê³í ì¤.
    /// <summary>
    /// Made visible in Awake only when the test-logic setting is on; SetDebugText writes to it
    /// whenever it is assigned.
    /// </summary>
    public EasyFontTextMesh debugLabel;
    public HexaObjectMoveController hexaObjectMoveController;
    public NormalBlockSelector normalBlockSelector;
    public SpecialBlockSelector specialBlockSelector;
    /// <summary>
    /// The idle visual of the block. It is hidden while BlockFXObject plays the ready or drop
    /// animation, and shown again by InitBlock, SetDrop(false) and Start.
    /// </summary>
    public GameObject IdleObj;
    /// <summary>
    /// Optional animated copy of the block. Every use checks it for null first, so prefabs without
    /// it skip the animations but can still have IdleObj hidden.
    /// </summary>
    public GameObject BlockFXObject;
    /// <summary>
    /// Holds the Clay or Pack overlay sprite (LayerImg). It is placed at local z -3 whenever a
    /// layer is shown, and hidden when no such layer is set.
    /// </summary>
    public GameObject LayerObject;            //íê°ëíë ê²½ì°, ì¶ê°ì ì¼ë¡ ë¬¸ì ê° ë  ì ìì
    public SpriteRenderer objImg;
    public SpriteRenderer LayerImg;
    
    [NonSerialized] public bool isDeleteColorTile;
    /// <summary>
    /// Short-lived lock for Pack layers. While it is true, SetLayerDelete ignores Pack hits;
    /// StopDeleteLayer and the Pack branches set it, and 0.5 s timers clear it. Clay branches do
    /// not read it.
    /// </summary>
    [NonSerialized] public bool isFlag;
    [NonSerialized] public bool isRemoveSplashTile;
    /// <summary>
    /// Set by GotoDelete. It is cleared by Start, InitBlock, the Clay_1 branch directly, and the
    /// timers in the other layer branches once their effect has run.
    /// </summary>
    [NonSerialized] public bool isDeleting;               //ì´ì¤ì ê±°ì¹ëë°, ê·¸ ì¤ì ë¤ì ì´ì¤ì ê±°ì¤ì§ ë§ê² íê¸° ìí´ì ì¶ê°ëã 
    /// <summary>
    /// Start resets this to None, while InitBlock copies the block's current colour into it, so its
    /// value depends on which of the two ran last.
    /// </summary>
    public HexaObjectDefine.ColorType deletColorType = HexaObjectDefine.ColorType.None;
    [NonSerialized] public bool isRemoveTile = true;
    /// <summary>
    /// Runs after Awake, so hexaObjectAttribute is already cached here. It repeats InitBlock's
    /// layer setup for a freshly placed block, but leaves the block's z alone unless the layer is
    /// Jandi.
    /// </summary>
    void Start()
    {
        isDeleting = false;
        IdleObj.SetActive(true);
        if(BlockFXObject != null)
        {
            BlockFXObject.SetActive(false);
        }
        // Looks up the tile under this block by grid coordinates; a cell with no tile returns null
        // and the reset is skipped.
        var t_tile = Singleton<CreateManager>.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
        if(t_tile != null)
        {
            t_tile.InittDeleteTile();
        }
        //íê°ì¶ê°
        if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1)
        {
            // Clay_n shows tickImage[n-1], so Clay_1 uses index 0 and Clay_4 uses index 3. The
            // ImageManager arrays must therefore hold at least four tick sprites and five pack
            // sprites.
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                // z -3 in the block's local space puts the overlay in front of the block sprite at
                // local z 0.
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[0];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[1];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[2];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[3];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1)
        {
            // Pack_n follows the same pattern with packImage[n-1], from Pack_1 at index 0 to
            // Pack_5 at index 4.
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[0];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[1];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[2];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[3];
            }
        }
        else if(hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5)
        {
            if(LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if(LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[4];
            }
        }
        else
        {
            // Any other layer type, including None and the Jandi types, gets no overlay.
            if(LayerObject != null)
            {
                LayerObject.SetActive(false);
            }
        }
        
        // These flags are reset on every spawn, because pooled blocks keep field values from their
        // previous use.
        deletColorType = HexaObjectDefine.ColorType.None;
        isDeleteColorTile = false;
        isRemoveTile = true;
        isRemoveSplashTile = false;

        // Jandi layers set the block's own z from its row: row 7 gives z = -0.7 and row 2 gives z
        // = -0.2. Blocks in higher rows therefore end up at lower z than blocks beneath them.
        if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5 )
        {
            if (gameObject != null)
            {
                // Only z changes; x and y keep the position already assigned by whatever placed
                // the block.
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -(hexaObjectAttribute.y / 10f));
            }

        }
    }

    /// <summary>
    /// Puts the block into its "BlockReady" animation. The isEffect parameter is accepted but never
    /// read.
    /// </summary>
    public void StartWildAni(bool isEffect = true)
    {
        // Shield obstacles keep their idle look and skip the animation entirely.
        if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield) return;
        // IdleObj is hidden even when BlockFXObject is missing, so such a block shows nothing
        // until InitBlock or SetDrop(false) restores it.
        IdleObj.SetActive(false);
        if (BlockFXObject != null)
        {
            BlockFXObject.SetActive(true);
            // Assumes BlockFXObject carries an Animator; GetComponent returns null otherwise and
            // SetTrigger would throw.
            BlockFXObject.GetComponent<Animator>().SetTrigger("BlockReady");
        }
    }

    /// <summary>
    /// Blocks Pack layer hits for 0.5 s by holding isFlag; a second call inside the window starts
    /// another timer, and whichever timer fires first clears the flag.
    /// </summary>
    public void StopDeleteLayer()
    {
        isFlag = true;
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
        {
            isFlag = false;
        });
    }

    /// <summary>
    /// Marks the block as being removed. Other code can read isDeleting to avoid starting a second
    /// removal on the same block.
    /// </summary>
    public void GotoDelete()
    {
        isDeleting = true;
    }

    // ì¼ë°ë¸ë¡ì¼ë¡ ì´ê¸°í ìí¤ê¸°
    public void InitBlock()
    {
        // Returns the block to its plain idle state. The Clay timers call this 0.767 s after a
        // hit, so the overlay is rebuilt from the already lowered obstacleLayerType.
        IdleObj.SetActive(true);
        isDeleting = false;
        isRemoveSplashTile = false;
        if(BlockFXObject != null)
        {
            BlockFXObject.SetActive(false);
        }
        var t_tile = Singleton<CreateManager>.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
        if(t_tile != null)
        {
            t_tile.InittDeleteTile();
        }
        // Unlike Start, this records the block's current colour instead of None.
        deletColorType = hexaObjectAttribute.colorType;
        isDeleteColorTile = false;
        // The z is reset to 0 first, so a block that was moved forward (for example by
        // SetTutorialBlock) drops back. The Jandi check below then overrides it with the row-based
        // depth.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
            gameObject.transform.localPosition.y, 0f);

        // Same Clay_n to tickImage[n-1] mapping as in Start; after a Clay hit, this redraws the
        // lowered layer's sprite.
        if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1)
        {
            //íê°ì¶ê°
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[0];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[1];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[2];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[3];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[0];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[1];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[2];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }

            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[3];
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5)
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(true);
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);
            }
            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[4];
            }
        }
        else
        {
            if (LayerObject != null)
            {
                LayerObject.SetActive(false);
                // The overlay is hidden, but its local z is still normalised to -3 so that a later
                // activation starts from the same depth.
                LayerObject.transform.localPosition = new Vector3(0, 0, -3);

            }
        }

        // Recomputes the Jandi depth, for example -0.6 for row 6, after the z reset above.
        if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4
            || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
        {
            if (gameObject != null)
            {
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -(hexaObjectAttribute.y / 10f));
            }

        }
        
    }

    // ì¥ì ë¬¼, 3ë²ì© ê¹¨ëê±° ì¤ì ëª¨ì ê³³ì
    public void SetLayerDelete()
    {
        // Removes one step of the block's Clay or Pack layer. Clay_n becomes Clay_(n-1) and Clay_1
        // becomes None; Pack_n becomes Pack_(n-1) and Pack_1 becomes None. Other layer types fall
        // through every branch unchanged.
        if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1)
        {
            if (gameObject != null)
            {
                // Brings the block back to z 0 so the rope effect is not covered by a Jandi depth
                // offset.
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
            }
        
            // Registering the cell with MatchManager lets it re-check this position now that the
            // layer, and with it the block's drop and swap rules, has changed.
            Singleton<MatchManager>.Instance.AddChangedPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);
            // Last Clay step: the layer is cleared and the block becomes free to drop and swap. It
            // is also made shufflable, but only if it is a Normal block.
            hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.None;
        
            hexaObjectAttribute.isDropAble = true;
            hexaObjectAttribute.isSwapAble = true;
            if (hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
                hexaObjectAttribute.isShuffleAble = true;
            isDeleting = false;
            // Counted only when the final Clay step is removed, so a Clay_3 block adds 1 after
            // three hits, not 3.
            GameGlobalData.quest_tick_remove++;
            Transform spawn = null;
            spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Rope");
            // Both sprites are blanked on the pooled effect, since a previous spawn may have left
            // the Rope sprite set by the Clay_2 to Clay_4 branches.
            spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = null;
            spawn.Find("Rope").GetComponent<SpriteRenderer>().sprite = null;
            spawn.GetComponent<Animator>().SetTrigger("Rope1");
            // The last argument, 0.035, is passed as an offset to GetPosFX for the effect
            // position.
            spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0.035f);
            spawn.localScale = new Vector3(1, 1, 1);
            AudioManager.PlayEffect(SoundCommon.DESTROY_TICK);
            // Each Clay step scores 100, so fully clearing a Clay_4 block takes four hits and
            // scores 400.
            Singleton<ScoreManager>.Instance.AddScore(100, this);
            
            
            if (LayerObject != null)
            {
                LayerObject.SetActive(false);
            }
            if (LayerImg != null)
            {
                LayerImg.sprite = null;
            }
        
            // 0.767 s after the hit, InitBlock redraws the block and the rope effect goes back to
            // the pool. The IsSpawned check prevents despawning an instance that something else
            // has already returned.
            Observable.Timer(TimeSpan.FromSeconds(0.7670f)).Subscribe(_ =>
            {
                InitBlock();
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
                }
            });

        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2)
        {
            if (gameObject != null)
            {
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
            }
            
            // Intermediate Clay steps score first and then lower the layer one level. Here the
            // block keeps its Clay restrictions, since the drop and swap flags are not changed.
            Singleton<ScoreManager>.Instance.AddScore(100, this);
            Singleton<MatchManager>.Instance.AddChangedPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);

            // Clay_2 becomes Clay_1, and the overlay and rope effect switch to tickImage[0] to
            // match the new level.
            hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Clay_1;
            
            Transform spawn = null;
            spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Rope");
            spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = null;
            // The rope effect shows the sprite of the layer that remains, so Clay_2 shows
            // tickImage[0], Clay_3 tickImage[1] and Clay_4 tickImage[2].
            spawn.Find("Rope").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.tickImage[0];
            spawn.GetComponent<Animator>().SetTrigger("Rope2");
            spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0.035f);
            spawn.localScale = new Vector3(1, 1, 1);            
            AudioManager.PlayEffect(SoundCommon.DESTROY_TICK);
            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[0];
            }
          
            Observable.Timer(TimeSpan.FromSeconds(0.7670f)).Subscribe(_ =>
            {
                // In the intermediate Clay branches isDeleting stays set until the timer fires;
                // the Clay_1 branch clears it at once.
                isDeleting = false;
                InitBlock();
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
                }
            });
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3)
        {
            if (gameObject != null)
            {
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
            }
            
            Singleton<ScoreManager>.Instance.AddScore(100, this);
            Singleton<MatchManager>.Instance.AddChangedPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);
            // Clay_3 becomes Clay_2, triggering "Rope3" with tickImage[1]. The timings match the
            // Clay_2 branch.
            hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Clay_2;
            Transform spawn = null;
            spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Rope");
            spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = null;
            spawn.Find("Rope").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.tickImage[1];
            spawn.GetComponent<Animator>().SetTrigger("Rope3");
            spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0.035f);
            spawn.localScale = new Vector3(1, 1, 1);            
            AudioManager.PlayEffect(SoundCommon.DESTROY_TICK);
            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[1];
            }
            
            Observable.Timer(TimeSpan.FromSeconds(0.7670f)).Subscribe(_ =>
            {
                isDeleting = false;
                InitBlock();
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
                }
            });
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4)
        {
            if (gameObject != null)
            {
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
            }
           
            Singleton<ScoreManager>.Instance.AddScore(100, this);
            Singleton<MatchManager>.Instance.AddChangedPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);
            // Clay_4 becomes Clay_3, triggering "Rope4" with tickImage[2].
            hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Clay_3;
            Transform spawn = null;
            spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Rope");
            spawn.Find("Block").GetComponent<SpriteRenderer>().sprite = null;
            spawn.Find("Rope").GetComponent<SpriteRenderer>().sprite = Singleton<ImageManager>.Instance.tickImage[2];
            spawn.GetComponent<Animator>().SetTrigger("Rope4");
            spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0.035f);
            spawn.localScale = new Vector3(1, 1, 1);            
            AudioManager.PlayEffect(SoundCommon.DESTROY_TICK);
            if (LayerImg != null)
            {
                LayerImg.sprite = Singleton<ImageManager>.Instance.tickImage[2];
            }
            
            Observable.Timer(TimeSpan.FromSeconds(0.7670f)).Subscribe(_ =>
            {
                isDeleting = false;
                InitBlock();
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
                }
            });
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1)
        {
            // Each Pack branch is gated by isFlag, so a second hit within 0.5 s of the first, or
            // of a StopDeleteLayer call, removes nothing.
            if(!isFlag)
            {
                AudioManager.PlayEffect(SoundCommon.SLIME_DELETE);
                // Set before any other work, so hits arriving during this call's effects are
                // ignored until the 0.5 s timer below clears it.
                isFlag = true;
                
                //ì°©ì§íë ìên. ì ì¤ìì±
                hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.None;
                
                if(LayerObject != null)
                {
                    LayerObject.SetActive(false);
                }
                if(LayerImg != null)
                {
                    LayerImg.sprite = null;
                }
                    
                // Counted once, when the last Pack step is removed.
                GameGlobalData.quest_pack_remove++;
                
                // Under the last Pack step, the obstacle type decides what happens next. Wood,
                // button and jack-in-the-box blocks stay fixed, and their own component's isFlag
                // is held for 0.5 s. Shield becomes movable but not removable, and TeddyBear is
                // deleted outright.
                if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock)
                {
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isSwapAble = false;
                    // Throws if the object has no Lego_Block component; the same holds for the
                    // ButtonBlock, Cushion_Block and PierotBlock lookups below.
                    GetComponent<Lego_Block>().isFlag = true;
                }
                else if(hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock)
                {
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isSwapAble = false;
                    GetComponent<ButtonBlock>().isFlag = true;
                }
                else if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.Shield)
                {
                    hexaObjectAttribute.isDropAble = true;
                    hexaObjectAttribute.isSwapAble = true;
                    hexaObjectAttribute.isRemoveAble = false;
                    // Once the pack is gone, the Cushion_Block component is asked to switch to its
                    // cushion form.
                    GetComponent<Cushion_Block>().SetCushion();
                }
                else if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
                {
                    hexaObjectAttribute.isDropAble = false;
                    hexaObjectAttribute.isSwapAble = false;
                    GetComponent<PierotBlock>().isFlag = true;
                }
                else if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.TeddyBear)
                {
                    // The bear effect is placed with GetPosCollectFX rather than GetPosFX, so it
                    // can sit at a different offset from the slime effect.
                    var bearSpawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Slimebear01");
                    bearSpawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosCollectFX(hexaObjectAttribute.x, hexaObjectAttribute.y);

                    // DeleteImmediately is called on this block, but the code after it still runs
                    // and reads hexaObjectAttribute for the slime effect and the score.
                    Singleton<DestroyManager>.Instance.DeleteImmediately(this);
                    GameGlobalData.quest_bear_remove++;

                    Observable.Timer(TimeSpan.FromSeconds(0.75f)).Subscribe(_ =>
                    {
                        if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(bearSpawn))
                        {
                            PoolManager.Pools["PoolManager_CollectEffect"].Despawn(bearSpawn);
                        }
                    });
                    
                    // Together with the 200 added below, a TeddyBear under Pack_1 scores 500 on
                    // this hit.
                    Singleton<ScoreManager>.Instance.AddScore(300, this);
                }
                else
                {
                    // Plain blocks become fully free again. For Normal blocks isFlag is also
                    // cleared at once, so only non-Normal blocks keep the lock until the timer
                    // fires.
                    hexaObjectAttribute.isDropAble = true;
                    hexaObjectAttribute.isSwapAble = true;
                    hexaObjectAttribute.isRemoveAble = true;
                    
                    if (hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
                    {
                        hexaObjectAttribute.isShuffleAble = true;    
                        isFlag = false;
                    }

                }

                // Reported after the attribute flags are updated, so MatchManager sees the block's
                // new drop and swap state.
                Singleton<MatchManager>.Instance.AddChangedPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);

                
                // Every Pack step scores 200, so a Pack_5 block yields 1000 over five separate
                // hits.
                Singleton<ScoreManager>.Instance.AddScore(200, this);

                Transform spawn = null;
                // Pack effects come from the "Ingame_Special" pool, while Clay and bear effects
                // come from "PoolManager_CollectEffect"; each Despawn must target the pool its
                // Spawn used.
                spawn = PoolManager.Pools["Ingame_Special"].Spawn("FX_Slime");
                spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0);
                spawn.localScale = new Vector3(1, 1, 1);
                spawn.GetComponent<Animator>().SetTrigger("Slime1");
                
                // After 0.5 s the obstacle components' flags and this block's isFlag and
                // isDeleting are released. The obstacle type is read again here, so a type change
                // during the wait changes which flags are cleared.
                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    
                    if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.WoodBlock)
                    {
                        GetComponent<Lego_Block>().isFlag = false;
                    }
                    
                    if (hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
                    {
                        GetComponent<PierotBlock>().isFlag = false;
                    }
                    if(hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.ButtonBlock)
                    {
                        GetComponent<ButtonBlock>().isFlag = false;
                    }
                
                    isFlag = false;
                    isDeleting = false;
                
                    // Resets z to 0 even for blocks that had a Jandi depth; nothing in this branch
                    // restores it.
                    gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
                });
                // The slime effect is despawned at 0.667 s, after the flags have already been
                // released at 0.5 s.
                Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
                {
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(spawn))
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(spawn);
                    }
                });
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2)
        {
            if(!isFlag)
            {
                AudioManager.PlayEffect(SoundCommon.SLIME_DELETE);
                // Pack_2 to Pack_5 only step the layer down; the movement flags stay as they were,
                // because the block is still covered.
                isFlag = true;
                
                Singleton<ScoreManager>.Instance.AddScore(200, this);
            
                //ì°©ì§íë ìên. ì ì¤ìì±
                hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Pack_1;
                // The overlay shows packImage[0], the Pack_1 sprite, before the hit animation
                // plays.
                if(LayerImg != null)
                {
                    LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[0];
                }
                
                Transform spawn = null;
                spawn = PoolManager.Pools["Ingame_Special"].Spawn("FX_Slime");
                
                spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0);
                spawn.localScale = new Vector3(1, 1, 1);
                spawn.GetComponent<Animator>().SetTrigger("Slime2");

                // The overlay is hidden while the "Slime2" effect plays and turned back on at
                // 0.667 s, so the effect and the overlay are never shown together.
                if (LayerObject != null)
                {
                    LayerObject.SetActive(false);
                }

                // At 0.5 s the isFlag lock ends, so the next Pack hit can land before the overlay
                // is shown again at 0.667 s.
                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    isFlag = false;
                    isDeleting = false;
                    gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
                });
                Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
                {
                    if (LayerObject != null)
                    {
                        LayerObject.SetActive(true);
                    }
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(spawn))
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(spawn);
                    }
                });
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3)
        {
            // Pack_3 becomes Pack_2 with packImage[1] and "Slime3"; the scoring and timing are the
            // same as in the Pack_2 branch.
            if(!isFlag)
            {
                AudioManager.PlayEffect(SoundCommon.SLIME_DELETE);
                isFlag = true;
                Singleton<ScoreManager>.Instance.AddScore(200, this);
            
                //ì°©ì§íë ìên. ì ì¤ìì±
                hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Pack_2;
                if(LayerImg != null)
                {
                    LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[1];
                }
                Transform spawn = null;
                spawn = PoolManager.Pools["Ingame_Special"].Spawn("FX_Slime");
                
                spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0);
                spawn.localScale = new Vector3(1, 1, 1);
                spawn.GetComponent<Animator>().SetTrigger("Slime3");
             
                if (LayerObject != null)
                {
                    LayerObject.SetActive(false);
                }

                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    isFlag = false;
                    isDeleting = false;
                    gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
                });
                Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
                {
                    if (LayerObject != null)
                    {
                        LayerObject.SetActive(true);
                    }
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(spawn))
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(spawn);
                    }
                });
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4)
        {
            // Pack_4 becomes Pack_3 with packImage[2] and "Slime4".
            if(!isFlag)
            {
                AudioManager.PlayEffect(SoundCommon.SLIME_DELETE);
                isFlag = true;
                
                Singleton<ScoreManager>.Instance.AddScore(200, this);
                //ì°©ì§íë ìên. ì ì¤ìì±
                hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Pack_3;
                if(LayerImg != null)
                {
                    LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[2];
                }
                Transform spawn = null;
                spawn = PoolManager.Pools["Ingame_Special"].Spawn("FX_Slime");
                spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0);
                spawn.localScale = new Vector3(1, 1, 1);
                spawn.GetComponent<Animator>().SetTrigger("Slime4");
                if (LayerObject != null)
                {
                    LayerObject.SetActive(false);
                }
                
                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    isFlag = false;
                    isDeleting = false;
                    gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
                });
                Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
                {
                    if (LayerObject != null)
                    {
                        LayerObject.SetActive(true);
                    }
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(spawn))
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(spawn);
                    }
                });
            }
        }
        else if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5)
        {
            // Pack_5 becomes Pack_4 with packImage[3] and "Slime5". Here the score is added after
            // the sprite change rather than before, which does not change the total.
            if(!isFlag)
            {
                AudioManager.PlayEffect(SoundCommon.SLIME_DELETE);
                isFlag = true;
                //ì°©ì§íë ìên. ì ì¤ìì±
                hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.Pack_4;
                if(LayerImg != null)
                {
                    LayerImg.sprite = Singleton<ImageManager>.Instance.packImage[3];
                }
                Singleton<ScoreManager>.Instance.AddScore(200, this);
                Transform spawn = null;
                spawn = PoolManager.Pools["Ingame_Special"].Spawn("FX_Slime");
                
                spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y, 0);
                spawn.localScale = new Vector3(1, 1, 1);
                spawn.GetComponent<Animator>().SetTrigger("Slime5");
                if (LayerObject != null)
                {
                    LayerObject.SetActive(false);
                }
                
                Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    isFlag = false;
                    isDeleting = false;
                    gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
                });
                Observable.Timer(TimeSpan.FromSeconds(0.667f)).Subscribe(_ =>
                {
                    if (LayerObject != null)
                    {
                        LayerObject.SetActive(true);
                    }
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(spawn))
                    {
                        PoolManager.Pools["Ingame_Special"].Despawn(spawn);
                    }
                });
            }
        }
    }

    // íë¤ì¤ ëë¤íê²ì ìê¹ì ì£¼ê¸° ìí¨ ì¡ì ì ìê¹ (ì¼ë°ì¬ì© ìê´ìì)
    public void ShowHintMotion()
    {
        // Turns on the hint graphic of the tile under this block, passing the four side flags
        // computed by HintArroundCheck.
        var t_tile = Singleton<CreateManager>.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
        if (t_tile != null)
        {
            t_tile.HintObjectSetActive(true, HintArroundCheck());
        }
    }

    /// <summary>
    /// Returns four flags in the order Top, Right, Down, Left. A side stays true unless a neighbour
    /// there is part of the current hint: it is in hintAbleList, or it is the move or target block
    /// but not of the hint colour.
    /// </summary>
    private bool[] HintArroundCheck()
    {
        // Top, Right, Down, Left

        bool[] resultCheck = new[] {true, true, true, true};
        // GetPositionType returns null for a side that has no cell, for example at the board edge;
        // that side then stays true.
        DataPos t_checkPos = Singleton<ObjectUtils>.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
        HexaObject t_block = null;
        if (t_checkPos != null)
        {
            t_block = Singleton<CreateManager>.Instance.SelectBlockData(t_checkPos.x, t_checkPos.y);
        
            if (t_block != null)
            {
                // Example: if the Right neighbour is in hintAbleList, resultCheck[1] becomes
                // false, giving {true, false, true, true}. A move block of the hint colour does
                // not clear its side.
                if ( Singleton<HintManager>.Instance.nowHintList.hintAbleList.Contains(t_block) 
                    ||(Singleton<HintManager>.Instance.nowHintList.moveBlock == t_block && Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color)
                    ||(Singleton<HintManager>.Instance.nowHintList.targetBlock == t_block && Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color))
                {
                    resultCheck[0] = false;
                }
            }
        }
        
        // The same test is repeated for the Right, Down and Left neighbours, reusing t_checkPos
        // and t_block.
        t_checkPos = Singleton<ObjectUtils>.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y,ObjectUtils.PositionType.Right);
        if (t_checkPos != null)
        {
            t_block = Singleton<CreateManager>.Instance.SelectBlockData(t_checkPos.x, t_checkPos.y);

            if (t_block != null)
            {
                if (Singleton<HintManager>.Instance.nowHintList.hintAbleList.Contains(t_block)
                    || (Singleton<HintManager>.Instance.nowHintList.moveBlock == t_block && Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color)
                    || (Singleton<HintManager>.Instance.nowHintList.targetBlock == t_block && Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color))
                {
                    resultCheck[1] = false;
                }
            }

        }
        
        t_checkPos = Singleton<ObjectUtils>.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.Down);
        if (t_checkPos != null)
        {
            t_block = Singleton<CreateManager>.Instance.SelectBlockData(t_checkPos.x, t_checkPos.y);

            if (t_block != null)
            {
                if (Singleton<HintManager>.Instance.nowHintList.hintAbleList.Contains(t_block)
                    || (Singleton<HintManager>.Instance.nowHintList.moveBlock == t_block && Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color)
                    || (Singleton<HintManager>.Instance.nowHintList.targetBlock == t_block && Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color))
                {
                    resultCheck[2] = false;
                }
            }
        }
        
        t_checkPos = Singleton<ObjectUtils>.Instance.GetPositionType(hexaObjectAttribute.x, hexaObjectAttribute.y, ObjectUtils.PositionType.Left);
        if (t_checkPos != null)
        {
            t_block = Singleton<CreateManager>.Instance.SelectBlockData(t_checkPos.x, t_checkPos.y);

            if (t_block != null)
            {
                if (Singleton<HintManager>.Instance.nowHintList.hintAbleList.Contains(t_block)
                    || (Singleton<HintManager>.Instance.nowHintList.moveBlock == t_block && Singleton<HintManager>.Instance.nowHintList.moveBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color)
                    || (Singleton<HintManager>.Instance.nowHintList.targetBlock == t_block && Singleton<HintManager>.Instance.nowHintList.targetBlock.hexaObjectAttribute.colorType != Singleton<HintManager>.Instance.nowHintList.color))
                {
                    resultCheck[3] = false;
                }
            }
        }

        // A new array is built on every call, so callers may keep or change it freely.
        return resultCheck;
    }

    // íë¤ì¤ ëë¤íê²ì ìê¹ ì£¼ê¸° ìí¨ì ìëë¡ ì¡ì ì ëë ¤ë ë¶. (ì¼ë°ì¬ì© ìê´ìì)
    public void StopHintMotion()
    {
        // Puts the block back at its grid position from GetPos, raised by 0.03 in y, undoing any
        // hint offset.
        gameObject.transform.localPosition = Singleton<ObjectUtils>.Instance.GetPos(hexaObjectAttribute.x, hexaObjectAttribute.y) + new Vector2(0, 0.03f);
        var t_tile = Singleton<CreateManager>.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
        if (t_tile != null)
        {
            // null is passed for the side flags because the hint is being turned off.
            t_tile.HintObjectSetActive(false, null);
        }
    }

    // íìëì´ìì ì¾ë¶ ë¶ëì¹ë ì ì´? ìì¹ê¹ì§ ì²´íì íê¸° ìí´ì ì¬ì©ëì´ì§ë§, ì¤ì­ ê±°ì ë¨¸í°ê°ì ìë¯¸ì¬ì 
    public void ItemMoveCheck()
    {
        if (gameObject != null)
        {
            var t_tile = Singleton<CreateManager>.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);

            if (t_tile == null)
                return;
        }
    }

    public void ItemMoveChecInit()
    {
        if (gameObject != null)
        {
                var t_tile = Singleton<CreateManager>.Instance.SelectTileData(hexaObjectAttribute.x, hexaObjectAttribute.y);
            

            if (t_tile == null)
                return;
                
        }
    }

    public void SetDeleteBlock()
    {
    }
  
    // ì¼ë°ì ì¸ìíìì íì±#íì±í ì²ë¦¬ì ì ê¹ ì¬ì©ëê² ê°ìê¸´ í¨
    public void SetActive(bool isActive)
    {
        // Shows or hides the idle visual and the overlay together. With true, LayerObject is
        // turned on whatever the current layer type is.
        if (IdleObj != null)
        {
            IdleObj.SetActive(isActive);
        }
        if (LayerObject != null)
        {
            LayerObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Normal and special checks are independent, so a block matching both gets both colour calls.
    /// The selectors are fetched with GetComponent, not taken from the serialized fields.
    /// </summary>
    public void ChangeColor(HexaObjectDefine.ColorType color)
    {
        if (hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Normal)
        {
            GetComponent<NormalBlockSelector>().SetColor(color);
        }
        if (hexaObjectAttribute.isSpecialBlock)
        {
            GetComponent<SpecialBlockSelector>().SetTypeAndColor(hexaObjectAttribute.blockType, color);
        }
    }

    public void ChangeBubble(HexaObject startBlock)
    {
    }

    private IEnumerator BubbleMoveAnimation(HexaObject startBlock)
    {
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Euclidean distance between (_x1, _y1) and (_x, _y); for example (0,0) to (3,4) gives sqrt(9
    /// + 16) = 5.
    /// </summary>
    private double CalculateDistanceDestination(float _x1, float _y1, float _x, float _y)
    {
        var distanceValues = Math.Sqrt(Math.Pow((_x1 - _x), 2) + Math.Pow((_y1 - _y), 2));
        return distanceValues;
    }

    /// <summary>
    /// Plays the bubble pop effect and sound, then after 0.5 s sets the overlay to bubbleImage[0]
    /// and returns the effect to its pool.
    /// </summary>
    private IEnumerator ShowBubbleFX()
    {
        var spawn = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_BubbleFishBubble");
        spawn.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(hexaObjectAttribute.x, hexaObjectAttribute.y);
        AudioManager.PlayEffect(SoundCommon.BUBBLE_FISH_POP);

        yield return new WaitForSeconds(0.5f);

        if (LayerImg != null)
        {
            LayerImg.sprite = Singleton<ImageManager>.Instance.bubbleImage[0];
        }
        if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(spawn))
        {
            PoolManager.Pools["PoolManager_CollectEffect"].Despawn(spawn);
        }

        // The turn-check flag is cleared only after the 0.5 s wait, so any logic waiting on it
        // resumes after the pop effect.
        GameGlobalData.isCheckingTurn = false;

        // The bubble-fish sleep check runs only in levels whose goals include bubble collection.
        if (Singleton<GoalManager>.Instance.hasBubbleCollect)
            Singleton<GameManager>.Instance.CheckBubbleFishSleep();
    }

    public void SetTutorialBlock()
    {
        if (gameObject != null)
        {
            // z -1100 pulls the block far toward the camera side so it can sit above a tutorial
            // overlay; SetTutorialBlockInit reverses this.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -1100f);
        }
    }

    public void SetTutorialBlockInit()
    {
        if (gameObject != null)
        {
            // Restores z to 0, then reapplies the Jandi row depth, the same rule Start and
            // InitBlock use.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0);
            if (hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1
                || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2
                || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3
                || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4
                || hexaObjectAttribute.obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
            {
                if (gameObject != null)
                {
                    gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -(hexaObjectAttribute.y / 10f));      
                }
            }
        }
    }

    /// <summary>
    /// true starts the "BlockDrop" animation and hides the idle visual; false hides the effect and
    /// shows the idle visual. IdleObj is hidden only when BlockFXObject exists, so a block without
    /// it stays visible while dropping.
    /// </summary>
    public void SetDrop(bool isStart)
    {
        if (isStart)
        {
            if (BlockFXObject != null)
            {
                BlockFXObject.SetActive(true);
                BlockFXObject.GetComponent<Animator>().SetTrigger("BlockDrop");
            
                if (IdleObj != null)
                {
                    IdleObj.SetActive(false);
                }
            }          
        }
        else
        {
            if (BlockFXObject != null)
            {
                BlockFXObject.SetActive(false);
            }
            if (IdleObj != null)
            {
                IdleObj.SetActive(true);
            }
        }
    }

    private void Awake()
    {
        // Runs before Start, so the attribute and move controller are cached before any other
        // method reads them. This overwrites whatever references were assigned in the inspector.
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        hexaObjectMoveController = GetComponent<HexaObjectMoveController>();

        // The debug label is shown only under the test-logic setting; otherwise it keeps its
        // prefab active state.
        if (Singleton<PublishSetting>.Instance.IsTestLogic && debugLabel != null)
        {
            debugLabel.gameObject.SetActive(true);
        }
    }

    public void SetDebugText(string text)
    {
        if (debugLabel != null)
        {
            debugLabel.Text = text;    
        }
    }
}
