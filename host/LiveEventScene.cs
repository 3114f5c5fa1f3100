// The Game scene's port-mode parts as the editor laid them out: the live event objectives' prefabs and the controller's screens.
using System.Reflection;
using UnityEngine;

public static class LiveEventScene
{
    public static void Build(LiveEventModeController controller)
    {
        BuildPrefabs();
        // The centre banner's handler, a copy of which the controller places on its canvas.
        var centerInfo = typeof(LiveEventModeController).GetField("centerInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
        var handler = GameScenes.Add("CenterInfoHandler", "CenterInfoHandler");
        handler.SetActive(false);
        centerInfo.GetType().GetField("centerInfoHandlerPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(centerInfo, handler.GetComponent<CenterInfoHandler>());
        // The fail screen turns off the campaign's results screen it is built on.
        var failScreen = controller.GetFailureScreenHandler();
        ((GameObject)typeof(LiveEventFailScreenController).GetField("resultsBase", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(failScreen)).AddComponent<ResultsScreenHandler>();
    }

    // The time and endless modes' horde objective: the horde waves' spawner on the objective, its waves from the scene data.
    static void BuildPrefabs()
    {
        GameObject horde = Resources.Load<GameObject>("Prefabs/Objectives/HordeLiveEvent");
        if (horde.GetComponent<Objective>() == null)
        {
            var objective = horde.AddComponent<HordeLiveEvent>();
            typeof(Objective).GetField("objectiveGeneralData", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(objective, new ObjectiveGeneralData { ObjectiveName = "HORDE_START_DESCRIPTION", ObjectiveCompletedText = "MESSAGE_HORDE_END" });
            var spawner = horde.AddComponent<HordeEnemySpawner>();
            GameScenes.Fill(spawner);
            MissionScene.Set(spawner, "objective", objective);
            MissionScene.Set(objective, "hordeEnemySpawner", spawner);
        }
    }
}
