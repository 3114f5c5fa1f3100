/*
 * Base for config assets that produce a weapon value, optionally varying with time.
 */
using UnityEngine;

public abstract class WeaponsAttributes : ScriptableObject
{
	public abstract float GetValue( float time = 0 );
}
