// The Lobby part of the start's scene list and prefab table.
public static partial class Scenes
{
    static void AddLobby()
    {
        Scene("Lobby", "Lobby");
    }
}
