/*
 * Keeps a bar element placed over its owner on screen. Start caches the rects and the parent
 * canvas, and assignOwner sets the owner that LateUpdate tracks each frame. The owner's position
 * is projected through the main camera to viewport space, recentred, mapped through the UI camera
 * to pixels, divided by the canvas scale and lifted by offsetY.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBarElement : MonoBehaviour
{
	public GameObject healthBase;

	public Image healthFill;

	public GameObject reloadBase;

	public Image reloadFill;

	public GameObject timerBase;

	public Image timerFill;

	public RectTransform textBase;

	public Text text;

	public float offsetY = 75f;

	private GameObject _owner;

	private RectTransform _textRect;

	private RectTransform _rect;

	private Canvas _parentCanvas;

	private void Start()
	{
		_textRect = text.GetComponent<RectTransform>();
		_rect = GetComponent<RectTransform>();
		_parentCanvas = Utils.findParentCanvas(base.gameObject);
		textBase.gameObject.SetActive(value: false);
	}

	protected virtual void LateUpdate()
	{
		// With no owner or an inactive owner, the element deactivates itself, which also stops its
		// LateUpdate until it is reactivated.
		if (_owner == null || !_owner.activeSelf)
		{
			base.gameObject.SetActive(value: false);
			return;
		}
		if (textBase.gameObject.activeSelf)
		{
			// The label background widens to the text width plus 10 units of padding.
			textBase.sizeDelta = new Vector2(_textRect.rect.width + 10f, textBase.rect.height);
		}
		Vector3 screenPosition = CameraMain.main.WorldToViewportPoint(_owner.transform.position);
		// Subtracting 0.5 recentres viewport coordinates so that the screen middle maps to zero;
		// for example, a viewport x of 0.75 becomes 0.25, a quarter of the width right of centre.
		screenPosition.x -= 0.5f;
		screenPosition.y -= 0.5f;
		Vector3 vector = LevelController.Instance.uiCamera.ViewportToScreenPoint(screenPosition);
		vector /= _parentCanvas.scaleFactor;
		vector.y += offsetY;
		_rect.anchoredPosition = vector;
	}

	public void assignOwner(GameObject obj)
	{
		_owner = obj;
	}
}
