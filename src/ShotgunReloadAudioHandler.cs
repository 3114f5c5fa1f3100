/*
 * Plays either of two reload clips as one-shots on a shared source, so quick successive calls
 * overlap.
 */
using UnityEngine;

public class ShotgunReloadAudioHandler : MonoBehaviour
{
    public AudioSource AudioSourceRef;
    public AudioClip ReloadClipA;
    public AudioClip ReloadClipB;

    public void PlayReloadA()
    {
        AudioSourceRef.PlayOneShot(ReloadClipA);
    }
    
    public void PlayReloadB()
    {
        AudioSourceRef.PlayOneShot(ReloadClipB);
    }
}
