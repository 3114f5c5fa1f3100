/*
 * Shows one campaign mission's details: the header, the star conditions, a hint, and which drop
 * boxes have been collected. It starts the mission when Play is pressed. SetMission must run
 * first: it takes star conditions and the drop box count from the campaign config when the flag
 * read in OnEnable is on and a config exists, and otherwise from the Mission itself. That stored
 * choice also decides which session setup tryToTransitionToGame uses. Play may first go through a
 * character trial offer, whose callback continues the same transition, and offline starts go
 * through a connection popup that retries after a short wait.
 */
using Sirenix.OdinInspector;
using peltavik;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Collections;

public class PlanetDetailsPopup : MonoBehaviour {
    public Text HeaderText;
    public List<StarContainer> MissionStarContainers;
    public ResultScreenChestsFoundHandler ChestsFoundHandlerRef;

    public Hints3DPreview Hints3DPreview;
    public Text HintHeaderText;
    public Text HintDescriptionText;

    public GameObject PlayButtonSprite;
    public UnityEngine.UI.Button startMissionButton;

    public GameObject trialPopup;
    public ShopOfferPopupHandler trial;

    /// <summary>
    /// This is read in OnEnable, so SetMission sees the flag as of the latest enable.
    /// </summary>
    private bool newCampaignFeatureEnabled;
    /// <summary>
    /// Null means the Mission's own data is in use; each SetMission call resets it.
    /// </summary>
    private CampaignMissionConfig newCampaignMissionConfig;
    private Mission currentMission;
    private int currentMissionNumber;

    private void OnEnable() {
        newCampaignFeatureEnabled = SWRVE.GetResourceAttribute<bool>("Features", "NewCampaignOn", true);
        if (GameData.Instance.isTutorialCompleted()) {
            // After the tutorial, the back button closes this popup; OnDisable clears the handler
            // again.
            AndroidBackButtonManager.Instance.SetAndroidBackButton(ButtonClosePopupPressed);
        }
    }

    private void OnDisable() {
        if (currentMission.preferedCharacter != CharacterIds.CHARACTER_NONE) {
            TutorialManager.Instance.RemoveUIElementFromHightlight(GameData.Instance.getTopBar().selectedCharacterIcon.gameObject);
        }

        if (GameData.Instance.isTutorialCompleted()) {
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        }
    }

    public void SetMission(Mission mission, int missionNumber) {
        currentMission = mission;
        // The player sees mission numbers starting at 1, while seeds, config lookups and box
        // indices use missionNumber - 1 (mission 1 is index 0).
        currentMission.MissionSeed = missionNumber - 1;
        currentMissionNumber = missionNumber;
        HeaderText.text = string.Format("{0} {1}", Localizer.text("MISSION"), missionNumber);

        newCampaignMissionConfig = null;
        if (newCampaignFeatureEnabled) {
            // When this returns null, the Mission-based path below fills the star containers
            // instead.
            newCampaignMissionConfig = GameData.Instance.campaignConfig.GetMissionConfig(missionNumber - 1);
            if (newCampaignMissionConfig != null) {
                for (int i = 0; i < MissionStarContainers.Count; i++) {
                    // This expects starConditions to have at least as many entries as there are
                    // containers.
                    MissionStarContainers[i].SetWithStarCondition(newCampaignMissionConfig.starConditions[i], missionNumber, i);
                }
            }
        }

        if (newCampaignMissionConfig == null) {
            // A mission with no star list leaves the containers as they were.
            if (mission.StarsConditionsList != null && mission.StarsConditionsList.Count > 0) {
                for (int i = 0; i < MissionStarContainers.Count; i++) {
                    MissionStarContainers[i].SetWithStarCondition(mission.StarsConditionsList[i], missionNumber, i);
                }
            }
        }

        // A preferred character overrides the mission's hint id, giving "HINT_" followed by the
        // character id's name; an empty key then falls back to a random campaign hint.
        string hintKey = mission.preferedCharacter != CharacterIds.CHARACTER_NONE ? "HINT_" + mission.preferedCharacter : mission.HintId;

        if (string.IsNullOrEmpty(hintKey)) {
            hintKey = GameData.Instance.getCampaign().GetRandomMissionHint(missionNumber);
        }

        Hints3DPreview.SetMission(hintKey);
        HintHeaderText.text = Localizer.text("HINT");
        HintDescriptionText.text = Localizer.text(hintKey);

        int CampaignDropBoxesCount = 0;
        if (newCampaignMissionConfig != null) {
            CampaignDropBoxesCount = newCampaignMissionConfig.CampaignDropBoxes;
        } else {
            CampaignDropBoxesCount = mission.CampaignDropBoxes;
        }
        ChestsFoundHandlerRef.gameObject.SetActive(true);
        ChestsFoundHandlerRef.FoundChestsFooterTextRef.gameObject.SetActive(true);
        List<bool> chestObtainedDefinitions = new List<bool>();
        // Builds one flag per drop box in box order, each looked up by zero-based mission index
        // and box index.
        for (int i = 0; i < CampaignDropBoxesCount; i++) {
            bool chestObtained = GameData.Instance.isBoxObtained(missionNumber - 1, i);
            chestObtainedDefinitions.Add(chestObtained);
        }
        ChestsFoundHandlerRef.Initialize(chestObtainedDefinitions);
    }

    public void SetMissionPlayable(bool value) {
        this.startMissionButton.enabled = value;
    }

    public void ButtonClosePopupPressed() {
        this.gameObject.SetActive(false);
    }

    public void ButtonPlayPressed() {
        // During the tutorial the mission always starts directly. Afterwards, a coin flip skips
        // the trial offer half the time, and the offer is also skipped if no trial ad is ready.
        if (!GameData.Instance.isTutorialCompleted()) {
            tryToTransitionToGame();
        } else if (UnityEngine.Random.value < 0.5f) {
            tryToTransitionToGame();
        } else if (!AdsManager.inst.IsAdsReady(AdsPos.Trial)) {
            tryToTransitionToGame();
        } else {
            TransactionIDSuffix trialChar = TransactionIDSuffix.character_rick;
            List<TransactionIDSuffix> characterToProps = new List<TransactionIDSuffix>();

            List<string> boughtSkillsIds = GameData.Instance.GetBoughtSkillsIds();
            if (!boughtSkillsIds.Contains(CharacterConfig.getSpecs(CharacterIds.CHARACTER_SHOTGUN_SHERIFF).CharacterSkill.Id)) {
                characterToProps.Add(TransactionIDSuffix.character_rick);
            }
            if (!boughtSkillsIds.Contains(CharacterConfig.getSpecs(CharacterIds.CHARACTER_GRENADE_LAUNCHER).CharacterSkill.Id)) {
                characterToProps.Add(TransactionIDSuffix.character_vanessa);
            }
            if (!boughtSkillsIds.Contains(CharacterConfig.getSpecs(CharacterIds.CHARACTER_SANTA).CharacterSkill.Id)) {
                characterToProps.Add(TransactionIDSuffix.character_santa);
            }
            if (!boughtSkillsIds.Contains(CharacterConfig.getSpecs(CharacterIds.CHARACTER_BLACK_MALE).CharacterSkill.Id)) {
                characterToProps.Add(TransactionIDSuffix.character_black_male);
            }

            // Candidates are characters whose skill hasn't been bought. They are added in a fixed
            // order with rick first, so index 0 is rick whenever rick is a candidate.
            if (characterToProps.Count == 0) {
                tryToTransitionToGame();
                return;
            }
            else if (characterToProps.Count == 1) {
                trialChar = characterToProps[0];
            } 
            else if(characterToProps.Count == 2) {
                if (characterToProps.Contains(TransactionIDSuffix.character_rick)) {
                    // With rick present, rick is offered 75% of the time; otherwise the two are
                    // equally likely.
                    trialChar = (UnityEngine.Random.value < 0.75) ? characterToProps[0] : characterToProps[1];
                } else {
                    trialChar = (UnityEngine.Random.value < 0.5) ? characterToProps[0] : characterToProps[1];
                }
            }
            else if (characterToProps.Count == 3) {
                if (characterToProps.Contains(TransactionIDSuffix.character_rick)) {
                    // Each Random.value call is a fresh draw. With rick present, rick gets 60% and
                    // the other two get 20% each; without rick, each gets about one third.
                    trialChar = (UnityEngine.Random.value < 0.6) ? characterToProps[0] : (UnityEngine.Random.value < 0.5) ? characterToProps[1] : characterToProps[2];
                } else {
                    trialChar = (UnityEngine.Random.value < 0.333) ? characterToProps[0] : (UnityEngine.Random.value < 0.5) ? characterToProps[1] : characterToProps[2];
                }
            }
            else {
                // With all four, the first gets 50% and each of the others gets about 16.7% (0.5 ×
                // 0.333, then 0.5 × 0.667 × 0.5 twice).
                trialChar = (UnityEngine.Random.value < 0.5) ? characterToProps[0] : (UnityEngine.Random.value < 0.333) ? characterToProps[1] : (UnityEngine.Random.value < 0.5) ? characterToProps[2] : characterToProps[3];
            }

            // Starts from the current character; the switch covers all four candidates.
            CharacterIds trialCharId = GameData.Instance.Player.selectedCharacterId;
            switch (trialChar) {
                case TransactionIDSuffix.character_rick: trialCharId = CharacterIds.CHARACTER_SHOTGUN_SHERIFF; break;
                case TransactionIDSuffix.character_vanessa: trialCharId = CharacterIds.CHARACTER_GRENADE_LAUNCHER; break;
                case TransactionIDSuffix.character_santa: trialCharId = CharacterIds.CHARACTER_SANTA; break;
                case TransactionIDSuffix.character_black_male: trialCharId = CharacterIds.CHARACTER_BLACK_MALE; break;
            }
            trial.SetDisplayedOffer(ShopOffersManager.Instance.GenerateLiveEventOffer(trialChar), (isTry) => {
                if (isTry) {
                    // Only an accepted trial changes the selected character, and the earlier
                    // choice is kept first; either way, the transition continues.
                    GameData.Instance.Player.selectedCharacterIdBeforeTrial = GameData.Instance.Player.selectedCharacterId;
                    GameData.Instance.Player.selectedCharacterId = trialCharId;
                }
                tryToTransitionToGame();
            });

            // This popup hides before the trial popup shows, and the stored mission and config
            // stay here for the callback to use.
            this.gameObject.SetActive(false);
            trialPopup.SetActive(true);
        }
    }

    private void tryToTransitionToGame() {
        // Presses are ignored while a transition is already running, which prevents a double
        // start.
        if (!TransitionManager.Instance.isTransitioning()) {
            // If the player is offline after the tutorial and showPopup returns true, the start is
            // dropped for now, and retryCheckConnection is passed as the popup's retry path.
            if (!InternetConnectionManager.Instance.isConnected() && GameData.Instance.isTutorialCompleted() &&
                MenuStateManager.Instance.checkInternetConnection.showPopup(retryCheckConnection)) {
                return;
            }
            QUASUSDK.AddLog(LogLevel.LOGGER_INFO, "Entering Ingame");
            AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);

            GameData.Instance.ResetFailureCountInCurrentMission();
            // Converts back to a zero-based index for all the session and progress calls.
            int missionNumber = currentMissionNumber - 1;
            if (newCampaignMissionConfig != null) {
                GameData.Instance.setCampaignSession(newCampaignMissionConfig, missionNumber);
            } else {
                GameData.Instance.setSessionDataForLevel(missionNumber, currentMission);
            }
            bool isMissionCompleted = GameData.Instance.isLevelCompleted(missionNumber);
            // Turns the session's zero-based level back into a 1-based mission number.
            GameData.Instance.LastMissionNumberPlayedThisSession = GameData.Instance.getSessionLevel() + 1;
            GameData.Instance.setIsPlayingPreviousCompletedLevel(isMissionCompleted);

            if (!GameData.Instance.tutorialFirstGameplayCompleted) {
                GameData.Instance.startFirstLevel();
            }
            TransitionManager.Instance.transitionTo("Game");
            GameData.Instance.setTotalMissionNo();
            GameData.Instance.savePlayerData(true);
        }
    }

    private void retryCheckConnection() {
        // The coroutine runs on GameData, so the retry doesn't depend on this popup's GameObject
        // staying active.
        GameData.Instance.StartCoroutine(retryCheckConnectionCoroutine());
    }

    private IEnumerator retryCheckConnectionCoroutine() {
        yield return CoroutineUtils.Realtime.WaitFor100Ms;
        tryToTransitionToGame();
    }
}
