/*
 * Drives a portal's particle effects. Enabling shows the spawn effect and then, 2.2 seconds later,
 * the portal effect. Disabling hides both, and TurnOffPortal winds the portal down with a burst.
 */
using UnityEngine;

public class PortalScript : MonoBehaviour
{
    [SerializeField]private ParticleSystem spawnEffect;
    [SerializeField]private ParticleSystem portalEffect;

    public ParticleSystem ExplosionParticles;

    void OnEnable()
    {
        spawnEffect.gameObject.SetActive(true);
        Invoke("TurnOnPortal", 2.2f);
    }

    void OnDisable()
    {
        spawnEffect.gameObject.SetActive(false);
        portalEffect.gameObject.SetActive(false);
    }

    void TurnOnPortal()
    {
        portalEffect.gameObject.SetActive(true);
    }

    public void TurnOffPortal()
    {
        // Stops new particles on the active systems of this object and its children, so particles
        // already alive fade out. Emit below still spawns its 10 particles even if
        // ExplosionParticles is one of these systems.
        foreach (ParticleSystem portalChildSystem in GetComponentsInChildren<ParticleSystem>())
        {
            var emissionModule = portalChildSystem.emission;
            emissionModule.enabled = false;
        }

        ExplosionParticles.Emit(10);
    }
    
}
