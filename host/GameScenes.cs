// The Unity player's part: the scenes in build order and the start components each scene holds.
using System;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
                AddConfigs(Add("Configs"));
                foreach (string manager in new[] { "ModeSetting", "GameData", "ZalviToServer", "AnalyzeManager", "AdsManager", "AudioManager",
                    "InternetConnectionManager", "MainThreadExecManager", "ShopManager", "ShopOffersManager", "SWRVE" })
                    Add(manager, manager);
                Add("LoadingPanel", "LoadingPanel");
                var splash = (Spalsh)Add("Splash", "Spalsh").GetComponent("Spalsh");
                Wire(splash, "btn", splash.OnClick);
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
            case "LoadingScene":
                Add("LoadingScreen", "LoadSceneChange");
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
            case "MainMenu":
                Add("Menu", "MenuStateManager", "MenuPanelsManager");
                Add("TopNaviBar", "TopNaviBar");
                Add("BottomNaviBar", "BottomNaviBar");
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
        }
    }

    // The config components, filled from Resources/Config/<ClassName>.json as the editor filled them.
    public static void AddConfigs(GameObject go)
    {
        foreach (string file in Directory.GetFiles(Path.Combine(Resources.Root, "Config"), "*.json"))
        {
            Type type = Type.GetType(Path.GetFileNameWithoutExtension(file) + ", Game");
            Component config = go.AddComponent(type);
            JsonUtility.FromAssetJsonOverwrite(File.ReadAllText(file), config);
        }
    }

    // The component's scene data, as the editor saved it: Resources/SceneData/<ClassName>.json, where there is one.
    public static void Fill(Component component)
    {
        string file = Path.Combine(Resources.Root, "SceneData", component.GetType().Name + ".json");
        if (File.Exists(file)) JsonUtility.FromAssetJsonOverwrite(File.ReadAllText(file), component);
    }

    // One frame of the player; an answer the game waits for from the network arrives before the next frame.
    public static void Frame()
    {
        EngineLoop.RunFrame();
        if (Http.PendingRequests > 0) Http.WaitForAnswers();
    }

    // Runs frames until the condition holds; false when maxFrames pass first.
    public static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !condition(); i++) Frame();
        return condition();
    }

    // The editor's persistent listener: the button on the object of the given serialized field calls the handler.
    public static Button Wire(Component owner, string field, UnityAction handler)
    {
        var target = (Component)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        Button button = target.GetComponent<Button>() ?? target.gameObject.AddComponent<Button>();
        button.onClick.AddListener(handler);
        return button;
    }

    // A player's tap on the button: its own click handling.
    public static void Tap(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

    // Adds a scene object with the named game components; a component whose class is not in the build yet is skipped.
    public static GameObject Add(string objectName, params string[] componentTypes)
    {
        var go = new GameObject(objectName);
        foreach (string typeName in componentTypes)
        {
            Type type = Type.GetType(typeName.Contains(",") ? typeName : typeName + ", Game");
            if (type == null) Debug.LogWarning("host: " + typeName + " is not in the build");
            else Fill(go.AddComponent(type));
        }
        return go;
    }
}
