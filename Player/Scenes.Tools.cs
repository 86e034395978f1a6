// The Tools part of the start's scene list and prefab table.
public static partial class Scenes
{
    static void AddTools()
    {
        Scene("MapToolScene3", "TestStart");
        Scene("PoolTest", "mainTest");
    }
}
