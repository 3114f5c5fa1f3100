/*
 * Switches a mode block between its selected and unselected look. Selecting disables its own
 * select button and shows the go button unless it is a tutorial block. Unselecting restores the
 * button, hides go and gives both titles one shared grey.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeBlock : MonoBehaviour
{
    public Image bg;
    public Sprite unselected;
    public Sprite selected;
    public Button selectBtn;
    public Button goBtn;
    public Text title;
    public Text titleEn;

    public Color selectedColor = Color.white;
    public Color selectedEnColor = Color.white;
    public Color unselectedColor = Color.gray;

    public bool isTutorialBlock;

    public void OnSelect()
    {
        selectBtn.interactable = false;
        goBtn.gameObject.SetActive(!isTutorialBlock);
        title.color = selectedColor;
        titleEn.color = selectedEnColor;
        bg.sprite = selected;
    }

    public void OnUnselect()
    {
        selectBtn.interactable = true;
        goBtn.gameObject.SetActive(false);
        title.color = unselectedColor;
        titleEn.color = unselectedColor;
        bg.sprite = unselected;
    }
}
