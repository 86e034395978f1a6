/// <summary>
/// What made the board shake; BoardShaker looks up the matching ShakeInfo (delay, duration, strength) in ShakeBoardData.
/// </summary>
public enum ShakeType
{
    /// <summary>
    /// Each value needs its own ShakeInfo in ShakeBoardData.
    /// </summary>
    ROCKET_X_ROCKET,
    TNT,
    UFO_X_UFO,
    TNT_X_TNT,
    TNT_X_ROCKET,
    TURTLE,
}
