/*
 * Shows one special live event tile. Awake reads the stage entry cost, subscribes to ticket
 * changes, fills every text from GameData, SWRVE and localisation, and starts the bobbing arrow
 * that matches the stage mode. The owning panel registers objects to hide when a scroll drag
 * starts and to show again when the dots navigation reports a page, and it also supplies the
 * tournament to play. Pressing enter spends tickets and starts the event through
 * LiveEventsController, opens the ticket shop when tickets are short, or leaves the no-connection
 * popup in charge when offline. OnDestroy removes every subscription it made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SpecialEventTile : MonoBehaviour
{
    [Header("Text Components")]
    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Text goalText;

    [SerializeField]
    private Text bestScoreText;

    [SerializeField]
    private Text ticketsText;

    [SerializeField]
    private Text stageText;

    [SerializeField]
    private Text enterButtonText;

    [SerializeField]
    private Text eventDescriptionText;

    [SerializeField]
    private Text mainRewardName;

    [Space]
    [SerializeField]
    private GameObject mainRewardTopObject;

    [SerializeField]
    private DelayedButton enterButton;

    [Header("Stage reward components")]
    [SerializeField]
    private Text coinsText;

    [SerializeField]
    private Text gemsText;

    [SerializeField]
    private Image skillImage;

    [SerializeField]
    private GameObject upgradeArrowUp;

    [SerializeField]
    private GameObject upgradeArrowDown;

    private DotsNavigationHandler dotsNavigationHandler;
    private ScrollRectAutoSnap scrollRectAutoSnap;

    /// <summary>
    /// Both lists are treated the same way: shown after a page change and hidden when a drag
    /// starts. Each is created on first add.
    /// </summary>
    private List<GameObject> inverseActiveStateObjects;
    private List<GameObject> activeStateObjects;

    /// <summary>
    /// Read only once in Awake, so the button text and the ticket check keep this value for the
    /// tile's lifetime.
    /// </summary>
    private int enterCost;

    [HideInInspector]

    public LiveEventsPanel liveEventsPanel;

    private Tournament tournament;

    /// <summary>
    /// Copied from enterCost in EnterClicked. PlayEvent spends and reports this value, so a retry
    /// from the connection popup charges the same amount.
    /// </summary>
    private int _currentEntryCost;
    
    private void Awake()
    {
        enterCost = GameData.Instance.GetCurrentStageEnterCost();
        GameData.Instance.SpecialEventTicketsAmountChanged += onTicketsAmountChanged;
        updatePanelTexts();

        // Set which reward indicator we should activate.
        bool isNormalRewardWon = GameData.Instance.GetCurrentSpecialEventStage().ModeNumber == 0;
        // Mode 0 shows the down arrow; any other mode shows the up arrow.
        if (isNormalRewardWon)
        {
            upgradeArrowDown.gameObject.SetActive(true);
            upgradeArrowUp.gameObject.SetActive(false);
            StartCoroutine(startSineMovementCoroutine(upgradeArrowDown));
        }
        else
        {
            upgradeArrowUp.gameObject.SetActive(true);
            upgradeArrowDown.gameObject.SetActive(false);
            StartCoroutine(startSineMovementCoroutine(upgradeArrowUp));
        }
    }

    /// <summary>
    /// SineMovement on the arrow is enabled only after a 10 ms wait.
    /// </summary>
    private IEnumerator startSineMovementCoroutine(GameObject go)
    {
        yield return CoroutineUtils.General.WaitFor10Ms;
        go.GetComponent<SineMovement>().enabled = true;
    }
    
    /// <summary>
    /// The amount argument is ignored; the count is read again from GameData, and the ticket
    /// counter's parent gets a short 25% scale punch lasting 0.25 s.
    /// </summary>
    private void onTicketsAmountChanged(int amount)
    {
        ticketsText.text = string.Format(Localizer.Instance.getLocalizedText("TICKETSY"), GameData.Instance.getSpecialEventTickets());
        ticketsText.transform.parent.DOPunchScale(Vector3.one * 0.25f, 0.25f, 1);
    }

    private void updatePanelTexts()
    {
        // Stages are numbered from 1, so the stage minus one indexes both the reward list and
        // ObjectiveTimes, and each must hold at least that many entries. The last reward is used
        // as the event's main reward, so the list must not be empty.
        int currentStage = GameData.Instance.GetSpecialEventCurrentStage();

        SpecialEventStage specialEventStage = GameData.Instance.GetCurrentSpecialEventStage();

        DateTime end = Utils.getDateTimeFromTimestamp(GameData.Instance.GetSpecialEventEndTimestamp());

        List<CustomReward> stageRewards = GameData.Instance.GetSpecialEventCurrentRewards();
        var lastReward = stageRewards[stageRewards.Count - 1];

        // Set dates and event name
        if (GameData.Instance.SpecialEventDoneAlreadyOnce())
        {
            // Players who already finished the event once get the alternative ribbon, which has no
            // reward name and always uses day.month.year.
            string format = Localizer.Instance.getLocalizedText("SPECIAL_EVENT_ALTERNATIVE_RIBBON_TEXT");
            eventDescriptionText.text = string.Format(format, end.ToString("dd.MM.yyyy"));
        }
        else
        {
            string format = Localizer.Instance.getLocalizedText("SPECIAL_EVENT_RIBBON_TEXT");
            string playerLanguage = GameData.Instance.GetPlayerLanguage();
            // Japanese players get the end date as year.month.day; everyone else gets
            // day.month.year.
            if (!String.IsNullOrEmpty(playerLanguage)
                && playerLanguage.Equals("ja"))
            {
                eventDescriptionText.text = string.Format(format, Localizer.Instance.getLocalizedText(lastReward.rewardName), end.ToString("yyyy.MM.dd"));
            }
            else
            {
                eventDescriptionText.text = string.Format(format, Localizer.Instance.getLocalizedText(lastReward.rewardName), end.ToString("dd.MM.yyyy"));
            }
        }

        if (GameData.Instance.SpecialEventDoneAlreadyOnce())
        {
            // For players who finished once, the main reward header is hidden, so its name is
            // never filled in.
            mainRewardTopObject.gameObject.SetActive(false);
        }
        else
        {
            mainRewardName.text = Localizer.Instance.getLocalizedText(lastReward.rewardName);
        }
        

        // Get ObjectiveTimes for the "X in Y seconds" description of the event
        var separatedTimes = SWRVE.GetPlatformSpecificResourceAttribute("SpecialEvent", "ObjectiveTimes", "120, 120, 120, 120, 120").Split(',');
        // The SWRVE value is a comma-separated list of seconds per stage. Entries with surrounding
        // spaces still parse, and an entry that fails to parse falls back to 120.
        var stageTime = 120f;
        float parsedTime;
        if (float.TryParse(separatedTimes[GameData.Instance.GetSpecialEventCurrentStage() - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out parsedTime))
        {
            stageTime = parsedTime;
        }

        var progressText = LiveEventModeController.GetProgressRepresentation(TournamentGameMode.HORDE, GameData.Instance.GetCurrentStageGoal(), false);
        // Mode 0 appends the goal's progress text to the description. Other modes insert the goal
        // into the description and append the stage time scaled by 100, so 120 becomes 12000.
        if(specialEventStage.ModeNumber == 0)
        {
            descriptionText.text = Localizer.Instance.getLocalizedText(specialEventStage.DescriptionId) + " " + progressText;
        }
        else
        {
            var challengePrefix = string.Format(Localizer.Instance.getLocalizedText(specialEventStage.DescriptionId), GameData.Instance.GetCurrentStageGoal());
            var challengeProgress = LiveEventModeController.GetProgressRepresentation(TournamentGameMode.HORDE, (int)(stageTime * 100), false);
            descriptionText.text = challengePrefix + " " + challengeProgress;
        }

        goalText.text = specialEventStage.GetProgressRepresentation(GameData.Instance.GetCurrentStageGoal());

        bestScoreText.text = specialEventStage.GetProgressRepresentation(GameData.Instance.GetSpecialEventCurrentHighscore());

        ticketsText.text = string.Format(Localizer.Instance.getLocalizedText("TICKETSY"), GameData.Instance.getSpecialEventTickets());

        stageText.text = string.Format(Localizer.Instance.getLocalizedText("STAGEXY"), currentStage, GameData.Instance.GetSpecialEventStagesCount());

        enterButtonText.text = Localizer.Instance.getLocalizedText("LIVE_EVENTS_ENTER") + $" {enterCost}";

        // Only the current stage's reward drives the reward icon and amount.
        processStageReward(stageRewards[GameData.Instance.GetSpecialEventCurrentStage() - 1]);
    }

    private void processStageReward(CustomReward currentReward)
    {
        // Gems and coins show their amount and a skill shows its icon; each shown reward activates
        // the parent of its text or image. Trophies, chests, keys and none show nothing, and any
        // other type throws.
        var rewardType = currentReward.rewardType;
        switch(rewardType)
        {
            case RewardType.REWARD_GEMS:
                gemsText.text = currentReward.amount.ToString();
                gemsText.transform.parent.gameObject.SetActive(true);
                break;
            case RewardType.REWARD_SKILL:
                // The skill key is the reward name without "SKILL_", so "SKILL_X" looks up "X"; a
                // missing key throws.
                var skill = GameData.Instance.getSkills().SkillsDictionary[currentReward.rewardName.Replace("SKILL_", string.Empty)];
                skillImage.sprite = skill.Icon;
                skillImage.transform.parent.gameObject.SetActive(true);
                break;
            case RewardType.REWARD_COINS:
                coinsText.text = currentReward.amount.ToString();
                coinsText.transform.parent.gameObject.SetActive(true);
                break;
            case RewardType.REWARD_TROPHIES:
            case RewardType.REWARD_CHEST:
            case RewardType.REWARD_KEYS:
            case RewardType.REWARD_NONE:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void AddGameObjectToInverseActiveState(GameObject obj)
    {
        if (inverseActiveStateObjects == null)
        {
            inverseActiveStateObjects = new List<GameObject>();
        }
        // A duplicate add is stored twice and toggled twice.
        inverseActiveStateObjects.Add(obj);
    }

    public void AddGameObjectToActiveState(GameObject obj)
    {
        if (activeStateObjects == null)
        {
            activeStateObjects = new List<GameObject>();
        }
        activeStateObjects.Add(obj);
    }

    public void AttachMethodToDotsNavigationHandler(DotsNavigationHandler handler)
    {
        dotsNavigationHandler = handler;
        // Each call adds a subscription, but OnDestroy removes only the one on the handler stored
        // last.
        dotsNavigationHandler.onScrollAction += updateObjectsStateOnScroll;
    }

    public void AttachMethodToScrollRectAutoSnap(ScrollRectAutoSnap autoSnap)
    {
        scrollRectAutoSnap = autoSnap;
        scrollRectAutoSnap.dragStartDelegate += disableObjectsToHide;
    }

    public void SetTournament(Tournament newTournament)
    {
        tournament = newTournament;
    }

    private void updateObjectsStateOnScroll(int pageIndex)
    {
        // pageIndex is not used. Nothing happens until the inverse list and the dots handler both
        // exist; after that, every registered object is activated.
        if (inverseActiveStateObjects == null || dotsNavigationHandler == null)
        {
            return;
        }

        for (int i = 0; i < inverseActiveStateObjects.Count; i++)
        {
            inverseActiveStateObjects[i].SetActive(true);
        }

        if (activeStateObjects != null && activeStateObjects.Count > 0)
        {
            for (int i = 0; i < activeStateObjects.Count; i++)
            {
                activeStateObjects[i].SetActive(true);
            }
        }
    }

    private void disableObjectsToHide()
    {
        // This also requires the dots handler, so without one a drag start hides nothing.
        if (inverseActiveStateObjects == null || dotsNavigationHandler == null)
        {
            return;
        }
        for (int i = 0; i < inverseActiveStateObjects.Count; i++)
        {
            inverseActiveStateObjects[i].SetActive(false);
        }
        if (activeStateObjects != null)
        {
            for (int i = 0; i < activeStateObjects.Count; i++)
            {
                activeStateObjects[i].SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        if (dotsNavigationHandler != null)
        {
            dotsNavigationHandler.onScrollAction -= updateObjectsStateOnScroll;
        }
        if (scrollRectAutoSnap != null)
        {
            scrollRectAutoSnap.dragStartDelegate -= disableObjectsToHide;
        }

        // GameData may already be gone when the tile is destroyed, so the ticket event is
        // unsubscribed only if it still exists.
        if (GameData.Instance != null)
        {
            GameData.Instance.SpecialEventTicketsAmountChanged -= onTicketsAmountChanged;
        }
    }

    #region Tournament play

    /// <summary>
    ///     Enter the event, or open the ticket shop when out of tickets
    /// </summary>
    public void EnterClicked()
    {
        // Having exactly the cost is enough: 3 tickets at cost 3 enter. The button is disabled at
        // once so a second click cannot start another entry.
        if (GameData.Instance.getSpecialEventTickets() >= enterCost)
        {
            enterButton.interactable = false;
            _currentEntryCost = enterCost;
            this.PlayEvent();
        }
        else
        {
            // The shop is opened flagged as an out-of-tickets prompt.
            liveEventsPanel.SpecialLiveEventMiniTicketShopPopupHandlerRef.IsOutOfTicketsPopup= true;
            liveEventsPanel.SpecialLiveEventMiniTicketShopPopupHandlerRef.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes itself first, so each subscription closes the popup at most once.
    /// </summary>
    private void closeNoInternetConnectionPopup()
    {
        // Remove events connected to this popup in LiveEventsController
        LiveEventsController.Instance.onTournamentRequestAction -= closeNoInternetConnectionPopup;
        MenuStateManager.Instance.checkInternetConnection.noConnectionPopup.ClosePopup();
    }

    /// <summary>
    /// Removing the handler first stops repeated calls, including retries from the popup, from
    /// stacking subscriptions. Removing a handler that is not subscribed has no effect.
    /// </summary>
    public void PlayEvent()
    {
        // Remove events connected to closing No internet connection popup
        LiveEventsController.Instance.onTournamentRequestAction -= closeNoInternetConnectionPopup;

        // Check internet connection before request tournament
        if (!InternetConnectionManager.Instance.isConnected())
        {
            // When offline, if the popup is shown (its retry reruns PlayEvent) or CheckSwimErrors
            // fails, the tile waits for the tournament request to close the popup. It re-enables
            // the button and returns without spending anything. If neither condition holds, entry
            // continues even while offline.
            if (MenuStateManager.Instance.checkInternetConnection.showPopup(() => PlayEvent()) || !MenuStateManager.Instance.CheckSwimErrors())
            {
                // Connect close popup events in LiveEventsController.RequestTournament method
                LiveEventsController.Instance.onTournamentRequestAction += closeNoInternetConnectionPopup;
                enterButton.interactable = true;
                return;
            }
        }

        enterButton.interactable = false;
        // Tickets are spent before the request, and a SWRVE purchase event records the same amount
        // with quantity 1.
        GameData.Instance.spendSpecialEventTickets(_currentEntryCost, null);
        SWRVE.SendPurchase("SpecialLiveEventEnter", "SPECIAL_EVENT_TICKETS", _currentEntryCost, 1);

        // tournament is whatever SetTournament last stored, or null if it was never called.
        LiveEventsController.Instance.PlayLiveEvent(tournament, false);
    }
    #endregion
}
