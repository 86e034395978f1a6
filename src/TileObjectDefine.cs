/*
 * Holds the tile enums. TileType starts at 100, the middle layer at 0 and TopLayerType at 200, so
 * the three value ranges never overlap.
 */
using UnityEngine;

public class TileObjectDefine : MonoBehaviour
{
    public enum TileType
    {
        /// <summary>
        /// Later members count up by one, so Tile_Normal is 101 and TILE_MAX is 108.
        /// </summary>
        Blank = 100,
        Tile_Normal,
        Sand_Tile_Lv1,
        Sand_Tile_Lv2,
        Sand_Tile_Lv3,
        Sand_Tile_Lv4,
        Splash_Tile,
        Bringdown_Tile,
        TILE_MAX
    }

    public enum TileMiddleLayerType
    {
        Blank = 0,
        Tile_toy_1,
        Tile_toy_2,
        Tile_toy_3,
        Tile_toy_4,
        Tile_toy_5,
        Tile_toy_6,
        Tile_toy_7,
        Tile_toy_8,
        Tile_toy_9,
    }

    public enum TopLayerType
    {
        /// <summary>
        /// Warp_Start is 202 and Warp_End is 203.
        /// </summary>
        None = 200,
        Drop_Point,
        Warp_Start,
        Warp_End,
        Wall,
    }
}
