/*
 * Awake builds one container per challenge, pairs it with the spawner at the same index, and wires
 * the challenge's completed and failed events to endChallenge. ObjectiveActivatedEvent then starts
 * the first challenge. After that, control runs in a chain: endChallenge shuts the current
 * container down and calls startNextChallenge, which advances currentChallengeIndex and either
 * activates the next container or, past the last one, calls finishEvent. objectiveUpdate feeds the
 * timer, updates the active challenge, ends the event at timeToPlay and moves the reward set as
 * score grows. score and currentChallengeIndex are the shared state read by the score, progress
 * and reward getters.
 */
using System;
using System.Collections.Generic;
using Scripts.Managers.Challenges;
using UnityEngine;

/// <summary>
/// Challenge Rush mode: challenges run one after another, each with its own enemy spawner;
/// completing one adds its ChallengePoints to the score, failing one adds nothing, and either
/// starts the next. The event ends when every challenge is done or the time to play runs out.
/// </summary>
public class ChallengeRushLiveEvent : LiveEventMode
{
    /// <summary>
    /// NonSerialized keeps Unity's own serializer off this list, while OdinSerialize has Odin save
    /// it. Its order is the play order, because the containers are built from it by index.
    /// </summary>
    [NonSerialized] [Sirenix.Serialization.OdinSerialize]
    private List<SingleChallenge> challenges = new List<SingleChallenge>();

    /// <summary>
    /// One spawner per challenge, in the same order; a missing entry means no extra enemies.
    /// </summary>
    [SerializeField] private ChallengeEnemySpawner[] challengeEnemySpawners;
    /// <summary>
    /// The event finishes once getActualTime reaches this value. The timer it reads is fed
    /// Time.deltaTime only on frames where the objective is active and not completed.
    /// </summary>
    [SerializeField] private int timeToPlay = 180;
    [SerializeField] private GameObject goalGameObject;

    /// <summary>
    /// Index i holds challenges[i], so currentChallengeIndex addresses both this list and the
    /// challenge list.
    /// </summary>
    private List<ChallengeContainer> challengeContainers;
    /// <summary>
    /// Starts at -1 so the first startNextChallenge call moves it to 0. It ends equal to Count once
    /// the last challenge is done.
    /// </summary>
    private int currentChallengeIndex;
    private int score;

    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        score = 0;
        currentChallengeIndex = -1;
        challengeContainers = new List<ChallengeContainer>();

        for (int i = 0; i < challenges.Count; i++)
        {
            // A null or short spawner array gives null here, and every later spawner use checks
            // for that.
            var container = new ChallengeContainer
            {
                Active = false,
                Challenge = challenges[i],
                ChallengeEnemySpawner = challengeEnemySpawners != null && i < challengeEnemySpawners.Length ? challengeEnemySpawners[i] : null,
                ChallengeDisplayIndex = i
            };
            challengeContainers.Add(container);

            // Each lambda below captures its own container, so an event from any challenge ends
            // only that challenge.
            container.Challenge.PassChallengeRushLiveEvent(this);
            container.Challenge.Initialize();
            // The score is added and pushed to ModeInfo before endChallenge starts the next
            // challenge. For example, points 5 and then 3 show 5 and then 8.
            container.Challenge.ChallengeCompleted += () =>
            {
                score += container.Challenge.ChallengePoints;
                ModeInfo.inst.SetKill(score);
                endChallenge(container);
            };
            // A failure adds no points but still advances. endChallenge ignores an inactive
            // container, so a late or repeated event cannot start an extra challenge.
            container.Challenge.ChallengeFailed += () => endChallenge(container);
        }

        ObjectiveActivatedEvent += startNextChallenge;

        if (tournament.isSpecialTournament)
        {
            addGoalGameObject(goalGameObject, TournamentGameMode.CHALLENGE_RUSH);
        }
    }

    private void endChallenge(ChallengeContainer container)
    {
        // Without this guard, a second signal from the same challenge would skip the next one,
        // because currentChallengeIndex would be advanced twice.
        if (!container.Active)
            return;

        container.Active = false;
        if (container.ChallengeEnemySpawner)
        {
            container.ChallengeEnemySpawner.SetSpawnerActive(false);
        }
        // This sound plays for both completion and failure.
        AudioManager.Instance.playSound(SoundIds.SOUND_OBJECTIVE_COMPLETED);
        startNextChallenge();
    }

    private void startNextChallenge()
    {
        currentChallengeIndex++;
        // With 3 challenges, the fourth call makes the index 3 and ends the event. With no
        // challenges at all, activation ends it at once.
        if (currentChallengeIndex >= challengeContainers.Count)
        {
            finishEvent();
            return;
        }

        ChallengeContainer container = challengeContainers[currentChallengeIndex];
        container.Active = true;
        // ResetChallenge is not called: it would drop the completion handler added above.
        container.Challenge.StartChallenge();
        if (container.ChallengeEnemySpawner)
        {
            container.ChallengeEnemySpawner.SetSpawnerActive(true);
        }
        LiveEventModeController.Instance.ShowCenterText(container.Challenge.ChallengeTranslatedText);
    }

    private void finishEvent()
    {
        // finishEvent is reached both from the last challenge and from the timer, so a later
        // trigger stops here once the objective counts as completed.
        if (IsObjectiveCompleted)
            return;

        // Every spawner is switched off, not only the current one, because the timer can end the
        // event in the middle of a challenge.
        foreach (ChallengeContainer container in challengeContainers)
        {
            container.Active = false;
            if (container.ChallengeEnemySpawner)
            {
                container.ChallengeEnemySpawner.SetSpawnerActive(false);
            }
        }
        LiveEventEndObjectiveCallback();
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        if (!IsObjectiveActive || IsObjectiveCompleted)
            return;

        increaseTimer(Time.deltaTime);
        ModeInfo.inst.SetTime(Mathf.Max(0f, timeToPlay - getActualTime()));

        // At most one container is active. If UpdateChallenge completes it, the next challenge
        // starts inside this loop, and being later in the list it is also updated this frame.
        foreach (ChallengeContainer container in challengeContainers)
        {
            if (container.Active)
            {
                container.Challenge.UpdateChallenge();
            }
        }

        // The time check comes after the updates, so a challenge completed on the last frame still
        // scores.
        if (getActualTime() >= timeToPlay)
        {
            finishEvent();
            return;
        }

        // Reward sets move on as the score passes each threshold sum.
        if (!tournament.isSpecialTournament && isThereNextRewardsSet() && score >= getCurrentThresholdSum())
        {
            // This moves at most one set per frame. If several thresholds are passed at once, the
            // following frames move the rest while the condition still holds.
            changeRewardSet();
        }
    }

    public override int GetScore()
    {
        return score;
    }

    public override int GetTimeToPlay()
    {
        return timeToPlay;
    }

    public override string GetNextRewardConditionDescription()
    {
        return Localizer.Instance.getLocalizedText("INDICATOR_OVER") + " " + getCurrentThresholdSum();
    }

    public override string GetStartDescription()
    {
        // The localized text holds line breaks as a backslash followed by n, and these become real
        // newlines here.
        return Localizer.Instance.getLocalizedText("CHALLENGE_RUSH_START_DESCRIPTION").Replace("\\n", "\n");
    }

    public override string GetSpecialEventStartDescription()
    {
        return Localizer.Instance.getLocalizedText("LIVE_EVENT_CHALLENGE_RUSH_GOAL") + " " + LiveEventModeController.GetProgressRepresentation(TournamentGameMode.CHALLENGE_RUSH, GameData.Instance.GetCurrentStageGoal());
    }

    protected override void updateRewardsIndicator()
    {
    }

    protected override float getRewardProgress()
    {
        int previousRewardThreshold = getPreviousThresholdSum();
        int thresholdWindow = getCurrentThresholdSum() - previousRewardThreshold;
        // This is the fraction of the way from the previous threshold sum to the current one.
        // Previous 100, current 300 and score 150 give 50/200 = 0.25. An empty or inverted window
        // counts as full.
        return thresholdWindow > 0 ? Mathf.Clamp01((float)(score - previousRewardThreshold) / thresholdWindow) : 1f;
    }

    protected override float updateObjectiveProgress()
    {
        // A starting index of -1 counts as 0. With 4 challenges, index 2 (the third challenge
        // running) gives 0.5, and after the end the index equals Count, which gives 1.
        return challengeContainers.Count > 0 ? Mathf.Clamp01((float)Mathf.Max(currentChallengeIndex, 0) / challengeContainers.Count) : 0f;
    }

    protected override void updateRewardIndicatorDescription()
    {
    }

    protected override int getRewardIndex()
    {
        // Keeps the set index inside the custom rewards; for example, index 5 with 3 rewards gives
        // 2.
        return Mathf.Clamp(getRewardSetIndex(), 0, getCustomRewardsLength() - 1);
    }
}
