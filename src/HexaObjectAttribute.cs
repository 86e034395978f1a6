/*
 * Holds one board object's settings as plain public fields: its color, block, obstacle and layer
 * types, its grid cell in x and y, and flags such as isDropAble that the move controller reads to
 * decide which blocks fall.
 */
using UnityEngine;

public class HexaObjectAttribute : MonoBehaviour {
  public HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
  public HexaObjectDefine.BlockType blockType;
  public HexaObjectDefine.ObstacleType obstacleType;
  public HexaObjectDefine.ObstacleLayerType obstacleLayerType;
  public int x;
  public int y;
  public int modeIndex;
  public bool isSpecialBlock;
  public bool isRemoveAble;
  public bool isSwapAble;
  public bool isShuffleAble;
  public bool isDropAble;
  public bool isObstacle;
  public bool isCombinedObstacleAndBlock;
  public bool isAround;
  public bool isPoint;
  public bool isChangePogo;
}
