/*
 * Holds a cell's index, grid position, tile type and top-layer marker, which TileObject reads and
 * changes.
 */
using UnityEngine;

public class TileObjectAttribute : MonoBehaviour
{
    public int tileIndex;

    public int x;
    public int y;
    
    public float createBlockVelocity;

	public TileObjectDefine.TileType tileType = TileObjectDefine.TileType.Blank;
    public TileObjectDefine.TopLayerType topLayerType = TileObjectDefine.TopLayerType.None;
}
