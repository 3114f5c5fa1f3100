/*
 * Drives an AI-controlled unit that follows the player, fights hostiles, uses equipment skills and
 * works on mission objectives, all on top of inherited tap-to-move steering. On each Update it
 * finds the player and measures the distance to them. setGhostAction then picks or overrides the
 * current AIAction, useSkills fires any equipment whose conditions and cooldowns allow it, and
 * executeCurrentAction runs the handler for that action, which sets or clears the inherited
 * movement target. moveTowardsTarget then steers around obstacles toward that target. Timing works
 * through absolute Time.time stamps kept in fields, and LateUpdate allows shooting only while the
 * action is attack.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Uses the inherited setTarget, movementVector, _controller and _attackHandler, and overrides
/// moveTowardsTarget so the ghost steers around obstacles by sphere casts instead of heading
/// straight at its target.
/// </summary>
public class GhostMovementHandler : TapToMove
{
    /// <summary>
    /// Each value has one handler in executeCurrentAction. IDLE is the only state whose handler
    /// makes fresh decisions, so most other handlers return to it through finishCurrentAction when
    /// they end.
    /// </summary>
    public enum AIAction
    {
        AI_ACTION_IDLE = 0,
        AI_ACTION_STAND,
        AI_ACTION_ATTACK,
        AI_ACTION_MOVE_TOWARDS_PLAYER,
        AI_ACTION_RETREAT,
        AI_ACTION_RECON,
        AI_ACTION_DO_OBJECTIVE
    };

    /// <summary>
    /// One value is rolled per ghost in Start and used only in ghostDoObjective. STAND never
    /// wanders inside an objective. The other two wander, and ALWAYS_MOVE also zeroes the recon
    /// timer on arrival so a new point is picked at once. MAX only bounds the random roll.
    /// </summary>
    public enum AICaptureObjectiveBehavior
    {
        AI_CAPTURE_BEHAVIOR_STAND = 0,
        AI_CAPTURE_BEHAVIOR_RECON,
        AI_CAPTURE_BEHAVIOR_ALWAYS_MOVE,
        AI_CAPTURE_BEHAVIOR_MAX
    };

    public string ghostTag;
    /// <summary>
    /// Passed to pickRandomSkills in Start, so a value set through setGhostLevel after Start has no
    /// effect on skills.
    /// </summary>
    private int _ghostLevel;

    /// <summary>
    /// Rolled per ghost in Start. The ghost stands once it is within _minDistance of the player and
    /// starts walking back when it is beyond _maxDistance.
    /// </summary>
    private float _minDistance;
    private float _maxDistance;

    private GameObject _player;
    private HealthHandler _playerHealthHandler;

    /// <summary>
    /// Recomputed at the top of every active Update, before any decision reads it.
    /// </summary>
    private float _distanceToPlayer;
    /// <summary>
    /// Update does nothing while this is false. Start sets it to true, and deactivateGhost sets it
    /// back to false.
    /// </summary>
    private bool _active = false;

    // actions
    private AIAction _currentAction = AIAction.AI_ACTION_IDLE;

    /// <summary>
    /// Earliest time the idle handler may roll another random recon point.
    /// </summary>
    private float _reconNextTime;
    private Vector3 _reconTarget;

    /// <summary>
    /// Absolute time at which the stand action ends, not a duration.
    /// </summary>
    private float _standTime;

    /// <summary>
    /// Retreat destination, fixed when the retreat begins.
    /// </summary>
    private Vector3 _moveTarget;

    /// <summary>
    /// Cooldown for the short retreat used when the ghost is crowded while attacking.
    /// </summary>
    private float _attackRetreatNextTime;

    /// <summary>
    /// Limits the line-of-sight cast in setAttackAction to one every 0.5 s.
    /// </summary>
    private float _attackLosCheckNextTime;

    /// <summary>
    /// Cooldown for the low-health retreat in setGhostAction.
    /// </summary>
    private float _retreatNextTime;

    /// <summary>
    /// Set when a line-of-sight check fails during an attack. It blocks attacks until
    /// _preventsAttackEndTime, which is 3 s later, and while set it also lets the idle handler pick
    /// objectives even with hostiles close by.
    /// </summary>
    private bool _preventsAttacks;
    private float _preventsAttackEndTime;

    // ai thinking variables
    private float _nextThinkTime;

    // ghost stuck check variables
    private Vector3 _ghostStuckPosition;
    /// <summary>
    /// Largest squared distance from _ghostStuckPosition seen since the last 2 s checkpoint.
    /// </summary>
    private float _ghostStuckPositionMaxSqrDiff;
    private float _ghostCheckStuckTime;

    /// <summary>
    /// Throttles how often the objective's position is re-sent as the move target.
    /// </summary>
    private float _setTargetObjectiveNextTime;
    /// <summary>
    /// Last objective position sent to setTarget. Arriving at it clears the target.
    /// </summary>
    private Vector3 _currentObjectivePosition;

    // capture objective variables
    [HideInInspector] 
    private AICaptureObjectiveBehavior
        _captureBehavior = AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_STAND;

    /// <summary>
    /// Wandering state inside an objective. While the flag is set, ghostDoObjective only waits for
    /// the ghost to reach _objectiveReconTarget and for _objectiveReconNextTime to pass.
    /// </summary>
    private bool _objectiveReconAction = false;
    private float _objectiveReconNextTime;
    private Vector3 _objectiveReconTarget;
    /// <summary>
    /// Collected once in Start, so objectives spawned later are never found. Each entry's parent is
    /// expected to carry the Objective component.
    /// </summary>
    private ObjectiveCircle[] _objectiveList;
    private GameObject _currentObjective;

    /// <summary>
    /// Set from outside, or taken from the mission controller when a beacon exists.
    /// findObjectiveToDo prefers it to nearby objectives while it is active.
    /// </summary>
    private GameObject _goalObjective;
    /// <summary>
    /// While non-null this overrides every other decision in setGhostAction.
    /// </summary>
    private GameObject _goalAttackTarget;
    private GameObject _beacon;

    // skills
    private SkillSlot _turretSkillSlot;
    /// <summary>
    /// A slot exists only when the matching _use flag is set. Every call on a slot in useSkills is
    /// guarded by that flag.
    /// </summary>
    private SkillSlot _medkitSkillSlot;
    private SkillSlot _grenadeSkillSlot;
    private SkillSlot _orbitalStrikeSkillSlot;
    private SkillSlot _minefieldSkillSlot;

    /// <summary>
    /// Next allowed use time for each skill. For turret, orbital strike and minefield a value of 0
    /// means not yet armed: the first check that meets the conditions only schedules a use 0.5 to 3
    /// s later and does not fire.
    /// </summary>
    private float _turretSkillUsageNextTime;
    private float _medkitSkillUsageNextTime;
    private float _grenadeSkillUsageNextTime;
    private float _orbitalStrikeSkillUsageNextTime;
    private float _minefieldSkillUsageNextTime;

    /// <summary>
    /// Filled once in initializeSkills from the random skill pick.
    /// </summary>
    private bool _useTurret;
    private bool _useMedkit;
    private bool _useGrenade;
    private bool _useOrbitalStrike;
    private bool _useMinefield;

    private HealthHandler _healthHandler;

    /// <summary>
    /// Once set there is no way back in this class, and useSkills returns at once.
    /// </summary>
    private bool _disableSkills = false;

    /// <summary>
    /// Limits the obstacle check in findMovementDirection to once every 0.2 s. Between checks the
    /// cached _movementDirection is reused.
    /// </summary>
    private float _losCheckNextTime;
    private Collider _collider;
    /// <summary>
    /// Radius used by every sphere cast here, computed once in Start.
    /// </summary>
    private float _sphereCastRadius;

    /// <summary>
    /// Waypoints read by findMovementDirection. The front entry is dropped once reached, or when
    /// the distance comparison there favours the second entry.
    /// </summary>
    private List<Vector3> _path;
    /// <summary>
    /// Destination of the last blocked-path check. A destination more than 1 unit away from it
    /// counts as new.
    /// </summary>
    private Vector3 _pathDestination;
    /// <summary>
    /// Signed angle of the last detour that found open space. A nonzero value makes later searches
    /// keep rotating to the same side, starting from _movementDirection.
    /// </summary>
    private float _freeRouteAngle = 0;
    /// <summary>
    /// Cached steering direction that findMovementDirection returns on every call.
    /// </summary>
    private Vector3 _movementDirection;

    protected override void Start()
    {
        base.Start();

        shootingMovementModifier = 1.0f;

        _collider = GetComponent<Collider>();
        // Sphere radius is a quarter of the collider's width times the x scale. For example, a
        // width of 2 at scale 1 gives 0.5.
        _sphereCastRadius = _collider.bounds.size.x / 4 * transform.localScale.x;

        _objectiveList = FindObjectsOfType<ObjectiveCircle>();

        // Example: with min 5 and max 9 the ghost stands within 5 units of the player. It walks
        // back beyond 9 unless it is standing, scouting or busy with an objective, and beyond 13.5
        // (1.5 × max) unless it is scouting or busy with an objective.
        _minDistance = Random.Range(4f, 6f);
        _maxDistance = Random.Range(7f, 11f);

        // The integer Random.Range excludes its upper bound, so only STAND, RECON or ALWAYS_MOVE
        // can be chosen.
        _captureBehavior = (AICaptureObjectiveBehavior) Random.Range(
            (int) AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_STAND,
            (int) AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_MAX
        );

        // These components are assumed present on the same object. GetComponent would return null
        // otherwise and the calls would throw.
        PlayerController p_controller = GetComponent<PlayerController>();
        p_controller.setAutoTargeting (true);
        p_controller.setShowingEndResults (false);

        _healthHandler = GetComponent<HealthHandler>();

        // Reads _ghostLevel, so setGhostLevel must run before Start to influence which skills are
        // picked.
        initializeSkills();

        // disable indicators of objective, because ghost shouldn't have them
        transform.Find("ObjectiveIndicators").gameObject.SetActive(false);

        GetComponent<PlayerShootingHandler>().setAutoAttack(true);
        GetComponent<PlayerHealthHandler>().disableLowHPEffect();

        // Begins with a short stand of 1 to 1.5 s. This also protects the first stuck check, which
        // skips the stand action.
        setStandAction(1.0f, 1.5f);

        activateGhost();
    }

    /// <summary>
    /// For each enabled skill, registers the equipment pool in the static ListConfig only if it
    /// does not exist yet, so later ghosts reuse it. Then it adds a new SkillSlot component to this
    /// object and binds it to that spec.
    /// </summary>
    private void createSkillPools()
	{
        if (_useTurret)
        {
            if (!ListConfig<EquipmentSpecs, EquipmentIds>.PoolExists(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.TURRET)))
            {
                ListConfig<EquipmentSpecs, EquipmentIds>.AddNewElementsToPool(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.TURRET));
            }

            _turretSkillSlot = gameObject.AddComponent<SkillSlot>();
            _turretSkillSlot.init(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.TURRET), gameObject);
        }

        if (_useMedkit)
        {
            if (!ListConfig<EquipmentSpecs, EquipmentIds>.PoolExists(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.HEALTH_PACK)))
            {
                ListConfig<EquipmentSpecs, EquipmentIds>.AddNewElementsToPool(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.HEALTH_PACK));
            }

            _medkitSkillSlot = gameObject.AddComponent<SkillSlot>();
            _medkitSkillSlot.init(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.HEALTH_PACK), gameObject);
        }

        if (_useGrenade)
        {
            if (!ListConfig<EquipmentSpecs, EquipmentIds>.PoolExists(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.GRENADE)))
            {
                ListConfig<EquipmentSpecs, EquipmentIds>.AddNewElementsToPool(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.GRENADE));
            }

            _grenadeSkillSlot = gameObject.AddComponent<SkillSlot>();
            _grenadeSkillSlot.init(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.GRENADE), gameObject);
        }

        if (_useOrbitalStrike)
        {
            if (!ListConfig<EquipmentSpecs, EquipmentIds>.PoolExists(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.ORBITAL_STRIKE)))
            {
                ListConfig<EquipmentSpecs, EquipmentIds>.AddNewElementsToPool(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.ORBITAL_STRIKE));
            }

            _orbitalStrikeSkillSlot = gameObject.AddComponent<SkillSlot>();
            _orbitalStrikeSkillSlot.init(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.ORBITAL_STRIKE), gameObject);
        }

        if (_useMinefield)
        {
            if (!ListConfig<EquipmentSpecs, EquipmentIds>.PoolExists(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.MINEFIELD)))
            {
                ListConfig<EquipmentSpecs, EquipmentIds>.AddNewElementsToPool(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.MINEFIELD));
            }

            _minefieldSkillSlot = gameObject.AddComponent<SkillSlot>();
            _minefieldSkillSlot.init(ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.MINEFIELD), gameObject);
        }
    }

    private void initializeSkills()
    {
        // Only the five equipment ids below are acted on. Any other ids in the result have no
        // effect here.
        var equipments = GhostController.Instance.pickRandomSkills(_ghostLevel, 7);

        _useTurret = equipments.Contains(EquipmentIds.TURRET);
        _useMedkit = equipments.Contains(EquipmentIds.HEALTH_PACK);
        _useGrenade = equipments.Contains(EquipmentIds.GRENADE);
        _useOrbitalStrike = equipments.Contains(EquipmentIds.ORBITAL_STRIKE);
        _useMinefield = equipments.Contains(EquipmentIds.MINEFIELD);

        createSkillPools();
    }

    /// <summary>
    /// Counts the objects from the LevelInfo area query whose health type is TYPE_HOSTILE. It
    /// returns 0 when the query finds nothing.
    /// </summary>
    private int getEnemyCountInArea (Vector3 areaOrigin, float areaRadius)
    {
        int count = 0;
        var objects = LevelInfo.Instance.getObjectsInArea(areaOrigin, areaRadius, null);
        for (int i = 0; i < objects.Count; i++)
        {
            var obj = objects[i];
            if (obj.healthHandler.type == HealthType.TYPE_HOSTILE)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Same count centred on the ghost's own position.
    /// </summary>
    private int getEnemyCountInArea(float areaRadius)
    {
        return getEnemyCountInArea(transform.position, areaRadius);
    }

    /// <summary>
    /// Sphere-casts forward from the collider centre up to maxDistance and returns the object of
    /// the first hit, or null. setAttackAction compares the result with the current attack target.
    /// </summary>
    private GameObject findObjectInLineOfSight(float maxDistance)
    {
        RaycastHit hit = new RaycastHit();

        var origin = _collider.bounds.center;
        var castStart = origin;

        bool didHit = Physics.SphereCast(castStart,
            _sphereCastRadius, transform.forward,
            out hit, maxDistance
        );

        if (didHit)
        {
            return hit.transform.gameObject;
        }

        return null;
    } 

    /// <summary>
    /// Makes up to maxIterations random tries. Each try picks a direction within ±angle/2 of
    /// forward and a length between minDistance and maxDistance, flattens it and returns the first
    /// endpoint whose path has no sphere-cast hit. Negative distances flip the vector backwards:
    /// angle 60 with -10, -10 gives a point exactly 10 units behind, within ±30° of straight back.
    /// </summary>
    private Vector3 findDestinationPosition(float angle, float minDistance, float maxDistance, int maxIterations = 10)
    {
        RaycastHit hit = new RaycastHit();

        var origin = _collider.bounds.center;
        Vector3 pos;
        for (int iter = 0; iter < maxIterations; iter++)
        {
            pos = Quaternion.AngleAxis(Random.Range(-angle * .5f, angle * .5f), Vector3.up) * transform.forward;
            pos = pos * Random.Range(minDistance, maxDistance);
            pos.y = 0;

            bool didHit = Physics.SphereCast(origin,
                _sphereCastRadius, pos,
                out hit, pos.magnitude
            );

            if (!didHit)
            {
                // Measured from the collider centre, so the point keeps that centre's height.
                return origin + pos;
            }
        }

        // The fallback is the current position. The recon and retreat handlers then treat it as
        // reached on their next run and end the action.
        return transform.position;
    }

    public void activateGhost()
    {
        _active = true;
    }

    /// <summary>
    /// Clears the movement target and stops the controller before turning inactive, because Update
    /// will no longer run moveTowardsTarget to stop it.
    /// </summary>
    public void deactivateGhost()
    {
        setTarget((GameObject)null);
        _controller.Stop();

        _active = false;
    }

    public void disableSkills()
    {
        _disableSkills = true;
    }

    private void setMoveTowardsPlayerAction()
    {
        _currentAction = AIAction.AI_ACTION_MOVE_TOWARDS_PLAYER;
    }

    /// <summary>
    /// Clears the attack target at once. ghostRetreatAction keeps clearing it every frame until the
    /// ghost arrives.
    /// </summary>
    private void setRetreatAction(float angle, float minDistance, float maxDistance)
    {
        _moveTarget = findDestinationPosition(angle, minDistance, maxDistance);
        _attackHandler.setTarget(null);

        _currentAction = AIAction.AI_ACTION_RETREAT;
    }

    private void setReconAction (float angle, float minDistance, float maxDistance)
    {
        _reconTarget = findDestinationPosition(angle, minDistance, maxDistance);
        _currentAction = AIAction.AI_ACTION_RECON;
    }

    private void setReconAction(Vector3 targetPosition)
    {
        _reconTarget = targetPosition;
        _currentAction = AIAction.AI_ACTION_RECON;
    }

    /// <summary>
    /// Enters the attack action unless the 3 s penalty is running. Every 0.5 s it also checks that
    /// the first object in front within attack range is the current target. A mismatch during an
    /// attack drops to idle, starts the penalty and clears the target. A mismatch outside an attack
    /// just refuses to enter. Between checks the state is entered without any cast.
    /// </summary>
    private void setAttackAction()
    {
        // The penalty expires here, so _preventsAttacks can stay true after the end time until
        // this method runs again.
        if (Time.time > _preventsAttackEndTime)
        {
            _preventsAttacks = false;
        }

        if (_preventsAttacks)
        {
            _attackHandler.setTarget(null);
            return;
        }

        // check if we can see the object
        if (Time.time > _attackLosCheckNextTime)
        {
            _attackLosCheckNextTime = Time.time + 0.5f;

            var t = findObjectInLineOfSight(_attackHandler.getRange());

            if (t != _attackHandler.getTarget())
            {
                if (_currentAction == AIAction.AI_ACTION_ATTACK)
                {
                    finishCurrentAction();
                    _preventsAttackEndTime = Time.time + 3.0f;
                    _preventsAttacks = true;

                    _attackHandler.setTarget(null);
                }

                return;
            }
        }

        _currentAction = AIAction.AI_ACTION_ATTACK;
    }

    private void setStandAction(float minStandTime, float maxStandTime)
    {
        _standTime = Time.time + Random.Range(minStandTime, maxStandTime);
        _currentAction = AIAction.AI_ACTION_STAND;
    }

    private void setObjectiveAction(GameObject objectiveObject)
    {
        _currentAction = AIAction.AI_ACTION_DO_OBJECTIVE;

		_currentObjective = objectiveObject;
    }

    private void finishCurrentAction()
    {
        _currentAction = AIAction.AI_ACTION_IDLE;
    }

    /// <summary>
    /// Every 2 s, if the ghost never got 1 unit from the last checkpoint and is neither attacking
    /// nor standing, it drops back to idle. On the very first call the time stamp is 0 and the
    /// recorded distance is 0, so any movement action would end at once. The initial stand avoids
    /// this.
    /// </summary>
    private void checkIfGhostIsStuck()
    {
        if (Time.time >= _ghostCheckStuckTime)
        {
            _ghostCheckStuckTime = Time.time + 2.0f;

            // if diff between current pos and prev pos is small enough then finish action
            if (_ghostStuckPositionMaxSqrDiff < 1.0f &&
                _currentAction != AIAction.AI_ACTION_ATTACK &&
                _currentAction != AIAction.AI_ACTION_STAND)
            {
                finishCurrentAction();
            }

            // set cur pos as prev pos
            _ghostStuckPosition = transform.position;
            _ghostStuckPositionMaxSqrDiff = 0.0f;
        }

        // Tracks the farthest distance reached since the checkpoint, not the final one, so a ghost
        // that walks out and back still counts as moving.
        float sqrDiff = (_ghostStuckPosition - transform.position).sqrMagnitude;
        if (sqrDiff > _ghostStuckPositionMaxSqrDiff)
        {
            _ghostStuckPositionMaxSqrDiff = sqrDiff;
        }
    }

    /// <summary>
    /// Priority order: an externally set attack target overrides everything. Otherwise the ghost
    /// returns to the player when very far. Otherwise, unless it is retreating, it attacks a
    /// current target, retreats when hurt or walks back when merely far. It runs before
    /// executeCurrentAction each frame, so it can replace whatever the handlers chose.
    /// </summary>
    private void setGhostAction()
    {
        checkIfGhostIsStuck();

        if (_goalAttackTarget != null)
        {
            if (_attackHandler.getTarget() != _goalAttackTarget)
            {
                _attackHandler.setTarget(_goalAttackTarget);
            }

            if (_attackHandler.isInAttackRange())
            {
                setAttackAction();
            }
            else
            {
                setReconAction(_goalAttackTarget.transform.position);
            }
        }
        else
        {
            // if distance from player is big
            if (_distanceToPlayer >= _maxDistance + (0.5f * _maxDistance) &&
               _currentAction != AIAction.AI_ACTION_RECON &&
               _currentAction != AIAction.AI_ACTION_DO_OBJECTIVE &&
               _goalObjective == null)
            {
                setMoveTowardsPlayerAction();
            }
            else 
                if (_currentAction != AIAction.AI_ACTION_RETREAT)
                {
                    if (_attackHandler.getTarget() != null)
                    {
                        setAttackAction();
                    }

                    // Attacking below a third of its health, the ghost retreats at most once every
                    // 3 s. The arguments place the point exactly 10 units behind it, within ±30°.
                    if (_currentAction == AIAction.AI_ACTION_ATTACK &&
                         _healthHandler.getHealthPercentage() < 0.33f &&
                         Time.time > _retreatNextTime)
                    {
                        _retreatNextTime = Time.time + 3.0f;
                        setRetreatAction(60, -10.0f, -10.0f);
                    }
                    else
                        if (_distanceToPlayer >= _maxDistance &&
                            _currentAction != AIAction.AI_ACTION_RECON &&
                            _currentAction != AIAction.AI_ACTION_STAND &&
                            _currentAction != AIAction.AI_ACTION_DO_OBJECTIVE &&
                            _goalObjective == null)
                        {
                            setMoveTowardsPlayerAction();
                        }
                }
        }
    }

    /// <summary>
    /// Checks each skill independently in a fixed order. Several skills can fire in the same frame.
    /// </summary>
    private void useSkills()
    {
        if (_disableSkills)
        {
            return;
        }

        if (_useTurret &&
            _currentAction == AIAction.AI_ACTION_ATTACK &&
            Time.time > _turretSkillUsageNextTime &&
            getEnemyCountInArea(15.0f) >= 4) 
        {
            // Example: conditions are first met at t = 100, so the next time becomes about 101.7.
            // If they still hold after that, the turret fires and the next use moves 30 to 35 s
            // ahead.
            if (_turretSkillUsageNextTime == 0)
            {
                _turretSkillUsageNextTime = Time.time + Random.Range(0.5f, 3.0f);
            }
            else
            {
                _turretSkillUsageNextTime = Time.time + Random.Range(30.0f, 35.0f);
                _turretSkillSlot.activated(new Vector3());
            }
        }

        // The medkit has no arming step and fires on the first check below half health.
        if (_useMedkit && _healthHandler.getHealthPercentage() < 0.5f && Time.time > _medkitSkillUsageNextTime)
        {
            _medkitSkillUsageNextTime = Time.time + Random.Range(20.0f, 25.0f);
            _medkitSkillSlot.activated(new Vector3());
        }

        if (_useGrenade && 
            _currentAction == AIAction.AI_ACTION_ATTACK && 
            Time.time > _grenadeSkillUsageNextTime)
        {
            var target = _attackHandler.getTarget();
            if (target != null)
            {
                if (getEnemyCountInArea(target.transform.position, 5.0f) >= 3)
                {
                    bool needToUseGrenade = true;
                    // While orbital strike is owned, grenades wait until its next use is at most
                    // 25 s away. Example: a strike at t = 200 with a 45 s cooldown gives 245, so
                    // grenades are blocked until t = 220. Before the first strike the time is 0,
                    // so nothing is blocked.
                    if (_useOrbitalStrike)
                    {
                        if (Time.time < _orbitalStrikeSkillUsageNextTime - 25.0f)
                        {
                            needToUseGrenade = false;
                        }
                    }

                    if (needToUseGrenade)
                    {
                        _grenadeSkillUsageNextTime = Time.time + Random.Range(25.0f, 35.0f);
                        _grenadeSkillSlot.activated(new Vector3());
                    }
                }
            }
        }

        // Needs five hostiles within 15 units. After it fires, the strike waits 40 to 50 s.
        if (_useOrbitalStrike &&
            _currentAction == AIAction.AI_ACTION_ATTACK &&
            Time.time > _orbitalStrikeSkillUsageNextTime &&
            getEnemyCountInArea(15.0f) >= 5)
        {
            if (_orbitalStrikeSkillUsageNextTime == 0)
            {
                _orbitalStrikeSkillUsageNextTime = Time.time + Random.Range(0.5f, 3.0f);
            }
            else
            {
                _orbitalStrikeSkillUsageNextTime = Time.time + Random.Range(40.0f, 50.0f);
                _orbitalStrikeSkillSlot.activated (new Vector3());
            }
        }

        // Needs five hostiles within the tighter 9-unit radius. The cooldown is 40 to 55 s.
        if (_useMinefield &&
            _currentAction == AIAction.AI_ACTION_ATTACK &&
            Time.time > _minefieldSkillUsageNextTime &&
            getEnemyCountInArea(9.0f) >= 5)
        {
            if (_minefieldSkillUsageNextTime == 0)
            {
                _minefieldSkillUsageNextTime = Time.time + Random.Range(0.5f, 3.0f);
            }
            else
            {
                _minefieldSkillUsageNextTime = Time.time + Random.Range(40.0f, 55.0f);
                _minefieldSkillSlot.activated(new Vector3());
            }
        }
    }

    /// <summary>
    /// Picks the nearest hostile by squared distance, strictly inside maxTargetDistance because the
    /// search starts at its square, and makes it the attack target. It returns false and changes
    /// nothing when no hostile is found.
    /// </summary>
    private bool findNearbyTarget(float maxTargetDistance)
    {
        float minDist = maxTargetDistance * maxTargetDistance;
        GameObject targetObj = null;

        var objects = LevelInfo.Instance.getObjectsInArea(transform.position, maxTargetDistance, null);
        for (int i = 0; i < objects.Count; i++)
        {
            var obj = objects[i];
            if (obj.healthHandler.type == HealthType.TYPE_HOSTILE)
            {
                float dist = (obj.obj.transform.position - transform.position).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    targetObj = obj.obj;
                }
            }
        }

        if (targetObj == null)
        {
            return false;
        }

        _attackHandler.setTarget(targetObj);

        // When in attack range the ghost steers to the target and enters attack; when out of
        // range it scouts toward the target's position instead.
        if (_attackHandler.isInAttackRange())
        {
            setTarget(targetObj);
            setAttackAction();
        }
        else
        {
            setReconAction(targetObj.transform.position);
        }

        return true;
    }

    /// <summary>
    /// Returns the parent of the first active, uncompleted objective circle within radius, in
    /// _objectiveList order. This is not necessarily the nearest one.
    /// </summary>
    private GameObject findNearbyObjective(float radius)
    {
        float minDist = radius * radius;
        for (int i = 0; i < _objectiveList.Length; i++)
        {
            var objective = _objectiveList[i].transform.parent.GetComponent<Objective>();
            if (objective != null &&  objective.IsObjectiveActive && !objective.IsObjectiveCompleted)
            {
                if ((_objectiveList[i].transform.position - transform.position).sqrMagnitude < minDist)
                {
                    return _objectiveList[i].transform.parent.gameObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// An active goal objective wins. A completed one is cleared, and an inactive one falls through
    /// to the nearby search. With no goal but a beacon set, it adopts the mission controller's
    /// current objective as the goal, but this call still returns the nearby result. The goal
    /// counts from the next call.
    /// </summary>
    private GameObject findObjectiveToDo ()
    {
        if (_goalObjective != null)
        {
            var obj = _goalObjective.GetComponent<Objective>();
            
            if(obj != null)
            {
                if (obj.IsObjectiveCompleted)
                {
                    _goalObjective = null;
                }
                else if (obj.IsObjectiveActive)
                {
                    return _goalObjective;
                }
            }
        }
        else
            if (_beacon != null)
            {
                setGoalObjective(MissionController.Instance.getCurrentObjectiveGameObject());
            }

        return findNearbyObjective(17.5f);
    }

    /// <summary>
    /// Decision order: at most every 3 s and within 25 units of the player, a random cohesion roll
    /// may send the ghost to the player. Then objectives are tried when no hostile is within 10
    /// units or attacks are blocked. Then the nearest target within 17.5 is tried. Last, a random
    /// recon point 6 to 9 units ahead, within ±90°, at most every 2 to 4 s.
    /// </summary>
    private void ghostIdleAction()
    {
        if (Time.time >= _nextThinkTime &&
            _distanceToPlayer < 25.0f)
        {
            _nextThinkTime = Time.time + 3.0f;
            
            var eCount = getEnemyCountInArea(_player.transform.position, 7.5f);
            if (eCount >= 1)
            {
                float curHP = _healthHandler.getHealthPercentage();
                float curPlayerHP = _playerHealthHandler.getHealthPercentage();

                // Rises with hostiles near the player and with the player's missing health, and
                // falls with the ghost's own missing health. Example: 3 enemies, player at 25%,
                // ghost full gives 0.4 + 0.5 - 0 = 0.9, capped at 0.9 for a 90% chance. With 1
                // enemy, the player full and the ghost at 25%, the value is -0.25 and the roll
                // never passes.
                float cohesionValue = Mathf.Min((eCount - 1) / 5.0f, 0.6f) +
                                      (1.0f - Mathf.Sqrt(curPlayerHP)) -
                                      (1.0f - Mathf.Sqrt(curHP)) * 0.5f;

                if (Random.value <= Mathf.Min (cohesionValue, 0.9f))
                {
                    setMoveTowardsPlayerAction ();
                    return;
                }
            }
        }

        if (getEnemyCountInArea(10) == 0 || _preventsAttacks)
        {
            var objective = findObjectiveToDo();
            if (objective != null)
            {
                setObjectiveAction(objective);
                return;
            }
        }

        if (findNearbyTarget(17.5f))
        {
            return;
        }

        if (Time.time > _reconNextTime)
        {
            _reconNextTime = Time.time + Random.Range(2.0f, 4.0f);

            setReconAction(180, 6f, 9f);
        }
    }

    /// <summary>
    /// Keeps the movement target cleared every frame until _standTime passes, then returns to idle.
    /// </summary>
    private void ghostStandAction()
    {
        if (Time.time > _standTime)
        {
            finishCurrentAction();
            return;
        }

		setTarget ((GameObject)null);
    }

    /// <summary>
    /// Ends the attack when the target is gone. With two or more hostiles within 6 units it backs
    /// off 4 to 5.5 units behind itself, which the negative distances produce, at most every 0.5 to
    /// 2 s. It clears the movement target so the ghost holds position while shooting. After a
    /// retreat is chosen the retreat handler sets the move target from the next frame.
    /// </summary>
    private void ghostAttackAction()
    {
        var target = _attackHandler.getTarget();

        if (target == null)
        {
            finishCurrentAction();
            return;
        }

        if (Time.time > _attackRetreatNextTime)
        {
            if (getEnemyCountInArea(6.0f) >= 2)
            {
                _attackRetreatNextTime = Time.time + Random.Range(0.5f, 2.0f);

                setRetreatAction(60, -5.5f, -4.0f);
            }
        }

        setTarget((GameObject)null);
    }

    /// <summary>
    /// Ends the action when the player is dead. Otherwise it follows the player until within
    /// _minDistance, then stands for 0.25 to 0.75 s.
    /// </summary>
    private void ghostMoveTowardsPlayerAction()
    {
        if (_playerHealthHandler.isDead ())
        {
            finishCurrentAction();
            return;
        }

        if (_distanceToPlayer > _minDistance)
        {
            setTarget (_player);
        }
        else
        {
            setStandAction(0.25f, 0.75f);
        }
    }

    /// <summary>
    /// Counts as arrived within √2 ≈ 1.41 units because the squared distance is compared with 2. On
    /// arrival the ghost stands for 0.5 to 1.5 s.
    /// </summary>
    private void ghostReconAction()
    {
        if ((transform.position - _reconTarget).sqrMagnitude < 2.0f)
        {
            setStandAction(0.5f, 1.5f);
            return;
        }

		setTarget (_reconTarget);
    }

    /// <summary>
    /// Same arrival radius as recon, but it returns straight to idle.
    /// </summary>
    private void ghostRetreatAction()
    {
        if ((transform.position - _moveTarget).sqrMagnitude < 2.0f)
        {
            finishCurrentAction();
            return;
        }

		setTarget (_moveTarget);
        _attackHandler.setTarget(null);
    }

    /// <summary>
    /// Needs _currentObjective set through setObjectiveAction. First any wandering leg inside the
    /// objective is finished. A return-to-beacon objective follows the beacon. Otherwise the ghost
    /// approaches the objective centre, re-sending its position every 0.25 to 1.25 s. Inside
    /// Max(indicatorRange / 1.25, 2.75) it either stands or wanders, depending on _captureBehavior.
    /// At the end it leaves the objective when more than one hostile is within 9 units or the
    /// objective is completed.
    /// </summary>
    private void ghostDoObjective()
    {
        var objective = _currentObjective.GetComponent<Objective>();

        // do recon movement
        if (_objectiveReconAction)
        {
            if ((_objectiveReconTarget - transform.position).sqrMagnitude < 1.0f)
            {
                // Only ALWAYS_MOVE zeroes the timer on arrival, so the wait below ends at once and
                // a new point is picked in the same pass. The other behaviours stand until the 2.5
                // to 4 s timer runs out.
                _objectiveReconNextTime = (_captureBehavior == 
                    AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_ALWAYS_MOVE)
                    ? 0
                    : _objectiveReconNextTime;
               setTarget ((GameObject)null);
            }

            // when active do recon movement on objective
            if (Time.time < _objectiveReconNextTime)
            {
                return;
            }

            _objectiveReconAction = false;
        }

        if (_beacon != null && _currentObjective.GetComponent<Objective>().ObjectiveName == "OBJECTIVE_RETURN_TO_BEACON")
        {
            setTarget(_beacon);
        }
        else
        {
            if ((transform.position - _currentObjectivePosition).sqrMagnitude < 1.0f)
            {
                setTarget ((GameObject)null);
            }

            var distance = (transform.position - _currentObjective.transform.position).sqrMagnitude;

            float objectiveIndicatorRange = objective.GetIndicatorRange();
            // Example: an indicator range of 5 gives an inner radius of 4, so wander points fall 4
            // to 5 units from the centre at a random angle. A range of 3 gives 2.75 but fails the
            // range > 3 test below, so the ghost never wanders there.
            float minRangeFromObjectiveEdge = Mathf.Max(objectiveIndicatorRange / 1.25f, 2.75f);

            // distance is squared, so it is compared with the squared radius.
            if (distance < minRangeFromObjectiveEdge * minRangeFromObjectiveEdge)
            {
                if (Time.time > _objectiveReconNextTime && 
                    objectiveIndicatorRange > 3.0f)
                {
                    if (_captureBehavior != AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_STAND)
                    {
                        _objectiveReconNextTime = Time.time + Random.Range(2.5f, 4.0f);

                        // Get random point for recon
                        Vector3 vec = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.up) *
                            _currentObjective.transform.forward *
                            Random.Range(minRangeFromObjectiveEdge, objectiveIndicatorRange);
                        _objectiveReconTarget = _currentObjective.transform.position + vec;
                        setTarget (_objectiveReconTarget);
                        _objectiveReconAction = true;
                    }
                    else
                    {
                        setTarget ((GameObject)null);
                    }
                }
            }
            else if (Time.time > _setTargetObjectiveNextTime)
            {
                _setTargetObjectiveNextTime = Time.time + Random.Range(0.25f, 1.25f);
                _currentObjectivePosition = _currentObjective.transform.position;
                setTarget (_currentObjectivePosition);
            }
        }

        // finish doing objective if enemy comes near or if this objective was captured
        if (getEnemyCountInArea(9) > 1 || objective.IsObjectiveCompleted)
        {
            finishCurrentAction();
        }
    }

    /// <summary>
    /// Setters called from outside. A goal attack target overrides all decisions while non-null,
    /// and a beacon makes findObjectiveToDo adopt the mission's current objective.
    /// </summary>
    public void setGoalObjective(GameObject objectiveObject)
    {
        _goalObjective = objectiveObject;
    }

    public void setBeacon(GameObject beacon)
    {
        _beacon = beacon;
    }

    public void setGhostLevel(int ghostLevel)
    {
        _ghostLevel = ghostLevel;
    }

    public void setGoalAttackTarget(GameObject attackTarget)
    {
        _goalAttackTarget = attackTarget;
    }

    /// <summary>
    /// Runs exactly one handler per frame. Handlers may switch _currentAction, and the new action's
    /// handler first runs on the next frame.
    /// </summary>
    private void executeCurrentAction()
    {
        switch (_currentAction)
        {
            case AIAction.AI_ACTION_IDLE:
                ghostIdleAction(); break;
            case AIAction.AI_ACTION_STAND:
                ghostStandAction(); break;
            case AIAction.AI_ACTION_ATTACK:
                ghostAttackAction(); break;
            case AIAction.AI_ACTION_MOVE_TOWARDS_PLAYER:
                ghostMoveTowardsPlayerAction(); break;
            case AIAction.AI_ACTION_RECON:
                ghostReconAction(); break;
            case AIAction.AI_ACTION_RETREAT:
                ghostRetreatAction(); break;
            case AIAction.AI_ACTION_DO_OBJECTIVE:
                ghostDoObjective(); break;
        }
    }

    /// <summary>
    /// The health handler is cached only for a non-null player. The idle and move-towards-player
    /// handlers read it without a null check.
    /// </summary>
    public void setPlayer(GameObject player)
    {
        _player = player;
        if (_player)
        {
            _playerHealthHandler = _player.GetComponent<HealthHandler>();
        }
    }

    /// <summary>
    /// Searches for an object named "Player" every frame until one exists. The order matters: the
    /// distance is needed by setGhostAction, skills read the freshly chosen action, and the
    /// handlers set the target that moveTowardsTarget uses in the same frame.
    /// </summary>
    protected override void Update()
    {
        if (_player == null)
        {
            var playerObj = GameObject.Find("Player");
            if (playerObj == null)
            {
                return;
            }

            setPlayer(playerObj);
        }

        if (_healthHandler.isDead() || !_active)
        {
            return;
        }

        _distanceToPlayer = (_player.transform.position - transform.position).magnitude;

        setGhostAction();

        useSkills();
        executeCurrentAction();

        moveTowardsTarget();
        lookAtTheNearestTarget();
    }

    /// <summary>
    /// Runs even while the ghost is inactive or dead. Shooting is allowed exactly when the current
    /// action is attack.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (_currentAction == AIAction.AI_ACTION_ATTACK)
        {
            GetComponent<PlayerShootingHandler>().setAllowAttack(true);
        }
        else
        {
            GetComponent<PlayerShootingHandler>().setAllowAttack(false);
        }
    }

    /// <summary>
    /// With a target it moves along the obstacle-avoiding direction. Without one it stops the
    /// controller and resets dragging time and facing.
    /// </summary>
    protected override void moveTowardsTarget()
    {
        if (movementVector != null)
        {
            Move(findMovementDirection((Vector3)movementVector));
        }
        else
        {
            _controller.Stop();

            _draggingTime = 0.0f;
            _facingDirection = transform.forward;
            movementVector = null;
        }
    }

    /// <summary>
    /// Returns a flat steering direction toward destination. The result is recomputed at most every
    /// 0.2 s, but a destination more than 1 unit from the last one snaps to the straight vector at
    /// once. When a sphere cast finds the straight line blocked, it sweeps rotated directions for
    /// open space. When all 18 tries are blocked it keeps the previous direction.
    /// </summary>
    private Vector3 findMovementDirection(Vector3 destination)
    {
        var origin = _collider.bounds.center;

        var vector = new Vector3(destination.x - origin.x, 0, destination.z - origin.z);

        bool hasNewDestination = (_pathDestination - destination).sqrMagnitude > 1;

        if (hasNewDestination)
        {
            _movementDirection = vector;
        }

        if (Time.time >= _losCheckNextTime)
        {
            _losCheckNextTime = Time.time + 0.2f;

            var hit = new RaycastHit();

            float distance = vector.magnitude;
            // The cast stops 1 unit short, so the last unit before the destination is never
            // checked.
            bool didHit = Physics.SphereCast(origin, _sphereCastRadius, vector, out hit, distance - 1.0f);

            if (didHit)
            {
                if (hasNewDestination || _path == null || _path.Count == 0)
                {
                    _pathDestination = destination;
                }

                if (_path != null && _path.Count > 0)
                {
                    if ((_path[0] - transform.position).sqrMagnitude < 1)
                    {
                        _path.RemoveAt(0);
                    }
                }

                if (_path != null && _path.Count >= 2)
                {
                    // These are sums of plain distances, not squares. When the route through the
                    // first waypoint is the shorter one, that first waypoint is dropped.
                    var route1SqrDist = (transform.position - _path[0]).magnitude + 
                        (_path[0] - destination).magnitude;
                    var route2SqrDist = (transform.position - _path[1]).magnitude + 
                        (_path[1] - destination).magnitude;

                    if (route1SqrDist < route2SqrDist)
                    {
                        _path.RemoveAt(0);
                    }
                }

                if (_path != null && _path.Count > 0)
                {
                    vector = new Vector3(_path[0].x - origin.x, 0, _path[0].z - origin.z);
                }

                // SphereCast returns true on a hit. So the remembered detour angle survives while
                // something lies within 1 unit along the vector, and resets to 0 once that stretch
                // is open.
                bool straightPathIsClear = Physics.SphereCast(origin, _sphereCastRadius, vector, out hit, 1);
                _freeRouteAngle = straightPathIsClear ? _freeRouteAngle : 0;

                // With a remembered detour the search starts from the cached direction instead of
                // the straight vector, which keeps the ghost turning the same way around an
                // obstacle.
                var vector2 = _freeRouteAngle != 0 ? _movementDirection : vector;
                float angle = 0;

                // go through the best route
                for (int i = 0; i < 18; i++)
                {
                    bool shouldRotate = Physics.SphereCast(origin, _sphereCastRadius, vector2, out hit, 1);

                    if(shouldRotate)
                    {
                        if (_freeRouteAngle == 0)
                        {
                            // Mathf.Sign(0) is 1, so each rotation is applied on top of the last.
                            // The net offsets from the start run -20°, +20°, -40°, +40°, -60° and
                            // so on, alternating sides. With a remembered angle every step turns
                            // its way, and the net offsets run 20°, 60°, 120° and so on.
                            angle = (Mathf.Abs(angle) + 20) * -Mathf.Sign(angle);
                        }
                        else
                        {
                            angle = (Mathf.Abs(angle) + 20) * Mathf.Sign(_freeRouteAngle);
                        }

                        vector2 = Quaternion.AngleAxis(angle, Vector3.up) * vector2;
                    }
                    else
                    {
                        _movementDirection = vector2;
                        // The last step angle is stored, so its sign sets the turning side for
                        // later searches.
                        _freeRouteAngle = angle != 0 ? angle : _freeRouteAngle;
                        break;
                    }
                }
            }
            else
            {
                // With a clear straight line the ghost heads straight for the destination. The
                // remembered detour angle stays unchanged.
                _movementDirection = vector;
            }
        }

        return _movementDirection;
    }
} // GhostMovementHandler
