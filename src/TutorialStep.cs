/*
 * Holds one callback per tutorial step. AddOnExecuteAction replaces any earlier action and Execute
 * invokes it, so calling Execute before an action is set throws a NullReferenceException.
 * SetEndButton adds a click listener that removes itself after its first run.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialStep
{
    private Action onExecuteAction;

    public void Execute()
    {
        onExecuteAction();
    }

    public void AddOnExecuteAction(Action action)
    {
        onExecuteAction = action;
    }

    public void SetEndButton(Button button, UnityAction onClickAction)
    {
        button.onClick.AddListener(onClickAction);
        // The remover is added second, so it runs after onClickAction in the same click. It stays
        // registered afterwards, and later clicks only try to remove a listener that is already
        // gone.
        button.onClick.AddListener(
            () => { button.onClick.RemoveListener(onClickAction); });
    }
}
