/*
 * Base component for reactions run against a hit target; each subclass implements react.
 */
using UnityEngine;

public abstract class BulletHitReaction : MonoBehaviour
{
	public abstract void react(GameObject target);
}
