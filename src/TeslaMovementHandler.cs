/*
 * Provides aiming data for a tesla projectile. setTarget stores a target object and an aim point,
 * and getDirectionVector points at the target collider's centre or else at the stored point. At
 * Start it passes the bullet's damage, a fixed weapon spec's radius and a limit of five forks to
 * the main beam.
 */
using UnityEngine;

public class TeslaMovementHandler : MovementHandler, IResetable
{
    [Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
    public bool preventTargetLock;
    public GameObject target;
    public GameObject mainBeam;
    protected Collider _targetCollider;
    protected Vector3 _direction;
    private Transform childTransform;

    private void Awake() 
    {
        childTransform = transform.GetChild(0);
    }

    private void Start()
    {
        if (target)
        {
            setTarget(target);
        }

        // The fork radius always comes from this one weapon spec, whatever weapon fired the shot.
        float radius = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.BLACK_MALE_GUN).radius;
        float damage = GetComponent<BulletHandler>().damage;
        mainBeam.GetComponent<TeslaBeamHandler>().setBeamParams(damage, radius, 5);
    }
	
	public override Vector3 getDirectionVector()
    {
        if (_targetCollider != null)
        {
            // A target collider takes priority over the stored point; with neither, the direction
            // is zero.
            return (_targetCollider.bounds.center - transform.position).normalized;
        }
        if (movementVector.HasValue)
        {
            return (movementVector.Value - transform.position).normalized;
        }
        return Vector3.zero;
    }
	
	public override float getTimeToTarget()
    {
        return 0.0f;
    }
	
	public override void setTarget(GameObject target)
    {
        this.target = target;
        if (target == null)
        {
            _targetCollider = null;
            return;
        }
        Vector3 t = target.transform.position;
        // Aims at the collider's bounds centre when there is one, and otherwise at the target's
        // pivot.
        if (target.GetComponent<Collider>() != null)
        {
            _targetCollider = target.GetComponent<Collider>();
            t = _targetCollider.bounds.center;
        }
        setTarget(t);

        if (preventTargetLock)
        {
            // The object and collider are cleared only after the point is stored, so the direction
            // is kept while tracking stops.
            this.target = null;
            _targetCollider = null;
        }
    }
	
	public override void setTarget(Vector3 target)
    {
        movementVector = target;
        // Worked out once, at the time of the call, and not updated as the projectile moves.
        _direction = (movementVector.Value - transform.position).normalized;
    }
	
	public override bool hasTarget()
    {
        // Stays true once a point has been set, even after target-lock prevention clears the
        // object.
        if (target || movementVector.HasValue)
        {
            return true;
        }
        return false;
    }
	
	public override bool hasReachedTarget()
    {
        return false;
    }

    /// <summary>
    /// Turns the first child back to zero local yaw and keeps its other angles.
    /// </summary>
    public void reset()
    {
        var rotation = childTransform.localEulerAngles;
        rotation.y = 0;
        childTransform.localEulerAngles = rotation;
    }

}
