/*
 * At random whole-second intervals, activates one randomly chosen lava splash effect.
 */
using UnityEngine;

public class VFX_lavaSplashGenerator : MonoBehaviour
{
    [SerializeField]private ParticleSystem[] lavaSplashEffect;

    [SerializeField][Range(1,25)]private int minDelay;
    [SerializeField][Range(1, 25)] private int maxDelay;

    private int timeToWait = 0;
    private float timeStamp;
    void Start()
    {
        timeStamp = Time.time;
        // The integer Random.Range excludes its maximum. Example: minDelay 2 and maxDelay 5 give
        // waits of 2, 3 or 4 seconds.
        timeToWait = Random.Range(minDelay, maxDelay);
    }

    void Update()
    {
        if (Time.time - timeStamp > timeToWait)
        {
            timeStamp = Time.time;
            timeToWait = Random.Range(minDelay, maxDelay);

            int index = Random.Range(0, lavaSplashEffect.Length);
            lavaSplashEffect[index].gameObject.SetActive(true);
        }
    }
}
