/*
 * Drives a live-event reward panel. Setters show and fill its text fields, SetRewardProgress sets
 * a target that Update eases the fill image toward each frame, and SetChestIndex swaps the chest
 * sprite with a punch-scale tween. FinalRewardAchieved switches the panel to its final state,
 * fills the bar and blocks any later progress updates.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI;

public class LiveEventRewardsIndicator : MonoBehaviour {
    public Text LeftSideValue, RightSideDescription, RightSideValue, LeftSideDescription, TopHeader;
    public Image RewardProgressImage, ChestImage;

    public Sprite[] ChestImages;
    private float targetProgress;

    /// <summary>
    /// Cleared only by FinalRewardAchieved; while false, SetRewardProgress ignores every call.
    /// </summary>
    private bool acceptIncomingProgress;

    void Awake() {
        acceptIncomingProgress = true;
    }

    public void SetRightSideValue(string valueText) {
        RightSideValue.gameObject.SetActive(true);
        RightSideValue.text = valueText;
    }

    public void SetLeftSideDescription(string description) {
        LeftSideDescription.gameObject.SetActive(true);
        LeftSideDescription.text = description;
    }

    public void SetLeftSideValue(string valueText) {
        LeftSideValue.gameObject.SetActive(true);
        LeftSideValue.text = valueText;
    }

    public void SetRightSideDescription(string description) {
        RightSideDescription.gameObject.SetActive(true);
        RightSideDescription.text = description;
    }

    public void SetRewardProgress(float progress, bool changeImmediately = false) {
        if (!acceptIncomingProgress) {
            return;
        }

        targetProgress = progress;
        if (changeImmediately) {
            RewardProgressImage.fillAmount = targetProgress;
        }
    }

    /// <summary>
    /// id must be a valid index into ChestImages, 0 to getChestsCount() − 1.
    /// </summary>
    public void SetChestIndex(int id) {
        ChestImage.sprite = ChestImages[id];
        punchScaleTransform(ChestImage.transform);
    }

    public int getChestsCount() {
        return ChestImages.Length;
    }

    void Update() {
        // The lerp factor is deltaTime·0.5 + 0.1; at 60 fps that is about 0.108, so each frame
        // closes roughly 11% of the remaining gap.
        RewardProgressImage.fillAmount = Mathf.Lerp(RewardProgressImage.fillAmount, targetProgress, Time.deltaTime * 0.5f + 0.1f);
    }

    /// <summary>
    /// Snaps to 0.75 scale, grows to 1.55 over 0.35 s, then settles to 1 over 0.30 s.
    /// </summary>
    static void punchScaleTransform(Transform rewardTransform) {
        rewardTransform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        var sequence = DOTween.Sequence();
        sequence.Append(rewardTransform.DOScale(1.55f, 0.35f).SetEase(Ease.InCubic));
        sequence.Append(rewardTransform.DOScale(1f, 0.30f).SetEase(Ease.OutCubic));
    }

    public void FinalRewardAchieved() {
        SetLeftSideValue(Localizer.Instance.getLocalizedText("YOUR_REWARD"));
        punchScaleTransform(LeftSideValue.transform);

        TopHeader.transform.DOScale(0f, 0.35f).OnComplete(() => {
            TopHeader.gameObject.SetActive(false);
        });

        RightSideDescription.gameObject.SetActive(false);
        LeftSideDescription.gameObject.SetActive(false);
        RightSideValue.gameObject.SetActive(false);

        // This must run before acceptIncomingProgress is cleared, or the call itself would be
        // ignored.
        SetRewardProgress(1f, true);
        acceptIncomingProgress = false;
    }
}
