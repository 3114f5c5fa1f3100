/*
 * Mirrors this component's enabled state onto a list of other objects, activating them on enable
 * and deactivating them on disable.
 */
using UnityEngine;

public class OnEnableOnDisableShowHideGameObjects : MonoBehaviour
{
    public System.Collections.Generic.List<GameObject> AffectedGameobjects;

    private void OnEnable()
    {
        SwitchObjects(true);
    }

    private void OnDisable()
    {
        SwitchObjects(false);
    }
    
    void SwitchObjects( bool state)
    {
        for (int i = 0; i < AffectedGameobjects.Count; ++i)
        {
            // Empty or destroyed slots are skipped.
            if (AffectedGameobjects[i] != null)
                AffectedGameobjects[i].SetActive(state);
        }
    }
}
