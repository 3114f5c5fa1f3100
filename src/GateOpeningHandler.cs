/*
 * Opens a gate in a timed sequence: after Delay it plays the opening clip and swaps the red lights
 * for green, then after AnimationStartDelay it fires the animator trigger.
 */
using System.Collections;
using UnityEngine;

public class GateOpeningHandler : MonoBehaviour
{
    public Animator AnimatorRef;
    public AudioSource AudioSourceRef;
    public AudioClip GateOpeningAudioClip;

    public GameObject RedLightParent;
    public GameObject GreenLightParent;

    public string AnimationTriggerName = "";
    public float Delay;
    public float AnimationStartDelay;

    public void OpenTheGate()
    {
        // Missing references are looked up at open time: the audio source on this object and the
        // animator among its children.
        if (AudioSourceRef == null)
        {
            AudioSourceRef = GetComponent<AudioSource>();
        }
        if (AnimatorRef == null)
        {
            AnimatorRef = GetComponentInChildren<Animator>();
        }

        StartCoroutine(OpenGateCoroutine());
    }

    private IEnumerator OpenGateCoroutine()
    {
        yield return new WaitForSeconds(Delay);

        if (GateOpeningAudioClip != null)
        {
            AudioSourceRef.PlayOneShot(GateOpeningAudioClip);
        }

        if (RedLightParent != null)
        {
            RedLightParent.SetActive(false);
        }
        if (GreenLightParent != null)
        {
            GreenLightParent.SetActive(true);
        }

        yield return new WaitForSeconds(AnimationStartDelay);

        AnimatorRef.SetTrigger(AnimationTriggerName);
    }
}
