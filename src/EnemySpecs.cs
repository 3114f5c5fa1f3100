/*
 * A serializable per-enemy-type entry with a spawn weight and an xp value, plus fields hidden from
 * the inspector for an initialized flag, initial scale, and collider size and center.
 */
using UnityEngine;

[System.Serializable]
public class EnemySpecs : IListItem<EnemyIds> {
    /// <summary>
    /// Example: weights 1 and 3 give spawn shares of 1/4 and 3/4.
    /// </summary>
    [Tooltip("This value on its own doesn't tell how many enemies of this type are spawned. All the weight values of the enemies encountered are summed and enemies are spawned based on weight/summed value.")] public float weight;
    public int xp;

    [HideInInspector] public bool initialized;
    [HideInInspector] public Vector3 initialScale;
    [HideInInspector] public Vector3 initialColliderSize;
    [HideInInspector] public Vector3 initialColliderCenter;
}
