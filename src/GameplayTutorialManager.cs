/*
 * Central helper that tutorial steps call to lock or reveal skill slots and the joystick, move the
 * hand indicator, show overhead and cinematic text, run a slow-motion pause and spawn plain
 * zombies. Start deactivates the object when the tutorial is done outside campaign mode; otherwise
 * it caches player components and enables the step behaviours that match the session level.
 * PauseGame tweens Time.timeScale down to 0.1 on unscaled time and ResumeGameEnablePlayer tweens
 * it back to 1. Update watches for the player dying during that slow motion, restores normal time,
 * and reapplies the same kind of pause after respawn. A background coroutine re-shows the last
 * overhead text whenever the player's text display goes empty.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine.UI;

public class GameplayTutorialManager : MonoBehaviour
{
    public GameObject HandIndicator;
    public GameObject Joystick;
    public GameObject JoystickTutorialArrow; 
    public GameObject AttackButtonTutorialArrow;
    public DelayedButton PauseButton;
    public RectTransform ObjectivesTracker;
    public TalkingPortraits TalkingPortraits;
    public WeaponSwitchHandler WeaponSwitchHandler;
    public GameObject AttackButton;
    public GameObject JoystickArrowImage;
    public GameObject AttackButtonArrowImage;
    public TargetAimJoystickHandler TargetAimJoystickHandler;
    public RectTransform HoldDeviceIcon;
    /// <summary>
    /// These three step behaviours are switched on in Start according to the session level.
    /// </summary>
    public MonoBehaviour TutorialBasicGameplay;
    public MonoBehaviour TutorialMedKitGameplay;
    public MonoBehaviour TutorialSecondMission;

    private TutorialHandHandler tutorialHand;
    private GameObject player;
    private PlayerController playerController;
    private PlayerHealthHandler playerHealthHandler;
    private IngameTextHandler ingameText;
    /// <summary>
    /// The last text given to ShowOverheadText; UpdateOverheadText shows it again once the display
    /// is empty.
    /// </summary>
    private string currentOverheatText;
    private LevelController levelController;
    /// <summary>
    /// The latest time-scale tween, kept so ResumeGameEnablePlayer can kill it before tweening
    /// back.
    /// </summary>
    private Tween timeScaleTween;
    /// <summary>
    /// True from PauseGame until ResumeGameEnablePlayer. Update also sets it back to true after a
    /// death so the pause can be reapplied.
    /// </summary>
    private bool slowmoMode = false;
    /// <summary>
    /// Records whether a pause interrupted by death must be reapplied, and in which form.
    /// </summary>
    private enum ResumeSlowmoMode
    {
        DONT_RESUME,
        RESUME_NORMAL,
        RESUME_WITH_PLAYER_DISABLE
    };
    private ResumeSlowmoMode resumeSlowmoMode = ResumeSlowmoMode.DONT_RESUME;
    /// <summary>
    /// Set by PauseGameDisablePlayer; Update uses it to choose which pause to reapply after
    /// respawn.
    /// </summary>
    private bool playerDisabled = false;

    // Cached collections avoid flooding the GC.
    private List<GameObject> positionsCheckZombies;
    /// <summary>
    /// The clearance radius for a plain zombie, used by both spawn methods to test candidate
    /// positions.
    /// </summary>
    private float plainZombieColliderRadius;

    void Start()
    {
        // No tutorial once it is completed, unless playing the campaign.
        if (GameData.Instance.isTutorialCompleted() && ObvaTixGameConfigs.mode != GameMode.CAMPAIGN)
        {
            // Deactivating also stops Update, and returning skips all the caching below.
            gameObject.SetActive(false);
            return;
        }

        tutorialHand = HandIndicator.GetComponent<TutorialHandHandler>();
        levelController = LevelController.Instance;
        player = levelController.player;
        playerController = player.GetComponent<PlayerController>();
        playerHealthHandler = player.GetComponent<PlayerHealthHandler>();
        ingameText = player.GetComponent<IngameTextHandler>();

        // Activate first level or second level tutorials in campaign sessions (a port mode's live event session starts at level 0 too).
        if (!GameData.Instance.IsSessionStartedByCityMap() && !GameData.Instance.isLiveEventSession())
        {
            // The session level is zero-based, so getSessionLevel 0 gives levelNum 1 and enables
            // the basic gameplay step.
            int levelNum = GameData.Instance.getSessionLevel() + 1;
            if (levelNum == 1)
            {
                TutorialBasicGameplay.enabled = true;
            }
            else if (levelNum == 2)
            {
                TutorialMedKitGameplay.enabled = true;
                TutorialSecondMission.enabled = true;
            }
            else if (levelNum == 3 && !GameData.Instance.tutorialMedkitGameplayCompleted)
            {
                // This case is when the player refused to finish the med tutorial in
                // stage 2, 3 or 4, if we didnt check the bool here the player well be
                // able to replay the tutorial in any level, and once he completes the
                // stage it will save and load that step, not allowing him to complete
                // the first campaign level tutorial step
                TutorialMedKitGameplay.enabled = true;
            }
        }

        // Cache collections for GC.
        positionsCheckZombies = new List<GameObject>(10);
        plainZombieColliderRadius = SpawnerUtils.GetCheckRadiusForEnemy(EnemyIds.ENEMY_ZOMBIE_PLAIN);

        // Runs for the life of this object.
        StartCoroutine(UpdateOverheadText());
    }

    /// <summary>
    /// Stored by HideObjectivesTracker and read by ShowObjectivesTracker; calling Show before any
    /// Hide slides X to 0.
    /// </summary>
    private Vector3 initialObjectivesTrackerPosition = Vector3.zero;

    // The following will be played when the player dies.
    void Update()
    {

        // Runs once per death: switching resumeSlowmoMode away from DONT_RESUME stops it from
        // matching again. slowmoMode is set back to true after ResumeGameEnablePlayer clears it,
        // so the block below can restore the pause.
        if (slowmoMode && resumeSlowmoMode == ResumeSlowmoMode.DONT_RESUME && playerHealthHandler.isDead())
        {
            // If the player died during the cinematic,
            // resume it after on the player's respawn.
            // Bypass pausing for now.
            resumeSlowmoMode = playerDisabled ? ResumeSlowmoMode.RESUME_WITH_PLAYER_DISABLE : ResumeSlowmoMode.RESUME_NORMAL;
            SetTutorialHandVisibility(false);
            ResumeGameEnablePlayer();
            slowmoMode = true;
        }

        // Checked every frame until the player is alive again. It then reapplies the matching
        // pause, and PauseGame sets slowmoMode to true once more.
        if (slowmoMode && resumeSlowmoMode != ResumeSlowmoMode.DONT_RESUME)
        {
            // After respawn, resume the cinematic.
            if (!playerHealthHandler.isDead())
            {
                SetTutorialHandVisibility(true);
                if (resumeSlowmoMode == ResumeSlowmoMode.RESUME_WITH_PLAYER_DISABLE)
                {
                    PauseGameDisablePlayer();
                }
                else
                {
                    PauseGame();
                }
                resumeSlowmoMode = ResumeSlowmoMode.DONT_RESUME;
            }
        }
    }

    // Use this for implementing callbacks for certain skill usages.
    public TutorialHandHandler GetTutorialHandHandler()
    {
        return tutorialHand;
    }

    // Methods for disabling the UI stuff:
    public void HideGearButtons()
    {
        // Slots 0, 1 and 2 are the three gear buttons; every loop over slots in this class also
        // stops at 3.
        levelController.getSlot(0).gameObject.SetActive(false);
        levelController.getSlot(1).gameObject.SetActive(false);
        levelController.getSlot(2).gameObject.SetActive(false);
    }

    public void ShowGearButtons()
    {
        levelController.getSlot(0).gameObject.SetActive(true);
        levelController.getSlot(1).gameObject.SetActive(true);
        levelController.getSlot(2).gameObject.SetActive(true);
    }

    public void SetButtonsAndJoystickLockState(bool state)
    {
        SetJoystickLockState(state);
        for (int i = 0; i < 3; i++)
            SetButtonLockState(i, state);
    }

    public void SetJoystickLockState(bool state)
    {
        LevelController.Instance.GetTargetAimJoystickHandler().SetInteractable(state);
    }

    public void SetButtonLockState(int buttonIndex, bool state)
    {
        SkillSlot slot = levelController.getSlot(buttonIndex);
        slot.setButtonInteractable(state);
        // Aimed skill buttons carry their own interactable state, so it is set separately when
        // that component exists.
        SkillSlotAimedButton slotAimedButton = slot.GetComponent<SkillSlotAimedButton>();
        if (slotAimedButton)
        {
          slotAimedButton.SetInteractable(state);
        }
    }

    public void SetButtonVisibile(int buttonIndex)
    {
        levelController.getSlot(buttonIndex).gameObject.SetActive(true);
    }

    public void SetButtonsOnCancelEnabling(bool enabling)
    {
        for (int i = 0; i < 3; i++)
            levelController.getSlot(i).setOnCancelButtonEnabling(enabling);
    }

    public void SetButtonOnCancelEnabling(int buttonIndex, bool enabling)
    {
        levelController.getSlot(buttonIndex).setOnCancelButtonEnabling(enabling);
    }

    public void SetButtonHidden(int buttonIndex)
    {
        levelController.getSlot(buttonIndex).gameObject.SetActive(false);
    }

    public void SetTutorialHandVisibility(bool state)
    {
        HandIndicator.SetActive(state);
    }

    public void SetTutorialHandPosition(GameObject uiItem)
    {
        tutorialHand.setUIPosition(uiItem, false);
    }

    public void SnapHandPositionToButton(int buttonIndex)
    {
        tutorialHand.setUIPosition(levelController.getSlot(buttonIndex).gameObject, false);
    }

    public void SnapHandPositionToObject(GameObject targetObject)
    {
        tutorialHand.setUIPosition(targetObject, false);
    }

    // Methods for objectives:
    public bool IsCloseToObjective(int objectiveIndex, float triggerDistance)
    {
        // Compares squared values, so a triggerDistance of 4 matches any squared distance below
        // 16.
        float squaredDistance = MissionController.Instance.GetSquaredDistanceToObjective(objectiveIndex);
        float squaredTrigger = triggerDistance * triggerDistance;
        return (squaredDistance < squaredTrigger);
    }

    public Vector3 GetObjectivePosition(int objectiveIndex)
    {
        return MissionController.Instance.GetObjectivePosition(objectiveIndex);
    }

    // Methods for simulating bullet time.
    public void PauseGameDisablePlayer()
    {
        // Disables the player, records that for Update's respawn handling, and then slows time.
        playerController.disablePlayer(false);
        playerDisabled = true;
        PauseGame();
    }

    /// <summary>
    /// Registered as a death callback by PauseGame. It restores full time scale at once and zeroes
    /// the player's rigidbody motion.
    /// </summary>
    void test(GameObject attacker)
    {
        Time.timeScale = 1.0f;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    public void PauseGame()
    {
        slowmoMode = true;
        player.GetComponent<MovementHandler>().enabled = false;
        player.GetComponent<ThirdPersonCharacter>().Stop();
        playerHealthHandler.addOnDeathCallback(test);
        PauseButton.interactable = false;
        // Eases the time scale to 0.1 over 2 seconds. SetUpdate(true) makes the tween run on
        // unscaled time, so the slowdown it causes does not slow the tween itself.
        timeScaleTween = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.1f, 2f)
            .SetEase(Ease.OutQuad)
            .SetUpdate(true); // Use unscaled time.
    }

    public void ResumeGameEnablePlayer()
    {
        slowmoMode = false;
		playerController.enablePlayer();
        playerDisabled = false;
        if (timeScaleTween != null)
        {
            // Kill(false) stops the pause tween without jumping to its end value, so the resume
            // tween starts from the current scale.
            timeScaleTween.Kill(false);
        }
        timeScaleTween = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, 0.25f)
            .SetEase(Ease.InQuad)
            .SetUpdate(true); // Use unscaled time.
        PauseButton.interactable = true;
    }

    // Usage count methods.
    public int GetSkillsUsageCount(int skillIndex)
    {
        return levelController.getSlot(skillIndex).getInstanceCount();
    }

    // Overhead text methods:
    private IEnumerator UpdateOverheadText()
    {
        while (true)
        {
            // A refresh only happens when the stored text is not the empty string and the display
            // reads "".
            if (currentOverheatText != "" && ingameText.getText() == "")
            {
                ShowOverheadText(currentOverheatText);
            }
            yield return CoroutineUtils.General.WaitFor100Ms;
        }
    }

    public void ShowLocalizedOverheadText(string textId)
    {
        ShowOverheadText(Localizer.text(textId));
    }

    public void ShowOverheadText(string text)
    {
        // Stored so the refresh loop can bring the text back after the display clears.
        currentOverheatText = text;
        ingameText.showText(text);
    }

    // Cinematic text methods:
    public void ShowLocalizedCinematicText(string textId)
    {
        ShowCinematicText(Localizer.text(textId));
    }

    public void ShowCinematicText(string text)
    {
        TalkingPortraits.SetText(text);
    }

    public void ShowCinematicBars()
    {
        TalkingPortraits.ShowTalkingHead();
    }

    public void HideCinematicBars()
    {
        TalkingPortraits.HideTalkingHead(1);
    }

    // Helper methods.
    public void DisableWeaponSwapButton()
    {
        WeaponSwitchHandler.GetComponent<Button>().interactable = false;
        // Half alpha makes the swap button look disabled while it cannot be pressed.
        WeaponSwitchHandler.GetComponentInChildren<Image>().color = new Color(1,1,1,0.5f);
    }

    public void EnableWeaponSwapButton()
    {
        WeaponSwitchHandler.GetComponent<Button>().interactable = true;
        WeaponSwitchHandler.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 1f);

    }

    /// <summary>
    /// Picks random points on the y = 0 plane inside a circle of the given radius, centred
    /// distanceToPlayer ahead of the player's facing. It makes at most 50 attempts, so fewer than
    /// numEnemies may appear; for example, 3 requested with only 2 clear spots found in 50 tries
    /// spawns 2.
    /// </summary>
    public void SpawnGroupedEnemies(int numEnemies, float distanceToPlayer, float radius)
    {
        int attempts = 1;
        int numSpawnedEnemies = 0;
        Vector3 potentialPosition;
        Vector3 playerPosition = player.transform.position + player.transform.forward * distanceToPlayer;
        while (attempts <= 50 && numSpawnedEnemies < numEnemies)
        {
            Vector2 insideRadius = UnityEngine.Random.insideUnitCircle * radius;
            potentialPosition = new Vector3(playerPosition.x + insideRadius.x, 0, playerPosition.z + insideRadius.y);
            attempts++;
            if (SpawnerUtils.CanSpawnAtGivenPosition(potentialPosition, plainZombieColliderRadius))
            {
                SpawnerUtils.SpawnEnemy(potentialPosition, EnemyIds.ENEMY_ZOMBIE_PLAIN);
                numSpawnedEnemies++;
            }
        }
    }

    /// <summary>
    /// Retries whole rounds until one round spawns all numEnemies. If a round falls short, the
    /// zombies it made are deactivated and, after attemptsInterval, a new round starts around the
    /// player's current position. For example, if 4 are requested and only 3 fit, those 3 are
    /// hidden and the round is repeated. The loop has no exit other than a full round.
    /// </summary>
    public IEnumerator ForceSpawnGroupedEnemies(int numEnemies, float distanceToPlayer, float radius, WaitForSeconds attemptsInterval) 
    {
        while (true) { 
            int attempts = 1;
            int numSpawnedEnemies = 0;
            Vector3 potentialPosition;
            positionsCheckZombies.Clear();
            Vector3 playerPosition = player.transform.position + player.transform.forward * distanceToPlayer;
            while (attempts <= 50 && numSpawnedEnemies < numEnemies)
            {
                Vector2 insideRadius = UnityEngine.Random.insideUnitCircle * radius;
                potentialPosition = new Vector3(playerPosition.x + insideRadius.x, 0, playerPosition.z + insideRadius.y);
                attempts++;
                if (SpawnerUtils.CanSpawnAtGivenPosition(potentialPosition, plainZombieColliderRadius))
                {
                    numSpawnedEnemies++;
                    positionsCheckZombies.Add(SpawnerUtils.SpawnEnemy(potentialPosition, EnemyIds.ENEMY_ZOMBIE_PLAIN));
                    if (numSpawnedEnemies >= numEnemies)
                    {
                        // Ends the coroutine as soon as the count is reached, leaving that round's
                        // zombies active.
                        yield break;
                    }
                }
            }
            for (int i = 0; i < positionsCheckZombies.Count; i++)
            {
                positionsCheckZombies[i].SetActive(false);
            }
            yield return attemptsInterval;
        }
    }

    public void HideObjectivesTracker()
    {
        // Saves the current anchored position, then moves the tracker 1.2 times its own width
        // along X with Y set to 0.
        initialObjectivesTrackerPosition = (Vector3)ObjectivesTracker.anchoredPosition;
        ObjectivesTracker.anchoredPosition = new Vector2(ObjectivesTracker.rect.size.x * 1.2f, 0);
    }
    public void ShowObjectivesTracker()
    {
        // Tweens only X back over 1 second; Y keeps the 0 set by HideObjectivesTracker.
        ObjectivesTracker.DOAnchorPosX(initialObjectivesTrackerPosition.x, 1);
    }
}
