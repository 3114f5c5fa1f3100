/*
 * Runs the first mission's tutorial as one coroutine started in Start, walking the player through
 * moving, shooting, deploying a turret, throwing a grenade, killing an elite and evacuating. Each
 * step shows a prompt, waits with waitUntil for the player's progress and sends an SWRVE event. A
 * remotely enabled popup can offer a skip first; SkipTutorial and ContinueTutorial set the flags
 * the coroutine waits on. The current mission needs at least three objectives, used in order at
 * indices 0, 1 and 2.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialBasicGameplay : GameplayTutorial
{
	public JoystickPlacer JoystickPlacerRef;
	public GameObject SkipTutorialScreen;
	
	/// <summary>
	/// Objective 0 pauses for the turret prompt within this distance, and the objectives tracker
	/// appears 10 units farther out, at 14.
	/// </summary>
	private float firstObjectiveTriggerDistance = 4f;
	private int turretSlotId = 1;
	private int grenadeSlotId;

	private bool _tutorialSkipped;
	private bool _tutorialSkipDecisionWasMade;

	protected override void Start()
	{
		base.Start();
		StartCoroutine(tutorialCoroutine());
	}

	private IEnumerator tutorialCoroutine()
	{
		Objective collectMedsObjective = GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective;
		Objective eliteObjective = GameData.Instance.GetCurrentMission().ObjectivesData[1].Objective;
		Objective evacuateObjective = GameData.Instance.GetCurrentMission().ObjectivesData[2].Objective;
		tutorial.HideGearButtons();
		tutorial.HideObjectivesTracker();
		tutorial.AttackButton.gameObject.SetActive(false);
		yield return new WaitForSeconds( 2);
		
		if (SWRVE.GetResourceAttribute("SkipTutorial", "SkipTutorialPopupEnabled", false))
		{
			// The joystick is hidden while the popup is open, and the coroutine waits until a
			// choice sets _tutorialSkipDecisionWasMade.
			JoystickPlacerRef.gameObject.SetActive(false);
			SkipTutorialScreen.SetActive(true);
			SkipTutorialScreen.GetComponent<SkipTutorialPanelHandler>().SetTutorialBasicGameplayReference(this);

			yield return waitUntil(() => _tutorialSkipDecisionWasMade);
			JoystickPlacerRef.gameObject.SetActive(true);
			if (_tutorialSkipped)
			{
				// Skipping restores the buttons and tracker hidden at the start, clears the
				// overhead text, marks the tutorial complete, puts the health pack in skill slot 2
				// and ends the coroutine.
				SWRVE.SendEvent("tutorial.skipTutorial");
				tutorial.AttackButton.gameObject.SetActive(true);
				tutorial.ShowGearButtons();
				tutorial.ShowObjectivesTracker();
				tutorial.ShowOverheadText("");
				GameData.Instance.completeTutorial();
				GameData.Instance.setActiveSkill(2, EquipmentIds.HEALTH_PACK);
				LevelController.Instance.populatePlayerSkills();

				yield break;
			}
		}
		
		tutorial.HoldDeviceIcon.gameObject.SetActive(true);
		tutorial.HoldDeviceIcon.transform.DOPunchScale(new Vector3(0.4f,0.4f,0.4f), 0.5f, 10, 1f);
		
		SWRVE.SendEvent("tutorial.startTutorial");
		// The remote ArrowIndicating flag, true by default, selects the arrow or footsteps hint,
		// which every later follow prompt reuses.
		string followIndicatorLocText = SWRVE.GetResourceAttribute("Gameplay", "ArrowIndicating", true) ? Localizer.text("TUTORIAL_FOLLOW_ARROW") : Localizer.text("TUTORIAL_FOLLOW_FOOTSTEPS");
		yield return CoroutineUtils.General.WaitFor2000Ms;
		
		tutorial.ShowCinematicBars();
		tutorial.ShowLocalizedCinematicText("TUTORIAL_MOVE_STICK");
		
		tutorial.JoystickTutorialArrow.gameObject.SetActive(true);
		SWRVE.SendEvent("tutorial.walkingInfo");

		Tween arrowPointingTween = tutorial.JoystickArrowImage.transform.DOLocalMove(new Vector3(0, 50, 0), 0.5f, false).
			SetLoops(-1, LoopType.Yoyo).
			SetEase(Ease.InOutSine);
		Vector3 playerStartingPosition = player.transform.position;
		// Squared distances are compared, so the player must move 3 units from the start; the
		// arrow is re-aimed at objective 0 every 100 ms.
		while ((player.transform.position - playerStartingPosition).sqrMagnitude < (3f * 3f))
		{
			AdjustTutorialArrowAngle(tutorial.JoystickTutorialArrow, 0);
			yield return CoroutineUtils.General.WaitFor100Ms;
		}
		
		tutorial.HoldDeviceIcon.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).OnComplete(delegate
		{
			tutorial.HoldDeviceIcon.gameObject.SetActive(false);
		});
		tutorial.JoystickArrowImage.transform.DOScale(0f, 1f).OnComplete(delegate
		{
			tutorial.JoystickTutorialArrow.SetActive(false);
		});
		arrowPointingTween.Kill();
		
		tutorial.HideCinematicBars();
		SWRVE.SendEvent("tutorial.walkingStick");
		
		tutorial.ShowOverheadText(followIndicatorLocText);
		yield return waitUntil(() => tutorial.IsCloseToObjective(0, 30f));
		tutorial.ShowOverheadText("");

		yield return tutorial.ForceSpawnGroupedEnemies(3, 1f, 2f, CoroutineUtils.General.WaitFor100Ms);

		// Shot-only aim mode holds while the attack button is forced, until the first click, and
		// then both modes return.
		tutorial.TargetAimJoystickHandler.SetCurrentAimMode(EAimMode.AIM_MODE_SHOT_ONLY);
		forceButtonUsage("TUTORIAL_TAP_ATTACK_BUTTON", tutorial.AttackButton);
		yield return waitUntil(() => tutorial.TargetAimJoystickHandler.GetClickCount() > 0);
		resumeAfterForceButtonUsage();
		tutorial.TargetAimJoystickHandler.SetCurrentAimMode(EAimMode.AIM_MODE_BOTH);
		
		tutorial.ShowOverheadText(followIndicatorLocText);

		SWRVE.SendEvent("tutorial.shot");

		yield return waitUntil(() =>tutorial.IsCloseToObjective(0, firstObjectiveTriggerDistance + 10.0f));
		tutorial.ShowObjectivesTracker();

		// Started as a separate coroutine so this one can pause it when the player reaches the
		// objective and resume it after the turret is placed; the evacuation step at the end is
		// awaited instead.
		StartCoroutine(objectiveStep(collectMedsObjective, Localizer.text("TUTORIAL_ENTER_THE_CIRCLE"),
			Localizer.text("TUTORIAL_STAY_IN_THE_CIRCLE"), followIndicatorLocText, "tutorial.objectiveCircle",
			"tutorial.objective1Done"));
		
		yield return waitUntil(() =>tutorial.IsCloseToObjective(0, firstObjectiveTriggerDistance));
		pauseObjectiveStep();

		SWRVE.SendEvent("tutorial.turretInfo");
		tutorial.TargetAimJoystickHandler.CancelAiming();
		tutorial.ShowOverheadText("");
		forceSkillUsage(turretSlotId, "TUTORIAL_TAP_TO_DEPLOY_TURRET");
		yield return waitUntil(() => tutorial.GetSkillsUsageCount(turretSlotId) > 0);
		resumeAfterForceSkillUsage();
		
		SWRVE.SendEvent("tutorial.turretTap");

		resumeObjectiveStep();

		yield return waitUntil(() => collectMedsObjective.IsObjectiveCompleted);
		
		yield return waitUntil(() => tutorial.IsCloseToObjective(1, 35f));

		SWRVE.SendEvent("tutorial.granadeInfo");
		
		// Aiming is cancelled and the aimed buttons reset so the forced grenade prompt starts with
		// no aim in progress. grenadeSlotId keeps its default of 0.
		tutorial.SpawnGroupedEnemies(5, 4f, 2f);
		tutorial.TargetAimJoystickHandler.CancelAiming();
		tutorial.TargetAimJoystickHandler.ResetSkillslotAimedButtons();
		tutorial.ShowOverheadText("");
		forceSkillUsage(grenadeSlotId, "TUTORIAL_USE_GRENADE");
		yield return waitUntil(() => tutorial.GetSkillsUsageCount(grenadeSlotId) > 0);
		resumeAfterForceSkillUsage();
		
		tutorial.ShowOverheadText(followIndicatorLocText);

		SWRVE.SendEvent("tutorial.granadeTap");

		// Within 10 units of objective 1 the prompt switches to the elite, and the follow hint
		// returns once the elite is killed.
		yield return waitUntil(() => tutorial.IsCloseToObjective(1, 10f));
		tutorial.ShowLocalizedOverheadText("TUTORIAL_KILL_THE_ELITE");

		SWRVE.SendEvent("tutorial.elite_info");

		yield return waitUntil(() => eliteObjective.IsObjectiveCompleted);
		tutorial.ShowOverheadText(followIndicatorLocText);


		SWRVE.SendEvent("tutorial.objective2Done");

		yield return objectiveStep(evacuateObjective, Localizer.text("TUTORIAL_ENTER_FOR_RESCUE"),
			Localizer.text("TUTORIAL_WAIT_FOR_RESCUE"), followIndicatorLocText, "tutorial.evacuate_start", "tutorial.evacuate"); 
		tutorial.ShowOverheadText("");
	}

	private void AdjustTutorialArrowAngle(GameObject targetArrow, int objectiveIndex)
	{
		Vector3 playerPosition = player.transform.position;
		Vector3 playerToObjective = tutorial.GetObjectivePosition(objectiveIndex) - playerPosition;
		Vector3 referenceVector = Vector3.forward;
		// The signed angle from the objective direction to world forward about the up axis, plus
		// 45, becomes the arrow's Z rotation; an objective along +X gives -90 + 45 = -45 degrees.
		float angleBetween = Vector3.SignedAngle(playerToObjective, referenceVector, Vector3.up);
		targetArrow.transform.localRotation = Quaternion.Euler(0, 0, angleBetween+45);
	}

	private Vector3 GetHandOffsetToObjective(int objectiveIndex)
	{
		Vector3 playerPosition = player.transform.position;
		Vector3 playerToObjective = tutorial.GetObjectivePosition(objectiveIndex) - playerPosition;
		Vector3 referenceVector = Vector3.forward;
		float angleBetween = Vector3.SignedAngle(playerToObjective, referenceVector, Vector3.up);
		return Quaternion.Euler(0, 0, angleBetween+40) * new Vector3(0f, 1f, 0f);
	}

	public void SkipTutorial()
	{
		// Setting both flags sends the waiting coroutine down the skip branch; ContinueTutorial
		// sets only the decision flag, so the tutorial goes on.
		_tutorialSkipped = true;
		_tutorialSkipDecisionWasMade = true;
	}
	
	public void ContinueTutorial()
	{
		_tutorialSkipDecisionWasMade = true;
	}
}
