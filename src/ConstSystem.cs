/*
 * Config asset that returns its fixed value for any time passed to GetValue.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "ConstSystem", menuName = "Config/WeaponsSystems/ConstSystem" )]
public class ConstSystem : WeaponsAttributes
{
	public float value;

	public override float GetValue( float time = 0 )
	{
		return value;
	}
}
