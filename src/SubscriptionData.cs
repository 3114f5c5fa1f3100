/*
 * Serializable subscription claim state, with remaining time computed like a countdown against the
 * current system timestamp.
 */
using System;

[Serializable]
public class SubscriptionData
{
	public long claimTimestamp;

	public bool isOpened = true;

	/// <summary>
	/// Boost given as a fraction: 0.25 means 25%.
	/// </summary>
	public static float XpCoinPercentageBoost = 0.25f;

	public static int TimeBetweenClaimReward
	{
		get
		{
			return 86400;
		}
	}

	public SubscriptionData(long openTimestamp)
	{
		claimTimestamp = openTimestamp;
	}

	public long GetRemainingTimeToClaim()
	{
		return claimTimestamp - Utils.getSystemTimestamp();
	}
}
