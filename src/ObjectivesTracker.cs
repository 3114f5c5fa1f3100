/*
 * Builds the mission's objective panel at Start and keeps it in step with MissionController. For a
 * MissionType other than 0, it hides itself and its headers. Otherwise it clones a shared template
 * into rows for stars not yet obtained (unless the session started from the city map) and for
 * mandatory objectives, inserting them below their headers. It then listens for
 * ObjectivesStatusChanged to refresh the rows. The list collapses after 3 s unless the player has
 * already toggled it; ToggleHidingObjectives flips every row and rotates the arrow.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ObjectivesTracker : MonoBehaviour
{
	public GameObject TemplateDisplay;

	public ObjectiveDisplay MandatoryObjectivesHeader;

	public ObjectiveDisplay OptionalObjectivesHeader;

	public GameObject StarConditionsHeader;

	public RectTransform HideArrow;

	public float BossFightTrackerYPosition;

	protected Mission _currentMisison;

	protected List<ObjectiveData> _mandatoryObjectives;

	protected List<ObjectiveData> _optionalObjectives;

	protected List<ObjectiveDisplay> _objectivesDisplays;

	protected bool _objectivesHidden;

	protected int _toggleCalledCount;

	protected Coroutine _hideListAfterDelayCoroutine;

	protected virtual void Start()
	{
		_currentMisison = GameData.Instance.GetCurrentMission();
		// Only MissionType 0 shows objectives; every other type turns the tracker off.
		if (_currentMisison.MissionType != 0)
		{
			MandatoryObjectivesHeader.gameObject.SetActive(value: false);
			OptionalObjectivesHeader.gameObject.SetActive(value: false);
			base.gameObject.SetActive(value: false);
			return;
		}
		StarConditionsHeader.SetActive(value: false);
		if (!GameData.Instance.IsSessionStartedByCityMap())
		{
			int sessionLevel = GameData.Instance.getSessionLevel();
			// Rows are inserted right after the header, and each one bumps the index to keep list
			// order; a header at index 2 puts rows at 3, 4 and 5.
			int siblingIndex = StarConditionsHeader.transform.GetSiblingIndex() + 1;
			for (int i = 0; i < _currentMisison.StarsConditionsList.Count; i++)
			{
				bool starObtained = GameData.Instance.isMissionStarObtained(sessionLevel, i);
				if (!starObtained)
				{
					GameObject starRow = Object.Instantiate(TemplateDisplay, base.transform);
					// starObtained is false here, because obtained stars are skipped.
					starRow.GetComponent<StarConditionHandler>().setStarCondition(_currentMisison.StarsConditionsList[i], starObtained);
					starRow.transform.SetSiblingIndex(siblingIndex);
					siblingIndex++;
					// The star header appears only if at least one row was added.
					StarConditionsHeader.SetActive(value: true);
				}
			}
		}
		if (_currentMisison.MissionType != 0)
		{
			return;
		}
		_mandatoryObjectives = new List<ObjectiveData>();
		_optionalObjectives = new List<ObjectiveData>();
		_objectivesDisplays = new List<ObjectiveDisplay>();
		int objectiveSiblingIndex = MandatoryObjectivesHeader.transform.GetSiblingIndex() + 1;
		MandatoryObjectivesHeader.gameObject.SetActive(value: true);
		for (int j = 0; j < _currentMisison.ObjectivesData.Count; j++)
		{
			if (!_currentMisison.ObjectivesData[j].ObjectiveDataAsset.IsOptional)
			{
				// The same template makes both star rows and objective rows, so it needs both a
				// StarConditionHandler and an ObjectiveDisplay.
				GameObject objectiveRow = Object.Instantiate(TemplateDisplay, base.transform);
				ObjectiveDisplay objectiveDisplay = objectiveRow.GetComponent<ObjectiveDisplay>();
				_objectivesDisplays.Add(objectiveDisplay);
				objectiveDisplay.SetObjective(_currentMisison.ObjectivesData[j]);
				_mandatoryObjectives.Add(_currentMisison.ObjectivesData[j]);
				objectiveRow.transform.SetSiblingIndex(objectiveSiblingIndex);
				objectiveSiblingIndex++;
			}
		}
		if (_optionalObjectives.Count == 0 && OptionalObjectivesHeader != null)
		{
			Object.Destroy(OptionalObjectivesHeader.gameObject);
		}
		// The template is deactivated only after cloning, so the clones start active and only they
		// remain visible.
		TemplateDisplay.SetActive(value: false);
		_hideListAfterDelayCoroutine = StartCoroutine(hideListAfterDelay());
		MissionController.Instance.ObjectivesStatusChanged += updateObjectivesStatus;
		// An initial refresh makes the rows reflect the current status before any event fires.
		updateObjectivesStatus();
	}

	protected IEnumerator hideListAfterDelay()
	{
		yield return CoroutineUtils.General.WaitFor3000Ms;
		// The list collapses automatically only if the player did not toggle it during the wait.
		if (_toggleCalledCount == 0)
		{
			ToggleHidingObjectives();
		}
	}

	protected virtual void OnDestroy()
	{
		// The bool check skips the unsubscribe when MissionController has already been destroyed
		// during teardown.
		if ((bool)MissionController.Instance)
		{
			MissionController.Instance.ObjectivesStatusChanged -= updateObjectivesStatus;
		}
	}

	protected void updateObjectivesStatus()
	{
		for (int i = 0; i < _objectivesDisplays.Count; i++)
		{
			_objectivesDisplays[i].UpdateObjectiveStatus();
		}
		// While the list is collapsed, rows for active objectives reopen and completed ones
		// collapse after 2 s with the effect. While it is expanded, every row is held open with no
		// delayed hide.
		if (_objectivesHidden)
		{
			for (int j = 0; j < _objectivesDisplays.Count; j++)
			{
				_objectivesDisplays[j].ShowIfActive();
			}
			if (allOptionalObjectivesFinished())
			{
				OptionalObjectivesHeader.ChangeState(shouldHide: true, shouldPlayEffect: false);
			}
		}
		else
		{
			for (int k = 0; k < _objectivesDisplays.Count; k++)
			{
				_objectivesDisplays[k].ChangeState(shouldHide: false, shouldPlayEffect: false, hideOnComplete: false);
			}
		}
		// The arrow appears only when there is more than one row.
		HideArrow.gameObject.SetActive(_objectivesDisplays.Count > 1);
	}

	public void ToggleHidingObjectives()
	{
		// The toggle is ignored while timeScale is 0.95 or lower.
		if (!(Time.timeScale <= 0.95f))
		{
			_objectivesHidden = !_objectivesHidden;
			// The arrow's z rotation is 180 when expanded and 0 when collapsed, tweened over 0.5
			// s.
			float z = 180f;
			if (_objectivesHidden)
			{
				z = 0f;
			}
			if (!_objectivesHidden)
			{
				// The event is sent only when the list is opened.
				SWRVE.SendEvent("mission.objectiveList");
				SWRVE.SendUserAttributes();
			}
			HideArrow.transform.DOKill();
			Vector3 eulerAngles = HideArrow.transform.rotation.eulerAngles;
			eulerAngles.z = z;
			HideArrow.transform.DORotate(eulerAngles, 0.5f).SetEase(Ease.OutExpo);
			foreach (ObjectiveDisplay objectivesDisplay in _objectivesDisplays)
			{
				objectivesDisplay.ChangeState(_objectivesHidden, shouldPlayEffect: false, hideOnComplete: false);
			}
			if (allOptionalObjectivesFinished())
			{
				OptionalObjectivesHeader.ChangeState(_objectivesHidden, shouldPlayEffect: false, hideOnComplete: false);
			}
			// The count lets hideListAfterDelay skip its automatic collapse.
			_toggleCalledCount++;
		}
	}

	private bool allOptionalObjectivesFinished()
	{
		if (_optionalObjectives.Count > 0)
		{
			// This is true only when there is at least one optional objective and none of them is
			// incomplete; an empty list returns false.
			return !_optionalObjectives.ConvertAll((ObjectiveData obj) => obj.Objective.IsObjectiveCompleted).Contains(item: false);
		}
		return false;
	}
}
