/// <summary>
/// Trophy results of a level, compared with ScoreManager.TrophyIndex (0 = no trophy, 1..3 = trophies reached).
/// </summary>
public static class LEVEL_RESULT
{
    public const int TROPHY_NO = 0;
}
