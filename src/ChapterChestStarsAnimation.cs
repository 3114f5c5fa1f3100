/*
 * Plays the animation of stars from the last mission flying into a chapter chest, then raises
 * StarsAddingAnimEnded. OnEnable fans out one parent per star, shows only as many parents as
 * LastMissionStarsObtained, and starts animateStars. That coroutine scales each icon in from
 * above, moves the icons down to their parents' origin, then punches the chest and the star-count
 * text and emits particles. Awake records the icons' starting scale so the pop-in returns to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static CoroutineUtils;
using DG.Tweening;
using UnityEngine;

public class ChapterChestStarsAnimation : MonoBehaviour
{
	public List<Transform> StarsParents;

	public List<Transform> StarsIcons;

	public GameObject Chest3D;

	public ParticleSystem ChestParticles;

	public GameObject StarsAmountText;

	public Action StarsAddingAnimEnded;

	private float initialStarScale;

	public void Awake()
	{
		initialStarScale = StarsIcons[0].localScale.x;
	}

	public void OnEnable()
	{
		int lastMissionStarsObtained = GameData.Instance.LastMissionStarsObtained;
		float angleStep = 35f;
		// Parents are spread 35 degrees apart around zero. For example, 3 stars give totalSpread
		// 70 and angles 35, 0 and -35.
		float totalSpread = angleStep * (float)(lastMissionStarsObtained - 1);
		for (int i = 0; i < lastMissionStarsObtained; i++)
		{
			StarsParents[i].localRotation = Quaternion.Euler(0f, 0f, (0f - angleStep) * (float)i + totalSpread * 0.5f);
		}
		for (int j = 0; j < StarsIcons.Count; j++)
		{
			// Resetting world rotation keeps the icons upright inside their rotated parents.
			StarsIcons[j].rotation = Quaternion.identity;
		}
		for (int k = 0; k < StarsParents.Count; k++)
		{
			bool isActive = k < lastMissionStarsObtained;
			StarsParents[k].gameObject.SetActive(isActive);
		}
		if (lastMissionStarsObtained > 0)
		{
			StartCoroutine(animateStars(lastMissionStarsObtained));
		}
	}

	private IEnumerator animateStars(int amountOfAnimatedStars)
	{
		for (int i = 0; i < StarsIcons.Count; i++)
		{
			if (i < amountOfAnimatedStars)
			{
				// Tweens left from an earlier enable are stopped before the position and scale are
				// reset.
				StarsIcons[i].transform.DOKill();
				StarsIcons[i].transform.localPosition = new Vector3(0f, 120f, 0f);
				StarsIcons[i].transform.localScale = new Vector3(0f, 0f, 0f);
				// Each icon starts 0.2 s after the previous one.
				StarsIcons[i].DOScale(1f * initialStarScale, 0.4f).SetDelay((float)i * 0.2f).SetEase(Ease.OutBack);
			}
		}
		yield return General.WaitFor1500Ms;
		for (int j = 0; j < StarsIcons.Count; j++)
		{
			if (j < amountOfAnimatedStars)
			{
				StarsIcons[j].transform.DOLocalMove(Vector3.zero, 0.5f).SetDelay(0.07f * (float)j).SetEase(Ease.InOutBack);
			}
		}
		yield return General.WaitFor300Ms;
		Chest3D.transform.DOPunchScale(Vector3.one * 0.5f, 0.7f).SetEase(Ease.OutExpo);
		StarsAmountText.transform.DOPunchScale(Vector3.one * 0.5f, 1.4f).SetEase(Ease.OutExpo);
		ChestParticles.Emit(30);
		yield return General.WaitFor200Ms;
		if (StarsAddingAnimEnded != null)
		{
			StarsAddingAnimEnded();
		}
	}
}
