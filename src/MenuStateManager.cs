/*
 * Runs the main menu scene. Awake loads chest render textures and seeds a static level marker.
 * OnEnable subscribes to GameData currency and tutorial events before Start runs. Start resets
 * input and time, then either shows the forced-update popup or walks checkForTutorialsAndPopups.
 * That chain picks one tutorial, reward or popup per menu entry and may start the offer coroutine,
 * which waits for ShopManager to be ready. State shared across methods lives mostly in
 * GameData.Instance, plus the static lastHighestCompletedLevel and the handle of the running popup
 * coroutine. Update handles the Escape key, and OnDisable and OnDestroy undo what OnEnable and
 * Awake set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

/// <summary>
/// MonoBehaviour for the menu scene; other code reaches it through the static Instance property.
/// </summary>
public class MenuStateManager : MonoBehaviour
{
    public PopupHandler PopupScreen;
    public MenuPanel mainPanel;
    public MenuNavigationBar navigationBar;
    public NavigationButton playButton;
    public TutorialAbilityUpgrade TutorialAbilityUpgrade;
    public TutorialGearUpgrade TutorialUpgradeGear;
    public TutorialDailyReward TutorialDailyReward;
    public TutorialLiveEventsAfterPlay TutorialLiveEventsAfterPlay;
    public TutorialLiveEventsUnlocked TutorialEventsUnlocked;
    public TutorialMinefieldEquip TutorialEquipMinefield;
    public FreeChestsHandler FreeChestsHandler;
    public AppsFlyerRewardPopupHandler InstallationRewardPopupHandler;
    public AppsFlyerRewardPopupHandler AppsFlyerRewardPopupHandler;
    public AppsFlyerRewardPopupHandler LongAbsenceRewardPopupHandler;
    public JoinLiveEventsPopup JoinLiveEventsPopup;
    public ShopOfferPopupHandler ShopOfferPopup;
    public GameObject RateUsPopup;
    public GameObject UpdateGamePopup;
    public GameObject SubscriptionClaimPopup;
    public GameObject PanelRestoreInfo;
    public HunterPointsPopup HunterPointsPopup;
    public GameObject preregistrationRewardPopup;
    public GameObject specialEventRewardPanel;
    public ShopPanelHandler ShopPanelHandler;
    public NavigationButton ShopButton;
    public MenuPanel galaxyMapPanel;
    public MenuPanel liveEventsPanel;
    public NavigationButton liveEventsButton;
    /// <summary>
    /// When false, NotEnoughCurrency ignores every coin and gem shortfall event.
    /// </summary>
    public bool notEnoughCurrencyActive = true;
    public NotEnoughCurrencyPopup NotEnoughCurrencyPopUp;
    public CheckInternetConnection checkInternetConnection;
    /// <summary>
    /// While true, Update ignores the Escape key.
    /// </summary>
    public bool contextTutorialRunning = false;
    public RankUpPanelHandler RankUpPanelHandlerRef;
    public InviteFriendTile InviteFriendTile;
    /// <summary>
    /// Taken from the same GameObject in Start, so it is null until Start has run.
    /// </summary>
    private MenuPanelsManager _panelsManager;
    public SkillsPanelHandler CharactersPanelHandler;

    private bool checkinFromAnotherDeviceHandlingOn = false;
    private bool swimPlayerBanCheckHandled = false;
    
    /// <summary>
    /// Handle of the latest offer-popup coroutine, kept so showPopupsIfPossible can stop the
    /// previous run before starting a new one.
    /// </summary>
    private Coroutine _showPopupsIfPossibleCoroutine;
    private static MenuStateManager _instance;
    /// <summary>
    /// Lazily located singleton; the first access after the cached object is gone searches the
    /// scene again.
    /// </summary>
    public static MenuStateManager Instance
    {
        get
        {
            // Unity's overloaded == reports a destroyed object as null, so a stale reference left
            // from an unloaded scene also triggers a new FindObjectOfType.
            if (_instance == null)
            {
                _instance = FindObjectOfType<MenuStateManager>();
            }

            return _instance;
        }
    }
	/// <summary>
	/// Gives every chest without a render texture one loaded from its Resources path; OnDestroy
	/// clears them again.
	/// </summary>
	void Awake()
	{
        foreach (TokenCurrencyChest chest in GameData.Instance.getChests().Chests)
        {
            if (chest.RenderTexture == null)
            {
                chest.RenderTexture = Resources.Load<RenderTexture>(chest.RenderTexturePath);
            }
        }

        // The marker is static and starts at -1, so only the first Awake in the process seeds it;
        // later menu loads keep the value that shouldShowJoinEventsPopup last stored.
        if (lastHighestCompletedLevel == -1)
        {
            lastHighestCompletedLevel = GameData.Instance.getHighestCompletedLevel();
        }
    }

    /// <summary>
    /// Drops the chest texture references when the menu object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // GameData or its chests may already be gone, for example during application shutdown, so
        // the loop is skipped in that case.
        if (GameData.Instance == null || GameData.Instance.getChests() == null)
        {
            return;
        }
        
        foreach (TokenCurrencyChest chest in GameData.Instance.getChests().Chests)
        {
            chest.RenderTexture = null;
        }
    }

    /// <summary>
    /// Highest completed level at the first menu entry, or at the last time the join-events popup
    /// was approved; -1 means not yet set.
    /// </summary>
    private static int lastHighestCompletedLevel = -1;
    
	/// <summary>
	/// Protected virtual so a subclass can extend the menu start-up.
	/// </summary>
	protected virtual void Start()
	{ 
        Input.multiTouchEnabled = false;
        // Restores normal time so scaled waits such as DeactivePopup's WaitForSeconds run at real
        // speed in the menu.
        Time.timeScale = 1.0f;
        Resources.UnloadUnusedAssets ();
        _panelsManager = GetComponent<MenuPanelsManager>();
        // Clears any back-button action left from before, so Escape in Update begins with no
        // custom handler.
        GameData.Instance.setAndroidBackButtonAction (null);

        // The connection check stays off until the main tutorial is completed.
        if(!GameData.Instance.isTutorialCompleted())
            checkInternetConnection.enabled = false;

        // The update popup takes priority; when it is shown, the whole tutorial and popup chain is
        // skipped for this entry.
        if(!ShowUpdatePopupIfNeeded()){
            checkForTutorialsAndPopups();
        }

        if (FreeChestsHandler != null)
        {
            FreeChestsHandler.InitFreeChests();
        }

        // A remote SWRVE flag can switch off both the background connection check and its popup.
        if (SWRVE.GetResourceAttribute<bool>("SWIM", "DisableInternetConnectionPopup", false))
        {
            checkInternetConnection.checkConnectionInTheBackground = false;
            checkInternetConnection.showNoConnectionPopup = false;
        }

        SWRVE.SendEvent("menu.enterMain");
        SWRVE.SendUserAttributes(true);

        // Live-event sessions open on the events panel through the black-screen transition
        // coroutine.
        if (GameData.Instance.isLiveEventSession())
        {
            changePanel(liveEventsPanel, liveEventsButton);
        }

        Utils.FixTapSwipeProblem();
    }
	
    /// <summary>
    /// Priority chain run on each menu start: special-event reward, then join-events popup, the
    /// tutorials in a fixed order, the invite reminder, the failures offer, and finally the offer
    /// coroutine. At most one branch acts per call.
    /// </summary>
    public void checkForTutorialsAndPopups() {
        
        // A non-empty id means an install reward is waiting to be claimed.
        string appsFlyerInstallRewardResourceId = InstallationRewardPopupHandler.GetRewardToClaimResourceId(true);
        // Called before the early return below, so the last-seen timestamp is processed even when
        // the special-event reward is shown.
        bool longAbsenceRewardInProgress = processAndCheckLongAbsenceReward();

        int highestCompletedLevel = GameData.Instance.getHighestCompletedLevel();
        // A pending special-event reward is shown on its own, and nothing else in the chain runs
        // this time.
        if (GameData.Instance.GetSpecialEventCustomReward() != null)  
        {
           
            specialEventRewardPanel.gameObject.SetActive(true);
            return;
        }
        
        // The right-hand part reduces to "main tutorial not completed but ability-upgrade tutorial
        // completed", because the inner isTutorialCompleted() can only matter when the outer
        // negation is already false. The chain runs when no install reward is pending or in that
        // tutorial state.
        if (string.IsNullOrEmpty(appsFlyerInstallRewardResourceId) || (!GameData.Instance.isTutorialCompleted() && (GameData.Instance.isTutorialCompleted() || GameData.Instance.tutorialAbilityUpgradeCompleted)))
        {
            // Same shape as above, here with the long-absence reward: a long-absence reward in
            // progress blocks the chain except in that tutorial state.
            if (!longAbsenceRewardInProgress || (!GameData.Instance.isTutorialCompleted() && (GameData.Instance.isTutorialCompleted() || GameData.Instance.tutorialAbilityUpgradeCompleted)))
            {
                 // Each else-if runs only when every earlier tutorial flag is already set, so the
                 // tutorials appear one per menu entry in this order.
                 if(shouldShowJoinEventsPopup())
                {
                    StartCoroutine(launchJoinEventsCoroutine());
                }
                else if(!GameData.Instance.tutorialAbilityUpgradeCompleted)
                {
                    this.TutorialAbilityUpgrade.gameObject.SetActive(true);
                }
                else if(!GameData.Instance.tutorialGearUpgradeCompleted)
                {
                    TutorialUpgradeGear.gameObject.SetActive(true);
                }
                else if (!GameData.Instance.tutorialDailyRewardsCompleted)
                {
                    // The flag is set right after the hint is shown, so the next menu entry moves
                    // on to the later branches.
                    TopBarHandler.inst.ShowHint();
                    GameData.Instance.tutorialDailyRewardsCompleted = true;
                }    
                else if(!GameData.Instance.tutorialMinefieldEquipCompleted && !GameData.Instance.getSkills().Minefield.IsLocked() && !GameData.Instance.getActiveSkills().Contains(EquipmentIds.MINEFIELD))    
                {
                    TutorialEquipMinefield.gameObject.SetActive(true);
                }
                else if(!GameData.Instance.tutorialLiveEventsCompleted && !GameData.Instance.tutorialLiveEventsPart1Completed && GameData.Instance.AreEventsUnlocked())    
                {
                    // Both live-event tutorial flags are set here without showing anything, once
                    // events are unlocked.
                    GameData.Instance.tutorialLiveEventsCompleted = true;
                    GameData.Instance.tutorialLiveEventsPart1Completed = true;
                }
                else if(string.IsNullOrEmpty(AppsFlyerRewardPopupHandler.GetRewardToClaimResourceId(false))) 
                {
                    if (GameData.Instance.shouldPlayerSeeInviteFriendReminder())
                    {
                        // Marks the invite reward as claimed and saves immediately, so the
                        // reminder condition is not met again.
                        GameData.Instance.setUserInvitedEnterRewardClaimed();
                        GameData.Instance.savePlayerData(true);
                    }
                    else if(shouldShowFailuresOfferPopup())
                    {
                        // Uses the offer at index 10 of ShopOffersList. Resetting the failure
                        // count and marking the first sighting restarts the threshold in
                        // shouldShowFailuresOfferPopup, which then needs the full configured
                        // count.
                        ShopOffer shopOffer = ShopOffersManager.Instance.ShopOffersList[10];               
                        GameData.Instance.setFailuresForPopupOfferCount(0);
                        GameData.Instance.setSeenFailuresPopupOfferFirstTime();

                        // The popup root is turned off before the offer is set and on again
                        // afterwards, so it is re-enabled with the new offer even if it was
                        // already active.
                        ShopOfferPopup.MainObject.SetActive(false);
                        ShopOfferPopup.transform.localScale = new Vector3(1,1,1);
                        ShopOfferPopup.SetDisplayedOffer(shopOffer);
                        ShopOfferPopup.MainObject.SetActive(true);
                    }
                    else{
                        // hasAddedNewInvitationMessages always returns false, so this depends only
                        // on the tutorial being completed.
                        if(!hasAddedNewInvitationMessages() && canShowPopups())
                        {
                            showPopupsIfPossible();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls once per frame until ShopManager exists and is initialized, then shows the
    /// preregistration popup if a reward is pending.
    /// </summary>
    private IEnumerator checkForPreregistrationReward()
    {

        // Wait until Shop Manager is initialized
        while (ShopManager.Instance == null || !ShopManager.Instance.IsInitialized())
        {
            yield return CoroutineUtils.General.WaitForEndOfFrame;
        }

        if (GameData.Instance.getPreregistrationRewardPending())
        {
            preregistrationRewardPopup.SetActive(true);
        }
    }

    /// <summary>
    /// Shows at most one of: the chosen shop offer, the rate-us popup, or the subscription claim
    /// popup, in that priority, after ShopManager is ready.
    /// </summary>
    private IEnumerator showPopupsIfPossibleCoroutine(bool showLiveEventPopupOffer = false)
    {
        if (canShowPopups())
        {
            // Expires the current achievement offer first if its lifetime has elapsed.
            updateAchievementOfferTimeout();

            // Chosen before the wait, so any session flag that getShopOfferToDisplay sets is
            // already applied even if the wait takes several frames.
            ShopOffer offer = getShopOfferToDisplay(showLiveEventPopupOffer);
            ShopOffer achievementOffer = null;

            // Wait until Shop Manager is initialized
            while (ShopManager.Instance == null || !ShopManager.Instance.IsInitialized())
            {
                yield return CoroutineUtils.General.WaitForEndOfFrame;
            }

            // Get subscription info if appliable
            bool showSubscriptionClaimPopup = false;
            // The subscription popup is considered only when the remote flag is on, the galaxy map
            // panel is active and this is not a live-event session.
            if (SWRVE.GetResourceAttribute<bool>("Subscription_Monthly", 
                                                 "isEnabled", false) && 
                _panelsManager.currentActivePanel == galaxyMapPanel &&
                GameData.Instance.isLiveEventSession() == false)
            {
                ShopManager.Instance.UpdateSubscriptionInformation(false);

                SubscriptionInfo subManagerInfo = ShopManager.Instance.GetSubscriptionInfo();
                // Missing subscription info counts as showable; otherwise the player must be
                // subscribed, not expired, and past the claim cooldown.
                showSubscriptionClaimPopup = subManagerInfo == null || 
                                  (subManagerInfo.isSubscribed().Equals(Result.True) && subManagerInfo.isExpired().Equals(Result.False) && CanSubscriptionBeClaimed());
            }

            if (offer != null)
            {
                // Wait until Shop Manager is initialized
                while (ShopManager.Instance == null || !ShopManager.Instance.IsInitialized())
                {
                    yield return CoroutineUtils.General.WaitForEndOfFrame;
                }
				
                // Resets the scale before showing the popup.
                ShopOfferPopup.transform.localScale = new Vector3(1,1,1);
                ShopOfferPopup.SetDisplayedOffer(offer);
                ShopOfferPopup.MainObject.SetActive(true);
                yield break;
            }
            else if (achievementOffer != null)
            {
                // Wait until Shop Manager is initialized
                while (ShopManager.Instance == null || !ShopManager.Instance.IsInitialized())
                {
                    yield return CoroutineUtils.General.WaitForEndOfFrame;
                }
                
                ShopOfferPopup.transform.localScale = new Vector3(1,1,1);
                ShopOfferPopup.SetDisplayedOffer(achievementOffer);
                ShopOfferPopup.SetHeaderText(achievementOffer.Name);
                ShopOfferPopup.MainObject.SetActive(true);
                yield break;
            }
            else if (shouldShowRateUsPopup())
            {
                RateUsPopup.SetActive(true);
                yield break;
            }
            else if (showSubscriptionClaimPopup)
            {
                SubscriptionClaimPopup.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Claimable once the remaining time is zero or negative, e.g. -5 passes and 30 does not.
    /// </summary>
    private bool CanSubscriptionBeClaimed()
    {
        return GameData.Instance.GetClaimSubscriptionData().GetRemainingTimeToClaim() <= 0;
    }

    /// <summary>
    /// Used by checkForTutorialsAndPopups and TutorialCompleted; stopping the earlier run first
    /// keeps at most one popup chain running.
    /// </summary>
    public void showPopupsIfPossible(bool showLiveEventPopupOffer = false)
    {
        StopPopupsCoroutine();
        _showPopupsIfPossibleCoroutine = StartCoroutine(showPopupsIfPossibleCoroutine(showLiveEventPopupOffer));
    }

    public void StopPopupsCoroutine()
    {
        if (_showPopupsIfPossibleCoroutine != null)
        {
            StopCoroutine(_showPopupsIfPossibleCoroutine);
        }
    }

    /// <summary>
    /// Popups are allowed only after the main tutorial.
    /// </summary>
    public bool canShowPopups()
    {
        return GameData.Instance.isTutorialCompleted();
    }

    /// <summary>
    /// Returns true when the popup was shown, so callers skip their other popups. During the
    /// tutorial it never fires.
    /// </summary>
    bool ShowUpdatePopupIfNeeded(){
        if(!GameData.Instance.isTutorialCompleted())
            return false;
 
        // Versions are compared as longs built by Utils.VersionStringToLong; the remote default
        // "0.0.0" keeps the popup off when the attribute is not set.
        long currentVersion = Utils.VersionStringToLong(Application.version);

        string resourceIdentifier = "CurrentGameVersionAndroid";
        long minimumRequiredVersion = Utils.VersionStringToLong(SWRVE.GetResourceAttribute<string>("SWIM", resourceIdentifier, "0.0.0"));

        // E.g. a remote minimum of 2.5.0 against an app version of 2.4.1 shows the popup, as long
        // as VersionStringToLong keeps that order.
        if(minimumRequiredVersion > currentVersion)
        { 
            Deeplink.Instance.execute("menucampaign", false);
            UpdateGamePopup.gameObject.SetActive(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Covers the panel swap with a black screen. The one-second wait is in real time, so timeScale
    /// does not affect it.
    /// </summary>
    IEnumerator changePanelCoroutine(MenuPanel panel, NavigationButton button)
    {
        TransitionManager.Instance.setBlackScreen(true);
       
        yield return CoroutineUtils.Realtime.WaitFor1000Ms;

        // The panel and its navigation button are switched together so the bar matches the visible
        // panel.
        _panelsManager.ChangeActivePanel(panel);
        navigationBar.ChangeActiveButton(button);
        
        // Waits for the end of the frame before lifting the black screen, so the new panel has
        // been drawn.
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TransitionManager.Instance.setBlackScreen(false);      
    }

    void changePanel(MenuPanel panel, NavigationButton button)
    {
        StartCoroutine(changePanelCoroutine(panel, button));
    }

    /// <summary>
    /// Subscriptions here are removed in OnDisable. Each enable also adds one to both menu-entrance
    /// counters.
    /// </summary>
    void OnEnable()
    {
        GameData.Instance.TutorialCompleted += TutorialCompleted; 
        GameData.Instance.NotEnoughGems += NotEnoughGems;
        GameData.Instance.NotEnoughCoins += NotEnoughCoins;
        GameData.Instance.SetMenuEntrancesCounterOffer1(GameData.Instance.GetMenuEntrancesCounterOffer1() + 1);
        GameData.Instance.SetMenuEntrancesCounterOffer2(GameData.Instance.GetMenuEntrancesCounterOffer2() + 1);

        // Only wires the chest panel when a ShopManager already exists; otherwise it is left unset
        // here.
        if (ShopManager.Instance)
        {
            ShopManager.Instance.ChestOpeningPanel = ShopPanelHandler.chestOpeningPanel;
        }
    }

    void OnDisable()
    {
        // GameData may already be destroyed during teardown; Unity's implicit bool check skips the
        // unsubscription then.
        if (GameData.Instance)
        {
            GameData.Instance.TutorialCompleted -= TutorialCompleted;     
            GameData.Instance.NotEnoughGems -= NotEnoughGems;
            GameData.Instance.NotEnoughCoins -= NotEnoughCoins;
        }
    }

    void NotEnoughGems(int lackOfGems)
    {
        NotEnoughCurrency(lackOfGems, GameCurrency.GEMS);
    }

    void NotEnoughCoins(int lackOfCoins)
    {
        NotEnoughCurrency(lackOfCoins, GameCurrency.COINS);
    }

    /// <summary>
    /// Coins: when showPopup is false, the flag is armed and a fresh DeactivePopup timer is
    /// started; when it is true, the popup is shown with the shortfall and the flag is cleared.
    /// Gems: the shop opens directly on gems.
    /// </summary>
    void NotEnoughCurrency(int lackOfCoins, GameCurrency currency)
    {
        if (notEnoughCurrencyActive)
        {
            if (currency == GameCurrency.COINS)
            {
                if (!NotEnoughCurrencyPopUp.showPopup)
                {
                    NotEnoughCurrencyPopUp.SetActivePopUpFlag(true);
                    // Any pending timer is stopped first, so only the latest one clears the flag.
                    if (notEnoughCoroutine != null)
                        StopCoroutine(notEnoughCoroutine);
                    notEnoughCoroutine = DeactivePopup();
                    StartCoroutine(notEnoughCoroutine);
                }
                else
                {
                    NotEnoughCurrencyPopUp.ShowCurrencyPopup(lackOfCoins,currency);
                    NotEnoughCurrencyPopUp.SetActivePopUpFlag(false);
                }
            }
            else
            {
                OpenShop(GameCurrency.GEMS);
            }
        }
    }

    /// <summary>
    /// Enumerator of the running DeactivePopup timer, kept so a new shortfall can stop it.
    /// </summary>
    IEnumerator notEnoughCoroutine;


    /// <summary>
    /// Clears the popup flag after timeToDeactivate seconds of scaled time.
    /// </summary>
    IEnumerator DeactivePopup()
    {
        yield return new WaitForSeconds(NotEnoughCurrencyPopUp.timeToDeactivate);

        NotEnoughCurrencyPopUp.SetActivePopUpFlag(false);
    }

    /// <summary>
    /// Handler for GameData.TutorialCompleted: shows the update popup if needed, otherwise starts
    /// the offer popups.
    /// </summary>
    void TutorialCompleted()
    {
        if(!ShowUpdatePopupIfNeeded()){
            showPopupsIfPossible();
        }
    }

    /// <summary>
    /// Opens the store page and then quits the application.
    /// </summary>
    public void OnUpdateGameClick()
    {
        Application.OpenURL(GameData.GetStoreGameURL());

        Utils.ForceQuit();
    }

    // IMPLEMENTATIONS FOR POPUP DELEGATES
    void CheckInFromAnotherDeviceDelegate()
    {
        // Closes the shared popup only in the MainMenu scene and only when it is open.
        if (SceneManager.GetActiveScene().name == "MainMenu" && PopupScreen.IsOpened())
        {
            PopupScreen.ClosePopup();
        }
    }

    /// <summary>
    /// Restores the player's trial state and reloads the MainMenu scene.
    /// </summary>
    void AfterRestart()
    {
        GameData.Instance.Player.RestoreTrial();
        TransitionManager.Instance.transitionTo ("MainMenu");
    }
    
    
    /// <summary>
    /// Returns the first offer that qualifies, or null. Outside live-event mode the welcome offers
    /// are tried in order, Rick special first and then Big special. In live-event mode only the
    /// live-event offer can be returned.
    /// </summary>
    private ShopOffer getShopOfferToDisplay(bool showLiveEventPopup = false)
    {
        // Old offers are discarded before the new ones are generated.
        ShopOffersManager.Instance.DiscardOldShopOffers();
        ShopOffer welcomeRickOffer = ShopOffersManager.Instance.GenerateSpecialOffer(TransactionIDSuffix.welcome_offer_rick_special.ToString());
        ShopOffer welcomeBigOffer = ShopOffersManager.Instance.GenerateCustomOffer(TransactionIDSuffix.welcome_offer_big_special.ToString());
        ShopOffer liveEventOffer = ShopOffersManager.Instance.GenerateLiveEventOffer(TransactionIDSuffix.live_event_1_d1);

        var currentActiveTournament = GameData.Instance.getSessionTournament();
        
        // Example: a special event in progress, a ticket count of 2 against an entry cost of 3,
        // and the small offer not yet seen this session gives true when the caller asked for it or
        // the session tournament is special.
        bool shouldShowLiveEventsPopup = GameData.Instance.IsSpecialEventInProgress() && (showLiveEventPopup || (currentActiveTournament != null && currentActiveTournament.isSpecialTournament))
            && GameData.Instance.getSpecialEventTickets() < GameData.Instance.GetCurrentStageEnterCost() && !GameData.Instance.GameSession.SeenSmallLiveOffer;

        List<Skill> skillsInOrder = CharactersPanelHandler.getOrderedSkills();
        Skill firstLockedSkill = skillsInOrder.FirstOrDefault(x => x.IsLocked());

        ShopOffer skillOffer = null;

        if (firstLockedSkill != null)
        {
            skillOffer = ShopOffersManager.Instance.ShopOffersList.FirstOrDefault(x => x.productTransactionIdSuffix == firstLockedSkill.transactionIdSuffix);
        }
        if(!showLiveEventPopup && 
           canShowCharacterOfferPopup() 
           && skillOffer != null)
        {
            return skillOffer;
        }

        if (!showLiveEventPopup && 
           canOfferBeShownAsPopup(welcomeRickOffer))
        {
            return welcomeRickOffer;
        }
        else if (!showLiveEventPopup &&
                 canOfferBeShownAsPopup(welcomeBigOffer)
                )
        {
            return welcomeBigOffer;
        }
        else if ((showLiveEventPopup && canOfferBeShownAsPopup(liveEventOffer)) && shouldShowLiveEventsPopup
                 )
        {
            // Marking it seen in the session limits the live-event offer to once per session.
            GameData.Instance.GameSession.SeenSmallLiveOffer = true;
            return liveEventOffer;
        }

        return null;
    }

    /// <summary>
    /// True when the offer is one of the popup-eligible offers, is neither verified nor restored
    /// nor already seen, and, for the configured welcome offers, the player is at the configured
    /// mission.
    /// </summary>
    private bool canOfferBeShownAsPopup(ShopOffer offer)
    {
        List<ShopOffer> offersToShowAsPopups = new List<ShopOffer>();
        AddOfferToPopupPosibilites(offersToShowAsPopups, TransactionIDSuffix.welcome_offer_rick_d1);
        AddOfferToPopupPosibilites(offersToShowAsPopups, TransactionIDSuffix.welcome_offer_big_d1);
        AddOfferToPopupPosibilites(offersToShowAsPopups, TransactionIDSuffix.live_event_1_d1);
        AddOfferToPopupPosibilites(offersToShowAsPopups, TransactionIDSuffix.welcome_offer_rick_special);
        AddOfferToPopupPosibilites(offersToShowAsPopups, TransactionIDSuffix.welcome_offer_big_special);

        // Offers whose suffix is absent from ShopOffersList are never in the list, so they are
        // rejected here.
        if (!offersToShowAsPopups.Contains(offer))
        {
            //The offer found in the shop data doesn't match the filter. This is done to avoid selecting the generator offers.
            return false;
        }

        bool VerifiedPaymentResult = false;
        bool RestoredPurchasesResult = false;
        bool SeenOfferPopupResult = false;
        bool WelcomeOfferAvailableAfterXResult = false;

        // Checkear que no se haya comprado previamente
        // No fue comprado haciendo un restore de esta cuenta
        TransactionIDSuffix? welcomeOfferSwrveTransactionId = ShopOffersManager.Instance.GetCurrentWelcomeOfferTransactionIdFromSwrve("offer_id", "welcome_offer_rick");
        TransactionIDSuffix? welcomeOfferBigSwrveTransactionId = ShopOffersManager.Instance.GetCurrentWelcomeOfferBigTransactionIdFromSwrve("offer_id", "welcome_offer_big");

        bool isWelcomeOfferSwrveOffer = false;
        bool isWelcomeOfferSwrveOffer_big = false;
        // Requires ShopOffersList to hold an offer with the suffix returned from SWRVE; First
        // throws when none matches, and Value throws when the suffix is null.
        if(offer == ShopOffersManager.Instance.ShopOffersList.First(x => x.productTransactionIdSuffix == welcomeOfferSwrveTransactionId.Value))
        {
            isWelcomeOfferSwrveOffer = true;
            // The remote mission number is one-based and the level index zero-based: the default 4
            // gives 3, and the offer passes only while the highest completed level is exactly 3.
            int requiredMissionIndex = SWRVE.GetResourceAttribute<int>("WelcomeOffer", "ShownAfterMission", 4) - 1;
            WelcomeOfferAvailableAfterXResult = GameData.Instance.getHighestCompletedLevel() == requiredMissionIndex;
        }
        else if (offer == ShopOffersManager.Instance.ShopOffersList.First(x => x.productTransactionIdSuffix == welcomeOfferBigSwrveTransactionId.Value))
        {
            isWelcomeOfferSwrveOffer_big = true;
            // Same rule for the big offer: the default 7 gives index 6.
            int requiredMissionIndex = SWRVE.GetResourceAttribute<int>("WelcomeOffer_Big", "ShownAfterMission", 7) - 1;
            WelcomeOfferAvailableAfterXResult = GameData.Instance.getHighestCompletedLevel() == requiredMissionIndex;
        }
        else
        {
            WelcomeOfferAvailableAfterXResult = true;
        }

        // Each check passes when the offer's suffix is not in the corresponding verified, restored
        // or seen list.
        VerifiedPaymentResult = !GameData.Instance.GetVerifiedPurchasesIds().Contains(offer.TransactionIdSuffix);
        RestoredPurchasesResult = !GameData.Instance.GetRestoredPurchasesIds().Contains(offer.TransactionIdSuffix);
        SeenOfferPopupResult = !GameData.Instance.GetSeenOfferPopups().Contains(offer.TransactionIdSuffix);

        if (isWelcomeOfferSwrveOffer || isWelcomeOfferSwrveOffer_big)
        {
            string resourceName = isWelcomeOfferSwrveOffer ? "WelcomeOffer" : "WelcomeOffer_Big";
            string otherProductId = SWRVE.GetResourceAttribute<string>(resourceName, "other_offer_id", "");
            // When another product id is configured, the three results are replaced by checks on
            // that id, not combined with the ones above; an empty id keeps the original checks.
            if (otherProductId.Length > 0)
            {
                VerifiedPaymentResult = !GameData.Instance.GetVerifiedPurchasesIds().Contains(otherProductId);
                RestoredPurchasesResult = !GameData.Instance.GetRestoredPurchasesIds().Contains(otherProductId);
                SeenOfferPopupResult = !GameData.Instance.GetSeenOfferPopups().Contains(otherProductId);
            }
        }

        if (offer.productTransactionIdSuffix.Equals(TransactionIDSuffix.live_event_1_d1))
        {
            // MultipleVisibilityOnPopup returns true for this suffix, so having seen it before
            // does not block the live-event offer; the session flag in getShopOfferToDisplay
            // limits it instead.
            SeenOfferPopupResult = MultipleVisibilityOnPopup(offer);
        }

        return VerifiedPaymentResult && RestoredPurchasesResult && SeenOfferPopupResult && WelcomeOfferAvailableAfterXResult;
    }
    
    /// <summary>
    /// True exactly when the offer's suffix is live_event_1_d1.
    /// </summary>
    private static bool MultipleVisibilityOnPopup(ShopOffer offer)
    {
        return offer.productTransactionIdSuffix.Equals(TransactionIDSuffix.live_event_1_d1);
    }
    
    
    /// <summary>
    /// When no achievement offer is current, or the current one is marked seen, takes the head of
    /// the queue if it has not been seen. It then records it as current, timestamps it, marks it
    /// seen and saves before generating the offer. Returns null otherwise.
    /// </summary>
    private ShopOffer getAchievementOfferToDisplay()
    {
        if (string.IsNullOrEmpty(GameData.Instance.CurrentlyDisplayedAchievementOffer) ||
            GameData.Instance.GetSeenSpecialOfferIds().Contains(GameData.Instance.CurrentlyDisplayedAchievementOffer))
        {
            if (GameData.Instance.AchievementOffersToShow.Count > 0 &&
                !GameData.Instance.GetSeenOfferPopups().Contains(GameData.Instance.AchievementOffersToShow[0]))
            {
                string achievementOffer = GameData.Instance.AchievementOffersToShow[0];
                GameData.Instance.AchievementOffersToShow.RemoveAt(0);
                GameData.Instance.CurrentlyDisplayedAchievementOffer = achievementOffer;
                GameData.Instance.AchievementOfferTimestamp = Utils.getSystemTimestamp();
                GameData.Instance.AddSeenOfferPopup(achievementOffer);
                GameData.Instance.savePlayerData(true);
                return ShopOffersManager.Instance.GenerateAchievementOffer(achievementOffer);
            }
        }

        return null;
    }

    /// <summary>
    /// Lifetime defaults to 86400 seconds. Example: stored timestamp 1000 and now 90000 gives 89000
    /// elapsed, so the offer expires, is added to the seen special offers and current is cleared.
    /// </summary>
    private void updateAchievementOfferTimeout()
    {
        int achievementOfferLifetime = SWRVE.GetResourceAttribute<int>("AchievementOffers", "AchievementOfferDurationSeconds", 86400);
        long elapsedTime = Utils.getSystemTimestamp() - GameData.Instance.AchievementOfferTimestamp;

        if (achievementOfferLifetime - elapsedTime <= 0)
        {
            GameData.Instance.AchievementOfferTimestamp = 0;
            GameData.Instance.AddSeenSpecialOfferId(GameData.Instance.CurrentlyDisplayedAchievementOffer);
            GameData.Instance.CurrentlyDisplayedAchievementOffer = "";
        }
    }


    /// <summary>
    /// Consumes one interval from the counter when it has reached it: counter 7 with interval 5
    /// stores 2, saves and returns true; counter 4 returns false with nothing changed.
    /// </summary>
    bool checkOfferAvailability(int counter, int interval, ShopOffer offer, Action<int> counterSetter)
    {
        if (counter >= interval)
        {
            counterSetter(counter - interval);
            GameData.Instance.savePlayerData(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the first offer with the given suffix, if any; suffixes with no offer in the list are
    /// skipped.
    /// </summary>
    void AddOfferToPopupPosibilites(List<ShopOffer> offersToShowAsPopups, TransactionIDSuffix offerSuffix)
    {
        if (ShopOffersManager.Instance.ShopOffersList.ToList().Exists(x => x.productTransactionIdSuffix == offerSuffix))
        {
            ShopOffer offer = ShopOffersManager.Instance.ShopOffersList.First(x => x.productTransactionIdSuffix == offerSuffix);
            offersToShowAsPopups.Add(offer);
        }
    }
    
    /// <summary>
    /// The platform-specific mission number is one-based: the default 5 gives index 4, and the
    /// popup qualifies only at exactly that level and only if never seen.
    /// </summary>
    private bool shouldShowRateUsPopup()
    {
        int missionAfterWhichRateUsShouldBeShown = SWRVE.GetPlatformSpecificResourceAttribute<int>("RateUs", "ShownAfterMission", 5) - 1;
        bool completedRequiredMissions = GameData.Instance.getHighestCompletedLevel() == missionAfterWhichRateUsShouldBeShown;
        bool rateUsPopupNotSeenBefore = !GameData.Instance.SawRateUsPopup;

        return completedRequiredMissions && rateUsPopupNotSeenBefore;
    }
    
    /// <summary>
    /// Name entry popup limited to 12 characters. On end of edit, a blank entry is replaced with
    /// the placeholder text and any other entry is trimmed.
    /// </summary>
    public void ShowPopupChooseName()
    {
        PopupScreen.AutoCloseOnButtonClick = false;
        PopupScreen.mainInputField.characterLimit = 12;
        PopupScreen.mainInputField.onEndEdit.AddListener(delegate (string str) {
            if (str.Trim().Length < 1)
            {
                PopupScreen.mainInputField.text = PopupScreen.mainInputFieldPlaceholder.text;
            }
            else
            {
                PopupScreen.mainInputField.text = str.Trim();
            }
        });

        PopupScreen.ShowPopup(Localizer.Instance.getLocalizedText("POPUP_NAME_CALL"),
                    Localizer.Instance.getLocalizedText("POPUP_NAME_INSERT"),
                    "ChangeNamePopup",
                    Localizer.Instance.getLocalizedText("POPUP_NAME_ACCEPT"),
                    Localizer.Instance.getLocalizedText("POPUP_NAME_RANDOMIZE"), "", GameData.Instance.getPlayerName(),
                    false, false, true,
                    () =>
                    {
                        PopupScreen.setNewPlayerName();
                    }, () =>
                    {
                        PopupScreen.generateRandomName();
                    }, null);

        PopupScreen.CloseButton.SetActive(true);

    }

    public void ToggleFacebookLoginLogout()
    {
        FacebookLoginService.Instance.ToggleFacebookLoginLogout();
    }

    public void ShowRestoreNotification()
    {
        PanelRestoreInfo.SetActive(true);
    }

    void Update ()
    {
        
		// The back-button action is only consulted once the earlier checks pass, because && stops
		// at the first false; if it returns true, that action consumed the key press.
		if (Input.GetKeyDown(KeyCode.Escape) && !PopupScreen.gameObject.activeSelf && !contextTutorialRunning 
            && !GameData.Instance.executeAndroidBackButtonAction()
            && GameData.Instance.isTutorialCompleted())
        {
            // On the main panel Escape asks to quit; on any other panel it returns to the main
            // panel with the play button selected.
            if (_panelsManager.currentActivePanel == mainPanel) 
            {
                // Registers a back action that closes the quit popup and clears itself.
                GameData.Instance.setAndroidBackButtonAction (delegate {
                    PopupScreen.ClosePopup ();
                    GameData.Instance.setAndroidBackButtonAction (null);
                });

                PopupScreen.ShowPopup (Localizer.text ("SYS_QUIT_TITLE"),
                    Localizer.text ("SYS_QUIT_MESSAGE"),
                    Localizer.text ("ApplicationQuitPopup"),
                    Localizer.text ("OK"),
                    Localizer.text ("BACK"), "", "", false, false, false,
                    delegate {
                        Utils.ForceQuit ();
                    },
                    delegate {
                        GameData.Instance.setAndroidBackButtonAction (null);
                    }, null);    
            } else 
            {
                _panelsManager.ChangeActivePanel(mainPanel);
                navigationBar.ChangeActiveButton(playButton);
            }
        }
    }

    /// <summary>
    /// Switches the navigation button and panel to the shop first, then lets the shop scroll to the
    /// given tile.
    /// </summary>
    public void OpenShop(RectTransform shopTile)
    {
        changeNavigationButtonAndPanelToShop();
        ShopPanelHandler.OpenShop(shopTile);
    }
    
    public void OpenShop(GameCurrency currency)
    {
        changeNavigationButtonAndPanelToShop();
        ShopPanelHandler.OpenShop(currency);
    }
    
    /// <summary>
    /// Only scrolls the shop; unlike OpenShop it does not change the active panel or button.
    /// </summary>
    public void OpenShopAtCoinDoublerTiles()
    {
        ShopPanelHandler.OpenShopAndMoveToCoinDoublerTiles();
    }
    
    private void changeNavigationButtonAndPanelToShop()
    {
        navigationBar.ChangeActiveButton(ShopButton);
        _panelsManager.ChangeActivePanel(ShopPanelHandler.GetComponent<MenuPanel>());
    }

    /// <summary>
    /// Returns true in every case.
    /// </summary>
    public bool CheckSwimErrors()
    {   
        
        return true;
    }

    public void ShowHunterPopup()
    {
        HunterPointsPopup.gameObject.SetActive(true);
        HunterPointsPopup.Show();
    }
    
    public MenuPanelsManager GetMenuPanelsManager()
    {
        return _panelsManager;
    }

    /// <summary>
    /// Returns false in every case, so the popup step in checkForTutorialsAndPopups depends only on
    /// canShowPopups.
    /// </summary>
    private bool hasAddedNewInvitationMessages() {
        return false;
    }

    /// <summary>
    /// Returns false in every case, so getShopOfferToDisplay never returns the skill offer.
    /// </summary>
    private bool canShowCharacterOfferPopup()
    {
        return false;
    }
    
    /// <summary>
    /// With the default threshold of 3: after a return to the menu from a failure, while
    /// ShopManager is ready and not restoring and the machine gun is neither bought nor unlocked,
    /// the offer shows at 3 failures, or already at 1 if it has never been seen. A threshold of 0
    /// or less disables it.
    /// </summary>
    private bool shouldShowFailuresOfferPopup()
    {
        int offerMinFailures = SWRVE.GetResourceAttribute<int>("Shop", "FailuresToPopupOffer", 3);
        bool wasMachineGunAlreadyPurchased = GameData.Instance.GetBoughtSkillsIds().Contains(GameData.Instance.getSkills().CharacterMachineGun.Id);
        bool machineGunIsLocked = GameData.Instance.getSkills().CharacterMachineGun.IsLocked();
        return GameData.Instance.GameSession.ReturnedToMenuAfterFailure &&
               ShopManager.Instance.IsInitialized() &&
               !ShopManager.Instance.IsRestore &&
               offerMinFailures > 0 &&
               !wasMachineGunAlreadyPurchased &&
               machineGunIsLocked &&
               (GameData.Instance.getFailuresForPopupOfferCount() >= offerMinFailures ||
                (GameData.Instance.getFailuresForPopupOfferCount() >= 1 &&
                 !GameData.Instance.seenFailuresPopupOfferFirstTime()));
    }

    /// <summary>
    /// Returns true when more than TimeRequired minutes have passed since the stored timestamp; the
    /// default 4320 becomes 259200 seconds. The timestamp is refreshed only when the answer is
    /// false, so an in-progress reward stays in progress on later entries. A zero timestamp stores
    /// the current time and returns false.
    /// </summary>
    private bool processAndCheckLongAbsenceReward()
    {
        int timeRequired = SWRVE.GetResourceAttribute<int>("LongAbsenceReward", "TimeRequired", 4320);
        long lastSeenInMenu = GameData.Instance.getLastSeenInMenuTimestamp();
        
        bool longAbsenceRewardInProgress = false;
        if (lastSeenInMenu != 0)
        {
            long currentLocalTimestamp = Utils.getServerToLocalTimestamp();
            longAbsenceRewardInProgress = (currentLocalTimestamp - lastSeenInMenu > timeRequired * 60);
            if (!longAbsenceRewardInProgress)
            {
                updateLastSeenInMenuTimestamp(currentLocalTimestamp);
            }
        }
        else
        {
            updateLastSeenInMenuTimestamp(Utils.getServerToLocalTimestamp());
        }

        return longAbsenceRewardInProgress;
    }
    
    /// <summary>
    /// Stores the timestamp and saves player data immediately.
    /// </summary>
    private void updateLastSeenInMenuTimestamp(long currentLocalTimestamp)
    {
        GameData.Instance.setLastSeenInMenuTimestamp(currentLocalTimestamp);
        GameData.Instance.savePlayerData(true);
    }

    /// <summary>
    /// Waits 300 ms before showing the join-events popup.
    /// </summary>
    private IEnumerator launchJoinEventsCoroutine()
    {
        yield return CoroutineUtils.General.WaitFor300Ms;
        JoinLiveEventsPopup.ShowPopup();
    }
    
    /// <summary>
    /// Example with the default frequency 5: a highest completed level of 4 gives (4 + 1) % 5 == 0,
    /// so the popup qualifies if 4 differs from the stored level. Storing it prevents a repeat at
    /// the same level. A frequency of 0 or less disables the popup.
    /// </summary>
    private bool shouldShowJoinEventsPopup()
    {
        const int defaultNumberMissionsForJoinEvents = 5;
        int numMissionsJoinEventsFreq = SWRVE.GetResourceAttribute<int>("Features", "JoinLiveEventsPopupFreq", defaultNumberMissionsForJoinEvents);
        if(numMissionsJoinEventsFreq <= 0)
            return false;
        
        int currentCompletedMissions = GameData.Instance.getHighestCompletedLevel();

        if(currentCompletedMissions != lastHighestCompletedLevel && (currentCompletedMissions + 1) % numMissionsJoinEventsFreq == 0)
        {   
            // Allowed after the main tutorial, or during it only while the ability-upgrade
            // tutorial is still pending.
            if(GameData.Instance.isTutorialCompleted() || 
              (!GameData.Instance.isTutorialCompleted() && !GameData.Instance.tutorialAbilityUpgradeCompleted))
            {
                lastHighestCompletedLevel = currentCompletedMissions;
                return true;
            }
        }

        return false;
    }
}
