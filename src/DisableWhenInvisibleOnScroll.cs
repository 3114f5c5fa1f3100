using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides scroll elements that are out of view horizontally, and lays out the children of this
/// transform as tiles.
/// </summary>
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
			// Keeps an element active until it is 50 units plus half its width outside the
			// viewport. Example: width 200 gives padding 150.
			value.Padding = 50f + width / 2f;
			// Add throws if the same element appears twice in ElementsToDisable.
			elements.Add(ElementsToDisable[i], value);
		}
		viewportWidth = Viewport.rect.width;
	}

	protected virtual void LateUpdate()
	{
		float x = ScrollContent.localPosition.x;
		foreach (KeyValuePair<RectTransform, CachedElement> element in elements)
		{
			float x2 = element.Value.RectTransform.anchoredPosition.x;
			bool flag = true;
			if (x + x2 < (0f - element.Value.Padding))
			{
				flag = false;
			}
			else if (x + x2 > viewportWidth + element.Value.Padding)
			{
				flag = false;
			}
			// Elements moved under another parent are always hidden.
			if (element.Key.transform.parent != ElementsParent)
			{
				flag = false;
			}
			if (element.Key.gameObject.activeSelf != flag)
			{
				element.Key.gameObject.SetActive(flag);
			}
		}
	}

	private void Update()
	{
		// Re-lays the tiles only when this transform changed, then clears the flag so it runs once
		// per change.
		if (base.transform.hasChanged)
		{
			refreshTiles();
			base.transform.hasChanged = false;
		}
	}

	private void refreshTiles()
	{
		refreshElements();
		// Places tiles left to right with 20-unit gaps and margins. Example: widths 100 and 60
		// give centres 70 and 170 and a content width of 220.
		float num = 20f;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			RectTransform component = base.transform.GetChild(i).GetComponent<RectTransform>();
			float num2 = component.rect.width / 2f;
			Vector2 anchoredPosition = component.anchoredPosition;
			num += num2;
			anchoredPosition.x = num;
			component.anchoredPosition = anchoredPosition;
			num += num2 + 20f;
		}
		Vector2 sizeDelta = ScrollContent.sizeDelta;
		sizeDelta.x = num;
		ScrollContent.sizeDelta = sizeDelta;
	}
}
