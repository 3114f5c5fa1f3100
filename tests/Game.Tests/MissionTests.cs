using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Jobs 4, 7 and 8: a campaign mission from the menu's play button: its objective, enemies, health, stars, results,
// pause and leave (also a port mode's), revive after failing.
public class MissionTests : GameTest
{
    // A player past the campaign's first two missions (the medkit walk-through done in the second) plays the third, a kill mission (or the
    // given planet's), until its objective is active; `inMenu` arranges the profile first.
    internal static void StartMission(Action inMenu = null, int planet = 3)
    {
        PlayPlanet(planet, () =>
        {
            GameData.Instance.tutorialMedkitGameplayCompleted = true;
            inMenu?.Invoke();
        });
        RunUntil(() => SceneManager.GetActiveScene().name == "Game" && Object.FindObjectOfType<Objective>()?.IsObjectiveActive == true,
            what: "the mission's objective");
    }

    // A player past the missions before it plays the planet's mission: the menu's play button, the galaxy map's planet (of its chapter's
    // five), the popup's play button (a trial character offered is declined). The missions won mark their walk-throughs done (LevelController.updateTutorialStatus: the first mission's, then the rifle's
    // upgrade, then the gear's and the medkit's).
    internal static void PlayPlanet(int number, Action inMenu = null)
    {
        StartToMainMenu();
        GameData data = GameData.Instance;
        data.setCompletedLevels(number - 1);
        data.tutorialFirstGameplayCompleted = number > 1;
        data.tutorialAbilityUpgradeCompleted = number > 2;
        data.tutorialGearUpgradeCompleted = data.tutorialMedkitGameplayCompleted = number > 3;
        inMenu?.Invoke();
        // The galaxy map shows the chapter of the menu's load: a player past the first chapter comes back to it.
        if (number > 5)
        {
            data.savePlayerData();
            GameScenes.Frame();
            StartTests.Restart();
        }
        Assert.True(MissionScene.PlayMission((number - 1) % 5 + 1));
    }

    static GameObject Player => LevelController.Instance.player;

    // The living enemies the mission has spawned.
    internal static HealthHandler[] Enemies() =>
        Object.FindObjectsOfType<AIController>().Select(e => e.GetComponent<HealthHandler>()).Where(h => !h.isDead()).ToArray();

    // A finger on a HUD control: down, held for the frames (moving to the end point), up; the event system sends the control
    // pointer down, drags (begun at the press point, ended after the up) and up, the screen reports the touch.
    internal static void Touch(GameObject control, Vector2 from, Vector2 to, int frames)
    {
        var data = new PointerEventData(EventSystem.current) { position = from };
        ExecuteEvents.Execute(control, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.EventFunction<IDragHandler> drag = (handler, eventData) => handler.OnDrag((PointerEventData)eventData);
        Input.SetTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
        GameScenes.Frame();
        for (int frame = 0; frame < frames; frame++)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Moved });
            if (frame == 0) ExecuteEvents.Execute<IBeginDragHandler>(control, data, (handler, eventData) => handler.OnBeginDrag((PointerEventData)eventData));
            data.position = to;
            ExecuteEvents.Execute(control, data, drag);
            GameScenes.Frame();
        }
        Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended });
        GameScenes.Frame();
        Input.SetTouches();
        ExecuteEvents.Execute(control, data, ExecuteEvents.pointerUpHandler);
        if (frames > 0) ExecuteEvents.Execute<IEndDragHandler>(control, data, (handler, eventData) => handler.OnEndDrag((PointerEventData)eventData));
    }

    // The player drags the move zone's stick so the player runs the given way on the ground (the stick turned by the camera's angle).
    internal static void Walk(Vector3 direction, int frames)
    {
        Vector2 stick = Quaternion.Euler(0f, 0f, -GameData.Instance.GetCurrentMission().JoystickMoveAngle) * new Vector2(direction.x, direction.z) * 100f;
        Touch(MissionScene.MoveZone.gameObject, new Vector2(300f, 300f), new Vector2(300f, 300f) + stick, frames);
    }

    // The player holds the fire button for the frames.
    internal static void Fire(int frames) => Touch(TargetAimJoystickHandler.Instance.gameObject, new Vector2(1500f, 200f), new Vector2(1500f, 200f), frames);

    // The player steps off the landing point (where the objective's wave comes out) and waits for the wave.
    internal static void AwaitTheWave()
    {
        RunUntil(() => TargetAimJoystickHandler.Instance.GetInteractable(), what: "the landing over");
        Walk(Vector3.back, 90);
        RunUntil(() => Object.FindObjectOfType<ObjectiveEnemySpawner>().GetAnyEnemy() != null, what: "the objective's enemies");
    }

    // The player walks up to the nearest enemy until it is within the distance (a wandering zombie notices the player within 4 units).
    internal static void WalkUpToAnEnemy(float distance)
    {
        for (int round = 0; round < 40; round++)
        {
            HealthHandler enemy = Enemies().OrderBy(e => Vector3.Distance(e.transform.position, Player.transform.position)).FirstOrDefault();
            Vector3 way = enemy == null ? Vector3.zero : enemy.transform.position - Player.transform.position;
            way.y = 0f;
            if (enemy == null || way.magnitude <= distance) return;
            Walk(way.normalized, 10);
        }
    }

    // The player walks into the wave and is bitten: the character's health (its data's) leaves it alive; its gun's aim indicator was made.
    internal static void TakeABite()
    {
        HealthHandler health = Player.GetComponent<HealthHandler>();
        AwaitTheWave();
        WalkUpToAnEnemy(2f);
        RunUntil(() => health.getHealth() < health.getMaxHealth(), 600, "a bite");
        Assert.False(health.isDead());
        Assert.DoesNotContain(Debug.Messages, m => m.message.Contains("AimIndicator for main weapon not Instantiated"));
    }

    // The player shoots the enemies down until the objective is done: it walks within the gun's range of the nearest, and the fire
    // button aims at the nearest enemy in range.
    internal static void KillTheEnemies()
    {
        AwaitTheWave();
        Objective objective = Object.FindObjectOfType<Objective>();
        for (int round = 0; round < 60 && !objective.IsObjectiveCompleted; round++)
        {
            WalkUpToAnEnemy(8f);
            Fire(40);
        }
    }

    // In a port mode the fire button does not aim: the gun fires the way the player faces (north, as landed). The player walks to a spot
    // south of the nearest enemy (around it when it is behind), steps sideways until the muzzle lines up with it, and fires.
    internal static void ShootDown(Func<bool> done)
    {
        Transform muzzle = Player.GetComponent<PlayerShootingHandler>().getWeaponGameObject().transform;
        for (int round = 0; round < 400 && !done(); round++)
        {
            HealthHandler enemy = Enemies().OrderBy(e => Vector3.Distance(e.transform.position, Player.transform.position)).FirstOrDefault();
            Vector3 to = enemy == null ? Vector3.zero : enemy.transform.position - muzzle.position;
            if (enemy == null) GameScenes.Frame();
            else if (to.z < 3f || to.z > 10f)
            {
                Vector3 way = enemy.transform.position + new Vector3(to.z < 0f ? -Mathf.Sign(to.x) * 6f : 0f, 0f, -6f) - Player.transform.position;
                Walk(new Vector3(way.x, 0f, way.z).normalized, Mathf.Clamp((int)(way.magnitude * 12f), 1, 60));
            }
            else if (Mathf.Abs(to.x) > 0.3f) Walk(to.x > 0f ? Vector3.right : -Vector3.right, Mathf.Max(1, (int)(Mathf.Abs(to.x) * 12f)));
            else Fire(40);
        }
        Assert.True(done(), "the enemies shot down");
    }

    static void HitThePlayer(float damage) =>
        Player.GetComponent<HealthHandler>().getHit(Vector3.back, damage, DamageType.TYPE_DEFAULT, Enemies().FirstOrDefault()?.gameObject);


    // The skill cards the player holds.
    static int Cards() => GameData.Instance.Player.tokens.Sum(t => (int)t.value);

    static bool Shown(Component c) => c != null && c.gameObject.activeInHierarchy;

    // Job 4: the player's shots kill the objective's enemies and complete it; the results count the three stars, save the level and
    // add the mission's hunter points; continue leads back to the menu.
    [Fact]
    public void AMissionWonByThePlayersShotsCountsItsStarsAndReturnsToTheMenu()
    {
        StartMission();
        KillTheEnemies();
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => Shown(results), what: "the results");
        Assert.True(results.victoryPanel.activeSelf);
        int coins = GameData.Instance.getCoins();

        GameScenes.Tap(results.victoryPanel.GetComponent<Button>());
        RunUntil(() => results.ButtonsParent.GetComponent<CanvasGroup>().interactable, what: "the rewards shown");
        Assert.Equal(3, GameData.Instance.LastMissionStarsObtained);
        Assert.True(new[] { 0, 1, 2 }.All(star => GameData.Instance.isMissionStarObtained(2, star)));
        Assert.Equal(2, GameData.Instance.getHighestCompletedLevel());

        Assert.Equal(3, GameData.Instance.getSessionKillCount());
        // The player's hunter points (none before): the won mission's own.
        Assert.True(GameData.Instance.GetCurrentMission().hunterPoints > 0);
        Assert.Equal(GameData.Instance.GetCurrentMission().hunterPoints, GameData.Instance.GetHunterPoints());

        // Continue, tapped as soon as it can be, opens the mission's chest (the mission's coins paid), whose continue leads back to the
        // menu with the chest's cards and the mission's xp.
        int cards = Cards();
        GameScenes.Tap(results.continueButton);
        Assert.Equal(coins + GameData.Instance.getSessionMandatoryObjectivesCoins(), GameData.Instance.getCoins());
        ChestOpeningPanelHandler chest = results.chestOpeningPanel;
        RunUntil(() => chest.ContinueButton.activeInHierarchy, what: "the chest's cards");
        GameScenes.Tap(chest.ContinueButton.GetComponent<Button>());
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the menu");
        Assert.Equal(cards + 2, Cards());
        Assert.True(GameData.Instance.getPlayerXp() > 0);

        // Back in the menu the gem shop opens (its kept shop manager) without a restart.
        GameScenes.Frame();
        int exceptions = EngineLoop.Exceptions.Count;
        MenuStateManager.Instance.OpenShop(GameCurrency.GEMS);
        Assert.True(MenuStateManager.Instance.ShopPanelHandler.gameObject.activeInHierarchy);
        Assert.Equal(exceptions, EngineLoop.Exceptions.Count);
    }

    // Job 4: a player past the first chapter plays the generated chapter's kill mission (planet 8) from the galaxy map: its wave, of the
    // kinds the campaign generated for it, falls to the fire button, each kill counted under its kind; the mission is won.
    [Fact]
    public void AGeneratedKillMissionsEnemiesOfItsKindsFallToTheFireButton()
    {
        StartMission(planet: 8);
        KillTheEnemies();
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => Shown(results), what: "the results");
        Assert.True(results.victoryPanel.activeSelf);
        Assert.Equal(3, GameData.Instance.GetCurrentMission().EasyModeWeights.Sum(w => GameData.Instance.getEnemyKillCount(w.EnemyId)));
    }

    // Job 4: a player past the first chapter plays the generated chapter's survive mission (planet 10) from the galaxy map: the player's
    // own spawner sends zombies of the mission's kinds at the player, who steps away from one within reach of a bite and fires at those in
    // the gun's range until the two minutes are out; the mission is won, its kills counted under those kinds.
    [Fact]
    public void AGeneratedSurviveMissionsEnemiesComeAtThePlayerWhoOutlastsThem()
    {
        StartMission(planet: 10);
        RunUntil(() => TargetAimJoystickHandler.Instance.GetInteractable(), what: "the landing over");
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        for (int round = 0; round < 2000 && !Shown(results) && !Player.GetComponent<HealthHandler>().isDead(); round++)
        {
            HealthHandler enemy = Enemies().OrderBy(e => Vector3.Distance(e.transform.position, Player.transform.position)).FirstOrDefault();
            Vector3 away = enemy == null ? Vector3.zero : Player.transform.position - enemy.transform.position;
            away.y = 0f;
            if (enemy != null && away.magnitude < 3.5f) Walk(away.normalized, 15);
            else if (enemy != null && away.magnitude < 11f) Fire(30);
            else for (int frame = 0; frame < 20; frame++) GameScenes.Frame();
        }
        RunUntil(() => Shown(results), what: "the results");
        Assert.True(results.victoryPanel.activeSelf);
        Assert.True(GameData.Instance.GetCurrentMission().EasyModeWeights.Sum(w => GameData.Instance.getEnemyKillCount(w.EnemyId)) > 0);
    }

    // The player walks toward the ground point until within the distance of it.
    static void WalkTo(Vector2 point, float distance)
    {
        for (int round = 0; round < 200; round++)
        {
            Vector3 way = new Vector3(point.x, 0f, point.y) - Player.transform.position;
            way.y = 0f;
            if (way.magnitude <= distance) return;
            Walk(way.normalized, 10);
        }
    }

    // The city's zombies (a player past the first mission): one comes out as the player walks within 30 units of its spot; left more
    // than 35 units behind while it wanders, it is put away, and comes back with the health it had when the player returns; shot down,
    // it never comes back.
    [Fact]
    public void ACityZombieLeftBehindComesBackWithItsHealthAndAKilledOneDoesNot()
    {
        StartMission(planet: 10);
        RunUntil(() => TargetAimJoystickHandler.Instance.GetInteractable(), what: "the landing over");
        var spots = MissionScene.Get<System.Collections.Generic.List<EnemyInfo>>(LevelController.Instance.cityEnemySpawner, "enemiesInfo");
        Vector2 Position() => new Vector2(Player.transform.position.x, Player.transform.position.z);
        Vector2 landing = Position();
        EnemyInfo spot = null;
        float health = 0f;
        // The spots nearest first: the player walks up within 30 units, the zombie comes out, the player walks off before it notices.
        foreach (EnemyInfo candidate in spots.OrderBy(s => Vector2.Distance(s.RootPosition, landing)))
        {
            WalkTo(candidate.RootPosition, 29.5f);
            RunUntil(() => candidate.EnemySpawned, 60, "the city zombie");
            Assert.Contains(GameData.Instance.GetCurrentMission().EasyModeWeights, w => w.EnemyId == candidate.GameObject.GetComponent<AIController>().enemyId);
            health = candidate.HealthHandler.getHealth();
            WalkTo(candidate.RootPosition + (Position() - candidate.RootPosition).normalized * 40f, 2f);
            GameScenes.RunUntil(() => !candidate.GameObject.activeSelf || candidate.GameObject.GetComponent<ChaseAIAction>().GetTarget() != null, 120);
            if (!candidate.GameObject.activeSelf) { spot = candidate; break; }
        }
        Assert.NotNull(spot);
        Assert.False(spot.EnemySpawned);
        Assert.Equal(health, spot.DeSpawnHealth);

        WalkTo(spot.RootPosition, 29.5f);
        RunUntil(() => spot.EnemySpawned, 60, "the zombie back");
        Assert.Equal(health, spot.HealthHandler.getHealth());

        // Shot down (the fire button aims at the nearest enemy in range, the player's own spawner's too).
        for (int round = 0; round < 60 && !spot.HealthHandler.isDead(); round++)
        {
            WalkTo(new Vector2(spot.HealthHandler.transform.position.x, spot.HealthHandler.transform.position.z), 8f);
            Fire(40);
        }
        Assert.True(spot.EnemyKilled);
        WalkTo(spot.RootPosition + (Position() - spot.RootPosition).normalized * 40f, 2f);
        WalkTo(spot.RootPosition, 5f);
        for (int frame = 0; frame < 60; frame++) GameScenes.Frame();
        Assert.DoesNotContain(Enemies(), e => e.GetComponent<SpawnedEnemyHandler>()?.enemyInfo == spot);
    }

    // Job 4: a drag on the move zone's joystick runs the player in the stick's direction, turned by the mission's joystick angle (-45°).
    [Fact]
    public void DraggingTheJoystickRunsThePlayerThatWay()
    {
        StartMission();
        RunUntil(() => TargetAimJoystickHandler.Instance.GetInteractable(), what: "the landing over");
        GameObject zone = MissionScene.MoveZone.gameObject;
        ExecuteEvents.Execute(zone, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100f, 100f), phase = TouchPhase.Began });
        GameScenes.Frame();
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100f, 300f), phase = TouchPhase.Moved });
        for (int frame = 0; frame < 5; frame++) GameScenes.Frame();

        Vector3 velocity = Player.GetComponent<Rigidbody>().velocity;
        Input.SetTouches();
        Assert.True(velocity.magnitude > 0f);
        Assert.InRange(Vector3.Angle(Vector3.forward, velocity), 44f, 46f);
        Assert.True(velocity.x > 0f);
    }

    // Job 4: the player walks up to the enemies and lets them bite until the health runs out: the revive offer, given up, then the
    // failure screen, nothing saved as completed; back to the menu.
    [Fact]
    public void APlayerBittenToDeathLosesTheMission()
    {
        StartMission();
        AwaitTheWave();
        WalkUpToAnEnemy(2f);
        FailureScreenHandler revive = LevelController.Instance.revivePopup;
        RunUntil(() => Shown(revive), 3600, "the revive offer");
        GameScenes.Tap(MissionScene.Get<Button>(revive, "giveUpButton"));
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => Shown(results), 60, "the results");

        Assert.True(Player.GetComponent<HealthHandler>().isDead());
        Assert.False(results.victoryPanel.activeSelf);
        Assert.True(Shown(results.failureScreen));
        Assert.False(GameData.Instance.isLevelCompleted(2));

        GameScenes.Tap(MissionScene.Get<Button>(results.failureScreen, "backToMenuButton"));
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the menu");
    }

    // Job 7: the pause panel (the HUD's settings button) stops time; back resumes only after its three-second countdown.
    [Fact]
    public void PausingStopsTimeAndResumingCountsDownFirst()
    {
        StartMission();
        GameScenes.Tap(MissionScene.SettingsButton);
        SettingPanel pause = Object.FindObjectOfType<SettingPanel>();
        Assert.Equal(0f, Time.timeScale);

        GameScenes.Tap(pause.pausePanel.GetComponent<Button>());
        for (int frame = 0; frame < 150; frame++) GameScenes.Frame();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.countNum.gameObject.activeSelf);
        RunUntil(() => Time.timeScale == 1f, 120, "time running again");
        Assert.False(pause.gameObject.activeSelf);
    }

    // Job 7: the HUD's pause button pauses the campaign; the pause screen's exit loads the menu, the mission left uncompleted.
    [Fact]
    public void LeavingFromThePauseScreenLoadsTheMenu()
    {
        StartMission();
        GameScenes.Tap(MissionScene.PauseButton);
        PauseScreenHandler pause = LevelController.Instance.pauseScreen;
        Assert.True(pause.isPaused());
        Assert.Equal(0f, Time.timeScale);

        GameScenes.Tap(pause.GetComponentsInChildren<Button>().Single(b => b.name == "ExitButton"));
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the menu");
        GameScenes.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameData.Instance.isLevelCompleted(2));
    }

    // Job 7: in a port mode (the lobby's quick mode, left during its opening banner), the pause panel's exit shows the mode's result, whose
    // lobby button leads back to the menu; the banner's end in the menu finds nothing to start.
    [Fact]
    public void LeavingAPortModeFromThePausePanelShowsItsResultThenTheLobby()
    {
        StartToMainMenu();
        GameScenes.Tap(Object.FindObjectOfType<ModePanel>().blocks[2].goBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "Game" && LevelController.Instance.gameRunning, what: "the time mode");
        GameScenes.Tap(MissionScene.SettingsButton);
        SettingPanel pause = Object.FindObjectOfType<SettingPanel>();

        GameScenes.Tap(pause.GetComponentsInChildren<Button>().Single(b => b.name == "ExitButton"));
        ResultPanel result = Object.FindObjectOfType<ResultPanel>();
        Assert.Equal(1f, Time.timeScale);
        RunUntil(() => result.lobbyBtn.gameObject.activeInHierarchy, 600, "the result's lobby button");
        GameScenes.Tap(result.lobbyBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the menu");
        for (int frame = 0; frame < 300; frame++) GameScenes.Frame();
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 8: a player bitten to death is offered a revive (the revive ad loaded); a stored revive, or without one the revive ad played to
    // its end, brings the player back at full health, and the mission goes on to its result.
    [Theory]
    [InlineData(1, "reviveForUsableRevivesButton")]
    [InlineData(0, "reviveForAdButton")]
    public void FailingOffersAReviveAndAStoredOrAdReviveRestoresThePlayer(int storedRevives, string button)
    {
        StartMission();
        GameData.Instance.AddUsableRevives(storedRevives);

        AwaitTheWave();
        WalkUpToAnEnemy(2f);
        FailureScreenHandler revive = LevelController.Instance.revivePopup;
        RunUntil(() => Shown(revive), 3600, "the revive offer");
        var reviveButton = MissionScene.Get<Button>(revive, button);
        Assert.True(Shown(reviveButton));
        Assert.False(Shown(LevelController.Instance.resultsScreen));

        GameScenes.Tap(reviveButton);
        RunUntil(() => !Shown(revive), 60, "the revive offer closed");
        HealthHandler health = Player.GetComponent<HealthHandler>();
        Assert.False(health.isDead());
        Assert.Equal(health.getMaxHealth(), health.getHealth());
        Assert.Equal(0, GameData.Instance.getUsableRevives());
        Assert.True(LevelController.Instance.gameRunning);

        // The revived player shoots the wave down: the objective completes and the mission is won.
        KillTheEnemies();
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => Shown(results), what: "the results");
        Assert.True(results.victoryPanel.activeSelf);
    }

    // Rules of health (HealthHandler): a hit takes its damage off, healing (negative damage) stops at the maximum,
    // health at zero is one death (its callbacks run once; later hits change nothing).
    [Theory]
    [InlineData(new[] { 30f }, 70f, false)]
    [InlineData(new[] { 30f, -50f }, 100f, false)]
    [InlineData(new[] { 60f, 60f, 60f }, 0f, true)]
    public void HitsTakeHealthHealingStopsAtTheMaximumAndZeroIsOneDeath(float[] hits, float health, bool dead)
    {
        StartMission();
        AwaitTheWave();
        HealthHandler enemy = Enemies()[0];
        int deaths = 0;
        enemy.addOnDeathCallback(go => deaths++);

        foreach (float damage in hits)
            enemy.getHit(Vector3.forward, damage, DamageType.TYPE_DEFAULT, Player);

        Assert.Equal(health, enemy.getHealth());
        Assert.Equal(dead, enemy.isDead());
        Assert.Equal(dead ? 1 : 0, deaths);
    }

    // God mode (HealthHandler's GodModeTimedElements): damage is blocked while any element lasts, healing still passes;
    // a timed element ends by itself, an untimed one when switched off.
    [Fact]
    public void GodModeBlocksDamageUntilItsLastElementEnds()
    {
        StartMission();
        HealthHandler health = Player.GetComponent<HealthHandler>();
        float full = health.getMaxHealth();
        HitThePlayer(30f);
        health.SetGodMode(true, "Stimpack", 1f);
        health.SetGodMode(true, "Evacuation");

        HitThePlayer(50f);
        HitThePlayer(-20f);
        Assert.Equal(full - 10f, health.getHealth());

        for (int frame = 0; frame < 90; frame++) GameScenes.Frame();
        HitThePlayer(50f);
        Assert.Equal(full - 10f, health.getHealth());

        health.SetGodMode(false, "Evacuation");
        HitThePlayer(50f);
        Assert.Equal(full - 60f, health.getHealth());
    }

    // Star conditions: a star whose condition failed (health kept above half) is not awarded; the others are. A returning player past the
    // walk-throughs is offered the replay, which plays the mission again even while the results' buttons still fade in.
    [Fact]
    public void AStarWhoseConditionFailedIsNotAwardedAndTheMissionCanBeReplayed()
    {
        StartMission(ProgressionTests.ReturningPlayer);
        HitThePlayer(Player.GetComponent<HealthHandler>().getMaxHealth() * 0.6f);
        for (int frame = 0; frame < 150; frame++) GameScenes.Frame();
        KillTheEnemies();
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => Shown(results), what: "the results");
        GameScenes.Tap(results.victoryPanel.GetComponent<Button>());

        Assert.Equal(2, GameData.Instance.LastMissionStarsObtained);
        Assert.Equal(new[] { true, false, true }, new[] { 0, 1, 2 }.Select(star => GameData.Instance.isMissionStarObtained(2, star)));

        RunUntil(() => results.ButtonsParent.GetComponent<CanvasGroup>().interactable, what: "the rewards shown");
        GameScenes.Tap(results.replayButton.GetComponent<Button>());
        RunUntil(() => LevelController.Instance != null && Object.FindObjectOfType<Objective>()?.IsObjectiveActive == true, what: "the mission again");
        for (int frame = 0; frame < 90; frame++) GameScenes.Frame();
        Assert.Empty(EngineLoop.Exceptions);
    }

    // AI conditions: the distance condition holds only while the enemy is within its distance of where its agent is headed.
    [Theory]
    [InlineData(3f, true)]
    [InlineData(6f, false)]
    public void TheDistanceConditionHoldsOnlyWithinItsDistance(float away, bool fulfilled)
    {
        StartMission();
        AwaitTheWave();
        GameObject enemy = Enemies()[0].gameObject;
        var condition = new AIDistanceToTargetCondition();
        MissionScene.SetValue(condition, "distanceToTarget", 5f); // the editor's value
        condition.RootAiAction = enemy.GetComponent<ChaseAIAction>();
        condition.InitCondition();

        enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().SetDestination(enemy.transform.position + Vector3.forward * away);

        Assert.Equal(fulfilled, condition.IsConditionFulfilled());
    }
}
