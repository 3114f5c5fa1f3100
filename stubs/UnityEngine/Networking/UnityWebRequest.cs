// Stand-in for UnityEngine.Networking.UnityWebRequest: only EscapeURL (UTF-8 percent-encoding, + for space).
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public static string EscapeURL(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}
