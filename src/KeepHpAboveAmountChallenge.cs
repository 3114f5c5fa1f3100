/*
 * Completes a challenge once the player's health has stayed at or above a percentage long enough.
 * Time adds up only on frames at or above the threshold. Below it the timer pauses, or restarts
 * from zero when the reset option is set.
 */
using UnityEngine;

[System.Serializable]
public class KeepHpAboveAmountChallenge : SingleChallenge
{
    [SerializeField] private float hpPercentageToKeep;
    [SerializeField] private float timeNeededToComplete;
    [SerializeField] private bool resetProgressWhenHpBelowAmount;

    private float time;
    private HealthHandler playerHealthHandler;

    public override void ResetChallenge()
    {
        base.ResetChallenge();
        time = 0;
    }

    protected override void AwakeChallenge()
    {
        base.AwakeChallenge();
        playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
    }

    public override void UpdateChallenge()
    {
        base.UpdateChallenge();
        if (!started || completed)
            return;
        // Progress uses time from before this frame's increment, so completion happens one frame
        // after the target time is reached.
        progress = Mathf.Clamp(time / timeNeededToComplete, 0f, 1f);
        // The health value is multiplied by 100 for the comparison, so hpPercentageToKeep is in
        // percent. For example, 50 means the check fails at 0.4 health.
        if (playerHealthHandler.getHealthPercentage() * 100 < hpPercentageToKeep)
        {
            if (resetProgressWhenHpBelowAmount)
                time = 0;
            return;
        }

        time += Time.deltaTime;
        if (progress >= 1f)
            completeChallenge();
    }

    protected override string getChallengeTranslatedText()
    {
        return string.Format(Localizer.Instance.getLocalizedText("STAR_CONDITION_PIONEER_LIFE_MAINTAIN"),
            hpPercentageToKeep);
    }
}
