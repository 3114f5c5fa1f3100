/*
 * Drives a free-coins shop tile. Each frame, Update picks a visual state from the time since the
 * last claim, and ClaimButtonClicked grants coins and restarts the countdown. The claim timestamp
 * and claim count live in GameData, so all tile instances share them. The coin amount comes from a
 * tier chosen by player level, and updateVariables may replace those tiers with remote SWRVE
 * values on enable and after every scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One reward tier: players at or above PioneerLevel get this amount, and the claim path reads it
/// from the ObscuredInt copy.
/// </summary>
[System.Serializable]
public class FreeCoinsRewardScalling
{
    public int PioneerLevel;
    public int CoinsAmount;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CoinsAmountEncrypted;
}

public class ShopOfferwallTileHandler : MonoBehaviour
{

    public GameObject MoreText;
    public GameObject ClaimText;
    public GameObject FreeCoinsTimerFade;
    public Text FreeCoinsTimerText;
    public Text CurrencyAmountText;

    public List<FreeCoinsRewardScalling> RewardsScalling;
    public const long FreeCurrencyInterval = 24 * 60 * 60;

    //performance variables
    private int cachedPlayerLevel;
    /// <summary>
    /// Both cache fields start at zero, so a player level of zero returns index zero without
    /// searching.
    /// </summary>
    private int cachedRewardScallingIndex;

    void OnEnable()
    {
        for(int i = 0; i < RewardsScalling.Count; ++i)
        {
            RewardsScalling[i].CoinsAmountEncrypted = RewardsScalling[i].CoinsAmountEncrypted;
        }

        updateVariables();
        // The label is set once per enable, from the tier for the current level after the refresh
        // above.
        CurrencyAmountText.text = RewardsScalling[getScallingIndex()].CoinsAmountEncrypted.ToString();
        SceneManager.activeSceneChanged += updateVariables;
    }

    protected virtual void Update()
    {
        // Strict comparison: the free claim opens only once more than FreeCurrencyInterval has
        // passed since the last claim.
        if(Utils.getSystemTimestamp() > freeCurrencyClaimTimestamp + FreeCurrencyInterval)
        {
            setStateClaimForFree();
        }
        else if(canOfferWallBeShown())
        {
            setStateOfferwall();
        }
        else
        {
            setStateWaitForMore();
        }
    }

    public void ClaimButtonClicked()
    {
        // Repeats the Update check, so a click before the interval has passed grants nothing.
        if(Utils.getSystemTimestamp() > freeCurrencyClaimTimestamp + FreeCurrencyInterval)
        {
            int coinsAmount = RewardsScalling[getScallingIndex()].CoinsAmountEncrypted;
            GameData.Instance.addCoins(coinsAmount, "FreeCoins", true, null, true);
            // Resetting the timestamp to now starts the next countdown, which Update shows on the
            // following frame.
            freeCurrencyClaimTimestamp = Utils.getSystemTimestamp();

            claimFreeRewardCount++;

            GameData.Instance.savePlayerData(true);

            SWRVE.EventBuilder subVisited = new SWRVE.EventBuilder();
            subVisited.AddParam("amount", coinsAmount);
            SWRVE.SendEvent("shop.clickFreeCoins", subVisited);
        }
    }

    bool canOfferWallBeShown()
    {
        AdsManager.inst.IsAdsReady(AdsPos.FreeChest);
        return false;
    }

    long freeCurrencyClaimTimestamp
    {
        get { return GameData.Instance.ShopFreeCoinsClaimTimestamp; }
        set { GameData.Instance.ShopFreeCoinsClaimTimestamp = value; }
    }

    int claimFreeRewardCount
    {
        get { return GameData.Instance.ShopFreeCoinsClaimedCount; }
        set { GameData.Instance.ShopFreeCoinsClaimedCount = value; }
    }

    void setStateClaimForFree()
    {
        MoreText.SetActive(false);
        ClaimText.SetActive(true);
        CurrencyAmountText.gameObject.SetActive(true);
        FreeCoinsTimerFade.SetActive(false);
    }

    void setStateOfferwall()
    {
        MoreText.SetActive(true);
        ClaimText.SetActive(false);
        CurrencyAmountText.gameObject.SetActive(false);
        FreeCoinsTimerFade.SetActive(false);
    }

    void setStateWaitForMore()
    {
        MoreText.SetActive(false);
        ClaimText.SetActive(false);
        CurrencyAmountText.gameObject.SetActive(true);
        FreeCoinsTimerFade.SetActive(true);

        // Elapsed time is subtracted from the interval: a claim 3600 seconds ago leaves 82800,
        // shown as 23 hours.
        long remainingTime = FreeCurrencyInterval - (Utils.getSystemTimestamp() - freeCurrencyClaimTimestamp);
        FreeCoinsTimerText.text = Utils.timeInSecondsToHMS(remainingTime, false);
    }

    /// <summary>
    /// Expects RewardsScalling sorted by ascending PioneerLevel, and returns the last tier whose
    /// level the player has reached.
    /// </summary>
    int getScallingIndex()
    {
        int playerLevel = GameData.Instance.getPlayerLevel();

        //if there is no change then it is not needed to search for index one more time, just use previous one
        if(playerLevel == cachedPlayerLevel)
            return cachedRewardScallingIndex;

        int  rewardScallingIndex = 0;

        // With levels 1, 5 and 10 and player level 7, the count reaches 2 before 10 stops the
        // loop, giving index 1. A player below level 1 gets index 0 through the Max clamp.
        for(int i = 0; i < RewardsScalling.Count; ++i)
        {
            if(RewardsScalling[i].PioneerLevel <= playerLevel)
            {
                rewardScallingIndex++;
            }
            else
            {
                // The cache is written only here, when a higher tier stops the loop; if every tier
                // is reached, the next call searches again.
                cachedPlayerLevel = playerLevel;
                cachedRewardScallingIndex = Mathf.Max(0, rewardScallingIndex - 1);
                break;
            }
        }

        return Mathf.Max(0, rewardScallingIndex - 1);
    }

    void updateVariables()
    {
        int[] pioneerLevels = SWRVE.GetResourceAttributeArray<int>("FreeCoins", "PioneerLevel", RewardsScalling.Select(x => x.PioneerLevel).ToArray());
        int[] coinsValue = SWRVE.GetResourceAttributeArray<int>("FreeCoins", "CoinsAmount", RewardsScalling.Select(x => x.CoinsAmount).ToArray());

        int length = pioneerLevels.Length;
        // The list is rebuilt only when both arrays are non-empty and the same length; otherwise
        // the existing tiers stay.
        if((length != 0) && (coinsValue.Length == length))
        {
            RewardsScalling = new List<FreeCoinsRewardScalling>();
            for(int i = 0; i < length; ++i)
            {
                RewardsScalling.Add(new FreeCoinsRewardScalling());
                RewardsScalling[i].PioneerLevel = pioneerLevels[i];
                RewardsScalling[i].CoinsAmount = coinsValue[i];
                RewardsScalling[i].CoinsAmountEncrypted = RewardsScalling[i].CoinsAmount;
            }
        }
    }

    /// <summary>
    /// Matches the SceneManager.activeSceneChanged signature, so the refresh reruns on every scene
    /// switch.
    /// </summary>
    void updateVariables(Scene src, Scene dst)
    {
        updateVariables();
    }
}
