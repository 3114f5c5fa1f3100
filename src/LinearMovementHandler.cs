/*
 * Moves the object in a straight line along _direction at speed units per second, once per physics
 * step. With a collider target, it re-aims at the collider centre every step and lands exactly on
 * it instead of passing through. setTarget sets the direction, and with preventTargetLock only
 * that direction is kept. Start applies a target set in the inspector. SineMovementHandler builds
 * its weave on the _direction this class keeps.
 */
using UnityEngine;

// Any gameObject will need either LinearMovementHandler or HomingMissileMovementHandler in order to move
public class LinearMovementHandler : MovementHandler
{
    [Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
    public bool preventTargetLock = false;
    public GameObject target = null;
    public float targetPositionY = 0;
    public bool lookAtTarget = true;
    protected Collider _targetCollider = null;
    protected Vector3 _direction;
    private BulletHandler bh;
    
    private void Start()
    {
        if (target) {
            setTarget(target);
        }
        bh = gameObject.GetComponent<BulletHandler>();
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
    
    protected virtual void FixedUpdate () {
        move ();
    }

    void move () {
        if (_targetCollider) {
            _direction = (_targetCollider.bounds.center - transform.position).normalized;
            // if we currenlty move away from the target, meaning the distance to the taget grows, just cling to the target
        }
        else if (bh != null && bh.type == HealthType.TYPE_FRIENDLY) {
            // Only friendly bullets with no collider target are flattened. _direction is not
            // renormalized here, so the step shrinks by the part that was removed.
            _direction.y = 0;
        }

        Vector3 targetPos = transform.position + _direction * Time.fixedDeltaTime * speed;
        
        // Check if moving towards the target or to the side
        if (_targetCollider) {
            // Compares the squared step length with the squared distance to the centre; for
            // example, at speed 20 with a 0.02 s step the move is 0.4, and a centre 0.3 away is
            // reached exactly.
            bool movingTroughTheTarget = (transform.position - targetPos).sqrMagnitude > (transform.position - (_targetCollider.bounds.center)).sqrMagnitude;
            if (movingTroughTheTarget) {
                targetPos = _targetCollider.bounds.center;
            }
        }

        if (lookAtTarget) {
            transform.LookAt(targetPos);
        }
       
        transform.position = targetPos;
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
            if (targetPositionY != 0f) {
                _setTarget.y = targetPositionY;
            }
        }
        this.setTarget(_setTarget);
        // The direction toward the target is already stored by this point, so the object keeps
        // flying along it without re-aiming.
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
            // Uses the same collider centre that move() snaps to, so the 0.1 threshold can be met
            // once the object arrives.
            Vector3 targetCenter = _targetCollider ? _targetCollider.bounds.center : target.transform.position;
            return Vector3.Distance(transform.position, targetCenter) < 0.1f;
        }
        return movementVector != null && Vector3.Distance(transform.position, (Vector3)movementVector) < 0.1f;
    }

}
