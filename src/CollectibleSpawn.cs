/*
 * Clones this object a random number of times, with both bounds included, around center. Each
 * clone sits in its own equal slice of a full circle, all slices are turned by one random offset,
 * and each clone is placed at a random distance and parented under container.
 */
using UnityEngine;

public class CollectibleSpawn : MonoBehaviour
{
    public int minSpawnCount;
    public int maxSpawnCount;
    
    public float minDistance;
    public float maxDistance;
    
	void Start()
	{
		
	}

    public void spawnCollectibles(Transform container, Vector3 center)
    {
		int cnt = Random.Range(minSpawnCount, maxSpawnCount + 1);
		float angleRange = 360f / cnt;
		float rndAngleRangeOffset = Random.value * angleRange;

		for (int i = 0; i < cnt; ++i)
		{
			Vector3 p = center + Quaternion.AngleAxis(angleRange * i + rndAngleRangeOffset, Vector3.up) * Vector3.forward * Random.Range(minDistance, maxDistance);
			var instance = GameObject.Instantiate(gameObject, p, transform.rotation);
			instance.transform.SetParent(container, true);
        }
    }
}
