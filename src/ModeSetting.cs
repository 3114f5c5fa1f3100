/*
 * On Awake, copies the launch settings chosen in the inspector into persistent storage and applies
 * logging, frame rate and background running to the engine. inst exposes the most recently
 * awakened instance.
 */
using UnityEngine;

public class ModeSetting : MonoBehaviour
{
    public static ModeSetting inst;
    
    public GameConsole console;
    public GameVersion version = GameVersion.Formal;
    public Channel channel;
    public Publisher publisher;
    public LocalLanguage language;
    
    [Range(0, 1)] public float sfxVolume;

    public GameLogLevel logLevel;
    public FrameRate frameRate;
    
    public bool isOversea;
    public bool isOnline;
    
    public bool runInBackground;

    public static bool isLogFuncEnabled = true;

    void Awake()
    {
        inst = this;

        // Factory builds wipe all encrypted saved data before the settings below are written, so
        // those writes survive the wipe.
        if (version == GameVersion.Factory)
        {
            SaveManager.ClearSaveData();
        }
        
        SaveManager.GameVersion = (int)version;
        SaveManager.GameConsole = (int)console;
        SaveManager.GameChannel = (int)channel;
        SaveManager.GameLanguage = (int)language;
        SaveManager.LogLevel = (int) logLevel;
        // Counts launches: every Awake of this component adds one to the stored total.
        SaveManager.Played++;
        
        SaveManager.SoundVolume = sfxVolume;

        // Any log level whose numeric value is not 0 turns Unity logging on.
        isLogFuncEnabled = (int)logLevel != 0;
        Debug.unityLogger.logEnabled = isLogFuncEnabled;

        // Reads the stored frame rate, which is 60 when nothing has been saved.
        Application.targetFrameRate = SaveManager.FrameRate;
        Application.runInBackground = runInBackground;
    }


    void Start()
    {

    }
}
