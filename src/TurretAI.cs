/*
 * Drives a turret on top of AIHandler. Each frame it drops a target that is out of attack range,
 * and it keeps a looping attack sound playing only while the ShootingHandler is in range, not
 * reloading and at an allowed angle. It also eases an optional servo sound's pitch between the
 * rest pitch and a tracking pitch. In LateUpdate the turret spins idly while it has no target;
 * with lockRotation, it spins only until it faces its starting direction again. Targets are picked
 * by LevelInfo's priority-adjusted closest search for targetType.
 */
using UnityEngine;

public class TurretAI : AIHandler
{
    public float idleRotationSpeed = 90f;
    public HealthType targetType;
    public SoundIds attackSoundLoop;
    public HealthType[] explosionTargetTypes;
    [Range(0f, 1f)] [Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
    public float explosionFriendlyFireReduction;
    public float explosionDamage;
    public float explosionRadius;
    public bool lockRotation = false;

    [Space(4), Header("Turret Mechanism Sounds")]
    public bool ActivateServoMechanismSound;
    public AudioSource ServoMovementAudioSourceRef;
    [Range(1f, 3f)]
    public float ServoMechanismMovementPitchMultiplier;

    /// <summary>
    /// The servo source's pitch at Start, restored whenever there is no target.
    /// </summary>
    private float _servoMechanismReferencePitch;
    private float _servoMechanismTargetPitch;
    
    private ShootingHandler _shootingHandler;
    private AudioSource _audioSource;
    private HealthBarElement _element;
    /// <summary>
    /// The starting forward direction of the rotating part, used by lockRotation to find the rest
    /// facing.
    /// </summary>
    private Vector3 _initialRotation;

    protected override void Start()
    {
        base.Start();
        _shootingHandler = GetComponent<ShootingHandler>();
        _initialRotation = _shootingHandler.rotatedTransform.forward;

        if (ActivateServoMechanismSound && ServoMovementAudioSourceRef != null)
        {
            _servoMechanismReferencePitch = ServoMovementAudioSourceRef.pitch;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!_shootingHandler.isInAttackRange())
        {
            _shootingHandler.setTarget(null);
        }

        // Stops the attack loop while the game is paused, i.e. time scale at zero or below.
        if (_audioSource != null && Time.timeScale <= 0f)
        {
            _audioSource.Stop();
        }

        if (_shootingHandler != null)
        {
            if (ActivateServoMechanismSound && ServoMovementAudioSourceRef != null)
            {
                // Handle pitch adjustment:
                if (_shootingHandler.getTarget() == null)
                {
                    // if no enemy, reset the pitch
                    _servoMechanismTargetPitch = _servoMechanismReferencePitch;
                }
                else
                {
                    // While firing, the target pitch keeps its last value, so the servo sound does
                    // not change mid-burst.
                    if (!_shootingHandler.isFiring())
                    {
                        // The multiplier is used as the target pitch itself, so a value of 2
                        // drives the pitch toward 2 whatever the reference pitch is.
                        _servoMechanismTargetPitch = ServoMechanismMovementPitchMultiplier;
                    }
                }
                // Moves a fraction deltaTime·10 of the gap each frame; at 60 fps that is about
                // 17%, giving a smooth glide.
                ServoMovementAudioSourceRef.pitch =
                    Mathf.Lerp(ServoMovementAudioSourceRef.pitch, _servoMechanismTargetPitch, Time.deltaTime * 10);
            }
        }

        if (_shootingHandler.isInAttackRange() && !_shootingHandler.isReloading() && _shootingHandler.isAllowedAttackAngle())
        {
            if (attackSoundLoop != SoundIds.SOUND_NONE && _audioSource == null)
            {
                // The loop always uses the first clip, and it is fetched only when no loop source
                // is held, so it is started once per engagement.
                _audioSource = ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSoundLoop)
                    .getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSoundLoop).sounds[0]);
                _audioSource.loop = true;
                AudioManager.Instance.playSound(_audioSource);
            }
        }
        else if (attackSoundLoop != SoundIds.SOUND_NONE && _audioSource != null)
        {
            _audioSource.Stop();
            _audioSource = null;
        }

        // Re-activates the health bar element if it was turned off, for example by OnDisable.
        if (_element != null && !_element.gameObject.activeSelf)
        {
            _element.gameObject.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        if (_shootingHandler.getTarget() == null)
        {
            // Without lockRotation, the turret spins forever at idleRotationSpeed degrees per
            // second (90 gives one turn every 4 s). With it, spinning stops once the forward
            // vector is within a squared distance of 0.001 of the initial one.
            if (!lockRotation || (_shootingHandler.rotatedTransform.forward - _initialRotation).sqrMagnitude > .001f)
            {
                _shootingHandler.rotatedTransform.Rotate(Vector3.up, idleRotationSpeed * Time.deltaTime);
            }
        }
    }

    private void OnDisable()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
        
        if (_element)
        {
            _element.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Also stops the attack loop when the turret dies, since Update would no longer stop it.
    /// </summary>
    protected override void kill()
    {
        base.kill();
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
    }
    
    protected override void findTarget()
    {
        // Searches from the turret's center for targetType within the attack handler's range,
        // passing 360 as the angle argument.
        _attackHandler.setTarget(LevelInfo.Instance.findClosestPriorityAdjusted(getCenter(),
            true, targetType, _attackHandler.getRange(), null, 360f, true));
    }

    public override void reset()
    {
        base.reset();
        // Brings back the health bar and its base when the turret is reused.
        if (_element)
        {
            _element.gameObject.SetActive(true);
            _element.healthBase.SetActive(true);
        }
    }
}
