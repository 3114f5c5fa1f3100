// Stand-in for UnityEngine.WWW: only EscapeURL, the same as UnityWebRequest.EscapeURL.
namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) => Networking.UnityWebRequest.EscapeURL(s);
    }
}
