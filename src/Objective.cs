/*
 * Base component for a mission objective. While it is active and the player is alive, Update asks
 * the subclass for progress through updateObjectiveProgress and stores it in ObjectiveProgress.
 * That setter treats 1 or more as completion: it switches the tracker to its final text and
 * invokes the inspector callback. Activation, start, failure and completion each raise events that
 * subclasses, MissionController handlers and helper components subscribe to. While active, the
 * player's enable and disable events are routed to the onPlayerEnabled and onPlayerDisabled hooks,
 * until completion or failure. Awake fills the tracker text list before anything reads it,
 * subclasses plug in through objectiveAwake, objectiveStart and objectiveUpdate, and static
 * helpers animate the shared top counter in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public abstract class Objective : SerializedMonoBehaviour
{
    [SerializeField]
    protected ObjectiveGeneralData objectiveGeneralData;

    [SerializeField]
    [Tooltip("This event will be called when this class and all child classes are ready to complete objective")]
    protected UnityEvent objectiveCompletedCallback;

    [Tooltip("This objects will go active/inactive together with objective gameobject")]
    [SerializeField]
    private GameObject[] linkedStateObjects;

    protected GameObject playerGameObject;

    protected HealthHandler playerHealthHandler;

    protected PlayerController playerController;

    /// <summary>
    /// Filled by PassObjectiveGameObjectOnCreation; GetObjectiveGameObjects returns this same list
    /// rather than a copy.
    /// </summary>
    protected List<GameObject> objectiveGameObjects;

    /// <summary>
    /// Awake fills this with the localized name at index 0 and the localized completed text at the
    /// last index; TrackerState indexes into it.
    /// </summary>
    private List<string> trackerStates;

    private bool isObjectiveActive;
    private bool hasObjectiveStarted;
    private float objectiveProgress;
    private bool isObjectiveFailed;

    /// <summary>
    /// Awake starts this at -1 so that its own assignment of 0 is not seen as unchanged and does
    /// raise TrackerStatusChangedEvent with the objective name.
    /// </summary>
    private int trackerState;

    /// <summary>
    /// Seconds that Update spent while the player was dead; it only grows in Update and is read and
    /// cleared through GetPausedTime and ResetPausedTime.
    /// </summary>
    private float  pausedTime;

    /// <summary>
    /// Read into ObjectiveProgress every active frame; a return of 1 or more completes the
    /// objective, so for example 3 of 3 gives 1 and completes, while 2 of 3 is only stored.
    /// </summary>
    protected abstract float updateObjectiveProgress();

    protected abstract int getTrackerState();

    protected abstract void updateTrackerStates(List<string> collectionToUpdate);

    public event ObjectiveEvent ObjectiveCompletedEvent;
    public event ObjectiveEvent ObjectiveFailedEvent;
    public event ObjectiveEvent ObjectiveStartedEvent;
    public event ObjectiveEvent ObjectiveActivatedEvent;
    public event Action<string> TrackerStatusChangedEvent;

    public bool IsObjectiveActive
    {
        get => isObjectiveActive;
        // Setting true subscribes to playerController events and so relies on Awake or Update
        // having found the player; setting false only hides the linked objects and raises nothing.
        set
        {
            isObjectiveActive = value;
            updateLinkedObjectsState(isObjectiveActive);
            if (!isObjectiveActive)
                return;

            subscribePlayerEnabledDisabled();
            ObjectiveActivatedEvent?.Invoke();
        }
    }

    public bool HasObjectiveStarted
    {
        get => hasObjectiveStarted;
        // ObjectiveStartedEvent fires on every assignment of true, including a repeat, and never
        // on false.
        protected set
        {
            hasObjectiveStarted = value;
            if (hasObjectiveStarted)
                ObjectiveStartedEvent?.Invoke();
        }
    }

    public float ObjectiveProgress
    {
        get => objectiveProgress;
        // Once IsObjectiveCompleted is true a new value is stored but has no other effect, so the
        // completion steps below run only for the first value of 1 or more.
        protected set
        {
            objectiveProgress = value;
            if (IsObjectiveCompleted)
                return;

            if (objectiveProgress >= 1)
            {
                IsObjectiveCompleted = true;
                // This runs after IsObjectiveCompleted becomes true, and from then on the
                // TrackerState setter accepts only the last index, which is exactly the value
                // given here.
                TrackerState = trackerStates.Count - 1;
                finishObjective();

                unsubscribePlayerEnabledDisabled();
            }
        }
    }

    public virtual bool ShouldUseTypeWriter => true;
    public bool                     ShouldShowIndicator { get; protected set; }

    public bool IsObjectiveCompleted { get; private set; }

    public bool IsObjectiveFailed
    {
        get => isObjectiveFailed;
        // A failure stores progress 0, which is below 1, so it can never trigger the completion
        // branch of ObjectiveProgress.
        protected set
        {
            isObjectiveFailed = value;
            if (!isObjectiveFailed)
                return;

            unsubscribePlayerEnabledDisabled();
            ObjectiveProgress = 0;

            ObjectiveFailedEvent?.Invoke();
        }
    }

    public int TrackerState
    {
        // The setter ignores a repeated value and, after completion, any index but the last. An
        // out-of-range index is stored without raising the event: with two entries, 1 raises the
        // completed text, while 5 is kept and nothing fires.
        set
        {
            if (trackerState == value || (value != trackerStates.Count - 1 && IsObjectiveCompleted))
            {
                return;
            }

            trackerState = value;
            if (trackerState >= trackerStates.Count || trackerStates.Count < 0)
            {
                return;
            }

            TrackerStatusChangedEvent?.Invoke(trackerStates[trackerState]);
        }
    }

    public virtual string LocalizedObjectiveName =>
        Localizer.Instance.getLocalizedText(objectiveGeneralData.ObjectiveName);

    public Color ObjectiveColor { get; private set; }

    public int BaseObjectiveExp => objectiveGeneralData.BaseObjectiveExp;

    public string ObjectiveName => objectiveGeneralData.ObjectiveName;

    private void Awake()
    {
        objectiveGameObjects = new List<GameObject>();
        trackerStates = new List<string>();
        trackerState = -1;
        playerGameObject = LevelController.Instance.player;
        if (playerGameObject)
        {
            playerHealthHandler = playerGameObject.GetComponent<HealthHandler>();
            playerController = playerGameObject.GetComponent<PlayerController>();   
        }

        // The subclass hook runs before the two tracker strings are added. Its completion
        // subscriptions precede checkIfShouldSetGodMode, so subclass completion handlers run
        // first.
        objectiveAwake();
        trackerStates.Add(LocalizedObjectiveName);
        trackerStates.Add(Localizer.Instance.getLocalizedText(objectiveGeneralData.ObjectiveCompletedText));

        TrackerState = 0;
        ObjectiveCompletedEvent += checkIfShouldSetGodMode;

        if (objectiveGeneralData.TurnOffPlayerEnemySpawnerWhenActive)
        {
            // Only when the data asks for it, the player's EnemySpawner is switched off on
            // activation and back on when ObjectiveCompletedEvent fires.
            ObjectiveActivatedEvent += () => { setPlayerEnemySpawnerState(false); };
            ObjectiveCompletedEvent += () => { setPlayerEnemySpawnerState(true); };
        }
    }
    

    private void Start()
    {
        // Failures are reported to MissionController only in campaign missions; for other mission
        // types ObjectiveFailedEvent reaches only its other subscribers.
        ObjectiveFailedEvent += () =>
        {
            if (GameData.Instance.GetCurrentMission().MissionType == MissionType.Campaign)
            {
                MissionController.Instance.ObjectiveFailed();
            }
        };
        objectiveStart();
    }

    private void Update()
    {
        // Inactive or failed objectives do no per-frame work, so their progress freezes at its
        // last value.
        if (!isObjectiveActive || isObjectiveFailed)
            return;

        // If any player reference is missing, such as a player spawned after Awake, all three are
        // looked up again from LevelController each frame until found.
        if (playerGameObject == null || playerHealthHandler == null || playerController == null)
        {
            playerGameObject = LevelController.Instance.player;
            if (playerGameObject)
            {
                playerHealthHandler = playerGameObject.GetComponent<HealthHandler>();
                playerController = playerGameObject.GetComponent<PlayerController>();   
            }
        }
        if (playerHealthHandler == null)
            return;
        // While the player is dead, the frame adds to pausedTime and neither objectiveUpdate nor
        // the progress read runs.
        if (playerHealthHandler.isDead())
        {
            pausedTime += Time.deltaTime;
            
            return;
        }

        objectiveUpdate();

        // objectiveUpdate may have completed or deactivated the objective, in which case the
        // progress read for this frame is skipped.
        if (IsObjectiveCompleted || !isObjectiveActive)
            return;

        ObjectiveProgress = updateObjectiveProgress();
    }

    public virtual int GetRequiredPlacesCount() => 1;

    public virtual Vector3 GetIndicatorDestinationPosition()
    {
        return transform.position;
    }

    public virtual void SetColor(Color color)
    {
        ObjectiveColor = color;
    }

    public virtual float GetIndicatorRange() => 0;

    protected virtual void finishObjective()
    {
        // Only the inspector UnityEvent is invoked here; ObjectiveCompletedEvent is raised
        // separately, through callObjectiveCompletedEvent.
        objectiveCompletedCallback.Invoke();
    }

    protected virtual void onPlayerDisabled()
    {
    }

    protected virtual void onPlayerEnabled()
    {
    }

    /// <summary>
    ///     This method can be used for bespoke initialization if required.
    ///     It is called in the inherited class Awake()
    /// </summary>
    protected virtual void objectiveAwake()
    {
    }

    /// <summary>
    ///     This method can be used for bespoke initialization if required.
    ///     It is called in the inherited class Start().
    ///     Mind that behind the scenes the tracker description and counter
    ///     are being set to the start state. If there's something like showing initial progress needed, it should be set in
    ///     here.
    /// </summary>
    protected virtual void objectiveStart()
    {
    }

    /// <summary>
    ///     This method can be used for bespoke initialization if required.
    ///     It is called in the inherited class Update() when it makes sense.
    /// </summary>
    protected virtual void objectiveUpdate()
    {
    }

    /// <summary>
    ///     Updates the text displayed under objective name in tracker/top left corner.
    /// </summary>
    protected virtual void updateTopCounter()
    {
    }


    public void StandardEndObjectiveCallback()
    {
        // Completion subscribers run while IsObjectiveActive is still true; deactivation and the
        // campaign report to MissionController follow.
        callObjectiveCompletedEvent();
        IsObjectiveActive = false;
        if (GameData.Instance.GetCurrentMission().MissionType == MissionType.Campaign)
        {
            // The data asset's suppress flags are inverted, so a false
            // SuppressCoinsSpawnOnCompletion means coins are requested.
            MissionController.Instance.ObjectiveCompleted(this, !objectiveGeneralData.SuppressCoinsSpawnOnCompletion, !objectiveGeneralData.SuppressObjectivePopupComplete);
        }
    }

    public void PassObjectiveGameObjectOnCreation(GameObject objectiveGameObject)
    {
        objectiveGameObjects.Add(objectiveGameObject);
    }

    public IEnumerable<GameObject> GetObjectiveGameObjects()
    {
        return objectiveGameObjects;
    }

    /// <summary>
    ///     This method is for debugging purposes only. Causes immediate finish of the objective.
    /// </summary>
    public void DebugFinish()
    {
        // Marking completion first makes any later progress value stop at the early return in
        // ObjectiveProgress, so finishObjective and the tracker switch are skipped on this path.
        IsObjectiveCompleted = true;
        StandardEndObjectiveCallback();
    }

    public void RemoveCompletedCallbacks()
    {
        objectiveCompletedCallback.RemoveAllListeners();
    }

    public bool CanSpawnAnywhere() => objectiveGeneralData.CanSpawnAnywhere;

    protected void callObjectiveCompletedEvent()
    {
        if (ObjectiveCompletedEvent != null)
        {
            ObjectiveCompletedEvent();
        }
    }

    private void updateLinkedObjectsState(bool state)
    {
        for (int i = 0; i < linkedStateObjects.Length; i++)
        {
            linkedStateObjects[i].SetActive(state);
        }
    }

    /// <summary>
    ///     This coroutine should be called whenever the tracker is shown during the objective execution (new objective becomes
    ///     active).
    /// </summary>

    protected IEnumerator scaleTopDescriptionOnObjectiveActive()
    {
        // The counter's parent is activated before waiting because a running completion scale-down
        // deactivates it through deactivateTopDescription when it ends.
        MissionController.Instance.TopObjectiveCounter.transform.parent.gameObject.SetActive(true);

        // Waits frame by frame until any tween on the parent transform has finished, so the new
        // scale-up does not fight a scale-down still in progress.
        while (DOTween.IsTweening(MissionController.Instance.TopObjectiveCounter.transform.parent))
        {
            yield return null;
        }

        Transform t = MissionController.Instance.TopObjectiveCounter.transform.parent;
        // This is activated again because a tween that finished during the wait may have
        // deactivated it.
        t.gameObject.SetActive(true);

        updateTopCounter();

        // Forces a layout pass so preferredWidth reflects the text just written by
        // updateTopCounter.
        Canvas.ForceUpdateCanvases();

        // The background width becomes four times the text's preferred width and its height is
        // kept, so a preferredWidth of 30 gives a width of 120.
        MissionController.Instance.TopObjectiveCounterBackground.sizeDelta =
            new Vector2(
                MissionController.Instance.TopObjectiveCounter.preferredWidth *
                4f,
                MissionController.Instance.TopObjectiveCounterBackground.sizeDelta.y);

        t.DOScale(1f, 1f).SetEase(Ease.InOutElastic);
    }

    protected static void scaleTopDescriptionOnObjectiveCompletedOrFail()
    {
        // Shrinks the counter to zero over one second, then clears its text and hides it through
        // deactivateTopDescription.
        MissionController.Instance.TopObjectiveCounter.transform.parent.DOScale(0, 1f)
            .SetEase(Ease.InCirc).OnComplete(deactivateTopDescription);
    }

    private static void deactivateTopDescription()
    {
        MissionController.Instance.TopObjectiveCounter.text = "";
        MissionController.Instance.TopObjectiveCounter.transform.parent.gameObject.SetActive(false);
    }

    private void subscribePlayerEnabledDisabled()
    {
        playerController.PlayerEnabled += onPlayerEnabled;
        playerController.PlayerDisabled += onPlayerDisabled;
    }

    private void unsubscribePlayerEnabledDisabled()
    {
        playerController.PlayerEnabled -= onPlayerEnabled;
        playerController.PlayerDisabled -= onPlayerDisabled;
    }

    private void setPlayerEnemySpawnerState(bool state)
    {
        // The spawner is looked up on the player each time, and a player without one is skipped
        // without error.
        EnemySpawner s = playerGameObject.GetComponent<EnemySpawner>();
        if (s)
            s.SetSpawnerActive(state);
    }

    protected void checkIfShouldSetGodMode()
    {
        // God mode is granted only once MissionController reports every mandatory objective
        // complete; this runs on each completion, so it is checked again every time.
        if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
            playerHealthHandler.SetGodMode(true, "AllMandatoryObjectivesCompleted");
    }

    public float GetPausedTime()
    {
        return pausedTime;
    }

    public void ResetPausedTime()
    {
        pausedTime = 0;
    }

    public delegate void ObjectiveEvent();
}
