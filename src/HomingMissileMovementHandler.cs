/*
 * Steers a projectile each physics step toward the nearest live hostile, turning its heading by a
 * limited angle and moving at a random speed that rises and falls on a sine wave. OnEnable picks
 * the speed, the sine rate and the turn sign, scales the speed by the selected character's bullet
 * speed skill, and starts a coroutine that keeps looking for a target. move() uses that target, or
 * one given through setTarget. With no live target it falls back to a point just ahead of the
 * player. The setTarget overloads also store the point that getDirectionVector, getTimeToTarget
 * and hasReachedTarget read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// Any gameObject will need either LinearMovementHandler or HomingMissileMovementHandler in order to move
public class HomingMissileMovementHandler : MovementHandler
{
    /// <summary>
    /// Turn rate in degrees per second. OnEnable multiplies it by a random +1 or -1, and while a
    /// target is held move() adds it to currentAngularSpeed every step.
    /// </summary>
    public float AngularSpeed = 15.0f;
    public float PatrolSpeedMin = 5.0f;
    public float PatrolSpeedMax = 7.5f;
    public bool preventTargetLock = false;
    public GameObject target = null;
    public float targetPositionY = 0;
    public bool lookAtTarget = true;
    public bool StraightLineMovementWhenNoTargetAquired = false;
    
    protected Collider _targetCollider = null;
    protected Vector3 _direction;

    private BulletHandler bh;
    
    private float patrolSpeedRandomized;
    private float patrolSpeedChangeFraction;
    private float sinParamChangeSpeed;
    private float sinParamChange = 0;
    
    /// <summary>
    /// Grows while a target is held, so the turn tightens the longer a lock lasts, and goes back to
    /// AngularSpeed without one.
    /// </summary>
    private float currentAngularSpeed = 0;

    HealthHandler _targetHealthHandler;
    
    private void Start()
    {
        bh = gameObject.GetComponent<BulletHandler>();
    }

    private bool lookingForTargetForTheFirstStime = false;

    private void OnEnable() {
        // skills is static, so the first enabled instance fetches it and every later instance
        // reuses it.
        if (skills == null) {
            skills = GameData.Instance.getSkills();
        }

        patrolSpeedRandomized = UnityEngine.Random.Range(PatrolSpeedMin, PatrolSpeedMax);
        patrolSpeedChangeFraction = patrolSpeedRandomized / UnityEngine.Random.Range(  3f, 5f);
        sinParamChangeSpeed =  UnityEngine.Random.Range(  3f, 6f);
        // The skill value is clamped to 100..1000 and divided by 100, which gives a multiplier of
        // 1 to 10; for example, a value of 250 turns a random speed of 6 into 15.
        float stat = Mathf.Clamp(GameData.Instance.getSelectedCharacterSkillValue(skills.BulletSpeedUpgrade), 100f, 1000f) / 100;

        patrolSpeedRandomized *= stat;

        _direction = Vector3.forward;
        _searchForTargetCoroutine = StartCoroutine (searchForTarget ());

        // Runs on every enable, so the sign is drawn again each time. A negative angle makes
        // Vector3.RotateTowards turn away from targetDirection instead of toward it.
        AngularSpeed *= UnityEngine.Random.Range(0, 2) != 0 ? +1 : -1;
    }
    
    private void OnDisable () {
        if (_searchForTargetCoroutine != null)
            StopCoroutine (_searchForTargetCoroutine);
        target = null;
    }

    Coroutine _searchForTargetCoroutine = null;
    /// <summary>
    /// Runs while the component is enabled. It searches when there is no target or the current one
    /// is inactive or dead, then waits before checking again.
    /// </summary>
    IEnumerator searchForTarget () {
        while (true) {
            // if we have a null target
            if (target == null) {
                findTarget();
            } // or we had a target before but now it's missing
            else if (target) {
                if (!target.gameObject.activeSelf || _targetHealthHandler.isDead () ) {
                    findTarget();
                }
            }
            yield return CoroutineUtils.General.WaitFor300Ms;
        }
    }

    static PioneerSkills skills = null;

    /// <summary>
    /// Looks first within 5 units of the missile, then within 12 units of the player. If both
    /// searches fail, the current target is left unchanged.
    /// </summary>
    void findTarget () {
        // look around us
        GameObject _target = getPotentialTarget (transform.position, 5.0f);

        // if no targets were found and we have a pleyer
        GameObject player = LevelController.Instance.player;
        // look around the player
        if (!_target && player) {
            _target = getPotentialTarget (player.transform.position, 12.0f);
        }

        if (_target) { // if something was found, we set a new target
            target = _target;
            _targetHealthHandler = target.GetComponent<HealthHandler>();
        }
    }

    /// <summary>
    /// Returns the closest object that is hostile, active, not dead and not the player, or null
    /// when nothing qualifies.
    /// </summary>
    GameObject getPotentialTarget (Vector3 position, float maxDistance) {
        GameObject player = LevelController.Instance.player;
        List<ObjectInfo> nearObjects = LevelInfo.Instance.getObjectsInArea(position, maxDistance);
        GameObject _target = null;
        float _closestDistance = Single.MaxValue;
        for (int i = 0; i < nearObjects.Count; i++) {
            if (nearObjects[i].healthHandler != null) {
                // we need it to be hostile, active and alive
                if (nearObjects[i].healthHandler.type == HealthType.TYPE_HOSTILE && nearObjects[i].obj.activeSelf && !nearObjects[i].healthHandler.isDead() && nearObjects[i].obj != player) {
                    // and the closest one
                    float _distance = Vector3.Distance (nearObjects[i].obj.transform.position, position);
                    if (_distance < _closestDistance) {
                        _target = nearObjects[i].obj;
                        _closestDistance = _distance;
                    }
                }
            }
        }
        return _target;
    }

    public override Vector3 getDirectionVector() {
        if (_targetCollider != null)
            return (_targetCollider.bounds.center - transform.position).normalized;
        else if (movementVector != null)
            return (movementVector.Value - transform.position).normalized;
        return Vector3.zero;
    }

    public override float getTimeToTarget() {
        if (target == null && movementVector == null)
            return 0;
        else if (target != null)
            return (target.transform.position - transform.position).magnitude / speed;
        else
            return (movementVector.Value - transform.position).magnitude / speed;
    }

    protected virtual void FixedUpdate() {
        move();
    }

    void move() {
        sinParamChange += Time.fixedDeltaTime;
        
        // Fetched every step because target can also arrive through the public field or setTarget,
        // and neither of those sets _targetHealthHandler.
        if (target != null)
            _targetHealthHandler = target.GetComponent<HealthHandler>();
        
        if (target) {
            if ( !target.gameObject.activeSelf || _targetHealthHandler.isDead ()) {
                target = null;
            }
        }
        
        // check for target
        Vector3 targetPos;
        // if we have a gameObject, we use it
        if (target && target.gameObject.activeSelf && !_targetHealthHandler.isDead () ) {
            targetPos = target.transform.position;
            currentAngularSpeed += AngularSpeed * Time.fixedDeltaTime;
        } // if not, we get fixed forward of the player
        else {
            Vector3 playerPos = LevelController.Instance.player.transform.position;
            Vector3 distance = Vector3.forward * 1.5f;
            targetPos = playerPos + distance;
            // With no live target, the missile heads for a point 1.5 units along world forward
            // from the player, using the base turn rate.
            currentAngularSpeed = AngularSpeed;
        }
        
        Vector3 directionVector = _direction; // initial direction
        Vector3 targetDirection = (targetPos - transform.position).normalized;
        // Setting y to 0 keeps steering on the horizontal plane. The shorter vector does no harm,
        // because RotateTowards with a magnitude delta of 0 keeps the current vector's length.
        targetDirection.y = 0;

        // Make the direction move towards targetDirection by angle
        float _angle = (currentAngularSpeed * Mathf.Deg2Rad) * Time.fixedDeltaTime;

        if (StraightLineMovementWhenNoTargetAquired) {
            // Without a target the angle is 0, so the heading stays fixed.
            _angle = (target ? currentAngularSpeed : 0) * Mathf.Deg2Rad * Time.fixedDeltaTime;
        }

        Vector3 smoothDirection = Vector3.RotateTowards(directionVector, targetDirection,_angle, 0.0f);
        _direction = smoothDirection.normalized;

        // calculate randomized speed
        
        float patrolSpeedScale = patrolSpeedRandomized / 4; 

        // With P as patrolSpeedRandomized, speed is P - P/4 + P/4 * sin(...), which swings between
        // P/2 and P; for example, P = 6 moves between 3 and 6 units per second.
        Vector3 patrolPos = transform.position + (_direction) * Time.fixedDeltaTime * (patrolSpeedRandomized - patrolSpeedScale + (patrolSpeedScale * Mathf.Sin (sinParamChange * sinParamChangeSpeed)));
         
        // Height is pinned to 0.5. LookAt runs before the move so the object faces the point it is
        // about to occupy.
        patrolPos.y = 0.5f;
        transform.LookAt(patrolPos);
        
        transform.position = patrolPos;
    }

    /// <summary>
    /// With preventTargetLock only the direction set by the Vector3 overload is kept, but the
    /// search coroutine can still assign a new target later.
    /// </summary>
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
            if (targetPositionY != 0f) {
                _setTarget.y = targetPositionY;
            }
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
        if (target) {
            return Vector3.Distance(transform.position, target.transform.position) < 0.1f;
        }
        return movementVector != null && Vector3.Distance(transform.position, (Vector3)movementVector) < 0.1f;
    }

}
