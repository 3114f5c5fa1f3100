// The city map of the Game scene: the prefabs the map generator's data names (Resources paths), with the components the editor gave them.
using UnityEngine;

public static class MapScene
{
    public static void BuildPrefabs()
    {
        // The map's edge and water colliders: a box the walls placer sizes.
        Give<BoxCollider>("Map/NavMeshModifierCollider");
        // Cars and trash are placed only where their bounding box is free.
        Give<PrefabBoundingBox>("Map/Car").Size = new Vector3(2f, 1.5f, 4.5f);
        Give<PrefabBoundingBox>("Map/Trash").Size = new Vector3(0.5f, 0.5f, 0.5f);
        // A level file's floor: a box collider its entity data sizes.
        Give<FloorColliderEntity>("Level/FloorCollider");
    }

    static T Give<T>(string path) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        return prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
    }
}
