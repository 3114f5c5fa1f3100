/*
 * Serializable chest state, where remaining time is openTimestamp minus the current system
 * timestamp.
 */
using System;

[Serializable]
public class FreeChestData
{
	public long openTimestamp;

	public bool isOpened;

	public FreeChestData(long openTimestamp)
	{
		this.openTimestamp = openTimestamp;
	}

	/// <summary>
	/// Goes negative once openTimestamp has passed.
	/// </summary>
	public long GetRemainingTime()
	{
		return openTimestamp - Utils.getSystemTimestamp();
	}
}
