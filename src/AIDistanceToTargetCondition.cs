/*
 * Runtime condition that is true while the owning action's object is within distanceToTarget of
 * its NavMeshAgent's current destination. It compares squared lengths and depends on the values
 * cached by InitCondition, so InitCondition must run first.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class AIDistanceToTargetCondition : AICondition
{
    [SerializeField]
    private float distanceToTarget;
    
    private float sqrDistanceToTarget;

    private NavMeshAgent navMeshAgent;

    public override bool IsRuntimeCondition => true;

    public override void InitCondition()
    {
        base.InitCondition();

        sqrDistanceToTarget = distanceToTarget * distanceToTarget;
        navMeshAgent = aiAction.GetComponent<NavMeshAgent>();
    }

    public override bool IsConditionFulfilled()
    {
        return (aiAction.transform.position - navMeshAgent.destination).sqrMagnitude <= sqrDistanceToTarget;
    }
}
