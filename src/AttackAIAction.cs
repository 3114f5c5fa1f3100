/*
 * Chooses a target to attack and scores whether attacking now is possible. EvaluateAction keeps
 * the target handed to it, prefers a recent attacker still in range, and otherwise searches for
 * the nearest friendly target; ExecuteAction then passes the choice to the attack handler.
 * WasAttacked switches to any attacker whose priority is at least the current one's.
 */
using UnityEngine;

public class AttackAIAction : AIAction
{
    private float _nextTargetCheckTime;

    private GameObject _targetToAttack;

    private GameObject _attacker;

    private int _targetPriority;

    private void OnEnable()
    {
        // Each enable starts with no target and lets the first search run immediately.
        _attackHandler.SetTarget(null);
        _attacker = null;
        _nextTargetCheckTime = Time.time;
    }

    protected override void InitAction()
    {
        _healthHandler.attackedCallback += WasAttacked;
    }

    public override float EvaluateAction()
    {
        if (_attackHandler.IsAttacking())
        {
            // Holds control while an attack is underway.
            return 999f;
        }
        _targetToAttack = _attackHandler.GetTarget();
        // An attacker taken in WasAttacked wins over the handler's target while it can be hit.
        if (_attacker && _attacker.activeSelf && _attackHandler.IsInAttackRange(_attacker))
        {
            _targetToAttack = _attacker;
        }
        if (_targetToAttack == null && Time.time >= _nextTargetCheckTime)
        {
            // The search runs at most every 0.5 s while there is no target.
            _nextTargetCheckTime = Time.time + 0.5f;
            _targetToAttack = LevelInfo.Instance.findClosestPriorityAdjusted(base.transform.position, true, HealthType.TYPE_FRIENDLY, _attackHandler.GetRange());
            if ((bool)_targetToAttack)
            {
                AttackTarget attackTarget = _targetToAttack.GetComponent<AttackTarget>();
                _targetPriority = ((attackTarget == null) ? 0 : attackTarget.attackerPriority);
            }
            else
            {
                _targetPriority = 0;
            }
        }
        if (!_attackHandler.CanMakeAttack() || !_attackHandler.IsInAttackRange(_targetToAttack))
        {
            return 0f;
        }
        return 0.95f;
    }

    public override void ExecuteAction()
    {
        if ((bool)_targetToAttack)
        {
            _attackHandler.SetTarget(_targetToAttack);
        }
    }

    private void WasAttacked(GameObject attacker)
    {
        if (!(attacker == null))
        {
            AttackTarget attackTarget = attacker.GetComponent<AttackTarget>();
            int attackerPriority = ((attackTarget == null) ? 0 : attackTarget.attackerPriority);
            // Ties go to the newest attacker, since the test is <=; an attacker without
            // AttackTarget counts as priority 0.
            if (_targetToAttack == null || _targetPriority <= attackerPriority)
            {
                _targetToAttack = attacker;
                _attacker = attacker;
                _targetPriority = attackerPriority;
            }
        }
    }
}
