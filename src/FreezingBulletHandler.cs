/*
 * A bullet that, on hitting the player, locks movement, the aim joystick and the skill buttons for
 * freezeDuration, and shows a freeze effect with a countdown element. The coroutine, effect and
 * duration element are static, so all freezing bullets share one freeze. A hit during an active
 * freeze stops the running coroutine and starts a new one that refreshes the countdown instead of
 * creating a second effect.
 */
using System.Collections;
using UnityEngine;

public class FreezingBulletHandler : BulletHandler
{
    public GameObject FreezeEffect;
    
    private float freezeDuration = 2f;
    private static GameObject freezeEffectGameobject;
    private static DurationElement durationElement;
    private static Coroutine freezingCoroutine = null;

    protected override void collidedWith(GameObject obj)
    {
        base.collidedWith(obj);
        if (obj.tag == "Player")
        {
            if (freezingCoroutine != null && freezeEffectGameobject != null && durationElement != null)
            {
                // Coroutines run on LevelController because this bullet is deactivated just below,
                // which would stop coroutines started on it; stopping the old run skips its
                // restore step, and the new run performs that step when its own wait ends.
                LevelController.Instance.StopCoroutine(freezingCoroutine);
                freezingCoroutine = LevelController.Instance.StartCoroutine(freezePlayer(obj, true));
            }
            else
            {
                freezingCoroutine = LevelController.Instance.StartCoroutine(freezePlayer(obj, false));
            }

            gameObject.SetActive(false);
        }
    }

    public void SetFreezeDuration(float duration)
    {
        freezeDuration = duration;
    }

    IEnumerator freezePlayer(GameObject target, bool isAlreadyFrozen)
    {
        var tapToMove = target.GetComponent<TapToMove>();
        var targetAimJoystickHandler = LevelController.Instance.GetTargetAimJoystickHandler();
        var actionButtonsContainer = GameObject.Find("ActionButtons");
        // Only children of the object named ActionButtons that carry a SkillSlot are collected,
        // and the same list is used to re-enable them afterwards.
        var skillSlots = new System.Collections.Generic.List<SkillSlot>();

        if (actionButtonsContainer != null)
        {
            for (int i = 0; i < actionButtonsContainer.transform.childCount; i++)
            {
                var skillSlot = actionButtonsContainer.transform.GetChild(i).GetComponent<SkillSlot>();
                if (skillSlot)
                {
                    skillSlots.Add(skillSlot);
                }
            }

            for (int i = 0; i < skillSlots.Count; i++)
            {
                skillSlots[i].setButtonInteractable(false);
            }
        }
        
        if (targetAimJoystickHandler != null)
        {
            targetAimJoystickHandler.SetInteractable(false);
        }
        
        tapToMove.stop(true);
        tapToMove.enabled = false;

        if (!isAlreadyFrozen)
        {
            freezeEffectGameobject = Instantiate(FreezeEffect, target.transform, false);
            durationElement = LevelController.Instance.RequestDurationElement();
            durationElement.assignOwner(freezeEffectGameobject);
            durationElement.SetDuration(freezeDuration);
            durationElement.StartCounting();
        }
        else
        {
            // Re-freezing keeps the existing effect and only restarts the countdown.
            durationElement.refreshStartTimestamp();
        }

        // The wait uses this bullet's freezeDuration, which SetFreezeDuration may have changed
        // from the default of 2.
        yield return new WaitForSeconds(freezeDuration);

        // Cleared first, so the next hit starts a fresh freeze rather than a refresh.
        freezingCoroutine = null;

        Destroy(freezeEffectGameobject);
        freezeEffectGameobject = null;
        tapToMove.enabled = true;
        if (targetAimJoystickHandler != null)
        {
            targetAimJoystickHandler.SetInteractable(true);
        }

        if (actionButtonsContainer != null)
        {
            for (int i = 0; i < skillSlots.Count; i++)
            {
                skillSlots[i].setButtonInteractable(true);
            }
        }
    }
}
