/*
 * Shows a single status icon per unit. SetStatus marks a configured status active with an optional
 * end time. Update expires timed statuses and picks the active one with the highest priority; on a
 * switch it shrinks the previous icon with a tween and scales the new one in. RemoveStatus clears
 * the displayed state so the next Update picks again.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class AIStatusDisplayer : MonoBehaviour
{

	[System.Serializable]
	public class AIStatusConfig
	{
		// config
		public AIStatus status;
		public GameObject statusIcon;
		public Image statusFill;
		public int priority;
	}


	private class AIStatusState
	{
		public bool active;		// whether the status is requested by some effect
		public AIStatusConfig statusConfig;
		public float endTime;	// time when status will end; 0 = no end
		public bool hideAnimationRunning;

		public AIStatusState(AIStatusConfig config)
		{
			active = false;
			statusConfig = config;
			endTime = 0;
			hideAnimationRunning = false;
		}
	}

	// config
	public AIStatusConfig[] 	statusConfig;

	// cache
	List<AIStatusState>			_statusStates = new List<AIStatusState>();

	// state
	private AIStatusState		_currentDisplayingState;



	private void Awake()
	{
		// init status states variables
		_statusStates.Clear();

		for(int i = 0; i < statusConfig.Length; i++)
		{
			// One state per config entry; GetStatusState returns the first match, so a repeated
			// status value only ever uses its first entry.
			AIStatusState state = new AIStatusState(statusConfig[i]);
			_statusStates.Add(state);
		}
	}

	private void OnEnable()
	{
		for(int i = 0; i < _statusStates.Count; i++)
		{
			// Icons are hidden without animation and every status is cleared, so a re-enabled unit
			// starts with nothing shown.
			HideStatus(_statusStates[i], false);
			RemoveStatus(_statusStates[i].statusConfig.status, false);
		}

		_currentDisplayingState = null;
	}

	private void Update()
	{
		AIStatusState highestPriorityState = null;

		for(int i = 0; i < _statusStates.Count; i++)
		{
			if(_statusStates[i].active)
			{
				if(_statusStates[i].endTime > 0 && Time.time >= _statusStates[i].endTime)
				{
					RemoveStatus(_statusStates[i].statusConfig.status, true);
					continue;
				}

				// Strict comparison keeps the earlier entry on ties: of two active statuses with
				// priority 3, whichever comes first in statusConfig is shown.
				if(highestPriorityState == null || _statusStates[i].statusConfig.priority > highestPriorityState.statusConfig.priority)
				{
					highestPriorityState = _statusStates[i];
				}
			}
		}

		// When no status is active nothing changes here; the icon of a removed status was already
		// hidden by RemoveStatus.
		if(highestPriorityState != null && _currentDisplayingState != highestPriorityState)
		{
			// hide previous status
			if(_currentDisplayingState != null)
			{
				HideStatus(_currentDisplayingState, true);
			}

			// show new status
			ShowStatus(highestPriorityState);
			_currentDisplayingState = highestPriorityState;
		}
	}

	// Getters ////////////////////////////////////////////

	// non-public methods

	AIStatusState GetStatusState(AIStatus status)
	{
		for(int i = 0; i < _statusStates.Count; i++)
		{
			if(_statusStates[i].statusConfig.status == status)
			{
				return _statusStates[i];
			}
		}

		return null;
	}

	void ShowStatus(AIStatusState statusState)
	{
		if(statusState.hideAnimationRunning)
		{
			// Killing a running hide tween also drops its OnComplete, which would otherwise
			// deactivate the icon just shown.
			statusState.statusConfig.statusIcon.transform.DOKill();
			statusState.hideAnimationRunning = false;
		}

		statusState.statusConfig.statusIcon.transform.localScale = Vector3.zero;
		statusState.statusConfig.statusIcon.transform.DOScale(1f, 0.5f).SetEase(Ease.InExpo);
		statusState.statusConfig.statusIcon.SetActive(true);
	}

	void HideStatus(AIStatusState statusState, bool showAnimation)
	{
		// A hide already in progress is left to finish rather than restarted.
		if(statusState.hideAnimationRunning)
		{
			return;
		}
		
		if(showAnimation)
		{
			statusState.statusConfig.statusIcon.transform.DOScale(0f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() => {
				statusState.statusConfig.statusIcon.SetActive(false);
				statusState.hideAnimationRunning = false;
			});
			

			statusState.hideAnimationRunning = true;
		}
		else
		{
			statusState.statusConfig.statusIcon.SetActive(false);
			statusState.hideAnimationRunning = false;
		}
	}

	// public methods
	
	public void SetStatus(AIStatus status, float duration)
	{
		AIStatusState statusState = GetStatusState(status);
		if(statusState == null)
		{
			return;
		}

		statusState.active = true;
		// A duration of zero or less stores 0, which Update treats as never expiring. Calling
		// again on an active status only resets its end time: duration 3 at t=10 ends at t=13.
		statusState.endTime = duration > 0 ? Time.time + duration : 0;
	}

	public bool IsStatusActive(AIStatus status)
	{
		AIStatusState statusState = GetStatusState(status);

		return statusState != null && statusState.active;
	}

	public void RemoveStatus(AIStatus status, bool showAnimation)
	{
		AIStatusState statusState = GetStatusState(status);
		if(statusState == null)
		{
			return;
		}

		if(statusState.active)
		{
			HideStatus(statusState, showAnimation);
		}
		statusState.active = false;
		
		// Clearing the displayed state lets the next Update show the next-highest status even if
		// it was already active.
		if(_currentDisplayingState == statusState)
		{
			_currentDisplayingState = null;
		}
	}
}
