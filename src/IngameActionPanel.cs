/*
 * Sets up the in-game action panel. On start it applies the layout and then registers its own
 * GameObject as the root window on the GameData stack. updateLayout shows the joystick placer for
 * every controls type except stick plus attack button. CopyRectTransform copies position, size,
 * anchors and pivot from one RectTransform to another.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameActionPanel : MonoBehaviour
{
    public GameObject joystickPlacer;
    public GameObject actionButtons;

    void Start()
    {
        updateLayout();

        GameData.Instance.setRootWindowOnStack(gameObject);
    }

    void CopyRectTransform(GameObject dstObject, GameObject srcObject)
    {
        RectTransform dstRect = dstObject.GetComponent<RectTransform>();
        RectTransform srcRect = srcObject.GetComponent<RectTransform>();
        // Nothing is copied if either object has no RectTransform.
        if ((!dstRect) || (!srcRect))
            return;

        dstRect.anchoredPosition = srcRect.anchoredPosition;
        dstRect.sizeDelta = srcRect.sizeDelta;
        dstRect.anchorMin = srcRect.anchorMin;
        dstRect.anchorMax = srcRect.anchorMax;
        dstRect.pivot = srcRect.pivot;
    }

    public void updateLayout()
    {
        switch (GameData.Instance.getControlsType())
        {
            case ControlsType.CONTROLS_STICK_ATTACK_BUTTON:
                {
                    break;
                }
        }

        // A missing joystickPlacer reference skips the toggle. The control type is read again
        // here, so the result follows the current GameData setting.
        if (joystickPlacer)
            joystickPlacer.SetActive(GameData.Instance.getControlsType() != ControlsType.CONTROLS_STICK_ATTACK_BUTTON);
    }
}
