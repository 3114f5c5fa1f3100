// The start: builds the splash scene, runs frames, prints the game's log; exit 0 when the asked scene is running and no exception was logged; the player quits at the end.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 600;
        string target = "MainMenu";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene" && i + 1 < args.Length) target = args[++i];
            else if (args[i] == "--mission") target = "Game";
            else if (args[i] == "--trace") Debug.WriteStackTraces = true;
            else if (int.TryParse(args[i], out int n)) frames = n;
        }
        // The game server stand-in runs beside the game unless a server is named already; the game's dev address setting points at it.
        if (Environment.GetEnvironmentVariable(GameServer.UrlVariable) == null)
            Environment.SetEnvironmentVariable(GameServer.UrlVariable, GameServer.Start());
        GameScenes.Install();
        EngineLoop.LoadFirstScene();
        // The splash asks for a tap once it is ready; the player taps.
        var splash = Object.FindObjectOfType<Spalsh>();
        var splashImage = splash.GetComponentInChildren<Image>();
        GameScenes.RunUntil(() => splashImage.raycastTarget, frames);
        GameScenes.Tap(splashImage.GetComponent<Button>());
        // --mission: from the main menu, the play button, the galaxy map's first planet and the mission popup's play button start the mission.
        if (target == "Game" && GameScenes.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", frames))
            MissionScene.PlayMission();
        // Runs the frames asked for, or stops a second after the asked scene is running.
        for (int i = 0, inTarget = 0; i < frames; i++)
        {
            GameScenes.Frame();
            if (SceneManager.GetActiveScene().name == target && ++inTarget >= 60) break;
        }
        string reached = SceneManager.GetActiveScene().name;
        // The player quits: the live objects' OnApplicationQuit (the game's final save).
        EngineLoop.Quit();
        int exceptions = Debug.Messages.Count(m => m.type == LogType.Exception);
        Console.WriteLine("host: ran " + Time.frameCount + " frames; active scene " + reached + "; " + exceptions + " exceptions logged");
        return reached == target && exceptions == 0 ? 0 : 1;
    }
}
