/*
 * Shows a ground arrow beside the player that points along a NavMeshPath supplied from outside.
 * Each Update asks shouldKeepIndicating whether indicating is enabled and some path corner is
 * still away from the player. That check also records the first such corner as the target. On a
 * change, the arrow scales in with DOTween after a configurable delay, or scales out. While it is
 * active, the arrow eases its position and rotation toward the target corner.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class IndicatePosition : MonoBehaviour
{
	[SerializeField]
	private Image arrowImage;

	private GameObject player;

	private bool isIndicating;

	private int cornerToFollowIndex;

	private bool shouldIndicate;

	private NavMeshPath navMeshPath;

	public int cornerCount;

	private float _defaultIndicatorDelay = 0.75f;

	private float _currentIndicatorDelay;

	private void Awake()
	{
		_currentIndicatorDelay = _defaultIndicatorDelay;
		player = LevelController.Instance.player;
		// The arrow starts at zero scale, so it stays hidden until StartIndicating tweens it up.
		base.transform.localScale = Vector3.zero;
	}

	public void SetArrowColor(Color color)
	{
		arrowImage.color = color;
	}

	public void SetShouldIndicate(bool shouldIndicate)
	{
		this.shouldIndicate = shouldIndicate;
	}

	public void SetNavMeshPath(NavMeshPath path)
	{
		navMeshPath = path;
	}

	private void Update()
	{
		if (isIndicating)
		{
			if (!shouldKeepIndicating())
			{
				StopIndicating();
				return;
			}
		}
		else
		{
			if (!shouldKeepIndicating())
			{
				return;
			}
			StartIndicating();
		}
		Vector3 directionVector = findDirectionVector();
		Vector3 newPosition = calculateNewIndicatorPosition(directionVector);
		updateIndicatorTransform(newPosition, directionVector);
	}

	private bool shouldKeepIndicating()
	{
		if (navMeshPath == null || !shouldIndicate)
		{
			return false;
		}
		cornerCount = navMeshPath.corners.Length;
		for (int i = 0; i < navMeshPath.corners.Length; i++)
		{
			// The squared distance is compared with 6, so corners within about 2.45 units count as
			// reached. The first farther corner becomes the target; if every corner is reached,
			// indicating stops.
			if (!((navMeshPath.corners[i] - player.transform.position).sqrMagnitude < 6f))
			{
				cornerToFollowIndex = i;
				return true;
			}
		}
		return false;
	}

	private void StartIndicating()
	{
		isIndicating = true;
		// DOKill cancels any running scale tween, so that a quick stop and start don't leave two
		// tweens fighting.
		base.transform.DOKill();
		base.transform.DOScale(1f, 0.5f).SetDelay(_currentIndicatorDelay);
	}

	private void StopIndicating()
	{
		isIndicating = false;
		base.transform.DOKill();
		base.transform.DOScale(0f, 0.15f);
	}

	private void updateIndicatorTransform(Vector3 newPosition, Vector3 directionVector)
	{
		// The interpolation factor is mostly the constant 0.35. At 60 fps it is about 0.358, so
		// the arrow closes roughly a third of the gap each frame.
		base.transform.position = Vector3.Slerp(base.transform.position, newPosition, Time.deltaTime * 0.455f + 0.35f);
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(directionVector), Time.deltaTime * 0.75f + 0.5f);
	}

	private Vector3 calculateNewIndicatorPosition(Vector3 directionVector)
	{
		// The distance from the player pulses between 1.375 and 1.875 units: |sin| runs from 0 to
		// 1, plus 2.75, then halved.
		Vector3 position = player.transform.position + directionVector * ((Mathf.Abs(Mathf.Sin(Time.time * 3f)) + 2.75f) / 2f);
		position.y = 0.2f;
		return position;
	}

	private Vector3 findDirectionVector()
	{
		Vector3 normalized = (navMeshPath.corners[cornerToFollowIndex] - player.transform.position).normalized;
		// Normalising happens before y is zeroed, so the flattened vector is shorter than one when
		// the corner lies above or below the player.
		normalized.y = 0f;
		return normalized;
	}

	public void SetIndicatorDelay(float delayValue)
	{
		_currentIndicatorDelay = delayValue;
	}

	public void ResetIndicatorDelay()
	{
		_currentIndicatorDelay = _defaultIndicatorDelay;
	}
}
