/*
 * Base class for an ad backend. Init copies ids and types from AdsConfig, builds the reverse
 * id-to-placement map, and then calls InitAdsPlugin, which a subclass overrides to start its ad
 * plugin. Subclasses report loads through OnAdsLoaded, OnAdsUnloaded and OnAllAdsLoaded, which
 * keep one list per type plus a combined list. IsAdsReady answers from the list that matches the
 * placement's configured type. Load, PlayAds, CloseAds, DestroyAds and the pause hooks do nothing
 * here.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AdsPlayer : MonoBehaviour
{
    public AdsConfig config;
    
    protected Dictionary<AdsPos, string> adsIdDict = new Dictionary<AdsPos, string>();
    /// <summary>
    /// Reverse of adsIdDict, so a plugin event that carries only an id can be turned back into a
    /// placement through GetPos.
    /// </summary>
    protected Dictionary<string, AdsPos> adsPosDict = new Dictionary<string, AdsPos>();
    protected Dictionary<AdsPos, AdsType> adsTypeDict = new Dictionary<AdsPos, AdsType>();

    protected List<AdsPos> adsLoaded = new List<AdsPos>();
    protected List<AdsPos> interstitialAdsLoaded = new List<AdsPos>();
    protected List<AdsPos> bannerLoaded = new List<AdsPos>();
    protected List<AdsPos> rewardedVideoLoaded = new List<AdsPos>();

    /// <summary>
    /// When several placements share one id, only the first one enumerated gets the reverse entry,
    /// and GetPos returns that placement for the id.
    /// </summary>
    public void Init(Action<AdsPos> onAdsPlayEnd, Action<AdsPos> onAdsClicked = null)
    {
        adsIdDict = config.Init();
        adsTypeDict = config.InitType ();
        ForeachAds ( pair =>  
        {
            if (!adsPosDict.ContainsKey(pair.Value))
            {
                adsPosDict.Add ( pair.Value, pair.Key );
            }
        } );

        InitAdsPlugin(onAdsPlayEnd, onAdsClicked);
    }

    protected virtual void InitAdsPlugin(Action<AdsPos> onAdsPlayEnd, Action<AdsPos> onAdsClicked = null)
    {

    }

    /// <summary>
    /// Interstitial and Banner go to their own lists; any other type, including the default Any, is
    /// filed as rewarded video. The placement is also added to the combined list, and no list gains
    /// duplicates.
    /// </summary>
    protected void OnAdsLoaded(AdsPos pos, AdsType type = AdsType.Any)
    {
        if (type == AdsType.Interstitial)
        {
            if (!interstitialAdsLoaded.Contains ( pos ))
            {
                interstitialAdsLoaded.Add ( pos );
            }
        }
        else if (type == AdsType.Banner)
        {
            if (!bannerLoaded.Contains ( pos ))
            {
                bannerLoaded.Add ( pos );
            }
        }
        else
        {
            if (!rewardedVideoLoaded.Contains(pos))
            {
                rewardedVideoLoaded.Add(pos);
            }
        }

        if (!adsLoaded.Contains(pos))
        {
            adsLoaded.Add(pos);
        }
    }

    protected void OnAdsUnloaded ( AdsPos pos, AdsType type = AdsType.Any )
    {
        if (type == AdsType.Interstitial)
        {
            if (interstitialAdsLoaded.Contains ( pos ))
            {
                interstitialAdsLoaded.Remove ( pos );
            }
        }
        else if (type == AdsType.Banner)
        {
            if (bannerLoaded.Contains ( pos ))
            {
                bannerLoaded.Remove ( pos );
            }
        }
        else
        {
            if (rewardedVideoLoaded.Contains ( pos ))
            {
                rewardedVideoLoaded.Remove ( pos );
            }
        }

        if (adsLoaded.Contains ( pos ))
        {
            adsLoaded.Remove ( pos );
        }
    }

    /// <summary>
    /// Marks every configured placement as loaded under the given type.
    /// </summary>
    protected void OnAllAdsLoaded(AdsType type = AdsType.Any)
    {
        foreach (var item in adsIdDict)
        {
            OnAdsLoaded ( item.Key, type );
        }
    }

    public string GetId(AdsPos pos)
    {
        return adsIdDict[pos];
    }

    public AdsPos GetPos(string id)
    {
        return adsPosDict[id];
    }

    public AdsType GetType(AdsPos pos)
    {
        return adsTypeDict[pos];
    }

    public virtual void Load(AdsPos pos, AdsType type = AdsType.Any)
    {

    }

    public void LoadAll()
    {
        foreach (var item in adsIdDict)
        {
            Load(item.Key, GetType(item.Key));
        }
    }

    public void ForeachAds(Action<KeyValuePair<AdsPos,string>> onPair)
    {
        foreach (var item in adsIdDict)
        {
            onPair ( item );
        }
    }

    /// <summary>
    /// The answer depends on the configured type, not on the type the load was reported with. For
    /// example, if FreeCoin is set to RewardedVideo but was reported with OnAdsLoaded(FreeCoin,
    /// AdsType.Interstitial), it sits in the interstitial list and this returns false. A placement
    /// with no type entry makes the lookup throw.
    /// </summary>
    public virtual bool IsAdsReady ( AdsPos pos )
    {
        AdsType type = adsTypeDict[pos];

        if (type == AdsType.Interstitial)
        {
            return interstitialAdsLoaded.Contains ( pos );
        }
        else if (type == AdsType.Banner)
        {
            return bannerLoaded.Contains ( pos );
        }
        else if (type == AdsType.RewardedVideo)
        {
            return rewardedVideoLoaded.Contains(pos);
        }
        else
        {
            return adsLoaded.Contains(pos);
        }
    }

    public virtual void PlayAds ( AdsPos pos )
    {

    }

    public virtual void CloseAds(AdsPos pos)
    {

    }

    public virtual void DestroyAds(AdsPos pos)
    {

    }

    /// <summary>
    /// Unity calls this with true when the app pauses and false when it resumes; subclasses react
    /// by overriding OnPaused and OnResumed.
    /// </summary>
    protected void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnPaused ();
        }
        else
        {
            OnResumed ();
        }
    }

    protected virtual void OnPaused() { }

    protected virtual void OnResumed() { }
}
