/*
 * Drives one on-screen challenge indicator. Callers set its fill progress and label, then end it
 * with CompleteChallenge or FailChallenge, which show the matching result objects and hide the
 * progress ring and icon. Two seconds later prepareForNextUse restores the ring and icon, hides
 * both result groups, resets progress to zero and raises DisplayReadyForNextUse so the caller can
 * reuse the display.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDisplay : MonoBehaviour
{
    [SerializeField] private Image challengeProgressImage;
    [SerializeField] private Image circleIcon;
    [SerializeField] private Text challengeText;
    [SerializeField] private GameObject[] completeGameObjects;
    [SerializeField] private GameObject[] failGameObjects;

    /// <summary>
    /// Raised at the end of prepareForNextUse, two seconds after a completion or a failure.
    /// </summary>
    public event SimpleCallback DisplayReadyForNextUse;

    public void SetProgress(float progress)
    {
        // Progress feeds Image.fillAmount, which Unity clamps to the 0 to 1 range.
        challengeProgressImage.fillAmount = progress;
    }

    public void SetTextWithAnimation(string text, float delay)
    {
        challengeText.text = text;
        // Starting from zero scale makes the text pop from nothing to full size over 0.5 s once
        // the delay has passed.
        challengeText.transform.localScale = Vector3.zero;
        challengeText.transform.DOScale(1, 0.5f)
            .SetEase(Ease.OutExpo)
            .SetDelay(delay);
    }

    public void SetText(string text)
    {
        challengeText.text = text;
    }

    public void CompleteChallenge()
    {
        foreach (var completeGameObject in completeGameObjects)
        {
            completeGameObject.SetActive(true);
            challengeProgressImage.gameObject.SetActive(false);
            circleIcon.gameObject.SetActive(false);
        }

        // Both endings share the same 2 s delay before the default look returns.
        Invoke(nameof(prepareForNextUse), 2f);
    }

    public void FailChallenge()
    {
        foreach (var failGameObject in failGameObjects)
        {
            failGameObject.SetActive(true);
            challengeProgressImage.gameObject.SetActive(false);
            circleIcon.gameObject.SetActive(false);
        }

        Invoke(nameof(prepareForNextUse), 2f);
    }

    /// <summary>
    /// Both result groups are hidden whichever one was shown, so this reset is correct after either
    /// ending.
    /// </summary>
    private void prepareForNextUse()
    {
        challengeProgressImage.gameObject.SetActive(true);
        circleIcon.gameObject.SetActive(true);
        foreach (var completeGameObject in completeGameObjects)
        {
            completeGameObject.SetActive(false);
        }

        foreach (var failGameObject in failGameObjects)
        {
            failGameObject.SetActive(false);
        }

        SetProgress(0f);
        DisplayReadyForNextUse?.Invoke();
    }
}
