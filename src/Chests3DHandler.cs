/*
 * Hides every chest in the list, then shows the one whose name matches and pops it in with a scale
 * tween. An unknown name leaves all chests hidden and logs a warning.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Chests3DHandler : MonoBehaviour
{
	public List<GameObject> chests;

	public void Show(string name)
	{
		int count = chests.Count;
		for (int i = 0; i < count; i++)
		{
			chests[i].SetActive(false);
		}
		GameObject gameObject = chests.Find((GameObject x) => x.name.Equals(name));
		if (gameObject != null)
		{
			gameObject.SetActive(true);
			scaleModel(gameObject);
		}
		else
		{
			Debug.LogWarning("Chest " + name + " doesn't exist");
		}
	}

	private static void scaleModel(GameObject model)
	{
		// Killing running tweens first lets a repeated call restart from half scale instead of
		// stacking tweens. The model grows from 0.5 to 1 over 0.25 s with a slight overshoot.
		model.transform.DOKill();
		model.transform.localScale = Vector3.one * 0.5f;
		model.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(0.02f);
	}
}
