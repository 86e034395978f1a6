// Named by a using directive of NetworkManager.cs; no type of it is used.
namespace BeldeRio.Utils
{
}
