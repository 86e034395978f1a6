/// <summary>
/// One-clear event definitions.
/// </summary>
public class OneClearInfo
{
    /// <summary>
    /// Booster step lost when a one-clear level failed (GameGlobalData.oneClearInfo.boosterFailedStep); NONE = nothing lost.
    /// </summary>
    public enum Booster
    {
        /// <summary>
        /// Zero is the default value, so an unset step loses nothing.
        /// </summary>
        NONE = 0,
    }
}
