/*
 * Sets up and updates the look of one board cell from its TileObjectAttribute. SetTile chooses the
 * background sprite for the tile type. Normal and Bringdown tiles get a checkerboard sprite. A
 * Bringdown tile also gets a pooled water effect, and a warp marker gets a pooled hole coloured by
 * tileIndex. The board can later change a tile in place: ChangeSplashTile turns a normal tile into
 * a splash tile, and SetSandTile lowers a sand tile one level per call, ending at a normal tile.
 * Both give score and play a timed pooled effect. SetTile must run before SetBringDownTrigger,
 * because only SetTile's Bringdown branch assigns the animator that the trigger uses.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using System;
using PathologicalGames;
using System.Runtime.CompilerServices;

public class TileObject : MonoBehaviour
{
    /// <summary>
    /// Supplies x, y, tileIndex, tileType and topLayerType. ChangeSplashTile and SetSandTile
    /// rewrite tileType, so later calls, and any code that reads the attribute, see the new type.
    /// </summary>
    public TileObjectAttribute tileObjectAttribute;

    public GameObject IdleObj;
    public GameObject MiddleObj;
    public GameObject TopLayerObj;
    public GameObject HintObject;

    /// <summary>
    /// Assigned only in SetTile's Bringdown_Tile branch and still null for every other tile type.
    /// </summary>
    private Animator bringDownAnimator;

    public HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;

    public bool isColorTile = false;
    public bool isPaperTile = false;
    public bool isPogoTile = false;
    public bool isDeleteColor = false;

    public GameObject[] HintObjs;

    public int pogoBeforIDX = 0;

    /// <summary>
    /// Short re-entry lock for SetSandTile. It is set when a sand level is removed and cleared 0.1
    /// s later by a timer.
    /// </summary>
    bool isSand;

    /// <summary>
    /// Fires BringdownWater2 only when the Top lookup returns a cell whose tile is also
    /// Bringdown_Tile. It fires BringdownWater1 when there is no such cell, no tile at that cell,
    /// or a tile of another type.
    /// </summary>
    public void SetBringDownTrigger()
    {
        DataPos topObjData = ObjectUtils.Instance.GetPositionType(tileObjectAttribute.x, tileObjectAttribute.y, ObjectUtils.PositionType.Top);
        if (topObjData != null)
        {
            TileObject topObj = CreateManager.Instance.SelectTileData(topObjData.x, topObjData.y);
            if (topObj != null
                && topObj.tileObjectAttribute.tileType == TileObjectDefine.TileType.Bringdown_Tile)
            {
                bringDownAnimator.SetTrigger("BringdownWater2");
            }
            else
            {
                bringDownAnimator.SetTrigger("BringdownWater1");
            }
        }
        else
        {
            bringDownAnimator.SetTrigger("BringdownWater1");
        }
    }


    /// <summary>
    /// Tileのセット
    /// </summary>
    /// <param name="x"></param>
    /// 
    /// <param name="y"></param>
    public void SetTile(int x, int y)
    {
        // Cleared on every SetTile call; nothing in this class sets it back to true.
        isDeleteColor = false;
        if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
        {
            // Checkerboard choice: x=3, y=4 gives 7 % 2 = 1 and BackGroundTile[1], while x=2, y=4
            // gives 0 and BackGroundTile[0].
            int colorID = (x + y) % 2;

            if (colorID == 0)
            {
                IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[0];
            }
            else
            {
                IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[1];
            }

            IdleObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        else if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Bringdown_Tile)
        {

            int colorID = (x + y) % 2;

            if (colorID == 0)
            {
                IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[0];
            }
            else
            {
                IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[1];
            }

            IdleObj.transform.localPosition = new Vector3(0f, 0f, 0f);

            // The effect is parented to this tile at z -0.5, and its Animator is kept for
            // SetBringDownTrigger.
            Transform effect = PoolManager.Pools["PoolManager_GameBlock"].Spawn("FX_Bringdown");
            effect.SetParent(transform);
            effect.localPosition = new Vector3(0f, 0f, -0.5f);

            bringDownAnimator = effect.GetComponent<Animator>();
        }
        else if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Splash_Tile)
        {
            // Splash tiles use BackGroundTile[5] with no checkerboard, the same sprite
            // ChangeSplashTile switches to.
            IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[5];
            IdleObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        else if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1)
        {
            IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[6];
            // Sand levels move the background to z -2; SetSandTile sets the same offset for Lv1
            // and returns it to 0 when the sand is gone.
            IdleObj.transform.localPosition = new Vector3(0f, 0f, -2f);
        }
        else if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2)
        {
            IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[7];
            IdleObj.transform.localPosition = new Vector3(0f, 0f, -2f);
        }

        // With no top layer the whole TopLayerObj is hidden. Warp markers are spawned under it,
        // not replacing it.
        if (tileObjectAttribute.topLayerType != TileObjectDefine.TopLayerType.None)
        {
            if (tileObjectAttribute.topLayerType == TileObjectDefine.TopLayerType.Warp_Start)
            {
                // A warp start uses the WarpHole_2 prefab, placed 0.6 below the cell centre at z
                // -98.
                Transform warpStart = PathologicalGames.PoolManager.Pools["PoolManager_GameUI"].Spawn("WarpHole_2");
                warpStart.SetParent(TopLayerObj.transform);
                warpStart.localPosition = new Vector3(0f, -0.6f, -98f);

                // The colour comes from tileIndex % 6, so tileIndex 8 gives 2 and WarpHole[2]. A
                // negative tileIndex gives a negative remainder, matches no branch and keeps the
                // prefab's own sprites.
                if (tileObjectAttribute.tileIndex % 6 == 0)
                {
                    warpStart.GetComponent<WarpHole_2>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[0];
                    warpStart.GetComponent<WarpHole_2>().idleImage1.sprite = ImageManager.Instance.WarpHole[0];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 1)
                {
                    warpStart.GetComponent<WarpHole_2>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[1];
                    warpStart.GetComponent<WarpHole_2>().idleImage1.sprite = ImageManager.Instance.WarpHole[1];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 2)
                {
                    warpStart.GetComponent<WarpHole_2>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[2];
                    warpStart.GetComponent<WarpHole_2>().idleImage1.sprite = ImageManager.Instance.WarpHole[2];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 3)
                {
                    warpStart.GetComponent<WarpHole_2>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[3];
                    warpStart.GetComponent<WarpHole_2>().idleImage1.sprite = ImageManager.Instance.WarpHole[3];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 4)
                {
                    warpStart.GetComponent<WarpHole_2>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[4];
                    warpStart.GetComponent<WarpHole_2>().idleImage1.sprite = ImageManager.Instance.WarpHole[4];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 5)
                {
                    warpStart.GetComponent<WarpHole_2>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[5];
                    warpStart.GetComponent<WarpHole_2>().idleImage1.sprite = ImageManager.Instance.WarpHole[5];
                }
            }

            if (tileObjectAttribute.topLayerType == TileObjectDefine.TopLayerType.Warp_End)
            {
                // A warp end uses WarpHole_1, 0.6 above centre, with the same tileIndex % 6 colour
                // rule, so a start and end with equal remainders show the same sprite.
                Transform warpEnd = PoolManager.Pools["PoolManager_GameUI"].Spawn("WarpHole_1");
                warpEnd.SetParent(TopLayerObj.transform);
                warpEnd.localPosition = new Vector3(0f, 0.6f, -98f);

                if (tileObjectAttribute.tileIndex % 6 == 0)
                {
                    warpEnd.GetComponent<WarpHole_1>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[0];
                    warpEnd.GetComponent<WarpHole_1>().idleImage1.sprite = ImageManager.Instance.WarpHole[0];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 1)
                {
                    warpEnd.GetComponent<WarpHole_1>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[1];
                    warpEnd.GetComponent<WarpHole_1>().idleImage1.sprite = ImageManager.Instance.WarpHole[1];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 2)
                {
                    warpEnd.GetComponent<WarpHole_1>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[2];
                    warpEnd.GetComponent<WarpHole_1>().idleImage1.sprite = ImageManager.Instance.WarpHole[2];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 3)
                {
                    warpEnd.GetComponent<WarpHole_1>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[3];
                    warpEnd.GetComponent<WarpHole_1>().idleImage1.sprite = ImageManager.Instance.WarpHole[3];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 4)
                {
                    warpEnd.GetComponent<WarpHole_1>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[4];
                    warpEnd.GetComponent<WarpHole_1>().idleImage1.sprite = ImageManager.Instance.WarpHole[4];
                }
                else if (tileObjectAttribute.tileIndex % 6 == 5)
                {
                    warpEnd.GetComponent<WarpHole_1>().warpHoleImage1.sprite = ImageManager.Instance.WarpHole[5];
                    warpEnd.GetComponent<WarpHole_1>().idleImage1.sprite = ImageManager.Instance.WarpHole[5];
                }
            }
        }
        else
        {
            TopLayerObj.SetActive(false);
        }
        // The hint is hidden at the end of setup for every tile type.
        HintObject.SetActive(false);
    }

    /// <summary>
    /// idx 1–3 use TileFishImage[0], 4, 6 and 8 use [1], and 5, 7 and 9 use [2], at scales 0.5, 1
    /// or 1.5 with offsets that grow with the scale. Any other idx, including 0, leaves MiddleObj
    /// unchanged.
    /// </summary>
    public void SetMiddleLayer(int idx)
    {
        if (idx == 1)
        {
            MiddleObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            MiddleObj.transform.localPosition = new Vector3(0f, 0f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[0];
        }
        else if (idx == 2)
        {
            MiddleObj.transform.localScale = new Vector3(1f, 1f, 1f);
            MiddleObj.transform.localPosition = new Vector3(0.505f, -0.496f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[0];
        }
        else if (idx == 3)
        {
            MiddleObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            MiddleObj.transform.localPosition = new Vector3(1.0f, -1.012f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[0];
        }
        else if (idx == 5)
        {
            MiddleObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            MiddleObj.transform.localPosition = new Vector3(0.501f, -0.012f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[2];
        }
        else if (idx == 7)
        {
            MiddleObj.transform.localScale = new Vector3(1f, 1f, 1f);
            MiddleObj.transform.localPosition = new Vector3(1.501f, -0.497f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[2];
        }
        else if (idx == 9)
        {
            MiddleObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            MiddleObj.transform.localPosition = new Vector3(2.503f, -1.011f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[2];
        }
        else if (idx == 4)
        {
            MiddleObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            MiddleObj.transform.localPosition = new Vector3(0f, -0.498f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[1];
        }
        else if (idx == 6)
        {
            MiddleObj.transform.localScale = new Vector3(1f, 1f, 1f);
            MiddleObj.transform.localPosition = new Vector3(0.502f, -1.496f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[1];
        }
        else if (idx == 8)
        {
            MiddleObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            MiddleObj.transform.localPosition = new Vector3(1.0f, -2.490f, -1f);
            MiddleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.TileFishImage[1];
        }
    }

    /// <summary>
    /// Works only on Tile_Normal, so calling it again on a splash tile does nothing. Each
    /// conversion adds 200 score.
    /// </summary>
    public void ChangeSplashTile()
    {
        if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Tile_Normal)
        {
            ScoreManager.Instance.AddScore(200, null, true, this);

            Transform effect = null;
            effect = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_Splashmode");
            effect.SetParent(transform);
            effect.localPosition = new Vector3(0f, 0f, 0f);
            effect.localScale = new Vector3(1f, 1f, 1f);

            // Splash Tile로 만들기
            tileObjectAttribute.tileType = TileObjectDefine.TileType.Splash_Tile;
            IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[5];
            // The background stays hidden while the effect plays and is shown again by the timer
            // below.
            IdleObj.SetActive(false);
            AudioManager.PlayEffect(SoundCommon.SPLASH_TILE, false);

            // AddTo disposes the timer if this game object is destroyed first, so the callback
            // never touches a destroyed tile.
            Observable.Timer(TimeSpan.FromSeconds(0.7f)).Subscribe(_ =>
            {
                IdleObj.SetActive(true);
                // The effect is despawned only if the pool still counts it as spawned, which
                // avoids returning it twice.
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(effect))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(effect);
                }
            }).AddTo(this.gameObject);

            // Called after tileType has become Splash_Tile, so the goal count includes this tile.
            GoalManager.Instance.SplashTileCountCheck();
        }
    }

    public void ClearMiddleTile()
    {
        MiddleObj.GetComponent<SpriteRenderer>().sprite = null;
    }

    /// <summary>
    /// Removes one sand level per call: Lv2 becomes Lv1, and Lv1 becomes Tile_Normal. Each step
    /// gives 100 score and plays FX_SandTile. Other types, including Lv3 and Lv4, are ignored.
    /// </summary>
    public void SetSandTile(HexaObjectDefine.ColorType blockColor = HexaObjectDefine.ColorType.None, bool isClearTile = false)
    {
        // While the 0.1 s lock is held, a second hit returns at once, so near-simultaneous hits
        // remove only one level.
        if (isSand)
            return;

        if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2)
        {
            isSand = true;
            tileObjectAttribute.tileType = TileObjectDefine.TileType.Sand_Tile_Lv1;
            IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[6];
            IdleObj.transform.localPosition = new Vector3(0f, 0f, -2f);

            Transform effect = null;
            effect = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_SandTile");
            // The effect is not parented to the tile. Its position comes from the cell coordinates
            // through ObjectUtils.
            effect.localPosition = ObjectUtils.Instance.GetPosFX_TilePaper(tileObjectAttribute.x, tileObjectAttribute.y);
            effect.localScale = new Vector3(1f, 1f, 1f);
            effect.GetComponent<Animator>().SetTrigger("Sand2");

            Observable.Timer(TimeSpan.FromSeconds(0.7f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(effect))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(effect);
                }
            });

            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                isSand = false;
            });

            AudioManager.PlayEffect(SoundCommon.SAND_TILE, false);
            // Score
            ScoreManager.Instance.AddScore(100, null, true, this);
        }
        else if (tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1)
        {
            isSand = true;

            // The counter rises once per fully cleared sand tile. CheckMiddleTile runs after
            // tileType is already Tile_Normal.
            GameGlobalData.quest_paperflight_remove++;
            tileObjectAttribute.tileType = TileObjectDefine.TileType.Tile_Normal;
            GameManager.Instance.CheckMiddleTile();
            IdleObj.transform.localPosition = new Vector3(0f, 0f, 0f);
            isPaperTile = false;
            // Same checkerboard rule as SetTile, so a cleared sand tile matches its normal
            // neighbours.
            int colorID = (tileObjectAttribute.x + tileObjectAttribute.y) % 2;
            if (colorID == 0)
            {
                IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[0];
            }
            else
            {
                IdleObj.GetComponent<SpriteRenderer>().sprite = ImageManager.Instance.BackGroundTile[1];
            }

            Transform effect = null;
            effect = PoolManager.Pools["PoolManager_CollectEffect"].Spawn("FX_SandTile");
            effect.localPosition = ObjectUtils.Instance.GetPosFX_TilePaper(tileObjectAttribute.x, tileObjectAttribute.y);
            effect.localScale = new Vector3(1f, 1f, 1f);
            effect.GetComponent<Animator>().SetTrigger("Sand1");

            Observable.Timer(TimeSpan.FromSeconds(0.7f)).Subscribe(_ =>
            {
                if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(effect))
                {
                    PoolManager.Pools["PoolManager_CollectEffect"].Despawn(effect);
                }
            });

            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                isSand = false;
            });

            AudioManager.PlayEffect(SoundCommon.SAND_TILE, false);
            // Score
            ScoreManager.Instance.AddScore(100, null, true, this);
        }
    }

    public void HintObjectSetActive(bool isActive, bool[] isLineOpen = null)
    {
    }

    /// <summary>
    /// Hint표시는 튜토리얼 진행에서는 생략한다
    /// </summary>
    public void InitTile()
    {
        // Only hides the hint object.
        HintObject.SetActive(false);
    }

    /// <summary>
    /// 튜토리얼에서 마스크 이후 좌표 아래로
    /// </summary>
    public void SetTutorialTile()
    {
        // Moves only the tile's z to -1180 and keeps x and y; initTutorialTile sets z back to 0.
        if (gameObject != null)
        {
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -1180);
        }
    }

    public void initTutorialTile()
    {
        if (gameObject != null)
        {
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0);
        }
    }

    public void SetItemTile()
    {
        if (gameObject != null)
        {
            // Moves z to -500 and keeps x and y; initItemTile restores 0.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -500);
        }
    }

    public void initItemTile()
    {
        if (gameObject != null)
        {
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0);
        }
    }


    public void SetDeleteTile()
    {
        if (gameObject != null)
        {
        }
    }

    public void InittDeleteTile()
    {
        if (gameObject != null)
        {
        }
    }
}
