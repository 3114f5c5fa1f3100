/*
 * Asset that pairs one sound id for enabling with one for disabling; both default to SOUND_NONE
 * and it is created from the Create menu.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;


[CreateAssetMenu(fileName = "New Enable Disable Sound Config", menuName = "Scriptable Object Variables/EnableDisableSoundConfig")]
public class ScriptableObjectEnableDisableSoundConfig : ScriptableObject
{
    public SoundIds EnableSoundId = SoundIds.SOUND_NONE;
    public SoundIds DisableSoundId = SoundIds.SOUND_NONE;
}
