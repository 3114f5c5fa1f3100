/*
 * Draws a wobbling lightning beam with a LineRenderer that damages the first enemy it reaches and
 * can fork to nearby enemies. A main beam follows its owner's bullet spawn point. At most once per
 * checkHitInterval it sphere-casts forward. Hitting a non-friendly health handler deals damage,
 * spawns a pooled spark effect and, if forking is set, aims pooled child beams at random nearby
 * targets with the damage split among them. Child beams use this same component with parentBeam
 * set, and they switch off when their parent does. setBeamParams must run before any fork, because
 * it fills the pools and the child beam array.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeslaBeamHandler : MonoBehaviour
{
    public ParticleSystem endParticle;
    public GameObject parentBeam;
    public float maxLength = 40.0f;
    public float width = 1.0f;
    
    public const float checkHitInterval = 0.1f;
    /// <summary>
    /// Time of the next allowed hit check. Each check deals full damage, so a beam hits a target at
    /// most ten times per second.
    /// </summary>
    private float _checkHitTime = 0.0f;
    private int _maxForkTargets = 0;
    private float _forkRadius = 5.0f;
    /// <summary>
    /// Number of child beams in use. Entries at or past this index are switched off every frame.
    /// </summary>
    private int _forkedTargets = 0;
    private float _damage = 1;
    
    private LineRenderer _lineRenderer;
    private GameObject[] _chainBeam;
    /// <summary>
    /// Drawn beam length in units; the line gets one point per whole unit.
    /// </summary>
    private float _length = 0;
    /// <summary>
    /// For a main beam this comes from the owner's weapon range skill; for a child beam it is the
    /// distance to its target.
    /// </summary>
    private float range;
    private float _electricityEffectTime = 0;
    private bool isPoolCreated = false;

    private PoolIds electicity_effect = PoolIds.POOLED_ELECTRICITY_EFFECT;
    private PoolIds tesla_effect = PoolIds.POOLED_TESLA_BEAM;

    private Transform _playerBulletSpawn;
    private GameObject _player;
     
    /// <summary>
    /// Static and shared by all beams, and recomputed on each Awake.
    /// </summary>
    private static int spawnMask;

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        Shader shader = Shader.Find("Mobile/Particles/Additive");
        _lineRenderer.material = new Material(shader);
        endParticle = GetComponentInChildren<ParticleSystem>();
       
        // Hits everything except these four layers.
        spawnMask = ~(1 << LayerMask.NameToLayer("TerrainPlane") | 
                        1 << LayerMask.NameToLayer("Ignore Raycast") | 
                        1 << LayerMask.NameToLayer("ColliderTerrainOnly") | 
                        1 << LayerMask.NameToLayer("ColliderPlayerOnly"));
    }

    private void OnDisabled()
    {
        for (int i = 0; i < _chainBeam.Length; i++)
        {
            _chainBeam[i].SetActive(false);
        }
    }
    
    private void Update()
    {
        // A child beam turns itself off as soon as its parent beam is inactive.
        if (parentBeam != null && !parentBeam.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }

        var bulletHandler = transform.parent.GetComponent<BulletHandler>();
        // Only a main beam tracks its bullet's owner; setPlayer reruns only when the owner
        // changes.
        if (parentBeam == null && bulletHandler && _player != bulletHandler.getOwner())
        {
            setPlayer(bulletHandler.getOwner());
        }

        if (parentBeam == null)
        {
            if (_playerBulletSpawn == null)
            {
                // A main beam with no known spawn point does nothing this frame.
                return;
            }
            transform.position = _playerBulletSpawn.position;
        }
        // Keeps the beam flat by dropping the vertical part of its facing.
        transform.forward = new Vector3(transform.forward.x, 0, transform.forward.z);

        if (Time.time >= _checkHitTime)
        {
            _checkHitTime = Time.time + checkHitInterval;
            RaycastHit hit;
            // The full range is the default, so a cast that hits nothing leaves a full-length
            // beam.
            _length = range;
            // The cast starts 1.5 units behind and 0.66 above the beam with radius 0.6, so targets
            // very close to the muzzle are still caught.
            Vector3 forwardFromBottom = transform.position - transform.forward * 1.5f + Vector3.up * 0.66f;
            if (Physics.SphereCast(forwardFromBottom, 0.6f, transform.forward, out hit, range, spawnMask))
            {
                HealthHandler healthHandler = hit.transform.gameObject.GetComponent<HealthHandler>();

                // Friendly or health-less hits stop the beam the same way a wall does.
                if (healthHandler != null && healthHandler.type != HealthType.TYPE_FRIENDLY)
                {
                    hitEnemy(hit, healthHandler);
                }
                else
                {
                    //bullet hit wall
                    _length = (hit.transform.position - transform.position).magnitude + 0.5f; //0.5 prevents the fork beams flickering
                    // The length uses the hit object's pivot, not the hit point. For example, a
                    // pivot 10 units away gives 10.5, capped at range.
                    _length = Mathf.Min(_length, range);
                    // With no forks counted, the loop below switches off every child beam.
                    _forkedTargets = 0;
                }
            }
            else
            {
                _forkedTargets = 0;
            }
        }

        if(_chainBeam != null)
        {
            // Runs every frame, so child beams stay on only while the latest check keeps them
            // counted.
            for (int i = _forkedTargets; i < _chainBeam.Length; i++)
            {
                _chainBeam[i].SetActive(false);
            } 
        }
        // While time is stopped, the line keeps its last shape.
        if(Time.timeScale > 0)
        {
            updateLightingEffect();
        }
    }
	
	private void hitEnemy(RaycastHit hit, HealthHandler healthHandler)
    {
         // The struck target takes the full damage with a knockback of 500 along the beam.
         healthHandler.getHit(transform.forward * 500.0f, _damage, DamageType.TYPE_ELECTRIC, _player, false, "TESLA_GUN", WeaponIds.NOT_SET);
         spawnElectricityEffect(hit.transform.position);
         // Child beams are set up with zero forks and never branch. With forking off, _length
         // stays at full range, so the beam is drawn through the target.
         if (_maxForkTargets > 0)
         {
            _forkedTargets = 0;
                 
            List<ObjectInfo> objectsInForkRadius = LevelInfo.Instance.getObjectsInArea(hit.transform.position, _forkRadius);

            // Tries random candidates and removes each one it tries. Rejected ones (friendly, the
            // struck target, or outside the cone) undo the i++ so they don't use up a fork slot.
            // The loop ends when the slots are filled or the candidates run out.
            for(int i = 0; i < _maxForkTargets && objectsInForkRadius.Count > 0; i++)
            {
                int targetNum = Random.Range(0, objectsInForkRadius.Count);

                if(objectsInForkRadius[targetNum].healthHandler.type == HealthType.TYPE_FRIENDLY 
                    || objectsInForkRadius[targetNum].obj == hit.transform.gameObject)
                {
                    i--;
                }
                else
                {
                    Vector3 hitToTarget = objectsInForkRadius[targetNum].obj.transform.position - hit.transform.position;
                    // Abs cancels the cross-product sign, so this keeps targets within 85 degrees
                    // of the beam's facing. A target straight ahead (0) passes; one directly to
                    // the side (90) does not.
                    if ((Mathf.Abs(Vector3.Angle(hitToTarget.normalized, transform.forward) * Mathf.Sign(Vector3.Cross(hitToTarget, transform.forward).y))) < 85)
                    {
                        spawnForkedBeam(hit.collider.bounds.center, objectsInForkRadius[targetNum].obj);                        
                    }
                    else
                    {
                        i--;
                    }

                    
                }
                objectsInForkRadius.RemoveAt(targetNum);
            }
            for (int i = 0; i < _forkedTargets; i++)
            {
                // Splits the damage evenly, e.g. 6 over 3 forks gives each child 2. The zero
                // radius and target count stop children from forking further.
                _chainBeam[i].GetComponent<TeslaBeamHandler>().setBeamParams(_damage / _forkedTargets, 0, 0);
            }

            // For a main beam, the length is the distance to the hit object's pivot plus 0.5,
            // capped at range.
            _length = ((_forkedTargets > 0) || parentBeam == null) ? (hit.transform.position - transform.position).magnitude + 0.5f : range; //0.5 prevents the fork beams flickering
            _length = Mathf.Min(_length, range);

        }           
    }
    
    /// <summary>
    /// Rebuilds the line in local space. For example, a length of 12.4 rounds to 12 points at z = 0
    /// to 11. Each point after the first gets x and y wobble from time-based sine and cosine waves
    /// plus fresh random noise every frame.
    /// </summary>
    private void updateLightingEffect()
    {
        int length = Mathf.RoundToInt(_length);
        Vector3[] positions = new Vector3[length];

        float time = Time.time * 10;

        //body
        _lineRenderer.positionCount = length;
        positions[0] = new Vector3(0, 0, 0);

        for (int i = 1; i < length; i++)
        {
            float randomDisplacement = (1.5f * Mathf.Cos(i * 3 + time) + Random.Range(-2.75f, 2.75f)) * 0.06988667f;
            float randomDisplacement2 = (1f + 1.5f * Mathf.Sin(i * 2 + time) + Random.Range(-0.95f, 0.95f)) * 0.06988667f;
            positions[i] = new Vector3(randomDisplacement, randomDisplacement2, i);

        }

        // Width pulses by ±0.0075 around 0.12 times width, and the end is three quarters of the
        // start. A child's width of 0.75 gives a start near 0.09.
        float newWidth = 0.12f + Mathf.Sin(time) * 0.0075f;
        newWidth *= width;
        _lineRenderer.startWidth = newWidth;
        _lineRenderer.endWidth = newWidth * 0.75f;
        _lineRenderer.SetPositions(positions);

        if (endParticle && positions.Length > 1)
        {
            // The end particle sits on the second-to-last point.
            endParticle.transform.localPosition = positions[positions.Length - 2];
        }
    }
	
	/// <summary>
	/// Sets up the next child beam in the array. setPlayer runs before range is set, so the child's
	/// range ends up as the distance to its target. The hit loop never succeeds more than
	/// _maxForkTargets times, so the index stays inside the array.
	/// </summary>
	private void spawnForkedBeam(Vector3 origin, GameObject target)
    {
        TeslaBeamHandler t = _chainBeam[_forkedTargets].GetComponent<TeslaBeamHandler>();
        t.setPlayer(_player);
        t.width = 0.75f;
        t.maxLength = (target.transform.position - origin).magnitude;
        t.range = (target.transform.position - origin).magnitude;
        t.parentBeam = gameObject;

        _chainBeam[_forkedTargets].transform.position = origin;
        _chainBeam[_forkedTargets].transform.LookAt(target.transform);
        _chainBeam[_forkedTargets].SetActive(true);

        _forkedTargets++;
    }
    
	private void spawnElectricityEffect(Vector3 origin)
    {
        if (Time.time > _electricityEffectTime)
        {
            // Limits spark effects to one every 0.55 to 0.8 seconds per beam.
            _electricityEffectTime = Time.time + Random.Range(0.55f, 0.8f);

            var electricityEffect = ListConfig<PoolSpecs, PoolIds>.getFromPool(electicity_effect);
            electricityEffect.transform.position = origin;
            electricityEffect.SetActive(true);
        }
    }
    
	public void setBeamParams(float damage, float forkRadius, int maxTargets)
    {
        _damage = damage;
        _forkRadius = forkRadius;
        _maxForkTargets = maxTargets;

        // Each beam instance grows both pools once, on its first call, after resetting each pool
        // size to its initial size.
        if (!isPoolCreated) {
            var electricityPoolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(electicity_effect);
            electricityPoolSpecs.poolSize = electricityPoolSpecs.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(electricityPoolSpecs);
            var teslaBeamPoolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(tesla_effect);
            teslaBeamPoolSpecs.poolSize = teslaBeamPoolSpecs.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(teslaBeamPoolSpecs);
            isPoolCreated = true;
        }

        // The array is replaced only when it is too short, and the old children are switched off
        // first. A call asking for fewer targets keeps the larger array.
        if (_chainBeam == null || (_chainBeam.Length < _maxForkTargets))
        {
            if (_chainBeam != null)
            {
                for (int i = 0; i < _chainBeam.Length; i++)
                {
                    _chainBeam[i].SetActive(false);
                }
            }

            _chainBeam = new GameObject[_maxForkTargets];

            for(int i = 0; i < _maxForkTargets; i++)
            {
                _chainBeam[i] = ListConfig<PoolSpecs, PoolIds>.getFromPool(tesla_effect);
            }
        }
    }

    /// <summary>
    /// Caches the owner's bullet spawn point. The range comes from the selected character's skill
    /// in GameData, not from the owner object, and _length is reset to match it.
    /// </summary>
    private void setPlayer(GameObject player)
    {
        if(_player != player)
        {
            _player = player;
            _playerBulletSpawn = _player.GetComponent<ShootingHandler>().bulletSpawn;
            Skill playerSkill = GameData.Instance.getSelectedCharacterSkill();
            PioneerSkills skills = GameData.Instance.getSkills();
            range = playerSkill.GetSkillValue(skills.WeaponRange);
            _length = range;
        }
    }
}
