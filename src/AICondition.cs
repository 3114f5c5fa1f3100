/*
 * Base for conditions attached to an AIAction; runtime conditions are rechecked on every
 * evaluation, and others only once through IsInitConditionFulfilled.
 */
using UnityEngine;

public abstract class AICondition
{
    protected AIAction aiAction;
    public abstract bool IsRuntimeCondition { get; }

    public abstract bool IsConditionFulfilled();

    public virtual AIAction RootAiAction
    {
        set { aiAction = value; }
    }

    public virtual void InitCondition()
    {
        
    }

    public virtual bool IsInitConditionFulfilled()
    {
        return IsRuntimeCondition || IsConditionFulfilled();
    }
}
