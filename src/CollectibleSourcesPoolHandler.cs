/*
 * Fills each collectible pool at most once per handler, with one flag per pool id recording
 * whether its elements have been added. Start fills the three coin pools. The gem pool is filled
 * on first request, which CollectibleSource makes before each take from a pool.
 */
using UnityEngine;

public class CollectibleSourcesPoolHandler : MonoBehaviour
{
    bool IsSmallCoinPoolCreated;
    bool IsMediumCoinPoolCreated;
    bool IsLargeCoinPoolCreated;
    bool IsGemPoolCreated;

    private void Start()
    {
        PoolInit(PoolIds.POOLED_COLLECTIBLE_COIN_SMALL);
        PoolInit(PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM);
        PoolInit(PoolIds.POOLED_COLLECTIBLE_COIN_LARGE);
    }
    /// <summary>
    /// Ids other than the four collectible pools are ignored.
    /// </summary>
    public void PoolInit(PoolIds ObjectPoolId)
    {
        switch (ObjectPoolId)
        {
            case PoolIds.POOLED_COLLECTIBLE_COIN_SMALL:
                PoolInitialization(ref IsSmallCoinPoolCreated, ObjectPoolId);
                break;
            case PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM:
                PoolInitialization(ref IsMediumCoinPoolCreated, ObjectPoolId);
                break;
            case PoolIds.POOLED_COLLECTIBLE_COIN_LARGE:
                PoolInitialization(ref IsLargeCoinPoolCreated, ObjectPoolId);
                break;
            case PoolIds.POOLED_COLLECTIBLE_GEM:
                PoolInitialization(ref IsGemPoolCreated, ObjectPoolId);
                break;
        }
    }
    /// <summary>
    /// The flag comes by ref so the chosen field itself is set; poolSize is reset to
    /// initialPoolSize before elements are added.
    /// </summary>
    private void PoolInitialization(ref bool IsPoolCreated, PoolIds ObjectPoolId)
    {
        if (IsPoolCreated == false)
        {
            var Specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(ObjectPoolId); 
            Specs.poolSize = Specs.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(Specs); ;
            IsPoolCreated = true;
        }
    }

}
