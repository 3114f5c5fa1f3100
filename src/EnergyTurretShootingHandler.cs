/*
 * Extends the shared shooting behaviour with a continuous energy beam. While isFiring reports
 * true, it shows the beam object, starts the shot and loop sounds once, and every 0.1 seconds
 * sphere-casts ahead to find what the beam hits. The hit distance becomes a clipping length, which
 * is written each frame with the turret position into the beam particles' material so the beam
 * appears to stop at the obstacle. When firing stops, the beam is hidden and the looped sound is
 * stopped.
 */
using UnityEngine;

public class EnergyTurretShootingHandler : ShootingHandler
{
    private static readonly int Origin = Shader.PropertyToID("_origin");
    private static readonly int ClippingDistance = Shader.PropertyToID("_clippingDistance");

    public GameObject shootingEffect;
    public ParticleSystem particleSystem;

    private Material _shootingEffectMaterial;
    private float _particleMaxDistance;
    private float _particleClipDistance;
    private float _checkHitTime;

    private int _raycastMask;

    [Space(4)]
    [Header("Energy Turret Specific Sounds")]
    public SoundIds EnergyTurretShot;
    public AudioSource LoopedEnergySoundAudioSourceRef;
    
    private bool _energyTurretShotSoundIsPlaying = false;

    protected override void Awake()
    {
        base.Awake();

        var particleSystemEffect = particleSystem.GetComponent<ParticleSystemRenderer>();
        // Reading .material gives this renderer its own material instance, so the shader values
        // set below affect only this turret's beam.
        _shootingEffectMaterial = particleSystemEffect.material;

        // Builds a mask of the layers the beam passes through, then inverts it so the sphere cast
        // hits everything else.
        _raycastMask = 1 << LayerMask.NameToLayer("Player");
        _raycastMask |= 1 << LayerMask.NameToLayer("RobotFriend");
        _raycastMask |= 1 << LayerMask.NameToLayer("Ignore Raycast");
        _raycastMask |= Constants.PARTICLES_LAYER;
        _raycastMask = ~_raycastMask;
    }

    protected override void Start()
    {
        base.Start();

        _particleMaxDistance = getRange();
        // The beam starts unclipped, at full weapon range.
        _particleClipDistance = _particleMaxDistance;
    }

    protected override void Update()
    {
        base.Update();

        if (shootingEffect)
        {
            if (isFiring())
            {
                ActivateEnergyTurretSound();
                
                shootingEffect.SetActive(true);

                if (Time.time >= _checkHitTime)
                {
                    // Limits the sphere cast to ten times a second; between casts the clip
                    // distance keeps the last result.
                    _checkHitTime = Time.time + 0.1f;

                    var origin = transform.position + Vector3.up;
                    var direction = rotatedTransform.transform.forward;
                    // Flattening the direction keeps the cast horizontal even when the aiming
                    // transform tilts.
                    direction.y = 0;

                    Physics.SphereCast(origin, 0.5f, direction, out RaycastHit hit, _particleMaxDistance, _raycastMask);

                    if (hit.collider != null)
                    {
                        // Measured from the first bullet spawn to the centre of the hit collider's
                        // bounds and capped at range; for example, range 12 and a wall centre 5
                        // units away gives 5.
                        _particleClipDistance = Mathf.Min((bulletSpawns[0].transform.position - hit.collider.bounds.center).magnitude, _particleMaxDistance);
                        
                        if (hit.collider.gameObject.GetComponent<HealthHandler>() != null)
                        {
                            // Targets with health get 1.25 extra units so the beam reaches into
                            // them.
                            _particleClipDistance += 1.25f;
                        }
                    }
                    else
                    {
                        _particleClipDistance = _particleMaxDistance;
                    }
                }
            }
            else
            {
                shootingEffect.SetActive(false);
                DeactivateEnergyTurretSound();
            }
        }

        // These values are written every frame, whether or not the turret is firing.
        _shootingEffectMaterial.SetVector(Origin, transform.position);
        _shootingEffectMaterial.SetFloat(ClippingDistance, _particleClipDistance);
    }
    
    void ActivateEnergyTurretSound()
    {
        // The flag makes the one-shot sound play once per firing run rather than every frame.
        if (!_energyTurretShotSoundIsPlaying)
        {
            AudioManager.Instance.playSoundAtPosition(EnergyTurretShot, gameObject.transform.position);
            _energyTurretShotSoundIsPlaying = true;
            
            if (LoopedEnergySoundAudioSourceRef != null)
            {
                LoopedEnergySoundAudioSourceRef.Play();
            }
        }
    }
    void DeactivateEnergyTurretSound()
    {
        if (_energyTurretShotSoundIsPlaying)
        {
            _energyTurretShotSoundIsPlaying = false;
        
            if (LoopedEnergySoundAudioSourceRef != null)
            {
                LoopedEnergySoundAudioSourceRef.Stop();
            }
        }
    }
}
