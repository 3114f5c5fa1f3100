/*
 * Drives a shooting-effect object that follows the weapon while its owner is alive, firing, has
 * the ammo system available and has a non-empty magazine; otherwise it hides the effect. Each
 * frame it casts a thin sphere along the aim direction. It then passes the effect's origin and a
 * clipping distance, capped at the set range, to the particle material. setRange and
 * setShootingHandler must be called before Update, because Update reads the health handler and the
 * range.
 */
using UnityEngine;

public class WeaponEffectHandler : MonoBehaviour
{
    private static readonly int Origin = Shader.PropertyToID("_origin");
    private static readonly int ClippingDistance = Shader.PropertyToID("_clippingDistance");
    public GameObject shootingEffect;
    public ParticleSystem particleSystem;
    private HealthHandler healthHandler;
    private Material _shootingEffectMaterial;
    
    private float _particleMaxDistance;
    private float _particleClipDistance;
    
    private float _checkHitTime;
    private int _raycastMask;

    private PlayerShootingHandler shootingHandler;

    protected void Awake()
    {
        var pr = particleSystem.GetComponent<ParticleSystemRenderer>();
        // Renderer.material returns a per-renderer instance, so the shader values set later affect
        // only this effect.
        _shootingEffectMaterial = pr.material;
        
        // Collects the Player, Ignore Raycast and layer 4 bits, then inverts them so the cast hits
        // every layer except those.
        _raycastMask |= (1 << LayerMask.NameToLayer("Player"));
        _raycastMask |= (1 << LayerMask.NameToLayer("Ignore Raycast"));
        _raycastMask |= (1 << 4);
        
        _raycastMask = ~_raycastMask;
    }

    private void OnDisable()
    {
        if (shootingEffect)
        {
            shootingEffect.SetActive(false);
        }
    }

    public void setRange(float range)
    {
        _particleMaxDistance = range;
        _particleClipDistance = _particleMaxDistance;
    }

    public void setShootingHandler(PlayerShootingHandler shootingHandler)
    {
        this.shootingHandler = shootingHandler;
        shootingEffect.transform.SetParent(this.shootingHandler.transform);
        healthHandler = shootingHandler.GetComponent<HealthHandler>();
        // The death callback hides the effect at once instead of waiting for the next Update.
        healthHandler.addOnDeathCallback((GameObject go) => { shootingEffect.SetActive(false); });
    }

    protected void Update()
    {
        if (shootingEffect)
        {
            if (shootingHandler && shootingHandler.isFiring() 
                                && !healthHandler.isDead() 
                                && shootingHandler.isPlayerAmmoSystemAvailable
                                && !shootingHandler.AmmoHandler.IsMagEmpty)
            {
                shootingEffect.transform.position = shootingHandler.bulletSpawn.transform.position;
                _checkHitTime = Time.time + 0.1f;
                Vector3 pos = shootingEffect.transform.position;
                Vector3 direction;
                // The aim direction prefers the rotated transform, then the direction toward the
                // target collider's centre, then the shooter's forward vector.
                if (shootingHandler.rotatedTransform != null)
                {
                    direction = shootingHandler.rotatedTransform.transform.forward;
                }
                else if (shootingHandler.getTarget())
                {
                    direction = (shootingHandler.getTarget().GetComponent<Collider>().bounds.center - pos).normalized;
                }
                else
                {
                    direction = shootingHandler.transform.forward;
                }

                shootingEffect.transform.forward = direction;

                Debug.DrawRay(pos, direction * 20, Color.green, 0.5f);
                RaycastHit hitInfo;

                if (Physics.SphereCast(pos, 0.05f, direction, out hitInfo, _particleMaxDistance, _raycastMask))
                {
                    // Measures to the hit collider's bounds centre rather than the hit point,
                    // capped at the range. For example, a centre 8 units away with a range of 10
                    // gives 8.
                    _particleClipDistance = Mathf.Min((shootingEffect.transform.position - hitInfo.collider.bounds.center).magnitude,
                                  _particleMaxDistance);
                }
                else
                {
                    _particleClipDistance = _particleMaxDistance;
                }
                
                if (!shootingEffect.activeInHierarchy)
                {
                    shootingEffect.SetActive(true);
                }
            }
            else if (shootingEffect.activeInHierarchy)
            {
                shootingEffect.SetActive(false);
            }
        }

        switch (healthHandler.isDead())
        {
            case true:
                shootingEffect.SetActive(false);
                break;
        }

        _shootingEffectMaterial.SetVector(Origin, shootingEffect.transform.position);
        _shootingEffectMaterial.SetFloat(ClippingDistance, _particleClipDistance);
    }
}
