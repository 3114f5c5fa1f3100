/*
 * Drives a missile along a scripted path rather than by physics. Each FixedUpdate places it from a
 * normalized time, which grows by speed times fixedDeltaTime. As time grows, the missile moves
 * horizontally toward the target, drops linearly from its start height and swings sideways in a
 * sine arc. setTarget records the start and resets time; SetNumber should be called first, because
 * the number chooses the swing side and size.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MissileLauncher : MovementHandler, IBulletOfGroup {
    private Vector3 startPos, forwardToTarget;
    private float dist;
    private float time;
    private float number;
    public float maxDistance;
    public float amplitude;
    private float sign = 1f;
    public override Vector3 getDirectionVector() {
        return Vector3.zero;
    }

    public override bool hasReachedTarget() {
        // For a positive dist this is simply time > 1, meaning one full unit of normalized
        // progress.
        return time * dist > dist;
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
        return 1 / speed;
    }
    
    public void FixedUpdate()
    {
        move();
    }

    private void move() {
        Vector3 progression = new Vector3(time * dist, 0, 0);
        // The yaw from the X axis to the horizontal direction toward the target, folded into
        // -180..180, rotates the local path so that its X axis points at the target.
        float angle = Quaternion.FromToRotation(progression, new Vector3(forwardToTarget.x, 0, forwardToTarget.z)).eulerAngles.y;
        if(angle>180)
            angle -= 360;
        // Log10(1 + 9t) maps 0 to 0 and 1 to 1 but rises fast early. For example, t = 0.5 gives
        // about 0.74, so the sideways swing peaks early.
        float param = Mathf.Log10(1 + time * 9); //easing
        // The height term reaches -startPos.y at time 1, bringing the missile to world height 0.
        // The sideways size is amplitude times floor(number / 2), with the side set by parity.
        // Numbers 0 and 1 fly straight; 2 swings one amplitude to one side and 3 swings the same
        // amount to the other.
        progression = new Vector3(progression.x, -time*startPos.y, amplitude * Mathf.Floor(number/2) * Mathf.Sin(Mathf.PI * param) * sign);
        Vector3 vct = startPos + Quaternion.AngleAxis(angle, Vector3.up)*progression;
        transform.position = new Vector3(vct.x, vct.y, vct.z);
        time += Time.fixedDeltaTime * speed;
    }

    public override void setTarget(Vector3 target)
    {
        movementVector = target;
        startPos = transform.position;
        forwardToTarget = (target - startPos).normalized;
        // Distance is measured on the ground plane and capped at maxDistance, so a farther target
        // is not reached along X.
        dist = Vector2.Distance(new Vector2(target.x, target.z), new Vector2(startPos.x, startPos.z));
        if(dist>maxDistance){
            dist = maxDistance;
        }
        time = 0;
        sign = number % 2 == 0 ? -1 : 1;
        // speed is scaled down by a random factor from 0.5 to 1, and this compounds each time
        // setTarget is called.
        speed *= Random.Range(0.5f, 1f);

    }

    public void SetNumber(int number)
    {
        this.number = number;
    }
}
