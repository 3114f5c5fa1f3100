using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// When going back to the MainMenu scene from gameplay, will request 
/// an interstitial ad to pop up.
/// </summary>
public class BackFromGameplayInterstitial : MonoBehaviour
{
    /// <summary>
    /// When the timer is greater than this time, won't show the interstitial.
    /// If player gets back from the game too late, it can be annopying to receive the ad.
    /// </summary>
    public float MaximumTimeToShow = 1;

    /// <summary>
    /// SceneManager_sceneLoaded checks the literal "MainMenu" name, while the show check uses this
    /// field.
    /// </summary>
    public string SceneToShowIn = "MainMenu";

    public static bool RequestShow;

    /// <summary>
    /// These defaults hold until the remote settings have loaded, after which Update replaces them.
    /// </summary>
    private int freqCapOverall = 10;
    private bool afterGameplayActive = true;
    private int afterGameplayFreqCap = 10;
    private int afterGameplayActiveAfterSessions = 1;
    private int afterGameplayDisplayEachRuns = 1;

    private int afterGameplayFirstSessionActivateAfter;
    private float scriptTimeSinceLevelLoad;

    // Start is called before the first frame update
    void Start()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        scriptTimeSinceLevelLoad = 0;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Each load of MainMenu counts as one return from play and enables Update. Any other scene
    /// disables it. The timer resets on every load.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        scriptTimeSinceLevelLoad = 0;
        if (scene.name == "MainMenu")
        {
            tryCount++;
            enabled = true;//Enable this script to update.
            return;//Level loaded was the MainMenu scene... so we can update.
        }
        else//Level loaded was not the MainMenu scene, so we disable update.
            enabled = false;//Disable this script to deactivate update while not in the MainMenu scene.
    }

    // Update is called once per frame
    void Update()
    {
        scriptTimeSinceLevelLoad += Time.deltaTime;

        bool shouldShow = afterGameplayActive;
        shouldShow &= AdsManager.inst.IsAdsReady(AdsPos.Pause);
        // Active once the session count reaches the threshold, or, within early sessions, once
        // enough returns to the menu have happened.
        shouldShow &= GameData.Instance.getSessionCount() >= afterGameplayActiveAfterSessions || tryCount >= afterGameplayFirstSessionActivateAfter;
        // Shows on every Nth return. Max(1, ...) keeps a configured 0 from causing a modulo by
        // zero.
        shouldShow &= tryCount % Mathf.Max(1, afterGameplayDisplayEachRuns) == 0;

        // Nothing is shown until the remote settings have loaded at least once.
        if (wasResourcesLoaded && shouldShow)
        {
            if (RequestShow)
            {
                if (SceneManager.GetActiveScene().name == SceneToShowIn
                    && GameData.Instance.isTutorialCompleted()
                    && scriptTimeSinceLevelLoad < MaximumTimeToShow)
                {
                    if (!GameData.Instance.IsPayingUser() && AdsManager.inst.IsAdsReady(AdsPos.Pause))
                    {
                        // The request is cleared before the install-age check, so it is used up
                        // even when that check blocks the ad.
                        RequestShow = false;

                        int daysToShowInterstitial = SWRVE.GetPlatformSpecificResourceAttribute<int>("AdsInterstitial", "daysToShowInterstitial", 7);
                        // Ads start only once daysToShowInterstitial days have passed since the
                        // first game open (default 7).
                        if (Utils.getDateTimeFromTimestamp(Utils.getSystemTimestamp()) >= Utils.getDateTimeFromTimestamp(GameData.Instance.GetFirstGameOpenTimestamp()).AddDays(daysToShowInterstitial))
                        {
                            AdsManager.inst.PlayAds(AdsPos.Pause, () =>
                            {
                            });
                            SendEventToAppsFlyer();
                        }
                    }
                    else if (AdsManager.inst.IsAdsReady(AdsPos.Pause) && !RequestLoadInterstitial)
                    {
                        RequestLoadInterstitial = true;
                    }
                }
            }
        }

        // Remote settings are read once, on the first frame they are available, and then kept.
        if (!wasResourcesLoaded && Utils.isSwrveInitializedAndDownloadedResources())
        {
            wasResourcesLoaded = true;
            freqCapOverall = SWRVE.GetTierAndPlatformSpecificResourceAttribute<int>("AdsInterstitial", "FreqCapOverall", 5);
            afterGameplayActive = SWRVE.GetTierAndPlatformSpecificResourceAttribute<bool>("AdsInterstitial", "AfterGameplayActive", true);
            afterGameplayFreqCap = SWRVE.GetTierAndPlatformSpecificResourceAttribute<int>("AdsInterstitial", "AfterGameplayFreqCap", 5);
            afterGameplayActiveAfterSessions = SWRVE.GetTierAndPlatformSpecificResourceAttribute<int>("AdsInterstitial", "AfterGameplayActivateAfterSessions", 1);
            afterGameplayDisplayEachRuns = SWRVE.GetTierAndPlatformSpecificResourceAttribute<int>("AdsInterstitial", "AfterGameplayDisplayEachRuns", 1);
            afterGameplayFirstSessionActivateAfter = SWRVE.GetTierAndPlatformSpecificResourceAttribute<int>("AdsInterstitial", "AfterGameplayFirstSessionActivateAfter", 0);
        }
    }

    private bool RequestLoadInterstitial;

    private static void SendEventToAppsFlyer()
    {
        var eventData = new Dictionary<string, string>
                {
                { "where", "aftergameplay" },
                };
    }

    private static void SendEventToSWRVE(bool success)
    {
        SWRVE.EventBuilder sdkButtonEvent = new SWRVE.EventBuilder();
        sdkButtonEvent.AddParam("type", "interstitial");
        sdkButtonEvent.AddParam("success", success ? 1 : 0);
        SWRVE.SendEvent("ads.watch", sdkButtonEvent);
    }

    private static int tryCount;

    private bool wasResourcesLoaded;
}
