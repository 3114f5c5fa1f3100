/*
 * Turns a held UI press into repeated attack requests on the player's AttackHandler. Pointer down
 * sets a flag, and Update calls attack on every frame that the flag is set and the Button is
 * interactable. Pointer up or disabling clears the flag. Each attack picks the closest target when
 * targeting is allowed and there is no target or no firing. It turns force-fire on when there is
 * still no target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AttackButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	private GameObject		_player;
	private AttackHandler	_attackHandler;
	private bool			_attackPressed;
	private Button			_button;


	/// <summary>
	/// Counts the frames in which attack ran while the button was held, not the number of separate
	/// presses.
	/// </summary>
	private int	_clickCount;

	// Use this for initialization
	void Start () 
	{
		_player = LevelController.Instance.player;
		_attackHandler = _player.GetComponent<AttackHandler>();
		_attackPressed = false;

		_button = GetComponent<Button>();
	}
		
	// Update is called once per frame
	void Update () 
	{
		if (_attackPressed && _button.interactable)
		{
			attack();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
        GameData.Instance.countAttackButtonUse();
		_attackPressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_attackPressed = false;
		// attack can leave force-fire on while the button is held with no target, so release turns
		// it off explicitly.
		_attackHandler.setForceFire(false);
	}

	

	void attack()
	{
		_clickCount++;

		if (!_attackHandler.preventAttacks)
		{
			if(_attackHandler.isTargetingAllowed() && (_attackHandler.getTarget() == null || !_attackHandler.isFiring()))
			{
				_attackHandler.setClosestTarget();
			}

			if (_attackHandler.getTarget() == null)
			{
				_attackHandler.setForceFire(true);
			}
		}
		else
		{
			_attackHandler.setForceFire(false);
		}

	}

	public int getClickCount()
	{
		return _clickCount;
	}

	public bool isPressed()
	{
		return _attackPressed && _button.interactable;
	}

	public void OnDisable()
	{
		_attackPressed = false;
	}
}
