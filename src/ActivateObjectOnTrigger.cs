/*
 * Shows TargetObject while the level's player is inside this trigger and hides it on exit, firing
 * the matching UnityEvent after each change; a third event fires on disable.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActivateObjectOnTrigger : MonoBehaviour
{
    public GameObject TargetObject;
    public UnityEvent AdditionalOnTriggerEnterEvent;
    public UnityEvent AdditionalOnTriggerExitEvent;
    public UnityEvent AdditionOnDisableEvent;

    void OnTriggerEnter(Collider other)
    {
        // Compares against the exact player GameObject, so any other collider, even one on a child
        // of the player, is ignored.
        if (other.gameObject != LevelController.Instance.player) return;
        TargetObject.SetActive(true);
        AdditionalOnTriggerEnterEvent?.Invoke();
    }

    void OnDisable()
    {
        AdditionOnDisableEvent?.Invoke();
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject != LevelController.Instance.player) return;
        TargetObject.SetActive(false);
        AdditionalOnTriggerExitEvent?.Invoke();
    }
}
