/*
 * Removes its GameObject a set number of unscaled seconds after each enable, either destroying or
 * deactivating it depending on DisableInsteadOfDestroy. OnEnable and Restart both start the
 * realtime wait, and Restart first stops the pending wait so only one timer runs.
 * DestroyOrDisableNow skips the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitAndDestroy : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time, unaffected by Time.timeScale, because the wait uses
    /// WaitForSecondsRealtime.
    /// </summary>
    public float WaitTime = 1;
    public bool DisableInsteadOfDestroy;

    private Coroutine delayedDestroy;

    void OnEnable()
    {
        delayedDestroy = StartCoroutine(delayedDestroyCoroutine());
    }

    public void Restart()
    {
        if (delayedDestroy != null)
        {
            StopCoroutine(delayedDestroy);
        }
        delayedDestroy = StartCoroutine(delayedDestroyCoroutine());
    }

    IEnumerator delayedDestroyCoroutine()
    {
        yield return new WaitForSecondsRealtime(WaitTime);
        DestroyOrDisable();
    }

    /// <summary>
    /// Local helper method to destroy/disable object.
    /// </summary>
    private void DestroyOrDisable()
    {
        if (DisableInsteadOfDestroy == false)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
            if (delayedDestroy != null)
            {
                StopCoroutine(delayedDestroy);
            }
        }
    }

    /// <summary>
    /// Destroy or disable this object immediately. (Doesn't wait for the animation time)
    /// </summary>
    public void DestroyOrDisableNow()
    {
        DestroyOrDisable();
    }
}
