// The Game scene's gameplay tutorial as the editor laid it out: the tutorial manager with a new player's first-mission, medkit and
// second-mission walk-throughs (it turns on those the mission needs), pointing at the HUD's controls.
using UnityEngine;
using UnityEngine.UI;

public static class TutorialScene
{
    public static void Build()
    {
        var go = new GameObject("GameplayTutorialManager");
        go.SetActive(false);
        var tutorial = go.AddComponent<GameplayTutorialManager>();
        GameScenes.Fill(tutorial);
        var basic = go.AddComponent<TutorialBasicGameplay>();
        tutorial.TutorialBasicGameplay = basic;
        tutorial.TutorialMedKitGameplay = go.AddComponent<TutorialMedkitGameplay>();
        tutorial.TutorialSecondMission = go.AddComponent<TutorialSecondMission>();
        foreach (MonoBehaviour part in new[] { tutorial.TutorialBasicGameplay, tutorial.TutorialMedKitGameplay, tutorial.TutorialSecondMission })
            part.enabled = false;
        // The pointing hand, the cinematic bars with their text, the "hold the device" icon.
        tutorial.HandIndicator.AddComponent<TutorialHandHandler>();
        tutorial.HandIndicator.SetActive(false);
        tutorial.TalkingPortraits.gameObject.SetActive(true);
        tutorial.HoldDeviceIcon.gameObject.AddComponent<Image>();
        tutorial.HoldDeviceIcon.gameObject.SetActive(false);
        // The HUD it points at: the move zone, the aim joystick and the objectives list.
        basic.JoystickPlacerRef = MissionScene.MoveZone;
        MissionScene.Set(tutorial, "TargetAimJoystickHandler", Object.FindObjectOfType<TargetAimJoystickHandler>());
        MissionScene.Set(tutorial, "ObjectivesTracker", Object.FindObjectOfType<ObjectivesTracker>().GetComponent<RectTransform>());
        MissionScene.Set(Object.FindObjectOfType<ObvaTixTutorialManager>(), "gtm", tutorial);
        // The medkit it asks for: the health pack prefab's skill, healing its owner for a while.
        GameObject healthPack = Resources.Load<GameObject>("Prefabs/Skills/HealthPack");
        if (healthPack.GetComponent<Activatable>() == null) healthPack.AddComponent<SkillHealthPack>().activationEffect = PoolIds.POOLED_UNNASSIGNED;
        go.SetActive(true);
    }
}
