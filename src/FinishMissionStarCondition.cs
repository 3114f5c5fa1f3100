/*
 * Star condition that succeeds when all mandatory objectives complete, optionally within a time
 * limit in seconds parsed from the condition value. update accumulates elapsed time each frame
 * until success, drains the progress bar as the limit approaches and fails once time runs out. A
 * limit of zero means no timer.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/FinishMission")]
public class FinishMissionStarCondition : StarConditionScript
{
	// Public

	public int maximumTime = 0;

	// Private

	private float _timeElapsed = 0.0f;

	// Methods

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);
		// Resetting maximumTime to 0 means the limit comes only from setStarConditionValue, which
		// must be called after init.
		maximumTime = 0;
		_timeElapsed = 0.0f;
	}

	public override float getProgress()
	{
		return _failure ? 0.0f : 1;
	}

	public override string getDescription()
	{
		if (maximumTime > 0)
		{
			return string.Format(Localizer.text("SC_FINISH_MISSION_TIME"), Utils.timeInSecondsToMS(maximumTime));
		}
		return Localizer.text("SC_FINISH_MISSION");
	}

	public override float GetTimeElapsed()
	{
		return _timeElapsed;
	}

	public override void update()
	{
		if (_success)
		{
			return;
		}

		// Time keeps accumulating after failure, so GetTimeElapsed reports the whole run until
		// success.
		_timeElapsed += Time.deltaTime;

		if (_failure)
		{
			return;
		}

		if (maximumTime > 0)
		{
			// Example: maximumTime 60 with 45 s elapsed gives timeLeft 15 and a fill of 0.25; past
			// 60 s it clamps to 0.
			float timeLeft = Mathf.Max(maximumTime - _timeElapsed, 0f);

			progressFillImage.fillAmount = timeLeft / maximumTime;
			if (timeLeft <= 0f && !_failure)
			{
				_failure = true;

				if (onFailure != null)
				{
					onFailure();
				}
			}
		}

		if (!_failure && !_success && MissionController.Instance.AreAllMandatoryObjectivesCompleted())
		{
			_success = true;

			if (onSuccess != null)
			{
				onSuccess();
			}
		}
	}

	public override void setStarConditionValue(string newValue)
	{
		maximumTime = 0;
		// On unparsable input TryParse leaves maximumTime at 0, which disables the timer.
		int.TryParse(newValue, out maximumTime);
	}

	public override bool hasTimer()
	{
		return maximumTime > 0;
	}
}
