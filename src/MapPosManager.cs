/*
 * Scene singleton that supplies map transforms for the current game mode. Each getter indexes its
 * own array by the integer value of the static ObvaTixGameConfigs.mode, so every array needs an
 * entry at each mode's index. Awake must run before any getter is called.
 */
using UnityEngine;

public class MapPosManager : MonoBehaviour
{
    public static MapPosManager inst;
    
    public Transform map;
    public Transform[] poses;
    public Transform[] bornPoses;
    public Transform[] enemyPoses;

    void Awake()
    {
        inst = this;
    }

    public Transform GetPos()
    {
        return poses[(int)ObvaTixGameConfigs.mode];
    }
    
    public Transform GetBornPos()
    {
        return bornPoses[(int)ObvaTixGameConfigs.mode];
    }
    
    public Transform GetEnemyPos()
    {
        return enemyPoses[(int)ObvaTixGameConfigs.mode];
    }
}
