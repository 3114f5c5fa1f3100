/*
 * Prompts medkit use unless the session was started from the city map, and sets
 * tutorialMedkitGameplayCompleted on both paths. When getSessionLevel() is at most 1, skill button
 * 2 is hidden. The prompt waits until health drops below 80% of maximum while the current
 * objective is under 90% progress. It then forces skill slot 2, held in grenadeSlotId, until the
 * medkit is used, all mandatory objectives are done or the player dies.
 */
using System.Collections;

public class TutorialMedkitGameplay : GameplayTutorial
{
    private int grenadeSlotId = 2;
    private HealthHandler playerHealthHandler;

    protected override void Start()
    {
        base.Start();
        playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
        StartCoroutine(tutorialCoroutine());
    }

    private IEnumerator tutorialCoroutine()
    {
        if (!GameData.Instance.IsSessionStartedByCityMap())
        {
            if (GameData.Instance.getSessionLevel() + 1 <= 2)
            {
                tutorial.SetButtonHidden(2);
            }
            yield return waitUntil(() => playerHealthHandler.getHealth() < playerHealthHandler.getMaxHealth() * 0.8f && !isEndingObjective());
            SWRVE.SendEvent("tutorial.healthpackInfo");
            tutorial.TargetAimJoystickHandler.CancelAiming();
            tutorial.TargetAimJoystickHandler.ResetSkillslotAimedButtons();
            forceSkillUsage(grenadeSlotId, "TUTORIAL_USE_MEDKIT");
            yield return waitUntil(() => tutorial.GetSkillsUsageCount(2) > 0 || MissionController.Instance.AreAllMandatoryObjectivesCompleted() || playerHealthHandler.isDead());
            SWRVE.SendEvent("tutorial.healthpackTap");
            resumeAfterForceSkillUsage();
        }
        GameData.Instance.tutorialMedkitGameplayCompleted = true;
    }

    private bool isEndingObjective()
    {
        return MissionController.Instance.getCurrentObjectiveProgress() >= 0.9f;
    }
}
