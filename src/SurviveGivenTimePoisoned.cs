using System.Collections;
using UnityEngine;

/// <summary>
/// Survive given time specific objective. This objective recieves damage per second in poison damage type,
/// but everytim it kills something, it recieves a heal.
/// </summary>
public class SurviveGivenTimePoisoned : SurviveGivenTime
{
    // fields

    [SerializeField]
    private SurviveGivenTimePoisonedSpecificData surviveGivenTimePoisonedSpecificData;
    private bool poisonActive;




    // methods

    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        // Every spawned enemy gets a heal-on-death callback; the subscription is removed when
        // this objective is destroyed.
        SpawnerUtils.EnemySpawned += enemySpawnedCallback;
    }

    private void OnDestroy()
    {
        SpawnerUtils.EnemySpawned -= enemySpawnedCallback;
    }

    protected override void objectiveStart()
    {
        base.objectiveStart();
        Light sun = FindObjectOfType<Light>();
        // Green-tinted light straight down marks the poisoned variant; assumes a Light exists in
        // the scene.
        sun.color = new Color(0.25f, 0.6f, 0.3f);
        sun.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));

        StartCoroutine(delayedStart());
    }

    private IEnumerator delayedStart()
    {
        // Poison waits three seconds after start so the player has time before damage begins.
        yield return CoroutineUtils.General.WaitFor3000Ms;

        poisonActive = true;

        LevelController.Instance.player.GetComponent<IngameTextHandler>().showText(Localizer.text("KILL_ZOMBIES_TO_HEAL"));
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        // Damage is scaled by deltaTime, so PoisonDamagePerSecond holds regardless of frame rate;
        // none is applied while the player object is inactive.
        if (this.poisonActive && LevelController.Instance.player.gameObject.activeSelf)
            this.playerHealthHandler.getHit(Vector3.zero, // hit direction
                surviveGivenTimePoisonedSpecificData.PoisonDamagePerSecond * Time.deltaTime, //damage for this update
                DamageType.TYPE_POISON, // damage type
                null, // owner is player
                false, // diesFromHit
                "", // bloodPrefabName
                WeaponIds.NOT_SET);
    }

    private void enemySpawnedCallback(GameObject enemy)
    {
        HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();

        // Enemies without a HealthHandler can't report deaths and give no heal.
        if (!healthHandler)
            return;

        healthHandler.addOnDeathCallback(
            (GameObject go) =>
       {
           this.playerHealthHandler.getHit(Vector3.zero, // hit direction
                 -surviveGivenTimePoisonedSpecificData.HealPerKill, //heal for this kill
                 DamageType.TYPE_HEAL, // damage type
                 null, // owner is player
                 false, // diesFromHit
                 "", // bloodPrefabName
                 WeaponIds.NOT_SET);
       });
    }
}
