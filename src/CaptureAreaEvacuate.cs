/*
 * Plays a scripted helicopter evacuation once EvacuateEndCallback is called. The objective is
 * deactivated, an airstrike clears enemies near the player if any are present, and the player is
 * disabled and given god mode. A timed sequence then adds the evacuation animation, bends the
 * helicopter pitch and fades its audio around the call to StandardEndObjectiveCallback.
 */
using System.Collections;
using UnityEngine;

public class CaptureAreaEvacuate : CaptureArea
{
    [SerializeField]
    private AudioSource helicopterAudioSource;

    public Airstrike Airstike;

    public void EvacuateEndCallback()
    {
        IsObjectiveActive = false;
        MissionController.Instance.NoticeStatusChanges();
        MissionController.Instance.NoticeEvacuationStarted();

        StartCoroutine(evacuateCoroutine());
    }

    private IEnumerator evacuateCoroutine()
    {
        // The airstrike fires only when at least one enemy is within 15 units of the player; it is
        // configured with radius 100 and damage 1000 before it is activated.
        if(LevelInfo.Instance.GetEnemiesCountInRange(LevelController.Instance.player.transform.position, 15) > 0)
        {
            var effectController = Airstike.GetComponent<Airstrike>();
            effectController.SuppressHealthPointsInHealthHandler();
            effectController.SuppressAirplaneAnimation();
            effectController.SetSingleExplosionRadius(100);
            effectController.SetSingleExplosionDamage(1000);
            effectController.ActivateScaleIn();

            Airstike.gameObject.SetActive(true);
        }

        playerController.disablePlayer(false);
        playerHealthHandler.SetGodMode(true, "Objective.CaptureAreaEvacuate", -1f);
        if (helicopterAudioSource != null) 
		{
			helicopterAudioSource.Play();
			StartCoroutine(HelicopterAudioFade(true, 2.75f, helicopterAudioSource));
		}
        // Timeline: the animation handler is added at 0.75 s, the pitch drops to 0.85 from 2 s,
        // the objective ends at 5.75 s while the pitch rises back, and the volume fades out over
        // 4.5 s from 7.25 s.
        yield return new WaitForSeconds(0.75f);

        LevelController.Instance.player.AddComponent<HelicopterEvacuationAnimationHandler>();

        yield return new WaitForSeconds(1.25f);

		StartCoroutine(HelicopterPitchFade(1.0f, 0.85f, 2f, helicopterAudioSource));

		yield return new WaitForSeconds(3.75f);

        StandardEndObjectiveCallback();

		StartCoroutine(HelicopterPitchFade(0.85f, 1.0f, 2f, helicopterAudioSource));

		yield return new WaitForSeconds(1.5f);

		if (helicopterAudioSource != null) 
		{
			StartCoroutine(HelicopterAudioFade(false, 4.5f, helicopterAudioSource));
		}
    }

	/// <summary>
	/// Sets the pitch every frame; Lerp clamps its fraction, so the last step lands exactly on
	/// endPitch even when the time overshoots fadeTime.
	/// </summary>
	public static IEnumerator HelicopterPitchFade(float startPitch, float endPitch, float fadeTime, AudioSource audioSource)
	{
		float currentTime = 0.0f;

		while (currentTime < fadeTime)
		{
			currentTime += Time.deltaTime;
			audioSource.pitch = Mathf.Lerp(startPitch, endPitch, currentTime / fadeTime);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Fades the volume from 0 to 1 or from 1 to 0 regardless of its current value, landing exactly
	/// on the end value because Lerp clamps.
	/// </summary>
	public static IEnumerator HelicopterAudioFade(bool fadeIn, float fadeTime, AudioSource audioSource)
	{
		var currentTime = 0.0f;

		while (currentTime < fadeTime)
		{
			currentTime += Time.deltaTime;

			if (fadeIn)
			{
				audioSource.volume = Mathf.Lerp(0f, 1f, currentTime / fadeTime);
			}
			else
			{
				audioSource.volume = Mathf.Lerp(1f, 0f, currentTime / fadeTime);
			}

			yield return new WaitForEndOfFrame();
		}
	}
}
