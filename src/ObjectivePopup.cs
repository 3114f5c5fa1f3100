/*
 * Shows a popup on the UI canvas found by the "UICanvas" tag, plays its sound when it wakes and
 * hides itself after a fixed wait.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePopup : MonoBehaviour
{
    public SoundIds soundToPlay = SoundIds.SOUND_OBJECTIVE_COMPLETED;

    public Text objectiveName;
    public Text textHead;

    public virtual void Awake()
    {
        //set objective to be readable on top of UI
        transform.parent = GameObject.FindGameObjectWithTag("UICanvas").transform;
        // Assigning the parent keeps the world transform, so the local scale is reset to 1 before
        // placing the popup 250 units below the canvas centre.
        transform.localScale = new Vector3(1, 1, 1);

        transform.localPosition = new Vector3(0, -250, 0);

        if (soundToPlay != SoundIds.SOUND_NONE)
            AudioManager.Instance.playSound(soundToPlay);

        StartCoroutine(DeactivatePopup());
    }

    System.Collections.IEnumerator DeactivatePopup()
    {
        yield return CoroutineUtils.General.WaitFor4000Ms;
        gameObject.SetActive(false);
    }
}
