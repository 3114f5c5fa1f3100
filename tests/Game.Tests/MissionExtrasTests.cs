using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// Jobs 6 (skills and weapon switching), 9 (horde waves) and 11 (ghost players), each through the mission's own objects on a stage holding
// what the program holds for it.
public class MissionExtrasTests : GameTest
{
    GameObject player;
    LevelController level;

    // The prefab as the editor made it: the blank prefab Resources gives, holding the components named.
    static GameObject Prefab(string path, params Type[] components)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        prefab.SetActive(false);
        foreach (Type type in components)
            if (!prefab.GetComponent(type)) prefab.AddComponent(type);
        return prefab;
    }

    // The mission's stage from the main menu: the session's mission (a live event's, as the port modes start them), the mission controller,
    // the level controller holding the player, and the player with the parts these jobs act on. The level's and the player controller's own
    // start is the mission's (job 4) and stays off here; the player is placed as Level.InitPlayer places it.
    void StartMission(Type shooter = null, Type health = null)
    {
        StartToMainMenu();
        var mission = ScriptableObject.CreateInstance<Mission>();
        mission.MissionType = MissionType.LiveEvent;
        GameData.Instance.SetCustomMission(mission);
        GameScenes.Add("MissionController", "MissionController");
        GameScenes.Add("ConsoleManager", "ConsoleManager");
        GameScenes.Add("LevelInfo", "LevelInfo");
        GameScenes.Add("VignetteEffect", "UnityEngine.UI.Image, Stubs");
        new GameObject("TargetAimJoystickActiveElement");
        player = new GameObject("Player");
        player.SetActive(false);
        foreach (Type type in new[] { typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(ThirdPersonCharacter), typeof(StatusEffectHandler),
            health ?? typeof(HealthHandler), typeof(PlayerController), shooter ?? typeof(ShootingHandler), typeof(TapToMove) })
            player.AddComponent(type);
        player.GetComponent<HealthHandler>().healthBase = 100;
        player.GetComponent<PlayerController>().enabled = false;
        var levelObject = new GameObject("LevelController");
        levelObject.SetActive(false);
        level = levelObject.AddComponent<LevelController>();
        level.player = player;
        level.enabled = false;
        levelObject.SetActive(true);
        player.SetActive(true);
    }

    // The HUD's slot for a gear, with its button, under the level's skill slots; the level's start makes the gear pools for the active skills
    // (then populatePlayerSkills sets each slot up for its gear).
    SkillSlot HudSlot(EquipmentIds gear, int index)
    {
        var slotObject = new GameObject("SkillSlot" + index);
        slotObject.SetActive(false);
        slotObject.transform.SetParent(level.skillSlotsBase.transform, false);
        var slot = slotObject.AddComponent<SkillSlot>();
        slot.id = gear;
        slot.skillIndex = index;
        slot.playerHealthHandler = player.GetComponent<HealthHandler>();
        slotObject.AddComponent<SkillSlotAimedButton>();
        slotObject.SetActive(true);
        ListConfig<EquipmentSpecs, EquipmentIds>.createPools(GameData.Instance.getActiveSkills());
        return slot;
    }

    // A player's tap on a HUD button the EventSystem sends pointer down and up to.
    static void Tap(GameObject button)
    {
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(button, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(button, data, ExecuteEvents.pointerUpHandler);
    }

    // A serialized field the editor set on a scene object or prefab.
    static void SetField(object owner, string field, object value) =>
        owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(owner, value);

    // A level object with its health, standing at the given point; an enemy with its AI parts given.
    static HealthHandler Standing(string name, HealthType type, Vector3 position, params Type[] ai)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        foreach (Type component in ai)
            go.AddComponent(component);
        // The AI's own thinking is the mission's (job 4): its controller stays off.
        if (go.GetComponent<AIController>()) go.GetComponent<AIController>().enabled = false;
        go.AddComponent<StatusEffectHandler>();
        var health = go.AddComponent<HealthHandler>();
        health.type = type;
        health.healthBase = 100;
        go.SetActive(true);
        return health;
    }

    static void NoStageErrors()
    {
        string errors = Errors();
        Assert.True(errors == "", errors);
    }

    static void Frames(int count) => GameScenes.RunUntil(() => false, count);

    // The exceptions the stage's own scripts logged (the menu behind it is other jobs').
    static readonly string[] StageScripts = { "SkillSlot", "SkillSlotAimedButton", "StimpackSkill", "Activatable", "Decoy", "AISoundSource", "ChaseAIAction",
        "Airstrike", "AirstrikeBombExplosion", "VirtualCameraShake", "WeaponSwitcher", "HealthHandler", "StatusEffectHandler", "TapToMove", "ThirdPersonCharacter",
        "EnemySpawner", "HordeEnemySpawner", "SpawnerUtils", "EnemyConfig", "Objective", "KillXEnemies", "GhostController", "GhostMovementHandler", "GhostBeacon",
        "LevelInfo", "MissionController", "LevelController", "AIController" };

    static string Errors() => string.Join("\n----\n", EngineLoop.Exceptions.Select(e => e.ToString()).Distinct()
        .Where(e => StageScripts.Any(script => e.Contains(" at " + script + "."))));

    [Fact]
    public void StimpackFromItsSkillSlotSpeedsThePlayerAndCoolsDown()
    {
        Prefab("Prefabs/Skills/Stimpack", typeof(StimpackSkill));
        StartMission();
        SkillSlot slot = HudSlot(EquipmentIds.STIMPACK, 4);
        GameObject slotObject = slot.gameObject;
        level.populatePlayerSkills();
        var move = player.GetComponent<TapToMove>();
        var health = player.GetComponent<HealthHandler>();
        Frames(2);

        Tap(slotObject);
        Frames(2);
        Assert.Equal(1.3f, move.getMovementSpeedModifier(), 3);
        Assert.True(health.isGodModeActive());
        Assert.True(slot.isInCooldown());

        // The boost lasts the skill's 5 s; the slot stays cooling down until 15 s and a tap meanwhile does nothing.
        Frames(6 * 60);
        Assert.Equal(1f, move.getMovementSpeedModifier(), 3);
        Assert.False(health.isGodModeActive());
        Tap(slotObject);
        Frames(2);
        Assert.Equal(1f, move.getMovementSpeedModifier(), 3);
        Frames(10 * 60);
        Assert.False(slot.isInCooldown());
        Tap(slotObject);
        Frames(2);
        Assert.Equal(1.3f, move.getMovementSpeedModifier(), 3);
        NoStageErrors();
    }

    [Fact]
    public void HordeWaveSpawnsItsEnemiesWhenItsObjectiveStartsAndTheNextWaveIsHarder()
    {
        Prefab("Prefabs/Enemies/ZombiePlain", typeof(BoxCollider), typeof(StatusEffectHandler), typeof(HealthHandler)).GetComponent<HealthHandler>().healthBase = 50;
        StartMission();
        var objectiveObject = new GameObject("Objective");
        objectiveObject.SetActive(false);
        var objective = objectiveObject.AddComponent<KillXEnemies>();
        JsonUtility.FromAssetJsonOverwrite(@"{ ""objectiveGeneralData"": { ""ObjectiveName"": ""OBJECTIVE_KILL_X_ENEMIES"", ""ObjectiveCompletedText"": ""OBJECTIVE_COMPLETED"" }, ""enemiesToKill"": 7 }", objective);
        objectiveObject.SetActive(true);
        var spawnerObject = new GameObject("HordeEnemySpawner");
        spawnerObject.SetActive(false);
        var spawner = spawnerObject.AddComponent<HordeEnemySpawner>();
        GameScenes.Fill(spawner);
        MissionScene.Set(spawner, "objective", objective);
        spawnerObject.SetActive(true);
        // The level's start: the enemy pools sized for the mission and its spawners.
        EnemyConfig.initialize(GameData.Instance.GetCurrentMission());
        ListConfig<EnemySpecs, EnemyIds>.createPools(null);
        int announced = -1;
        spawner.EnemiesCountChangedCallback += count => announced = count;
        Frames(2);
        Assert.Equal(1f, GameData.Instance.getHealthDifficultyMultiplier(), 3);

        objective.IsObjectiveActive = true;
        Assert.Equal(3, announced);
        RunUntil(() => GameData.Instance.getHealthDifficultyMultiplier() > 1f, 300, "the first wave out");
        Assert.Equal(3, SpawnedZombies().Length);
        Assert.Equal(1.5f, GameData.Instance.getHealthDifficultyMultiplier(), 3);
        Assert.Equal(1.25f, GameData.Instance.getDamageDifficultyMultiplier(), 3);
        Assert.Equal(2f, GameData.Instance.getEliteHealthDifficultyMultiplier(), 3);

        // The wave is cleared when its enemies are gone; the next wave (HordeLiveEvent starts it after its announcement) is the second one.
        bool cleared = false;
        spawner.WaveClearedCallback += () => cleared = true;
        foreach (GameObject zombie in SpawnedZombies()) zombie.SetActive(false);
        RunUntil(() => cleared, 60, "the wave cleared");
        spawner.SpawnNewWave();
        Assert.Equal(4, announced);
        RunUntil(() => GameData.Instance.getHealthDifficultyMultiplier() > 1.5f, 300, "the second wave out");
        Assert.Equal(4, SpawnedZombies().Length);
        Assert.Equal(2f, GameData.Instance.getHealthDifficultyMultiplier(), 3);
        NoStageErrors();
    }

    static GameObject[] SpawnedZombies() => UnityEngine.Object.FindObjectsOfType<HealthHandler>().Select(h => h.gameObject).Where(g => g.name.StartsWith("ZombiePlain")).ToArray();

    [Fact]
    public void WeaponSwitchButtonEquipsTheNextWeaponInTurnAndRestsASecond()
    {
        foreach (string weapon in new[] { "AssaultRifle", "GrenadeLauncher", "ShotgunSheriff" })
            new GameObject("BulletSpawnPoint").transform.SetParent(Prefab("Prefabs/Weapons/" + weapon).transform, false);
        StartMission(typeof(PlayerShootingHandler));
        var shooter = player.GetComponent<PlayerShootingHandler>();
        var switcher = GameScenes.Add("WeaponSwitcher", "WeaponSwitcher").GetComponent<WeaponSwitcher>();
        MissionScene.Set(switcher, "shooter", shooter);
        switcher.weaponPoses = Enumerable.Range(0, 3).Select(i => new GameObject("Pose" + i).transform).ToArray();
        switcher.weaponFrames = Enumerable.Range(0, 3).Select(i => GameScenes.Add("Frame" + i, "UnityEngine.UI.Image, Stubs").GetComponent<Image>()).ToArray();
        switcher.guns = Enumerable.Range(0, 3).Select(i => GameScenes.Add("Gun" + i, "UnityEngine.UI.Image, Stubs").GetComponent<Image>()).ToArray();
        Button button = GameScenes.Wire(switcher, "btn", switcher.OnSwitchBtn);
        Frames(2);
        Assert.Equal(WeaponIds.ASSAULT_RIFLE, shooter.weaponId);

        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.GRENADE_LAUNCHER, shooter.weaponId);
        Assert.False(button.interactable);
        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.GRENADE_LAUNCHER, shooter.weaponId);
        RunUntil(() => button.interactable, 90, "the switch ready again");
        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.SHOTGUN_SHERIFF, shooter.weaponId);
        Frames(70);
        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.ASSAULT_RIFLE, shooter.weaponId);
        NoStageErrors();
    }

    [Fact]
    public void GhostLandsAtItsBeaconWithAPickedWeaponAndRunsToAFarPlayer()
    {
        new GameObject("BulletSpawnPoint").transform.SetParent(Prefab("Prefabs/Weapons/AssaultRifle").transform, false);
        StartMission(typeof(PlayerShootingHandler), typeof(PlayerHealthHandler));
        new GameObject("ObjectiveIndicators").transform.SetParent(player.transform, false);
        var ghosts = GameScenes.Add("GhostController", "GhostController").GetComponent<GhostController>();
        var beacon = GameScenes.Add("GhostBeacon", "GhostBeacon").GetComponent<GhostBeacon>();
        beacon.transform.position = new Vector3(30, 5, 0);
        beacon.setGhostInfo("Rex", 1);

        RunUntil(() => ghosts.getSpawnedGhosts("Rex").Count == 1, 300, "the ghost landed");
        GameObject ghost = ghosts.getSpawnedGhosts("Rex")[0];
        Assert.Equal("PlayerGhost_Rex", ghost.name);
        Assert.Equal(new Vector3(30, 0, 0), ghost.transform.position);
        Assert.IsType<GhostMovementHandler>(ghost.GetComponent<TapToMove>());
        Assert.Equal(WeaponIds.ASSAULT_RIFLE, ghost.GetComponent<PlayerShootingHandler>().weaponId);

        // 30 units off, beyond its keep-up distance, the ghost heads for the player.
        Frames(30);
        Vector3 velocity = ghost.GetComponent<Rigidbody>().velocity;
        Assert.True(velocity.x < -1f && Mathf.Abs(velocity.z) < 0.1f, "ghost velocity " + velocity);
        Assert.True(ghost.transform.position.x < 29f, "ghost position " + ghost.transform.position);
        NoStageErrors();
    }

    [Fact]
    public void AirstrikeBombHitsOnlyTheHostilesWithinItsRadius()
    {
        StartMission();
        // The level running, as its StartGame leaves it.
        level.gameRunning = true;
        // The cameras the level shakes: the main camera's brain and the live virtual camera with its shake.
        level.mainCamera.gameObject.AddComponent<Cinemachine.CinemachineBrain>();
        GameObject virtualCamera = GameScenes.Add("VirtualCamera", "Cinemachine.CinemachineVirtualCamera, Stubs", "VirtualCameraShake");
        MissionScene.Set(virtualCamera.GetComponent<VirtualCameraShake>(), "CinemachineVirtualCameraRef", virtualCamera.GetComponent<Cinemachine.CinemachineVirtualCamera>());
        HealthHandler near = Standing("ZombieNear", HealthType.TYPE_HOSTILE, new Vector3(3, 0, 0));
        HealthHandler far = Standing("ZombieFar", HealthType.TYPE_HOSTILE, new Vector3(0, 0, 8));
        HealthHandler ally = Standing("Ally", HealthType.TYPE_FRIENDLY, new Vector3(-2, 0, 0));
        // The airstrike as its prefab holds it: a bomb and its explosion under their group.
        var strikeObject = new GameObject("Airstrike");
        strikeObject.SetActive(false);
        var group = new GameObject("BombGroup");
        group.transform.SetParent(strikeObject.transform, false);
        var bomb = new GameObject("Bomb").AddComponent<MeshRenderer>();
        bomb.transform.SetParent(group.transform, false);
        var explosionObject = new GameObject("Explosion");
        explosionObject.SetActive(false);
        explosionObject.transform.SetParent(group.transform, false);
        var explosion = explosionObject.AddComponent<AirstrikeBombExplosion>();
        var strike = strikeObject.AddComponent<Airstrike>();
        SetField(strike, "airStrikeBombExplosions", new[] { explosion });
        SetField(strike, "bombs", new Renderer[] { bomb });
        strike.BombExplosionSoundClips = new[] { Resources.Load<AudioClip>("Sounds/Explosion1"), Resources.Load<AudioClip>("Sounds/Explosion2") };
        strike.activationEffect = PoolIds.POOLED_UNNASSIGNED;
        Frames(2);

        // The evacuation's strike (SurviveGivenTime): on the player, no plane, its radius and damage set; the plane's run sets the bomb off.
        strike.SuppressHealthPointsInHealthHandler();
        strike.SuppressAirplaneAnimation();
        strike.SetSingleExplosionRadius(5);
        strike.SetSingleExplosionDamage(40);
        strike.ActivateScaleIn();
        strikeObject.SetActive(true);
        explosionObject.SetActive(true);
        Assert.Equal(60f, near.getHealth());
        Assert.Equal(100f, far.getHealth());
        Assert.Equal(100f, ally.getHealth());
        Assert.False(bomb.enabled);
        NoStageErrors();
    }

    [Fact]
    public void DecoyDrawsTheChasersWithinItsReachAfterASecond()
    {
        StartMission();
        // Zombies chasing the player.
        Type[] chaser = { typeof(UnityEngine.AI.NavMeshAgent), typeof(AIController), typeof(ChaseAIAction) };
        HealthHandler near = Standing("ZombieNear", HealthType.TYPE_HOSTILE, new Vector3(10, 0, 0), chaser);
        HealthHandler far = Standing("ZombieFar", HealthType.TYPE_HOSTILE, new Vector3(0, 0, 20), chaser);
        foreach (HealthHandler zombie in new[] { near, far })
            zombie.GetComponent<ChaseAIAction>().SetTarget(player);
        var decoy = new GameObject("Decoy");
        decoy.SetActive(false);
        decoy.AddComponent<AISoundSource>();
        decoy.AddComponent<Decoy>();
        Frames(2);

        decoy.SetActive(true);
        Frames(30);
        Assert.Equal(player, near.GetComponent<ChaseAIAction>().GetTarget());
        Frames(40);
        Assert.Equal(decoy, near.GetComponent<ChaseAIAction>().GetTarget());
        Assert.Equal(player, far.GetComponent<ChaseAIAction>().GetTarget());
        NoStageErrors();
    }

    [Fact]
    public void SkillSlotOfTwoUsesCountsThemDownKeepsAGapAndGivesOneBackWhenTheFirstExpires()
    {
        Prefab("Prefabs/Skills/Stimpack", typeof(StimpackSkill));
        StartMission();
        SkillSlot slot = HudSlot(EquipmentIds.STIMPACK, 4);
        EquipmentSpecs stimpack = ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.STIMPACK);
        // A gear of two uses in flight at once, otherwise the stimpack's (15 s cooldown, lasting 5 s).
        slot.init(new EquipmentSpecs { id = stimpack.id, Skill = stimpack.Skill, Cooldown = stimpack.Cooldown, Duration = stimpack.Duration,
            NumberOfUses = 2, CanBePlacedAtPlayerPosition = true }, player);
        Text usesLeft = slot.instanceCountText;
        Frames(2);
        Assert.Equal("2", usesLeft.text);

        slot.activated();
        float firstUse = Time.time;
        Frames(2);
        Assert.Equal("1", usesLeft.text);
        Frames(60);
        slot.activated();
        Assert.Equal("1", usesLeft.text);
        Frames(2 * 60);
        slot.activated();
        Assert.Equal("0", usesLeft.text);
        Frames(5 * 60);
        slot.activated();
        Assert.Equal("0", usesLeft.text);

        // The first use is back 15 s after it was made; the second stays out until its own 15 s.
        RunUntil(() => usesLeft.text == "1", 8 * 60, "the first use back");
        Assert.InRange(Time.time - firstUse, 15f, 15.1f);
        slot.activated();
        Assert.Equal("0", usesLeft.text);
        NoStageErrors();
    }

    [Theory]
    [InlineData(3, 3, new[] { EquipmentIds.GRENADE, EquipmentIds.TURRET })]
    [InlineData(5, 7, new[] { EquipmentIds.GRENADE, EquipmentIds.TURRET, EquipmentIds.MINEFIELD })]
    [InlineData(0, 2, new EquipmentIds[0])]
    public void GhostPicksDistinctSkillsItsLevelAllows(int ghostLevel, int wanted, EquipmentIds[] allowed)
    {
        StartMission();
        var ghosts = GameScenes.Add("GhostController", "GhostController").GetComponent<GhostController>();
        ghosts.skills = new System.Collections.Generic.List<GhostController.GhostSkillConfig>
        {
            new GhostController.GhostSkillConfig { skillId = EquipmentIds.GRENADE, levelRequired = 1, weight = 1 },
            new GhostController.GhostSkillConfig { skillId = EquipmentIds.TURRET, levelRequired = 2, weight = 3 },
            new GhostController.GhostSkillConfig { skillId = EquipmentIds.MINEFIELD, levelRequired = 5, weight = 0.5f }
        };
        for (int i = 0; i < 20; i++)
            Assert.Equal(allowed.OrderBy(id => id), ghosts.pickRandomSkills(ghostLevel, wanted).OrderBy(id => id));
        Assert.Single(ghosts.pickRandomSkills(5, 1));
    }
}
