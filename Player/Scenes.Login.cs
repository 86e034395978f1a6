// The Login part of the start's scene list and prefab table.
public static partial class Scenes
{
    static void AddLogin()
    {
        Scene("Login", "Login");
    }
}
