/// <summary>
/// Game-wide enums used in game results and popups.
/// </summary>
public class GameEnum
{
    /// <summary>Why a level ended, sent as resultreason with the game result (1 no move, 2 play time over, 3 player quit).</summary>
    public enum ContinueType
    {
        PLAYTIME_OVER = 2,
    }

    /// <summary>Obstacle layer values of a block (HexaObjectAttribute.obstacleLayerType).</summary>
    public static class ObstacleLayerType
    {
        public const HexaObjectDefine.ObstacleLayerType NORMAL = HexaObjectDefine.ObstacleLayerType.None;   // no layer on the block
    }

    /// <summary>
    /// Groups starter pack values. Status numbers are explicit and not sequential, so a new member
    /// needs its own number and must not reuse or shift Continue.
    /// </summary>
    public class StarterPack
    {
        /// <summary>Where the starter pack popup was opened from (NetworkManager.popupLocation, STARTER_PACKAGE_M POPUP_LOCATION).</summary>
        public enum Status
        {
            Continue = 6,   // "5Moves_Try_Level_Fail_Slide": the continue popup after a failed level
        }
    }
}
