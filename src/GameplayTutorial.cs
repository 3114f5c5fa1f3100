/*
 * Base class for tutorial step scripts that drive the GameplayTutorialManager on the same
 * GameObject. A step calls forceSkillUsage or forceButtonUsage to show cinematic bars and text,
 * point the hand and slow time, then calls the matching resume method when the player has done
 * what was asked. A static field shared by every instance records which step owns the current
 * forced prompt. waitUntil makes the other steps hold back until that prompt is released.
 * objectiveStep is a coroutine that updates the overhead hint by the player's distance to an
 * objective until it completes, and pauseObjectiveStep and resumeObjectiveStep freeze and unfreeze
 * those hints.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameplayTutorial : MonoBehaviour
{
    protected GameplayTutorialManager tutorial;
    /// <summary>
    /// Static, so every GameplayTutorial subclass sees the same value: the instance that owns the
    /// forced prompt on screen, or null when none does.
    /// </summary>
    private static System.Object currentlyDisplayedTutorial = null;
    protected GameObject player;

    protected virtual void Start()
    {
        tutorial = GetComponent<GameplayTutorialManager>();
        player = LevelController.Instance.player;
        // Reset on Start because static fields outlive scene loads, and a leftover owner would
        // block waitUntil for every step.
        currentlyDisplayedTutorial = null;
    }

    /// <summary>
    /// The order matters here: all buttons and the joystick are locked first and only then is
    /// skillIndex unlocked, so swapping those two calls would leave the target button locked too.
    /// Disabling cancel on that button stops the player from backing out of the skill.
    /// </summary>
    protected void forceSkillUsage(int skillIndex, string textId)
    {
        tutorial.ShowCinematicBars();
        tutorial.ShowLocalizedCinematicText(textId);
        tutorial.SetButtonsAndJoystickLockState(false);
        tutorial.SetButtonLockState(skillIndex, true);
        tutorial.SetButtonVisibile(skillIndex);
        tutorial.SetTutorialHandVisibility(true);
        tutorial.SnapHandPositionToButton(skillIndex);
        tutorial.PauseGameDisablePlayer();
        tutorial.SetButtonOnCancelEnabling(skillIndex, false);
        currentlyDisplayedTutorial = this;
    }

    /// <summary>
    /// Pairs with forceSkillUsage, but re-enables cancel on all three slots, not only the one that
    /// was disabled.
    /// </summary>
    protected void resumeAfterForceSkillUsage()
    {
        tutorial.SetButtonsAndJoystickLockState(true);
        tutorial.SetTutorialHandVisibility(false);
        tutorial.ResumeGameEnablePlayer();
        tutorial.HideCinematicBars();
        tutorial.SetButtonsOnCancelEnabling(true);
        currentlyDisplayedTutorial = null;
    }

    /// <summary>
    /// Unlike the skill variant, this leaves button locks alone and uses PauseGame, which slows
    /// time but does not disable the player.
    /// </summary>
    protected void forceButtonUsage(string textId, GameObject button)
    {
        tutorial.ShowCinematicBars();
        tutorial.ShowLocalizedCinematicText(textId);
        button.SetActive(true);
        tutorial.SetTutorialHandVisibility(true);
        tutorial.SnapHandPositionToObject(button);
        tutorial.PauseGame();
        currentlyDisplayedTutorial = this;
    }

    /// <summary>
    /// ResumeGameEnablePlayer is called here as well; it re-enables the player even though
    /// forceButtonUsage never disabled them.
    /// </summary>
    protected void resumeAfterForceButtonUsage()
    {
        tutorial.SetTutorialHandVisibility(false);
        tutorial.ResumeGameEnablePlayer();
        tutorial.HideCinematicBars();
        currentlyDisplayedTutorial = null;
    }

    /// <summary>
    /// Keeps polling every 50 ms while the condition is false or another instance owns the prompt.
    /// For example, with the condition true but a different step stored in
    /// currentlyDisplayedTutorial, it keeps waiting. The owning step, or any step when the field is
    /// null, passes as soon as the condition holds.
    /// </summary>
    protected IEnumerator waitUntil(Func<bool> statement)
    {
        while (!statement() || (currentlyDisplayedTutorial != null && this != currentlyDisplayedTutorial))
            yield return CoroutineUtils.General.WaitFor50Ms;
    }

    /// <summary>
    /// Read on each pass of objectiveStep; while true, the overhead text is left untouched.
    /// </summary>
    protected bool objecteStepPaused = false;
    protected IEnumerator objectiveStep(Objective objective, string enterTheCircleText, string stayInTheCircleText, string findObjectiveText, string objectiveStartEvent, string objectiveFinishEvent)
    {
        // Cleared at the start so a pause left over from an earlier step does not freeze the new
        // one.
        objecteStepPaused = false;
        bool sendStartEvent = true;
        float objectiveRadius = objective.GetIndicatorRange();
        while (!objective.IsObjectiveCompleted)
        {
            if (!objecteStepPaused)
            {
                // Squared distances avoid a square root. With a radius of 5, the player is inside
                // when sqDist < 25 and in the near band when sqDist < 12.5² = 156.25, which is
                // within 7.5 units of the edge.
                float sqDist = (objective.transform.position - player.transform.position).sqrMagnitude;
                if (sqDist < objectiveRadius * objectiveRadius)
                {
                    tutorial.ShowOverheadText(stayInTheCircleText);
                    // The start event goes out only once per call, on the first entry into the
                    // circle.
                    if (sendStartEvent)
                    {
                        sendStartEvent = false;
                        SWRVE.SendEvent(objectiveStartEvent);
                    }
                }
                else if (sqDist < (objectiveRadius + 7.5f) * (objectiveRadius + 7.5f))
                {
                    tutorial.ShowOverheadText(enterTheCircleText);
                }
                else
                {
                    tutorial.ShowOverheadText(findObjectiveText);
                }
            }
            // Yields even while paused so completion is still checked.
            yield return CoroutineUtils.General.WaitFor100Ms;
        }
        // The finish event is sent even if the player never entered the circle and no start event
        // was sent.
        tutorial.ShowOverheadText(findObjectiveText);
        SWRVE.SendEvent(objectiveFinishEvent);
    }

    protected void pauseObjectiveStep()
    {
        objecteStepPaused = true;
    }

    protected void resumeObjectiveStep()
    {
        objecteStepPaused = false;
    }
}
