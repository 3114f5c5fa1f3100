/*
 * Slides a text box in from the left and back out. Start parks it one box-width to the left and
 * hides it and the confirm button. displayTextDelayed waits 500 ms of real time, sets the
 * localized text, activates the box and tweens it to x 0 in 0.3 s. dismissText slides it back off
 * in the same time.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TextBoxHandler : MonoBehaviour
{
    public GameObject textBoxObj;
    public Button confirmButton;
    public Text textBoxText;

    private RectTransform rectTransform;

    private void Start()
    {
        rectTransform = textBoxObj.GetComponent<RectTransform>();
        Vector2 newPosition = rectTransform.anchoredPosition;
        newPosition.x = -rectTransform.rect.width;
        rectTransform.anchoredPosition = newPosition;
        textBoxObj.SetActive(false);
        confirmButton.gameObject.SetActive(false);
    }

    private IEnumerator displayTextDelayed(string text)
    {
        yield return CoroutineUtils.Realtime.WaitFor500Ms;
        textBoxText.text = Localizer.Instance.getLocalizedText(text);
        textBoxObj.SetActive(true);
        rectTransform.DOAnchorPosX(0, 0.3f).SetEase(Ease.OutSine);
    }

    public void dismissText()
    {
        rectTransform.DOAnchorPosX(-rectTransform.rect.width, 0.3f).SetEase(Ease.InSine);
    }
}
