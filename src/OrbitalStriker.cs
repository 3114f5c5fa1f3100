/*
 * An orbital strike that hunts the closest target of targetType and hits it repeatedly. After
 * reset, a damage ring grows over startCooldown. Then a strike lands every interval seconds.
 * During the last strikeDelay seconds before each strike, it takes a pooled effect, shrinks the
 * strike ring and laser effect, and plays the warning sound once. The strike damages every object
 * in damagesTypes around the effect's position. The object disables itself once the strike count
 * reaches getNumberOfStrikes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class OrbitalStriker : MonoBehaviour, IResetable
{
    public SoundIds IncomingStrikeSound = SoundIds.SOUND_NONE;

    public int count;
    public float explosionDmg;
    public float explosionRadius;
    /// <summary>
    /// The Range attribute only limits the Inspector slider, not values set from code.
    /// </summary>
    [Range(1, 10)]
    public float interval;
    [Tooltip("How long the strike is preparing (visual displayed, can't move)")]
    [Range(1, 10)]
    public float strikeDelay;
    public float startCooldown;
    public float movementSpeed;
    public PoolIds explosionEffect;
    public LineRenderer dmgAreaLine;
    public LineRenderer strikeLine;
    public HealthType targetType;
    public HealthType[] damagesTypes;
    public Skill damageIncreaseSkill;
    public Skill strikesIncreaseSkill;
    private int _strikeCount;

    private float _start, _lastStrike;
    private bool _hasStarted;
    private GameObject _target;

    private Vector3 pos;
    private GameObject explosion;
    private VFX_laserBeamSize vfx_laserBeamSize;
    private bool _isEffectSpawned;
    private bool isPoolCreated;

    private bool IncomingStrikeSoundTriggered = false;

    void Start()
    {
        strikeLine.positionCount = 37;
        dmgAreaLine.positionCount = 37;
        // Each instance adds its explosion effect elements to the pool once, after setting
        // poolSize to initialPoolSize.
        if (!isPoolCreated) {
            PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(explosionEffect);
            specs.poolSize = specs.initialPoolSize;
            ListConfig<PoolSpecs,PoolIds>.AddNewElementsToPool(specs);
            isPoolCreated = true;
        }
    }
    void OnEnable()
    {
        if (dmgAreaLine)
        {
            dmgAreaLine.enabled = true;
            dmgAreaLine.positionCount = 37;
            // The ring starts at radius 0.01 and is grown in Update during the start phase.
            dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, 0.01f, 36));
        }
        if (strikeLine)
        {
            strikeLine.enabled = true;
        }
    }
    void OnDisable()
    {
        if (dmgAreaLine)
        {
            dmgAreaLine.enabled = false;
        }
        if (strikeLine)
        {
            strikeLine.enabled = false;
        }
    }
    void Update()
    {
        if (_target == null)
        {
            // While no target is held, the closest priority-adjusted target is searched for again
            // every frame.
            _target = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, targetType);
            
        }
        if (!_hasStarted)
        {
            // The ring grows linearly with time. For example, with startCooldown 2 and radius 4,
            // it has radius 2 after 1 second.
            dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, (Time.time - _start) / startCooldown * explosionRadius, 36));
            if (Time.time - _start > startCooldown)
            {
                _hasStarted = true;
                dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, explosionRadius, 36));
                _lastStrike = Time.time;
            }
        }
        if (_hasStarted)
        {
            // The warning window opens interval minus strikeDelay seconds after the last strike.
            // With interval 5 and delay 2, it covers seconds 3 to 5.
            if (Time.time - _lastStrike > interval - strikeDelay && isPoolCreated)
            {
                if (!_isEffectSpawned)
                {
                    pos = transform.position;
                    explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(explosionEffect);
                    explosion.transform.position = pos;
                    vfx_laserBeamSize = explosion.GetComponent<VFX_laserBeamSize>();
                    _isEffectSpawned = true;
                }
                if (vfx_laserBeamSize != null )
                {
                    //from 0 to 0.25 of the range
                    vfx_laserBeamSize.setRadiusOfEffect(((interval-(Time.time-_lastStrike))/strikeDelay)*(explosionRadius)*0.25f, interval-strikeDelay);
                }
                // The strike ring shrinks the same way, from the full explosionRadius to 0 over
                // strikeDelay.
                strikeLine.SetPositions(Utils.getCirclePoints(Vector3.zero, (interval - (Time.time - _lastStrike)) / strikeDelay * explosionRadius, 36));
                strikeLine.enabled = true;

                if (IncomingStrikeSound != SoundIds.SOUND_NONE && !IncomingStrikeSoundTriggered) {
                    IncomingStrikeSoundTriggered = true;
                    AudioManager.Instance.playSoundAtPosition(IncomingStrikeSound, gameObject.transform.position, 7.5f, 40);
                }
            }
            if (_target != null)
            {
                Vector3 movement = (_target.transform.position - transform.position).normalized * movementSpeed * Time.deltaTime;
                // Moves at movementSpeed but snaps onto the target when the next step would
                // overshoot. The effect is shifted by the same amount so it stays under the
                // striker.
                if ((transform.position - _target.transform.position).sqrMagnitude > movement.sqrMagnitude)
                {
                    transform.position += movement;
                    if (explosion)
                    {
                        explosion.transform.position += movement;
                    }
                }
                else
                {
                    if (explosion)
                    {
                        explosion.transform.position += _target.transform.position - transform.position;
                    }
                    transform.position = _target.transform.position;
                }

                // An inactive target is dropped so that a new one is searched for on the next
                // frame.
                if (!_target.activeSelf)
                {
                    _target = null;
                }
            }
            if (Time.time - _lastStrike > interval)
            {
                _strikeCount++;
                _lastStrike = Time.time;
                _isEffectSpawned = false;
                // Damage is centred on the effect's position, which has been following the striker
                // during the warning window.
                pos = explosion.transform.position;
                // null is passed here and the list that comes back is used.
                List<ObjectInfo> objInRange = LevelInfo.Instance.getObjectsInArea(pos, explosionRadius, null);
                for (int i = 0; i < objInRange.Count; i++)
                {
                    if (objInRange[i].healthHandler)
                    {
                        if (Utils.isInArray(objInRange[i].healthHandler.type, damagesTypes))
                        {
                            Vector3 attackDirection = (objInRange[i].obj.transform.position - pos).normalized;

                            // Knockback points from the blast to the object and is scaled by 2000,
                            // with an empty tag.
                            objInRange[i].healthHandler.getHit(attackDirection * 2000, getExplosionDamage(), DamageType.TYPE_CRITICAL, null, true, "");
                        }
                    }
                }
                // The target is cleared after each strike, so every strike picks the closest
                // target again.
                _target = null;
                strikeLine.enabled = false;
                if (IncomingStrikeSound != SoundIds.SOUND_NONE && IncomingStrikeSoundTriggered) {
                    IncomingStrikeSoundTriggered = false;
                }
            }
        }
        else
        {
            strikeLine.enabled = false;
        }
        // This check runs every frame, including during the start phase.
        if (_strikeCount >= getNumberOfStrikes())
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restarts the cycle from the current time with a fresh start ramp. The incoming-sound flag
    /// and the held effect reference are not cleared here.
    /// </summary>
    public void reset()
    {
        _isEffectSpawned = false;
        _lastStrike = 0;
        _start = Time.time;
        _strikeCount = 0;
        _target = null;
        _hasStarted = false;
    }
    public float getExplosionDamage()
    {
        if (damageIncreaseSkill)
        {

            return GameData.Instance.getSkillValue(damageIncreaseSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade);
        }
        return explosionDmg;
    }


    public int getNumberOfStrikes()
    {
        if (strikesIncreaseSkill)
        {

            // The skill's StrikesIncreaseUpgrade value is rounded to the nearest whole strike
            // count.
            return Mathf.RoundToInt(GameData.Instance.getSkillValue(strikesIncreaseSkill.Id, 0, GameData.Instance.getSkills().StrikesIncreaseUpgrade));
        }
        return count;
    }
}
