/*
 * Shows one pause-placement interstitial ad when the chosen scene has just loaded. Once remote
 * resources have downloaded, remote settings decide whether the menu ad is on and after how many
 * sessions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class FirstInterstitial : MonoBehaviour
{
    public float MaximumTimeToShow = 1;
    public string SceneToShowIn = "MainMenu";
    /// <summary>
    /// Static, so the flag is shared by all instances and survives scene loads. Once set, nothing
    /// here clears it.
    /// </summary>
    static bool interstitialShown = false;

    int freqCapOverall = 10;
    bool menuActive = true;


    int menuActiveAfterSessions = 1;
    private bool wasResourcesLoaded;

    void Start()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }
    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {

    }

    void Update()
    {
        // Ads must be enabled, ready, and the session count must have reached the threshold. With
        // the default threshold of 1, the first session qualifies.
        bool checkIfActive = menuActive;
        checkIfActive &= AdsManager.inst.IsAdsReady(AdsPos.Pause);
        checkIfActive &= GameData.Instance.getSessionCount() >= menuActiveAfterSessions;

        if (wasResourcesLoaded && checkIfActive && !interstitialShown)
        {
            if (SceneManager.GetActiveScene().name == SceneToShowIn)
            {
                // The ad shows only within MaximumTimeToShow seconds of the level load, only after
                // the tutorial, and never to paying users.
                if (GameData.Instance.isTutorialCompleted()
                    && Time.timeSinceLevelLoad < MaximumTimeToShow
                    && AdsManager.inst.IsAdsReady(AdsPos.Pause)
                    && !GameData.Instance.IsPayingUser())
                {
                    interstitialShown = true;
                    ShowInterstitial();
                }
            }
        }
        // Runs once, on the first frame resources are ready. Until then the defaults set above
        // apply, and the show check stays blocked by wasResourcesLoaded.
        if (!wasResourcesLoaded && Utils.isSwrveInitializedAndDownloadedResources())
        {
            wasResourcesLoaded = true;
            // Each lookup supplies its own fallback (5, true, 1) for when the remote attribute is
            // absent.
            freqCapOverall = SWRVE.GetTierAndPlatformSpecificResourceAttribute("AdsInterstitial", "FreqCapOverall", 5);
            menuActive = SWRVE.GetTierAndPlatformSpecificResourceAttribute("AdsInterstitial", "MenuActive", true);
            menuActiveAfterSessions = SWRVE.GetTierAndPlatformSpecificResourceAttribute("AdsInterstitial", "MenuActiveAfterSessions", 1);
        }
    }

    private static void ShowInterstitial()
    {
        AdsManager.inst.PlayAds(AdsPos.Pause);

        var eventParameters = new Dictionary<string, string>();
        eventParameters.Add("where", "menu");
    }

    private static void SendEventToSWRVE(bool success)
    {
    }
}
