/*
 * Each time the object is enabled, flickers its Light on and off twice with short random pauses,
 * then plays a thunder clip through AudioSourceAndClips.PlaySound. After 5.5 seconds it
 * deactivates the parent object, so activating it again restarts the whole sequence. The static
 * LastThunderAudioClipIndex is shared by every instance and passed to PlaySound by reference.
 */
using System.Collections;
using UnityEngine;

public class LightStateSwitcher : MonoBehaviour
{
    private Light lightComponent;
    public static int LastThunderAudioClipIndex = -1;
    public AudioSourceAndClips ThunderAudioSourceAndCLips;
    private int _thunderAudioClipIndexToPlay;

    void Awake()
    {
        lightComponent = GetComponent<Light>();
    }

    void OnEnable()
    {
        StartCoroutine(lightSwitcherCoroutine());
    }


    IEnumerator lightSwitcherCoroutine()
    {
        lightComponent.enabled = true;
        yield return new WaitForSeconds(Random.Range(0.05f, 0.12f));
        lightComponent.enabled = false;
        yield return new WaitForSeconds(Random.Range(0.06f, 0.09f));
        lightComponent.enabled = true;
        yield return new WaitForSeconds(Random.Range(0.07f, 0.011f));
        lightComponent.enabled = false;
        yield return new WaitForSeconds(Random.Range(0f, 0.25f));
        AudioSourceAndClips.PlaySound(ThunderAudioSourceAndCLips, ref _thunderAudioClipIndexToPlay, ref LastThunderAudioClipIndex);

        yield return new WaitForSeconds(5.5f);
        transform.parent.gameObject.SetActive(false);
    }
}
