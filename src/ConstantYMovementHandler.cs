using UnityEngine;

public class ConstantYMovementHandler : LinearMovementHandler
{
    public float TargetYPos = 0.5f;
    public float posApproachSpeed = 1f;

    protected override void FixedUpdate()
    {
        //Remove vertical component of direction
        _direction.y = 0;

        //call base class to perform movement
        base.FixedUpdate();

        //Check y error >
        if (Mathf.Abs(this.transform.position.y - TargetYPos) > 0.001f)
        {
            //Apply approach speed to move towards y target position
            float targetY = this.transform.position.y;
            // Steps by a fixed amount per physics step, so it can overshoot by up to
            // posApproachSpeed * fixedDeltaTime and then step back.
            if (this.transform.position.y > TargetYPos)
                targetY -= posApproachSpeed * Time.fixedDeltaTime;
            else
                targetY += posApproachSpeed * Time.fixedDeltaTime;

            this.transform.position = new Vector3(this.transform.position.x, targetY, this.transform.position.z);
        }
    }

    public override void setTarget(Vector3 target)
    {
        // Target is projected onto the ground plane so the direction is horizontal only.
        this.movementVector = new Vector3(target.x, 0, target.z);

        this._direction = (this.movementVector.Value - new Vector3(this.transform.position.x, 0, this.transform.position.z)).normalized;
        this._direction.y = 0;
    }
}
