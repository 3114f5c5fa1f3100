/*
 * Emits one trail particle each time the attack-start event runs.
 */
using UnityEngine;

public class EnableTrail : MonoBehaviour
{
    public ParticleSystem trailParticles;
    public void AttackStartEvent()
    {
        trailParticles.Emit(1);
    }
}
