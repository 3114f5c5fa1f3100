/*
 * Drives one row of the objective list. SetObjective binds an ObjectiveData and follows its
 * tracker text. UpdateObjectiveStatus and Update switch the colour strip, the progress fill and
 * the checkmark by whether the objective is active or completed. ChangeState collapses or expands
 * the row by tweening a shared 0–1 progress value that sets the heights of the row and its child,
 * so a new tween continues from wherever the last one stopped. Completing a row can also load a
 * particle effect asynchronously and attach it to the player.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveDisplay : MonoBehaviour
{
	/// <summary>
	/// This is the collapsed height for both the row and its child, reached at hiding progress 1;
	/// the max heights apply at progress 0.
	/// </summary>
	private float _minHeight = -4f;

	private float _maxHeight = 55f;

	private float _maxHeightChild = 128f;

	public Image ObjectiveProgress;

	public Typewriter ObjectiveNameTypeWriter;

	public Image Checkmark;

	public Image ObjectiveColor;

	public GameObject ObjectiveCompleteEffect;

	private Color _inactiveObjectiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private float _hidingAnimationDuration = 0.3f;

	private RectTransform _rectTransform;

	private RectTransform _rectTransformChild;

	private ObjectiveData _objective;

	private bool _isHidden;

	private float _hidingProgress;

	private ResourceRequest AsyncResourceRequest;

	/// <summary>
	/// This handle is kept so that show can cancel a delayed hide before its tween starts.
	/// </summary>
	private IEnumerator _hideOnCompleteCoroutine;

	protected virtual void Awake()
	{
		_rectTransform = base.transform.GetComponent<RectTransform>();
		// The row's first child is taken as the inner rect that collapses along with it.
		_rectTransformChild = base.transform.GetChild(0).GetComponent<RectTransform>();
		// Rows without a progress image skip this initial setup.
		if (!(ObjectiveProgress == null))
		{
			ObjectiveProgress.fillAmount = 0f;
			ObjectiveColor.gameObject.SetActive(value: true);
			Checkmark.gameObject.SetActive(value: false);
			ObjectiveProgress.gameObject.SetActive(value: false);
		}
	}

	public void SetObjective(ObjectiveData objective)
	{
		_objective = objective;
		if (!objective.Objective.ShouldUseTypeWriter)
		{
			ObjectiveNameTypeWriter.enabled = false;
		}
		objective.Objective.TrackerStatusChangedEvent += updateTrackerText;
		updateTrackerText(objective.Objective.LocalizedObjectiveName);
	}

	private void updateTrackerText(string text)
	{
		if (_objective.Objective.ShouldUseTypeWriter)
		{
			ObjectiveNameTypeWriter.setText(text);
		}
		else
		{
			ObjectiveNameTypeWriter.targetText.text = text;
		}
	}

	public void UpdateObjectiveStatus()
	{
		if (_objective.Objective.IsObjectiveActive)
		{
			ObjectiveNameTypeWriter.targetText.color = Color.white;
			float objectiveProgress = _objective.Objective.ObjectiveProgress;
			ObjectiveColor.gameObject.SetActive(value: true);
			ObjectiveColor.color = _objective.Objective.ObjectiveColor;
			ObjectiveProgress.gameObject.SetActive(value: true);
			if (objectiveProgress > 0f && objectiveProgress < 1f)
			{
				ObjectiveProgress.gameObject.SetActive(value: true);
			}
			else if (!_objective.ObjectiveDataAsset.IsOptional)
			{
				ObjectiveProgress.gameObject.SetActive(value: false);
			}
		}
		else
		{
			ObjectiveColor.gameObject.SetActive(value: false);
			ObjectiveNameTypeWriter.targetText.color = _inactiveObjectiveColor;
			if (_objective.Objective.IsObjectiveCompleted)
			{
				ObjectiveColor.color = Color.white;
				ObjectiveColor.gameObject.SetActive(value: false);
				Checkmark.gameObject.SetActive(value: true);
				ObjectiveProgress.gameObject.SetActive(value: false);
			}
		}
	}

	protected virtual void Update()
	{
		if (_objective == null || _objective.Objective == null || !_objective.Objective.IsObjectiveActive)
		{
			return;
		}
		float objectiveProgress = _objective.Objective.ObjectiveProgress;
		// Progress in (0,1] shows the fill, so 0.4 fills 40% of the bar. Otherwise, a completed
		// objective only hides its colour strip, and an incomplete one hides the bar.
		if (objectiveProgress > 0f && objectiveProgress <= 1f)
		{
			ObjectiveColor.gameObject.SetActive(value: true);
			ObjectiveProgress.gameObject.SetActive(value: true);
			ObjectiveProgress.fillAmount = objectiveProgress;
		}
		else
		{
			if (_objective.Objective.IsObjectiveCompleted)
			{
				ObjectiveColor.gameObject.SetActive(value: false);
				return;
			}
			ObjectiveColor.gameObject.SetActive(value: true);
			ObjectiveProgress.gameObject.SetActive(value: false);
		}
	}

	public void ShowIfActive()
	{
		ChangeState(canBeHidden(), shouldPlayEffect: true);
	}

	public void ChangeState(bool shouldHide, bool shouldPlayEffect, bool hideOnComplete = true)
	{
		// A coroutine can't start on an inactive object, so inactive rows ignore state changes.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		// A hide proceeds only for a row that is not already hidden and whose objective is null,
		// inactive or completed. With hideOnComplete set, a null or completed objective waits 2 s
		// before collapsing.
		if (shouldHide && !_isHidden && canBeHidden())
		{
			if (_objective == null)
			{
				if (hideOnComplete)
				{
					_hideOnCompleteCoroutine = hide(2, isEffectAvailable: false);
					StartCoroutine(_hideOnCompleteCoroutine);
				}
				else
				{
					StartCoroutine(hide(0, isEffectAvailable: false));
				}
				return;
			}
			if (_objective.Objective.IsObjectiveCompleted)
			{
				if (hideOnComplete)
				{
					_hideOnCompleteCoroutine = hide(2, isEffectAvailable: true);
					StartCoroutine(_hideOnCompleteCoroutine);
				}
				else
				{
					StartCoroutine(hide(0, isEffectAvailable: true));
				}
				if (shouldPlayEffect)
				{
					// The effect spawns only for a completed objective when the caller asks for
					// it.
					SpawnVFXRayOnPlayer();
				}
			}
			else
			{
				StartCoroutine(hide(0, isEffectAvailable: false));
			}
		}
		else
		{
			// When not hiding, a hidden row expands. Otherwise a completed row only re-enables its
			// completion effect.
			if (!shouldHide && _isHidden)
			{
				show();
			}
			else if (_objective != null && _objective.Objective.IsObjectiveCompleted)
			{
				ObjectiveCompleteEffect.SetActive(value: true);
			}
		}
	}

	private IEnumerator hide(int delayTime, bool isEffectAvailable)
	{
		_isHidden = true;
		if (isEffectAvailable)
		{
			ObjectiveCompleteEffect.SetActive(value: true);
		}
		// A realtime wait keeps the delay running even when Time.timeScale is lowered or zero.
		yield return new WaitForSecondsRealtime(delayTime);
		// Show and hide tweens are both targeted at the transform, so DOKill stops whichever one
		// is running.
		base.transform.DOKill();
		// The tween starts from the current progress, so a hide started during a show continues
		// from the row's present height; it runs 0.3 s with OutExpo.
		DOTween.To(updateHidingAnimation, _hidingProgress, 1f, _hidingAnimationDuration).SetEase(Ease.OutExpo).SetTarget(base.transform);
	}

	private void show()
	{
		// A pending delayed hide is stopped here, so it can't collapse the row after this expand.
		if (_hideOnCompleteCoroutine != null)
		{
			StopCoroutine(_hideOnCompleteCoroutine);
			_hideOnCompleteCoroutine = null;
		}
		_isHidden = false;
		base.transform.DOKill();
		DOTween.To(updateHidingAnimation, _hidingProgress, 0f, _hidingAnimationDuration).SetEase(Ease.OutExpo).SetTarget(base.transform);
	}

	private void updateHidingAnimation(float value)
	{
		// For example, a value of 0.5 gives a row height of lerp(55, -4, 0.5) = 25.5 and a child
		// height of lerp(128, -4, 0.5) = 62.
		_rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, Mathf.Lerp(_maxHeight, _minHeight, value));
		_rectTransformChild.sizeDelta = new Vector2(_rectTransformChild.sizeDelta.x, Mathf.Lerp(_maxHeightChild, _minHeight, value));
		_hidingProgress = value;
	}

	private bool canBeHidden()
	{
		if (_objective == null)
		{
			return true;
		}
		bool isObjectiveActive = _objective.Objective.IsObjectiveActive;
		bool isObjectiveCompleted = _objective.Objective.IsObjectiveCompleted;
		// A row can be hidden when its objective is not active or is already completed.
		return !isObjectiveActive || isObjectiveCompleted;
	}

	private void SpawnVFXRayOnPlayer()
	{
		try
		{
			AsyncResourceRequest = Resources.LoadAsync("Effects/Particles/VFX_ObjectiveComplete_Gold");
			// The effect is instantiated in the completion callback, once the asynchronous load
			// finishes.
			AsyncResourceRequest.completed += VFXAsyncRequestCompleted;
		}
		catch (global::System.Exception ex)
		{
			Debug.LogError("SpawnVFX ERROR: " + ex.ToString());
		}
	}

	public void VFXAsyncRequestCompleted(AsyncOperation asyncOperation)
	{
		// The loaded prefab is placed at the player and parented to them so it follows; the
		// handler then unsubscribes and clears the request.
		GameObject gameObject = Object.Instantiate(AsyncResourceRequest.asset) as GameObject;
		gameObject.transform.position = LevelController.Instance.player.transform.position;
		gameObject.transform.parent = LevelController.Instance.player.transform;
		AsyncResourceRequest.completed -= VFXAsyncRequestCompleted;
		AsyncResourceRequest = null;
	}

	private void OnDisable()
	{
		// Dropping the callback when disabled means a load that finishes later spawns no effect
		// for this row.
		if (AsyncResourceRequest != null)
		{
			AsyncResourceRequest.completed -= VFXAsyncRequestCompleted;
			AsyncResourceRequest = null;
		}
	}
}
