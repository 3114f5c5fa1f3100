/*
 * Called as an animation event, ChangeIdleAnimation fires the Animator's ChangeAnimation trigger
 * with probability changePercent. It can be used to switch between idle variations at random.
 */
using UnityEngine;

public class RandomIdleAnimation : MonoBehaviour
{
#region Inspector Assigned
    [Range( 0, 1 )]
    [Header( "Trigger - ChangeAnimation" )]
    public float changePercent;
#endregion Inspector Assigned

#region private members
    private Animator animator;

    /// <summary>
    /// The parameter hash is computed once and shared by all instances.
    /// </summary>
    private static readonly int ChangeAnimation = Animator.StringToHash("ChangeAnimation");
#endregion private members

#region monobehaviour Functions
    private void Start()
    {
        animator = GetComponent<Animator>();
    } // End of Start() : void

#region Animation Events
    public void ChangeIdleAnimation()
    {
        // With changePercent 0.25, about one call in four fires the trigger.
        if( Random.value <= changePercent )
        {
            animator.SetTrigger( ChangeAnimation );
        }
    }
#endregion Animation Events
#endregion monobehaviour Functions
}
