using System.Collections.Generic;
using UnityEngine;

public class GhostBeacon : MonoBehaviour
{
    public float beaconSpeed = 25.0f;
    public GameObject trail;

    private bool _spawned;
    private bool _wasBeaconAssigned;
    private GameObject _ghost;
    private string _ghostName;
    private int _ghostLevel;

    void Awake()
    {
        LevelController.increaseMeshBounds(gameObject, 2.5f);
    }

    // Use this for initialization
    void Start()
    {
        _spawned = false;
        _wasBeaconAssigned = false;
        _ghost = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Drops at beaconSpeed units per second until it reaches y = 0.
        if (transform.position.y > 0)
        {
            Vector3 pos = transform.position;
            pos.y -= Time.deltaTime * beaconSpeed;
            transform.position = pos;
        }

        // Snaps to the ground and requests the ghost once. Radius 0 means the ghost appears at
        // this point, or at the beacon origin if no terrain is found.
        if (transform.position.y <= 0 && !_spawned)
        {
            _spawned = true;
            trail.SetActive(false);
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            GhostController.Instance.spawnGhost(_ghostName, transform.position, 0, 0, _ghostName, _ghostLevel);
        }

        // The ghost is created after coroutine delays, so lookup is polled each frame until one
        // with this name exists. Only the first match is bound.
        if (!_wasBeaconAssigned)
        {
            List<GameObject> ghostObject = GhostController.Instance.getSpawnedGhosts(_ghostName);
            if (ghostObject.Count > 0)
            {
                _wasBeaconAssigned = true;
                ghostObject[0].GetComponent<GhostMovementHandler>().setBeacon(gameObject);
                _ghost = ghostObject[0];
            }
        }

        // This is needed to instantly withdraw the ghost when it's retaking the beacon at the tutorial chrono.
        if (_ghost && MissionController.Instance.getCurrentObjectiveName() == "OBJECTIVE_RETURN_TO_BEACON")
        {
            // If the ghost is already close to the beacon, it will withdraw instead of wasting time
            if ((_ghost.transform.position - transform.position).sqrMagnitude < 0.0625f)
            {
                GhostController.Instance.withdrawGhost(_ghostName, false);
                _ghost = null;
            }
        }
    }

    public void setGhostInfo(string ghostName, int ghostLevel)
    {
        _ghostName = ghostName;
        _ghostLevel = ghostLevel;
    }
}
