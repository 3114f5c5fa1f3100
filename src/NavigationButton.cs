/*
 * Animates a navigation button's colored icon. Selecting fades the icon in over 0.2 s and plays a
 * scale bounce, while deselecting fades it out over 0.35 s. The fade tween targets the transform,
 * so the next call's DOKill can cancel it.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class NavigationButton : MonoBehaviour
{
	public Image ColoredIconImage;

	public void Colorize(bool state)
	{
		if (ColoredIconImage == null)
			return;

		// Starting from the current alpha keeps an interrupted fade continuous rather than
		// jumping.
		float startOpacity = ColoredIconImage.color.a;
		float destOpacity;
		float duration;

		if (state)
		{
			destOpacity = 1.0f;
			duration = 0.2f;

			MakeItJump();
		}
		else
		{
			destOpacity = 0.0f;
			duration = 0.35f;
		}

		transform.DOKill();	// Cancel tweening if it is already tweening.
		DOTween.To(UpdateColorAnimation, startOpacity, destOpacity, duration)
			.SetEase(Ease.OutExpo)
			.SetTarget(transform);
	}

	private void MakeItJump()
	{
		transform.DOKill();	// Cancel tweening if it is already tweening.

		// Snaps to 85% scale, grows to 110% in 0.15 s, then settles at 100% in 0.2 s.
		gameObject.transform.localScale = 0.85f * new Vector3(1.0f, 1.0f, 1.0f);

		Sequence sequence = DOTween.Sequence();
		sequence.Append(transform.DOScale(1.1f, 0.15f).SetEase(Ease.InCubic));
		sequence.Append(transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutCubic));
	}

	private void UpdateColorAnimation(float value)
	{
		// At alpha 0 the image is disabled instead of drawn transparent, and its stored alpha is
		// left as it was.
		bool state = value > 0.0f;

		if (state)
		{
			Color buffer = ColoredIconImage.color;
			buffer.a = value;
			ColoredIconImage.color = buffer;
		}

		ColoredIconImage.enabled = state;
	}
}
