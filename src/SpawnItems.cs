/*
 * Scatters pooled items in a ring around this object, either when its health handler reports death
 * or when the timer expires after activate. Start creates a pool if needed, activate arms the
 * spawner and records the owner and start time, and reset disarms it. The owner is handed to every
 * spawned self exploder.
 */
using UnityEngine;

public class SpawnItems : MonoBehaviour, IResetable
{
    public PoolIds[] spawnIds;

    public int count;
    [Range(0,1f)] public float chance;
    public float spawnForce;

    [Tooltip("If > 0 will spawn & deactivate on timer")]
    public float onTimer;

    public bool onDeath;
    private HealthHandler _healthHandler;
    private float _startTimeStamp;
    private bool _isActivated;
    private bool isPoolCreated;
    private GameObject _owner;

    public Skill countIncreaseSkill;
    
    // Start is called before the first frame update
    void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();

        // With onDeath set, this script kills the object after spawning, so the handler's own
        // death handling is switched off.
        if (onDeath && _healthHandler && _healthHandler.useGenericDeath)
        {
            Debug.LogWarning("Disabled useGenericDeath on healthHandler. SpawnItems will take care of destroy!");
            _healthHandler.useGenericDeath = false;
        }

        // Picks one id at random and creates its pool at initial size if none exists.
        PoolSpecs ps = ListConfig<PoolSpecs, PoolIds>.getSpecs(Utils.randomFromArray(spawnIds));
        if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(ps))
        {
            ps.poolSize = ps.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(ps);
        }

        isPoolCreated = true;
    }

    private void Update()
    {
        // Nothing runs until activate is called, and reset clears the flag again.
        if (!_isActivated)
        {
            return;
        }
        
        if (onDeath)
        {
            if (_healthHandler  && _healthHandler.isDead())
            {
                spawnItems();
                _healthHandler.kill();
            }
        }

        // This check runs on every activated frame, even with onDeath set; it only applies when
        // onTimer is above zero.
        if (onTimer > 0 && Time.time - _startTimeStamp > onTimer)
        {
            spawnItems();
            gameObject.SetActive(false);
        }
    }

    public void activate(GameObject inOwner)
    {
        _owner = inOwner;
        _startTimeStamp = Time.time;
        _isActivated = true;
    }

    private void spawnItems()
    {
        int c = getCount();
        if (c > 0)
        {
            // The roll is made once per spawn, not per item, so with chance 0.3 about 30% of calls
            // spawn all c items.
            if (Random.value > chance)
            {
                return;
            }

            PoolIds whichId = Utils.randomFromArray(spawnIds);
            // Spreads the items around the vertical axis; for example, c = 4 gives steps of 90
            // degrees.
            float deltaAngle = 360 / c;
            for (int i = 0; i < c; i++)
            {
                // A horizontal unit vector plus up, once normalized, points 45 degrees upward, and
                // items are placed 1.5 units out along it.
                Vector3 dir = (Quaternion.AngleAxis(deltaAngle * i, Vector3.up) * Vector3.forward + Vector3.up).normalized;
                GameObject orb = ListConfig<PoolSpecs, PoolIds>.getFromPool(whichId);
                orb.transform.position = transform.position + dir * 1.5f;

                if (orb.GetComponent<Rigidbody>())
                {
                    orb.GetComponent<Rigidbody>().AddForce(dir * spawnForce);
                }

                if (orb.GetComponent<SelfExploder>())
                {
                    orb.GetComponent<SelfExploder>().assignOwner(_owner);
                }
            }
        }
    }

    public void reset()
    {
        _isActivated = false;
    }

    public int getCount()
    {
        if (countIncreaseSkill)
        {
            // When the skill is set, the count is the skill's upgrade value rounded to an int, and
            // the count field is ignored.
            return Mathf.RoundToInt(GameData.Instance.getSkillValue(countIncreaseSkill.Id, 0, GameData.Instance.getSkills().CountIncreaseUpgrade));
        }
        else
        {
            return count;
        }
    }
}
