/*
 * Abstract base for movement components: subclasses report target state, direction and time to
 * arrive, and the setTarget overloads do nothing by default.
 */
using UnityEngine;

public abstract class MovementHandler : MonoBehaviour {

    public float speed;

    public Vector3? movementVector = null;

    public abstract bool hasReachedTarget();

    public abstract bool hasTarget();

    public abstract Vector3 getDirectionVector();

    public abstract float getTimeToTarget();

    public virtual void setTarget(GameObject target) { }

    public virtual void setTarget(Vector3 target) { }

    public virtual bool isMoving() {
        return true;
    }
}
