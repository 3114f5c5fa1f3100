// The start: builds the splash scene, runs frames, prints the game's log; exit 0 when the asked scene is running.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 600;
        string target = GameScenes.Splash;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene" && i + 1 < args.Length) target = args[++i];
            else if (int.TryParse(args[i], out int n)) frames = n;
        }
        GameScenes.Install();
        EngineLoop.LoadFirstScene();
        // Runs the frames asked for, or stops a second after the asked scene is running.
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.RunFrame();
            if (i >= 60 && SceneManager.GetActiveScene().name == target) break;
        }
        string reached = SceneManager.GetActiveScene().name;
        Console.WriteLine("host: ran " + Time.frameCount + " frames; active scene " + reached);
        return reached == target ? 0 : 1;
    }
}
