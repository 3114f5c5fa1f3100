/*
 * Eases a playing source's volume toward a level based on the player's distance, or mutes it when
 * sound is off.
 */
using UnityEngine;

public class ChangeAudioSourceVolumeOnPlayerDistance : MonoBehaviour
{
    public AudioSource AudioSourceToAlterVolume;
    public Transform ParentTransform;
    public float VolumeRangeMin;
    public float VolumeRangeMax = 10;

    private void Update()
    {
        if (AudioSourceToAlterVolume != null && AudioSourceToAlterVolume.isPlaying && LevelController.Instance.gameRunning)
        {
            var distance = Vector3.Distance(ParentTransform.position, LevelController.Instance.player.transform.position);
            
            if (!GameData.Instance.isSoundEnabled())
            {
                AudioSourceToAlterVolume.volume = 0;
                return;
            }
            
            // The target is clamp(max - distance, min, max) / max; with max 10 and min 0, a
            // distance of 4 gives 0.6 and 12 gives 0. Lerping by deltaTime moves the volume part
            // of the way each frame.
            AudioSourceToAlterVolume.volume = Mathf.Lerp(AudioSourceToAlterVolume.volume, (Mathf.Clamp(VolumeRangeMax - distance, VolumeRangeMin, VolumeRangeMax) / VolumeRangeMax), Time.deltaTime);
        }
    }
}
