/*
 * When evacuation starts, disables this object's FollowPlayer component. It subscribes in Awake,
 * so MissionController.Instance must already exist then, and it unsubscribes when destroyed.
 */
using UnityEngine;

public class Disable3dAudioPositioningOnEndOfMission : MonoBehaviour
{
    private FollowPlayer _followPlayerRef;

    private void OnEvac()
    {
        _followPlayerRef.enabled = false;
    }

    private void Awake()
    {
        _followPlayerRef = GetComponent<FollowPlayer>();
        MissionController.Instance.EvacuationStartedAction += OnEvac;
    }

    private void OnDestroy()
    {
        if(MissionController.Instance != null)
        {
            MissionController.Instance.EvacuationStartedAction -= OnEvac;
        }
    }
}
