/*
 * Forwards a string animation event to every configured UnityEvent whose name matches it, so
 * several entries with the same name all fire, in array order.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventCallMethodHandler : MonoBehaviour
{
    [Serializable]
    public class AnimationEventMethodCallPair
    {
        public UnityEvent MethodToCallOnAnimationEvent;
        public string AnimationEventName;
    }
       
    public AnimationEventMethodCallPair[] AnimationEventToMethodCalls;
    public void AnimationEvent(string param)
    {
        for (var i = 0; i < AnimationEventToMethodCalls.Length; i++)
        {
            // Entries with an empty name are skipped, and matching is an exact, case-sensitive
            // string comparison.
            if (AnimationEventToMethodCalls[i].MethodToCallOnAnimationEvent != null
                && AnimationEventToMethodCalls[i].AnimationEventName.Length > 0
                && param.Equals(AnimationEventToMethodCalls[i].AnimationEventName))
            {
                AnimationEventToMethodCalls[i].MethodToCallOnAnimationEvent.Invoke();
            }
        }
    }
}
