/*
 * Shows a hint naming the player's current mission planet and plays a sound. It holds for two
 * seconds, then fades out over half a second and hides itself. A repeat call while it is visible
 * nudges it with a downward punch.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NextPlanetToPlayHint : MonoBehaviour
{
    public Text HintText;
    public CanvasGroup CanvasGroup;

    public void Show()
    {
        GalaxyCampaign campaign = GameData.Instance.getCampaign();

        // Completes tweens targeted at this transform before new ones start, including an earlier
        // fade, since the fade is targeted here too.
        transform.DOComplete();
        if (gameObject.activeSelf)
            transform.DOPunchPosition(Vector3.down, 0.5f, 10).SetEase(Ease.OutExpo).SetDelay(0.1f);

        HintText.text = string.Format(Localizer.text("YOUR_CURRENT_MISSION_IS_ON_PLANET"), campaign.GetPlayerCurrentMissionNumber());        

        gameObject.SetActive(true);
        CanvasGroup.alpha = 1;

        DOTween.To(updateAlpha, 1, 0, 0.5f).SetEase(Ease.InOutSine)
            .SetDelay(2)
            .SetTarget(transform)
            .OnComplete(animFinished);
        AudioManager.Instance.playSound(SoundIds.SOUND_NOT_ENOUGH_CURRENCY);
    }

    protected void OnDisable()
    {
        // Kills the tweens targeted at this transform, which includes any pending fade, when the
        // hint is turned off.
        transform.DOKill();
        gameObject.SetActive(false);
    }

    void updateAlpha(float value)
    {
        CanvasGroup.alpha = value;
    }

    void animFinished()
    {
        gameObject.SetActive(false);
    }
}
