// The Content part of the start's prefab table.
public static partial class Scenes
{
    static void AddContent()
    {
    }
}
