/*
 * Moves a rigidbody character from a move vector. Move clamps the vector, turns it into Forward
 * and Turn animator values and stores it, and FixedUpdate later turns the stored vector into
 * rigidbody velocity scaled by MovementSpeed and the latest multiplier. When a look target is
 * locked or aiming is on, Move splits the direction into forward and strafe parts relative to the
 * facing; otherwise Forward is just 1 or 0. A coroutine started by the toggle methods can drive
 * the character itself, steering over the navmesh toward the mission's current objective and
 * asking the AttackHandler to choose targets and fire. Move, Stop and FixedUpdate share the
 * movement field, so whichever of Move or Stop ran last before a physics step sets the velocity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof (Rigidbody))]
    [RequireComponent(typeof (CapsuleCollider))]
    [RequireComponent(typeof (Animator))]
    public class ThirdPersonCharacter : MonoBehaviour
    {
        /// <summary>
        /// The parameter names are hashed once here so the animator calls in Move and Stop skip
        /// string lookups on every frame.
        /// </summary>
        private static readonly int Forward = Animator.StringToHash("Forward");
        private static readonly int Turn = Animator.StringToHash("Turn");
        private static readonly int MovementSpeedHash = Animator.StringToHash("MovementSpeed");

        /// <summary>
        /// Velocity per unit of move length: a full-length move with multiplier 1 gives this many
        /// units per second.
        /// </summary>
        [SerializeField] private float MovementSpeed;

        private Rigidbody m_Rigidbody;
        public Animator m_Animator;
        private AttackHandler m_AttackHandler;
        /// <summary>
        /// Overwritten by every Move call, so FixedUpdate always scales by the multiplier from the
        /// latest Move.
        /// </summary>
        private float m_MoveSpeedMultiplier = 1f;
        private Vector3 movement;

        /// <summary>
        /// While this has a value, Move uses the forward-and-strafe blend instead of the plain
        /// forward value.
        /// </summary>
        [HideInInspector]private Vector3? _lockedLookTarget;
        
        /// <summary>
        /// Set to true by the objective coroutine and set back to false by the toggles after they
        /// stop all coroutines.
        /// </summary>
        private bool isAiOn;
        
        private bool _isAiming ;
        private float _aimingAngle;
        private float _aimingDistance;

        public bool IsAiOn => isAiOn;

        private void Start()
        {
            // An animator assigned in the inspector is kept; one is fetched only if this field is
            // empty.
            if (m_Animator == null)
            {
                m_Animator = GetComponent<Animator>();
            }
	        
            m_Rigidbody = GetComponent<Rigidbody>();

            m_AttackHandler = GetComponent<AttackHandler>();
            
            // With every rotation axis and the Y position frozen, physics cannot tip or lift the
            // body, so the velocity set in FixedUpdate moves it only across the horizontal plane.
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            bool isPlayerCharacter = GetComponent<GhostMovementHandler>() == null;
        }

        /// <summary>
        /// The target's position is copied at call time and flattened to this character's height,
        /// so the lock stays at that point rather than following the target. A null target clears
        /// the lock.
        /// </summary>
        public void setLookTarget(GameObject target)
        {
            if (target == null)
            {
                _lockedLookTarget = null;
            }
            else
            {
                _lockedLookTarget = new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z);
            }
        }

        /// <summary>
        /// The vector is stored exactly as given, with no flattening.
        /// </summary>
        public void setLookTarget(Vector3 targetDirection)
        {
            _lockedLookTarget = targetDirection;
        }

        public void setMovementSpeed(float movementSpeed) {
            MovementSpeed = movementSpeed;
        }

        /// <summary>
        /// Animator values are set without damping so the pose stops at once. Clearing movement
        /// keeps the next FixedUpdate at zero velocity until Move runs again.
        /// </summary>
        public void Stop()
        {
            m_Animator.SetFloat(Forward, 0);
            m_Animator.SetFloat(Turn, 0);

            // The rigidbody is only fetched in Start, so it can still be null if Stop is called
            // earlier.
            if (m_Rigidbody)
            {
                m_Rigidbody.velocity = Vector3.zero;
            }

            movement = Vector3.zero;
        }

        /// <summary>
        /// Returns the side of fwd on which targetDir lies. For example, fwd (0,0,1) and targetDir
        /// (1,0,0) give a cross product of (0,1,0), which gives a dot of 1 with up, so the result
        /// is 1 (right). Parallel or opposite vectors give 0.
        /// </summary>
        public float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            float dir = Vector3.Dot(Vector3.Cross(fwd, targetDir), up);
            if (dir > 0f)
            {
                return 1f;
            }

            if (dir < 0f)
            {
                return -1f;
            }

            else
            {
                return 0f;
            }
        }

        public void Move(Vector3 move, Vector3 look = new Vector3(), float moveSpeedMultiplier = 1f)
        {
            // A diagonal input such as (1,0,1), with length 1.41, becomes about (0.71,0,0.71).
            // Shorter vectors keep their length so they still mean a slower move.
            if (move.magnitude > 1f)
            {
                move.Normalize();
            }

            float x = 0f;
            float z = 0f;

            float curTurnDir = AngleDir(transform.forward, move, Vector3.up);

            m_MoveSpeedMultiplier = moveSpeedMultiplier;
            
            //we need z for forward and turn, we need x for strafe
            if (_lockedLookTarget != null || _isAiming)
            {
                if (_isAiming)
                {
                    
                    TargetAimJoystickHandler.Instance.GetLookAtAimPosition(transform.position, _aimingAngle, _aimingDistance);
                }
                else if (_lockedLookTarget != null)
                {
                  
                    if (!_isAiming)
                    {
                        Vector3 lterg = (Vector3) _lockedLookTarget;
                    }
                    else
                    {
                        TargetAimJoystickHandler.Instance.GetLookAtAimPosition(transform.position, _aimingAngle, _aimingDistance);
                    }

                    
                }

                // Folds the angle into 0 to 90 and records whether the move points backward.
                // Facing (0,0,1): a move of (1,0,0) gives angle 90, so z = 0 and x = 0.5. A move
                // of (0,0,-1) gives angle 180, which folds to 0 with forwardMod -1, so z = -0.5
                // and x = 0. A move at 45 degrees to the right gives z = 0.25 and x = 0.25.
                float strafeAngle = (Vector3.Angle(transform.forward, move));
                float forwardMod = 1f;
                if (strafeAngle > 90f)
                {
                    strafeAngle = 180 - strafeAngle;
                    forwardMod = -1f;
                }

                z = ((90 - strafeAngle)*forwardMod / 90) * 0.5f;

                x = (strafeAngle/90)*0.5f*curTurnDir*forwardMod; //unsure why this requires some modifier, this makes it feel more natural.
            }
            else
            {
                // Forward is set to 1 whatever the length of a move, and to 0 standing still. The
                // real speed comes from the velocity in FixedUpdate.
                z = move == Vector3.zero ? 0f : 1f;
            }
            
            if (_isAiming)
            {
                TargetAimJoystickHandler.Instance.GetLookAtAimPosition(transform.position, _aimingAngle, _aimingDistance);
            }
            else if (m_AttackHandler.GetFireBurstInProgress() && m_AttackHandler.GetIsAutoAim() == false)
            {
                Vector3 temp = new Vector3(transform.position.x + move.x, transform.position.y,
                    transform.position.z + move.z);

                if (m_AttackHandler.getTarget() != null)
                {
                    if (_lockedLookTarget != null)
                    {
                        Vector3 v = (Vector3) _lockedLookTarget;
                    }
                }
            }

            // Stored for FixedUpdate and GetCurrentMovement. Its length is at most 1 after the
            // clamp above.
            movement = move;

            // A damping time of 0.1 seconds blends the animator toward the new values instead of
            // snapping to them.
            m_Animator.SetFloat(Forward, z, 0.1f, Time.deltaTime);
            m_Animator.SetFloat(Turn, x, 0.1f, Time.deltaTime);
            m_Animator.SetFloat(MovementSpeedHash, moveSpeedMultiplier);
        }


        public void FixedUpdate()
        {
            // Example: a move of length 0.5, MovementSpeed 4 and multiplier 2 give a velocity of
            // length 4.
            m_Rigidbody.velocity = movement * MovementSpeed * m_MoveSpeedMultiplier;
        }

        void aiToggle1()
        {
            if (isAiOn)
            {
                // StopAllCoroutines ends every coroutine on this component, not just the objective
                // one.
                StopAllCoroutines();
                isAiOn = false;
            }
            
            else
            {
                // The coroutine sets isAiOn before its first yield, so the flag is already true
                // when StartCoroutine returns.
                StartCoroutine(moveToCurrentObjective(1));
            }
        }
        void aiToggle2()
        {
            if (isAiOn)
            {
                StopAllCoroutines();
                isAiOn = false;
            }
            
            else
            {
                StartCoroutine(moveToCurrentObjective(2));
            }
        }

        IEnumerator moveToCurrentObjective(int type)  //type = 1 for mainobj , type = 2 for all optionals
        {
            isAiOn = true;  
            
            GameObject currentActiveObjective = null;
            
            Vector3 destinationPosition = Vector3.zero;
            
            NavMeshPath navMeshPath = new NavMeshPath();
            
            AttackHandler attackHandler = GetComponent<AttackHandler>();

            while (true)
            {
                if (type == 1)
                {
                    // The objective is read again only when the mission's current object changes.
                    // The destination is therefore worked out once per objective, from the
                    // character's position at that moment.
                    if (currentActiveObjective != MissionController.Instance.getCurrentObjectiveGameObject())
                    {
                        currentActiveObjective = MissionController.Instance.getCurrentObjectiveGameObject();
                        if (currentActiveObjective)
                        {
                            Objective o = currentActiveObjective.GetComponent<Objective>();
                            // The destination lies on the line from the objective toward the
                            // character, at the indicator range divided by 1.5. For example, with
                            // range 9, the objective at the origin and the character at (10,0,0),
                            // it is (6,0,0).
                            destinationPosition = currentActiveObjective.transform.position +
                                                  (transform.position - currentActiveObjective.transform.position)
                                                  .normalized * (o.GetIndicatorRange() / 1.5f);
                        }
                    }
                }
                
                else if (type == 2)
                {
                    if (currentActiveObjective != MissionController.Instance.getCurrentObjectiveGameObjectIncludeOptionals())
                    {
                        currentActiveObjective = MissionController.Instance.getCurrentObjectiveGameObjectIncludeOptionals();
                        if (currentActiveObjective)
                        {
                            Objective o = currentActiveObjective.GetComponent<Objective>();
                            destinationPosition = currentActiveObjective.transform.position +
                                                  (transform.position - currentActiveObjective.transform.position)
                                                  .normalized * (o.GetIndicatorRange() / 1.5f);
                        }
                    }
                }
            
                // With no objective, the loop waits one frame and checks again.
                if (currentActiveObjective == null)
                {
                    yield return null;
                    continue;
                }
                
               
                // sqrMagnitude below 1 means the character is within 1 unit of the destination.
                if ((destinationPosition - transform.position).sqrMagnitude < 1)
                {
                    Stop();
                }
                else
                {
                    NavMesh.CalculatePath(transform.position, destinationPosition, NavMesh.AllAreas, navMeshPath);
                    if (navMeshPath.status == NavMeshPathStatus.PathComplete || navMeshPath.status == NavMeshPathStatus.PathPartial)
                    {
                        // corners[1] is the next waypoint after the start point, so the character
                        // heads along the path rather than straight at the destination.
                        var direction = (navMeshPath.corners[1]-transform.position).normalized;
                   
                        // A half-length direction with multiplier 2 gives a velocity of 0.5 ×
                        // MovementSpeed × 2, which is MovementSpeed.
                        Move(direction/2, Vector3.zero, 2);
                    }
                    
                }
                
                if (attackHandler)
                {
                    // A new closest target is chosen only when targeting is allowed and no target
                    // is currently held.
                    if (attackHandler.isTargetingAllowed() && attackHandler.getTarget() == null)
                    {
                        attackHandler.setClosestTarget();
                    }

                    // Recomputed on every pass, so forced fire stops on the first pass after the
                    // target is lost.
                    attackHandler.setForceFire(attackHandler.getTarget() != null);
                }

                // Resumes after the frame ends, so each pass of the loop runs at most once per
                // frame.
                yield return CoroutineUtils.General.WaitForEndOfFrame;

                
            }
            
        }

        /// <summary>
        /// The flag is read by Move to choose the strafe blend. The angle and distance are stored
        /// for the aim position queries in Move.
        /// </summary>
        public void SetAiming(bool state, float angle, float distance)
        {
            _isAiming = state;
            _aimingAngle = angle;
            _aimingDistance = distance;
        }

        /// <summary>
        /// Returns the vector last stored by Move, or zero after Stop. Its length is at most 1.
        /// </summary>
        public Vector3 GetCurrentMovement()
        {
            return movement;
        }
    }
}
