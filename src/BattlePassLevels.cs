/*
 * Config asset that collects battle pass level assets into a single list.
 */
using System.Collections.Generic;

using UnityEngine;


[CreateAssetMenu(fileName = "NewBattlePassLevels", menuName = "Config/BattlePass/LevelsContainer")]
public class BattlePassLevels : ScriptableObject
{
    public List<BattlePassLevel> AllLevels;
}
