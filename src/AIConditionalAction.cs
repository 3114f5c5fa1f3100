/*
 * Gates an AIAction's score behind an optional condition. InitAction links and initialises the
 * condition and stores its init result once; after that, EvaluateAction returns 0 if that result
 * failed or a runtime condition now fails, and evaluationValue otherwise.
 */
using UnityEngine;

public abstract class AIConditionalAction : AIAction
{
    [SerializeField]
    private AICondition condition;

    private bool initConditionFulfilled;
    
    protected override void InitAction()
    {
        base.InitAction();

        if (condition != null)
        {
            condition.RootAiAction = this;
            condition.InitCondition();
        }

        initConditionFulfilled = condition == null || condition.IsInitConditionFulfilled();
    }

    public sealed override float EvaluateAction()
    {
        if (!initConditionFulfilled)
        {
            return 0f;
        }
        
        if (condition != null && condition.IsRuntimeCondition && !condition.IsConditionFulfilled())
        {
            return 0f;
        }

        return evaluationValue;
    }
    
    protected abstract float evaluationValue { get; }
}
