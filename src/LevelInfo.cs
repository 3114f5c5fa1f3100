/*
 * Keeps a scene-wide registry of game objects with their cached combat components and a horizontal
 * collider radius, and answers spatial queries over it. Objects enter through register and leave
 * through remove, and a scene load empties the whole list. The area and cone queries filter on
 * active state, liveness and health type, and they test distance against the query radius plus
 * each object's radius. findClosestPriorityAdjusted ranks candidates by target priority minus
 * distance and can require a line-of-sight raycast using one of two layer masks built in Start.
 * The combat check and the explosion kill read the same list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cached lookup record for one registered object; the component fields are filled once at
/// registration and stay null when the object lacks that component.
/// </summary>
public class ObjectInfo
{
  public GameObject         obj;
  public HealthHandler      healthHandler;
  public StatusEffectHandler statusEffectHandler;
  public AttackTarget       attackTarget;
  public AIAttackHandler    attackHandler;
  public Objective          objectiveHandler;
  public AIController       aiController;
  /// <summary>
  /// Half the collider's world-space X extent, or 0 without a collider; queries add it to their
  /// radius so large objects are found by their edge rather than their center.
  /// </summary>
  public float               colliderRadius;
}

public class LevelInfo : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to reach Start; Instance returns null before that.
    /// </summary>
    private static          LevelInfo instance;
    private                 List<ObjectInfo> _objs;
    /// <summary>
    /// Raycast masks that hit every layer except the listed ones; the second one also leaves out
    /// the Player layer.
    /// </summary>
    private                 int _defaultMask;
    private                 int _playerExcludedMask;

    public static           LevelInfo Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The first instance becomes the shared one, builds the empty registry and the masks, and
    /// survives scene loads; any later copy destroys its own game object.
    /// </summary>
    private void                Start()
    {
        if (!instance)
        {
            instance = this;
            _objs = new List<ObjectInfo>();
            // Each named layer becomes one bit, so layer 2 would give 1 << 2 = 4, and the bits are
            // ORed into a set of excluded layers.
            _defaultMask = (1 << LayerMask.NameToLayer("Ignore Raycast")) | (1 << LayerMask.NameToLayer("InvisibleCollider")) | (1 << LayerMask.NameToLayer("ColliderPlayerOnly")) | (1 << LayerMask.NameToLayer("ColliderTerrainOnly"));
            // Inverting turns the excluded set into the mask actually passed to Physics.Raycast.
            _defaultMask = ~_defaultMask;
            _playerExcludedMask = (1 << LayerMask.NameToLayer("Ignore Raycast")) | (1 << LayerMask.NameToLayer("InvisibleCollider")) | (1 << LayerMask.NameToLayer("ColliderPlayerOnly")) | (1 << LayerMask.NameToLayer("ColliderTerrainOnly") | (1 << LayerMask.NameToLayer("Player")));
            _playerExcludedMask = ~_playerExcludedMask;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    void OnEnable()
    {
        // Every enabled instance subscribes, including a duplicate before it destroys itself, so
        // the handler must cope with a registry that was never created.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    // UnityEngine.SceneManagement.SceneManager callbacks
    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // A duplicate, or an instance whose Start has not run yet, has no list. The shared
        // instance drops every entry on each scene load, so objects must register again after the
        // load.
        if (_objs != null)
        {
            _objs.Clear();
        }
    }

    /// <summary>
    /// Deactivates every registered object that still exists, except the player, and leaves the
    /// entries in the list. Destroyed objects fail the Unity null check and are skipped.
    /// </summary>
    public void                 cleanup()
    {
        for (int i = 0; i < _objs.Count; ++i)
        {
            if (_objs[i].obj && _objs[i].obj != LevelController.Instance.player)
            {
                _objs[i].obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True during a live event session. Otherwise true when any active hostile with both an attack
    /// handler and a health handler has a target and stands within 12 units of the player in 3D.
    /// </summary>
    public bool                 isInCombat()
    {
        if (GameData.Instance.isLiveEventSession())
        {
            return true;
        }
        
        for (int i = 0; i < _objs.Count; ++i)
        {
            ObjectInfo info = _objs[i];
            if (info.obj.activeSelf && info.attackHandler && info.healthHandler && info.healthHandler.type == HealthType.TYPE_HOSTILE)
            {
                if (info.attackHandler.GetTarget() != null && Vector3.Distance(info.obj.transform.position, LevelController.Instance.player.transform.position) < 12.0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds an entry whose components are looked up once. A repeat call for an object already
    /// listed only refreshes its collider radius, so components added later are not picked up.
    /// </summary>
    public void                 register(GameObject obj)
    {
        int index = indexOfObject(obj);
        if (index == -1)
        {
            var info = new ObjectInfo();
            info.obj = obj;
            info.healthHandler = obj.GetComponent<HealthHandler>();
            info.statusEffectHandler = obj.GetComponent<StatusEffectHandler>();
            info.objectiveHandler = obj.GetComponent<Objective>();
            info.attackTarget = obj.GetComponent<AttackTarget>();
            info.attackHandler = obj.GetComponent<AIAttackHandler>();
            info.aiController = obj.GetComponent<AIController>();
            info.colliderRadius = 0;
            Collider col = obj.GetComponent<Collider>();
            if (col)
            {
                info.colliderRadius = col.bounds.extents.x;//assume the bounds is a circle, just take one of the extents for simplicity
            }
            _objs.Add (info);
        }
        else
        {
            Collider col = _objs[index].obj.GetComponent<Collider>();
            if (col)
            {
                _objs[index].colliderRadius = col.bounds.extents.x;//assume the bounds is a circle, just take one of the extents for simplicity
            }
        }
    }

    /// <summary>
    /// Removes at most one entry, the first match; unknown objects are ignored.
    /// </summary>
    public void                 remove(GameObject obj)
    {
        int index = indexOfObject(obj);
        if (index != -1)
        {
            _objs.RemoveAt(index);
        }
    }

    /// <summary>
    /// Linear search by reference. It returns -1 when the object is absent, which register and
    /// remove use as the not-found signal.
    /// </summary>
    public int                  indexOfObject(GameObject obj)
    {
        for (int i = 0; i < _objs.Count; ++i)
        {
            if (_objs[i].obj == obj)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns active objects whose XZ distance to position is strictly less than radius plus their
    /// own radius, ignoring height. A passed list is cleared and reused; otherwise a new list is
    /// allocated.
    /// </summary>
    public List<ObjectInfo>     getObjectsInArea(Vector3 position, float radius, List<ObjectInfo> list = null)
    {
        Vector2 v2Position = new Vector2(position.x, position.z);
        if (list == null)
        {
            list = new List<ObjectInfo>();
        }
        else
        {
            list.Clear();
        }

        foreach(var info in _objs)
        {
            if (info.obj.activeSelf)
            {
                Vector2 v2Diff = new Vector2(info.obj.transform.position.x, info.obj.transform.position.z) - v2Position;
                // Comparing squares avoids a square root. With radius 3, collider radius 1 and an
                // object 3.5 units away, 12.25 < 16, so the object is included even though its
                // center lies outside the radius.
                if (v2Diff.sqrMagnitude < (radius + info.colliderRadius) * (radius + info.colliderRadius))
                {
                    list.Add(info);
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Same XZ test, but objects whose health handler reports dead are skipped; objects without a
    /// health handler still count as alive.
    /// </summary>
    public List<ObjectInfo>     getAliveObjectsInArea(Vector3 position, float radius, List<ObjectInfo> list = null)
    {
        Vector2 v2Position = new Vector2(position.x, position.z);
        if (list == null)
        {
            list = new List<ObjectInfo>();
        }
        else
        {
            list.Clear();
        }

        foreach (var info in _objs)
        {
            if (info.obj.activeSelf)
            {
                if (info.healthHandler && info.healthHandler.isDead())
                {
                    continue;
                }
                Vector2 v2Diff = new Vector2(info.obj.transform.position.x, info.obj.transform.position.z) - v2Position;
                if (v2Diff.sqrMagnitude < (radius + info.colliderRadius) * (radius + info.colliderRadius))
                {
                    list.Add(info);
                }
            }
        }
        return list;
    }
    public List<ObjectInfo>     getAliveObjectsInArea(Vector3 position, float radius, HealthType healthType, List<ObjectInfo> list = null)
    {
        Vector2 v2Position = new Vector2(position.x, position.z);
        if (list == null)
        {
            list = new List<ObjectInfo>();
        }
        else
        {
            list.Clear();
        }

        foreach (var info in _objs)
        {
            if (info.obj.activeSelf)
            {
                if (info.healthHandler && info.healthHandler.isDead())
                {
                    continue;
                }
                // Here a health handler is required and its type must match, so objects without
                // one are excluded, unlike the overload above.
                if (!info.healthHandler || info.healthHandler.type != healthType)
                {
                    continue;
                }
                Vector2 v2Diff = new Vector2(info.obj.transform.position.x, info.obj.transform.position.z) - v2Position;
                if (v2Diff.sqrMagnitude < (radius + info.colliderRadius) * (radius + info.colliderRadius))
                {
                    list.Add(info);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Collects active objects with a health handler that lie within maxAngle of the start's
    /// forward direction on the XZ plane and within maxDistance plus their radius. Vector2.Angle is
    /// unsigned, so maxAngle is a half-angle: 45 gives a 90-degree cone.
    /// </summary>
    public List<ObjectInfo>     GetObjectsInConeWithHealthHandler(Transform startTransform, float maxAngle, float maxDistance)
    {
        List<ObjectInfo> result = new List<ObjectInfo>();
        for (var i = 0; i < _objs.Count; i++)
        {
            if (_objs[i].obj.activeSelf && _objs[i].healthHandler)
            {
                if (Vector2.Angle(new Vector2(_objs[i].obj.transform.position.x - startTransform.position.x, _objs[i].obj.transform.position.z - startTransform.position.z), new Vector2(startTransform.forward.x, startTransform.forward.z)) <= maxAngle)
                {
                    // This distance test uses the full 3D offset, height included, while the angle
                    // test above ignores height.
                    if ((_objs[i].obj.transform.position - startTransform.position).sqrMagnitude <= (maxDistance + _objs[i].colliderRadius) * (maxDistance + _objs[i].colliderRadius))
                    {
                        result.Add(_objs[i]);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Convenience overload with no line-of-sight check, unlimited range, no direction limit and
    /// the default mask.
    /// </summary>
    public GameObject           findClosestPriorityAdjusted(Vector3 position, HealthType type)
    {
        return findClosestPriorityAdjusted(position, false, type);
    }

    /// <summary>
    /// Scans for the living, targetable object of the given health type with the highest score. The
    /// score is its attack-target priority (0 without one) minus its distance to its collider edge.
    /// Objectives are never returned, and null comes back when nothing qualifies.
    /// </summary>
    public GameObject           findClosestPriorityAdjusted(Vector3 position, bool requireLoS, HealthType type, float maxRange = float.MaxValue, Vector3? forward = null, float maxAngle = 180, bool usePlayerExcludingMask = false)
    {
        GameObject result = null;
        float minDistance = float.MaxValue;
        float maxPriority = float.MinValue;
        foreach(var info in _objs)
        {
            if (!info.obj.activeSelf || info.objectiveHandler != null)
            {
                continue;
            }
            if (info.healthHandler == null || info.healthHandler.type != type || info.healthHandler.isDead())
            {
                continue;
            }
            float priority = info.attackTarget != null? info.attackTarget.defaultPriority : 0;
            if (priority < 0f)//attack target has explicitly said this object cannot be targeted
            {
                continue;
            }
          
            float distance = Vector3.Distance(info.obj.transform.position, position);

            // Distance is measured to the collider edge, so it can be negative when position is
            // inside the object's radius.
            distance = distance - info.colliderRadius;

            // Priority 10 at distance 7 with radius 1 gives distance 6 and score 4. An untagged
            // object 2 units away scores -2, so the first object wins.
            priority = priority - distance;

            // Cheap rejection before the angle and raycast checks: any candidate scoring below the
            // current best is dropped.
            if (priority < maxPriority)
            {
                continue;
            }
            
            // The angle limit only applies when a forward vector is given and maxAngle is under
            // 180; it is measured on the XZ plane.
            if (forward != null && maxAngle < 180.0f && Vector2.Angle(new Vector2(info.obj.transform.position.x - position.x, info.obj.transform.position.z - position.z), new Vector2(forward.Value.x, forward.Value.z)) > maxAngle)
            {
                continue;
            }
            // maxRange is compared with the edge distance, and it also caps the raycast length
            // below.
            if (distance >= maxRange)
            {
                continue;
            }
            // A candidate with an equal score replaces the current best only when it is closer.
            if (distance < minDistance || priority > maxPriority)
            {
                if (requireLoS)
                {
                    RaycastHit hit;

                    Vector3 position2 = info.obj.transform.position;
                    Collider col = info.obj.GetComponent<Collider>();
                    if (col)
                    {
                        position2 = col.bounds.center;
                    }

                    Vector3 raycastDirection = (position2 - position);
                    // The ray starts at height 0.5 above the query's XZ point and runs flat toward
                    // the target's collider center, so height differences are ignored. The chosen
                    // mask decides which layers can block it.
                    if (!Physics.Raycast(new Ray(new Vector3(position.x, 0.5f, position.z), new Vector3(raycastDirection.x, 0, raycastDirection.z)), out hit, maxRange, usePlayerExcludingMask ? _playerExcludedMask : _defaultMask))
                    {
                        continue;//no hit => no LoS
                    }
                    // Only a collider on the target's own game object counts, so hitting one of
                    // its child colliders also rejects it.
                    if(hit.collider.gameObject != info.obj)
                    {
                        continue;//we hit something else, not the thing we're interested in
                    }
                }
                // The best candidate is updated only after every check, including line of sight,
                // has passed.
                minDistance = distance;
                maxPriority = priority;
                result = info.obj;
            }
        }
        return result;
    }


    /// <summary>
    /// Counts living hostiles whose center lies within range in 3D. A hostile exactly on the
    /// boundary counts as inside, the collider radius is not added, and active state is not
    /// checked.
    /// </summary>
    public int GetEnemiesCountInRange(Vector3 origin, float range)
    {
        int result = 0;
        float sqrRange = range * range;
        for (var i = 0; i < _objs.Count; i++)
        {
            if (_objs[i].healthHandler == null || _objs[i].healthHandler.type != HealthType.TYPE_HOSTILE || _objs[i].healthHandler.isDead())
            {
                continue;
            }

            if ((_objs[i].obj.transform.position - origin).sqrMagnitude > sqrRange)
            {
                continue;
            }

            result++;
        }
        return result;
    }

    /// <summary>
    /// Uses the same filter as GetEnemiesCountInRange and hits each match through its health
    /// handler, crediting the player.
    /// </summary>
    public void KillAllEnemiesInRangeByObjectiveExplosion(Vector3 origin, float range)
    {
        for (var i = 0; i < _objs.Count; i++)
        {
            if (_objs[i].healthHandler == null || _objs[i].healthHandler.type != HealthType.TYPE_HOSTILE || _objs[i].healthHandler.isDead())
            {
                continue;
            }

            if ((_objs[i].obj.transform.position - origin).sqrMagnitude > range * range)
            {
                continue;
            }

            // Pushes each enemy away from origin by a random 3 to 6 units plus 2 upward. An enemy
            // exactly at origin normalizes to zero and gets only the upward part.
            var kickDirection = (_objs[i].obj.transform.position - origin).normalized * Random.Range(3.0f, 6.0f) + Vector3.up * 2.0f;
            
            // Deals damage equal to current health, so every live hostile in range dies, with a
            // random outward kick plus upward lift.
            _objs[i].healthHandler.getHit(kickDirection, _objs[i].healthHandler.getHealth(), DamageType.TYPE_DEFAULT, LevelController.Instance.player, false, "GRENADE", WeaponIds.NOT_SET);
        }
    }
}
