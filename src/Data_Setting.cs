// Target of `using static Data_Setting;` in MatchManager.cs; it holds no members.
public static class Data_Setting
{
}
