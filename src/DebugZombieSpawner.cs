/*
 * Spawns copies of the DebugZombie resource on terrain around the player. spawnZombies parses the
 * requested count and gathers candidate ground points from getSpawns on rings around the player.
 * It then instantiates zombies at randomly chosen points, each point used once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugZombieSpawner : MonoBehaviour
{
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void spawnZombies(string args)
    {
        int requestedCount = int.Parse(args);
        List<Vector3> spawnPositions = new List<Vector3>();
        Vector3 playerPos = LevelController.Instance.player.transform.position;
        // One ring per five requested, radius 5 and then 2 more for each ring: 12 requested gives
        // rings at 5 and 7, while fewer than 5 gives no rings.
        for(int i = 0; i < requestedCount/5; i++)
        {
            spawnPositions.AddRange(getSpawns(playerPos, 5 + (float)i * 2, 1));
        }

        // The spawn count is capped by the number of ground points found.
        int numSpawn = Math.Min(spawnPositions.Count, requestedCount);
        GameObject container = Resources.Load<GameObject>("DebugZombie");
        for(int i = 0; i < numSpawn; i++)
        {
            Vector3 spawnPos = spawnPositions[UnityEngine.Random.Range(0, spawnPositions.Count)];
            spawnPositions.Remove(spawnPos); //so we don't spawn multiple in the same position

            Instantiate(container, spawnPos, Quaternion.identity);
        }
    }

    List<Vector3> getSpawns(Vector3 origin, float distance, float radius)
    {
        List<Vector3> retval = new List<Vector3>();
        // Casts a sphere of the given radius straight down from 20 units above each of 36 points,
        // spaced 10 degrees apart around the ring; only hits on the TerrainPlane layer are kept.
        for (float i = 0; i < 360; i += 10f)
        {
            RaycastHit hit;
            Vector3 raycastSource = origin + (Quaternion.AngleAxis(i, Vector3.up) * Vector3.forward * distance) + (Vector3.up * 20);
            if (Physics.SphereCast(raycastSource, radius, Vector3.down, out hit))
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("TerrainPlane"))
                {
                    retval.Add(hit.point);
                    Debug.DrawRay(hit.point, Vector3.up * 10, Color.red, 2f);
                }
            }
        }

        return retval;
    }
}
