/*
 * Holds the shared state of one challenge. Initialize runs AwakeChallenge only when a
 * LiveEventModeController instance exists and then caches the translated text, and StartChallenge
 * marks the challenge running. Subclasses call completeChallenge or failChallenge to raise events
 * whose built-in handlers set completed.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class SingleChallenge {
    public int ChallengePoints;
    protected float progress;
    protected bool started, completed;
    protected ChallengeRushLiveEvent challengeRushLiveEvent;

    private string challengeTranslatedText;

    protected abstract string getChallengeTranslatedText();

    public event SimpleCallback ChallengeCompleted, ChallengeFailed;

    public string ChallengeTranslatedText {
        // Filled lazily on first read when Initialize has not set it.
        get { return challengeTranslatedText ?? (challengeTranslatedText = getChallengeTranslatedText()); }
        private set => challengeTranslatedText = value;
    }


    public void Initialize() {
        if (LiveEventModeController.Instance == null) {
            return;
        }

        AwakeChallenge();
        // Recomputed after AwakeChallenge, so the cached text reflects any state it set.
        ChallengeTranslatedText = getChallengeTranslatedText();
    }

    public void StartChallenge() {
        started = true;
    }

    public virtual void UpdateChallenge() { }

    public virtual void ResetChallenge() {
        started = false;
        completed = false;
        progress = 0f;

        // Plain assignment drops every other ChallengeCompleted subscriber, leaving only the
        // handler that sets completed; ChallengeFailed subscribers are kept.
        ChallengeCompleted = () => completed = true;
    }

    public float Progress {
        get => progress;
    }

    public void PassChallengeRushLiveEvent(ChallengeRushLiveEvent liveEvent) {
        challengeRushLiveEvent = liveEvent;
    }

    protected virtual void AwakeChallenge() {
        started = false;
        completed = false;

        ChallengeCompleted += () => completed = true;
        ChallengeFailed += () => completed = true;
    }

    protected void completeChallenge() {
        ChallengeCompleted?.Invoke();
    }

    protected void failChallenge() {
        ChallengeFailed?.Invoke();
    }
}
