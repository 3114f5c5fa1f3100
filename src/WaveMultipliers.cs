using System;
using UnityEngine;

/// <summary>
/// Difficulty curves of a horde, sampled at the global wave index (0 for the first wave), which
/// keeps counting when the waves repeat.
/// </summary>
[Serializable]
public class WaveMultipliers
{
    public AnimationCurve HealthForWaveMultiplier;
    public AnimationCurve EliteHealthForWaveMultiplier;
    public AnimationCurve DamageForWaveMultiplier;
    public AnimationCurve EliteDamageForWaveMultiplier;
}
