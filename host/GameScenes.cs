// The Unity player's part: the scenes in build order and the start components each scene holds.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameScenes
{
    public const string Splash = "Splash";

    // Scene names in build order; the first is the splash scene the player starts with.
    public static readonly string[] BuildOrder = { Splash, "LoadingScene", "MainMenu", "Game" };

    public static void Install()
    {
        EngineLoop.Scenes.Clear();
        EngineLoop.Scenes.AddRange(BuildOrder);
        EngineLoop.SceneBuilder = Build;
    }

    static void Build(Scene scene)
    {
        switch (scene.name)
        {
            case Splash:
                Add("Splash", "Spalsh", "ModeSetting");
                break;
        }
    }

    // Adds a scene object with the named game components; a component whose class is not in the build yet is skipped.
    public static GameObject Add(string objectName, params string[] componentTypes)
    {
        var go = new GameObject(objectName);
        foreach (string typeName in componentTypes)
        {
            Type type = Type.GetType(typeName + ", Game");
            if (type == null) Debug.LogWarning("host: " + typeName + " is not in the build");
            else go.AddComponent(type);
        }
        return go;
    }
}
