/*
 * Turns GameObjects on or off from string animation events; each entry with a matching name sets
 * its object's active state to its Activate flag.
 */
using System;
using UnityEngine;

public class AnimationEventEnableObject : MonoBehaviour
{
    [Serializable]
    public class AnimationEventObjectEnablePair
    {
        public GameObject GameObjectToEnableOnAnimationEvent;
        public string AnimationEventName;
        /// <summary>
        /// False makes a matching event deactivate the object instead.
        /// </summary>
        public bool Activate = true;
    }
       
    public AnimationEventObjectEnablePair[] AnimationEventToObjectEnableCalls;
    public void AnimationEvent(string param)
    {
        for (var i = 0; i < AnimationEventToObjectEnableCalls.Length; i++)
        {
            if (AnimationEventToObjectEnableCalls[i].GameObjectToEnableOnAnimationEvent != null
                && AnimationEventToObjectEnableCalls[i].AnimationEventName.Length > 0
                && param.Equals(AnimationEventToObjectEnableCalls[i].AnimationEventName))
            {
                // Entries are applied in array order, so if two entries target the same object,
                // the last matching one decides its state.
                AnimationEventToObjectEnableCalls[i].GameObjectToEnableOnAnimationEvent.SetActive(AnimationEventToObjectEnableCalls[i].Activate);
            }
        }
    }
}
