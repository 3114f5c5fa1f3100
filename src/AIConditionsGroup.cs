/*
 * Combines several conditions into one and passes the owning action and initialisation down to
 * each member.
 */
using System;
using UnityEngine;

[Serializable]
public class AIConditionsGroup : AICondition
{
    [SerializeField]
    private AICondition[] conditions;
    
    [SerializeField]
    private bool mustFulfillAllConditions = true;
    
    /// <summary>
    /// A group counts as runtime when any member is, so AIConditionalAction rechecks it per evaluation.
    /// </summary>
    public override bool IsRuntimeCondition => conditions != null && Array.Exists(conditions, c => c != null && c.IsRuntimeCondition);

    public override AIAction RootAiAction
    {
        set
        {
            aiAction = value;

            if (conditions == null)
            {
                return;
            }
            
            for (int i = 0; i < conditions.Length; i++)
            {
                // Every member must be non-null, since it is used here and in the other loops
                // without a check.
                conditions[i].RootAiAction = aiAction;
            }
        }
    }

    public override bool IsConditionFulfilled()
    {
        // A missing or empty list counts as fulfilled.
        if (conditions == null || conditions.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < conditions.Length; i++)
        {
            // Only runtime members are checked, and only with mustFulfillAllConditions set can a
            // failing one make the group fail; otherwise the result is true.
            if (conditions[i].IsRuntimeCondition && !conditions[i].IsConditionFulfilled() && mustFulfillAllConditions)
            {
                return false;
            }
        }

        return true;
    }

    public override bool IsInitConditionFulfilled()
    {
        if (conditions == null || conditions.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < conditions.Length; i++)
        {
            // With mustFulfillAllConditions one failing member fails the group; without it one
            // passing member passes it.
            bool fulfilled = conditions[i].IsInitConditionFulfilled();
            if (fulfilled != mustFulfillAllConditions)
            {
                return fulfilled;
            }
        }
        
        // Reaching here means every member matched the flag: all passed when the flag is true, and
        // none passed when it is false.
        return mustFulfillAllConditions;
    }

    public override void InitCondition()
    {
        base.InitCondition();

        if (conditions == null)
        {
            return;
        }
            
        for (int i = 0; i < conditions.Length; i++)
        {
            conditions[i].InitCondition();
        }
    }
}
