/*
 * On enable, waits EnableTimeDelay seconds, and optionally until end of frame, then activates
 * ObjectsToEnable. On disable, it cancels any pending activation and deactivates ObjectsToDisable.
 * Null array entries are skipped.
 */
using System.Collections;
using UnityEngine;

public class EnableDisableOtherObjects : MonoBehaviour
{
    public GameObject[] ObjectsToEnable;
    public GameObject[] ObjectsToDisable;
    public float EnableTimeDelay;
    public bool EnableEndOfFrameDelay;
    public Coroutine delayedEnableRoutine;

    private void OnEnable()
    {
        delayedEnableRoutine = StartCoroutine(DelayedEnable());
    }

    private IEnumerator DelayedEnable()
    {
        yield return new WaitForSeconds(EnableTimeDelay);
        if (EnableEndOfFrameDelay)
        {
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < ObjectsToEnable.Length; i++)
        {
            if (ObjectsToEnable[i] != null)
            {
                ObjectsToEnable[i].SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        // If the component is disabled before the delay elapses, ObjectsToEnable are not activated
        // for that enable.
        if (delayedEnableRoutine != null)
        {
            StopCoroutine(delayedEnableRoutine);
            delayedEnableRoutine = null;
        }

        for (int i = 0; i < ObjectsToDisable.Length; i++)
        {
            if (ObjectsToDisable[i] != null)
            {
                ObjectsToDisable[i].SetActive(false);
            }
        }
    }
}
