using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

/// <summary>
/// Shared helpers: timestamps and their text, the game's seeded random numbers, small math and
/// hierarchy lookups, and plain answers about the device.
/// </summary>
public static class Utils
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // Server time minus the device clock in seconds, known once the server has answered.
    private static long serverTimeOffset;
    private static bool serverTimeKnown;

    private static uint randomSeed = (uint)Environment.TickCount;

    /// <summary>
    /// A lerp factor of 1 for each 60 Hz frame of real time, so smoothing keeps its speed at any
    /// frame rate and while the game is paused.
    /// </summary>
    public static float UnscaledDeltaLerp
    {
        get { return Time.unscaledDeltaTime * 60f; }
    }

    #region Time

    /// <summary>
    /// Seconds since 1970-01-01 UTC by the device clock.
    /// </summary>
    public static long getSystemTimestamp()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }

    public static long getLocalTimestamp()
    {
        return getSystemTimestamp();
    }

    /// <summary>
    /// Asks the game server for its time. Once it answers, getServerToLocalTimestamp follows the
    /// server's clock; until then, and offline, it is the device clock.
    /// </summary>
    public static void initializeSystemTime()
    {
        if (ZalviToServer.inst == null || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // The server answers in milliseconds since 1970.
        ZalviToServer.inst.GetServerTime(serverTime =>
        {
            serverTimeOffset = serverTime / 1000 - getSystemTimestamp();
            serverTimeKnown = true;
        }, () => { });
    }

    public static long getServerToLocalTimestamp()
    {
        return serverTimeKnown ? getSystemTimestamp() + serverTimeOffset : getLocalTimestamp();
    }

    public static DateTime getServerToLocalDateTime()
    {
        return getDateTimeFromTimestamp(getServerToLocalTimestamp());
    }

    /// <summary>
    /// The timestamp as the device's local date and time.
    /// </summary>
    public static DateTime getDateTimeFromTimestamp(long timestamp)
    {
        return UnixEpoch.AddSeconds(timestamp).ToLocalTime();
    }

    /// <summary>
    /// A date without a kind counts as local time, e.g. a midnight built from
    /// getDateTimeFromTimestamp.
    /// </summary>
    public static long getTimestampFromDatetime(DateTime dateTime)
    {
        return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }

    /// <summary>
    /// "01:02:03". Without alwaysShowHours the hours are left out while zero: "02:03".
    /// </summary>
    public static string timeInSecondsToHMS(long seconds, bool alwaysShowHours = true)
    {
        long hours = seconds / 3600;
        if (hours > 0 || alwaysShowHours)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", hours, seconds / 60 % 60, seconds % 60);
        }

        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// "02:03"; the minutes are not capped, so 3600 gives "60:00".
    /// </summary>
    public static string timeInSecondsToMS(int seconds)
    {
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// Days, hours, minutes and seconds as "1d 2h": units counts the units shown from the largest
    /// one that is not zero, and skipZeroUnits leaves out the zero ones among them, so 90061 s
    /// with 3 units gives "1d 1h 1m" and 86460 s with 3 units and skipping gives "1d 1m".
    /// </summary>
    public static string timeInSecondsToDHMS(long seconds, int units = 2, bool skipZeroUnits = false)
    {
        long[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
        string[] names = { "d", "h", "m", "s" };

        int first = 0;
        while (first < values.Length - 1 && values[first] == 0)
        {
            first++;
        }

        List<string> parts = new List<string>();
        for (int i = first; i < values.Length && i < first + units; i++)
        {
            if (skipZeroUnits && values[i] == 0)
            {
                continue;
            }

            parts.Add(values[i] + names[i]);
        }

        return parts.Count > 0 ? string.Join(" ", parts) : "0" + names[names.Length - 1];
    }

    #endregion

    #region Random

    /// <summary>
    /// The seed is the whole state of the game's own generator, so a seed read with getRandomSeed
    /// and set back later continues the same sequence.
    /// </summary>
    public static void setRandomSeed(uint seed)
    {
        randomSeed = seed;
    }

    public static uint getRandomSeed()
    {
        return randomSeed;
    }

    private static uint nextRandom()
    {
        // Mulberry32: the state moves by a fixed odd step and the output mixes it, so every seed,
        // 0 included, gives a full sequence.
        randomSeed += 0x6D2B79F5u;
        uint z = randomSeed;
        z = (z ^ (z >> 15)) * (z | 1u);
        z ^= z + (z ^ (z >> 7)) * (z | 61u);
        return z ^ (z >> 14);
    }

    /// <summary>
    /// 0 to max - 1 from the seeded generator.
    /// </summary>
    public static int random(int max)
    {
        return (int)(((ulong)nextRandom() * (ulong)max) >> 32);
    }

    /// <summary>
    /// 0 (inclusive) to max (exclusive) from the seeded generator.
    /// </summary>
    public static float random(float max)
    {
        return (nextRandom() >> 8) / 16777216f * max;
    }

    public static T randomFromArray<T>(T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// An index picked with chances proportional to the weights; -1 for an empty list.
    /// </summary>
    public static int PickRandomIndex(List<float> weights)
    {
        float total = 0f;
        int lastPickable = weights.Count - 1;
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] > 0f)
            {
                total += weights[i];
                lastPickable = i;
            }
        }

        float pick = UnityEngine.Random.value * total;
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] > 0f)
            {
                pick -= weights[i];
                if (pick < 0f)
                {
                    return i;
                }
            }
        }

        return lastPickable;
    }

    #endregion

    #region Math

    /// <summary>
    /// Maps value from the range [fromMin, fromMax] onto [toMin, toMax], without clamping.
    /// </summary>
    public static float ScaleValue(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
    }

    /// <summary>
    /// segments + 1 points of a flat circle around center; the last point repeats the first so a
    /// line through them closes.
    /// </summary>
    public static Vector3[] getCirclePoints(Vector3 center, float radius, int segments)
    {
        Vector3[] points = new Vector3[segments + 1];
        for (int i = 0; i <= segments; i++)
        {
            float angle = i * Mathf.PI * 2f / segments;
            points[i] = center + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
        }

        return points;
    }

    /// <summary>
    /// The ground plane position: x and z.
    /// </summary>
    public static Vector2 v3To2(Vector3 vector)
    {
        return new Vector2(vector.x, vector.z);
    }

    public static bool isInArray<T>(T value, T[] array)
    {
        return Array.IndexOf(array, value) >= 0;
    }

    public static bool isHealthTypeInArray(HealthType type, HealthType[] types)
    {
        return isInArray(type, types);
    }

    /// <summary>
    /// "1, 2,3" gives { 1, 2, 3 }.
    /// </summary>
    public static int[] getArrayOfIntsFromString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new int[0];
        }

        string[] parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        int[] result = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = int.Parse(parts[i].Trim());
        }

        return result;
    }

    /// <summary>
    /// "1.2.3" gives 1000200030000, so versions compare as numbers. Up to four parts of up to
    /// 9999 each count; a missing or unreadable part is 0.
    /// </summary>
    public static long VersionStringToLong(string version)
    {
        string[] parts = string.IsNullOrEmpty(version) ? new string[0] : version.Split('.');
        long result = 0;
        for (int i = 0; i < 4; i++)
        {
            long part = 0;
            if (i < parts.Length)
            {
                long.TryParse(parts[i].Trim(), out part);
            }

            result = result * 10000 + part;
        }

        return result;
    }

    /// <summary>
    /// Runs the trials in order until one fills data and returns true; a trial that throws counts
    /// as failed.
    /// </summary>
    public static bool SequencedTrials<T>(T data, params Func<T, bool>[] trials)
    {
        foreach (Func<T, bool> trial in trials)
        {
            try
            {
                if (trial(data))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message);
            }
        }

        return false;
    }

    #endregion

    #region Objects

    /// <summary>
    /// The first object named name below parent, searched depth first; null if there is none.
    /// </summary>
    public static GameObject findGameObjectRecursively(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }

            GameObject found = findGameObjectRecursively(child, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    public static Canvas findParentCanvas(GameObject gameObject)
    {
        return gameObject.GetComponentInParent<Canvas>();
    }

    /// <summary>
    /// Adds a non-positional source with the clip and mixer group; it does not start playing.
    /// </summary>
    public static AudioSource add2DAudioSource(GameObject gameObject, AudioMixerGroup group, AudioClip clip, bool loop)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.outputAudioMixerGroup = group;
        source.loop = loop;
        source.spatialBlend = 0f;
        return source;
    }

    /// <summary>
    /// On high density screens a finger moves many pixels during a tap, so the drag threshold is
    /// scaled from 160 dpi to keep taps from turning into swipes.
    /// </summary>
    public static void FixTapSwipeProblem()
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null || Screen.dpi <= 0f)
        {
            return;
        }

        eventSystem.pixelDragThreshold = Mathf.Max(eventSystem.pixelDragThreshold, (int)(eventSystem.pixelDragThreshold * Screen.dpi / 160f));
    }

    #endregion

    #region Device

    public static void ForceQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the platform's own dialog with one button. Tapping it runs onButton; closing the
    /// dialog otherwise runs onDismiss.
    /// </summary>
    public static void showNativePopup(string title, string message, string buttonText, Action onButton, Action onDismiss)
    {
        MNPopup popup = new MNPopup(title, message);
        popup.AddAction(buttonText, () =>
        {
            if (onButton != null)
            {
                onButton();
            }
        });
        popup.AddDismissListener(() =>
        {
            if (onDismiss != null)
            {
                onDismiss();
            }
        });
        popup.Show();
    }

    public static AppStore GetCurrentAppStore()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? AppStore.AppleAppStore : AppStore.GooglePlay;
    }

    public static string GetCurrentStoreName()
    {
        return GetCurrentAppStore() == AppStore.AppleAppStore ? AppleAppStore.Name : GooglePlay.Name;
    }

    /// <summary>
    /// The Android API level; 0 on any other platform.
    /// </summary>
    public static int GetSDKLevel()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return 0;
        }

        using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return version.GetStatic<int>("SDK_INT");
        }
    }

    /// <summary>
    /// Whether the activity class ships with the app; ad blockers strip ad activities. Only an
    /// Android player can look, so elsewhere nothing counts as stripped.
    /// </summary>
    public static bool IsAndroidActivityAlive(string activityClassName)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return true;
        }

        try
        {
            using (new AndroidJavaClass(activityClassName))
            {
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Whether the Swrve service has its remote resources, which SWRVE reads its attributes from.
    /// </summary>
    public static bool isSwrveInitializedAndDownloadedResources()
    {
        return SwrveResources.IsLoaded;
    }

    /// <summary>
    /// Runs the store's restore of owned purchases again, e.g. for a fresh profile.
    /// </summary>
    public static void repeatAutoRestore()
    {
        ShopPurchaser purchaser = UnityEngine.Object.FindObjectOfType<ShopPurchaser>();
        if (purchaser != null)
        {
            purchaser.RestorePurchases();
        }
    }

    #endregion
}
