/*
 * Builds and lays out the live event panel each time it is enabled. OnEnable asks ZalviToServer
 * for event info, then RefreshEvents rebuilds the tiles through CreateEventMap, GetLeaderboard
 * fetches the top players and UpdateTimer counts the remaining time down once a second.
 * CreateEventMap groups tournaments by start time, puts an optional special event tournament
 * first, instantiates one tile per tournament into scrollContent and places them side by side.
 * Chest buttons mirror the counts in liveEvents, and OnGetChestBtn claims a chest, fills a chest
 * config from the reply and opens it. OnDisable destroys the tiles and stops the coroutines, so
 * every enable rebuilds from scratch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/**
 * When showing up, shows scrollable panel with list of current live event tournaments
 */

public class LiveEventsPanel : MonoBehaviour
{
	public GameObject panelView;
	public RectTransform scrollViewport;
	public RectTransform scrollContent;
	public GameObject requestInProgressIndicator;
	public LiveEventTile eventTilePrefab;
	public Text timerPrefix;
	public LightweightMaskTimer maskTimer;
	public Text secondTimerPrefix;
	public LightweightMaskTimer secondMaskTimer;
	public GameObject infoPanelGameObject;
	public TutorialLiveEventsAfterPlay tutorialLiveEventsAfterPlay;
	public GameObject bestPlayersButton;
	public GameObject getBigChestButton;
	public GameObject bigChestTip;
	public Text bigChestNum;
	public GameObject getMidChestButton;
	public GameObject midChestTip;
	public Text midChestNum;
	public GameObject ticketsMiniShopButton;
	public GameObject keysChests;

	public BestPlayersLeaderboard bestPlayersLeaderboard;
	public Sprite bestPlayersLeaderboardTrophyIcon;

	public TutorialLiveEventsUnlocked tutorialLiveEventsUnlocked;

	public SpecialLiveEventMiniTicketShopPopupHandler SpecialLiveEventMiniTicketShopPopupHandlerRef;

	public GameObject EventsTitleHeader;
	public GameObject SecondEventsTitleHeader;
	private LiveEventsController _eventsController;
	/// <summary>
	/// Set by ShowRequestInProgressIndicator and cleared by HideRequestInProgressIndicator, so it
	/// is true while the event info request is pending.
	/// </summary>
	private bool _tournamentsRequestInProgress;
	/// <summary>
	/// Holds only regular tournament tiles; the special event tile lives in _specialEventTile, and
	/// DestroyEventMap empties both.
	/// </summary>
	private List<LiveEventTile> _eventTiles;
	private GameObject _specialEventTile; // The prefab instance for the special event live event tile
	/// <summary>
	/// Gets one entry per row group in CreateEventMap: the start timestamp of that group's first
	/// tournament, added in ascending key order.
	/// </summary>
	private List<long> _tournamentStartTimestamps;

	private long _eventStartsTimestamp;
	/// <summary>
	/// Invoked at the end of CreateEventMap, after every tile has been placed.
	/// </summary>
	public Action eventsTilesRefreshed;

	private Dictionary<int, List<Tournament>> tournamentsGroups;
	/// <summary>
	/// Ensures keysChests is shifted only once; OnDisable does not reset it, so the shift survives
	/// later enables of this component.
	/// </summary>
	private bool chestHasBeenMoved = false;

	/// <summary>
	/// Last event info from the server; RefreshChestBtns reads its chest counts and OnGetChestBtn
	/// decrements them after a claim.
	/// </summary>
	[HideInInspector] public ZalviToServer.LiveEventData liveEvents;
	/// <summary>
	/// Remaining time, computed as settletime minus curtime; UpdateTimer lowers it by one each
	/// second, so settletime 1000 and curtime 400 show 600 counting down.
	/// </summary>
	private long _restTime;
	/// <summary>
	/// One-element lists that pass a claimed chest config to GiftNaviBar; OnGetChestBtn clears both
	/// before each claim.
	/// </summary>
	private List<TokenCurrencyChest> midChests = new List<TokenCurrencyChest>();
	private List<TokenCurrencyChest> bigChests = new List<TokenCurrencyChest>();
	[HideInInspector] public ZalviToServer.LeaderboardData leaderboard;

	/// <summary>
	/// Shared configs that OnGetChestBtn overwrites with the drop rates and coins of each claimed
	/// chest.
	/// </summary>
	public TokenCurrencyChest liveEventMidChestConfig;
	public TokenCurrencyChest liveEventBigChestConfig;

	/// <summary>
	/// Event name sent by the server; CreateEventMap maps it to a game mode so the matching tile
	/// gets flagged.
	/// </summary>
	string adLiveEvent;

	public void ShowInfo()
	{
		infoPanelGameObject.SetActive(true);
	}

	void Awake()
	{
		// Cached once here; CreateEventMap still reads LiveEventsController.Instance directly.
		_eventsController = LiveEventsController.Instance;

		_eventTiles = new List<LiveEventTile>();

		_tournamentStartTimestamps = new List<long>();

		// No need to initialize these mask timer more than once as they are not changing objects in runtime
		maskTimer.InitializeIfNotInitialized();
		secondMaskTimer.InitializeIfNotInitialized();

		// Hide by default, it will be displayed later when needed
		ticketsMiniShopButton.SetActive(false);
	}

	/// <summary>
	/// Waits for the shop, then records the first time in this session the panel was entered, but
	/// only while a special event of the given panel scheme runs, the player has at least one
	/// session, the skill is neither bought nor purchased, and no time was recorded yet (value
	/// below zero).
	/// </summary>
	private void ShowSpecialEventCharacterOfferPopupIfNeeded(List<Tournament> tournaments, Skill skill, string skillId, string panelScheme, int offerIndex)
	{
		StartCoroutine(showSpecialEventCharacterCoroutine(
			() =>
			{
				bool isCharUnlocked = GameData.Instance.GetBoughtSkillsIds().Contains(skill.Id);
				if (GameData.Instance.IsSpecialEventInProgress() && tournaments[0].isSpecialTournament && (GameData.Instance.getSessionCount() >= 1) && ((SWRVE.GetPlatformSpecificResourceAttribute("SpecialEvent", "PanelScheme", "Default") == panelScheme)))
				{
					if ((GameData.Instance.FirstLiveEventsEntryTimeInThisSession < 0f) && (!GameData.Instance.GetVerifiedPurchasesIds().Contains(skillId)) && (!isCharUnlocked))
					{
						GameData.Instance.FirstLiveEventsEntryTimeInThisSession = Time.time;
					}
				}
			}));
	}

	//if you need to do stuff after shop is initialized, put it in actionAfterShopInitialize
	System.Collections.IEnumerator showSpecialEventCharacterCoroutine(Action actionAfterShopInitialize)
	{
		ShopManager shopManager = ShopManager.Instance;
		// The shop is made once the first gameplay is over, so it may not be there yet.
		while (!(shopManager = ShopManager.Instance) || !shopManager.IsInitialized())
		{
			yield return CoroutineUtils.General.WaitFor50Ms;
		}

		// Runs only after the shop exists and reports itself initialized; if the panel is disabled
		// first, StopAllCoroutines in OnDisable drops it.
		actionAfterShopInitialize?.Invoke();
	}

	void OnEnable()
	{
		bestPlayersButton.SetActive(false);

		// Hides the panel view until the request answers; both callbacks below call
		// HideRequestInProgressIndicator.
		ShowRequestInProgressIndicator();

		ZalviToServer.inst.GetLiveEventInfo((ZalviToServer.LiveEventInfo ret) =>
		{
			// A nonzero ret leaves the indicator up and the panel hidden, because neither branch
			// below runs.
			if (ret.ret == 0)
			{
				liveEvents = ret.data;
				_restTime = liveEvents.settletime - liveEvents.curtime;
				adLiveEvent = liveEvents.randadindex;
				// Chest buttons are refreshed before the tiles so they reflect the new counts when
				// CreateEventMap reorders siblings.
				RefreshChestBtns();

				HideRequestInProgressIndicator();
				RefreshEvents();
				GetLeaderboard();
				// The callback may arrive after the object was deactivated, and StartCoroutine on
				// an inactive object fails, so the timer starts only while it is active.
				if (gameObject.activeInHierarchy)
				{
					StartCoroutine(UpdateTimer());
				}
			}
		}, () =>
		{
			// Offline the tiles still show: the port modes play without the server.
			HideRequestInProgressIndicator();
			RefreshEvents();
		});
		

		// Marks the whole tutorial done only once part one is done; otherwise queued menu popups
		// are given a chance to show.
		if (!GameData.Instance.tutorialLiveEventsCompleted && GameData.Instance.tutorialLiveEventsPart1Completed)
		{
			// this introduces the user to LiveEvents, so for consequent visits we wouldn't show it again.
			GameData.Instance.tutorialLiveEventsCompleted = true;
		}
		else
		{
			MenuStateManager.Instance.showPopupsIfPossible();
		}
	}


	void RefreshChestBtns()
	{
		// Each chest button shows when its count is at least one, and the number badge only when
		// it is two or more, so a count of 1 shows the button without a badge.
		if (liveEvents.leaguerewards.midbox > 0)
		{
			getMidChestButton.SetActive(true);
			if (liveEvents.leaguerewards.midbox > 1)
			{
				midChestTip.SetActive(true);
				midChestNum.text = liveEvents.leaguerewards.midbox + "";
			}
			else
			{
				midChestTip.SetActive(false);
			}
		}
		else
		{
			getMidChestButton.SetActive(false);
		}

		if (liveEvents.leaguerewards.bigbox > 0)
		{
			getBigChestButton.SetActive(true);
			if (liveEvents.leaguerewards.bigbox > 1)
			{
				bigChestTip.SetActive(true);
				bigChestNum.text = liveEvents.leaguerewards.bigbox + "";
			}
			else
			{
				bigChestTip.SetActive(false);
			}
		}
		else
		{
			getBigChestButton.SetActive(false);
		}
	}

	void GetLeaderboard()
	{
		// Asks for the top 10 players; the best players button stays hidden unless this call
		// returns ret 0.
		ZalviToServer.inst.GetLeaderboard(10, (ZalviToServer.GetLeaderboardRet ret) =>
		{
			if (ret.ret == 0)
			{
				leaderboard = ret.data;
				bestPlayersButton.SetActive(true);
			}
			else
			{
				bestPlayersButton.SetActive(false);
			}
		}, () =>
		{
			bestPlayersButton.SetActive(false);
		});
	}

	void OnDisable()
	{
		// Tiles are destroyed on disable so OnEnable always starts from an empty map.
		DestroyEventMap();

		StopAllCoroutines();

		// Restores the pivot x to 0; UpdateTimer moves it to 0.5 one frame after start, so both
		// steps must stay paired.
		scrollContent.pivot = new Vector2(0, scrollContent.pivot.y);
	}

	private IEnumerator UpdateTimer()
	{
		// A single WaitForSeconds is reused on every tick of the loop.
		WaitForSeconds ws = new WaitForSeconds(1.0f);

		string endsInText = Localizer.text("LEADERBOARD_REWARD_REMAINING");
		string startsInText = Localizer.text("STARTS_IN") + " ";
		string collectAllRewardsText = Localizer.text("LIVE_EVENTS_COLLECT_REWARDS");
		// When the remote flag is off, the second header and timer are shown too and show the same
		// remaining time with a starts-in prefix.
		bool activeTournamentsOnly = SWRVE.GetResourceAttribute("Features", "ActiveTournamentsOnly", true);

		// Waits one frame before changing the pivot, after the tiles were built in the same
		// callback.
		yield return null;

		scrollContent.pivot = new Vector2(0.5f, scrollContent.pivot.y);

		while (true)
		{
			{
				long currentDateTimestamp = _restTime;

				timerPrefix.text = endsInText;
				// Clamped at zero so the display never goes negative once the count passes the
				// settle time.
				maskTimer.SetTime(Mathf.Clamp(_restTime, 0, long.MaxValue));

				if (!activeTournamentsOnly)
				{
					SecondEventsTitleHeader.SetActive(true);
					secondTimerPrefix.text = startsInText;
					secondMaskTimer.SetTime(Mathf.Clamp((float)_restTime, 0f, float.MaxValue));
				}
			}

			yield return ws;

			// Decremented after the wait, so the first display shows the full remaining time.
			_restTime--;
		}
	}

	private void ShowRequestInProgressIndicator()
	{
		panelView.SetActive(false);
		requestInProgressIndicator.SetActive(true);

		_tournamentsRequestInProgress = true;
	}

	private void HideRequestInProgressIndicator()
	{
		panelView.SetActive(true);
		requestInProgressIndicator.SetActive(false);

		_tournamentsRequestInProgress = false;
	}

	private void DestroyEventMap()
	{
		for (int i = 0; i < _eventTiles.Count; ++i)
		{
			// Only regular tiles are in this list; the special tile is destroyed separately below.
			Destroy(_eventTiles[i].gameObject);
		}

		if (_specialEventTile != null)
		{
			Destroy(_specialEventTile);
			_specialEventTile = null;
		}

		_eventTiles.Clear();

		if (tournamentsGroups != null)
		{
			tournamentsGroups.Clear();
		}
	}

	private void CreateEventMap()
	{
		// Rebuilding always starts by removing existing tiles, so repeated calls never stack
		// tiles.
		DestroyEventMap();

		bool activeTournamentsOnly = SWRVE.GetResourceAttribute<bool>("Features", "ActiveTournamentsOnly", true);

		List<Tournament> tournaments = LiveEventsController.Instance.GetTournaments(activeTournamentsOnly);

		// With active tournaments only, the second header and timer are hidden for the whole
		// rebuild.
		if (activeTournamentsOnly)
		{
			SecondEventsTitleHeader.gameObject.SetActive(false);
			secondMaskTimer.HideAllTimerElements();
		}

		// Inserts the special tournament at index 0 when a special event is running, so later code
		// sees it first.
		addSpecialEventTournament(tournaments);

		// Maps a start timestamp to the indices of tournaments starting then; each key becomes one
		// group of tiles.
		Dictionary<long, List<int>> startTimestamps = new Dictionary<long, List<int>>();

		for (int i = 0; i < tournaments.Count; ++i)
		{
			if (!startTimestamps.ContainsKey(tournaments[i].startTimestamp))
			{
				// A special tournament is keyed by its list index, which is 0 after the insertion
				// above, so its group comes out first in the lowest-key search.
				if (tournaments[i].isSpecialTournament)
				{
					startTimestamps[i] = new List<int>();
				}
				else
				{
					startTimestamps[tournaments[i].startTimestamp] = new List<int>();
				}
			}

			if (tournaments[i].isSpecialTournament)
			{
				startTimestamps[i].Add(i);
			}
			else
			{
				startTimestamps[tournaments[i].startTimestamp].Add(i);
			}
		}

		scrollContent.localPosition = new Vector2(0, scrollContent.localPosition.y);

		_tournamentStartTimestamps.Clear();

		float totalPanelWidth = scrollViewport.rect.width;
		Vector2 tileOffset = new Vector2(0.0f, 0.0f);
		// Starts with a 15 unit left margin; each tile adds its width plus 10 units of spacing.
		float contentWidth = 15;
		List<RectTransform> eventTilesWidthList = new List<RectTransform>();

		// Each pass takes the smallest remaining key and removes it, which walks the groups in
		// ascending start order.
		while (startTimestamps.Count > 0)
		{
			// sort by timestamp
			long lowestTimestamp = long.MaxValue;
			foreach (KeyValuePair<long, List<int>> pair in startTimestamps)
			{
				if (pair.Key < lowestTimestamp)
				{
					lowestTimestamp = pair.Key;
				}
			}

			// Splits the viewport width evenly among tiles of this group; tilePosition computed
			// here is not applied to the tiles, which are placed in the second loop below.
			float xSpacing = totalPanelWidth / startTimestamps[lowestTimestamp].Count;

			Vector2 tilePosition = tileOffset;
			tilePosition.x -= xSpacing * 0.5f;

			float screenAspect = (float)Screen.width / (float)Screen.height;
			// Grows with screen aspect above 1.6/0.95, capped at 0.45; at 16:9 (about 1.778) it
			// gives 0.3 × (0.094 / 0.316), about 0.089.
			float scalingFactor = 0.3f * Mathf.Clamp((screenAspect - (1.6f / 0.95f)) / (0.3f / 0.95f), 0.0f, 1.5f);
			tilePosition.x += xSpacing * scalingFactor;
			xSpacing -= (xSpacing * (scalingFactor * 0.5f));
			TournamentGameMode bestGameMode = TournamentGameMode.NONE;
			// Maps the server's ad event name to a game mode; unmatched or empty names leave NONE.
			if(!string.IsNullOrEmpty(adLiveEvent))
				{
					if(adLiveEvent == "Groupattack")
						bestGameMode = TournamentGameMode.HORDE;
					else if(adLiveEvent == "GetCarter")
					{
						bestGameMode = TournamentGameMode.KILLING_FEAST;
					}
					else if(adLiveEvent == "Quickattack")
					{
						bestGameMode = TournamentGameMode.CHALLENGE_RUSH;
					}
				}
			// Sort each row by horizontal position
			for (int i = 0; i < startTimestamps[lowestTimestamp].Count; ++i)
			{
				int eventIndex = startTimestamps[lowestTimestamp][i];

				if (tournaments[eventIndex].isSpecialTournament)
				{
					// Picks the special tile prefab whose scheme name matches the remote
					// PanelScheme attribute, ignoring case, with Christmas as the default.
					GameObject bg = GameData.Instance.specialLiveEventSchemes.Find(specialLiveEventScheme =>
						specialLiveEventScheme.SwrveSchemeName.Equals(SWRVE.GetPlatformSpecificResourceAttribute("SpecialEvent", "PanelScheme", "Christmas"), StringComparison.OrdinalIgnoreCase)).PrefabToInstantiate;

					_specialEventTile = Instantiate(bg, scrollContent);

					SpecialEventTile tile = _specialEventTile.GetComponent<SpecialEventTile>();
					tile.liveEventsPanel = this;
					tile.SetTournament(tournaments[eventIndex]);

					RectTransform widthEvent = _specialEventTile.GetComponent<RectTransform>();
					eventTilesWidthList.Add(widthEvent);

					tilePosition.x += xSpacing;
					tilePosition.y = _specialEventTile.transform.localPosition.y;
					contentWidth += (widthEvent.rect.width + 10);

					// The tickets mini shop button becomes visible only when a special tile is
					// built; Awake hides it by default.
					ticketsMiniShopButton.SetActive(true);  
					if (!chestHasBeenMoved)
					{
						Vector2 chestPosition = keysChests.transform.localPosition;
						chestPosition.x += 175;
						keysChests.transform.localPosition = chestPosition;
						chestHasBeenMoved = true;
					}
				}
				else
				{
					// Regular tiles are instantiated and activated, then flagged when their game
					// mode matches the ad event mode.
					LiveEventTile newEvent = Instantiate(eventTilePrefab, scrollContent);

					tilePosition.x += xSpacing;
					tilePosition.y = newEvent.transform.localPosition.y;
					// Appends a running number to the clone name, so the first tile ends with 1.
					newEvent.name += (_eventTiles.Count + 1);
					newEvent.gameObject.SetActive(true);
					newEvent.SetTournament(tournaments[eventIndex],tournaments[eventIndex].gameMode == bestGameMode);

					RectTransform widthEvent = newEvent.GetComponent<RectTransform>();
					eventTilesWidthList.Add(widthEvent);

					_eventTiles.Add(newEvent);

					contentWidth += (widthEvent.rect.width + 10);
				}
			}

			// Records the group's start time from its first tournament.
			_tournamentStartTimestamps.Add(tournaments[startTimestamps[lowestTimestamp][0]].startTimestamp);

			tileOffset.x += totalPanelWidth;

			// remove no-needed for sorting entry
			startTimestamps.Remove(lowestTimestamp);
		}
		// Sets content width to the summed tile widths plus margins, so the scroll view covers all
		// tiles.
		scrollContent.sizeDelta = new Vector2(contentWidth, 0f);
		// Moves these objects to the end of their parents' child order so they draw over earlier
		// siblings; getMidChestButton ends last.
		keysChests.transform.SetAsLastSibling();
		ticketsMiniShopButton.transform.SetAsLastSibling();
		bestPlayersButton.transform.SetAsLastSibling();
		getBigChestButton.transform.SetAsLastSibling();
		getMidChestButton.transform.SetAsLastSibling();

		// Resets the running width so the loop below reuses it as the x cursor for tile centers.
		contentWidth = 15;

		int firstEventToTitle = 0;
		int secondEvenToTitle = 1;
		int secondNextEvent = 2;
		int nextSecondToTitle = 4;

		// With 7 or 4 tiles, the header anchor indices shift one tile to the right.
		if (eventTilesWidthList.Count == 7 || eventTilesWidthList.Count == 4)
		{
			firstEventToTitle++;
			secondEvenToTitle++;
			secondNextEvent++;
			nextSecondToTitle++;
		}

		// Places each tile by its center: add half its width, place it, then add the other half
		// plus 10. With 200 wide tiles the centers fall at 115 and 325.
		for (int i = 0; i < eventTilesWidthList.Count; i++)
		{
			contentWidth += (eventTilesWidthList[i].rect.width / 2);

			float yPosition = 0f;
			if (eventTilesWidthList.Count == 6)
			{
				yPosition = -18f;
			} else
			{
				yPosition = -18f;
			}


			eventTilesWidthList[i].localPosition = new Vector2(contentWidth, yPosition); 

			// The first header is aligned over the center of tile 1, or tile 2 after the shift
			// above.
			if (i == secondEvenToTitle) {
				Vector2 posi = EventsTitleHeader.transform.localPosition;
				posi.x = contentWidth;
				EventsTitleHeader.transform.localPosition = posi;
			}

			// The second header is aligned over tile 4, or tile 5 after the shift.
			if (i == nextSecondToTitle)
			{
				Vector2 posi1 = SecondEventsTitleHeader.transform.localPosition;
				posi1.x = contentWidth;
				SecondEventsTitleHeader.transform.localPosition = posi1;
			}

			contentWidth += (eventTilesWidthList[i].rect.width / 2) + 10;
		}

		// Listeners are notified only after every tile has its final position.
		eventsTilesRefreshed?.Invoke();

		//check offers for specific Live Events
		//ChineseNewYear event 
		//panelScheme names defined in the json config on swrve dashboard - we check if a daily offer with this PanelScheme GA flag is active 
		ShowSpecialEventCharacterOfferPopupIfNeeded(tournaments, GameData.Instance.getSkills().CharacterChinese, "character_chinese", "ChineseNewYear", 5);
		//Inferno event, ghost guy
		ShowSpecialEventCharacterOfferPopupIfNeeded(tournaments, GameData.Instance.getSkills().CharacterGrenadeLauncher, "character_grenade_launcher", "Generic", 9);
	}

	private bool shouldShowTutorialAfterGameplay()
	{
		// Becomes the index of the first tile whose tournament progress is zero or more, or stays
		// -1 if none.
		int firstUncompletedEventIndex = -1;

		List<LiveEventTile> eventTiles = GetEventTilesList();
		if (eventTiles != null && eventTiles.Count > 0)
		{
			for (int i = 0; i < eventTiles.Count; i++)
			{
				if (GameData.Instance.getTournamentProgress(eventTiles[i].GetTournament().tournamentId) >= 0)
				{
					firstUncompletedEventIndex = i;
					break;
				}
			}
		}
		else
		{
			return false;
		}

		// True only when such a tile exists among the first three tiles.
		if (firstUncompletedEventIndex < 0 || firstUncompletedEventIndex >= 3)
		{
			// All tournamets are completed already, OR we have more than 3 tournaments on choice,
			// without showing other, Hold on was already shown

			return false;
		}

		return true;
	}

	private void addSpecialEventTournament(List<Tournament> tournaments)
	{
		initializeStage();

		if (!GameData.Instance.IsSpecialEventInProgress())
		{
			return;
		}

		SpecialEventStage currentStage = GameData.Instance.GetCurrentSpecialEventStage();

		// The special tournament takes its start and end from the stored special event times and
		// its game mode from the stage's ModeNumber plus one, so ModeNumber 0 gives mode value 1.
		Tournament specialTournament = new Tournament
		{
			startTimestamp = GameData.Instance.GetSpecialEventStartTimestamp(),
			endTimestamp = GameData.Instance.GetSpecialEventEndTimestamp(),
			isSpecialTournament = true,
			gameMode = (TournamentGameMode)(currentStage.ModeNumber + 1),
			mission = currentStage.Mission
		};

		tournaments.Insert(0, specialTournament);
	}

	private void initializeStage()
	{
		long lastEndTimestamp = GameData.Instance.GetSpecialEventEndTimestamp();

		// Once local time passes the stored special event end, the stage resets to 1, the
		// done-once flag clears and player data is saved.
		if (Utils.getServerToLocalTimestamp() > lastEndTimestamp)
		{
			GameData.Instance.SetSpecialEventCurrentStage(1);
			GameData.Instance.SetSpecialEventDoneAlreadyOnce(false);
			GameData.Instance.savePlayerData(true);
		}
	}

	public void RefreshEvents()
	{
		CreateEventMap();
	}

	public List<LiveEventTile> GetEventTilesList()
	{
		return _eventTiles;
	}

	public void ShowBestPlayersLeaderboard()
	{
		bestPlayersLeaderboard.ShowPopup(leaderboard, bestPlayersLeaderboardTrophyIcon);
	}

	public void ShowSpecialLiveEventMiniTicketShopPopupClicked()
	{
		SpecialLiveEventMiniTicketShopPopupHandlerRef.gameObject.SetActive(true);
	}
	public void OnGetChestBtn(bool isBig)
	{
		midChests.Clear();
		bigChests.Clear();

		getMidChestButton.SetActive(false);
		getBigChestButton.SetActive(false);
		// Both buttons are hidden while the claim is pending; every reply path calls
		// RefreshChestBtns to show them again from the counts.
		ZalviToServer.inst.GetLiveEventChest(!isBig, (ZalviToServer.GetLiveEventChestRet ret) =>
		{
			if (ret.ret == 0)
			{
				// The branch is chosen by the chest type in the reply, not by isBig; an unknown
				// type only refreshes the buttons.
				if(ret.data.chesttype == "bigbox")
				{
					liveEvents.leaguerewards.bigbox--;
					RefreshChestBtns();
					// drop_rate holds three dash-separated numbers parsed with the invariant
					// culture; "0.6-0.3-0.1" sets common 0.6, rare 0.3 and epic 0.1.
					string[] chestDrop = ret.data.drop_rate.Split('-');
					liveEventBigChestConfig.CommonTokenFrequency = float.Parse(chestDrop[0], CultureInfo.InvariantCulture);
					liveEventBigChestConfig.RareTokenFrequency = float.Parse(chestDrop[1], CultureInfo.InvariantCulture);
					liveEventBigChestConfig.EpicTokenFrequency = float.Parse(chestDrop[2], CultureInfo.InvariantCulture);
					liveEventBigChestConfig.GalacticTokenFrequency =0;
					// Coins come from the first extra drop entry of the reply.
					liveEventBigChestConfig.CoinsAmount = ret.data.extdrop[0].count;
					bigChests.Add(liveEventBigChestConfig);
					GiftNaviBar.inst.OpenChests(bigChests,"LargeChest");
				}
				else if(ret.data.chesttype == "midbox")
				{
					liveEvents.leaguerewards.midbox--;
					RefreshChestBtns();
					string[] chestDrop = ret.data.drop_rate.Split('-');
					liveEventMidChestConfig.CommonTokenFrequency = float.Parse(chestDrop[0], CultureInfo.InvariantCulture);
					liveEventMidChestConfig.RareTokenFrequency = float.Parse(chestDrop[1], CultureInfo.InvariantCulture);
					liveEventMidChestConfig.EpicTokenFrequency = float.Parse(chestDrop[2], CultureInfo.InvariantCulture);
					liveEventMidChestConfig.GalacticTokenFrequency =0;
					liveEventMidChestConfig.CoinsAmount = ret.data.extdrop[0].count;
					midChests.Add(liveEventMidChestConfig);
					GiftNaviBar.inst.OpenChests(midChests,"MediumChest");
				}
				else
				{
					RefreshChestBtns();
				}
			}
		}, () =>
		{
			RefreshChestBtns();
		});
	}

}
