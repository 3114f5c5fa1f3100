/*
 * Shows ads for the game. A caller passes PlayAds a placement and callbacks, the manager stores
 * wrappers around them keyed by placement, and then it asks the AdsPlayer to show the ad. The
 * player reports finish and click back through OnAdsFinished and OnAdsClicked, which Awake hands
 * to it, and each wrapper runs the game's callback and then reports to AnalyzeManager. In the
 * Windows editor no ad is shown and placements always count as ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager inst;
    public AdsPlayer player;
    public string test;
    Dictionary<AdsPos, Action> adsPlayedActionDict = new Dictionary<AdsPos, Action>();
    Dictionary<AdsPos, Action> adsClickedActionDict = new Dictionary<AdsPos, Action>();
    AdsPos played;
    public LinkAds linkAds;

    /// <summary>
    /// Sets the static instance each time it wakes, and gives the player the two report methods
    /// before anything can call PlayAds.
    /// </summary>
    void Awake ()
    {

        inst = this;

        if (player != null)
        {
            player.Init ( OnAdsFinished, OnAdsClicked );
        }
    }

    public void PlayAds ( AdsPos pos, Action onAdFinished = null, Action onAdClicked = null, Action onNoAds = null )
    {
        // In the Windows editor the finish callback runs at once; no readiness check, player call
        // or analytics event happens.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (onAdFinished != null)
            {
                onAdFinished ();
            }
            return;
        }

        if (!IsAdsReady ( pos ))
        {
            Debug.LogError ( "Ads is not ready!" );
            if (onNoAds != null)
            {
                onNoAds();
            }
            return;
        }

        // Either branch leaves one wrapper per placement, so a new PlayAds for a placement
        // replaces the callbacks of any earlier call for it.
        if (adsPlayedActionDict.ContainsKey ( pos ))
        {
            adsPlayedActionDict[pos] = () => 
            {
                if (onAdFinished != null)
                {
                    onAdFinished ();
                }
                AnalyzeManager.inst.OnAdComplete ( pos.ToString () );
            };
        }
        else
        {
            adsPlayedActionDict.Add ( pos, () => 
            {
                if (onAdFinished != null)
                {
                    onAdFinished ();
                }
                AnalyzeManager.inst.OnAdComplete ( pos.ToString () );
            } );
        }

        if (adsClickedActionDict.ContainsKey(pos))
        {
            adsClickedActionDict[pos] = () =>
            {
                if (onAdClicked != null)
                {
                    onAdClicked();
                }
                AnalyzeManager.inst.OnAdClicked ( pos.ToString () );
            };
        }
        else
        {
            adsClickedActionDict.Add(pos, ()=> 
            {
                if (onAdClicked != null)
                {
                    onAdClicked();
                }
                AnalyzeManager.inst.OnAdClicked ( pos.ToString () );
            });
        }

        player.PlayAds ( pos );
        played = pos;
        Debug.LogWarning ( "PlayAds " + pos );
        AnalyzeManager.inst.OnAdPlay(pos.ToString());
    }

    /// <summary>
    /// Entries are not removed after they run, so a second finish report for the same placement
    /// runs the same wrapper again.
    /// </summary>
    void OnAdsFinished ( AdsPos pos )
    {
        if (adsPlayedActionDict.ContainsKey ( pos ))
        {
            adsPlayedActionDict[pos] ();
        }
    }

    void OnAdsClicked ( AdsPos pos )
    {
        if (adsClickedActionDict.ContainsKey(pos))
        {
            adsClickedActionDict[pos]();
        }
    }

    public bool IsAdsReady ( AdsPos pos )
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return true;
        }
        return player.IsAdsReady ( pos );
    }

    public void ToggleLinkAd ( bool isOpen )
    {
        if (linkAds != null)
        {
            linkAds.ToggleLinkObj ( isOpen );
        }
    }
}
