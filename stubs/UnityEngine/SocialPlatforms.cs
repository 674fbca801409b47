// Stand-in for Unity's social platform namespaces: IAPManager only names them in `using` lines.
namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsNamespace { }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal static class GameCenterNamespace { }
}
