// Namespace named by a using directive in LevelClearPopup.cs; it holds no types.
namespace FX2D
{
}
