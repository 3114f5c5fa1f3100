/*
 * Runs a shop tile that grants free gems or free coins, chosen by IsFreeGems, after a countdown
 * whose remaining seconds come from ZalviToServer.RefreshShopTime. OnEnable fetches that value
 * into _restTime and starts a coroutine. Once per second the coroutine calls updateState and then
 * lowers _restTime by one, and updateState switches the tile between the blocked, watch-ad and
 * claim layouts. ClaimButtonClicked asks the server again before granting anything. If the time is
 * up, it plays a rewarded ad when one is ready, or grants the amount directly. It then stores
 * timestamps in GameData, saves, and calls ClearTime, which reloads _restTime. The amount comes
 * from ShopItem, which Awake fills from the first gems or coins entry in the shop config.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ShopRewardedVideoTileHandler : MonoBehaviour
{

    public GameObject VideoImage;
    public Text WatchAdText;
    public GameObject TileFade;
    /// <summary>
    /// Shows the remaining seconds, and updateState sets it only in the blocked state.
    /// </summary>
    public LightweightMaskTimer LightweightMaskTimer;
    public Text CurrencyAmountText;
    public ShopItem ShopItem;

    /// <summary>
    /// Chooses the currency in every branch: the amount granted, the server reward type, the ad
    /// slot and the GameData fields behind the properties below.
    /// </summary>
    public bool IsFreeGems;
    /// <summary>
    /// getScallingIndex stops at the first entry whose PioneerLevel is above the player's level, so
    /// entries are expected in ascending PioneerLevel order.
    /// </summary>
    public List<FreeCoinsRewardScalling> RewardsScalling;

    /// <summary>
    /// Holds the remaining seconds from the last server reply. The coroutine lowers it once per
    /// second, so it can drop below zero, and any value of zero or less means the reward can be
    /// claimed.
    /// </summary>
    private long _restTime = 0;
    /// <summary>
    /// Set while a claim request is in flight and cleared by either callback of that request.
    /// </summary>
    private bool _claimPending;

    /// <summary>
    /// Static, so all tiles share one value: one day in seconds until Awake replaces it from remote
    /// config.
    /// </summary>
    public static long FreeCurrencyInterval = 60 * 60 * 24;

    private int cachedPlayerLevel = 0;
    private int cachedRewardScallingIndex = 0;

    protected virtual void Awake()
    {
        // The remote value falls back to the current one, and because the field is static each
        // Awake rewrites it for every instance.
        FreeCurrencyInterval = SWRVE.GetResourceAttribute("FreeCurrency", "Interval", FreeCurrencyInterval);

        if (IsFreeGems)
        {
            // Uses only the count of the first reward in the first config entry. When the list is
            // empty, the ShopItem keeps the amount it already had.
            if (GiftNaviBar.inst.shopConfig.shop_gems.Length > 0)
            {
                ShopItem.GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[0].rewards[0].count;
            }
            CurrencyAmountText.text = currencyAmount.ToString();
        }
        else
        {
            if (GiftNaviBar.inst.shopConfig.shop_coins.Length > 0)
            {
                ShopItem.CoinsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_coins[0].rewards[0].count;
            }
        }
    }

    void OnEnable()
    {
        // Set again on every enable, so the coin tile shows its amount here too.
        CurrencyAmountText.text = currencyAmount.ToString();
        if (IsFreeGems)
        {
            // The reply carries the remaining seconds as text in result.data, and long.Parse
            // throws FormatException on anything that is not a whole number.
            ZalviToServer.inst.RefreshShopTime(DailyRewardType.Gem, 1, false, (result) =>
            {
                _restTime = long.Parse(result.data);
                // The reply may arrive after the tile was hidden, and Unity refuses to start a
                // coroutine on an inactive object.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(coroutineUpdate());
                }
            }, null);
        }
        else
        {
            ZalviToServer.inst.RefreshShopTime(DailyRewardType.Coin, 1, false, (result) =>
            {
                _restTime = long.Parse(result.data);
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(coroutineUpdate());
                }
            }, null);
        }
    }

    void OnDisable()
    {
        // Ends the countdown loop, so each enable runs only one loop.
        StopAllCoroutines();
    }

    /// <summary>
    /// Counts the entries whose PioneerLevel is at or below the player level and returns that count
    /// minus one, clamped to zero. With levels [1,5,10] and player level 7, two entries pass, the
    /// third breaks, and (7, 1) is cached and 1 returned. At level 12 all three pass, the loop ends
    /// without a break, and 2 is returned without caching.
    /// </summary>
    int getScallingIndex()
    {
        int playerLevel = GameData.Instance.getPlayerLevel();
        if (playerLevel == cachedPlayerLevel)
        {
            return cachedRewardScallingIndex;
        }
        int index = 0;
        for (int i = 0; i < RewardsScalling.Count; i++)
        {
            if (RewardsScalling[i].PioneerLevel <= playerLevel)
            {
                index++;
            }
            else
            {
                cachedPlayerLevel = playerLevel;
                cachedRewardScallingIndex = Mathf.Max(0, index - 1);
                break;
            }
        }
        return Mathf.Clamp(index - 1, 0, int.MaxValue);
    }

    void updateVariables() {
        // The current list supplies the fallback arrays, so without remote data the values stay as
        // they were.
        int[] pioneerLevels = SWRVE.GetResourceAttributeArray("FreeCoins", "PioneerLevel", RewardsScalling.Select(x => x.PioneerLevel).ToArray());
        int[] coinAmounts = SWRVE.GetResourceAttributeArray("FreeCoins", "CoinsAmount", RewardsScalling.Select(x => x.CoinsAmount).ToArray());
        int len = pioneerLevels.Length;
        // The list is rebuilt only when both remote arrays are non-empty and of equal length.
        // Otherwise the inspector list stays.
        if (len > 0 && coinAmounts.Length == len)
        {
            RewardsScalling = new List<FreeCoinsRewardScalling>();
            for (int i = 0; i < len; i++)
            {
                RewardsScalling.Add(new FreeCoinsRewardScalling());
                RewardsScalling[i].PioneerLevel = pioneerLevels[i];
                RewardsScalling[i].CoinsAmount = coinAmounts[i];
                // The encrypted field is filled from the plain value just set.
                RewardsScalling[i].CoinsAmountEncrypted = RewardsScalling[i].CoinsAmount;
            }
        }
    }

    private IEnumerator coroutineUpdate()
    {
        // The loop ends on its own once the tile leaves the active hierarchy.
        while (gameObject.activeInHierarchy)
        {
            // Runs before the wait, so the correct layout appears at once instead of a second
            // later.
            updateState();
            yield return CoroutineUtils.Realtime.WaitFor1000Ms;
            // Counting locally can drift from the server, and the next enable or claim replaces
            // the value with a fresh reply.
            _restTime--;
        }
    }

    /// <summary>
    /// Any non-positive remaining time unlocks the tile. It shows the ad prompt when the tile's own
    /// ad slot (coins or gems) is ready, and a plain claim otherwise.
    /// </summary>
    void updateState(int timestampAddValue = 0)
    {
        if (_restTime <= 0L)
        {
            if (_restTime <= 0L)
            {
                if (AdsManager.inst.IsAdsReady(IsFreeGems ? AdsPos.FreeGem : AdsPos.FreeCoin))
                {
                    setStateWatchAd();
                    return;
                }
            }
            setStateClaimForFree();
        }
        else
        {
            setStateBlocked();
            long remain = _restTime;
            // The timer is updated only when the stored claim timestamp lies before the current
            // system time.
            if (freeCurrencyClaimTimestamp < Utils.getSystemTimestamp())
            {
                // Mathf.Clamp works on floats here, so the long is converted to float and
                // negatives become zero.
                LightweightMaskTimer.SetTime(Mathf.Clamp(remain, 0, float.MaxValue));
            }
        }
    }

    public virtual void ClaimButtonClicked()
    {
        // TileFade is active only in the blocked state, so clicks during the wait are ignored, as
        // are clicks while an earlier claim waits for the server.
        if (!TileFade.gameObject.activeSelf && !_claimPending)
        {
            _claimPending = true;
            // The server decides. A positive reply only updates _restTime and grants nothing, and
            // the coroutine shows the blocked layout on its next tick.
            ZalviToServer.inst.RefreshShopTime(IsFreeGems ? DailyRewardType.Gem : DailyRewardType.Coin, 1, false, (result) =>
            {
                _claimPending = false;
                _restTime = long.Parse(result.data);
                if (_restTime <= 0L)
                {
                    if (AdsManager.inst.IsAdsReady(IsFreeGems ? AdsPos.FreeGem : AdsPos.FreeCoin))
                    {
                        // The reward is granted only when the ad completes. If no ad can play,
                        // onNoAds only refreshes the layout.
                        AdsManager.inst.PlayAds(IsFreeGems ? AdsPos.FreeGem : AdsPos.FreeCoin, delegate ()
                        {
                            if (IsFreeGems)
                            {
                                GameData.Instance.addGems(currencyAmount, "FreeGems", true, null, true);
                            }
                            else
                            {
                                GameData.Instance.addCoins(currencyAmount, "FreeCoins", true, null, true);
                            }
                            // One timestamp is stored as both the claim time and the video-watch
                            // time.
                            long time = Utils.getSystemTimestamp();
                            freeCurrencyClaimTimestamp = time;
                            rewardedVideoWatchTimestamp = time;
                            GameData.Instance.RecordPotencialRewardedVideo();
                            GameData.Instance.RecordRewardedVideoWatch();
                            GameData.Instance.savePlayerData();
                            // Passes true as the third argument and uses the reply as the new
                            // remaining time, redrawing at once.
                            ClearTime();
                        }, onNoAds: delegate
                        {
                            updateState();
                        });
                    }
                    else
                    {
                        // Reached when the time is up but no ad is ready, so the amount is granted
                        // without a video.
                        if (IsFreeGems)
                        {
                            GameData.Instance.addGems(currencyAmount, "FreeGems", true, null, true);
                        }
                        else
                        {
                            GameData.Instance.addCoins(currencyAmount, "FreeCoins", true, null, true);
                        }
                        freeCurrencyClaimTimestamp = Utils.getSystemTimestamp();
                        // Only this no-ad path raises the claim count. The ad path records video
                        // statistics instead.
                        claimFreeRewardCount++;
                        GameData.Instance.savePlayerData();
                        ClearTime();
                    }
                }
            }, () => _claimPending = false);
        }
    }

    void ClearTime()
    {
        ZalviToServer.inst.RefreshShopTime(IsFreeGems ? DailyRewardType.Gem : DailyRewardType.Coin, 1, true, (result) =>
        {
            _restTime = long.Parse(result.data);
            updateState();
        }, null);
    }

    protected int currencyAmount
    {
        get
        {
            if (IsFreeGems)
            {
                return (int)ShopItem.GemsAmountEncrypted;
            }
            return (int)ShopItem.CoinsAmountEncrypted;
        }
    }
    /// <summary>
    /// This and the next two properties send reads and writes to the gem or coin field in GameData,
    /// which lets one class serve both tiles.
    /// </summary>
    protected long freeCurrencyClaimTimestamp
    {
        get
        {
            if (IsFreeGems)
            {
                return GameData.Instance.ShopFreeGemsClaimTimestamp;
            }
            else
            {
                return GameData.Instance.ShopFreeCoinsClaimTimestamp;
            }
        }
        set
        {
            if (IsFreeGems)
                GameData.Instance.ShopFreeGemsClaimTimestamp = value;
            else
                GameData.Instance.ShopFreeCoinsClaimTimestamp = value;
        }
    }

    protected long rewardedVideoWatchTimestamp
    {
        get
        {
            if (IsFreeGems)
            {
                return GameData.Instance.ShopRewardedVideoGemsTimestamp;
            }
            else
            {
                return GameData.Instance.ShopRewardedVideoCoinsTimestamp;
            }
        }
        set
        {
            if (IsFreeGems)
                GameData.Instance.ShopRewardedVideoGemsTimestamp = value;
            else
                GameData.Instance.ShopRewardedVideoCoinsTimestamp = value;
        }
    }

    protected int claimFreeRewardCount
    {
        get
        {
            if (IsFreeGems)
            {
                return GameData.Instance.ShopFreeGemsClaimedCount;
            }
            else
            {
                return GameData.Instance.ShopFreeCoinsClaimedCount;
            }
        }
        set
        {
            if (IsFreeGems)
                GameData.Instance.ShopFreeGemsClaimedCount = value;
            else
                GameData.Instance.ShopFreeCoinsClaimedCount = value;
        }
    }

    void setStateWatchAd()
    {
        // A hidden TileFade is what lets ClaimButtonClicked accept a click.
        TileFade.SetActive(false);
        WatchAdText.gameObject.SetActive(true);
        WatchAdText.text = Localizer.text("SHOP_WATCH_AD");
        VideoImage.SetActive(true);
    }

    void setStateClaimForFree()
    {
        TileFade.SetActive(false);
        WatchAdText.gameObject.SetActive(true);
        WatchAdText.text = Localizer.text("SHOP_CLAIM");
        // Like the ad layout, except the video icon is hidden and the label reads as a plain
        // claim.
        VideoImage.SetActive(false);
    }

    void setStateBlocked()
    {
        // An active TileFade makes ClaimButtonClicked ignore clicks.
        TileFade.SetActive(true);
        WatchAdText.gameObject.SetActive(false);
        VideoImage.SetActive(false);
    }

}
