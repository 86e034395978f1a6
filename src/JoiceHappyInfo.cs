using System;

/// <summary>
/// Joyce's happiness state in the game init data (ResultObj.joyce_happiness).
/// </summary>
[Serializable]
public class JoiceHappyInfo
{
}
