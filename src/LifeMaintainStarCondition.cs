/*
 * Star condition requiring the player's health to stay at or above a fraction of maximum. After a
 * two-second grace period following init, update fails the condition the first time health drops
 * below the threshold. Otherwise it maps the remaining margin onto the progress bar. Success is
 * granted when all mandatory objectives complete without a failure.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/LifeMaintainStarCondition")]
public class LifeMaintainStarCondition : StarConditionScript
{
	public float minimumLifeLevel = 0.5f; // a value between 0 and 1

	// Private

	private HealthHandler _playerHealthHandler;
	private float _checkConditionStartTime;

	// Methods

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);
		_playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
		// Health is not checked for the first 2 seconds after init, and during that window the bar
		// shows full.
		_checkConditionStartTime = Time.time + 2f;
	}

	public override float getProgress()
	{
		if(_failure)
		{
			return 0f;
		}
		if(!_success)
		{
			// Rescales the health above the threshold to 0..1. With a threshold of 0.5 and health
			// 0.75, (0.75 - 0.5) / 0.5 gives 0.5; health below the threshold clamps to 0.
			return Mathf.Max((_playerHealthHandler.getHealthPercentage() - minimumLifeLevel) / (1f - minimumLifeLevel), 0f);
		}
		return 1f;
	}

	public override string getDescription()
	{
		// The threshold is shown as a whole percentage, truncated, so 0.555 becomes 55.
		return Localizer.text("STAR_CONDITION_PIONEER_LIFE_MAINTAIN").Replace("{0}", ((int)(minimumLifeLevel * 100)).ToString());
	}

	private void bossDefeated()
	{
		if (!_successEvaluated)
		{
			_success = !_failure;
			if (_success && onSuccess != null)
			{
				onSuccess();
			}
			_successEvaluated = true;
		}
	}

	public override void update()
	{
		if (!_failure && !_success && MissionController.Instance.AreAllMandatoryObjectivesCompleted())
		{
			_success = true;
			if (onSuccess != null)

			{
				onSuccess();
			}
		}

		if (Time.time > _checkConditionStartTime)
		{
			if (_playerHealthHandler != null && _playerHealthHandler.getHealthPercentage() < minimumLifeLevel)
			{
				// onFailure is raised only on the transition into failure, before the flag is set.
				if (!_failure && onFailure != null)
				{
					onFailure();
				}
				_failure = true;
			}
			progressFillImage.fillAmount = getProgress();
		}
		else
		{
			progressFillImage.fillAmount = 1;
		}
	}

	public override void setStarConditionValue(string newValue)
	{
		minimumLifeLevel = 0.0f;
		// Parsed with the invariant culture so a decimal point reads the same on every locale; if
		// parsing fails, the threshold stays 0.
		float.TryParse(newValue, NumberStyles.Float, CultureInfo.InvariantCulture, out minimumLifeLevel);
	}
}
