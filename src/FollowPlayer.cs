/*
 * Moves this object each frame to the player's x and z, pinned at Height.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
	public float Height;

	private Rigidbody rb;

	private GameObject player;

	private void Awake()
	{
		player = LevelController.Instance.player;
	}

	private void Update()
	{
		Vector3 position = player.transform.position;
		position.y = Height;
		base.transform.position = position;
	}
}
