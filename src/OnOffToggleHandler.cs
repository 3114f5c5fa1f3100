/*
 * Keeps two objects in opposite active states and remembers which one is on, so Toggle flips
 * relative to the last SetToggle.
 */
using UnityEngine;

public class OnOffToggleHandler : MonoBehaviour
{
    public GameObject ToggleOn;
    public GameObject ToggleOff;
    bool currentState = false;

    public void SetToggle(bool value)
    {
        ToggleOn.SetActive(value);
        ToggleOff.SetActive(!value);
        currentState = value;
    }

    public void Toggle()
    {
        SetToggle(!currentState);
    }

    public bool GetState()
    {
        return currentState;
    }
}
