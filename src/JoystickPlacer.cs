/*
 * Takes raw touches each frame, or emulates one with the mouse where touch is not supported. One
 * finger that begins in the lower-left control zone claims the joystick, which is moved under that
 * finger, and its drag and release events go to JoystickHandler. _touchId is -1 while no finger
 * owns the joystick. New fingers can only claim between OnTouchStart and OnTouchEnd. Down and drag
 * are ignored while the level reports the game is not running.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public struct TouchInfo
{
	public Vector3 position;
	public int id;
	public TouchPhase phase;
	public bool updated;
	public TouchInfo(Vector3 position, int id, TouchPhase phase) {
		this.position = position;
		this.id = id;
		this.phase = phase;
		this.updated = true;
	}
}

public class JoystickPlacer : MonoBehaviour
{
	public GameObject _joystick; 

	private JoystickHandler _joystickHandler;

	///////// Touches section /////////
	const int _maxTrackedTouches = 5;
	TouchInfo _touchInfo;
	int _touchId;
	Vector2 _lastTouchPosition;
	TouchInfo[] _touches;
	/////////////////////////////////////

	Camera uiCamera;

	private bool isRaycastTouch;
	
	public bool isResetPos;
	private Vector3 originalPos;

	private void Start() {
		
		if (_joystick == null) {
			_joystick = GameObject.Find("Joystick");
		}

		originalPos = _joystick.transform.localPosition;
		
		_joystickHandler = _joystick.GetComponent<JoystickHandler>();

		_touchId = -1;
		_touches = new TouchInfo[_maxTrackedTouches];

		uiCamera = LevelController.Instance.uiCamera;
	}

	private void Update() {
		int _nTouches;

		// Slots not refilled this frame keep updated false, so stale entries are never read as
		// live.
		for (int i = 0; i < _touches.Length; i++) {
			_touches[i].updated = false;
		}


		_nTouches = 0;
		for (int i = 0; i < Input.touchCount && i < _maxTrackedTouches; ++i) {

			var touch = Input.GetTouch(i);
			_touches[_nTouches++] = new TouchInfo(touch.position, touch.fingerId, touch.phase);

			// A finger that ended is released here so that it can't be matched again below.
			if (_touchId >= 0 && touch.fingerId == _touchId){
					// Process any external touch-clears.
					if (touch.phase == TouchPhase.Ended) {
						OnPointerUp(_lastTouchPosition);
						_touchId = -1;
					}
			}
		}

		// Emulate only if regular touch process didn't register any events.
		if (!Input.touchSupported && _nTouches == 0)
		{
				if (Input.GetMouseButton(0)) {
						_touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Moved);
						_nTouches = 1;
				}

				// Checked after GetMouseButton so that a Began or Ended phase takes priority over
				// Moved in the same frame.
				if (Input.GetMouseButtonDown(0))
				{
						_touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Began);
						_nTouches = 1;
				}

				if (Input.GetMouseButtonUp(0))
				{
						_touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Ended);
						_nTouches = 1;
				}
		}

		if (_touchId >= 0) {

			// Clearing updated first makes a failed search show up as not found instead of reusing
			// last frame's data.
			_touchInfo.updated = false;
			for (int i = 0; i < _nTouches; ++i) {
					if (_touches[i].id == _touchId) {
							_touchInfo = _touches[i];
							break;
					}
			}

			if (_touchInfo.updated) {
					_lastTouchPosition = _touchInfo.position;
					if (_touchInfo.phase == TouchPhase.Moved)
					{
							OnDrag(_touchInfo.position);
					}
					else if (_touchInfo.phase == TouchPhase.Ended)
					{
							OnPointerUp(_touchInfo.position);
					}
			}
			else { // Touch was not found -> it ended or was canceled.
					// A vanished finger is treated as a release at its last known position.
					OnPointerUp( _lastTouchPosition);
					_touchId = -1;
			}
		}

		// early out if we dont want touch checked
		if (!isRaycastTouch) return;
									
		// If we don't have a touch.
		if (_touchId < 0) { 
				// Otherwise test if it's something that we care about.
				float controlZoneWidth = Screen.width * ( SafeAreaHelper.ScreenHelper.IsAnyAdjustmentNeeded ? 0.28f : 0.45f);
				for (int i = 0; i < _nTouches; ++i) {
						TouchInfo touch = _touches[i];
						if (touch.position.x < controlZoneWidth && touch.position.y < (Screen.height * 0.8f))
						{
								// The loop doesn't break, so if several fingers begin in the zone
								// on the same frame, each one calls OnPointerDown and the last one
								// is kept.
								if (touch.phase == TouchPhase.Began) {
										_touchId = touch.id;
										OnPointerDown(touch.position);
								}
						}
				}
		}
	}

	void OnDrag(Vector2 pointerPosition) {
		if(LevelController.Instance != null && !LevelController.Instance.gameRunning) {
        return;
    }

		_joystickHandler.OnDrag(pointerPosition);
	}

	void OnPointerDown(Vector2 pointerPosition) {
		if(LevelController.Instance != null && !LevelController.Instance.gameRunning) {
        return;
    }

		Vector2 pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), pointerPosition, uiCamera, out pos);

		RectTransform joystickImageTransform = _joystick.GetComponent<RectTransform>();
		joystickImageTransform.localPosition = pos;
		// Keeps the anchored position at least half the joystick's size from its anchor; for
		// example, a size of 200 gives a minimum of 100 on each axis.
		joystickImageTransform.anchoredPosition = new Vector2(Mathf.Clamp(joystickImageTransform.anchoredPosition.x, joystickImageTransform.sizeDelta.x * 0.5f, 9999),
			Mathf.Clamp(joystickImageTransform.anchoredPosition.y, joystickImageTransform.sizeDelta.y * 0.5f, 9999));

		_joystickHandler.OnPointerDown(pointerPosition);
		return;
	}

	void OnPointerUp(Vector2 pointerPosition) {
		_joystickHandler.OnPointerUp(pointerPosition);
	}

	public void OnTouchStart () {
		isRaycastTouch = true;
	}
	public void OnTouchEnd () {
		isRaycastTouch = false;
		
		if( isResetPos ) {
			_joystick.transform.localPosition = originalPos;
		}
	}
	
	void OnApplicationFocus(bool hasFocus) {
		// On regaining focus, a finger that was still held is released so the stick doesn't stay
		// pushed.
		if (hasFocus && _touchId >= 0) {
			if (_joystickHandler != null) {
				_joystickHandler.OnPointerUp(Vector2.zero);
			}
			_touchId = -1;
		}
	}

	void joystickOnOff(string args)
	{
		bool joystickStatus = true;
		// The status defaults to true when the arguments give no value.
		ConsoleManager.getBoolFromArgs (args, ref joystickStatus);

		foreach (Image _obj in _joystick.GetComponentsInChildren<Image>()) {
			_obj.enabled = joystickStatus;
		}
	}
}
