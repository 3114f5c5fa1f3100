/*
 * Each late frame, pulls the live particles toward a target transform so that each one reaches it
 * about when its lifetime ends, then writes them back.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
    [SerializeField] private Transform _attractorTransform;
    ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[250];
    private ParticleSystem _particleSystem;

    public void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public void LateUpdate()
    {
        if (_particleSystem.isPlaying)
        {
            var count = _particleSystem.GetParticles(_particles);
            var attractorPosition = _attractorTransform.position;
            for (var i = 0; i < count; i++)
            {
                // Each frame closes the fraction dt/remaining of the gap. With 0.5 s left and a
                // 0.02 s frame, that is 4%. Unscaled time keeps it moving while timeScale is zero.
                _particles[i].position += (attractorPosition - _particles[i].position) /
                                          _particles[i].remainingLifetime * Time.unscaledDeltaTime;
            }

            _particleSystem.SetParticles(_particles, count);
        }
    }
}
