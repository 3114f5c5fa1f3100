using UnityEngine;
using UnityEngine.AI;
using System;

public class RetreatAIAction : AIAction {
    [Tooltip("attempts to move away from the enemies if they come closer than this")]
    public float retreatCheckDistance = 5f;
    [Tooltip("determines how far it should retreat")]
	public float retreatDistance = 9f;
    public float delayBetweenRetreats = 4f;

    private HealthType _enemyHealthType;
    private Vector3? _retreatDestination;
    private Vector3 _retreatDirection;
    private float _lastRetreatTime;

    public Action<bool> PlayerInRangeSetAction;

    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");

    /// <summary>
    /// Returns 0 for incomplete paths, so callers must check the status first.
    /// </summary>
    private float GetPathLength(NavMeshPath path) {
        float length = 0;

		if (path.status == NavMeshPathStatus.PathComplete)
		{
			for (int i = 1; i < path.corners.Length; i++)
			{
				length += Vector3.Distance(path.corners[i-1], path.corners[i]);
			}
		}

        return length;
    }

    /// <summary>
    /// Tries for a path in different directions around 180 degrees in front of the enemy when a path is considered OK, it is returned (can be cut off a bit based on distance)
    /// </summary>
    /// <param name="retreatDirection"></param>
    /// <returns></returns>
    private NavMeshPath FindRetreatPath(Vector3 retreatDirection) {
		// Tries 0 degrees, then ±30, ±60 up to ±150 from the retreat direction, taking the first
		// short complete path.
		for (float directionDeviation = 0f; directionDeviation < 180f; directionDeviation += 30f)
		{
			//Search with deviation to one direction first
			//This uses 1 search for the 0 case and 2 searches after, one for each deviation direction
			float deviationToChooseInThisIteration = directionDeviation;
			float retreatDistanceToChooseInThisIteration = retreatDistance;
			// numSearches grows when a path is too long, so the same angle is tried again at half
			// distance.
			for (int numSearches = directionDeviation == 0 ? 1 : 2, currSearch = 0; currSearch < numSearches; currSearch++)
			{
				Vector3 retreatPosition = transform.position + (Quaternion.Euler(0, deviationToChooseInThisIteration, 0) * retreatDirection * retreatDistanceToChooseInThisIteration);
				NavMeshPath retreatPath = new NavMeshPath();
				_navMeshAgent.CalculatePath(retreatPosition, retreatPath);
				if (retreatPath.status == NavMeshPathStatus.PathComplete)
				{
					//Path is too long, probably not a good idea to follow it
					if (retreatPath.corners.Length >= 10 || GetPathLength(retreatPath) >= (2 * retreatDistance))
					{
						//Lets's try to halve the distance and repeat up to 2 times
						retreatDistanceToChooseInThisIteration = retreatDistanceToChooseInThisIteration * 0.5f;
						//don't go under 25% of the original retreat distance
						if (retreatDistanceToChooseInThisIteration < retreatDistance * 0.25f)
						{
							// Halving stops below a quarter of retreatDistance; with 9 that allows
							// 9, 4.5 and 2.25 before giving up on this angle.
							break;
						}
						numSearches++;
						continue;
					}
					//Else this is acceptable, return the path to retreat on
					return retreatPath;
				}
				else
				{
					//no path found in this direction, try the other direction
                    deviationToChooseInThisIteration = deviationToChooseInThisIteration * -1f;
					// A failed search flips the sign, so the second search at an angle tries the
					// other side.
					continue;
				}
			}
		}
		//Didn't find anything reasonable, return null path
        return null;
    }

    /// <summary>
    /// Scores 1 while a retreat is under way; otherwise checks nearby foes only after
    /// delayBetweenRetreats has passed since the last retreat.
    /// </summary>
    public override float EvaluateAction()
    {
        if (_retreatDestination.HasValue && !_aiController.HasReachedDestination())
        {
            return 1;
        }

        if (Time.time < _lastRetreatTime + delayBetweenRetreats) {
            return 0;
        }
        
        LevelInfo.Instance.getObjectsInArea(transform.position, retreatCheckDistance, _enemiesInRangeList);
        foreach (ObjectInfo objectInfo in _enemiesInRangeList)
        {
            if (objectInfo.healthHandler.type == _enemyHealthType)
            {
                if ((objectInfo.obj.transform.position - transform.position).sqrMagnitude < retreatCheckDistance * retreatCheckDistance)
                {
                    _retreatDestination = null;
                    float randomRetreatForwardAngleVariation = UnityEngine.Random.Range(-30.0f, 30.0f);
                    // The retreat direction is the foe's forward, turned up to 30 degrees either
                    // way, not the direction away from it.
                    _retreatDirection = Quaternion.Euler(0, randomRetreatForwardAngleVariation, 0) * objectInfo.obj.transform.forward;
                    return 1;
                }
            }
        }
        return 0;
    }

    public override void ExecuteAction()
    {
        if (_attackHandler)
        {
            _attackHandler.SetTarget(null);
        }

        _animator.SetBool(PlayerInRange, true);
        PlayerInRangeSetAction?.Invoke(true);

        //Retreat from the closest enemy if we get too close
        if (!_retreatDestination.HasValue)
        {
            NavMeshPath retreatPath = FindRetreatPath(_retreatDirection);
            if (retreatPath != null)
            {
                // The last corner is the reachable end of the path, which may be short of the
                // position asked for.
                _retreatDestination = retreatPath.corners[retreatPath.corners.Length - 1];
                //make sure we don't try to retreat too often
                _lastRetreatTime = Time.time;
            }
        }

        if (_retreatDestination.HasValue) {
            _aiController.SetDestination(_retreatDestination.Value);
            if (_aiController.HasReachedDestination()) {
                _retreatDestination = null;
            }
        }
    }

    public override void StopAction()
    {
        _retreatDestination = null;
    }

    protected override void InitAction()
    {
        HealthHandler healthHandler = GetComponent<HealthHandler>();
        // Foes are whichever health type this enemy is not.
        _enemyHealthType = healthHandler.type == HealthType.TYPE_HOSTILE ? HealthType.TYPE_FRIENDLY : HealthType.TYPE_HOSTILE;
    }

    void OnEnable() {
        _retreatDestination = null;
        // Starting the timer on enable delays the first retreat by delayBetweenRetreats.
        _lastRetreatTime = Time.time;
    }
}
