using System;

/// <summary>
/// A tutorial flag of the player as the server logs it (logTutorial of the game init data):
/// type is a GameConstant.FlagType, flag its value.
/// </summary>
[Serializable]
public class TutorialFlag
{
    /// <summary>
    /// Public fields on a Serializable class let Unity's serializers fill them from data.
    /// </summary>
    public int type;
    public int flag;
}
