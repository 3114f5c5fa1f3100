/*
 * Keeps a horizontal scroll list light by deactivating listed elements whose x position falls
 * outside the viewport plus a margin. Whenever this object's transform changes, it lays its
 * children out left to right with 20-unit gaps, sizes the scroll content to fit, and rebuilds the
 * cached element data. LateUpdate then checks visibility every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableWhenInvisibleOnScroll : MonoBehaviour
{
	private struct CachedElement
	{
		public RectTransform RectTransform;

		public float Padding;
	}

	public RectTransform Viewport;

	public RectTransform ScrollContent;

	public List<RectTransform> ElementsToDisable;

	public Transform ElementsParent;

	private Dictionary<RectTransform, CachedElement> elements;

	private float viewportWidth;

	protected virtual void Start()
	{
		refreshElements();
	}

	private void refreshElements()
	{
		elements = new Dictionary<RectTransform, CachedElement>();
		for (int i = 0; i < ElementsToDisable.Count; i++)
		{
			CachedElement value = default(CachedElement);
			value.RectTransform = ElementsToDisable[i].GetComponent<RectTransform>();
			float width = value.RectTransform.rect.width;
			// The margin is 50 plus half the element width; for example, a 200-wide element stays
			// active until it is 150 beyond either edge.
			value.Padding = 50f + width / 2f;
			// A duplicate entry in ElementsToDisable makes Add throw.
			elements.Add(ElementsToDisable[i], value);
		}
		viewportWidth = Viewport.rect.width;
	}

	protected virtual void LateUpdate()
	{
		float contentX = ScrollContent.localPosition.x;
		foreach (KeyValuePair<RectTransform, CachedElement> element in elements)
		{
			float elementX = element.Value.RectTransform.anchoredPosition.x;
			bool isVisible = true;
			// An element counts as visible while the content offset plus its x lies between minus
			// its padding and the viewport width plus its padding.
			if (contentX + elementX < (0f - element.Value.Padding))
			{
				isVisible = false;
			}
			else if (contentX + elementX > viewportWidth + element.Value.Padding)
			{
				isVisible = false;
			}
			// An element that has been moved under another parent is always deactivated.
			if (element.Key.transform.parent != ElementsParent)
			{
				isVisible = false;
			}
			// SetActive is called only when the state actually changes.
			if (element.Key.gameObject.activeSelf != isVisible)
			{
				element.Key.gameObject.SetActive(isVisible);
			}
		}
	}

	private void Update()
	{
		if (base.transform.hasChanged)
		{
			refreshTiles();
			// Clearing the flag stops the layout from being redone every frame; it runs again only
			// after the next transform change.
			base.transform.hasChanged = false;
		}
	}

	private void refreshTiles()
	{
		refreshElements();
		// Layout starts with a 20-unit left margin and centres each tile on the cursor. For
		// example, widths 100 and 60 give centres at 70 and 170 and a content width of 220.
		float cursorX = 20f;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			RectTransform tile = base.transform.GetChild(i).GetComponent<RectTransform>();
			float halfWidth = tile.rect.width / 2f;
			Vector2 anchoredPosition = tile.anchoredPosition;
			cursorX += halfWidth;
			anchoredPosition.x = cursorX;
			tile.anchoredPosition = anchoredPosition;
			cursorX += halfWidth + 20f;
		}
		Vector2 sizeDelta = ScrollContent.sizeDelta;
		sizeDelta.x = cursorX;
		ScrollContent.sizeDelta = sizeDelta;
	}
}
