/*
 * Runs a timed survival objective: activation stamps the start time, and elapsed unpaused time
 * drives the progress value, the tracker state and the top counter, which is rewritten on every
 * update. EvacuateEndCallback deactivates the objective, notifies the mission controller and plays
 * an evacuation sequence that finishes through the standard end callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Survive the given time.
/// </summary>
public class SurviveGivenTime : Objective
{

    // fields
    public Airstrike Airstike;

    [SerializeField]
    private SurviveGivenTimeSpecificData surviveGivenTimeSpecificData;        // SO wit specific data container
    [SerializeField]
    private AudioSource helicopterAudioSource;

    /// <summary>
    /// Set from Time.time when the objective is activated and 0 until then, so counter values
    /// computed earlier are measured from game start.
    /// </summary>
    private float startTimeStamp;                                               // start timestamp

    /// <summary>
    /// Does the objective wish the objective descritpion to use TypeWriter effect?
    /// </summary>
    /// <value><c>true</c> if should use type writer; otherwise, <c>false</c>.</value>
    public override bool ShouldUseTypeWriter
    {
        get
        {
            return false;
        }
    }




    // methods

    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        updateTopCounter();

        this.ObjectiveActivatedEvent += () => { StartCoroutine(scaleTopDescriptionOnObjectiveActive()); };
    }

    protected override void objectiveStart()
    {
        base.objectiveStart();

        // Subscribed here rather than stamped now, so the countdown starts at activation, not at
        // objective start.
        this.ObjectiveActivatedEvent += () => { this.startTimeStamp = Time.time; };
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }

    public void EvacuateEndCallback()
    {
        IsObjectiveActive = false;

        MissionController.Instance.NoticeStatusChanges();
        MissionController.Instance.NoticeEvacuationStarted();

        StartCoroutine(evacuateCoroutine());
    }

    protected override float updateObjectiveProgress()
    {
        // Fraction of unpaused time survived: with SurviveTime 60, start 10, Time.time 40 and 5 s
        // paused, (40 - 5 - 10) / 60 ≈ 0.42; the clamp keeps it between 0 and 1.
        return Mathf.Clamp((Time.time - GetPausedTime() - startTimeStamp) / surviveGivenTimeSpecificData.SurviveTime, 0, 1);
    }

    /// <summary>
    /// Elapsed unpaused seconds are clamped to 0..SurviveTime-1, truncated and offset by one, so
    /// the state runs from 1 to SurviveTime; 25 s elapsed of 60 gives 26.
    /// </summary>
    protected override int getTrackerState()
    {
        // survive is displayed as second countdown till 0
        return (int)Mathf.Clamp(Time.time - GetPausedTime() - startTimeStamp, 0, surviveGivenTimeSpecificData.SurviveTime - 1) + 1;
    }

    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
        // Adds SurviveTime+1 entries counting down, so a SurviveTime of 60 yields 61 strings from
        // 60 to 0.
        for (int i = (int)surviveGivenTimeSpecificData.SurviveTime; i >= 0; i--)
        {
            collectionToUpdate.Add(string.Format(Localizer.Instance.getLocalizedText("SURVIVE_X_SECONDS"), i));
        }
    }

    protected override void updateTopCounter()
    {
        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }

    protected override void onPlayerDisabled()
    {
        scaleTopDescriptionOnObjectiveCompletedOrFail();
    }

    protected override void onPlayerEnabled()
    {
        updateTopCounter();
        StartCoroutine(scaleTopDescriptionOnObjectiveActive());
    }

    private IEnumerator evacuateCoroutine()
    {
        scaleTopDescriptionOnObjectiveCompletedOrFail();

        // The airstrike is configured with a 100 radius, 1000 damage explosion and no airplane
        // animation before its GameObject is activated.
        Airstrike airstrike = this.Airstike.GetComponent<Airstrike>();
        airstrike.SuppressHealthPointsInHealthHandler();
        airstrike.SuppressAirplaneAnimation();
        airstrike.SetSingleExplosionRadius(100);
        airstrike.SetSingleExplosionDamage(1000);
        airstrike.ActivateScaleIn();

        this.Airstike.gameObject.SetActive(true);
        this.playerController.disablePlayer(false);
        this.playerHealthHandler.SetGodMode(true, "Mission.SurviveGivenTime", -1f);

        if (helicopterAudioSource != null)
        {
            helicopterAudioSource.Play();
            StartCoroutine(CaptureAreaEvacuate.HelicopterAudioFade(true, 2.75f, helicopterAudioSource));
        }

        // Timeline: 0.75 s to the evacuation animation, 1.25 s more to the pitch drop, 3.75 s more
        // to ending the objective, then 1.5 s before the audio fades out, 7.25 s in all.
        yield return new WaitForSeconds(0.75f);

        LevelController.Instance.player.AddComponent<HelicopterEvacuationAnimationHandler>();

        yield return new WaitForSeconds(1.25f);

        StartCoroutine(CaptureAreaEvacuate.HelicopterPitchFade(1.0f, 0.85f, 2.0f, helicopterAudioSource));

        yield return new WaitForSeconds(3.75f);

        this.StandardEndObjectiveCallback();
        StartCoroutine(CaptureAreaEvacuate.HelicopterPitchFade(0.85f, 1.0f, 2.0f, helicopterAudioSource));

        yield return new WaitForSeconds(1.5f);

        if (helicopterAudioSource != null)
        {
            StartCoroutine(CaptureAreaEvacuate.HelicopterAudioFade(false, 4.5f, helicopterAudioSource));
        }
    }

    private string getCounterString()
    {
        // Remaining whole seconds: start 10, SurviveTime 60, Time.time 40 and 5 s paused give 35,
        // shown as "35s".
        return (int)(this.startTimeStamp + surviveGivenTimeSpecificData.SurviveTime - Time.time + GetPausedTime()) + "s";
    }
}
