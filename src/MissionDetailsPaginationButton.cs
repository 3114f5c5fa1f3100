/*
 * A pagination button that reports clicks through onPaginationSelected and can show itself as the
 * selected page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionDetailsPaginationButton : MonoBehaviour
{
    [UnityEngine.HideInInspector]
    public Action onPaginationSelected;

    [SerializeField]
    Button button;
    [SerializeField]
    Sprite selectedSprite;

    /// <summary>
    /// When selected, the Button component is disabled and the image shows selectedSprite;
    /// deselecting clears the override so the normal sprite returns.
    /// </summary>
    public void SetSelected(bool value)
    {
        button.enabled = !value;
        button.image.overrideSprite = value ? selectedSprite : null;
    }

    public void OnSelected() => onPaginationSelected?.Invoke();
}
