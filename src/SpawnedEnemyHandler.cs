using System;
using UnityEngine;

public class SpawnedEnemyHandler : MonoBehaviour
{
    public float maxDistanceToPlayer = 35;
    public EnemyInfo enemyInfo { get; set; }
    private GameObject _player;
    private float _checkTime;
    private float _sqrMaxDistanceToPlayer;
    private WanderingAIAction _wanderingAiAction;
    private HealthHandler _healthHandler;
    
    public event Action<EnemyInfo> OnEnemyDespawn;

    private void Start()
    {
        // Stores the square so the per-check distance test avoids a square root; 35 becomes 1225.
        _sqrMaxDistanceToPlayer = maxDistanceToPlayer * maxDistanceToPlayer;
        _player = LevelController.Instance.player;
        _wanderingAiAction = GetComponent<WanderingAIAction>();
        _healthHandler = GetComponent<HealthHandler>();
    }

    //In order to keep same code logic, we should destroy this script.
    private void OnDisable()
    {
        // The component removes itself when its object is disabled, so a pooled enemy that comes
        // back no longer carries the despawn check.
        Destroy(this);
    }

    private void OnEnable()
    {
        _checkTime = Time.time;
    }

    private void Update()
    {
        // a dead spawned enemy is not despawned
        if (_healthHandler.isDead()) return;
        
        if (Time.time < _checkTime) return;
        
        // spawned enemy can not despawned due to distance if it hasn't been attacked yet
        if(!_wanderingAiAction.HasExecutedRecently()) return;
        
        // After an enemy has acted recently, the distance is checked at most once a second.
        _checkTime = Time.time + 1;

        if ((transform.position - _player.transform.position).sqrMagnitude <= _sqrMaxDistanceToPlayer) return;
        
        gameObject.SetActive(false);

        // Listeners are cleared after the call, so despawn is reported once.
        OnEnemyDespawn?.Invoke(enemyInfo);
        //in order to keep same code logic, event should be clear.
        OnEnemyDespawn = null;
    }
}
