// Stand-in for Unity's UnityEngine.Networking and UnityEngine.SocialPlatforms namespaces, which scripts import but never use.
namespace UnityEngine.Networking
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespacePlaceholder { }
}
