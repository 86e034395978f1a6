// Named by a using directive of GameGlobalData.cs; no type of it is used.
namespace Core.GameData
{
}
