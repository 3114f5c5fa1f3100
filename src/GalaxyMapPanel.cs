/*
 * Drives the galaxy map screen. On start it moves the chapter view to the chapter of the current
 * or last played mission. While enabled, it listens to the chapter scroll view to update the
 * header, navigation dots, helicopter marker, chapter links and planet popup. A welcome-offer
 * button is polled every half second and scaled in or out with DOTween, and its countdown is
 * refreshed every frame while it is visible. Event handlers are added in OnEnable and removed in
 * OnDisable, and the chapters are refreshed on enable when the claimed rank differs from the one
 * seen at the previous enable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GalaxyMapPanel : MonoBehaviour
{
	public Text ChapterHeaderText;
	public ChaptersScrollView ChaptersScrollView;
	public ChaptersNavigationDots NavigationDots;
	public PlanetDetailsPopup PlanetDetailsPopup;
	public NextPlanetToPlayHint NextPlanetToPlayHint;
	public ChaptersLinksUIHandler ChaptersLinks;
	public RectTransform Background;
	public GameObject Helicopter;
	public GameObject WelcomeOfferButton;
	public GameObject bestButton;
	public LightweightMaskTimer WelcomeOfferTimer;

	public BestPlayersLeaderboard bestPlayersLeaderboard;
	public Sprite bestPlayersLeaderboardStarIcon;

	/// <summary>
	/// Claimed rank seen at the last enable; it stays 0 until the first enable, so no refresh
	/// happens then.
	/// </summary>
	int playerRankNumber;
	ShopOffersManager shopOfferManager;
	const float checkWelcomeOfferInterval = 0.5f;
	float checkWelcomeOfferTimer;

	void Awake()
	{
		shopOfferManager = ShopOffersManager.Instance;
	}

	void Start()
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();

		int lastMissionPlayedThisSession = GameData.Instance.LastMissionNumberPlayedThisSession;

        // show earned reward first time
        bool showNextUnlockedChapter = GameData.Instance.CompletedCurrentLevelFirstTime || lastMissionPlayedThisSession == -1;

        // A first-time completion, or -1 meaning nothing was played this session, jumps to the
        // player's current mission; otherwise the map returns to the last played one.
        int currentMissionNumber = showNextUnlockedChapter ? campaign.GetPlayerCurrentMissionNumber() : lastMissionPlayedThisSession;
		int chapterNumber = GameData.Instance.getCampaign().GetMissionChapterNumber(currentMissionNumber);

        // Offset and size are handed to the links before forceSetChapter moves the view to the
        // chapter.
        ChaptersLinks.SetMapElementsOffset(ChaptersScrollView.GetMapElementsOffset()); 
        ChaptersLinks.SetMapSize(ChaptersScrollView.GetMapSize());

        forceSetChapter(chapterNumber);


        bestButton.SetActive(false);
    }

    void Update()
    {
        if (WelcomeOfferButton.activeSelf)
            updateWelcomeButtonTimer();

        checkWelcomeOfferTimer += Time.deltaTime;
        if (checkWelcomeOfferTimer < checkWelcomeOfferInterval)
            return;

        // Subtracting instead of zeroing keeps the leftover time, so checks average one per 0.5 s
        // even with uneven frame times.
        checkWelcomeOfferTimer -= checkWelcomeOfferInterval;

        checkWelcomeOfferButtonState();
    }

    void checkWelcomeOfferButtonState()
    {
        bool showWelcomeOfferButton = shouldShowWelcomeOfferButton();

        if (showWelcomeOfferButton)
        {
            if (WelcomeOfferButton.activeSelf)
                return;

            // Activated before updateWelcomeButtonTimer runs, so if the offer has already expired,
            // the nested recheck returns at the activeSelf test instead of starting the show
            // again.
            WelcomeOfferButton.SetActive(true);
            WelcomeOfferButton.transform.localScale = Vector3.zero;
            WelcomeOfferButton.transform.DOScale(1, 0.5f).SetEase(Ease.OutQuad);

            updateWelcomeButtonTimer();
        }
        else
        {
            if (!WelcomeOfferButton.activeSelf)
                return;

            // While a show or hide tween runs, hiding waits for a later check, so that tween is
            // not cut short and no second hide is stacked on it.
            if (DOTween.IsTweening(WelcomeOfferButton.transform))
                return;

            WelcomeOfferButton.transform.DOScale(0, 0.5f).SetEase(Ease.InQuad).SetTarget(WelcomeOfferButton.transform)
                .OnComplete(() => { WelcomeOfferButton.SetActive(false); });
        }
    }

    void updateWelcomeButtonTimer()
    {
        long timeRemaining = shopOfferManager.GetSpecialOfferRemainingTime();
        // Negative remaining times display as zero; once the time is up, the button state is
        // rechecked, which may start the hide.
        WelcomeOfferTimer.SetTime(Mathf.Clamp(timeRemaining, 0, float.MaxValue));

        if (timeRemaining <= 0)
            checkWelcomeOfferButtonState();
    }

    bool shouldShowWelcomeOfferButton()
    {
        return shopOfferManager.IsWelcomeOfferAvailable();
    }

    void forceSetChapter(int chapterNumber)
    {
        ChaptersScrollView.ForceSetCurrentChapter(chapterNumber);
        NavigationDots.SetChapter(chapterNumber);
    }

    private void OnEnable()
    {
        ChaptersScrollView.ChapterChanged += onChapterChanged;
        ChaptersScrollView.ChapterGoingToChange += onChapterGoingToChange;
        ChaptersScrollView.PlanetSelected += onPlanetSelected;
        ChaptersScrollView.UnavailablePlanetSelected += onUnavailablePlanetSelected;

		int playerRank = GameData.Instance.getPlayerProgressionClaimedLevelNumber();
		if(playerRankNumber != 0 && playerRankNumber != playerRank)
		{
            ChaptersScrollView.RefreshChapters();
		}

		playerRankNumber = playerRank;

        checkWelcomeOfferButtonState();
    }

    private void OnDisable()
    {
        ChaptersScrollView.ChapterChanged -= onChapterChanged;
        ChaptersScrollView.ChapterGoingToChange -= onChapterGoingToChange;
        ChaptersScrollView.PlanetSelected -= onPlanetSelected;
        ChaptersScrollView.UnavailablePlanetSelected -= onUnavailablePlanetSelected;
    }

    void showPlanetDetailsPopup(Mission mission, int missionNumber)
    {
        PlanetDetailsPopup.gameObject.SetActive(true);
        PlanetDetailsPopup.SetMission(mission, missionNumber);
    }

    void onPlanetSelected(Mission mission, int missionNumber)
    {
        showPlanetDetailsPopup(mission, missionNumber);
    }

    void onChapterGoingToChange(int chapterNumber)
    {
        NavigationDots.SetChapter(chapterNumber);
    }

    void onChapterChanged(int chapterNumber)
    {
        GalaxyCampaign campaign = GameData.Instance.getCampaign();
        // Header shows the localized ZONE text followed by the chapter number.
        ChapterHeaderText.text = Localizer.text("ZONE") + " " + chapterNumber;
        ChapterHeaderText.transform.localScale = Vector3.one;
        // Resetting the scale and then finishing any running punch keeps repeated chapter changes
        // from stacking the effect.
        ChapterHeaderText.transform.DOComplete();

        ChapterHeaderText.transform.DOPunchScale(Vector3.one * 0.2f, 0.25f, 1).SetEase(Ease.OutExpo);

        int playerLevel = campaign.GetPlayerCurrentMissionNumber();
        Vector3 helicopterPosition = ChaptersScrollView.Get3DPlanetPosition(playerLevel);
        // A zero position from the scroll view is treated as nothing to mark and hides the
        // helicopter.
        Helicopter.SetActive(!helicopterPosition.Equals(Vector3.zero));
        Helicopter.transform.position = helicopterPosition;

        ChaptersLinks.SetLinksPositions(chapterNumber);
    }

    void onUnavailablePlanetSelected()
    {
        NextPlanetToPlayHint.Show();
    }

	public void ShowBestPlayersLeaderboard()
	{
		bestPlayersLeaderboard.ShowPopup(LiveEventsController.bestCampaignPlayersLeaderboardId, bestPlayersLeaderboardStarIcon, "campaign.enterBestPlayers");
	}
}
