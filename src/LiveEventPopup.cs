/*
 * Drives the live-event popup for one Tournament. ShowPopup fills the render, info and leaderboard
 * panels, activates the popup, registers it with GameData's window stack and back-button hook, and
 * requests daily scores. The leaderboard result, received through the handler added in Start,
 * decides whether the 3D scene is shown or destroyed. PlayEvent either starts the event through
 * LiveEventsController or, when offline, hands off to the no-connection popup. Deactivating the
 * popup undoes the registration and tears down the 3D scene.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventPopup : SerializedMonoBehaviour {
	public LiveEventsPanel liveEventPanel;

	public LiveEventRenderPanel renderPanel;

	public GameObject inputBlocker;

	public Text popupHeaderText;

	public LeaderboardPanel leaderboardPanel;

	[Header("Play Panel")]
	public GameObject playPanel;

	public LightweightMaskTimer leightweightMaskTimer;

	public Text timerText;

	public DisableableButton playButton;

	public LiveEventPopupInfoPanel infoPanel;

	public DotsNavigationHandler dotsNavigation;

	[Header("Requirement Panel")]
	public GameObject requirementPanel;

	public Text requirementSkillText;

	public Text requirementLevelText;

	public Image skillImage;

	public Image SkillImageBackground;

	public Text RequiredProfileLevelTextRef;

	public Sprite ProfileLevelIcon;

	private Tournament _tournament;

	private int _claimTournamentId;

	private bool _timerRunning;

	private bool _promoted;

	private bool _isGlobalResults;

	private bool _tournamentStarted;

	private void Start()
	{
		// Start runs once per object, so this handler is added only once however often the popup
		// is shown; it receives the outcome of GetDailyScores called in ShowPopup.
		leaderboardPanel.dailyBoard.leaderboardLoadedAction += LeaderboardLoaded;
	}

	private void OnDisable()
	{
		// Deactivating the render panel fires its own OnDisable, which destroys the scene; if the
		// panel is already inactive the scene is destroyed directly, so both branches tear it
		// down.
		if (renderPanel.gameObject.activeSelf)
		{
			renderPanel.gameObject.SetActive(false);
		}
		else
		{
			renderPanel.Destroy3DScene();
		}
		// The Unity bool check skips this when GameData is absent or destroyed; otherwise it
		// undoes the back-button action and window-stack push made in ShowPopup.
		if ((bool)GameData.Instance)
		{
			GameData.Instance.setAndroidBackButtonAction(null);
			GameData.Instance.popLastWindowFromStack();
		}
	}

	private System.Collections.IEnumerator waitForRewardsToClaim()
	{
		yield return null;
		while (!_tournament.HasRewardsToClaim())
		{
			yield return null;
		}
		ShowPopup(_tournament);
	}

	private void RenderLoaded()
	{
	}

	/// <summary>
	/// A failed load shows the 3D scene once its instance exists; a successful one destroys the
	/// scene and stops any pending load.
	/// </summary>
	private void LeaderboardLoaded(bool success)
	{
		if (!success)
		{
			renderPanel.ShowWhenReadyToUse(RenderLoaded);
		}
		else
		{
			renderPanel.Destroy3DScene();
		}
	}

	public void SetTournament(Tournament tournament)
	{
		_tournament = tournament;
		renderPanel.SetTournament(_tournament);
		infoPanel.SetTournament(tournament);
		leaderboardPanel.SetTournament(tournament);
		popupHeaderText.text = Localizer.text(tournament.gameMode.ToString());
		playPanel.SetActive(true);
		// Play is enabled only when both the profile-level and the other requirement hold;
		// otherwise the requirement page becomes navigation page 0.
		if (tournament.tournamentRequirement.IsPlayerLevelRequirementFulfilled() && tournament.tournamentRequirement.IsRequirementFulfilled())
		{
			requirementPanel.SetActive(false);
			dotsNavigation.RemoveItem(requirementPanel);
			playButton.SetState(true);
		}
		else
		{
			playButton.SetState(false);
			dotsNavigation.InsertItem(requirementPanel, 0);
			// True when there is no profile-level requirement or it is met, so the skill
			// requirement is the blocking one and its name, category-scaled icon and level are
			// shown; otherwise the profile icon and GameData's minimum event level are shown and
			// the skill-level text and its parent are hidden.
			if (!tournament.tournamentRequirement.PlayerLevelRequirement || (tournament.tournamentRequirement.PlayerLevelRequirement && tournament.tournamentRequirement.IsPlayerLevelRequirementFulfilled()))
			{
				Skill skill = GameData.Instance.getSkills().SkillsDictionary[tournament.tournamentRequirement.RequirementSkillId];
				requirementSkillText.text = skill.GetName();
				skillImage.sprite = skill.Icon;
				SkillImageBackground.enabled = true;
				RequiredProfileLevelTextRef.gameObject.SetActive(false);
				requirementLevelText.gameObject.SetActive(true);
				requirementLevelText.gameObject.transform.parent.gameObject.SetActive(true);
				requirementLevelText.text = _tournament.tournamentRequirement.RequiredLevel.ToString();
				skillImage.rectTransform.localScale = new Vector2(skill.Category.IconScale, skill.Category.IconScale);
				requirementLevelText.text = Convert.ToString(tournament.tournamentRequirement.RequiredLevel);
			}
			else
			{
				skillImage.sprite = ProfileLevelIcon;
				SkillImageBackground.enabled = false;
				requirementSkillText.text = Localizer.text("PROFILE_LEVEL");
				RequiredProfileLevelTextRef.gameObject.SetActive(true);
				RequiredProfileLevelTextRef.text = GameData.Instance.GetMinimumLevelForEvents().ToString();
				requirementLevelText.gameObject.SetActive(false);
				requirementLevelText.gameObject.transform.parent.gameObject.SetActive(false);
				skillImage.rectTransform.localScale = new Vector2(1f, 1f);
			}
		}
		timerText.text = Localizer.text("STARTS_IN");
		_timerRunning = true;
	}

	public void ShowPopup(Tournament tournament)
	{
		SetTournament(tournament);
		base.gameObject.SetActive(true);
		leaderboardPanel.dailyBoard.GetDailyScores(tournament);
		inputBlocker.SetActive(false);
		GameData.Instance.pushWindowOnStack(base.gameObject);
		// Back only deactivates the popup; OnDisable then clears this action and pops the window
		// stack.
		GameData.Instance.setAndroidBackButtonAction(delegate
		{
			base.gameObject.SetActive(false);
		});
	}

	private void closeNoInternetConnectionPopup()
	{
		LiveEventsController.Instance.onTournamentRequestAction -= closeNoInternetConnectionPopup;
		MenuStateManager.Instance.checkInternetConnection.noConnectionPopup.ClosePopup();
	}

	public void PlayEvent()
	{
		// Removing the handler first keeps repeated PlayEvent calls from subscribing it twice.
		LiveEventsController.Instance.onTournamentRequestAction -= closeNoInternetConnectionPopup;
		// Offline, PlayEvent is passed to the no-connection popup; if showPopup returns true or
		// CheckSwimErrors returns false, the next tournament request closes that popup. Offline
		// with showPopup false and CheckSwimErrors true, play proceeds.
		if (!InternetConnectionManager.Instance.isConnected() && (MenuStateManager.Instance.checkInternetConnection.showPopup(PlayEvent) || !MenuStateManager.Instance.CheckSwimErrors()))
		{
			LiveEventsController.Instance.onTournamentRequestAction += closeNoInternetConnectionPopup;
		}
		else
		{
			// The event runs in its mode as the lobby's mode buttons set it: the challenge rush as quick mode, the others timed.
			ObvaTixGameConfigs.mode = _tournament.gameMode == TournamentGameMode.CHALLENGE_RUSH ? GameMode.QuickMode : GameMode.LimitedMode;
			ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
			// Blocks further taps while the event starts; ShowPopup clears it on the next showing.
			inputBlocker.SetActive(true);
			LiveEventsController.Instance.PlayLiveEvent(_tournament, true);
		}
	}
}
