// Stand-in for UnityEngine.SocialPlatforms (GameCenterPlatform): only the namespaces that src's using lines name; no sign-in.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}
