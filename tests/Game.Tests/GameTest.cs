using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh player: no objects, time at zero, its own persistent data folder, the server stand-in with a clean state.
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        Debug.WriteToConsole = false;
        EngineLoop.Reset();
        UnityEngine.Random.InitState(20261214);
        // A new player process: the game's once-per-process flags (social, the menu's interstitial) start cleared and the device's notification list
        // empty; the asset the spawner loads once a process (the elite's skull) is loaded again.
        typeof(SocialManager).GetField("created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(FirstInterstitial).GetField("interstitialShown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        SetReadOnlyStatic(typeof(SpawnerUtils).GetField("skullResource", BindingFlags.NonPublic | BindingFlags.Static),
            UnityEngine.Resources.Load("Prefabs/LevelPieces/Objectives/EliteSkullSprite"));
        Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Clear();
        Debug.Messages.Clear();
        if (!GameServer.IsRunning) Environment.SetEnvironmentVariable(GameServer.UrlVariable, GameServer.Start());
        GameServer.Reset();
        GameScenes.Install();
    }

    // A static field its class sets once as it loads (read-only, so reflection may not set it), set by a method made in that class.
    static void SetReadOnlyStatic(FieldInfo field, object value)
    {
        var setter = new DynamicMethod("Set" + field.Name, null, new[] { typeof(object) }, field.DeclaringType, true);
        ILGenerator il = setter.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Castclass, field.FieldType);
        il.Emit(OpCodes.Stsfld, field);
        il.Emit(OpCodes.Ret);
        setter.Invoke(null, new[] { value });
    }

    // Frames (with the server's answers) until the condition holds; fails the test when it never does.
    protected static void RunUntil(Func<bool> condition, int maxFrames = 1200, string what = "condition")
    {
        Assert.True(GameScenes.RunUntil(condition, maxFrames), what + " not reached in " + maxFrames + " frames");
    }

    // The start as a player makes it: the splash, a tap when it asks for one, loading, the main menu.
    protected static void StartToMainMenu()
    {
        EngineLoop.LoadFirstScene();
        Image splashImage = UnityEngine.Object.FindObjectOfType<Spalsh>().GetComponentInChildren<Image>();
        RunUntil(() => splashImage.raycastTarget, what: "the splash asking for a tap");
        GameScenes.Tap(splashImage.GetComponent<Button>());
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the main menu");
        GameScenes.Frame();
    }

    // The battle pass challenges panel, opened with its button in the menu: its rows, a row a challenge.
    protected static ChallengeContainerHandler[] OpenChallenges()
    {
        GameScenes.Tap(UnityEngine.Object.FindObjectOfType<DisableIfBattlePassManagerIsDisabled>().GetComponent<Button>());
        GameScenes.Frame();
        return UnityEngine.Object.FindObjectOfType<ChallengesPanelHandler>().ContentRef.GetComponentsInChildren<ChallengeContainerHandler>();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
