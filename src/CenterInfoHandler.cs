using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banner in the middle of the screen: a background image and a text inside a canvas group,
/// which CenterInfo fades and scales.
/// </summary>
public class CenterInfoHandler : MonoBehaviour
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Text text;
    [SerializeField] private CanvasGroup parentCanvasGroup;

    public void ChangeText(string newText)
    {
        text.text = newText;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public Image GetBackgroundImage()
    {
        return backgroundImage;
    }

    public Transform GetTextTransform()
    {
        return text.transform;
    }

    public CanvasGroup GetParentCanvasGroup()
    {
        return parentCanvasGroup;
    }
}
