// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: no social platform is signed in on this device, so a sign-in answers signed out.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ILocalUser localUser { get; } = new SignedOutUser();

        class SignedOutUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: sign-in answered signed out");
                callback?.Invoke(false);
            }
        }
    }
}
