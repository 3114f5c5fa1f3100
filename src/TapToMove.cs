/*
 * Turns touch or mouse input into character movement and aiming each frame. Update fills a fixed
 * touch array, skipping touches over UI. A touch that begins on a hostile or neutral target may
 * set the attack target; otherwise one drag finger picks a terrain point as movementVector, and
 * drag time and double taps decide sprinting. moveTowardsTarget then drives the
 * ThirdPersonCharacter toward that point or along the joystick, lookAtTheNearestTarget turns the
 * body toward the attack target, and LateUpdate applies the head angle. Start must run first,
 * since it fills the references and the touch array.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using System;

/// <summary>
/// A/C:
/// * Player moves towards mouse click point or finger touch
/// * When walking towards tap point, drag-sprint allowed:
///     * after sprintDragDelay seconds on mobile (so tap doesn't sprint)
///     * immediately on editor if dragging (so tap sprints), but not on mouse-down
/// * Double tap sprint:
///     * If has target, is disabled, and sprint will not start
///     * On editor: during walk to tap point, double tap toggles sprint on/off
/// * Change direction when new point clicked/touched
/// * Player rotation is instant
/// </summary>
public class TapToMove : MovementHandler
{
	/// <summary>
	/// Maximum seconds between two touches for the second one to count as a double tap.
	/// </summary>
	public float doubleTapTimeThreshold;
	/// <summary>
	/// Maximum distance between the two taps as a fraction of screen width, checked separately on x
	/// and y; both axes divide by Screen.width.
	/// </summary>
	public float doubleTapDeltaThreshold;
	public Camera cam;
	public int maxTrackedTouches;
	public float moveSoundChance;
	public float attackSoundChance;
	[Tooltip("Optional indicator to show where player tapped")]
	public GameObject movementIndicatorPrefab;
	protected GameObject _movementIndicator;
	[Tooltip("How long the player needs to drag until sprint starts")]
	public float sprintDragDelay;
	/// <summary>
	/// When true, holding a drag past sprintDragDelay no longer starts a sprint; only a double tap
	/// does.
	/// </summary>
	public bool sprintRequiresDoubleTap;
	public bool sprintDisabled;
	public bool controlDisabled;
	public GameObject joystick;

	public VirtualStick rotJoy;

	
	[Tooltip("How the shooting will affect the speed of player movement")]
	public float shootingMovementModifier;

	protected float _draggingTime;
	private bool _sprinting;
	/// <summary>
	/// Holds -1 while no finger owns the drag; otherwise it holds the fingerId (0 for the mouse)
	/// whose touch steers movement.
	/// </summary>
	private int _dragFingerId = -1;
	private float _movementSpeedModifier = 1;

	private int _terrainMask;
	/// <summary>
	/// Time of the last frame the drag finger was down; -1 disables double-tap detection for the
	/// next touch.
	/// </summary>
	private float _lastTap;
	private Vector3 _lastTapLocation;

	protected ThirdPersonCharacter _controller;
	protected LevelController _levelController;
	protected AttackHandler _attackHandler;
	
	private HealthHandler _healthHandler;
	private Rigidbody _rigidBody;
	private JoystickHandler _joystickHandler;
	private float joystickMoveAngle = -45;
	protected Vector3 _facingDirection;
	private GameObject _headObject;
	private float _headAngle;
	private float _lastHeadAngle;
	private bool _shouldLookAtTarget;

	private bool _enabled;

	/// <summary>
	/// Reused every frame: Update clears each slot's updated flag and rewrites slots with fresh
	/// input, and the processing loop skips any slot whose flag is false.
	/// </summary>
	private TouchInfo[] _touches;

	private Vector2 joystickRotAngle;
	public Transform turret;

	protected virtual void Start()
	{
		_controller = GetComponent<ThirdPersonCharacter>();
		_attackHandler = GetComponent<AttackHandler>();
		_healthHandler = GetComponent<HealthHandler>();
		_rigidBody = GetComponent<Rigidbody>();
		_terrainMask = 1 << LayerMask.NameToLayer("TerrainPlane");
		
		if (joystick)
		{
			_joystickHandler = joystick.GetComponent<JoystickHandler>();
		}
		GameObject controller = GameObject.Find("LevelController");
		if (controller != null)
		{	
			_levelController = controller.GetComponent<LevelController>();
		}

		if (movementIndicatorPrefab)
		{
			_movementIndicator = Instantiate(movementIndicatorPrefab);
			_movementIndicator.SetActive(false);
		}

		PioneerSkills skills = GameData.Instance.getSkills();
		_controller.setMovementSpeed(GameData.Instance.getSelectedCharacterSkillValue(skills.MovementSpeedUpgrade));

		_lastTap = -1;

		_sprinting = false;

		_enabled = true;

		_touches = new TouchInfo[maxTrackedTouches];

		joystickMoveAngle = GameData.Instance.GetCurrentMission().JoystickMoveAngle;
	}
	public void callUpdate()
	{
		Update();
	}
	public override bool isMoving() { return _sprinting; }

	protected virtual void Update()
	{
		if (_levelController != null && !_levelController.gameRunning)
			return;


		if (!_enabled || _healthHandler.isDead())
		{
			return;
		}

		// Store touch data
		for (int i = 0; i < maxTrackedTouches; i++)
		{
			_touches[i].updated = false;
		}
		//Platform Detect
		for (int i = 0; i < Input.touchCount && i < maxTrackedTouches; i++)
		{
			Touch t = Input.GetTouch(i);
			// Slots are indexed by the touch's position in Input's list, not by fingerId; a touch
			// over UI leaves its slot unchanged.
			if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(t.fingerId))
			{
				_touches[i] = new TouchInfo((Vector3)t.position, t.fingerId, t.phase);
			}
		}

		// Use the mouse if the simulator is running, no touches are detected and we are not clicking on a UI element
		if (!Input.touchSupported && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
		{
			// The mouse writes slot 0 with id 0, and the checks run in this order, so Began wins
			// on the press frame and Ended on the release frame.
			if (Input.GetMouseButton(0))
			{


				_touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Moved);
			}
			if (Input.GetMouseButtonDown(0))
			{

				_touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Began);
			}
			if (Input.GetMouseButtonUp(0))
			{

				_touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Ended);
			}
		}



		for (int i2 = 0; i2 < _touches.Length && !controlDisabled; i2++)
		{
			if (!_touches[i2].updated)
			{
				continue;
			}
				
			if (_touches[i2].phase == TouchPhase.Began
				|| _touches[i2].phase == TouchPhase.Moved
				|| _touches[i2].phase == TouchPhase.Stationary)
			{
				// Touch the point where we want to move
				Ray ray = cam.ScreenPointToRay(_touches[i2].position);
				RaycastHit hit;

				bool canMove = true;

				// Check if we hit any other objects
				if (_touches[i2].phase == TouchPhase.Began)
				{ 
                    // Casts a sphere of radius 0.5 for 100 units through every layer under the
                    // tap; the loop stops at the first hit that blocks movement.
                    RaycastHit[] hits = Physics.SphereCastAll(ray, .5f, 100.0f);
                    for(int h=0; h < hits.Length && canMove; h++)
                    {
                        RaycastHit hitL= hits[h];
                        HealthHandler healthHandler = hitL.collider.gameObject.GetComponent<HealthHandler>();
                        if (healthHandler != null)
                        {
                            if (healthHandler.type == HealthType.TYPE_HOSTILE || healthHandler.type == HealthType.TYPE_NEUTRAL)
                            { // we hit an enemy
                                if (_attackHandler)
                                {
                                    // check if we can reach it now
                                    _attackHandler.setTarget(hitL.collider.gameObject);
                                    // In controls type 0 an out-of-range target is cleared; in the
                                    // other types the tapped target is kept even when out of
                                    // range.
                                    if (!_attackHandler.isInAttackRange() && (int)GameData.Instance.getControlsType() != 0)
                                    { // not in range
                                        // clear the target again
                                        _attackHandler.setTarget(null);
                                    }
                                    else
                                    { // can reach it
                                        if (UnityEngine.Random.value < attackSoundChance)
                                        {
                                        }
                                    }

                                }
                                // A hostile or neutral target within attack range consumes the tap
                                // instead of moving.
                                if (_attackHandler.isInAttackRange())
                                {
                                    canMove = false; // the DOUBLE SHOOT BUG this caused
                                }
                            }
                        }

                        ITouchableItem touchableItem = hitL.collider.gameObject.GetComponent<ITouchableItem>(); // touchableitem
                        if (touchableItem != null && touchableItem.touched())
                        {
                            Vector3 dir = hitL.collider.bounds.center;
                            dir.y = transform.position.y;

                            canMove = false;
                        }
                    }
                    
					// Only controls type 0 tracks drags. The first movement tap claims the drag
					// finger and resets drag time, and later fingers are ignored while it is held;
					// a tap that hit something stops sprinting.
					if ((int)GameData.Instance.getControlsType() == 0) // only allow for running stuff
					{ 
						if (canMove)
						{ // only when we don't shoot to prevent double shoot bug
							// Track dragging
							if (_dragFingerId == -1)
							{
								_draggingTime = 0.0f;
								_dragFingerId = _touches[i2].id;

								if (UnityEngine.Random.value < moveSoundChance)
								{
								}
							}
						}
						else
						{
							_sprinting = false;
							_draggingTime = 0.0f;
						}
					}
				}
				else if (_touches[i2].id == _dragFingerId)
				{
					// On later frames the held finger retargets only once drag time exceeds
					// sprintDragDelay. With a delay of 0.3, a finger held for 0.2 s keeps the
					// touch-down target and stops any sprint.
					canMove = false;
					_draggingTime += Time.deltaTime;
				}

				// If we would like to move move, update location
				if ((int)GameData.Instance.getControlsType() == 0)
				{ // only allow for running stuff
					// _lastTap and _lastTapLocation are refreshed every frame the finger is down,
					// so the double-tap window counts from the previous touch's last frame, not
					// its start.
					if (_touches[i2].id == _dragFingerId)
					{
						if ((canMove || _draggingTime > sprintDragDelay)
							&& Physics.Raycast(ray, out hit, 100.0f, _terrainMask))
						{
							// Double tap
							if (_touches[i2].phase == TouchPhase.Began
							    && Time.time - _lastTap < doubleTapTimeThreshold
							    && Mathf.Abs((_lastTapLocation.x - _touches[i2].position.x) / Screen.width) < doubleTapDeltaThreshold
							    && Mathf.Abs((_lastTapLocation.y - _touches[i2].position.y) / Screen.width) < doubleTapDeltaThreshold)
							{
								if (!sprintDisabled)
								{
									_sprinting = true;
								}
								// Pushes drag time far past sprintDragDelay so the finger steers
								// at once; at Time.time 10 with a delay of 0.5 it becomes 8.5.
								_draggingTime = Time.time - sprintDragDelay - 1.0f;
							}

							// update target
							setTarget(hit.point);
						}
						else
						{
							_sprinting = false;
						}

						// Track last press for double press detection
						_lastTap = Time.time;
						_lastTapLocation = _touches[i2].position;
					}
				}
			}
			else
			{
				// An ended or cancelled drag touch ends the drag; after a drag longer than
				// sprintDragDelay, _lastTap is reset so the next touch can't count as a double
				// tap.
				if (_dragFingerId != -1 && _dragFingerId == _touches[i2].id)
				{
					// Touch has ended
					_dragFingerId = -1;
					_sprinting = false;

					if (_draggingTime > sprintDragDelay)
					{
						_lastTap = -1f;
					}
					_draggingTime = -1.0f;
				}
			}
		}

		// Reached means within about 0.32 units on the XZ plane (squared distance below 0.1); this
		// clears both the point and the sprint.
		if (hasReachedTarget())
		{
			movementVector = null;
			_sprinting = false;
		}

		if (_draggingTime > sprintDragDelay && !sprintRequiresDoubleTap && !sprintDisabled)
		{
			_sprinting = true;
		}
		// A nonzero mode aims the turret one unit out along the rotation stick, with stick y
		// mapped to world z, then adds 45 degrees of yaw; otherwise the turret faces the attack
		// target.
		if((int)ObvaTixGameConfigs.mode != 0)
        {
            if (rotJoy.dragValue != Vector2.zero)
            {
                Vector3 v = new Vector3(turret.transform.position.x + rotJoy.dragValue.normalized.x, turret.transform.position.y, (turret.transform.position.z + rotJoy.dragValue.normalized.y));
                turret.transform.LookAt(v);
                turret.transform.eulerAngles += Vector3.up * 45;
            }
        }
        else
        {
            GameObject t = _attackHandler.getTarget();
            if (t)
            {
                turret.LookAt(t.transform);
            }
        }

		// Movement runs before facing, so lookAtTheNearestTarget sees the _facingDirection that
		// Move stored this frame.
		moveTowardsTarget();
		lookAtTheNearestTarget();
	}

	/// <summary>
	/// In controls type 0 with a point set, the character moves toward that point on the XZ plane;
	/// otherwise a deflected joystick drives it. With neither, it stops and the point clears.
	/// </summary>
	protected virtual void moveTowardsTarget()
	{
		if ((int)GameData.Instance.getControlsType() == 0)
		{ // only allow for running stuff
			if (movementVector != null)
			{
				// y is left at 0, so height differences don't affect the move direction.
				Vector3 movementVectorTemp = new Vector3
				{
					x = ((Vector3)movementVector).x - _controller.gameObject.transform.position.x,
					z = ((Vector3)movementVector).z - _controller.gameObject.transform.position.z,
				};

				if (_movementIndicator)
				{
					_movementIndicator.SetActive(true);
					_movementIndicator.transform.position = (Vector3)movementVector + Vector3.up * 0.1f;
				}

				Move(movementVectorTemp);

				return;
			}		
		}
		// Right joystick on auto run
		if (_joystickHandler)
		{
		
			// IsAiOn lets this branch run even with a centred stick.
			if (_joystickHandler.stickDirection != Vector2.zero || _controller.IsAiOn)
            {
                // With the default angle of -45, stick (0, 1) becomes (0.707, 0.707), which gives
                // the world direction (0.707, 0, 0.707); the target is set that offset ahead.
                Vector3 stickDir = Quaternion.Euler(0f, 0f, joystickMoveAngle) * _joystickHandler.stickDirection;
				stickDir = new Vector3(stickDir.x, 0 , stickDir.y);
                setTarget(transform.position + stickDir);
				Move(stickDir);
				return;
			}
		}

		// No movement vector or joystick direction
		if (_movementIndicator)
		{
			_movementIndicator.SetActive(false);
		}
		_controller.Stop();
		_draggingTime = 0;

		_facingDirection = transform.forward;
		movementVector = null;
	}

	/// <summary>
	/// Acts only outside controls type 0, when targeting is allowed and a target exists while the
	/// attack handler is not firing; it finds the Head child on first use.
	/// </summary>
	protected void lookAtTheNearestTarget()
	{
		_shouldLookAtTarget = false;

		if ((int)GameData.Instance.getControlsType() != 0
			&& _attackHandler.isTargetingAllowed()
			&& _attackHandler.getTarget() != null && !_attackHandler.isFiring())
		{
			GameObject target = _attackHandler.getTarget();
			if (target)
			{

				if (!_headObject)
				{
					_headObject = Utils.findGameObjectRecursively(transform, "Head");
				}
		
				if (turret) turret.LookAt(target.transform);

				// c is the signed yaw between the last movement facing and the current forward.
				float c = Vector3.Angle(_facingDirection, transform.forward) * Mathf.Sign(Vector3.Cross(_facingDirection, transform.forward).y);
				if (Mathf.Abs(c) < 105.0f)
				{
					// Distance to the target is clamped to 0..6 and turned into a factor of 0..3
					// that grows as the target gets closer; at distance 2 with c of 0, the new
					// forward is facing plus twice forward.
					float angleToTarget = Mathf.Clamp(Vector3.Distance(transform.position, target.transform.position), 0.0f, 6.0f);
					float angleDiff = (6.0f - angleToTarget) / 2.0f;
					float weight = (105.0f - Mathf.Abs(c)) / 105.0f;

					Vector3 newFacingDirection = _facingDirection + transform.forward * (weight * angleDiff);
					transform.forward = newFacingDirection.normalized;

					// The head takes 75% of c, and when that change is 5 degrees or more it turns
					// at most 360 degrees per second, about 6 degrees per frame at 60 fps.
					_headAngle = c * 0.75f;
					_shouldLookAtTarget = true;
					{
						Vector3 r = Quaternion.Euler(0.0f, _headAngle, 0.0f) * _facingDirection;
						float headMoveAngle = Vector3.Angle(transform.forward, r) * Mathf.Sign(Vector3.Cross(transform.forward, r).y);
						if (Mathf.Abs(_lastHeadAngle - headMoveAngle) >= 5)
						{
							_headAngle = _lastHeadAngle - Time.deltaTime * 360.0f * Mathf.Sign(_lastHeadAngle - headMoveAngle);
						}
						else
						{
							_headAngle = headMoveAngle;
						}
					}
				}
				else
				{
					// Beyond 105 degrees the body snaps back to the movement facing.
					transform.forward = _facingDirection;
				}
			}
		}
	}

	protected virtual void LateUpdate()
	{
		updateHeadRotation();
	}

	private void updateHeadRotation()
	{
		if (_headAngle != 0.0f)
		{
			if (!_shouldLookAtTarget)
			{
				if (_headAngle > 0.0f)
				{
					// When not looking at a target, the head angle decays toward 0 at 120 degrees
					// per second. The clamp stops overshoot: 2 degrees with deltaTime 0.02 ends at
					// 0, not -0.4.
					_headAngle = Mathf.Clamp(_headAngle - Time.deltaTime * 120.0f, 0.0f, _headAngle);
				}
				else
				{
					_headAngle = Mathf.Clamp(_headAngle + Time.deltaTime * 120.0f, _headAngle, 0.0f);
				}
			}

			if (_headObject)
			{
				// The angle is applied about the head's local Z on top of its current rotation;
				// _lastHeadAngle updates only when a Head object exists.
				_headObject.transform.rotation = _headObject.transform.rotation * Quaternion.Euler(0.0f, 0.0f, _headAngle);
				_lastHeadAngle = _headAngle;
			}
		}
	}

	public override bool hasTarget()
	{
		return movementVector != null;
	}

	public void stop(bool removeTarget = true)
	{
		if (removeTarget)
			setTarget((GameObject)null);

		_controller.Stop();
	}

	public override float getTimeToTarget()
	{
		// Divides the distance by the speed stored by the last Move, so 3 units at 1.5 gives 2
		// seconds; -1 means no target.
		return ((movementVector == null) ? -1f : 
				(transform.position - (Vector3)movementVector).magnitude / speed);
	}

	public override Vector3 getDirectionVector()
	{
		return ((movementVector == null) ? Vector3.zero : 
				((Vector3)movementVector - transform.position).normalized);
	}

	public override bool hasReachedTarget()
	{
		if (movementVector != null)
		{
			float x = transform.position.x - ((Vector3)movementVector).x;
			float z = transform.position.z - ((Vector3)movementVector).z;

			// Height is ignored, and with no point set the target counts as reached.
			return (x * x + z * z) < 0.1f;
		}

		return true;
	}

	public void switchControls()
	{
		sprintRequiresDoubleTap = !sprintRequiresDoubleTap;
	}

	public override void setTarget(Vector3 target)
	{
		movementVector = target;
	}

	/// <summary>
	/// Set target
	/// </summary>
	/// <param name="target">Target point for navigation</param>
	public override void setTarget(GameObject target)
	{
		if (target != null)
			setTarget(target.transform.position);
		else
			movementVector = null;
	}

	/// <summary>
	/// Set speed multiplier
	/// </summary>
	/// <param name="value">Multiplies the movement speed.</param>
	public void setMovementSpeedModifier(float value)
	{
		_movementSpeedModifier = value;
	}

	/// <summary>
	/// Get speed multiplier
	/// </summary>
	/// <returns>Speed multiplier modified with the modifier</returns>
	public float getMovementSpeedModifier()
	{
		return _movementSpeedModifier;
	}
	public void Move(Vector3 move)
	{
		// Firing scales speed by shootingMovementModifier, on top of the external speed modifier.
		float movementMultiplier = (_attackHandler.isFiring()) ? shootingMovementModifier : 1;

		_controller.Move(move.normalized, Vector3.zero, movementMultiplier * _movementSpeedModifier);
		_facingDirection = transform.forward;

		speed = _rigidBody.velocity.magnitude;
	}

	public void setEnabled(bool enabled)
	{
		_enabled = enabled;
	}

	public void setAttackHandler(AttackHandler attackHandler)
	{
		_attackHandler = attackHandler;
	}
}
