/// <summary>
/// Where the player is with a hard level: NONE (normal level), ENTERING (a hard level is being loaded/played)
/// and SUCCESSED (the hard level was cleared). Kept in GameGlobalData.hardLevelLoaderType.
/// </summary>
public enum HardLevelLoaderType
{
    NONE,
    ENTERING,
    SUCCESSED,
}
