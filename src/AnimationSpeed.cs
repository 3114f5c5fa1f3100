/*
 * Sets every state of the attached Animation to one speed when the object wakes.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
	public float Speed = 0.1f;
	protected virtual void Awake()
	{
		foreach(AnimationState state in GetComponent<Animation>())
		{
			state.speed = Speed;
		}
	}
} 
