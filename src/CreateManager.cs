/*
 * Builds and keeps the board model for a hex-cell match game. It spawns pooled tile and block
 * objects from level data, parents them under the active board, and records them in dictionaries
 * keyed by "x_y" strings: GlobalDataManager holds the main board and
 * subBlockDataList/subTileDataList hold sub boards. SetBlockAndTilesParent chooses the parents
 * that SetBackgroundTiles and SetBlocks then use, and SetBackgroundTiles also collects drop-start
 * cells into makeGameBlockPositionList for refill. Every block creator except MakeFakeBlock goes
 * through SpawnBlocks, which turns a color, block, obstacle and layer combination into a
 * configured HexaObject and registers it. During play, refill (MakeNormalBlock_Re), swaps
 * (ConvertBlockData), special-block creation and DeleteBlockData all read and write the same
 * main-board dictionary, and the current board comes from GameManager.showedSubLevelCount: 0 is
 * the main Blocks parent and n is SubBlocks[n - 1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Reached through Singleton&lt;CreateManager&gt;.Instance, as its own methods do; the constructor
/// is protected so outside code cannot create one with new.
/// </summary>
public class CreateManager : Singleton<CreateManager> {

    /// <summary>
    /// Preallocated keys indexed [x, y] for the coordinate range 0..8 on both axes; XYString hands
    /// out these shared strings, so every dictionary key for one cell is the same "x_y" text, e.g.
    /// xy[3, 7] is "3_7".
    /// </summary>
    private static readonly string[,] xy = new string[9, 9] {
        {"0_0", "0_1", "0_2", "0_3", "0_4", "0_5", "0_6", "0_7", "0_8"},
        {"1_0", "1_1", "1_2", "1_3", "1_4", "1_5", "1_6", "1_7", "1_8"},
        {"2_0", "2_1", "2_2", "2_3", "2_4", "2_5", "2_6", "2_7", "2_8"},
        {"3_0", "3_1", "3_2", "3_3", "3_4", "3_5", "3_6", "3_7", "3_8"},
        {"4_0", "4_1", "4_2", "4_3", "4_4", "4_5", "4_6", "4_7", "4_8"},
        {"5_0", "5_1", "5_2", "5_3", "5_4", "5_5", "5_6", "5_7", "5_8"},
        {"6_0", "6_1", "6_2", "6_3", "6_4", "6_5", "6_6", "6_7", "6_8"},
        {"7_0", "7_1", "7_2", "7_3", "7_4", "7_5", "7_6", "7_7", "7_8"},
        {"8_0", "8_1", "8_2", "8_3", "8_4", "8_5", "8_6", "8_7", "8_8"}};

    /// <summary>
    /// Parent for background tiles on the board picked by SetBlockAndTilesParent;
    /// SetBackgroundTiles spawns its tiles under it.
    /// </summary>
    public Transform backgroundTiles;
    /// <summary>
    /// Parent for blocks on the picked board; SetBlocks and every main-board spawn
    /// (showedSubLevelCount 0) attach blocks here.
    /// </summary>
    public Transform Blocks;

    

    /// <summary>
    /// Blocks made by MakeFakeBlock. They are tracked only here and never entered in BlockDataList,
    /// so DeleteFakeBlocks is the only path in this class that returns them to the pool.
    /// </summary>
    private List<HexaObject> fakeBlocks = new List<HexaObject>();

    /// <summary>
    /// Source and destination of the latest ConvertBlockData call; RevertBlockData replays the swap
    /// with the two reversed.
    /// </summary>
    public DataPos LastConvertSrcPos = new DataPos();
    public DataPos LastConvertDstPos = new DataPos();

    /// <summary>
    /// Cells where new blocks are generated during refill, filled through
    /// SetMakingBlockPositions/AddMakingBlockPos and read by InitCreateTileVelocity; entries are
    /// not deduplicated.
    /// </summary>
    List<DataPos> makeGameBlockPositionList = new List<DataPos>();

    public int BombCollectCount;

    protected CreateManager() { }

    /// <summary>
    /// Subscribes to timeline events once when the component wakes, so TimelineManager's instance
    /// must be reachable at that point.
    /// </summary>
    void Awake() {
        SetRxEvent();
    }

    public void GetUseBlock()
    {
    }

    /// <summary>
    /// Points Blocks and backgroundTiles at the board for idx: 0 selects GameManager's main objects
    /// and 1 to 5 select SubBlocks/SubTiles[idx - 1], e.g. idx 3 uses SubBlocks[2]. Any other idx
    /// leaves both fields unchanged. SetSubBlocks and SetBackgroundTilesSub use a different offset
    /// and index with idx - 2.
    /// </summary>
    public void SetBlockAndTilesParent(int idx)
    {
        if (idx == 0)
        {
            Blocks = Singleton<GameManager>.Instance.BlocksObject.transform;
            backgroundTiles = Singleton<GameManager>.Instance.TilesObject.transform;
        }
        else if (idx == 1)
        {
            Blocks = Singleton<GameManager>.Instance.SubBlocks[0].transform;
            backgroundTiles = Singleton<GameManager>.Instance.SubTiles[0].transform;
        }
        else if (idx == 2)
        {
            Blocks = Singleton<GameManager>.Instance.SubBlocks[1].transform;
            backgroundTiles = Singleton<GameManager>.Instance.SubTiles[1].transform;
        }
        else if (idx == 3)
        {
            Blocks = Singleton<GameManager>.Instance.SubBlocks[2].transform;
            backgroundTiles = Singleton<GameManager>.Instance.SubTiles[2].transform;
        }
        else if (idx == 4)
        {
            Blocks = Singleton<GameManager>.Instance.SubBlocks[3].transform;
            backgroundTiles = Singleton<GameManager>.Instance.SubTiles[3].transform;
        }
        else if (idx == 5)
        {
            Blocks = Singleton<GameManager>.Instance.SubBlocks[4].transform;
            backgroundTiles = Singleton<GameManager>.Instance.SubTiles[4].transform;
        }
    }

    /// <summary>
    /// With no list, registers seven fixed drop-start positions with DropManager. With a list it
    /// registers nothing and only updates maxPositionY. For each column X from 0 to 8 it keeps the
    /// Y of the last tile in list order with that X, then raises maxPositionY to the largest of
    /// those Y values.
    /// </summary>
    public void SetBlockDropStatPositions(List<TileDataObject> resultTileDataList = null)
    {
        if (resultTileDataList == null)
        {
            // Default positions, added in this order: (0,6), (0,5), (1,6), (1,5), (2,6), (2,5) and
            // (3,6).
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(0, 6);
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(0, 5);
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(1, 6);
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(1, 5);
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(2, 6);
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(2, 5);
            Singleton<DropManager>.Instance.AddBlockDropStatPosition(3, 6);
        }
        else
        {
            // One slot per column 0..8, where -1 marks a column with no tile in the list; tiles
            // whose X lies outside 0..8 match no slot and are ignored.
            int CheckList0 = -1;
            int CheckList1 = -1;
            int CheckList2 = -1;
            int CheckList3 = -1;
            int CheckList4 = -1;
            int CheckList5 = -1;
            int CheckList6 = -1;
            int CheckList7 = -1;
            int CheckList8 = -1;

            int CheckList0Y = -1;
            int CheckList1Y = -1;
            int CheckList2Y = -1;
            int CheckList3Y = -1;
            int CheckList4Y = -1;
            int CheckList5Y = -1;
            int CheckList6Y = -1;
            int CheckList7Y = -1;
            int CheckList8Y = -1;

            // Later tiles overwrite earlier ones in the same column, so the recorded Y is the last
            // one seen, not the column's largest: tiles (0,3), (0,5), (0,2) leave CheckList0Y at
            // 2.
            for (int i = 0; i < resultTileDataList.Count; i++)
            {
                if (resultTileDataList[i].positionX == 0)
                {
                    CheckList0 = resultTileDataList[i].positionX;
                    CheckList0Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 1)
                {
                    CheckList1 = resultTileDataList[i].positionX;
                    CheckList1Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 2)
                {
                    CheckList2 = resultTileDataList[i].positionX;
                    CheckList2Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 3)
                {
                    CheckList3 = resultTileDataList[i].positionX;
                    CheckList3Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 4)
                {
                    CheckList4 = resultTileDataList[i].positionX;
                    CheckList4Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 5)
                {
                    CheckList5 = resultTileDataList[i].positionX;
                    CheckList5Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 6)
                {
                    CheckList6 = resultTileDataList[i].positionX;
                    CheckList6Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 7)
                {
                    CheckList7 = resultTileDataList[i].positionX;
                    CheckList7Y = resultTileDataList[i].positionY;
                }
                if (resultTileDataList[i].positionX == 8)
                {
                    CheckList8 = resultTileDataList[i].positionX;
                    CheckList8Y = resultTileDataList[i].positionY;
                }
            }

            // maxPositionY is only raised here, never reset, so it carries the highest value seen
            // across calls; a column still holding -1 is skipped.
            if (CheckList0 != -1 && CheckList0Y != -1)
            {
                if (maxPositionY < CheckList0Y)
                {
                    maxPositionY = CheckList0Y;
                }
            }
            if (CheckList1 != -1 && CheckList1Y != -1)
            {
                if (maxPositionY < CheckList1Y)
                {
                    maxPositionY = CheckList1Y;
                }
            }
            if (CheckList2 != -1 && CheckList2Y != -1)
            {
                if (maxPositionY < CheckList2Y)
                {
                    maxPositionY = CheckList2Y;
                }
            }
            if (CheckList3 != -1 && CheckList3Y != -1)
            {
                if (maxPositionY < CheckList3Y)
                {
                    maxPositionY = CheckList3Y;
                }
            }
            if (CheckList4 != -1 && CheckList4Y != -1)
            {
                if (maxPositionY < CheckList4Y)
                {
                    maxPositionY = CheckList4Y;
                }
            }
            if (CheckList5 != -1 && CheckList5Y != -1)
            {
                if (maxPositionY < CheckList5Y)
                {
                    maxPositionY = CheckList5Y;
                }
            }
            if (CheckList6 != -1 && CheckList6Y != -1)
            {
                if (maxPositionY < CheckList6Y)
                {
                    maxPositionY = CheckList6Y;
                }
            }
            if (CheckList7 != -1 && CheckList7Y != -1)
            {
                if (maxPositionY < CheckList7Y)
                {
                    maxPositionY = CheckList7Y;
                }
            }
            if (CheckList8 != -1 && CheckList8Y != -1)
            {
                if (maxPositionY < CheckList8Y)
                {
                    maxPositionY = CheckList8Y;
                }
            }

            Debug.LogError("maxPositionY : " + maxPositionY);
        }
    }

    /// <summary>
    /// Highest row found by SetBlockDropStatPositions; it starts at 0, so negative Y values never
    /// lower it.
    /// </summary>
    public int maxPositionY = 0;

    /// <summary>
    /// Set by SpawnBackgroundTile when any spawned tile has a tileType from 105 to 124; cleared at
    /// the start of SetBackgroundTiles.
    /// </summary>
    public bool isHaveTile = false;

    /// <summary>
    /// Spawns every tile of the main-board list under backgroundTiles and registers drop-start
    /// tiles as block-making cells. It then tells GameManager whether the layout fits:
    /// SetScale(true) only when every tile has X and Y within 2..7. A null list clears isHaveTile
    /// and returns without touching the scale.
    /// </summary>
    public void SetBackgroundTiles(List<TileDataObject> resultTileDataList = null)
    {
        isHaveTile = false;
        if (resultTileDataList == null) return;
        bool isOver = false;
        for (int i = 0; i < resultTileDataList.Count; i++)
        {
            SpawnBackgroundTile(resultTileDataList[i].positionX, resultTileDataList[i].positionY, resultTileDataList[i], this.backgroundTiles);

            // A single tile outside 2..7 on either axis marks the layout as over; e.g. a tile at
            // (1,4) sets isOver and leads to SetScale(false).
            if (resultTileDataList[i].positionY < 2)
            {
                isOver = true;
            }
            if (resultTileDataList[i].positionY > 7)
            {
                isOver = true;
            }


            if (resultTileDataList[i].positionX < 2)
            {
                isOver = true;
            }
            if (resultTileDataList[i].positionX > 7)
            {
                isOver = true;
            }

            // Each drop-start tile appends one making position; entries pile up across calls
            // unless ResetMakeBlockPosition clears the list first.
            if (resultTileDataList[i].isDropStartPoint)
            {
                SetMakingBlockPositions(resultTileDataList[i].positionX, resultTileDataList[i].positionY);
            }
        }

        if (isOver == false)
        {
            Singleton<GameManager>.Instance.SetScale(true);
        }
        else
        {
            Singleton<GameManager>.Instance.SetScale(false);
        }
    }

    /// <summary>
    /// Recomputes drop data without spawning tiles. It first runs SetBlockDropStatPositions, which
    /// on a null list still registers the seven default drop positions before this method returns.
    /// It then re-adds making positions for drop-start tiles and picks the scale with a different
    /// rule from SetBackgroundTiles.
    /// </summary>
    public void ReMakeDropPosition(List<TileDataObject> resultTileDataList = null)
    {
        SetBlockDropStatPositions(resultTileDataList);
        if (resultTileDataList == null) return;
        bool isOver = false;
        
        for (int i = 0; i < resultTileDataList.Count; i++)
        {
            // Here a layout is over when any tile has Y below 2 or above 14, sits at X 0 on an
            // even row, or sits at X 4. For example, (0,4) and (4,9) each set isOver, while (0,3)
            // alone does not.
            if (resultTileDataList[i].positionY < 2)
            {
                isOver = true;
            }
            if (resultTileDataList[i].positionY > 14)
            {
                isOver = true;
            }
            if (resultTileDataList[i].positionY % 2 == 0 && resultTileDataList[i].positionX == 0)
            {
                isOver = true;
            }
            if (resultTileDataList[i].positionX == 4)
            {
                isOver = true;
            }

            if (resultTileDataList[i].isDropStartPoint)
            {
                SetMakingBlockPositions(resultTileDataList[i].positionX, resultTileDataList[i].positionY);
            }
        }


        if (isOver == false)
        {
            Singleton<GameManager>.Instance.SetScale(true);
        }
        else
        {
            Singleton<GameManager>.Instance.SetScale(false);
        }
    }

    /// <summary>
    /// Spawns sub-board tiles under SubTiles[idx - 2] and records them in subTileDataList[idx - 2],
    /// so idx must be at least 2; idx 2 targets SubTiles[0]. A null list does nothing.
    /// </summary>
    public void SetBackgroundTilesSub(List<TileDataObject> resultTileDataList = null, int idx = 0)
    {
        if (resultTileDataList == null) return;

        for (int i = 0; i < resultTileDataList.Count; i++)
        {
            SpawnBackgroundTile(resultTileDataList[i].positionX, resultTileDataList[i].positionY, resultTileDataList[i], Singleton<GameManager>.Instance.SubTiles[idx-2].transform, idx);
        }
    }

    /// <summary>
    /// Takes a pooled tile and places it at the grid position for (x, y) under tileTr. It copies
    /// type, top layer and index from tile and registers the tile in the dictionary chosen by
    /// isSub. tile is dereferenced without a check, so callers must pass one.
    /// </summary>
    void SpawnBackgroundTile(int x, int y, TileDataObject tile = null, Transform tileTr = null, int isSub = 0) {
        Transform go = PoolManager.Pools["PoolManager_GameUI"].Spawn("BackgroundTile");
        go.SetParent(tileTr, false);
        // SetParent runs with worldPositionStays false before this, so GetPosTile's value is read
        // in the parent's local space.
        go.localPosition = Singleton<ObjectUtils>.Instance.GetPosTile(x, y);

        if (tile.tileType >= 105 && tile.tileType <= 124)
        {
            isHaveTile = true;
        }

        TileObject tileObject = go.GetComponent<TileObject>();
        // Attributes are written before InsertTileData runs, so the tile is keyed by these
        // coordinates.
        tileObject.tileObjectAttribute.tileType = (TileObjectDefine.TileType)tile.tileType;
        tileObject.tileObjectAttribute.topLayerType = (TileObjectDefine.TopLayerType)tile.topLayerType;
        tileObject.tileObjectAttribute.tileIndex = tile.tileIndex;
        tileObject.tileObjectAttribute.x = x;
        tileObject.tileObjectAttribute.y = y;
        tileObject.SetTile(x, y);
        InsertTileData(tileObject, isSub);
        // Warp entrances are also recorded in GlobalDataManager.StartWarp, keyed by tileIndex,
        // with the cell stored as a Vector2.
        if (tileObject.tileObjectAttribute.topLayerType == TileObjectDefine.TopLayerType.Warp_Start)
        {
            Singleton<GlobalDataManager>.Instance.StartWarp.Add(tileObject.tileObjectAttribute.tileIndex, new Vector2(x, y));
        }
    }

    public void SetGameTiles() {

    }

    /// <summary>
    /// Spawns a block at (posX, posY) on the current board. With no random pool (randomBlockList
    /// null or empty) it spawns a plain Normal block of colorType and returns with no effect and no
    /// quest count. Otherwise it picks a random entry and spawns it. It then bumps the quest
    /// counter for colorType and plays a colored pooled effect that is despawned after 0.75 s.
    /// </summary>
    public void  CreateRandomBlock(int posX, int posY, HexaObjectDefine.ColorType colorType)
    {
        Transform goTranform = null;

        if (Singleton<GameManager>.Instance.randomBlockList == null)
        {
            // showedSubLevelCount 0 selects the main Blocks parent and a value n selects
            // SubBlocks[n - 1]. The block is registered in the main BlockDataList either way,
            // because isSub stays 0.
            if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                goTranform = SpawnBlocks(posX, posY, colorType, HexaObjectDefine.BlockType.Normal, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Blocks);
            else
                goTranform = SpawnBlocks(posX, posY, colorType, HexaObjectDefine.BlockType.Normal, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount-1].transform);

            return;
        }

        if (Singleton<GameManager>.Instance.randomBlockList.Count == 0)
        {
            if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                goTranform = SpawnBlocks(posX, posY, colorType, HexaObjectDefine.BlockType.Normal, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Blocks);
            else
                goTranform = SpawnBlocks(posX, posY, colorType, HexaObjectDefine.BlockType.Normal, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount-1].transform);

            return;
        }

        // Random.Range with int bounds excludes the maximum, so any index from 0 to Count - 1 can
        // come out.
        RandomObject randomBlock = Singleton<GameManager>.Instance.randomBlockList[UnityEngine.Random.Range(0, Singleton<GameManager>.Instance.randomBlockList.Count)];

        // A HorizontalRocket entry becomes horizontal or vertical with equal odds; Random.Range(0,
        // 2) yields only 0 or 1.
        if (randomBlock.blockType == HexaObjectDefine.BlockType.HorizontalRocket)
        {
            var type = UnityEngine.Random.Range(0, 2);

            if (type == 0)
            {
                randomBlock.blockType = HexaObjectDefine.BlockType.HorizontalRocket;
            }
            else if (type == 1)
            {
                randomBlock.blockType = HexaObjectDefine.BlockType.VerticalRocket;
            }
        }

        // Entries without an obstacle get a random layer from randomLayerList, which must then
        // hold at least one element; entries with an obstacle use their own stored layer.
        if (randomBlock.obstacleType == HexaObjectDefine.ObstacleType.None)
        {
            var randLayer = Singleton<GameManager>.Instance.randomLayerList[UnityEngine.Random.Range(0, Singleton<GameManager>.Instance.randomLayerList.Count)];
            if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                goTranform = SpawnBlocks(posX, posY, colorType, randomBlock.blockType, randomBlock.obstacleType, randomBlock.modeIndex, randLayer, Blocks);
            else
                goTranform = SpawnBlocks(posX, posY, colorType, randomBlock.blockType, randomBlock.obstacleType, randomBlock.modeIndex, randLayer, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount-1].transform);

            // For Clay_1..Clay_4 and Pack_1, which SpawnBlocks marks as neither swappable nor
            // droppable, the cell is also reported through MatchManager.AddChangedPosition;
            // Pack_2..Pack_5 are not reported.
            if ((int)randLayer == (int)HexaObjectDefine.ObstacleLayerType.Clay_1 || (int)randLayer == (int)HexaObjectDefine.ObstacleLayerType.Clay_2 || (int)randLayer == (int)HexaObjectDefine.ObstacleLayerType.Clay_3 || (int)randLayer == (int)HexaObjectDefine.ObstacleLayerType.Clay_4 || (int)randLayer == (int)HexaObjectDefine.ObstacleLayerType.Pack_1)
            {
                Singleton<MatchManager>.Instance.AddChangedPosition(posX, posY);
            }
        }
        else
        {
            if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
                goTranform = SpawnBlocks(posX, posY, colorType, randomBlock.blockType, randomBlock.obstacleType, randomBlock.modeIndex, randomBlock.obstacleLayrtType, Blocks);
            else
                goTranform = SpawnBlocks(posX, posY, colorType, randomBlock.blockType, randomBlock.obstacleType, randomBlock.modeIndex, randomBlock.obstacleLayrtType, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount-1].transform);
        }

        // The effect name defaults to the blue variant. Each of the seven listed colors increments
        // its own quest counter and picks its effect, while any other color increments nothing and
        // keeps the default.
        var fx = "FX_RandomBox_B";

        if (colorType == HexaObjectDefine.ColorType.Red)
        {
            GameGlobalData.quest_red_block_remove += 1;
            fx = "FX_RandomBox_R";
        }

        else if (colorType == HexaObjectDefine.ColorType.Orange)
        {
            GameGlobalData.quest_orange_block_remove += 1;
            fx = "FX_RandomBox_O";
        }
        else if (colorType == HexaObjectDefine.ColorType.Yellow)
        {
            GameGlobalData.quest_yellow_block_remove += 1;
            fx = "FX_RandomBox_Y";
        }
        else if (colorType == HexaObjectDefine.ColorType.Green)
        {
            GameGlobalData.quest_green_block_remove += 1;
            fx = "FX_RandomBox_G";
        }
        else if (colorType == HexaObjectDefine.ColorType.Blue)
        {
            GameGlobalData.quest_blue_block_remove += 1;
            fx = "FX_RandomBox_B";
        }
        else if (colorType == HexaObjectDefine.ColorType.Purple)
        {
            GameGlobalData.quest_purple_block_remove += 1;
            fx = "FX_RandomBox_PP";
        }
        else if (colorType == HexaObjectDefine.ColorType.Pink)
        {
            GameGlobalData.quest_pink_block_remove += 1;
            fx = "FX_RandomBox_P";
        }
        else
        {
            fx = "FX_RandomBox_B";
        }

        Transform destroyFX = PoolManager.Pools["PoolManager_CollectEffect"].Spawn(fx);
        destroyFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(posX, posY, 0);
        
        // After 0.75 s the effect goes back to the pool; the IsSpawned check skips the despawn
        // when the instance is no longer active there.
        Observable.Timer(System.TimeSpan.FromSeconds(0.75)).Subscribe(_ =>
        {
            if (PoolManager.Pools["PoolManager_CollectEffect"].IsSpawned(destroyFX))
                PoolManager.Pools["PoolManager_CollectEffect"].Despawn(destroyFX);
        });
    }

    /// <summary>
    /// Spawns every block in the main-board list under Blocks and registers each in
    /// GlobalDataManager.BlockDataList; stored ints are cast straight to the enum types. A null
    /// list does nothing.
    /// </summary>
    public void SetBlocks(List<BlockDataObject> resultBlockDataList = null)
    {
        if (resultBlockDataList == null) return;
        for (int i = 0; i < resultBlockDataList.Count; i++) {
            SpawnBlocks(resultBlockDataList[i].positionX, resultBlockDataList[i].positionY,
                (HexaObjectDefine.ColorType)resultBlockDataList[i].colorType,
                (HexaObjectDefine.BlockType)resultBlockDataList[i].blockType,
                (HexaObjectDefine.ObstacleType)resultBlockDataList[i].obstacleType,
                resultBlockDataList[i].modeIndex,
                (HexaObjectDefine.ObstacleLayerType) resultBlockDataList[i].obstacleLayerType,
                Blocks);
        }
    }

    /// <summary>
    /// Same as SetBlocks for a sub board: blocks go under SubBlocks[idx - 2] and into
    /// subBlockDataList[idx - 2], so idx must be 2 or more. Because isSub is nonzero, SpawnBlocks
    /// also leaves Random colors unresolved for these blocks.
    /// </summary>
    public void SetSubBlocks(List<BlockDataObject> resultBlockDataList = null, int idx = 0)
    {
        if (resultBlockDataList == null) return;
        for (int i = 0; i < resultBlockDataList.Count; i++)
        {
            SpawnBlocks(resultBlockDataList[i].positionX, resultBlockDataList[i].positionY,
                (HexaObjectDefine.ColorType)resultBlockDataList[i].colorType,
                (HexaObjectDefine.BlockType)resultBlockDataList[i].blockType,
                (HexaObjectDefine.ObstacleType)resultBlockDataList[i].obstacleType,
                resultBlockDataList[i].modeIndex,
                (HexaObjectDefine.ObstacleLayerType)resultBlockDataList[i].obstacleLayerType,
                Singleton<GameManager>.Instance.SubBlocks[idx-2].transform, idx);
        }
    }

    /// <summary>
    /// Spawns a Normal_Block showing a Random color and marks it Fake: removable but not swappable,
    /// droppable or shuffleable. It is not parented, not put in any block dictionary and not passed
    /// to InitBlock; only fakeBlocks tracks it.
    /// </summary>
    public void MakeFakeBlock(int x, int y) {
        Transform go = null;
        go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("Normal_Block");
        go.GetComponent<NormalBlockSelector>().SetColor(HexaObjectDefine.ColorType.Random);
        go.localScale = new Vector3(1, 1, 1);
        // Same 0.03 upward offset that SpawnBlocks adds for real blocks.
        go.localPosition = Singleton<ObjectUtils>.Instance.GetPos(x, y) + new Vector2(0.0f, 0.03f);

        HexaObject hexaBlock = go.GetComponent<HexaObject>();
        hexaBlock.hexaObjectAttribute.x = x;
        hexaBlock.hexaObjectAttribute.y = y;
        hexaBlock.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.Random;
        hexaBlock.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.Fake;
        hexaBlock.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;
        hexaBlock.hexaObjectAttribute.obstacleLayerType = HexaObjectDefine.ObstacleLayerType.None;

        hexaBlock.hexaObjectAttribute.isSpecialBlock = false;
        hexaBlock.hexaObjectAttribute.isRemoveAble = true;
        hexaBlock.hexaObjectAttribute.isSwapAble = false;
        hexaBlock.hexaObjectAttribute.isDropAble = false;
        hexaBlock.hexaObjectAttribute.isShuffleAble = false;

        if (fakeBlocks == null) {
            fakeBlocks = new List<HexaObject>();
        }
        fakeBlocks.Add(hexaBlock);
    }

    /// <summary>
    /// Despawns every fake block to the block pool and empties the list, so a second call finds
    /// nothing to do.
    /// </summary>
    public void DeleteFakeBlocks() {
        if (fakeBlocks != null) {
            for (int i = 0; i < fakeBlocks.Count; i++) {
                PoolManager.Pools["PoolManager_GameBlock"].Despawn(fakeBlocks[i].transform);
            }
            fakeBlocks.Clear();
        }
    }

    /// <summary>
    /// Central factory for board blocks. It picks a pooled prefab from the layer and types, parents
    /// and positions it, and writes all attributes. It applies block-based and then layer-based
    /// movement rules, runs InitBlock, and registers the block through InsertBlockData: the main
    /// board when isSub is 0, otherwise subBlockDataList[isSub - 2]. Returns the spawned transform.
    /// </summary>
    public Transform SpawnBlocks(int x, int y, HexaObjectDefine.ColorType colorType, HexaObjectDefine.BlockType blockType, HexaObjectDefine.ObstacleType obstacleType, int modeIndex, HexaObjectDefine.ObstacleLayerType obstacleLayerType, Transform blocksTransform, int isSub = 0) {
        // A raw -1 from level data is treated as no layer.
        if ((int)obstacleLayerType == -1) {
            obstacleLayerType = HexaObjectDefine.ObstacleLayerType.None;
        }
        Transform go = null;

        // A Random color is resolved from GameGlobalData.randomColorList only on the main board
        // and only when that list has entries; sub-board blocks keep ColorType.Random.
        if (colorType == HexaObjectDefine.ColorType.Random && GameGlobalData.randomColorList != null && GameGlobalData.randomColorList.Count > 0 && isSub == 0)
        {
            colorType = GameGlobalData.randomColorList[UnityEngine.Random.Range(0, GameGlobalData.randomColorList.Count)];
        }

        // Prefab choice is ordered: a Jandi layer wins over everything, then a Normal blockType,
        // then specific obstacle types, and anything else becomes a Special_Block. So a Normal
        // block whose obstacleType is WoodBlock still spawns Normal_Block. Jandi_1..Jandi_5 map to
        // images 0..4 and carry the Bunny flag.
        if (obstacleLayerType.Equals(HexaObjectDefine.ObstacleLayerType.Jandi_1))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("JandiBlock");
            if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Bunny))
            {
                go.GetComponent<Jandi_Block>().isBunny = true;
            }
            else
            {
                go.GetComponent<Jandi_Block>().isBunny = false;
            }
            go.GetComponent<Jandi_Block>().SetImage(0);
        }
        else if (obstacleLayerType.Equals(HexaObjectDefine.ObstacleLayerType.Jandi_2))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("JandiBlock");
            if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Bunny))
            {
                go.GetComponent<Jandi_Block>().isBunny = true;
            }
            else
            {
                go.GetComponent<Jandi_Block>().isBunny = false;
            }
            go.GetComponent<Jandi_Block>().SetImage(1);
        }
        else if (obstacleLayerType.Equals(HexaObjectDefine.ObstacleLayerType.Jandi_3))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("JandiBlock");
            if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Bunny))
            {
                go.GetComponent<Jandi_Block>().isBunny = true;
            }
            else
            {
                go.GetComponent<Jandi_Block>().isBunny = false;
            }
            go.GetComponent<Jandi_Block>().SetImage(2);
        }
        else if (obstacleLayerType.Equals(HexaObjectDefine.ObstacleLayerType.Jandi_4))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("JandiBlock");
            if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Bunny))
            {
                go.GetComponent<Jandi_Block>().isBunny = true;
            }
            else
            {
                go.GetComponent<Jandi_Block>().isBunny = false;
            }
            go.GetComponent<Jandi_Block>().SetImage(3);
        }
        else if (obstacleLayerType.Equals(HexaObjectDefine.ObstacleLayerType.Jandi_5))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("JandiBlock");
            if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Bunny))
            {
                go.GetComponent<Jandi_Block>().isBunny = true;
            }
            else
            {
                go.GetComponent<Jandi_Block>().isBunny = false;
            }
            go.GetComponent<Jandi_Block>().SetImage(4);
        }
        else if (blockType.Equals(HexaObjectDefine.BlockType.Normal)) {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("Normal_Block");
            go.GetComponent<NormalBlockSelector>().SetColor(colorType);
        } else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.WoodBlock)) {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("LegoBlcok");
        } else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.JackInTheBox)) {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("JackBlock");
        } else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.TeddyBear)) {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("PackBlock");
        } else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Shield)) {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("Cushion");
        }
        else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.BringDown_1))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("Bringdown");
        }
        else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.ButtonBlock))
        {
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("ButtonBlcok");
        }else {
            // RandomRocket is resolved here, 0 giving VerticalRocket and 1 HorizontalRocket,
            // before the special block picks its look; the concrete rocket type is what gets
            // stored in the attributes.
            if (blockType == HexaObjectDefine.BlockType.RandomRocket)
            {
                var type = UnityEngine.Random.Range(0, 2);

                if (type == 0)
                {
                    blockType = HexaObjectDefine.BlockType.VerticalRocket;
                }
                else
                {
                    blockType = HexaObjectDefine.BlockType.HorizontalRocket;
                }
            }
            go = PoolManager.Pools["PoolManager_GameBlock"].Spawn("Special_Block");
            go.GetComponent<SpecialBlockSelector>().SetTypeAndColor(blockType, colorType);
        }

        

        go.SetParent(blocksTransform, false);
		// Every block spawned here sits 0.03 above its grid position.
		go.localPosition = Singleton<ObjectUtils>.Instance.GetPos(x, y) + new Vector2(0.0f, 0.03f);

		HexaObject hexaObject = go.GetComponent<HexaObject>();

		hexaObject.hexaObjectAttribute.x = x;
		hexaObject.hexaObjectAttribute.y = y;
		hexaObject.hexaObjectAttribute.colorType = colorType;
		hexaObject.hexaObjectAttribute.blockType = blockType;
		// These raw values can still be overwritten below; each branch clears obstacleType or
		// colorType according to its case.
		hexaObject.hexaObjectAttribute.obstacleType = obstacleType;
		hexaObject.hexaObjectAttribute.obstacleLayerType = obstacleLayerType;
		hexaObject.hexaObjectAttribute.modeIndex = modeIndex;
		hexaObject.hexaObjectAttribute.isObstacle = false;
		hexaObject.hexaObjectAttribute.isAround = false;
		hexaObject.hexaObjectAttribute.isPoint = false;

        // For Jandi layers the local blockType is cleared, and obstacleType too unless it is
        // Bunny, so the branches below fall to the final else. The Jandi layer block then
        // overrides those values. The result is a non-special, unremovable, immovable obstacle
        // with no color and no block type.
        if (obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
        {
            blockType = HexaObjectDefine.BlockType.None;
            if (obstacleType != HexaObjectDefine.ObstacleType.Bunny)
            {
                obstacleType = HexaObjectDefine.ObstacleType.None;
            }
        }

		// Block-type rules: a Normal block can be swapped, dropped, shuffled and removed, and
		// loses any obstacleType. A UFO gets the same flags but is not shuffleable and has no
		// color.
		if (blockType.Equals(HexaObjectDefine.BlockType.Normal)) {
			hexaObject.hexaObjectAttribute.isSpecialBlock = false;
			hexaObject.hexaObjectAttribute.isRemoveAble = true;
			hexaObject.hexaObjectAttribute.isSwapAble = true;
			hexaObject.hexaObjectAttribute.isDropAble = true;
			hexaObject.hexaObjectAttribute.isShuffleAble = true;
			hexaObject.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;
		}
        else if (blockType.Equals(HexaObjectDefine.BlockType.UFO))
        {
            hexaObject.hexaObjectAttribute.isSpecialBlock = true;
            hexaObject.hexaObjectAttribute.isRemoveAble = true;
            hexaObject.hexaObjectAttribute.isSwapAble = true;
            hexaObject.hexaObjectAttribute.isDropAble = true;
            hexaObject.hexaObjectAttribute.isShuffleAble = false;
            hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
            hexaObject.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;
        }
        else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.WoodBlock)) {
			hexaObject.hexaObjectAttribute.isSwapAble = false;
			hexaObject.hexaObjectAttribute.isDropAble = false;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;

			hexaObject.hexaObjectAttribute.isSpecialBlock = false;
			hexaObject.hexaObjectAttribute.isRemoveAble = false;
			hexaObject.hexaObjectAttribute.isObstacle = true;
			hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
			go.GetComponent<Lego_Block>().SetImage();
		} else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.ButtonBlock)) {
            hexaObject.hexaObjectAttribute.isSwapAble = false;
            hexaObject.hexaObjectAttribute.isDropAble = false;
            hexaObject.hexaObjectAttribute.isShuffleAble = false;

            hexaObject.hexaObjectAttribute.isSpecialBlock = false;
            hexaObject.hexaObjectAttribute.isRemoveAble = false;
            hexaObject.hexaObjectAttribute.isObstacle = true;
            hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
            go.GetComponent<ButtonBlock>().SetImage();
        } else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.JackInTheBox)) {
			hexaObject.hexaObjectAttribute.isSpecialBlock = false;
			hexaObject.hexaObjectAttribute.isRemoveAble = false;
			hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;

			hexaObject.hexaObjectAttribute.isSwapAble = false;
			hexaObject.hexaObjectAttribute.isDropAble = false;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;
		} else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.TeddyBear)) {
			hexaObject.hexaObjectAttribute.isSwapAble = false;
			hexaObject.hexaObjectAttribute.isDropAble = false;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;

			hexaObject.hexaObjectAttribute.isSpecialBlock = false;
			hexaObject.hexaObjectAttribute.isRemoveAble = false;
			hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
		} else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.Shield)) {
			hexaObject.hexaObjectAttribute.isSwapAble = true;
			hexaObject.hexaObjectAttribute.isDropAble = true;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;

			hexaObject.hexaObjectAttribute.isSpecialBlock = false;
			hexaObject.hexaObjectAttribute.isRemoveAble = false;
			hexaObject.hexaObjectAttribute.isObstacle = true;
			hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
			go.GetComponent<Cushion_Block>().SetCushion();
		}
        else if (obstacleType.Equals(HexaObjectDefine.ObstacleType.BringDown_1))
        {
            hexaObject.hexaObjectAttribute.isSwapAble = true;
            hexaObject.hexaObjectAttribute.isDropAble = true;
            hexaObject.hexaObjectAttribute.isShuffleAble = false;

            hexaObject.hexaObjectAttribute.isSpecialBlock = false;
            hexaObject.hexaObjectAttribute.isRemoveAble = false;
            hexaObject.hexaObjectAttribute.isObstacle = true;
            hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
        }
        else {
			// Any remaining combination, such as rockets, TNT or Boomerang without a listed
			// obstacle, becomes a movable, removable special block with no obstacle.
			hexaObject.hexaObjectAttribute.isSpecialBlock = true;
			hexaObject.hexaObjectAttribute.isRemoveAble = true;
			hexaObject.hexaObjectAttribute.isSwapAble = true;
			hexaObject.hexaObjectAttribute.isDropAble = true;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;
			hexaObject.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;
		}

		// Layer rules apply on top of the above. Clay layers only stop movement; Pack layers also
		// make the block unremovable and call StopDeleteLayer; Jandi layers turn it into a
		// colorless obstacle.
		if (obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_1 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_2 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_3 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Clay_4) {
			hexaObject.hexaObjectAttribute.isSwapAble = false;
			hexaObject.hexaObjectAttribute.isDropAble = false;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;
        } else if (obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_1 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_2 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_3 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_4 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Pack_5) {
			hexaObject.hexaObjectAttribute.isSwapAble = false;
			hexaObject.hexaObjectAttribute.isDropAble = false;
			hexaObject.hexaObjectAttribute.isShuffleAble = false;
            hexaObject.hexaObjectAttribute.isRemoveAble = false;
            hexaObject.StopDeleteLayer();
        }
        else if (obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_1 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_2 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_3 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_4 || obstacleLayerType == HexaObjectDefine.ObstacleLayerType.Jandi_5)
        {
            hexaObject.hexaObjectAttribute.isSwapAble = false;
            hexaObject.hexaObjectAttribute.isDropAble = false;
            hexaObject.hexaObjectAttribute.isShuffleAble = false;
            hexaObject.hexaObjectAttribute.isSpecialBlock = false;
            hexaObject.hexaObjectAttribute.isRemoveAble = false;
            hexaObject.hexaObjectAttribute.isObstacle = true;
            hexaObject.hexaObjectAttribute.blockType = HexaObjectDefine.BlockType.None;
            if(obstacleType != HexaObjectDefine.ObstacleType.Bunny)
            {
                hexaObject.hexaObjectAttribute.obstacleType = HexaObjectDefine.ObstacleType.None;
            }
            hexaObject.hexaObjectAttribute.colorType = HexaObjectDefine.ColorType.None;
            // A Bunny obstacle under Jandi keeps its obstacleType and is collected in
            // GameManager.BunnyObjects.
            if (obstacleType == HexaObjectDefine.ObstacleType.Bunny)
            {
                hexaObject.hexaObjectAttribute.obstacleType = obstacleType;
                Singleton<GameManager>.Instance.BunnyObjects.Add(hexaObject);
            }
        }

        // Scale is set to 1 on every spawn, whatever the reused instance carried.
        go.localScale = new Vector3(1, 1, 1);

		// InitBlock runs once all attributes are final, and only then is the block registered;
		// InsertBlockData does not replace an existing non-null entry at the same cell.
		hexaObject.InitBlock();
		InsertBlockData(hexaObject, isSub);
		return go;
	}

    /// <summary>
    /// Registers a tile under its "x_y" key. An existing non-null entry is kept and a null one is
    /// filled, so the first tile placed at a cell wins. On the main board it also adds an empty
    /// BlockDataList slot for the cell, so the cell appears among BlockDataList's keys, e.g. for
    /// GetRandomBlock, while no block is there yet.
    /// </summary>
    private void InsertTileData(TileObject tile, int isSub = 0)
    {
        string index = XYString(tile.tileObjectAttribute.x, tile.tileObjectAttribute.y);

        // Sub boards use subTileDataList[isSub - 2]; isSub 2 maps to list index 0, and that
        // dictionary must already exist in the list.
        if (isSub != 0)
        {
            if (subTileDataList[isSub - 2].ContainsKey(index))
            {
                if ((subTileDataList[isSub - 2][index]) == null)
                {
                    (subTileDataList[isSub - 2][index]) = tile;
                }
                
            }
            else
            {
                subTileDataList[isSub - 2].Add(index, tile);
            }
        }
        else
        {
            if (Singleton<GlobalDataManager>.Instance.TileDataList.ContainsKey(index))
            {
                if ((Singleton<GlobalDataManager>.Instance.TileDataList[index]) == null)
                {
                    (Singleton<GlobalDataManager>.Instance.TileDataList[index]) = tile;
                }
            }
            else
            {
                Singleton<GlobalDataManager>.Instance.TileDataList.Add(index, tile);
            }

            if (!Singleton<GlobalDataManager>.Instance.BlockDataList.ContainsKey(index))
            {
                Singleton<GlobalDataManager>.Instance.BlockDataList.Add(index, null);
            }
        }
    }

    /// <summary>
    /// Returns the main-board tile at (x, y), or null when no tile is recorded there.
    /// </summary>
    public TileObject SelectTileData(int x, int y) {
		TileObject select = null;
		string index = XYString(x, y);
		if (Singleton<GlobalDataManager>.Instance.TileDataList.ContainsKey(index)) {
			select = Singleton<GlobalDataManager>.Instance.TileDataList[index];
		}
		return select;
	}

    /// <summary>
    /// Sets the tile under each making cell to GameGlobalData.dropFirstVelocity; making cells
    /// without a main-board tile are skipped.
    /// </summary>
    public void InitCreateTileVelocity() {
        for (int i = 0; i < makeGameBlockPositionList.Count; i++) {
            TileObject tile = SelectTileData(makeGameBlockPositionList[i].x, makeGameBlockPositionList[i].y);
            if (tile != null) {
                tile.tileObjectAttribute.createBlockVelocity = GameGlobalData.dropFirstVelocity;
            }
        }
    }

    /// <summary>
    /// Maps (x, y) to its "x_y" key for 0..8 on both axes, e.g. (3, 7) gives "3_7". A coordinate
    /// outside that range, such as (9, 0) or (-1, 2), returns string.Empty instead of indexing past
    /// the table.
    /// </summary>
    public string XYString(int x, int y) {
		if (x < 0 || y < 0 || x > 8 || y > 8) {
			return string.Empty;
		}
		return xy[x, y];
	}

    /// <summary>
    /// Registers a block under its current "x_y" key with the same first-writer rule as
    /// InsertTileData, so an occupied cell keeps its block. Main-board JackInTheBox blocks are also
    /// appended to GameManager.JackBlockList, even when the cell was already taken.
    /// </summary>
    public void InsertBlockData(HexaObject block, int isSub = 0) {
        string index = XYString(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y);

        if (isSub != 0)
        {
            if(subBlockDataList[isSub-2].ContainsKey(index))
            {
                if((subBlockDataList[isSub-2][index]) == null)
                {
                    (subBlockDataList[isSub-2][index]) = block;
                }
                    
            }
            else
            {
                subBlockDataList[isSub-2].Add(index, block);
            }
        }
        else
        {
            if (Singleton<GlobalDataManager>.Instance.BlockDataList.ContainsKey(index))
            {
                if ((Singleton<GlobalDataManager>.Instance.BlockDataList[index]) == null)
                {
                    (Singleton<GlobalDataManager>.Instance.BlockDataList[index]) = block;
                }
            }
            else
            {
                Singleton<GlobalDataManager>.Instance.BlockDataList.Add(index, block);
            }

            if (block.hexaObjectAttribute.obstacleType == HexaObjectDefine.ObstacleType.JackInTheBox)
            {
                Singleton<GameManager>.Instance.JackBlockList.Add(block);
            }
        }
    }

    /// <summary>
    /// Per-sub-board block and tile dictionaries, indexed by sub-board number minus 2; each needs
    /// an entry at that index before sub-board spawning reaches it.
    /// </summary>
    public List<Dictionary<string, HexaObject>> subBlockDataList;
    public List<Dictionary<string, TileObject>> subTileDataList;

    /// <summary>
    /// Main-board lookup; returns null both for an empty slot and for a cell that has no key.
    /// </summary>
    public HexaObject SelectBlockData(int x, int y) {
		HexaObject select = null;
		string index = XYString(x, y);
		if (Singleton<GlobalDataManager>.Instance.BlockDataList.ContainsKey(index)) {
			select = Singleton<GlobalDataManager>.Instance.BlockDataList[index];
		}
		return select;
	}

    /// <summary>
    /// Draws random keys from BlockDataList until it hits a non-null block, so at least one cell
    /// must be occupied. ElementAt walks the key collection, so each draw costs time in proportion
    /// to the number of keys.
    /// </summary>
    public HexaObject GetRandomBlock() {
        HexaObject block = null;
        while (block == null) {
            var index = Singleton<GlobalDataManager>.Instance.BlockDataList.Keys.ElementAt(UnityEngine.Random.Range(0, Singleton<GlobalDataManager>.Instance.BlockDataList.Keys.Count));
            block = Singleton<GlobalDataManager>.Instance.BlockDataList[index];
        }
        return block;
    }

    /// <summary>
    /// Counts removal quests by blockType (rocket, TNT, Boomerang, UFO). It then nulls the
    /// main-board slot at the block's recorded x, y if the block is stored anywhere in
    /// BlockDataList, which ContainsValue finds by scanning every entry. The pooled object itself
    /// is not despawned here.
    /// </summary>
    public void DeleteBlockData(HexaObject block, bool isDestroy = true) {
		if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.HorizontalRocket || block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.VerticalRocket) {
			GameGlobalData.quest_rocket_remove += 1;
		} else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.TNT) {
			GameGlobalData.quest_tnt_remove += 1;
		} else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.Boomerang) {
			GameGlobalData.quest_boomerang_remove += 1;
		} else if (block.hexaObjectAttribute.blockType == HexaObjectDefine.BlockType.UFO)
        {
            GameGlobalData.quest_ufo_remove += 1;
        }

        if (Singleton<GlobalDataManager>.Instance.BlockDataList.ContainsValue(block)) {
			Singleton<GlobalDataManager>.Instance.BlockDataList[XYString(block.hexaObjectAttribute.x, block.hexaObjectAttribute.y)] = null;
		}
	}

    /// <summary>
    /// Undoes the last ConvertBlockData by swapping destination and source back. That call
    /// overwrites LastConvertSrcPos/DstPos with the reversed pair, so a second revert repeats the
    /// original swap.
    /// </summary>
    public void RevertBlockData() {
        ConvertBlockData(LastConvertDstPos.x, LastConvertDstPos.y, LastConvertSrcPos.x, LastConvertSrcPos.y);
    }

    /// <summary>
    /// Swaps the blocks at two main-board cells in BlockDataList and rewrites their x, y to match.
    /// Example: (2,3) holds A and (2,4) holds B; after ConvertBlockData(2,3,2,4), A has y 4 and
    /// sits under "2_4", while B has y 3 and sits under "2_3". A null side simply moves null into
    /// the other cell. Only data changes; no transform moves.
    /// </summary>
    public void ConvertBlockData(int srcPosX, int srcPosY, int dstPosX, int dstPosY) {

        // The pair is stored before the swap so that RevertBlockData can replay it in reverse.
        LastConvertSrcPos.x = srcPosX;
        LastConvertSrcPos.y = srcPosY;

        LastConvertDstPos.x = dstPosX;
        LastConvertDstPos.y = dstPosY;
        
		HexaObject srcBlock = SelectBlockData(srcPosX, srcPosY);
		HexaObject dstBlock = SelectBlockData(dstPosX, dstPosY);
		
		if (srcBlock != null) {
			srcBlock.hexaObjectAttribute.x = dstPosX;
			srcBlock.hexaObjectAttribute.y = dstPosY;
		}

		if (dstBlock != null) {
			dstBlock.hexaObjectAttribute.x = srcPosX;
			dstBlock.hexaObjectAttribute.y = srcPosY;
		}

		Singleton<GlobalDataManager>.Instance.BlockDataList[XYString(srcPosX, srcPosY)] = dstBlock;
		Singleton<GlobalDataManager>.Instance.BlockDataList[XYString(dstPosX, dstPosY)] = srcBlock;
	}

    /// <summary>
    /// ObserveEveryValueChanged polls currentEventTypeRxProp.Value each frame and emits whenever it
    /// differs, starting with the initial value. When block making ends, MoveManager's swap-revert
    /// state is reset first and the timeline then moves on to Making_End.
    /// </summary>
    public void SetRxEvent()
    {
        Singleton<TimelineManager>.Instance.currentEventTypeRxProp
            .ObserveEveryValueChanged(x => x.Value)
            .Subscribe(x =>
            {
                if (x == TimelineManager.EventType.MakingBlock_End) {
                    Singleton<MoveManager>.Instance.RevertSwapBlock_Reset();

                    Singleton<TimelineManager>.Instance.SetEventType(TimelineManager.EventType.Making_End);
                }
            });
    }

    /// <summary>
    /// Clears the making cells; AddMakingBlockPos appends without a duplicate check, so rebuilding
    /// them needs this first.
    /// </summary>
    public void ResetMakeBlockPosition() {
        if (makeGameBlockPositionList != null) {
            makeGameBlockPositionList.Clear();
        }
    }

    /// <summary>
    /// Generates the next refill block for column posX at (posX, posY). The template comes from
    /// that column's queued dropAddList entries when any remain, otherwise at random from
    /// GetRandomBlockList[posX]. In bring-down mode a random template may be substituted for this
    /// spawn: a BringDown_1 becomes a random Normal block when no more may be made, or any template
    /// becomes BringDown_1 when the column is flagged and the cap allows. DropObjectType is a
    /// reference type, so the shared template is edited and then restored after spawning.
    /// </summary>
    public void MakeNormalBlock_Re(int posX, int posY) {
        // The column index selects both the per-column queue and the per-column random list.
        int candyTypeIndex = posX;

        DropObjectType tempType = null;

        DropObjectType testType = null;
        HexaObjectDefine.BlockType revertBlockType = HexaObjectDefine.BlockType.None;
        HexaObjectDefine.ObstacleType revertObstacleType = HexaObjectDefine.ObstacleType.None;
        HexaObjectDefine.ColorType revertColorType = HexaObjectDefine.ColorType.None;

        bool isChange = false;
        bool isRevert = false;

        // When dropAddList is null, only the random pick further below applies.
        if (Singleton<GameManager>.Instance.dropAddList != null)
        {
            // Queued entries are taken from the front and removed, and they skip the bring-down
            // substitutions that random picks get.
            if (Singleton<GameManager>.Instance.dropAddList[candyTypeIndex].Count > 0)
            {
                tempType = Singleton<GameManager>.Instance.dropAddList[candyTypeIndex][0];
                Singleton<GameManager>.Instance.dropAddList[candyTypeIndex].RemoveAt(0);
            }
            else
            {
                tempType = Singleton<GameManager>.Instance.GetRandomBlockList[candyTypeIndex][UnityEngine.Random.Range(0, Singleton<GameManager>.Instance.GetRandomBlockList[candyTypeIndex].Count)];

                if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_BRINGDOWN)
                {
                    // Once the cap is reached or the goal is met, a BringDown_1 template is
                    // spawned as a Random-colored Normal block instead, e.g. when
                    // bringdownObjectCount equals bringDownMaxCount.
                    if (isAbleMaxkBringDownBlock() == false)
                    {
                        if (tempType.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
                        {
                            isChange = true;
                            tempType.blockType = HexaObjectDefine.BlockType.Normal;
                            tempType.obstacleType = HexaObjectDefine.ObstacleType.None;
                            tempType.colorType = HexaObjectDefine.ColorType.Random;
                        }
                    }
                    else
                    {
                        // In a flagged column with room under the cap, the original fields are
                        // saved, the template is spawned as BringDown_1, and bringdownObjectCount
                        // goes up by one.
                        if (Singleton<GameManager>.Instance.isBringLineDown[candyTypeIndex] == true)
                        {
                            isRevert = true;
                            testType = tempType;
                            revertBlockType = tempType.blockType;
                            revertObstacleType = tempType.obstacleType;
                            revertColorType = tempType.colorType;

                            tempType.blockType = HexaObjectDefine.BlockType.None;
                            tempType.obstacleType = HexaObjectDefine.ObstacleType.BringDown_1;
                            tempType.colorType = HexaObjectDefine.ColorType.None;
                            Singleton<GameManager>.Instance.bringdownObjectCount += 1;
                        }
                    }
                }
            }
        }
        else
        {
            // Same random pick and bring-down handling as the queue-empty path above, used when no
            // queue exists at all.
            tempType = Singleton<GameManager>.Instance.GetRandomBlockList[candyTypeIndex][UnityEngine.Random.Range(0, Singleton<GameManager>.Instance.GetRandomBlockList[candyTypeIndex].Count)];

            if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_BRINGDOWN)
            {
                if (isAbleMaxkBringDownBlock() == false)
                {
                    if (tempType.obstacleType == HexaObjectDefine.ObstacleType.BringDown_1)
                    {
                        isChange = true;
                        tempType.blockType = HexaObjectDefine.BlockType.Normal;
                        tempType.obstacleType = HexaObjectDefine.ObstacleType.None;
                        tempType.colorType = HexaObjectDefine.ColorType.Random;
                    }
                }
                else
                {
                    if (Singleton<GameManager>.Instance.isBringLineDown[candyTypeIndex] == true)
                    {
                        isRevert = true;
                        testType = tempType;
                        revertBlockType = tempType.blockType;
                        revertObstacleType = tempType.obstacleType;
                        revertColorType = tempType.colorType;

                        tempType.blockType = HexaObjectDefine.BlockType.None;
                        tempType.obstacleType = HexaObjectDefine.ObstacleType.BringDown_1;
                        tempType.colorType = HexaObjectDefine.ColorType.None;
                        Singleton<GameManager>.Instance.bringdownObjectCount += 1;
                    }
                }
            }
        }

        

        Transform goTranform = null;

        // isSub stays 0 for SpawnBlocks, so the block is registered in the main BlockDataList,
        // which is where SelectBlockData reads it back below.
        if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
            goTranform = SpawnBlocks(posX, posY, tempType.colorType, tempType.blockType, tempType.obstacleType, tempType.modeIndex, HexaObjectDefine.ObstacleLayerType.None, Singleton<CreateManager>.Instance.Blocks);
        else
            goTranform = SpawnBlocks(posX, posY, tempType.colorType, tempType.blockType, tempType.obstacleType, tempType.modeIndex, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount-1].transform);

        // Any running tween on the pooled transform is killed. The block is then placed at the
        // grid position of row posY - 1, so SetTargetSlot moves it into (posX, posY).
        goTranform.DOKill(false);
        goTranform.localPosition = Singleton<ObjectUtils>.Instance.GetPos(posX, posY - 1);

        // Reads back the block at the target cell; if the cell was already occupied,
        // InsertBlockData kept the old block and that one is the one targeted.
        HexaObject tempBlock = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);

        DataPos dataPos = new DataPos();
        dataPos.x = posX;
        dataPos.y = posY;

        tempBlock.hexaObjectMoveController.SetTargetSlot(dataPos);
        
        // A template that was turned into a Normal block is set back to BringDown_1 with
        // BlockType.None and ColorType.None, not to saved values; the flagged-column case restores
        // its three saved fields exactly.
        if(isChange == true)
        {
            tempType.blockType = HexaObjectDefine.BlockType.None;
            tempType.obstacleType = HexaObjectDefine.ObstacleType.BringDown_1;
            tempType.colorType = HexaObjectDefine.ColorType.None;
        }

        if(isRevert == true)
        {
            testType.blockType = revertBlockType;
            testType.obstacleType = revertObstacleType;
            testType.colorType = revertColorType;
        }
    }

    /// <summary>
    /// True while fewer bring-down objects have been counted than GamePlay.bringDownMaxCount and
    /// GoalManager still needs at least one. For example, count 2, max 3, goal 1 gives true, while
    /// count 3 gives false.
    /// </summary>
    bool isAbleMaxkBringDownBlock()
    {
        if (Singleton<GameManager>.Instance.bringdownObjectCount < Singleton<GamePlay>.Instance.bringDownMaxCount && Singleton<GoalManager>.Instance.bringDownCount > 0)
        {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Appends without a duplicate check; CheckAddMakinBlockPosition reports membership.
	/// </summary>
	public void AddMakingBlockPos(int posX, int posY) {
		makeGameBlockPositionList.Add(new DataPos { x = posX, y = posY });
	}

    /// <summary>
    /// Scans the whole list and returns true if any stored making cell equals (x, y).
    /// </summary>
    public bool CheckAddMakinBlockPosition(int x, int y)
    {
        bool result = false;
        for (int i = 0; i < makeGameBlockPositionList.Count; i++)
        {
            if(makeGameBlockPositionList[i].x == x && makeGameBlockPositionList[i].y == y)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// If either coordinate is -1 (the default), adds six fixed making cells: (1,0), (2,0), (3,0),
    /// (0,1), (1,1) and (2,1). Otherwise it adds only (X, Y).
    /// </summary>
    public void SetMakingBlockPositions(int X = -1, int Y = -1)
    {
        if (X == -1 || Y == -1)
        {
            AddMakingBlockPos(1, 0);
            AddMakingBlockPos(2, 0);
            AddMakingBlockPos(3, 0);
            AddMakingBlockPos(0, 1);
            AddMakingBlockPos(1, 1);
            AddMakingBlockPos(2, 1);
        }
        else
        {
            AddMakingBlockPos(X, Y);
        }
    }

    /// <summary>
    /// Replaces the block at (posX, posY) with a new special block of blockType and colorType. The
    /// old block is deleted at once, and the new one is spawned on the current board's parent and
    /// reset with InitMoving. Each source block plays its match effect toward it, and a per-type
    /// creation effect runs: the block is shown again after a delay, and at 0.5 s OnComplete runs,
    /// isDropStart is set and the effect is despawned. For a blockType other than the rockets, TNT,
    /// Boomerang and UFO no timer runs, so OnComplete is not called and isDropStart is not set.
    /// </summary>
    public void MakeSpecialBlock(HexaObjectDefine.ColorType colorType, HexaObjectDefine.BlockType blockType, List<HexaObject> sourceBlocks, int posX, int posY, Action OnComplete = null) {
        HexaObject srcBlock = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);

        if (srcBlock != null)
        {
            // InsertBlockData only fills an empty cell, so the new block is registered only if
            // DeleteImmediatelyOnly has cleared this one.
            Singleton<DestroyManager>.Instance.DeleteImmediatelyOnly(srcBlock);
        }

        Transform goTransform = null;

        if (Singleton<GameManager>.Instance.showedSubLevelCount == 0)
            goTransform = SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<CreateManager>.Instance.Blocks);
        else
            goTransform = SpawnBlocks(posX, posY, colorType, blockType, HexaObjectDefine.ObstacleType.None, 0, HexaObjectDefine.ObstacleLayerType.None, Singleton<GameManager>.Instance.SubBlocks[Singleton<GameManager>.Instance.showedSubLevelCount-1].transform);

        if(goTransform != null)
            goTransform.GetComponent<HexaObjectMoveController>().InitMoving();

        // The cell is read again so that scoring below credits whichever block the dictionary now
        // holds there.
        srcBlock = Singleton<CreateManager>.Instance.SelectBlockData(posX, posY);

        if(sourceBlocks != null)
        {
            for (int i = 0; i < sourceBlocks.Count; i++)
            {
                Singleton<DestroyManager>.Instance.ShowSpecialEffectMatch(sourceBlocks[i], goTransform);
            }
        }
        

        // Rocket: one rocket-create quest and 100 points, with a creation animation chosen by
        // direction. The block stays hidden until the 0.5 s callback, which runs OnComplete before
        // setting isDropStart.
        if (blockType == HexaObjectDefine.BlockType.HorizontalRocket ||
            blockType == HexaObjectDefine.BlockType.VerticalRocket) {
            GameGlobalData.quest_rocket_create += 1;
            Singleton<ScoreManager>.Instance.AddScore(100, srcBlock);

            AudioManager.PlayEffect(SoundCommon.ROCKET_CREATIVE);

            Transform createFX = null;
            createFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockRocket");
            createFX.GetComponent<SpecialAniControl>().SetImage(blockType, colorType, posX, posY);

            if (blockType == HexaObjectDefine.BlockType.HorizontalRocket)
            {
                createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketCreationV_2");
            }
            else
            {
                createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockRocketCreationH_2");
            }

            createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(posX, posY);
            createFX.localScale = new Vector3(1, 1, 1);

            goTransform.GetComponent<HexaObject>().SetActive(false);

            Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                if (OnComplete != null) {
                    OnComplete();
                }
                if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
                    PoolManager.Pools["Ingame_Special"].Despawn(createFX);
                goTransform.GetComponent<HexaObject>().SetActive(true);
                GameGlobalData.isDropStart = true;
            });
        }
        else if (blockType == HexaObjectDefine.BlockType.TNT) {
            // TNT: 150 points. Here isDropStart is set before OnComplete runs, the reverse of the
            // rocket order.
            GameGlobalData.quest_tnt_create += 1;
            Singleton<ScoreManager>.Instance.AddScore(150, srcBlock);
            Transform createFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockTNT");
            createFX.GetComponent<SpecialAniControl>().SetImage(blockType, colorType, posX, posY);
            createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockTNTCreation2");
            createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(posX, posY);
            createFX.localScale = new Vector3(1, 1, 1);

            AudioManager.PlayEffect(SoundCommon.TNT_ACTION);

            goTransform.GetComponent<HexaObject>().SetActive(false);

            // TicksPerSecond (10,000,000) times 0.467 gives 4,670,000 ticks, so the TNT block
            // reappears at about 0.467 s, just before the 0.5 s cleanup.
            var onealphaTime = new TimeSpan((long)(TimeSpan.TicksPerSecond * 0.46700000762939453));
            Observable.Timer(onealphaTime)
                .Subscribe(_ =>
                {
                    goTransform.GetComponent<HexaObject>().SetActive(true);
                });

            Observable.Timer(System.TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    GameGlobalData.isDropStart = true;
                    if (OnComplete != null) {
                        OnComplete();
                    }
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
                        PoolManager.Pools["Ingame_Special"].Despawn(createFX);
                });

        }
        else if (blockType == HexaObjectDefine.BlockType.Boomerang) {
            GameGlobalData.quest_boomerang_create += 1;
            AudioManager.PlayEffect(SoundCommon.ROCKET_CREATIVE);
            Singleton<ScoreManager>.Instance.AddScore(120, srcBlock);

            Transform createFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_Block2x2");
            createFX.GetComponent<SpecialAniControl>().SetImage(blockType, colorType, posX, posY);
            createFX.GetComponent<SpecialAniControl>().SetAnimation("Block2x2Creation2");
            goTransform.GetComponent<HexaObject>().SetActive(false);
            createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(posX, posY);
            createFX.localScale = new Vector3(1, 1, 1);


            // 0.3 s is 3,000,000 ticks; the Boomerang block becomes visible then, 0.2 s before
            // OnComplete.
            var onealphaTime = new TimeSpan((long)(TimeSpan.TicksPerSecond * 0.30000001192092896));
            Observable.Timer(onealphaTime)
                .Subscribe(_ =>
                {
                    goTransform.GetComponent<HexaObject>().SetActive(true);
                });

            Observable.Timer(System.TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    if (OnComplete != null) {
                        OnComplete();
                    }
                    GameGlobalData.isDropStart = true;
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
                        PoolManager.Pools["Ingame_Special"].Despawn(createFX);
                });
        }
        else if (blockType == HexaObjectDefine.BlockType.UFO)
        {
            // UFO: 300 points, and the effect gets no SetImage call. The block is not hidden here;
            // the 0.4 s timer (4,000,000 ticks) still sets it active.
            GameGlobalData.quest_ufo_create += 1;
            Singleton<ScoreManager>.Instance.AddScore(300, srcBlock);
            Transform createFX = PoolManager.Pools["Ingame_Special"].Spawn("FX_BlockWild");
            createFX.GetComponent<SpecialAniControl>().SetAnimation("BlockWildCreation2");
            createFX.localPosition = Singleton<ObjectUtils>.Instance.GetPosFX(posX, posY);
            createFX.localScale = new Vector3(1, 1, 1);

            AudioManager.PlayEffect(SoundCommon.WILD_CREATION);

            var onealphaTime = new TimeSpan((long)(TimeSpan.TicksPerSecond * 0.4000000059604645));
            Observable.Timer(onealphaTime)
                .Subscribe(_ =>
                {
                    goTransform.GetComponent<HexaObject>().SetActive(true);
                });

            Observable.Timer(System.TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    if (OnComplete != null) {
                        OnComplete();
                    }
                    GameGlobalData.isDropStart = true;
                    if (PoolManager.Pools["Ingame_Special"].IsSpawned(createFX))
                        PoolManager.Pools["Ingame_Special"].Despawn(createFX);
                });
        }
    }
}
