/*
 * Keeps a particle system moving while the game is nearly paused by stepping it with unscaled
 * time.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
    void Awake()
    {
        GetComponent<ParticleSystem>().randomSeed = (uint)Mathf.RoundToInt(Time.timeSinceLevelLoad * 17);
    }
    void Update()
    {
        if(Time.timeScale < 0.01f)
        {
            GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
