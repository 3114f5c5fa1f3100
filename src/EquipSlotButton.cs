/*
 * While enabled, the slot icon swings endlessly between -30 and 30 degrees about z, and disabling
 * the button kills that tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EquipSlotButton : MonoBehaviour
{
	public Image Icon;

	protected virtual void OnEnable()
	{
		float tiltAngle = 30f;
		// The rotation is set to -30 first, so the back-and-forth swing starts from that side.
		Icon.transform.rotation = Quaternion.Euler(0f, 0f, 0f - tiltAngle);
		Vector3 eulerAngles = Icon.transform.localRotation.eulerAngles;
		eulerAngles.z = tiltAngle;
		Icon.transform.DOLocalRotate(eulerAngles, 0.8f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	protected virtual void OnDisable()
	{
		Icon.transform.DOKill();
	}

	public void SetSkill(Skill skill)
	{
		Icon.sprite = skill.Icon;
	}
}
