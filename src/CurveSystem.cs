/*
 * Config asset whose value comes from an animation curve. The time is clamped between 0 and the
 * last key's time, so a curve ending at 2 read at 5 gives its value at 2. A curve with no keys
 * gives 1.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "CurveSystem", menuName = "Config/WeaponsSystems/CurveSystem" )]
public class CurveSystem : WeaponsAttributes
{
	public AnimationCurve curveValues;

	public override float GetValue( float time = 0 )
	{
		float result = 1;
		if( curveValues.length > 0 )
		{
			time = Mathf.Clamp( time, 0, curveValues.keys[curveValues.length - 1].time );
			result = curveValues.Evaluate( time );
		}
		return result;
	}
}
