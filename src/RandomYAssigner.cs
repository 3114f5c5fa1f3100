/*
 * Sets world height to a random value from 0 to 0.01, keeping x and z.
 */
using UnityEngine;

public class RandomYAssigner : MonoBehaviour
{
	public void Awake()
	{
		Vector3 position = base.transform.position;
		position.y = Random.Range(0f, 0.01f);
		base.transform.position = position;
	}
}
