// Stand-in for the Facebook SDK (Facebook.Unity): no account on this device; a login answers signed out.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
    }

    public static class FB
    {
        public static bool IsLoggedIn => false;

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: login (" + string.Join(", ", permissions) + ") answered signed out");
            callback?.Invoke(new SignedOut());
        }

        public static void LogOut()
        {
        }

        class SignedOut : ILoginResult
        {
        }
    }
}
