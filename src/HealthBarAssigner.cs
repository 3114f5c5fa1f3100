/*
 * On Awake, requests a HealthBarElement from LevelController and hands its health root to this
 * object's HealthHandler and its timer parts to PlayerSpawned, when those components exist. It
 * then shows or hides the element along with this component's enabled state.
 */
using UnityEngine;

public class HealthBarAssigner : MonoBehaviour
{
	public bool ShowHealth = true;

	private HealthBarElement _element;

	private void Awake()
	{
		_element = LevelController.Instance.requestHealthElement();
		_element.gameObject.SetActive(value: true);
		HealthHandler healthHandler = GetComponent<HealthHandler>();
		// The health part is shown only when a HealthHandler exists and ShowHealth is set;
		// otherwise the handler is given no root.
		_element.healthBase.SetActive((bool)healthHandler && ShowHealth);
		if ((bool)healthHandler && ShowHealth)
		{
			healthHandler.healthBarRoot = _element.healthBase;
		}
		_element.reloadBase.SetActive(value: false);
		PlayerSpawned playerSpawned = GetComponent<PlayerSpawned>();
		if ((bool)playerSpawned)
		{
			playerSpawned.durationFillBase = _element.timerBase;
			playerSpawned.durationFill = _element.timerFill;
		}
		_element.textBase.gameObject.SetActive(value: false);
		// Setting the owner lets the element follow this object; the element hides itself once the
		// owner is gone or inactive.
		_element.assignOwner(base.gameObject);
	}

	private void OnDisable()
	{
		if ((bool)_element)
		{
			_element.gameObject.SetActive(value: false);
		}
	}

	private void OnEnable()
	{
		if ((bool)_element)
		{
			_element.gameObject.SetActive(value: true);
		}
	}
}
