// Namespace named by a using directive in the WelcomeBack popups; it holds no types.
namespace LanroRo.Popups
{
}
