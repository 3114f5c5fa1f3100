/*
 * Runs the second mission's tutorial as two awaited objective steps, ammo collection on objective
 * 0 and then evacuation on objective 1. Each step has its own prompts and tutorial2 event names,
 * and the overhead text is cleared at the end.
 */
using System.Collections;

public class TutorialSecondMission : GameplayTutorial
{
	protected override void Start()
	{
		base.Start();
		StartCoroutine(tutorialCoroutine());
	}

	private IEnumerator tutorialCoroutine()
	{
		// The remote ArrowIndicating flag, true by default, picks the arrow or footsteps follow
		// hint used by both steps.
		string followIndicatorLocText = SWRVE.GetResourceAttribute("Gameplay", "ArrowIndicating", true) ? Localizer.text("TUTORIAL_FOLLOW_ARROW") : Localizer.text("TUTORIAL_FOLLOW_FOOTSTEPS");
		Objective collectAmmoObjective = GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective;
		yield return objectiveStep(collectAmmoObjective, Localizer.text("TUTORIAL_ENTER_THE_CIRCLE_AMMO"),
			Localizer.text("TUTORIAL_STAY_IN_THE_CIRCLE_AMMO"), followIndicatorLocText, "tutorial2.objectiveCircle",
			"tutorial2.objective1Done");
		
		Objective evacuateObjective = GameData.Instance.GetCurrentMission().ObjectivesData[1].Objective;
		yield return objectiveStep(evacuateObjective, Localizer.text("TUTORIAL_ENTER_FOR_RESCUE"),
			Localizer.text("TUTORIAL_WAIT_FOR_RESCUE"), followIndicatorLocText, "tutorial2.evacuate_start", "tutorial2.evacuate");
		
		tutorial.ShowOverheadText("");
	}
}
