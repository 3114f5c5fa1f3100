using System;
using System.IO;
using System.Reflection;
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
        Environment.SetEnvironmentVariable(Debug.DevelopmentBuildVariable, null);
        Debug.WriteToConsole = false;
        EngineLoop.Reset();
        UnityEngine.Random.InitState(20261214);
        // A new player process: the game's once-per-process flag and the device's notification list start empty.
        typeof(SocialManager).GetField("created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Clear();
        Debug.Messages.Clear();
        if (!GameServer.IsRunning) Environment.SetEnvironmentVariable(GameServer.UrlVariable, GameServer.Start());
        GameServer.Reset();
        GameScenes.Install();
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
