/*
 * Bursts a projectile into fragments when it touches the terrain layer or a level piece. It makes
 * sure the fragment and ground-explosion pools exist, fires NumberOfFrags pooled bullets in an
 * even ring around its forward direction, and places a ground explosion at the impact point.
 */
using UnityEngine;

public class FragBulletHandler : MonoBehaviour
{
    public int NumberOfFrags;
    public PoolIds FragId;
    public int FragsSpeed;
    public float FragDamage;
    public float SpawnDistance;

    private float scaledFragDamage;

    protected virtual void OnTriggerEnter(Collider otherCollider)
    {
        var terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        if (otherCollider.gameObject.layer == terrainLayer || otherCollider.GetComponent<LevelPiece>() != null)
        {
            var fragSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(FragId);
            // Pools are created on demand at their initial size, so getFromPool below has objects
            // to hand out.
            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(fragSpecs))
            {
                fragSpecs.poolSize = fragSpecs.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(fragSpecs);
            }

            spawnBullets();

            var explosionSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(PoolIds.POOLED_GROUND_EXPLOSION);
            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(explosionSpecs))
            {
                explosionSpecs.poolSize = explosionSpecs.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(explosionSpecs);
            }

            var groundExplosion = PoolConfig.getFromPool(PoolIds.POOLED_GROUND_EXPLOSION);
            groundExplosion.transform.localPosition = Vector3.zero;
            groundExplosion.transform.position = transform.position;
        }
    }

    private void spawnBullets()
    {
        // Damage is scaled by difficulty once per burst and passed to every fragment.
        scaledFragDamage = FragDamage * GameData.Instance.getDamageDifficultyMultiplier();
        
        for (int i = 0; i < NumberOfFrags; i++)
        {
            var frag = PoolConfig.getFromPool(FragId);
            frag.GetComponent<BulletHandler>().init(FragsSpeed, 0, scaledFragDamage, DamageType.TYPE_DEFAULT, gameObject);

            // Spacing is even around the forward direction: 4 frags give 0, 90, 180 and 270
            // degrees, and with 0 frags the loop never runs.
            float angle = i * 360f / NumberOfFrags;
            var direction = Quaternion.Euler(0, angle, 0) * transform.forward;
            // The target is one unit out along the fragment's direction at height 0.5, so it gives
            // the movement handler a heading rather than a distant destination.
            var target = transform.position + direction;
            target.y = 0.5f;
            
            // Each fragment starts SpawnDistance out along its own direction, at the same 0.5
            // height as its target.
            var spawnPosition = transform.position + direction.normalized * SpawnDistance;
            spawnPosition.y = 0.5f;
            frag.transform.position = spawnPosition;

            MovementHandler chosenMovementHandler = frag.GetComponent<MovementHandler>();
            if (chosenMovementHandler)
            {
                chosenMovementHandler.setTarget(target);
            }
        }
    }
}
