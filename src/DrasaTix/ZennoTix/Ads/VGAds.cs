using DrasaTix.ZennoTix.AdsImplementations;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace DrasaTix.ZennoTix.Ads
{
    /// <summary>
    /// VGAds is a static facade over the registered networks, and instances of it exist only to
    /// receive IAdsCallbacks from a network and raise the static events.
    /// </summary>
    public class VGAds : IAdsCallbacks
    {
        #region Properties

        /// <summary>
        /// Holds one instance per concrete network type. It is static, so registrations last for
        /// the whole app session and are shared by every caller.
        /// </summary>
        private static Dictionary<Type, IAdsController> adsImplementations = new Dictionary<Type, IAdsController>();

        // General callbacks.
        public static event Action<string> OnAdInitialized;
        public static event Action<string> OnAdInitializeFailed;

        // Interstitial callbacks.
        public static event Action<string> OnInterstitialAdReady;
        public static event Action<string> OnInterstitialAdStarted;
        public static event Action<string> OnInterstitialAdFailed;
        public static event Action<string> OnInterstitialAdClose;

        // Rewarded callbacks.
        public static event Action<string> OnRewardedVideoAdFailedToLoad;
        public static event Action<string> OnRewardedVideoAdStarted;
        public static event Action<string> OnRewardedVideoAdShowFailed;
        public static event Action<string> OnRewardedVideoAdClose;
        public static event Action<string> OnIsRewardedVideoAdAvailable;
        public static event Action<string, double> OnRewardedSuccessful;

        //Banner.
        public static event Action<string> OnBannerAdShowed;
        public static event Action<string> OnBannerAdLoaded;
        public static event Action<string> OnBannerAdLoadFailed;
        public static event Action<string> OnBannerAdClose;

        //OfferWall.
        public static event Action<string> OnOfferwallOpened;
        public static event Action<string> OnOfferwallShowFailed;
        public static event Action<string> OnOfferwallAvailable;

        public enum BannerSize
        {
            BANNER,
            LARGE,
            MEDIUM_RECT,
            SMART
        }

        public enum BannerPosition
        {
            TOP,
            BOTTOM,
        }
        /// <summary>
        /// This is the network used by every non-generic call. It stays null until InitializeAds
        /// runs, and afterwards it points at the network registered most recently, unless
        /// SetAsCurrent changes it.
        /// </summary>
        private static IAdsController defaultAdsImplementation;
        #endregion

        #region Methods
        
        /// <summary>
        /// Method for initializing VGAds.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to initialize.</typeparam>
        /// <param name="adsConsent">Can you serve personalized ads.</param>
        /// <param name="userId">User Id we need for server-to-server rewards</param>
        public static void InitializeAds<T>(bool adsConsent, string userId) where T : class, IAdsController, new()
        {
            // Registering implementation when it's not register yet.
            if (IsRegistered(typeof(T)))
            {
                // Registration is keyed by the concrete type, so a second call with the same T is
                // rejected here and the already registered instance, its consent and its user id
                // stay as they were.
                Debug.LogError($"Error! Another attempt to register implementation of {typeof(T)}.");
                return;
            }

            // The new instance becomes the current network before the consent and user id calls
            // below, because those calls only reach defaultAdsImplementation; on a second network
            // this also switches the current one away from the earlier network.
            T adsImplementation = new T();
            defaultAdsImplementation = adsImplementation;
            
            // Register ads network
            RegisterAdsImplementation(adsImplementation);

            // Setting up ads consents for specific network.
            SetPersonalizedAdsConsent(adsConsent);
            // Consent and user id are set before Initialize, so the network already has them when
            // it starts.
            SetUserId(userId);

            // Initializing ads network.
            adsImplementation.Initialize(new VGAds());
        }

        /// <summary>
        /// If you want to change Ad network in runtime.
        /// </summary>
        /// <param name="implementation">What Ad network you want to set as current.</param>
        public static void SetAsCurrent(Type implementation)
        {
            // An unregistered type is ignored without any log, and the current network stays as it
            // was.
            if (IsRegistered(implementation))
            {
                defaultAdsImplementation = GetAdsImplementation(implementation);
            }
        }

        private static bool IsRegistered(Type typeOfImplementation)
        {
            return adsImplementations.ContainsKey(typeOfImplementation);
        }

        private static void RegisterAdsImplementation(IAdsController implementation)
        {
            // Dictionary.Add throws on a duplicate key; InitializeAds checks IsRegistered first so
            // this call is reached only for a new type.
            adsImplementations.Add(implementation.GetType(), implementation);
        }

        private static IAdsController GetAdsImplementation(Type typeOfImplementation)
        {
            if (IsRegistered(typeOfImplementation))
                return adsImplementations[typeOfImplementation];

            // Setting new ads VGAds to display error message.
            VGAds vgAds = new VGAds();
            // A throwaway VGAds is created only because DebugError is an instance method; the
            // caller receives null after the error is logged.
            vgAds.DebugError($"Error! There is no implementation initialized of {typeOfImplementation}. Initialize first.");

            return null;
        }
        
        public static void ApplicationPause(bool isPaused)
        {
            // This is the only member that checks for a missing network explicitly; it can run
            // before InitializeAds without throwing or logging.
            if (defaultAdsImplementation == null) return;
            
            defaultAdsImplementation.ApplicationPause(isPaused);
        }

        /// <summary>
        /// There is no null guard here; before InitializeAds this throws NullReferenceException to
        /// the caller.
        /// </summary>
        public static void SetPersonalizedAdsConsent(bool consent)
        {
            defaultAdsImplementation.SetPersonalizedAdsConsent(consent);
        }
        
        public static void SetUserId(string userId)
        {
            defaultAdsImplementation.SetUserId(userId);
        }
        #region Banner

        /// <summary>
        /// Method for showing banner depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to show banner.</typeparam>
        public static void ShowBanner<T>(string adUnitID) where T : class, IAdsController
        {
            // FirstOrDefault on a dictionary yields a default pair when T is not registered, so
            // Value is null and this call throws NullReferenceException; unlike the non-generic
            // overloads, no try/catch handles it here. The adUnitID argument is not passed on.
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.ShowBanner();
        }

        /// <summary>
        /// Method for showing banner in current Ad network.
        /// </summary>
        public static void ShowBanner()
        {
            // When no network has been initialized, defaultAdsImplementation is null and the
            // resulting NullReferenceException is caught and logged here; any exception from the
            // network itself ends up in the same log.
            try
            {
                defaultAdsImplementation.ShowBanner();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        /// <summary>
        /// Method for when you what to know if banner is loaded depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to know information about.</typeparam>
        public static bool IsBannerLoaded<T>(string adUnitID) where T : class, IAdsController
        {
            return adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.IsBannerLoaded();
        }

        /// <summary>
        /// Method for when you what to know if banner is loaded in current Ad network
        /// </summary>
        public static bool IsBannerLoaded()
        {
            // Any failure, including a missing network, is reported as false, so a false result
            // cannot tell "not loaded" apart from "not initialized".
            try
            {
                return defaultAdsImplementation.IsBannerLoaded();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
                return false;
            }
        }
        
        public static void LoadBanner(BannerSize size, BannerPosition position)
        {
            try
            {
                // The ad unit argument is always passed as an empty string.
                defaultAdsImplementation.LoadBanner(size, position, "");
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        /// <summary>
        /// Method for when you what to hid banner or to destroy it depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to close banner from.</typeparam>
        public static void CloseBanner<T>(string adUnitID) where T : class, IAdsController
        {
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.CloseBanner();
        }

        /// <summary>
        /// Method for when you what to hid banner or to destroy it in current Ad network.
        /// </summary>
        public static void CloseBanner()
        {
            try
            {
                defaultAdsImplementation.CloseBanner();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }
        #endregion

        #region Interstitial
        /// <summary>
        /// Method for show interstitial in depending on which Ad network you want to use.
        /// </summary>
        ///  <typeparam name="T">The Ad network you want to show interstitial from.</typeparam>
        public static void ShowInterstitial<T>() where T : class, IAdsController
        {
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.ShowInterstitial();
        }

        public static void ShowInterstitial()
        {
            try
            {
                defaultAdsImplementation.ShowInterstitial();
            }
            catch (Exception ex)
            {
                Debug.LogError($"There wasn't initialization of ad system while trying to show interstitial. Error: {ex}");
            }
        }

        public static void LoadInterstitial<T>(string placement = "") where T : class, IAdsController
        {
            // The placement parameter is ignored and an empty string is always passed; the same
            // holds for the non-generic overload below.
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.LoadInterstitial("");
        }

        public static void LoadInterstitial(string placement = "")
        {
            try
            {
                defaultAdsImplementation.LoadInterstitial("");
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        /// <summary>
        /// Method for if you what to know if interstitial is available depending on Ad network.
        /// </summary>
        ///  <typeparam name="T">The Ad network you want to know information from.</typeparam>
        public static bool IsInterstitialLoaded<T>() where T : class, IAdsController
        {
            return adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.IsInterstitialLoaded();
        }

        public static bool IsInterstitialLoaded()
        {
            try
            {
                return defaultAdsImplementation.IsInterstitialLoaded();
            }
            catch (Exception e)
            {
                // Unlike the other handlers, this one logs only the stack trace and not the
                // exception message.
                Debug.LogError($"Something went wrong while trying to check is interstitial loaded! Stacktrace: {e.StackTrace}");
                return false;
            }
        }
        #endregion

        #region Rewarded Video
        /// <summary>
        /// Method for load rewarded video depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to load video.</typeparam>
        public static void LoadRewardedVideo<T>() where T : class, IAdsController
        {
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.LoadRewardedVideo();
        }

        public static void LoadRewardedVideo()
        {
            try
            {
                defaultAdsImplementation.LoadRewardedVideo();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        /// <summary>
        /// Method for show rewarded video depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to show rewarded video.</typeparam>
        public static void ShowRewardedVideo<T>() where T : class, IAdsController
        {
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.ShowRewardedVideo();
        }

        public static void ShowRewardedVideo()
        {
            try
            {
                defaultAdsImplementation.ShowRewardedVideo();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        /// <summary>
        /// Method for close rewarded video depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to close rewarded video.</typeparam>
        public static void CloseRewardedVideo<T>() where T : class, IAdsController
        {
            adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.CloseRewardedVideo();
        }

        public static void CloseRewardedVideo()
        {
            try
            {
                defaultAdsImplementation.CloseRewardedVideo();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        /// <summary>
        /// Method for when you what to know if rewarded video is available depending on which Ad network you want to use.
        /// </summary>
        /// <typeparam name="T">The Ad network you want to know if rewarded video is available.</typeparam>
        public static bool IsRewardedVideoLoaded<T>() where T : class, IAdsController
        {
            return adsImplementations.FirstOrDefault(x => x.Key == typeof(T)).Value.IsRewardedVideoAvailable();
        }

        /// <summary>
        /// Method for when you what to know if rewarded video is available for current Ad network.
        /// </summary>
        public static bool IsRewardedVideoLoaded()
        {
            try
            {
                return defaultAdsImplementation.IsRewardedVideoAvailable();
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
                return false;
            }
        }
        #endregion

        public static void SetPlacement(string placement)
        {
            try
            {
                // Only the rewarded video placement is set here; interstitial loads still receive
                // an empty placement.
                defaultAdsImplementation.SetRewardedVideoPlacement(placement);
            }
            catch (Exception e)
            {
                Debug.LogError($"There wasn't initialization of ad! Error: {e}");
            }
        }

        #region DebugLog

        /// <summary>
        /// Each callback wraps the network's raw value into a readable message; ?.Invoke skips it
        /// when no listener is subscribed.
        /// </summary>
        void IAdsCallbacks.CallAdInitialized(string result)
        {
            OnAdInitialized?.Invoke($"Success initialization, type of provider: {result}");
        }

        void IAdsCallbacks.CallAdInitializeFailed(string error)
        {
            OnAdInitializeFailed?.Invoke($"Initialization failed! Error: {error}");
        }

        void IAdsCallbacks.CallInterstitialAdReady(bool isAdAvailable)
        {
            OnInterstitialAdReady?.Invoke($"Interstitial video ready: {isAdAvailable}");
        }

        void IAdsCallbacks.CallInterstitialAdStarted()
        {
            OnInterstitialAdStarted?.Invoke("Interstitial starts playing");
        }

        void IAdsCallbacks.CallInterstitialAdFailed(string error)
        {
            OnInterstitialAdFailed?.Invoke($"Interstitial Ad error: {error}");
        }

        void IAdsCallbacks.CallInterstitialAdClose()
        {
            OnInterstitialAdClose?.Invoke("Interstitial ad closed");
        }

        #region Banner
        void IAdsCallbacks.CallBannerAdShowed()
        {
            OnBannerAdShowed?.Invoke("Banner showed");
        }
        void IAdsCallbacks.CallBannerAdLoaded(string size, string position)
        {
            OnBannerAdLoaded?.Invoke($"Banner has loaded, size: {size}, position: {position}");
        }

        void IAdsCallbacks.CallBannerAdLoadFailed(string error)
        {
            OnBannerAdLoadFailed?.Invoke($"Banner Ad error: {error}");
        }

        void IAdsCallbacks.CallBannerAdClose()
        {
            OnBannerAdClose?.Invoke("Banner has closed");
        }

        void IAdsCallbacks.CallBannerAdClicked()
        {
            DebugLog("CallBannerAdClicked");
        }

        #endregion
        
        #region Offerwall
        void IAdsCallbacks.CallOfferwallCreditsFailedEvent(string getDescription)
        {
            DebugLog($"Offerwall: credits failed with error: {getDescription}");
        }

        void IAdsCallbacks.CallOfferwallAdCredit(Dictionary<string, object> dict)
        {
            // This throws KeyNotFoundException when the dictionary has no "credits" entry, and
            // that happens before DebugLog is reached.
            DebugLog($"Offerwall: credits add  amount: {dict["credits"]}");
        }

        void IAdsCallbacks.CallOfferwallClosed()
        {
            DebugLog("Offerwall closed");
        }

        void IAdsCallbacks.CallOfferwallOpened()
        {
            OnOfferwallOpened?.Invoke("Offerwall has opened");
        }

        void IAdsCallbacks.CallOfferwallShowFailed(string error)
        {
            OnOfferwallShowFailed?.Invoke($"Offerwall show failed! Error: {error}");
        }


        void IAdsCallbacks.CallOfferwallAvailable(string isAdAvailable)
        {
            OnOfferwallAvailable?.Invoke($"Offerwall Ad ready: {isAdAvailable}");
        }
        #endregion

        #region RewardedVideo
        void IAdsCallbacks.CallRewardedVideoAdFailedToLoad(string error)
        {
            OnRewardedVideoAdFailedToLoad?.Invoke($"RewardedVideo failed to load, error: {error}");
        }

        void IAdsCallbacks.CallRewardedVideoAdStarted()
        {
            OnRewardedVideoAdStarted?.Invoke("RewardedVideo starts playing");
        }

        void IAdsCallbacks.CallRewardedVideoAdShowFailed(string error)
        {
            OnRewardedVideoAdShowFailed?.Invoke($"RewardedVideo error: {error}");
        }

        void IAdsCallbacks.CallRewardedVideoAdClose()
        {
            OnRewardedVideoAdClose?.Invoke("RewardedVideo will be close");
        }

        void IAdsCallbacks.CallIsRewardedVideoAdAvailable(bool isAdAvailable)
        {
            OnIsRewardedVideoAdAvailable?.Invoke($"Rewarded video ready: {isAdAvailable}");
        }

        void IAdsCallbacks.CallRewardedVideoAdRewarded(int rewardedAmount, string rewardedName)
        {
            // The int overload widens the amount to double, so subscribers always get one
            // signature; for example, 5 arrives as 5.0.
            OnRewardedSuccessful?.Invoke(rewardedName, rewardedAmount);
            // DebugLog has an empty body, so this message and every other DebugLog call in this
            // class produce no output.
            DebugLog($"CallRewardedVideoAdRewarded: amount: {rewardedAmount} reward name: {rewardedName}");
        }
        
        void IAdsCallbacks.CallRewardedVideoAdRewarded(double rewardedAmount, string rewardedName)
        {
            OnRewardedSuccessful?.Invoke(rewardedName, rewardedAmount);
            DebugLog($"CallRewardedVideoAdRewarded: amount: {rewardedAmount} reward name: {rewardedName}");
        }

        void IAdsCallbacks.CallRewardedVideoAdOpened()
        {
            DebugLog("CallRewardedVideoAdOpened");
        }

        void IAdsCallbacks.CallRewardedVideoAdEnded()
        {
            DebugLog("CallRewardedVideoAdEnded");
        }
        #endregion

        public void DebugError(string errorMessage)
        {
            Debug.LogError(errorMessage);
        }

        /// <summary>
        /// The body is empty; only DebugError writes to the Unity log.
        /// </summary>
        public void DebugLog(string debugMessage)
        {
        }
        #endregion
        #endregion
    }
}
