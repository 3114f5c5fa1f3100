// Stand-in for UnityEngine.Application: a Linux player on this machine; folders from environment variables; OpenURL is recorded and Quit logged, not acted on.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";
        public const string TemporaryCachePathVariable = "UNITY_TEMPORARY_CACHE_PATH";
        public const string OfflineVariable = "UNITY_OFFLINE";

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static NetworkReachability? reachability;

        public static string persistentDataPath => Folder(PersistentDataPathVariable, "persistent");
        public static string temporaryCachePath => Folder(TemporaryCachePathVariable, "cache");
        /// <summary>
        /// Unity's Linux player reports its executable's _Data folder, while this reports the
        /// application base directory.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// This is always 1.0, whereas Unity reports the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static string identifier => "com.zalvito.modernpioneer";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;

        // The device's language; settable by tests and the host.
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // Online unless UNITY_OFFLINE is set (not "0") or a test or the host sets a value.
        public static NetworkReachability internetReachability
        {
            get
            {
                if (reachability.HasValue) return reachability.Value;
                string offline = Environment.GetEnvironmentVariable(OfflineVariable);
                return string.IsNullOrEmpty(offline) || offline == "0"
                    ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : NetworkReachability.NotReachable;
            }
            set => reachability = value;
        }

        public static string lastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit() => Quit(0);

        // Saves PlayerPrefs as the player does on quit; the process keeps running.
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
            PlayerPrefs.Save();
        }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            delegateMethod?.Invoke(string.Empty, false, "No advertising identifier on this device");
            return true;
        }

        static string Folder(string variable, string leaf)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
            {
                string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                path = Path.Combine(root, identifier, leaf);
            }
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
