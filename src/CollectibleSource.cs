/*
 * Turns the death of its object, or a direct call, into dropped coins or gems. A random count
 * between minSpawnCount and maxSpawnCount is split into small, medium and large coins (values 1,
 * 5, 10) using the player's coin frequency table. The coin mix is then adjusted so its value
 * follows a per-source multiplier read through SWRVE.GetResourceAttribute. Each collectible is
 * taken from its pool, which CollectibleSourcesPoolHandler fills on first use, or loaded from
 * Resources when the pool yields nothing. It is then tagged with this source's coinSource and
 * currencyType. The count fields are reset at the start of every drop and shared by the counting,
 * multiplier and spawning steps.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class CollectibleSource : MonoBehaviour
{
    public int minSpawnCount = 1;
    public int maxSpawnCount = 1;

    public CoinsSources coinSource;
    public GameCurrency currencyType;

    public float dropChance = 1f;

    private float coinsMultiplierFromObjectives = 1.0f;
    private float coinsMultiplierFromEnemies = 1.0f;

    private HealthHandler _healthHandler;

    private int smallCoinsValue = 1;
    private int mediumCoinsValue = 5;
    private int largeCoinsValue = 10;
    
    private int smallCoins = 0;
    private int mediumCoins = 0;
    private int largeCoins = 0;

    private int gems;

    private CollectibleSourcesPoolHandler CollectiblePooler;

    /// <summary>
    /// Both multipliers default to 1, which leaves coin values unchanged when no attribute is
    /// found.
    /// </summary>
    private void Awake()
    {
        _healthHandler = GetComponent<HealthHandler>();
        coinsMultiplierFromObjectives = SWRVE.GetResourceAttribute<float>("Gameplay", "CoinsMultiplierForObjectives", 1f);
        coinsMultiplierFromEnemies = SWRVE.GetResourceAttribute<float>("Gameplay", "CoinsMultiplierForEnemies", 1f);
        CollectiblePooler = LevelController.Instance.gameObject.GetComponent<CollectibleSourcesPoolHandler>();
    }
    /// <summary>
    /// In a live-event session the source switches itself off and registers no death callback, so
    /// it never drops.
    /// </summary>
    private void OnEnable()
    {
        if (GameData.Instance.isLiveEventSession())
        {
            this.enabled = false;
            return;
        }

        if (_healthHandler)
        {
            _healthHandler.addOnDeathCallback(onDeath);
        }
    }
    
    public void spawnCollectibles(Transform container, Vector3 center)
    {
        smallCoins = 0;
        mediumCoins = 0;
        largeCoins = 0;
        gems = 0;
        // Unity's int Random.Range excludes its upper bound, so the +1 makes maxSpawnCount
        // reachable: 1 and 3 yield 1, 2 or 3.
        int spawnCount = UnityEngine.Random.Range(minSpawnCount, maxSpawnCount + 1);
        // Gems skip the coin split and the multiplier; there is one gem object per count.
        if (currencyType == GameCurrency.GEMS)
        {
            spawnGems(container, center, spawnCount);
            return;
        }
        countCoins(spawnCount);
        countCoinsWithMultiplier();
        spawnCoins(container, center);
    }
    /// <summary>
    /// Credits the value a drop would give straight to GameData without spawning anything; 5 and 10
    /// are the medium and large coin values.
    /// </summary>
    public void collectCollectiblesImmidietaly()
    {
        smallCoins = 0;
        mediumCoins = 0;
        largeCoins = 0;
        gems = 0;
        int spawnCount = UnityEngine.Random.Range(minSpawnCount, maxSpawnCount + 1);
        if (currencyType == GameCurrency.GEMS)
        {
            GameData.Instance.recordCollectible(currencyType, spawnCount, coinSource);
            return;
        }
        countCoins(spawnCount);
        countCoinsWithMultiplier();
        GameData.Instance.recordCollectible(currencyType, smallCoins + mediumCoins * 5 + largeCoins * 10, coinSource);
    }
    /// <summary>
    /// Unhooking onDeath before spawning keeps this source from dropping gems again on a later
    /// death.
    /// </summary>
    private void spawnGems(Transform container, Vector3 center, int spawnCount)
    {
        gems = spawnCount;

        if (_healthHandler)
        {
            _healthHandler.removeOnDeathCallback(onDeath);
        }
        for (int i = 0; i < gems; i++)
        {
            spawnCollectible(container, center, PoolIds.POOLED_COLLECTIBLE_GEM);
        }
    }
    /// <summary>
    /// Each draw adds one coin: a roll below SmallCoinFrequency is small, below small plus medium
    /// is medium, otherwise large. With frequencies 6, 3 and 1 that is about 60%, 30% and 10%.
    /// </summary>
    private void countCoins(int spawnCount)
    {
        for (int i = 0; i < spawnCount; i++)
        {
            if (currencyType == GameCurrency.COINS)
            {
                CoinsValueAtPlayerLevel coinsValueFrequencies = GameData.Instance.getCoinsValueFrequencies();
                var probabilitySpawnCoin = UnityEngine.Random.Range(0,
                    coinsValueFrequencies.SmallCoinFrequency + coinsValueFrequencies.MediumCoinFrequency +
                    coinsValueFrequencies.LargeCoinFrequency);
                if (probabilitySpawnCoin < coinsValueFrequencies.SmallCoinFrequency)
                {
                    smallCoins++;
                }
                else if (probabilitySpawnCoin < coinsValueFrequencies.SmallCoinFrequency +
                                                coinsValueFrequencies.MediumCoinFrequency)
                {
                    mediumCoins++;
                }
                else
                {
                    largeCoins++;
                }
            }
            else if (currencyType == GameCurrency.GEMS)
            {
                gems++;
            }
        }
    }

    /// <summary>
    /// Makes the coin value match the multiplied total by adding or removing coins, largest first.
    /// E.g. 7 value at x1.5 gives 10.5; floor of the 3.5 difference is 3, added as three small
    /// coins. With a multiplier below 1 the counts are rebuilt from the lower total, largest first.
    /// </summary>
    private void countCoinsWithMultiplier()
    {
        var coins = smallCoins * smallCoinsValue + mediumCoins * mediumCoinsValue + largeCoins * largeCoinsValue;
        var coinsWithMultiplier = GetValueWithMultiplier(coins);
        var sum = Mathf.FloorToInt(Mathf.Abs(coinsWithMultiplier - coins));
        var sign = Math.Sign(coinsWithMultiplier - coins);
        // The counts are rebuilt from the reduced total, largest coin first. E.g. 16 (one of each
        // coin) at x0.5 is 8, so the difference is 8 and 8 remains: 0 large, 1 medium, 3 small.
        // Flooring the difference rounds the reduced total up, so 7 at x0.5 leaves 4.
        if (sign < 0 && sum > 0)
        {
            var remaining = coins - sum;
            largeCoins = remaining / largeCoinsValue;
            remaining -= largeCoins * largeCoinsValue;
            mediumCoins = remaining / mediumCoinsValue;
            remaining -= mediumCoins * mediumCoinsValue;
            smallCoins = remaining / smallCoinsValue;
            return;
        }
        // When the total grows, the difference is spent greedily: 17 extra adds one large, one
        // medium and two small coins. A sign of 0 means the difference is 0 and nothing changes.
        // Because smallCoinsValue is 1, every remainder is used up.
        while (sum > 0)
        {
            if (sum >= largeCoinsValue)
            { 
                sum -= largeCoinsValue;
                largeCoins += sign;
            } 
            else if (sum >= mediumCoinsValue)
            {
                sum -= mediumCoinsValue;
                mediumCoins += sign;
            }
            else if (sum >= smallCoinsValue)
            {
                sum -= smallCoinsValue;
                smallCoins += sign;
            }
        }
    }
    
    /// <summary>
    /// Mandatory and bonus objectives share one multiplier and enemies use the other; any other
    /// source returns the value unchanged.
    /// </summary>
    private float GetValueWithMultiplier(float value)
    {
        if (coinSource.Equals(CoinsSources.SOURCE_MANDATORY_OBJECTIVE) ||
            coinSource.Equals(CoinsSources.SOURCE_BONUS_OBJECTIVE))
        {
            value *= coinsMultiplierFromObjectives;
        }

        if (coinSource.Equals(CoinsSources.SOURCE_ENEMY))
        {
            value *= coinsMultiplierFromEnemies;
        }

        return value;
    }
    private void spawnCoins(Transform container, Vector3 center)
    {
        for (int i = 0; i < smallCoins; i++)
        {
            spawnCollectible(container, center, PoolIds.POOLED_COLLECTIBLE_COIN_SMALL);
        }
        for (int i = 0; i < mediumCoins; i++)
        {
            spawnCollectible(container, center, PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM);
        }
        for (int i = 0; i < largeCoins; i++)
        {
            spawnCollectible(container, center, PoolIds.POOLED_COLLECTIBLE_COIN_LARGE);
        }
    }
    /// <summary>
    /// Every collectible of a drop starts at the same center point.
    /// </summary>
    void spawnCollectible(Transform container, Vector3 center, PoolIds ObjectPoolId)
    {
        Vector3 cachedPosition = center;
        GameObject collectible = instantiateCollectible(cachedPosition, ObjectPoolId);
        initCollectible(container, collectible);
    }
    /// <summary>
    /// worldPositionStays true keeps the position just set while the object moves under container.
    /// </summary>
    private void initCollectible(Transform container, GameObject obj)
    {
        CollectibleHandler collectibleHandler = obj.GetComponent<CollectibleHandler>();
        collectibleHandler.coinSource = coinSource;
        collectibleHandler.currencyType = currencyType;
        obj.transform.SetParent(container, true);
    }

    /// <summary>
    /// Drops a single randomly sized coin or a gem, with no count or multiplier applied.
    /// </summary>
    public void spawnOneCollectible(Transform container, Vector3 center)
    {
        Vector3 cachedPosition = center;
        GameObject collectible = instantiateRandomCollectible(cachedPosition);
        CollectibleHandler collectibleHandler = collectible.GetComponent<CollectibleHandler>();
        collectibleHandler.coinSource = coinSource;
        collectibleHandler.currencyType = currencyType;
        collectible.transform.SetParent(container, true);
    }

    /// <summary>
    /// Fills the pool for this id if that has not happened yet, then takes an object from it. When
    /// the pool yields null, the prefab for the id is loaded from Resources and instantiated. That
    /// object is flagged DestroyInsteadOfDisabling because it does not come from the pool.
    /// </summary>
    private GameObject instantiateCollectible(Vector3 position, PoolIds ObjectPoolId)
    {
        if (CollectiblePooler != null)
        {
            CollectiblePooler.PoolInit(ObjectPoolId);
        }
        GameObject collectible = ListConfig<PoolSpecs, PoolIds>.getFromPool(ObjectPoolId);
        if (collectible == null )
        {
            String path = "";
            switch (ObjectPoolId)
            {
                case PoolIds.POOLED_COLLECTIBLE_COIN_SMALL:
                    path = "Prefabs/3dCoinSmall";
                    break;
                case PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM:
                    path = "Prefabs/3dCoinMedium";
                    break;
                case PoolIds.POOLED_COLLECTIBLE_COIN_LARGE:
                    path = "Prefabs/3dCoinLarge";
                    break;
                case PoolIds.POOLED_COLLECTIBLE_GEM:
                    path = path = "Prefabs/3dgem";
                    break;
            }
            collectible = Instantiate((GameObject)Resources.Load(path), position, transform.rotation);
            collectible.GetComponent<CollectibleHandler>().DestroyInsteadOfDisabling = true;
        }
        else
        {
            collectible.transform.position = position;
            collectible.transform.rotation = transform.rotation;
        }
        return collectible;
    }

    /// <summary>
    /// Uses the same frequency split as countCoins; a currency other than coins or gems keeps the
    /// small coin.
    /// </summary>
    private GameObject instantiateRandomCollectible(Vector3 position)
    {
        PoolIds poolID = PoolIds.POOLED_COLLECTIBLE_COIN_SMALL;
        if (currencyType == GameCurrency.COINS)
        {
            CoinsValueAtPlayerLevel coinsValueFrequencies = GameData.Instance.getCoinsValueFrequencies();
            var probabilitySpawnCoin = UnityEngine.Random.Range(0,
                coinsValueFrequencies.SmallCoinFrequency + coinsValueFrequencies.MediumCoinFrequency +
                coinsValueFrequencies.LargeCoinFrequency);
            if (probabilitySpawnCoin < coinsValueFrequencies.SmallCoinFrequency)
            {
                poolID = PoolIds.POOLED_COLLECTIBLE_COIN_SMALL;
            }
            else if (probabilitySpawnCoin < coinsValueFrequencies.SmallCoinFrequency +
                                            coinsValueFrequencies.MediumCoinFrequency)
            {
                poolID = PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM;
            }
            else
            {
                poolID = PoolIds.POOLED_COLLECTIBLE_COIN_LARGE;
            }
        }
        else if (currencyType == GameCurrency.GEMS)
        {
            poolID = PoolIds.POOLED_COLLECTIBLE_GEM;
        }
        return instantiateCollectible(position, poolID);
    }

    /// <summary>
    /// Nothing drops once all mandatory objectives are complete. Random.value lies in [0, 1], so a
    /// dropChance of 1 or more always drops; a coin boost of 0.5 turns 0.4 into 0.6. The drop is
    /// placed under the parent, one unit above this object.
    /// </summary>
    private void onDeath(GameObject go)
    {
        if(MissionController.Instance.AreAllMandatoryObjectivesCompleted())
            return;
        if (currencyType == GameCurrency.COINS && GameData.Instance.CoinsDropRateBoost > 0)
        {
            dropChance *= (1 + GameData.Instance.CoinsDropRateBoost);
        }
        if (UnityEngine.Random.value <= dropChance)
        {
            spawnCollectibles(transform.parent, transform.position + Vector3.up);
        }
    }
}
