/*
 * Shows a shadow blob under an object by scaling it. Awake saves the blob's authored scale and
 * sets it to zero, and Start grows it back over 2.5 s. ScaleOut shrinks it from whatever scale it
 * has at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShadowBlobHandler : MonoBehaviour
{
    public GameObject ShadowBlob;
    private Vector3 localScaleDefault;

    private void Awake()
    {
        localScaleDefault = ShadowBlob.transform.localScale;
        ShadowBlob.transform.localScale = Vector3.zero;
    }

    void Start()
    {
        ScaleIn(0,2.5f);
    }

    public void Show(bool state)
    {
        ShadowBlob.SetActive(state);
    }

    public void ScaleIn(float delayTime, float time)
    {
        StartCoroutine(ScaleInRoutine(delayTime, time));
    }

    public void ScaleOut(float delayTime, float time)
    {
        StartCoroutine(ScaleOutRoutine(delayTime, time));
    }

    private IEnumerator ScaleInRoutine(float delayTime, float scaleTime)
    {
        yield return new WaitForSeconds(delayTime);
        
        var startScale = Vector3.zero;
        var endScale = localScaleDefault;

        float t = 0;

        while (t < scaleTime)
        {
            // Time is added before the lerp, so the first frame is already partway; Lerp clamps t
            // / scaleTime above 1, and the final assignment sets the exact end scale. A scaleTime
            // of 0 skips the loop and snaps.
            t += Time.deltaTime;
            ShadowBlob.transform.localScale = Vector3.Lerp(startScale, endScale, t / scaleTime);
            yield return null;
        }
        ShadowBlob.transform.localScale = endScale;
    }
    
    private IEnumerator ScaleOutRoutine(float delayTime, float scaleTime)
    {
        yield return new WaitForSeconds(delayTime);
        
        // Starts from the current scale, so a shrink that begins during a grow does not jump.
        var startScale = ShadowBlob.transform.localScale;
        var endScale = Vector3.zero;

        float t = 0;

        while (t < scaleTime)
        {
            t += Time.deltaTime;
            ShadowBlob.transform.localScale = Vector3.Lerp(startScale, endScale, t / scaleTime);
            yield return null;
        }
        ShadowBlob.transform.localScale = Vector3.zero;
    }

}
