using UnityEngine;

public class ShootInterception
{
    /// <summary>
    /// Returns the aim point: the target's position advanced by relative velocity over the
    /// intercept time. A time of 0 means aim at the target's current position.
    /// </summary>
    public static Vector3 FirstOrderIntercept
    (
    	Vector3 shooterPosition,
    	Vector3 shooterVelocity,
    	float shotSpeed,
    	Vector3 targetPosition,
    	Vector3 targetVelocity
    )
    {
    	Vector3 targetRelativePosition = targetPosition - shooterPosition;
    	Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
    	float t = FirstOrderInterceptTime
    	(
    		shotSpeed,
    		targetRelativePosition,
    		targetRelativeVelocity
    	);
    	// Using relative velocity makes the aim account for the shooter's own motion.
    	return targetPosition + t * (targetRelativeVelocity);
    }
    
    /// <summary>
    /// Solves |P + V·t| = s·t, which is (V·V − s²)t² + 2(V·P)t + P·P = 0. It returns the smallest
    /// positive root, or 0 when there is no intercept.
    /// </summary>
    public static float FirstOrderInterceptTime
    (
    	float shotSpeed,
    	Vector3 targetRelativePosition,
    	Vector3 targetRelativeVelocity
    )
    {
    	float velocitySquared = targetRelativeVelocity.sqrMagnitude;
    	// A target that is nearly stationary relative to the shooter is aimed at directly.
    	if(velocitySquared < 0.001f)
    		return 0f;
    
    	float a = velocitySquared - shotSpeed * shotSpeed;
    
    	//handle similar velocities
    	if (Mathf.Abs(a) < 0.001f)
    	{
    		// When a ≈ 0 the equation becomes linear, t = −c/b. For example, P = (10,0,0), V =
    		// (−5,0,0) and speed 5 give t = −100/(2·−50) = 1.
    		float t = -targetRelativePosition.sqrMagnitude/
    		(
    			2f * Vector3.Dot
    			(
    				targetRelativeVelocity,
    				targetRelativePosition
    			)
    		);
    		return Mathf.Max(t, 0f); //don't shoot back in time
    	}
    
    	float b = 2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
    	float c = targetRelativePosition.sqrMagnitude;
    	float determinant = b*b - 4f*a*c;
    
    	if (determinant > 0f)
    	{ //determinant > 0; two intercept paths (most common)
    		float t1 = (-b + Mathf.Sqrt(determinant))/(2f*a),
    			t2 = (-b - Mathf.Sqrt(determinant))/(2f*a);
    		if (t1 > 0f)
    		{
    			if (t2 > 0f)
    				return Mathf.Min(t1, t2); //both are positive
    			else
    				return t1; //only t1 is positive
    		}
    		else
    			return Mathf.Max(t2, 0f); //don't shoot back in time
    	}
    	else if (determinant < 0f)  //determinant < 0; no intercept path
    		return 0f;
    	else //determinant = 0; one intercept path, pretty much never happens
    		return Mathf.Max(-b/(2f*a), 0f); //don't shoot back in time
    }
}
