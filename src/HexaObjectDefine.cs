/*
 * Declares the enumerations that classify a board object by color, block kind, obstacle kind and
 * obstacle layer, plus two holders of constant aliases for layer values.
 */
using UnityEngine;

public class HexaObjectDefine {
  public enum ColorType {
    None = -1,
    Random =  0,
    Red,
    Orange,
    Yellow,
    Green,
    Blue,
    Purple,
    Pink,

    /// <summary>
    /// Red through Pink are 1 to 7, so COLOR_MAX is 8 and the members after it start at 9.
    /// </summary>
    COLOR_MAX,

    Colorless,
    M_1,
    ColorLock,
    NeedCheck,
    TNT,
    All,
    /// <summary>
    /// NONE is 15, a different value from None, which is -1.
    /// </summary>
    NONE
  };

  public enum BlockType {
    Fake = -1,
    None,
    Normal,
    Boomerang,
    HorizontalRocket,
    VerticalRocket,
    TNT,
    RandomRocket,
    UFO,

    BLOCK_MAX
  };

  public enum ObstacleType {
    None,
    WoodBlock,
    JackInTheBox,
    TeddyBear,
    Shield,
    Bunny,
    MiddleLayerObstacle,
    BringDown_1,
    SplashTile,
    ButtonBlock
  };

  public enum ObstacleLayerType {
    None = 0,
    Clay_1 = 1,
    Clay_2 = 2,
    Pack_1 = 3,
    Pack_2 = 4,
    Pack_3 = 5,
    Pack_4 = 6,
    Pack_5 = 7,
    Jandi_1 = 8,
    Jandi_2 = 9,
    Jandi_3 = 10,
    Jandi_4 = 11,
    Jandi_5 = 12,
    Clay_3 = 13,
    Clay_4 = 14,
    UpLayer = 15,     // a layer lying over the block
    /// <summary>
    /// Normal shares the value 0 with None, so the two compare equal.
    /// </summary>
    Normal = None     // no layer
  };

  // The layer names some scripts use for ObstacleLayerType values
  public static class ObstacleLayer {
    public const ObstacleLayerType Top = ObstacleLayerType.UpLayer;
  }

  public static class obstacleLayerTypes {
    public const ObstacleLayerType none = ObstacleLayerType.None;
  }
}
