/*
 * Scene singleton that spawns, tracks and removes ghost players, which are clones of the player
 * object driven by GhostMovementHandler and identified by a tag string. spawnGhost waits its
 * delay, looks for terrain around the origin, shows a warp effect there and creates the clone one
 * second later, armed with a weapon drawn from level-gated weights. The tracked list is what the
 * tag lookups, withdrawal, kill and goal-setting methods search, and destroyGhost removes entries
 * from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GhostController : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Instance with the first GhostController found in the scene.
    /// </summary>
    private static GhostController _instance;

    public List<GhostWeaponConfig> weapons;
    public List<GhostSkillConfig> skills;
    public List<GhostArmorTierConfig> armorTiers;
    public GameObject warpEffect;

    /// <summary>
    /// Every ghost created and not yet destroyed; the no-argument getSpawnedGhosts returns this
    /// list itself, not a copy.
    /// </summary>
    private List<GameObject> _spawnedGhostList = new List<GameObject>();
    private GameObject _player;
    /// <summary>
    /// Overwritten by each spawn, so getGhostActiveWeapon reports the weapon of the most recent
    /// ghost.
    /// </summary>
    private WeaponSpecs ghostWeaponSpecs;
    public static GhostController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GhostController>();
            }

            return _instance;
        }
    }

    // Use this for initialization
    void Start()
    {
        _player = LevelController.Instance.player;
    }

    private List<Vector3> getSpawns(Vector3 origin, float distance, float spawnedObjectRadius)
    {
        int terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        List<Vector3> availableSpawns = new List<Vector3>();

        // Tests 24 directions, one every 15 degrees around the vertical, sphere-casting down from
        // 20 units above each point and keeping only hits on the TerrainPlane layer; with distance
        // 0, all casts start above the origin.
        for (float i = 0; i < 360; i += 15)
        {
            RaycastHit hit;
            Vector3 desiredSpawnDirection = Quaternion.AngleAxis(i, Vector3.up) * Vector3.forward;
            Vector3 availableSpawnOrigin = origin + (desiredSpawnDirection * distance) + (Vector3.up * 20);
            if (Physics.SphereCast(availableSpawnOrigin, spawnedObjectRadius, Vector3.down, out hit) && hit.collider.gameObject.layer == terrainLayer)
            {
                availableSpawns.Add(hit.point);
                Debug.DrawRay(hit.point, Vector3.up * 10, Color.red, 1f);
            }
        }

        return availableSpawns;
    }

    private WeaponIds pickRandomWeapon(int ghostLevel)
    {
        List<WeaponIds> currentWeapons = new List<WeaponIds>();
        List<float> currentWeapWeights = new List<float>();
        float sum = 0;

        //Constructs a list of only the weapons that can be selected up to the player's level with a generated weight for all of them
        for (int i = 0; i < weapons.Count; i++)
        {
            // Builds running totals of the eligible weights, and the first entry whose total is at
            // least the key wins; e.g. eligible weights 2 and 3 give [2, 5], so a key of 3.1 picks
            // the second weapon.
            if (ghostLevel >= weapons[i].levelRequired)
            {
                sum += weapons[i].weight;
                currentWeapWeights.Add(sum);
                currentWeapons.Add(weapons[i].weaponId);
            }
        }

        //Then tries to find a weapon to be assigned
        float weaponKey = Utils.random(sum);
        for (int i = 0; i < currentWeapWeights.Count; i++)
        {
            if (weaponKey <= currentWeapWeights[i])
            {
                return currentWeapons[i];
            }
        }

        //As a failsafe, it returns the assault rifle
        return WeaponIds.ASSAULT_RIFLE;
    }

    public List<EquipmentIds> pickRandomSkills(int ghostLevel, int numberOfSkillsToPick)
    {
        List<EquipmentIds> skillsToPick = new List<EquipmentIds>();

        List<EquipmentIds> currentSkills = new List<EquipmentIds>();
        List<float> currentSkillWeights = new List<float>();
        float sum = 0;

        //Constructs a list of only the skills that can be selected up to the player's level with a generated weight for all of them
        for (int i = 0; i < skills.Count; i++)
        {
            if (ghostLevel >= skills[i].levelRequired)
            {
                sum += skills[i].weight;
                currentSkillWeights.Add(sum);
                currentSkills.Add(skills[i].skillId);
            }
        }

        // Draws without replacement until enough skills are picked or none remain; a key that
        // matches no entry just leads to another draw.
        while (skillsToPick.Count < numberOfSkillsToPick && currentSkills.Count > 0)
        {
            //Then tries to find a skill to be assigned
            float skillKey = Utils.random(sum);

            for (int i = 0; i < currentSkillWeights.Count; i++)
            {
                if (skillKey <= currentSkillWeights[i])
                {
                    skillsToPick.Add(currentSkills[i]);
                    // Gets the picked skill's own weight back from the running totals; e.g.
                    // weights 1, 2, 3 give [1, 3, 6], and a pick at index 1 subtracts 2, leaving
                    // sum 4 and totals [1, 4].
                    float weightSubstracted = ((i > 0) ? currentSkillWeights[i] - currentSkillWeights[i - 1] : currentSkillWeights[i]);
                    sum -= weightSubstracted;
                    currentSkills.RemoveAt(i);
                    currentSkillWeights.RemoveAt(i);

                    //Updates the weights for the following entries
                    for (int j = i; j < currentSkills.Count; j++)
                    {
                        currentSkillWeights[j] -= weightSubstracted;
                    }

                    //Breaks the for to pick a new skill
                    break;
                }
            }
        }

        return skillsToPick;
    }

    /// <summary>
    /// Uses the same running-total draw as the weapon pick, and returns tier 0 when no tier is
    /// eligible or the key matches none.
    /// </summary>
    private int pickRandomArmorTier(int ghostLevel)
    {
        List<int> currentArmorTiers = new List<int>();
        List<float> currentArmorTierWeights = new List<float>();
        float sum = 0;

        for (int i = 0; i < armorTiers.Count; i++)
        {
            if (ghostLevel >= armorTiers[i].levelRequired)
            {
                sum += armorTiers[i].weight;
                currentArmorTierWeights.Add(sum);
                currentArmorTiers.Add(armorTiers[i].tier);
            }
        }

        float armorKey = Utils.random(sum);

        for (int i = 0; i < currentArmorTierWeights.Count; i++)
        {
            if (armorKey <= currentArmorTierWeights[i])
            {
                return currentArmorTiers[i];
            }
        }

        return 0;
    }

    private IEnumerator spawnGhostAtCoroutine(string ghostTag, Vector3 spawnPosition, float spawnDelay, string ghostName, int ghostLevel)
    {
        yield return new WaitForSeconds(spawnDelay);

        ghostWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(
            pickRandomWeapon(ghostLevel)
            );

        // Clones the whole player. TapToMove is destroyed so input no longer drives the clone, and
        // GhostMovementHandler is added and linked to the real player. The targeting indicator
        // prefab is cleared before the weapon is equipped.
        GameObject ghost = Instantiate(_player);
        ghost.SetActive(true);
        Destroy(ghost.GetComponent<TapToMove>());
        ghost.name = "PlayerGhost_" + ghostName;
        ghost.AddComponent<GhostMovementHandler>();
        ghost.GetComponent<GhostMovementHandler>().setPlayer(_player);
        ghost.GetComponent<GhostMovementHandler>().setGhostLevel(ghostLevel);
        ghost.GetComponent<GhostMovementHandler>().ghostTag = ghostTag;
        ghost.GetComponent<ShootingHandler>().targetingIndicatorPrefab = null;
        ghost.GetComponent<PlayerShootingHandler>().equipWeapon(ghostWeaponSpecs);
        ghost.GetComponent<PlayerController>().setPlayerName(ghostName);
        ghost.transform.position = spawnPosition;
        _spawnedGhostList.Add(ghost);
    }

    private IEnumerator spawnGhostCoroutine(string ghostTag, Vector3 spawnOrigin, float spawnRadius, float spawnDelay, string ghostName, int ghostLevel)
    {
        yield return new WaitForSeconds(spawnDelay);

        List<Vector3> availableSpawns = getSpawns(spawnOrigin, spawnRadius, 1f);
        // Retries every 50 ms until a spot is found; a radius of 0 or less tries once and then
        // falls back to the origin itself.
        while (availableSpawns.Count == 0 && spawnRadius > 0f)
        {
            yield return CoroutineUtils.General.WaitFor50Ms;
            availableSpawns = getSpawns(spawnOrigin, spawnRadius, 1f);
        }
        Vector3 here = availableSpawns.Count > 0 ? availableSpawns[Random.Range(0, availableSpawns.Count)] : spawnOrigin;

        // The warp effect appears at the chosen point one second before the ghost, because
        // spawnGhostAtCoroutine waits 1 s.
        Instantiate(warpEffect).transform.position = here;
        StartCoroutine(spawnGhostAtCoroutine(ghostTag, here, 1f, ghostName, ghostLevel));
    }

    public void spawnGhost(string ghostTag, Vector3 spawnOrigin, float spawnRadius, float spawnDelay, string ghostName = "", int ghostLevel = 1)
    {
        // _player is only set in Start, so calls made before then, or with no player, do nothing.
        if (_player == null)
        {
            return;
        }

        StartCoroutine(spawnGhostCoroutine(ghostTag, spawnOrigin, spawnRadius, spawnDelay, ghostName, ghostLevel));
    }

    //To be used for testing purposes
    public void spawnGhost(string ghostTag)
    {
        if (_player)
        {
            // Spawns within 7 units of the player with no delay, an empty name and level 1.
            spawnGhost(ghostTag, _player.transform.position, 7.0f, 0f);
        }
    }

    private IEnumerator destroyGhost(GameObject ghostObject, float delay)
    {
        yield return new WaitForSeconds(delay);
        _spawnedGhostList.Remove(ghostObject);
        ghostObject.SetActive(false);
        Destroy(ghostObject);
    }

    public void withdrawGhost(string ghostTag, bool withdrawAll = false)
    {
        for (int i = 0; i < _spawnedGhostList.Count; i++)
        {
            GhostMovementHandler handler = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();

            // Clearing the tag hides the ghost from tag lookups at once, although it stays in the
            // list until destroyGhost runs 0.75 s later.
            if (handler.ghostTag == ghostTag)
            {
                handler.ghostTag = "";
                handler.deactivateGhost();
                Instantiate(warpEffect).transform.position = handler.transform.position;
                StartCoroutine(destroyGhost(handler.gameObject, 0.75f));

                // Only the first match is withdrawn unless withdrawAll is set.
                if (!withdrawAll)
                {
                    return;
                }
            }
        }
    }

    public void killGhost(string ghostTag)
    {
        for (int i = 0; i < _spawnedGhostList.Count; i++)
        {
            GhostMovementHandler ghostScript = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();

            if (ghostScript.ghostTag == ghostTag)
            {
                HealthHandler ghostHealthScript = ghostScript.GetComponent<HealthHandler>();
                // Kills the first matching ghost that is still alive, then stops; matches that are
                // already dead are skipped.
                if (!ghostHealthScript.isDead())
                {
                    ghostHealthScript.setHealth(0f);
                    return;
                }
            }
        }
    }

    public void setGoalObjective(string ghostTag, GameObject goalObjective)
    {
        for (int i = 0; i < _spawnedGhostList.Count; i++)
        {
            GhostMovementHandler handler = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();

            if (handler.ghostTag == ghostTag)
            {
                handler.setGoalObjective(goalObjective);
            }
        }
    }

    public List<GameObject> getSpawnedGhosts()
    {
        return _spawnedGhostList;
    }

    /// <summary>
    /// Returns a new list of matches in spawn order; an empty tag also matches withdrawn ghosts
    /// still waiting to be destroyed.
    /// </summary>
    public List<GameObject> getSpawnedGhosts(string ghostTag)
    {
        List<GameObject> listOfGhosts = new List<GameObject>();
        for (int i = 0; i < _spawnedGhostList.Count; i++)
        {
            if (_spawnedGhostList[i].GetComponent<GhostMovementHandler>().ghostTag == ghostTag)
            {
                listOfGhosts.Add(_spawnedGhostList[i]);
            }
        }
        return listOfGhosts;
    }

    public WeaponSpecs getGhostActiveWeapon()
    {
        return ghostWeaponSpecs;
    }

    #region Ghost objects

    /// <summary>
    /// An entry in these configs is only eligible when the ghost level is at least its
    /// levelRequired.
    /// </summary>
    [System.Serializable]
    public class GhostWeaponConfig
    {
        public WeaponIds weaponId;
        public int levelRequired;
        public float weight;
    }

    [System.Serializable]
    public class GhostSkillConfig
    {
        public EquipmentIds skillId;
        public int levelRequired;
        public float weight;
    }

    [System.Serializable]
    public class GhostArmorTierConfig
    {
        public int tier;
        public int levelRequired;
        public float weight;
    }

    #endregion
}
