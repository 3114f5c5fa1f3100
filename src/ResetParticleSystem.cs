/*
 * Rewinds the sibling particle system to time zero on reset, looking it up only on the first call.
 */
using UnityEngine;

public class ResetParticleSystem : MonoBehaviour, IResetable
{
    private ParticleSystem _particles;

    public void reset()
    {
        if (_particles == null)
        {
            _particles = GetComponent<ParticleSystem>();
        }

        _particles.time = 0;
    }
}
