/*
 * Swaps a weapon button between selected and unselected looks: sprite, icon size, label font size
 * and a cover overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponBtn : MonoBehaviour
{
    public CharacterType type;
    public Image btnImage;
    public Sprite selected, unselected;
    public Image btnIcon;
    public Text uiName, lv;
    public Image cover;

    Vector2 iconSize;

    void Start()
    {
        // Caches the laid-out icon size, which OnUnselected restores after OnSelected resized the
        // icon to its sprite's native size.
        iconSize = btnIcon.rectTransform.sizeDelta;
    }


    public void OnSelected()
    {
        btnImage.sprite = selected;
        btnIcon.SetNativeSize();
        uiName.fontSize = 38;
        cover.gameObject.SetActive(false);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnUnselected()
    {
        btnImage.sprite = unselected;
        btnIcon.rectTransform.sizeDelta = iconSize;
        uiName.fontSize = 30;
        cover.gameObject.SetActive(true);
    }
}
