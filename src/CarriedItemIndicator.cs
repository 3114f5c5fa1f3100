/*
 * Shows or hides a single carried-item UI image. Every method tolerates a missing image reference,
 * and _isShown records whether the image was last shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarriedItemIndicator : MonoBehaviour
{
    public Image CarriedItemImageRef;

    private bool _isShown = false;
    
    public void SetCarriedItemImageSprite(Sprite imageSprite)
    {
        if (CarriedItemImageRef != null)
        {
            CarriedItemImageRef.sprite = imageSprite;
        }
    }

    public void Show(float imageScale = 1f)
    {
        // Without a sprite, Show does nothing and leaves _isShown unchanged.
        if (CarriedItemImageRef != null && CarriedItemImageRef.sprite != null)
        {
            CarriedItemImageRef.enabled = true;
            // A zero or negative scale falls back to 1, so the image never collapses or mirrors.
            if (imageScale <= 0f)
            {
                imageScale = 1f;
            }
            CarriedItemImageRef.gameObject.GetComponent<RectTransform>().localScale = new Vector3(imageScale, imageScale, imageScale);
            _isShown = true;
        }
    }
    
    public void Hide()
    {
        if (CarriedItemImageRef != null)
        {
            CarriedItemImageRef.enabled = false;
            _isShown = false;
        }
    }

    public bool GetIsShown()
    {
        return _isShown;
    }
    
    /// <summary>
    /// Unlike Hide, Clear resets _isShown even when no image is assigned.
    /// </summary>
    public void Clear()
    {
        if (CarriedItemImageRef != null)
        {
            CarriedItemImageRef.sprite = null;
            CarriedItemImageRef.enabled = false;
        }

        _isShown = false;
    }
}
