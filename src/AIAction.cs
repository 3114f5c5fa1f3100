/*
 * Base for AI behaviours that share one GameObject: Awake caches the sibling AIController, attack,
 * navigation and health components plus an Animator found in children, then calls InitAction so a
 * subclass's setup can already use them. Each subclass scores itself in EvaluateAction and does
 * its work in ExecuteAction.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

public abstract class AIAction : SerializedMonoBehaviour
{
    /// <summary>
    /// Static, so one list is shared by every action instance and refilled on each use rather than
    /// allocated again.
    /// </summary>
    protected static List<ObjectInfo> _enemiesInRangeList = new List<ObjectInfo>(20);

    protected AIController _aiController;

    protected Animator _animator;

    protected AIAttackHandler _attackHandler;

    protected NavMeshAgent _navMeshAgent;

    protected HealthHandler _healthHandler;

    private void Awake()
    {
        _aiController = GetComponent<AIController>();
        _animator = GetComponentInChildren<Animator>();
        _attackHandler = GetComponent<AIAttackHandler>();
        _navMeshAgent = GetComponent<NavMeshAgent>();
        _healthHandler = GetComponent<HealthHandler>();
        InitAction();
    }

    public abstract float EvaluateAction();

    public abstract void ExecuteAction();

    public virtual void StopAction()
    {
    }

    protected virtual void InitAction()
    {
    }
}
