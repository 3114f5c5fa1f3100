/*
 * Collects analytics events and user properties and reads remote resource attributes. Every
 * collecting or sending method first checks GameData's analytics consent flag and returns early
 * without it. Events are built as string-keyed parameter maps by EventBuilder, and SendEvent
 * appends app time, payer type and total USD spent. User properties pass through one static
 * UserPropertiesBuilder, which remembers each property's last value and marks the ones that
 * changed; SendUserAttributes collects them and then clears the marks. Resource lookups add a
 * _Tier1 suffix for tier-one countries and an _Android suffix before reading SwrveResources.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SWRVE : MonoBehaviour {
	/// <summary>
	/// Per-build app ids and API keys for the dev build and the two shipping configurations, set in
	/// the inspector. The server fields below follow the same split.
	/// </summary>
	public int AppId_dev;
	public string ApiKey_dev;
	
	public int AppId_shipping_SL;
	public string ApiKey_shipping_SL;

	public int AppId_shipping_HL;
	public string ApiKey_shipping_HL;

	/// <summary>
	/// Not serialized and hidden, so its value is not saved with the scene.
	/// </summary>
	[System.NonSerialized, HideInInspector, Tooltip("Version of SWRVE which will be used in the build")]
	public SWRVE_version versionOfSWRVE;

	public string EventsServer_dev;
	public string EventsServer_shipping_SL;
	public string EventsServer_shipping_HL;
	
	public string ContentServer_dev;
	public string ContentServer_shipping_SL;
	public string ContentServer_shipping_HL;
	
	private static GameObject swrveContainer;
    /// <summary>
    /// Gates the logging branches in SendEvent and SendUserAttributes; it stays false unless set
    /// elsewhere.
    /// </summary>
    public static bool eventsLogAvaible = false;
	/// <summary>
	/// Shared by all instances and static methods. It is created in Awake, so CollectUserProperties
	/// needs an Awake to have run first.
	/// </summary>
	public static UserPropertiesBuilder userPropertiesBuilder;

	protected virtual void Awake() {
		// Keeps this object alive across scene loads. The builder is created only once, so a later
		// instance reuses it together with its remembered values.
		DontDestroyOnLoad(gameObject);

		if (userPropertiesBuilder == null) {
			userPropertiesBuilder = new UserPropertiesBuilder();
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{

	}


	/// <summary>
	/// Takes the first snapshot of user properties, which marks every non-null property as new.
	/// </summary>
	protected virtual void Start() {
		CollectUserProperties ();
		SetPushNotificationsEnabledState ();
	}

	public static void SetPushNotificationsEnabledState()
	{

	}
	
	public void OnApplicationQuit()
	{
		// Goes through SendEvent, so it is dropped when analytics consent is off.
		SendEvent("general.sessionEnd");
    }
	
	public static void SendCurrencyGiven (string givenCurrency, double currencyAmount, string sourceWhere, int highestCompletedLevel)
	{
		if (!GameData.Instance.GetGDPRAnalyticsAndSupport()) {
			return;
		}
        EventBuilder eventBuilder = new EventBuilder();
		eventBuilder.AddParam("currency", givenCurrency);
		eventBuilder.AddParam("amount", currencyAmount);
		eventBuilder.AddParam("source", sourceWhere);
		eventBuilder.AddParam("topMission", highestCompletedLevel);
		SendEvent("economy.currencyGiven", eventBuilder);

    }
	public static void SendPurchase(string item, string spentCurrency, int costPerItem, int quantity)
	{
        // Replace changes every occurrence, not just the prefix, e.g. "SHOP_SWORD" becomes
        // "Shop_SWORD". This runs before the consent check.
        if (item.StartsWith("SHOP_"))
        {
            item = item.Replace("SHOP_", "Shop_");
        }
        if (!GameData.Instance.GetGDPRAnalyticsAndSupport()) {
			return;
		}

		// The parameter map is built only when both cost and quantity are positive.
		if (costPerItem > 0 && quantity > 0) {
			Dictionary<string, string> purchaseParams = new Dictionary<string, string>();
			purchaseParams.Add ("item", item);
			purchaseParams.Add ("currency", spentCurrency);
			purchaseParams.Add ("cost", costPerItem.ToString());
        }
    }

	/// <summary>
	/// A null builder is replaced by an empty one. AddParam uses Dictionary.Add, so a caller's
	/// builder must not already hold appTime, payerType or totalUSDSpent, or the call throws.
	/// </summary>
	public static void SendEvent(string eventName, EventBuilder eventParameters = null)
	{
		if (!GameData.Instance.GetGDPRAnalyticsAndSupport()) {
			return;
		}

		if (eventParameters == null) {
			eventParameters = new EventBuilder ();
		}

		//advance stats
		eventParameters.AddParam ("appTime", GameData.Instance.GetApplicationRunningTime());
		eventParameters.AddParam ("payerType", GameData.Instance.getPayerType());
		eventParameters.AddParam ("totalUSDSpent", GameData.Instance.getTotalUSDSpent());
		
		if (eventsLogAvaible && eventParameters != null) {
			List<string> keys = eventParameters._payload.Keys.ToList<string>();
			for(int i = 0; i < keys.Count; i++)
			{
			}
		}
	}

    /// <summary>
    /// Refreshes all properties, optionally including the purchase ones. When any are marked, it
    /// clears the marks, so the next call reports only properties that change after this one.
    /// </summary>
    public static void SendUserAttributes(bool sendIAPProperties = false)
    {
		if (!GameData.Instance.GetGDPRAnalyticsAndSupport()) {
			return;
		}

		CollectUserProperties(sendIAPProperties);
        if (userPropertiesBuilder.GetUserPropertiesToSend().Count > 0)
        {
            if (eventsLogAvaible)
			{
			
			}
            userPropertiesBuilder.RemoveMarkedProperties();
        }
    }
    
    // Метод получает значение атрибута для данного ресурса, которое может зависеть от размещения пользователя.
    // Например, мы можем получить доступ к значению предыдущих и новых предложений первого уровня или же двух других предложений второго уровня. 
    public static T GetTierAndPlatformSpecificResourceAttribute<T>(string resourceUID, string attributeName, T defaultValue, bool useTier = false)
    {
        // Without useTier, or for a region outside the list, this is a plain platform lookup. The
        // tier list comes from the Countries resource's Tier1 attribute, falling back to the
        // built-in list. The list is upper-cased and split on commas with empty entries dropped,
        // and the user's country is the name of AndroidPluginManager.region.
        if (useTier)
        {
           //  strings defaultCountries со всех странах первого уровня, номера в кавычках повторяющих не будет
           
			string[] tier1Countries = SWRVE.GetResourceAttribute("Countries", "Tier1", "SG,US,DE,JP,AE,SA,BE,FR,IE,AT,AU,NZ,CH,NL,CA,IT,NO,DK,FI,IL,HK,SE,GB,KR,LU,MO,IS,QA,SM,LI,MC,BM,KY,ES").ToUpper().Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

			// Переменная для хранения текущего региона в icr.
			string userCountry = AndroidPluginManager.region.ToString().ToUpper();

			//  Здесь передаем строке возможности проверить, есть ли пользователь в списке стран первого уровня или второго.
			if (tier1Countries.Contains(userCountry))
            {
                // For example, resourceUID "Offer" with a listed region reads
                // "Offer_Tier1_Android". The default region CN is not in the built-in list, so it
                // reads "Offer_Android".
                return GetPlatformSpecificResourceAttribute(resourceUID + "_Tier1", attributeName, defaultValue);
            }
        }
        return GetPlatformSpecificResourceAttribute(resourceUID, attributeName, defaultValue);
    }
    
    // Метод получает значение атрибута для данного ресурса и отдельной платформы.
    // Значение resourceUID: 
    // [resourceUID] _Android
    public static T GetPlatformSpecificResourceAttribute<T>(string resourceUID, string attributeName, T defaultValue)
    {
        resourceUID = resourceUID + "_Android";
        return GetResourceAttribute(resourceUID, attributeName, defaultValue);
    }
    
    /// <summary>
    /// Forwards to SwrveResources.GetAttribute; with no defaultValue given it is default(T), which
    /// is null for reference types.
    /// </summary>
    public static T GetResourceAttribute<T>(string resourceUID, string attributeName, T defaultValue = default)
    {
        T result = SwrveResources.GetAttribute(resourceUID, attributeName, defaultValue);

        return result;
    }

    /// <summary>
    /// Same lookup returning an array; the default array is null unless one is given.
    /// </summary>
    public static T[] GetResourceAttributeArray<T>(string resourceUID, string attributeName, T[] defaultValue = default)
    {
        var result = SwrveResources.GetAttribute(resourceUID, attributeName, defaultValue);

        return result;
    }
    
    private static void CollectUserIAPProperties ()
    {
		if (!GameData.Instance.GetGDPRAnalyticsAndSupport()) {
			return;
		}

		// Only profiles with a purchase timestamp above zero get these properties.
		long lastIAPTime = GameData.Instance.getLastIAPTimestamp();
		if (lastIAPTime > 0)
		{
			long nowTimeStamp = Utils.getSystemTimestamp();
			// Recency is the difference divided by 3600, e.g. 7200 gives 2.0. Frequency is
			// purchases per that same unit since profile creation, e.g. 3 purchases over 36000
			// gives 0.3. A zero span divides in float arithmetic, giving infinity or NaN instead
			// of throwing.
			float recency = (nowTimeStamp - lastIAPTime)/3600.0f;
			float frequency = GameData.Instance.getTotalNumberOfPurchasedIAPS()/((nowTimeStamp - GameData.Instance.getProfileCreationTimestamp())/3600.0f);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("Frequency", frequency);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("Recency", recency);
		}
	}
    
    //Это оно. Любые обновления для пользователя атрибутов должны быть завернуты это предложение.
    //Атрибуты пользователя должны быть держать как короткие как можно столько же, и как немного, как необходимо для вашей задачи.
	public static void CollectUserProperties (bool collectIAPProperties = false)
    {
		if (!GameData.Instance.GetGDPRAnalyticsAndSupport()) {
			return;
		}

		bool swrveEventUsersTableLogAvailable = eventsLogAvaible;

		//basic
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("currentSC", GameData.Instance.getCoins());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("currentHC", GameData.Instance.getGems());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("spentSC", GameData.Instance.getSpendCoins());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("spentHC", GameData.Instance.getSpendGems());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("playerLevel", GameData.Instance.getPlayerLevel());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("totalKills", GameData.Instance.getTotalKillCount());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("totalDeaths", GameData.Instance.getTotalDeaths());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("totalStars", GameData.Instance.getStarsCount());
		// Stored as one more than the highest completed level, e.g. 4 completed gives 5.
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("topMission", GameData.Instance.getHighestCompletedLevel() + 1);
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("cheater_general", (bool)GameData.Instance.GetInfoAboutIsCheatingPlayer());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("cheater_ads", GameData.Instance.GetInfoAboutIsAdsCheater());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("cheater_build", GameData.Instance.GetInfoAboutIsBuildCheater());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("currentRank", GameData.Instance.getPlayerProgressionClaimedLevelNumber());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("facebookId", GameData.Instance.GetPlayerFaceBookID());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("deviceQualitySettings", QualityManager.GetQualitySettings());

		//ads
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("rewardedVideoPotencialWatches", GameData.Instance.GetPotencialRewardedVideosWatches());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("rewardedVideoWatched", GameData.Instance.GetRewardedVideoWatched());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("rewardedVideoConversionRate", GameData.Instance.GetRewardedVideoConversionRate());

		// The advertising id is recorded only when non-empty, so an earlier stored value is kept
		// rather than replaced by an empty one.
		if(!string.IsNullOrEmpty(GameData.Instance.GetAdvertisingIdentifier()))
		{
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("gaid", GameData.Instance.GetAdvertisingIdentifier());
		}

		//other
		if(ShopManager.Instance)
		{ 
			// Dollars times 100, truncated toward zero by the int cast.
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged ("avgPurchaseCostCents", (int)(ShopManager.Instance.GetAverageDollarPurchaseCost() * 100));	//average purchase cost in cents
		}

		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("swim_account_id", GameData.Instance.GetLastValidSWIMAccountID());

		//SYSTEM HARDWARE
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("device_ram", SystemInfo.systemMemorySize);
		// Hertz divided by one million, e.g. 2000000000 gives 2000.
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("device_cpu_freq", (double)CPUInfo.Info.CPUFreqHz / 1000000);
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("device_cpu_cores", CPUInfo.Info.CPUCount);
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("app_store", Utils.GetCurrentStoreName());

		if (collectIAPProperties) {
			CollectUserIAPProperties ();
		}
	}

	public static string GetUserId()
	{
		return "";
	}

	public static void Destroy()
	{
	}

    /// <summary>
    /// Inside SWRVE the name Currency means this nested class of string constants, not the Currency
    /// type AndroidPluginManager uses.
    /// </summary>
    public class Currency
    {
        public const string HC = "HC";
        public const string SC = "SC";
        public const string KEYSA = "KEYSA";
        public const string KEYSB = "KEYSB";
        public const string KEYSC = "KEYSC";
        public const string SPECIAL_EVENT_TICKETS = "SPECIAL_EVENT_TICKETS";
    }

    public class EventBuilder
    {
        public Dictionary<string, string> _payload = new Dictionary<string, string>();
        /// <summary>
        /// Values are stored as Convert.ToString output, which formats numbers with the current
        /// culture, so 1.5 can become "1,5". A repeated key throws because Dictionary.Add is used,
        /// and the builder returns itself so calls can chain.
        /// </summary>
        public EventBuilder AddParam(string key, object val)
        {
            _payload.Add(key, System.Convert.ToString(val));
            return this;
        }
    }
        
    /// <summary>
    /// Keeps the last value of each property plus the names marked for sending; marks persist until
    /// RemoveMarkedProperties.
    /// </summary>
    public class UserPropertiesBuilder
    {
        private Dictionary<string, object> userPropertiesDictionary = new Dictionary<string, object>();
        private List<string> propertiesMarkedToSend = new List<string>();
        
        /// <summary>
        /// The first time a name is seen, its value is stored and the name is marked. Later calls
        /// mark it only when the value differs by Equals, then store the new value. A null value is
        /// never marked, and a value equal to ignoreValue is stored but not marked. E.g.
        /// playerLevel 5, then 5 again does nothing, then 6 marks it; boxed int 5 and long 5 count
        /// as different.
        /// </summary>
        public void SetUserPropertiesToSendIfChanged (string propertyName, object propertyValue, object ignoreValue = null)
        {
            bool isNew = false;
            if (!userPropertiesDictionary.ContainsKey(propertyName))
            {
                userPropertiesDictionary.Add(propertyName, propertyValue);
                isNew = true;
            }
            
            object propertyLastValue = userPropertiesDictionary[propertyName];
            
            if (propertyValue != null
                && (!propertyValue.Equals(propertyLastValue) || isNew))
            {
                // first time we add a property to the properties displayed
                if (!propertiesMarkedToSend.Contains(propertyName))
                {
                    if (ignoreValue == null || !ignoreValue.Equals(propertyValue))
                    {
                        propertiesMarkedToSend.Add(propertyName);
                    }
                }
                userPropertiesDictionary[propertyName] = propertyValue;
            }
        }
        
        //used by SWRVE. Additions to users table t0 values collected in SubmitUserProperties.
        public Dictionary<string, string> GetUserPropertiesToSend()
        {
            // Returns null while nothing has ever been stored. Otherwise it returns the marked
            // non-null entries as strings, which may be an empty map.
            if (userPropertiesDictionary.Count > 0)
            {
                Dictionary<string, string> filteredDictionary = userPropertiesDictionary.Where(entry => propertiesMarkedToSend.Contains(entry.Key) && entry.Value != null)
                    .ToDictionary(entry => entry.Key,
                                  entry => System.Convert.ToString(entry.Value));
                return filteredDictionary;
            }
            return null;
        }

        // used by SWRVE
        // clears the list of the user properties that are tagged to be collected
        public void RemoveMarkedProperties()
        {
            propertiesMarkedToSend.Clear();
        }
    }
}
