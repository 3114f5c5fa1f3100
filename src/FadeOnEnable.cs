/*
 * Fades a CanvasGroup in whenever the object is enabled. When DisableAfter is positive, it later
 * fades the group out and deactivates the object.
 */
using System.Collections;
using static CoroutineUtils;
using UnityEngine;

public class FadeOnEnable : MonoBehaviour
{
	public float FadeTime = 1f;

	[Tooltip("Seconds to disable automatically. Set negative to not use.")]
	public float DisableAfter = 4f;

	private CanvasGroup canvasGroup;

	public void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	private void OnEnable()
	{
		FadeEnable();
	}

	public void FadeEnable()
	{
		StartCoroutine(FadeEnableRoutine());
	}

	private IEnumerator FadeEnableRoutine()
	{
		// The disable timer counts from the start of the fade-in, so FadeTime is included in
		// DisableAfter.
		float time = Time.unscaledTime;
		while (canvasGroup.alpha < 1f)
		{
			canvasGroup.alpha += Time.unscaledDeltaTime / FadeTime;
			yield return null;
		}
		canvasGroup.alpha = 1f;
		if (DisableAfter > 0f)
		{
			while (Time.unscaledTime < time + DisableAfter)
			{
				yield return Realtime.WaitFor100Ms;
			}
			FadeDisable();
		}
	}

	public void FadeDisable()
	{
		StartCoroutine(FadeDisableRoutine());
	}

	private IEnumerator FadeDisableRoutine()
	{
		while (canvasGroup.alpha > 0f)
		{
			canvasGroup.alpha -= Time.unscaledDeltaTime / FadeTime;
			yield return null;
		}
		canvasGroup.alpha = 0f;
		// After deactivation alpha is 0, so the next enable fades in from clear.
		base.gameObject.SetActive(value: false);
	}
}
