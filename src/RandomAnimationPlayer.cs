/*
 * Plays a random clip from AnimationClips on the legacy Animation component every 2 to 5 seconds,
 * using a coroutine started on each enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomAnimationPlayer : MonoBehaviour
{
    public AnimationClip[] AnimationClips;
    
    Animation animationComponent;

    protected virtual void Start()
    {
        animationComponent = GetComponent<Animation>();
    }

    protected virtual void OnEnable()
    {
        StartCoroutine(changeAnimationCyclically());
    }

    IEnumerator changeAnimationCyclically()
    {
        while(true)
        {
            float timeOut = Random.Range(2f, 5f);
            // The wait comes first, so the first clip plays only after Start has cached the
            // Animation component.
            yield return new WaitForSeconds(timeOut);
            changeAnimationToRandom();
        }
    }

    void changeAnimationToRandom()
    {
        int clipIndex = Random.Range(0, AnimationClips.Length);
        AnimationClip clipToPlay = AnimationClips[clipIndex];
        animationComponent.Play(clipToPlay.name);
    }

}
