/*
 * Drives a full-screen black Image. It fades in from opaque on Start and whenever it is re-enabled
 * while not fully clear. Fade covers the screen, runs an action while covered, then uncovers.
 * FadeRoutine waits on the shared fading flag, so overlapping Fade calls run one after another.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeInOut : MonoBehaviour
{
	private bool fading;

	private Image image;

	private void Start()
	{
		image = ((image != null) ? image : GetComponent<Image>());
		image.color = new Color(0f, 0f, 0f, 1f);
		StartCoroutine(FadeIn());
	}

	private void OnEnable()
	{
		image = ((image != null) ? image : GetComponent<Image>());
		if (image.color.a > 0f)
		{
			image.color = new Color(0f, 0f, 0f, 1f);
			StartCoroutine(FadeIn());
		}
	}

	private IEnumerator FadeIn()
	{
		image.color = new Color(0f, 0f, 0f, 1f);
		// Two frames are held at full black before fading starts.
		yield return null;
		yield return null;
		while (image.color.a > 0f)
		{
			// Alpha drops by 3 per second of unscaled time, so the screen clears in about a third
			// of a second.
			image.color = new Color(0f, 0f, 0f, image.color.a - Time.unscaledDeltaTime * 3f);
			yield return null;
		}
		image.color = new Color(0f, 0f, 0f, 0f);
	}

	public void Fade(float fadeTime, Action midFadeAction, Action endFadeAction, MonoBehaviour couroutineInvoker = null)
	{
		if (couroutineInvoker != null)
		{
			// The routine can be hosted by another behaviour, whose lifetime then governs it.
			couroutineInvoker.StartCoroutine(FadeRoutine(fadeTime, midFadeAction, endFadeAction));
		}
		else
		{
			StartCoroutine(FadeRoutine(fadeTime, midFadeAction, endFadeAction));
		}
	}

	private IEnumerator FadeRoutine(float fadeTime, Action midFadeAction, Action endFadeAction)
	{
		while (fading)
		{
			yield return null;
		}
		fading = true;
		while (image.color.a < 1f)
		{
			// Alpha changes by unscaledDeltaTime/fadeTime, so each half takes about fadeTime
			// seconds regardless of timeScale.
			image.color = new Color(0f, 0f, 0f, image.color.a + Time.unscaledDeltaTime / fadeTime);
			yield return null;
		}
		image.color = new Color(0f, 0f, 0f, 1f);
		yield return null;
		if (midFadeAction != null)
		{
			midFadeAction();
		}
		yield return null;
		yield return null;
		while (image.color.a > 0f)
		{
			image.color = new Color(0f, 0f, 0f, image.color.a - Time.unscaledDeltaTime / fadeTime);
			// endFadeAction fires once, when uncovering passes half alpha, and is then cleared.
			if (image.color.a < 0.5 && endFadeAction != null)
			{
				endFadeAction();
				endFadeAction = null;
			}
			yield return null;
		}
		image.color = new Color(0f, 0f, 0f, 0f);
		fading = false;
	}
}
