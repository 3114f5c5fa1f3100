/*
 * Turns off emission on this object's particle systems and their children when enabled. One frame
 * later it turns emission back on and restarts them.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
    ParticleSystem[] systems;
    
    void OnEnable()
    {
        systems = GetComponentsInChildren<ParticleSystem>();
        for(int i=0; i<systems.Length; i++)
        {
            ParticleSystem.EmissionModule emission = systems[i].emission;
            emission.enabled = false;
        }
        StartCoroutine("WaitFrame");
    }
    
    IEnumerator WaitFrame()
    {
        // Yielding null resumes on the next frame, so the systems stay silent for exactly one
        // frame.
        yield return null;
        for(int i=0; i<systems.Length; i++)
        {
            ParticleSystem.EmissionModule emission = systems[i].emission;
            emission.enabled = true;
            systems[i].Play(true);
        }
    }
}
