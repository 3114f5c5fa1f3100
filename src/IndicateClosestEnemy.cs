/*
 * Points an arrow from the player toward the closest hostile during live events, but only while
 * few enemies are spawned and the nearest one is not too close. Each frame it decides whether to
 * keep indicating, scales the arrow in or out with tweens, and eases it onto a bobbing point along
 * the flat player-to-enemy direction. Awake disables the object for missions that are not live
 * events and for the gather modes.
 */
using DG.Tweening;
using UnityEngine;

public class IndicateClosestEnemy : MonoBehaviour
{
    [SerializeField]
    private int maxEnemiesToIndicate = 10;
    [SerializeField]
    private int minIndicateDistance = 55;

    private GameObject player;

    private bool isIndicating = false;

    private void Awake()
    {
        if (GameData.Instance.GetCurrentMission().MissionType != MissionType.LiveEvent)
        {
            gameObject.SetActive(false);
            return;
        }
        if (GameData.Instance.getSessionTournament().gameMode == TournamentGameMode.GATHER_PRESENTS || GameData.Instance.getSessionTournament().gameMode == TournamentGameMode.GATHER_LANTERNS) {
            gameObject.SetActive(false);
            return;
        }

        player = LevelController.Instance.player;
        // The arrow starts at zero scale and stays hidden until StartIndicating tweens it in.
        transform.localScale = Vector3.zero;
    }

    private void Update()
    {
        GameObject nearestEnemy = null;
        if (isIndicating)
        {
            // The enemy found while deciding whether to indicate is reused for positioning below.
            if (!shouldKeepIndicating(ref nearestEnemy))
            {
                StopIndicating();
                return;
            }
        }
        else
        {
            if (shouldKeepIndicating(ref nearestEnemy))
            {
                StartIndicating();
            }
	    else { return; }
        }
	if(!nearestEnemy && !findClosestEnemy(out nearestEnemy)) {
                return;
            }

        Vector3 directionVector = findDirectionVector(nearestEnemy);
        Vector3 newPosition = calculateNewIndicatorPosition(directionVector);
        updateIndicatorTransform(newPosition, directionVector);
    }

    private bool shouldKeepIndicating(ref GameObject enemy)
    {
        return isThereEnoughEnemiesToStartIndicating() && isThereEnemyToIndicate(ref enemy);
    }

    private bool isThereEnoughEnemiesToStartIndicating()
    {
        // Indicating only happens with 1 to maxEnemiesToIndicate spawned enemies, 10 by default.
        return (SpawnerUtils.EnemiesSpawnedCount > 0 && SpawnerUtils.EnemiesSpawnedCount <= maxEnemiesToIndicate);
    }

    private bool isThereEnemyToIndicate(ref GameObject enemy)
    {
        if (findClosestEnemy(out enemy))
        {
            // Squared distance is compared with minIndicateDistance directly, so the default 55
            // means about 7.4 units.
            return (player.transform.position - enemy.transform.position).sqrMagnitude > minIndicateDistance;
        }
        else
        {
            return false;
        }
    }

    private void StartIndicating()
    {
        isIndicating = true;
        // Killing tweens first lets a show cancel a hide that is still running, and the reverse.
        transform.DOKill();
        transform.DOScale(1f, 0.5f).SetDelay(0.75f);
    }

    private void StopIndicating()
    {
        isIndicating = false;
        transform.DOKill();
        transform.DOScale(0f, 0.15f);
    }

    private bool findClosestEnemy(out GameObject enemy)
    {
        enemy = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, HealthType.TYPE_HOSTILE);
        // The implicit GameObject bool is true only for a found enemy that has not been destroyed.
        return enemy;
    }

    private void updateIndicatorTransform(Vector3 newPosition, Vector3 directionVector)
    {
        // The blend factor is at least 0.5 each frame (about 0.51 at 60 fps), so the arrow covers
        // more than half the remaining gap every frame.
        transform.position = Vector3.Slerp(transform.position, newPosition, Time.deltaTime * 0.75f + 0.5f);
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(directionVector), Time.deltaTime * 0.75f + 0.5f);
    }

    private Vector3 calculateNewIndicatorPosition(Vector3 directionVector)
    {
        // The offset factor (|sin(2t)| + 1.75) / 2 swings between 0.875 and 1.375 along the
        // direction, repeating every π/2 seconds.
        Vector3 result = player.transform.position + directionVector * ((Mathf.Abs(Mathf.Sin(Time.time * 2f)) + 1.75f) / 2f);
        result.y = 0.2f;
        return result;
    }

    private Vector3 findDirectionVector(GameObject enemy)
    {
        Vector3 vector3 = (enemy.transform.position - player.transform.position).normalized;
        // Zeroing y after normalizing keeps the arrow level with the ground, so the vector can be
        // shorter than 1 when the player and enemy are at different heights.
        vector3.y = 0f;
        return vector3;
    }
}
