using System;

/// <summary>
/// One toy of the toy list in the game init data (ResultObj.toyList).
/// </summary>
[Serializable]
public class ToyListInfo
{
}
