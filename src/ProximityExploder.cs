/*
 * Self-exploder that arms after landing and then explodes when a target of detectionType is within
 * detectionRange. A collision with a layer 8 object starts a one-second coroutine that sets
 * onGround and moves the object to layer 2; until then, collision explosion and activation are
 * held back. While active it also draws a growing detection circle, which wobbles with
 * drawLifeWarning.
 */
using System.Collections;
using UnityEngine;

/**
 * This component make a game object explode, simply attach this component to
 * a prefab that contains (a) collider, (b) transform. Note that the collider
 * or one of its children need to have health handler for this explosion to cause
 * any damage. (ala a health handler)
 */
public class ProximityExploder : SelfExploder
{
	public float detectionRange;
	public HealthType detectionType;
	public LineRenderer detectionLineRenderer;

	private float _detectionLineRadius;
	private bool onGround;

	RaycastHit[] hits;

	protected override void Start()
	{
		base.Start();
		if (detectionLineRenderer)
		{
			detectionLineRenderer.enabled = false;
			detectionLineRenderer.positionCount = 37;
		}
	}

	protected override void Update()
	{
		GameObject player = null;
		if (onGround)
		{ 
			// Searched only once armed; any non-null result from the lookup triggers the
			// explosion.
			player = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, detectionType, detectionRange);
		}

		if (player != null)
		{
			explode();
		}

		base.Update();

		if (_isActive && detectionLineRenderer != false)
		{
			if (_detectionLineRadius < detectionRange)
			{
				// Grows by the full range every half second, e.g. range 4 at 60 fps adds about
				// 0.13 per frame, capped at the range.
				_detectionLineRadius += detectionRange * Time.deltaTime * 2;
				_detectionLineRadius = Mathf.Min(_detectionLineRadius, detectionRange);
			}

			detectionLineRenderer.enabled = true;
			var p = (Time.time - _lifeStart) / lifeTime;
			var circlePoints = Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector.HasValue ? _movementHandler.movementVector.Value : transform.position, _detectionLineRadius, 36);

			for( var i = 1; drawLifeWarning && i < circlePoints.Length; i++ )
			{
				circlePoints[i].y += Mathf.Sin(Time.time * 10 * p + i * 3 * p) * 0.3f * p;
			}
			// Copying the last point into the first closes the ring.
			circlePoints[0] = circlePoints[circlePoints.Length - 1];
			detectionLineRenderer.SetPositions(circlePoints);
		}

		if (!onGround)
		{
			// Before arming, a hit on layer 12 within 10 units below disables this object's
			// collider.
			hits = Physics.RaycastAll(transform.position, Vector3.down, 10f);

			foreach (var hit in hits)
			{
				if (hit.collider.gameObject.layer == 12)
				{
					GetComponent<Collider>().enabled = false;
				}
			}
		}
	}
	

	protected override void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.layer == 8)
		{
			StartCoroutine(ArmProximity());
		}

		if (explodeOnCollision && onGround)
		{
			explode();
		}

		if (triggerOnCollision && !_isActive && onGround)
		{
			_isActive = true;
			_lifeStart = Time.time;
		}
	}

	IEnumerator ArmProximity()
	{
		yield return CoroutineUtils.General.WaitFor1000Ms;
		onGround = true;
		gameObject.layer = 2;
	}

}
