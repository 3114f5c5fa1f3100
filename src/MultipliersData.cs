/*
 * Serializable set of curves, one each for enemy and objective experience, enemy and elite damage
 * and health, and hunter points.
 */
using System;
using UnityEngine;

[Serializable]
public class MultipliersData
{
    public AnimationCurve EnemyExpMultiplier;
    public AnimationCurve ObjectiveExpMultiplier;
    public AnimationCurve EnemyDamageMultiplier;
    public AnimationCurve EnemyHealthMultiplier;
    public AnimationCurve EliteEnemyHealthMultiplier;
    public AnimationCurve EliteEnemyDamageMultiplier;
    public AnimationCurve HunterPointsMultiplier;
}
