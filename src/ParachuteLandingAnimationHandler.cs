/*
 * Runs the player's landing intro from Start. With usePara, a parachute is attached to the spine
 * bone and the Land animation plays. A coroutine lands the player after 2 seconds, and one second
 * later it removes the parachute and this component and restores the controls and tutorial UI.
 * Without usePara, the player starts grounded and controls return after 1 second. Both paths lock
 * the aim joystick and three slot buttons, shrink the health bar and hide the action-shot camera.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ParachuteLandingAnimationHandler : MonoBehaviour
{
	/// <summary>
	/// Hashed once so animator calls avoid string lookups.
	/// </summary>
	private static readonly int IsGrounded = Animator.StringToHash("isGrounded");

	private static readonly int Land = Animator.StringToHash("Land");

	public bool usePara = true;

	private GameObject parachute;

	private Animator playerAnimator;

	private HealthHandler healthHandler;

	public void Start()
	{
		playerAnimator = GetComponent<Animator>();
		healthHandler = GetComponent<HealthHandler>();
		if (usePara)
		{
			ObvaTixTutorialManager.inst.ui.enabled = false;
			GameObject gameObject = Utils.findGameObjectRecursively(base.transform, "Spine_03");
			parachute = Object.Instantiate(Resources.Load("ParachuteLandingAnimation"), gameObject.transform) as GameObject;
			// AlwaysAnimate keeps the animation running even while the player is off-screen.
			playerAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			playerAnimator.SetTrigger(Land);
			playerAnimator.SetBool(IsGrounded, value: false);
			GameObject actionShotCamera = LevelController.Instance.actionShotCamera;
			// Places the action-shot camera 15 units back from the player on x and z, keeping its
			// height.
			actionShotCamera.transform.position = new Vector3(base.transform.position.x - 15f, actionShotCamera.transform.position.y, base.transform.position.z - 15f);
			StartCoroutine(cleanupAfterAnimation());
			LevelController.Instance.GetTargetAimJoystickHandler().SetInteractable(false);
			for (int i = 0; i < 3; i++)
			{
				LevelController.Instance.getSlot(i).setButtonInteractable(interactable: false);
			}
			return;
		}
		playerAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		playerAnimator.SetBool(IsGrounded, value: true);
		GameObject actionShotCamera2 = LevelController.Instance.actionShotCamera;
		actionShotCamera2.transform.position = new Vector3(base.transform.position.x - 15f, actionShotCamera2.transform.position.y, base.transform.position.z - 15f);
		actionShotCamera2.SetActive(value: false);
		if ((bool)healthHandler.healthBarRoot)
		{
			healthHandler.healthBarRoot.transform.DOScale(0.1f, 1f).SetEase(Ease.OutExpo);
		}
		LevelController.Instance.GetTargetAimJoystickHandler().SetInteractable(false);
		for (int j = 0; j < 3; j++)
		{
			LevelController.Instance.getSlot(j).setButtonInteractable(interactable: false);
		}
		StartCoroutine(Wait());
	}

	private IEnumerator cleanupAfterAnimation()
	{
		// The full parachute lock lasts 2 + 1 = 3 seconds.
		yield return new WaitForSeconds(2f);
		if ((bool)healthHandler.healthBarRoot)
		{
			healthHandler.healthBarRoot.transform.DOScale(0.1f, 1f).SetEase(Ease.OutExpo);
		}
		LevelController.Instance.actionShotCamera.SetActive(value: false);
		playerAnimator.SetBool(IsGrounded, value: true);
		yield return new WaitForSeconds(1f);
		Object.Destroy(parachute);
		// Destroy waits for the end of the frame, so the lines after it still run in this step.
		Object.Destroy(this);
		LevelController.Instance.GetTargetAimJoystickHandler().SetInteractable(true);
		for (int i = 0; i < 3; i++)
		{
			LevelController.Instance.getSlot(i).setButtonInteractable(interactable: true);
		}
		ObvaTixTutorialManager.inst.ui.enabled = true;
	}

	private IEnumerator Wait()
	{
		yield return new WaitForSeconds(1f);
		LevelController.Instance.GetTargetAimJoystickHandler().SetInteractable(true);
		for (int i = 0; i < 3; i++)
		{
			LevelController.Instance.getSlot(i).setButtonInteractable(interactable: true);
		}
	}
}
