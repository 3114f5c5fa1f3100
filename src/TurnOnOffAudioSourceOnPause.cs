/*
 * Holds a source, a target volume between 0 and 1, and a resume flag, with no behaviour of its
 * own.
 */
using UnityEngine;

public class TurnOnOffAudioSourceOnPause : MonoBehaviour
{
    public AudioSource AudioSourceReference;
    [Range(0f, 1f)] public float TargetVolume;

    [Tooltip("For Use with Change Audio Source Volume On Player Distance Script")]
    public bool DoNotChangeVolumeOnResume;
}
