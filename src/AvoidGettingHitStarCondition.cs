/*
 * Star condition that holds only while the player has taken no damage, and succeeds once all
 * mandatory mission objectives are complete without a hit. Progress is binary, and update raises
 * onFailure on the first frame a hit is seen, then records the failure.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/AvoidGettingHitStarCondition")]
public class AvoidGettingHitStarCondition : StarConditionScript
{
	// Private

	private HealthHandler _healthHandler = null;
	private bool BossAlreadyDefeated;

	// Methods

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);

		// The player's HealthHandler is cached here, so getProgress and update depend on init
		// having run first.
		_healthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
	}

	public override float getProgress()
	{
		return (_healthHandler.getTotalDamage() > 0 || _failure) ? 0.0f : 1f;
	}

	public override string getDescription()
	{
		return Localizer.text("STAR_CONDITION_AVOID_GETTING_HIT");
	}

	public override void update()
	{
		bool hit = getProgress() < 1;
		if (!BossAlreadyDefeated)
		{
			if (!_failure)
			{
				if (hit && onFailure != null)
				{
					onFailure();
				}
			}

			// Failure is recomputed every frame from getProgress; since getProgress returns 0 once
			// _failure is set, a failure stays set.
			_failure = hit;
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
}
