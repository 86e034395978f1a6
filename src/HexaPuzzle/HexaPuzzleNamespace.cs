// Namespace named by a using directive in MatchManager.cs; it holds no types.
namespace HexaPuzzle
{
}
