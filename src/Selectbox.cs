using UnityEngine;

/// <summary>
/// Cell position on the board; type holds one of the codes 1 to 7 listed below.
/// </summary>
[System.Serializable]
public class MiddleObject
{
    public int x;
    public int y;
    public int type;
    //type 1 -> 족자
    //type 2 -> 오지항아리
    //type 3 -> 거울받침대
    //type 4 -> 소원의 돌
    //type 5 -> 가마솥
    //type 6 -> 아궁이
    //type 7 -> 웅덩이
}
