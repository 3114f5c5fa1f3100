/*
 * Wraps persistent player data behind static properties, each keyed by the name of a GameSaveType
 * value. Most values go through CryptoPrefs, while UpdatePage, LogLevel, FrameRate and
 * LastLotteryTime use PlayerPrefs, so ClearSaveData leaves those four in place. User records are
 * stored per user id under the UserInfo key prefix. A second group of helpers writes, reads and
 * deletes text files, and reports success or failure through optional callbacks instead of return
 * values or exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class SaveManager : MonoBehaviour
{
    public static int GameConsole
    {
        get => CryptoPrefs.GetInt(GameSaveType.Console.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.Console.ToString(), value);
    }

    public static int GameVersion
    {
        get => CryptoPrefs.GetInt(GameSaveType.Version.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.Version.ToString(), value);
    }
    
    public static int GameChannel
    {
        get => CryptoPrefs.GetInt(GameSaveType.Channel.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.Channel.ToString(), value);
    }
    
    public static int GameMode
    {
        get => CryptoPrefs.GetInt(GameSaveType.GameMode.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.GameMode.ToString(), value);
    }

    public static int GameLanguage
    {
        get => CryptoPrefs.GetInt(GameSaveType.Language.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.Language.ToString(), value);
    }

    public static int Played
    {
        get => CryptoPrefs.GetInt(GameSaveType.Played.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.Played.ToString(), value);
    }

    public static float SoundVolume
    {
        get => CryptoPrefs.GetFloat(GameSaveType.SoundVolume.ToString(), 1F);
        set => CryptoPrefs.SetFloat(GameSaveType.SoundVolume.ToString(), value);
    }

    public static int UpdateState
    {
        get => CryptoPrefs.GetInt(GameSaveType.UpdateState.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.UpdateState.ToString(), value);
    }
    public static int UpdatePage 
    {
        get => PlayerPrefs.GetInt(GameSaveType.UpdatePage.ToString(), 0);
        set => PlayerPrefs.SetInt(GameSaveType.UpdatePage.ToString(), value);
    }
    public static int VersionCode 
    {
        get => CryptoPrefs.GetInt(GameSaveType.VersionCode.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.VersionCode.ToString(), value);
    }

    public static int LogLevel
    {
        get => PlayerPrefs.GetInt(GameSaveType.LogLevel.ToString(), 0);
        set => PlayerPrefs.SetInt(GameSaveType.LogLevel.ToString(), value);
    }
    
    public static int FrameRate
    {
        get => PlayerPrefs.GetInt(GameSaveType.FrameRate.ToString(), 60);
        set => PlayerPrefs.SetInt(GameSaveType.FrameRate.ToString(), value);
    }

    public static string LastLotteryTime
    {
        get => PlayerPrefs.GetString(GameSaveType.LastLotteryTime.ToString(), "0");
        set => PlayerPrefs.SetString(GameSaveType.LastLotteryTime.ToString(), value);
    }
    
    public static string CurrentUserId
    {
        get => CryptoPrefs.GetString(GameSaveType.CurrentUserId.ToString(), "");
        set => CryptoPrefs.SetString(GameSaveType.CurrentUserId.ToString(), value);
    }
    
    public static string UserList
    {
        get => CryptoPrefs.GetString(GameSaveType.UserList.ToString(), "");
        set => CryptoPrefs.SetString(GameSaveType.UserList.ToString(), value);
    }
    
    /// <summary>
    /// The key depends on CurrentUserId at the moment of access, so changing the current user
    /// changes which record this property reads and writes. With no current user, the key is the
    /// bare prefix.
    /// </summary>
    public static string UserInfo
    {
        set => CryptoPrefs.SetString(GameSaveType.UserInfo.ToString() + CurrentUserId, value);
        get => CryptoPrefs.GetString(GameSaveType.UserInfo.ToString() + CurrentUserId, "");
    }
    
    /// <summary>
    /// Uses the same key scheme as UserInfo and AddUserInfo, but for any user id. Returns an empty
    /// string when that user has no record.
    /// </summary>
    public static string GetUserInfo(string userId)
    {
        return CryptoPrefs.GetString(GameSaveType.UserInfo.ToString() + userId, "");
    }
    
    public static string OrderList
    {
        get => CryptoPrefs.GetString(GameSaveType.OrderList.ToString(), "");
        set => CryptoPrefs.SetString(GameSaveType.OrderList.ToString(), value);
    }

    public static int LocalSavedAnalysisIndex
    {
        get => CryptoPrefs.GetInt(GameSaveType.LocalSavedAnalysisIndex.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.LocalSavedAnalysisIndex.ToString(), value);
    }
    
    public static int LocalUploadedAnalysisIndex
    {
        get => CryptoPrefs.GetInt(GameSaveType.LocalUploadedAnalysisIndex.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.LocalUploadedAnalysisIndex.ToString(), value);
    }

    public static int SignDay
    {
        get => CryptoPrefs.GetInt(GameSaveType.SignDay.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.SignDay.ToString(), value);
    }

    /// <summary>
    /// Stores the time as a file-time count in string form. When nothing is saved, "0" parses to
    /// the start of the file-time epoch in local time, far earlier than any real sign-in. A stored
    /// string that is not a number makes long.Parse throw.
    /// </summary>
    public static DateTime LastSignTime
    {
        get => DateTime.FromFileTime(long.Parse(CryptoPrefs.GetString(GameSaveType.LastSignTime.ToString(), "0")));
        set
        {
            var str = value.ToFileTime().ToString();
            CryptoPrefs.SetString(GameSaveType.LastSignTime.ToString(), str);
        }
    }
    
    public static string DailyItems
    {
        get => CryptoPrefs.GetString(GameSaveType.DailyItems.ToString(), "");
        set => CryptoPrefs.SetString(GameSaveType.DailyItems.ToString(), value);
    }

    public static string DailyItemCounts
    {
        get => CryptoPrefs.GetString(GameSaveType.DailyItemCounts.ToString(), "");
        set => CryptoPrefs.SetString(GameSaveType.DailyItemCounts.ToString(), value);
    }

    public static int DailyChestProgress
    {
        get => CryptoPrefs.GetInt(GameSaveType.DailyChestProgress.ToString(), 0);
        set => CryptoPrefs.SetInt(GameSaveType.DailyChestProgress.ToString(), value);
    }

    /// <summary>
    /// Removes only the user's info record; none of the other properties here are keyed by user.
    /// </summary>
    public static void DeleteUserData(string userId)
    {
        DeleteUserInfo(userId);
    }

    public static void AddUserInfo(string userId, string json)
    {
        CryptoPrefs.SetString(GameSaveType.UserInfo.ToString() + userId, json);
    }
    
    public static void DeleteUserInfo(string userId)
    {
        CryptoPrefs.DeleteKey(GameSaveType.UserInfo.ToString() + userId);
    }
    
    /// <summary>
    /// Clears only CryptoPrefs, so values stored through PlayerPrefs remain.
    /// </summary>
    public static void ClearSaveData()
    {
        CryptoPrefs.DeleteAll();
    }

    /// <summary>
    /// Stored as 1 or 0 under a literal key rather than under a GameSaveType name.
    /// </summary>
    public static bool IsVisited
    {
        get => CryptoPrefs.GetInt("IsVisited", 0) == 1;
        set => CryptoPrefs.SetInt("IsVisited", value ? 1 : 0);
    }

    /// <summary>
    /// Resolved once, when the class is first used. Every file helper that takes a bare name puts
    /// this folder in front of it.
    /// </summary>
    public static string localPath = Application.temporaryCachePath + "/";
    
    /// <summary>
    /// Declared async void, so callers cannot await it and learn the outcome only through the
    /// callbacks. Any existing file is deleted first, so the append-mode writer starts on an empty
    /// file, and the content ends with a line terminator. Exceptions are caught and routed to
    /// onError, including one thrown by onSaved.
    /// </summary>
    public static async void SaveStringToLocal(string path, string content, Action onSaved = null, Action onError = null)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
                Debug.LogWarning("Deleted " + path);
            }

            var str = new StreamWriter(path, true);
            await str.WriteLineAsync(content);
            str.Close();
            str.Dispose();

            onSaved?.Invoke();
        }
        catch (Exception)
        {
            onError?.Invoke();
        }
    }

    public static void SaveStringFile(string saveName, string content, Action onSaved = null, Action onError = null)
    {
        SaveStringToLocal(localPath + saveName, content, onSaved, onError);
    }

    /// <summary>
    /// Passes the whole file text to onLoaded while the reader is still open. A missing file logs
    /// an error and calls onError. Any exception, including one thrown by onLoaded, also calls
    /// onError.
    /// </summary>
    public static void ReadLocalString(string path, Action<string> onLoaded, Action onError = null)
    {
        try
        {
            if (!File.Exists(path))
            {
                Debug.LogError(path + " is not Exist!");
                onError?.Invoke();
                return;
            }

            using (var sr = File.OpenText(path))
            
            onLoaded(sr.ReadToEnd());
        }
        catch (Exception)
        {
            onError?.Invoke();
        }
    }

    public static void LoadStringFile(string fileName, Action<string> onLoaded, Action onError = null)
    {
        ReadLocalString(localPath + fileName, onLoaded, onError);
    }

    /// <summary>
    /// The existence check runs before the try. A missing file is logged and reported through
    /// onError, and failures during deletion are caught and reported through onError the same way.
    /// </summary>
    public static void DeleteLocalString(string path, Action onDeleted = null, Action onError = null)
    {
        if (!File.Exists(path))
        {
            Debug.LogError(path + " is not Exist!");
            onError?.Invoke();
            return;
        }

        try
        {
            File.Delete(path);
            onDeleted?.Invoke();
        }
        catch (Exception)
        {
            onError?.Invoke();
        }
    }

    public static void DeleteStringFile(string fileName, Action onDeleted = null, Action onError = null)
    {
        DeleteLocalString(localPath + fileName, onDeleted, onError);
    }
    public static string UnlockedObjs
    {
        get => CryptoPrefs.GetString(GameSaveType.UnlockedObjs.ToString(), "");
        set => CryptoPrefs.SetString(GameSaveType.UnlockedObjs.ToString(), value);
    }
    /// <summary>
    /// The getter only checks whether the key exists, and the setter always stores 1. Assigning
    /// either true or false therefore makes it read true until the key is deleted, for example by
    /// ClearSaveData.
    /// </summary>
    public static bool MagneticBtn
    {
        get => CryptoPrefs.HasKey("" + GameSaveType.MagneticBtn);
        set => CryptoPrefs.SetInt("" + GameSaveType.MagneticBtn, 1);
    }
    public static bool LiftableBtn
    {
        get => CryptoPrefs.HasKey("" + GameSaveType.LiftableBtn);
        set => CryptoPrefs.SetInt("" + GameSaveType.LiftableBtn, 1);
    }
    public static bool ScreenPression 
    {
        get => CryptoPrefs.HasKey("" + GameSaveType.ScreenPression);
        set => CryptoPrefs.SetInt("" + GameSaveType.ScreenPression, 1);
    }
    public static bool VoiceControl
    {
        get => CryptoPrefs.HasKey("" + GameSaveType.VoiceControl);
        set => CryptoPrefs.SetInt("" + GameSaveType.VoiceControl, 1);
    }
    public static bool MotionControl
    {
        get => CryptoPrefs.HasKey("" + GameSaveType.MotionControl);
        set => CryptoPrefs.SetInt("" + GameSaveType.MotionControl, 1);
    }
}

/// <summary>
/// Marked serializable so Unity can serialize its list, which starts empty rather than null.
/// </summary>
[Serializable]
public class UnlockedData
{
    public List<int> unlockedList = new List<int>();
}
/// <summary>
/// The level starts at 1 for a newly created instance.
/// </summary>
[Serializable]
public class UserInfo
{
    public string loginId;
    public string loginType;
    public string verifyId;
    public string userName;
    public uint level = 1;
}
[Serializable]
public class SavedTexts
{
    public List<string> textList = new List<string>();
}
