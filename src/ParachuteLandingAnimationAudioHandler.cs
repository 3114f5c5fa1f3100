/*
 * Plays the parachute opening or landing clip on one shared AudioSource; PlayOneShot lets each
 * clip overlap whatever the source is already playing.
 */
using UnityEngine;

public class ParachuteLandingAnimationAudioHandler : MonoBehaviour
{
	public AudioSource MainAudioSource;

	public AudioClip ParachuteOpenAudioClip;

	public AudioClip ParachuteLandAudioClip;

	public void ParachuteOpenSound()
	{
		MainAudioSource.PlayOneShot(ParachuteOpenAudioClip);
	}

	public void ParachuteLandSound()
	{
		MainAudioSource.PlayOneShot(ParachuteLandAudioClip);
	}
}
