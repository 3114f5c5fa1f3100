/*
 * Shows an indicator beside the player that points toward the nearest enemy carrying a present
 * mark. It runs only in live-event missions whose tournament mode gathers presents or lanterns,
 * and otherwise disables itself in Awake. Marked enemies are added through the spawner event and
 * removed through their death callback. Each Update scales the indicator in or out depending on
 * whether any remain, then eases it toward a pulsing point around the player.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class IndicateClosestEnemyWithPresent : MonoBehaviour
{
    private GameObject player;
    private bool isIndicating;
    private bool callbackAttached;
    private List<GameObject> enemiesWithPresent;

    private void Awake()
    {
        if (GameData.Instance.GetCurrentMission().MissionType != MissionType.LiveEvent)
        {
            gameObject.SetActive(false);
            return;
        }

        if (GameData.Instance.getSessionTournament().gameMode != TournamentGameMode.GATHER_PRESENTS &&
            GameData.Instance.getSessionTournament().gameMode != TournamentGameMode.GATHER_LANTERNS)
        {
            gameObject.SetActive(false);
            return;
        }

        enemiesWithPresent = new List<GameObject>(20);
        SpawnerUtils.EnemySpawned += enemySpawned;
        // Lets OnDestroy unsubscribe only when Awake got this far; on the early-return paths no
        // handler was added.
        callbackAttached = true;
        player = LevelController.Instance.player;
        // Starts hidden; StartIndicating scales it up after a 0.75 second delay.
        transform.localScale = Vector3.zero;
    }

    private void OnDestroy()
    {
        if (callbackAttached)
            SpawnerUtils.EnemySpawned -= enemySpawned;
    }

    private void enemySpawned(GameObject enemy)
    {
        if (enemy.GetComponent<XmasPresentMark>())
        {
            enemy.GetComponent<HealthHandler>().addOnDeathCallback(enemyDied);
            enemiesWithPresent.Add(enemy);
        }
    }

    private void enemyDied(GameObject enemy)
    {
        enemiesWithPresent.Remove(enemy);
    }

    private void Update()
    {
        if (isIndicating)
        {
            if (enemiesWithPresent.Count <= 0)
                StopIndicating();
        }
        else if (enemiesWithPresent.Count > 0)
        {
            StartIndicating();
        }

        // Reaching the code below means the list is not empty, so findClosestEnemy always has an
        // element to return.
        if (!isIndicating)
            return;

        var closestEnemy = findClosestEnemy();
        var directionVector = findDirectionVector(closestEnemy);
        var newPosition = calculateNewIndicatorPosition(directionVector);
        updateIndicatorTransform(newPosition, directionVector);
    }

    private void StartIndicating()
    {
        isIndicating = true;
        transform.DOKill();
        transform.DOScale(1, 0.5f).SetDelay(0.75f);
    }

    private void StopIndicating()
    {
        isIndicating = false;
        transform.DOKill();
        transform.DOScale(0, 0.15f);
    }

    private GameObject findClosestEnemy()
    {
        var minDistance = float.MaxValue;
        var minDistanceIndex = 0;
        for (var i = 0; i < enemiesWithPresent.Count; i++)
        {
            // Squared distance keeps the same order as true distance without a square root. The >=
            // test keeps the earlier index on ties.
            var distance = (player.transform.position - enemiesWithPresent[i].transform.position).sqrMagnitude;
            if (distance >= minDistance)
                continue;
            minDistanceIndex = i;
            minDistance = distance;
        }

        return enemiesWithPresent[minDistanceIndex];
    }

    private void updateIndicatorTransform(Vector3 newPosition, Vector3 directionVector)
    {
        // The blend factor is about 0.51 at 60 frames per second, so roughly half the remaining
        // gap is closed each frame.
        transform.position = Vector3.Slerp(transform.position, newPosition, Time.deltaTime * 0.75f + 0.5f);
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(directionVector),
            Time.deltaTime * 0.75f + 0.5f);
    }

    private Vector3 calculateNewIndicatorPosition(Vector3 directionVector)
    {
        var playerPos = player.transform.position;
        var newPosition = playerPos + directionVector *
            ((Mathf.Abs(Mathf.Sin(Time.time * 2)) + 1.75f) / 2);

        newPosition.y = 0.2f;
        return newPosition;
    }

    private Vector3 findDirectionVector(GameObject enemy)
    {
        Vector3 posDir = (enemy.transform.position - player.transform.position).normalized;
        // Zeroing y after normalizing keeps the indicator level, but the vector gets shorter than
        // one when the enemy is at a different height.
        posDir.y = 0;
        return posDir;
    }
}
