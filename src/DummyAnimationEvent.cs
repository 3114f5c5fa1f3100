/*
 * Empty receivers, so animation events with these names always find a handler.
 */
using UnityEngine;

public class DummyAnimationEvent : MonoBehaviour
{
    public void AnimationEvent(string param)
    {        
    }

    public void AttackStartEvent()
    {        
    }

    public void AttackEndEvent()
    {        
    }
}
