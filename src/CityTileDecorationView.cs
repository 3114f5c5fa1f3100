/*
 * Shows one decoration sprite at its native size, mirrored horizontally by a negative x scale when
 * flip is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityTileDecorationView : MonoBehaviour
{
    [SerializeField]
    Image image;

    public void SetSprite(Sprite sprite, bool flip)
    {
        image.sprite = sprite;
        image.SetNativeSize();
        image.rectTransform.localScale = new Vector3(flip ? -1 : 1, 1, 1);
    }
}
