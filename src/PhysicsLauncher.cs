/*
 * Throws a Rigidbody on a ballistic arc. The arc height scales with horizontal distance between
 * minArcHeight and maxArcHeight, the upward speed is set to reach that height, and the horizontal
 * speed covers the distance within the flight time. getTimeToTarget depends on the _arcHeight set
 * by setTarget, so it must be called after it.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PhysicsLauncher : MovementHandler
{
    public float maxDistance;

    public float maxArcHeight;
    public float minArcHeight;

    private float _arcHeight;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    public override Vector3 getDirectionVector() {
        return Vector3.zero;
    }

    public override bool hasReachedTarget() {
        return false;
    }

    public override bool hasTarget() {
        return false;
    }

    public override void setTarget(GameObject target) {
        if (target != null) {
            setTarget(target.transform.position);
        }
    }

    public override float getTimeToTarget() {
        float timeToPeak = Mathf.Sqrt((2 * _arcHeight) / (Mathf.Abs(Physics.gravity.y)));
        // Rise time to the peak plus the fall time from the peak down to y = 0; for example, with
        // an arc of 3, a height of 1 and g = 9.81, the total is 0.78 + 0.90 = 1.68 s.
        float totalTime = Mathf.Sqrt((Mathf.Abs(transform.position.y) + _arcHeight) / (0.5f * Mathf.Abs(Physics.gravity.y))) + timeToPeak;
        return totalTime;
    }

    public override void setTarget(Vector3 target) {
        this.movementVector = target;

        float distance = Vector2.Distance(new Vector2(target.x, target.z), new Vector2(transform.position.x, transform.position.z));
        if (distance > maxDistance) distance = maxDistance;

        // Distance is capped at maxDistance first; for example, with min 1, max 5, maxDistance 10
        // and a distance of 5, the arc height is 3.
        _arcHeight = minArcHeight + (distance / maxDistance) * (maxArcHeight - minArcHeight);
        float timeToPeak = Mathf.Sqrt((2 * _arcHeight) / (Mathf.Abs(Physics.gravity.y)));

        Vector3 direction = Vector3.ProjectOnPlane(target - transform.position, Vector3.up).normalized;

        float totalTimeToTarget = getTimeToTarget();

        float horizontalSpeed = distance / totalTimeToTarget;

        // The upward speed g * timeToPeak is exactly what reaches _arcHeight, because -gravity.y
        // is positive under downward gravity.
        GetComponent<Rigidbody>().velocity = new Vector3(direction.x * horizontalSpeed, -Physics.gravity.y * timeToPeak, direction.z * horizontalSpeed);
        GetComponent<Rigidbody>().angularVelocity = new Vector3(UnityEngine.Random.value * 10, UnityEngine.Random.value * 10, UnityEngine.Random.value * 10);
    }
    
}
