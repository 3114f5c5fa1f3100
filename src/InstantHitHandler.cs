/*
 * Hits instantly with a fan of raycasts, fired once on the first Update after each enable, instead
 * of moving a projectile. Awake makes one hit-effect copy per ray when the BulletHandler has a hit
 * prefab. Start works out the range from the weapon specs and the weapon range skill, and takes
 * the damage from BulletHandler. Update then casts numberOfHits rays spread across hitSpreadAngle
 * around the flattened forward vector. It damages any hostile HealthHandler a ray hits and replays
 * an effect where each ray ends. This handler has no travel time and never reaches a target.
 */
using UnityEngine;

public class InstantHitHandler : MovementHandler
{
    [Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
    public bool preventTargetLock = false;
    public GameObject target = null;
    public int numberOfHits = 3;
    public float hitSpreadAngle = 15;

    public WeaponIds weaponId = WeaponIds.NOT_SET;

    protected Collider _targetCollider = null;
    protected Vector3 _direction;

    private ParticleSystem[] _hitFx = null;
    private bool _fired = false;

    private float _damage = 0f;
    private float _range = 0f;

    private void Awake() {
        ParticleSystem _bulletHitFx = GetComponent<BulletHandler>().hitFxPrefab;
        if (_bulletHitFx) {
            // One effect instance per ray, sized by numberOfHits as it is at Awake, so effects
            // from the same volley don't reuse each other.
            _hitFx = new ParticleSystem[this.numberOfHits];
            for (int i = 0; i < this.numberOfHits; i++) {
                _hitFx[i] = (Instantiate(_bulletHitFx.gameObject)).GetComponent<ParticleSystem>();
                _hitFx[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnEnable() {
        // Resetting the flag lets a re-enabled object fire one new volley.
        _fired = false;
    }

    private void Start() {
        PioneerSkills skills = GameData.Instance.getSkills();
        Skill characterSkill = GameData.Instance.getSelectedCharacterSkill();
        WeaponSpecs _specs = _specs = ListConfig<WeaponSpecs,WeaponIds>.getSpecs(weaponId);
        
        // Range grows by the skill fraction; for example, a spec range of 10 with a skill value of
        // 0.2 gives 12.
        _range = _specs.range * (1f + characterSkill.GetSkillValue(skills.WeaponRange));
        _damage = GetComponent<BulletHandler>().damage;
        if (target) {
            setTarget(target);
        }
    }

    void Update() {
        Vector3 hitPoint = Vector3.zero;
        if (!_fired) {
            _fired = true;
            // Start runs before the first Update in Unity's lifecycle, so _range and _damage are
            // set before the first volley.
            for ( int i = 0; i < this.numberOfHits; i++) {
                Vector3 fireDirection = new Vector3(transform.forward.x, 0, transform.forward.z);
                if (this.numberOfHits > 1) {
                    // Rays are spaced evenly from -spread/2 to +spread/2; for example, 3 rays over
                    // 15 degrees go at -7.5, 0 and +7.5. A single ray skips this, which also
                    // avoids dividing by zero.
                    fireDirection = Quaternion.Euler(0, (i * ( this.hitSpreadAngle / (this.numberOfHits - 1)) - this.hitSpreadAngle * 0.5f), 0) * fireDirection;
                }
                RaycastHit hitInfo;
                if (Physics.Raycast(transform.position, fireDirection, out hitInfo, _range)) {
                    HealthHandler _hitedHealthHandler = hitInfo.transform.gameObject.GetComponent<HealthHandler> ();
                    if (_hitedHealthHandler != null && _hitedHealthHandler.type == HealthType.TYPE_HOSTILE) { // Enemy hit
                        _hitedHealthHandler.getHit (transform.forward * 1000, _damage, DamageType.TYPE_CRITICAL , null);
                    }
                    // The effect is placed at the hit object's transform position, not at the
                    // ray's contact point.
                    hitPoint = hitInfo.transform.position;
                }
                else {
                    hitPoint = transform.position + fireDirection.normalized * _range;
                }
                
                if (_hitFx != null) {
                    _hitFx[i].transform.position = hitPoint;
                    // Resetting time replays the effect from its start when it is shown.
                    _hitFx[i].time = 0;
                    _hitFx[i].gameObject.SetActive(true);
                }
            }
        }
    }

    public override Vector3 getDirectionVector() {
        if (_targetCollider != null)
            return (_targetCollider.bounds.center - transform.position).normalized;
        else if (movementVector != null)
            return (movementVector.Value - transform.position).normalized;
        return Vector3.zero;
    }

    public override float getTimeToTarget() {
        return 0;
    }

    public override void setTarget(GameObject target) {
        this.target = target;
        if (target == null) {
            _targetCollider = null;
            return;
        }
        Vector3 _setTarget = target.transform.position;
        if (target.GetComponent<Collider> () != null) {
            _targetCollider = target.GetComponent<Collider>();
            _setTarget = _targetCollider.bounds.center;
        }
        this.setTarget(_setTarget);
        if (preventTargetLock) {
            this.target = null;
            _targetCollider = null;
        }
    }

    public override void setTarget(Vector3 target) {
        this.movementVector = target;
        _direction = ((Vector3)movementVector - transform.position).normalized;
    }

    public override bool hasTarget() {
        if (target || movementVector != null) {
            return true;
        }
        return false;
    }

    public override bool hasReachedTarget() {
        return false;
    }

}
