// Stand-in for outside namespaces that the game's files only name in a using line
// (MasterAudio, LitJson, Unity.Linq, TinyWeb, TapticPlugin, Unity's SocialPlatforms, Playables, Serialization).
// A namespace is seen from another assembly only through a type in it, hence one empty marker type each.

namespace DarkTonic.MasterAudio
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace LitJson
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace Unity.Linq
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace TinyWeb
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace TapticPlugin
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms.Impl
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace UnityEngine.Playables
{
	internal static class UsingOnlyNamespaceMarker { }
}

namespace UnityEngine.Serialization
{
	internal static class UsingOnlyNamespaceMarker { }
}
