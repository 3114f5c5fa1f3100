/*
 * Serializable record pairing a player level with small, medium and large coin frequencies.
 */
using System;

[Serializable]
public class CoinsValueAtPlayerLevel
{
	public int PlayerLevel;

	public float SmallCoinFrequency;

	public float MediumCoinFrequency;

	public float LargeCoinFrequency;
}
