/*
 * Snaps this object's X Euler angle toward 1.8 degrees with a 1.8-second bouncing tween once the
 * assigned objective completes.
 */
using UnityEngine;
using DG.Tweening;

public class HatchCloser : MonoBehaviour 
{
	[SerializeField]
	Objective        objective;

	void Awake () 
	{
		objective.ObjectiveCompletedEvent += () => {
			var currentRotation = gameObject.transform.rotation.eulerAngles;
			currentRotation.x = 1.8f;
			transform.DORotate(currentRotation, 1.8f).SetEase(Ease.OutBounce);
		};
	}
}
