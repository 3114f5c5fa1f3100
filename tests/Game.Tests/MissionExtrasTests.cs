using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// Jobs 6 (skills and weapon switching) and 11 (ghost players) on the host's Game scene from the menu's play.
public class MissionExtrasTests : GameTest
{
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
        "LevelInfo", "MissionController", "LevelController", "AIController", "PlayerShootingHandler", "ShootingHandler", "AttackHandler" };

    static string Errors() => string.Join("\n----\n", EngineLoop.Exceptions.Select(e => e.ToString()).Distinct()
        .Where(e => StageScripts.Any(script => e.Contains(" at " + script + "."))));

    // The campaign's first mission from the menu with the gear the player equipped, until the objective's wave is out.
    static void PlayWithGear(params EquipmentIds[] gear)
    {
        MissionTests.StartMission(() =>
        {
            for (int slot = 0; slot < gear.Length; slot++) GameData.Instance.setActiveSkill(slot, gear[slot]);
        });
        MissionTests.AwaitTheWave();
    }

    static GameObject Player => LevelController.Instance.player;

    // A quick tap on a HUD control (pointer down, up), and two frames for what it sets off.
    static void Tap(Component control)
    {
        MissionTests.Touch(control.gameObject, Vector2.zero, Vector2.zero, 0);
        Frames(2);
    }

    // Job 6: the equipped gear fills the HUD's slots; the stimpack's tap speeds and covers the player for its 5 s and cools down
    // until 15 s (a tap meanwhile does nothing); the decoy's tap sets a lure by the player that draws the enemies within its reach
    // after a second.
    [Fact]
    public void TheEquippedStimpackAndDecoyWorkFromTheirSlots()
    {
        PlayWithGear(EquipmentIds.STIMPACK, EquipmentIds.DECOY);
        SkillSlot stimpack = MissionScene.SkillSlots[0], decoy = MissionScene.SkillSlots[1];
        // The third slot holds the health pack the menu's first-run tutorial equips.
        Assert.Equal(new[] { EquipmentIds.STIMPACK, EquipmentIds.DECOY, EquipmentIds.HEALTH_PACK }, MissionScene.SkillSlots.Select(s => s.id));
        Assert.All(MissionScene.SkillSlots, s => Assert.True(s.gameObject.activeSelf));
        var move = Player.GetComponent<TapToMove>();
        var health = Player.GetComponent<HealthHandler>();

        Tap(stimpack);
        Assert.Equal(1.3f, move.getMovementSpeedModifier(), 3);
        Assert.True(health.isGodModeActive());
        Assert.True(stimpack.isInCooldown());
        Frames(6 * 60);
        Assert.Equal(1f, move.getMovementSpeedModifier(), 3);
        Assert.False(health.isGodModeActive());
        Tap(stimpack);
        Assert.Equal(1f, move.getMovementSpeedModifier(), 3);
        RunUntil(() => !stimpack.isInCooldown(), 10 * 60, "the stimpack ready again");

        Tap(decoy);
        GameObject lure = UnityEngine.Object.FindObjectOfType<Decoy>().gameObject;
        Assert.True(Vector3.Distance(lure.transform.position, Player.transform.position) < 8f);
        Frames(70);
        HealthHandler[] near = MissionTests.Enemies().Where(e => Vector3.Distance(e.transform.position, lure.transform.position) < 15f).ToArray();
        Assert.NotEmpty(near);
        // Each chases the lure, or bites at it once there.
        Assert.All(near, e => Assert.Contains(lure, new[] { e.GetComponent<ChaseAIAction>().GetTarget(), e.GetComponent<AIAttackHandler>().GetTarget() }));
        Assert.True(decoy.isInCooldown());
        NoStageErrors();
    }

    // Job 6: the HUD's switch button equips the next gun in turn (rifle, grenade launcher, shotgun, which the fire button fires) and rests
    // a second in between.
    [Fact]
    public void TheSwitchButtonEquipsTheNextGunInTurnAndRestsASecond()
    {
        MissionTests.StartMission();
        var shooter = Player.GetComponent<PlayerShootingHandler>();
        Button button = UnityEngine.Object.FindObjectOfType<WeaponSwitcher>().btn;
        Assert.Equal(WeaponIds.ASSAULT_RIFLE, shooter.weaponId);

        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.GRENADE_LAUNCHER, shooter.weaponId);
        Assert.False(button.interactable);
        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.GRENADE_LAUNCHER, shooter.weaponId);
        RunUntil(() => button.interactable, 90, "the switch ready again");
        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.SHOTGUN_SHERIFF, shooter.weaponId);
        // Landed, the player fires the shotgun (with its own sound).
        RunUntil(() => TargetAimJoystickHandler.Instance.GetInteractable(), what: "the landing over");
        MissionTests.Fire(40);
        Assert.Equal(1, shooter.AmmoHandler.GetConsequentShotNumber());
        Frames(70);
        GameScenes.Tap(button);
        Assert.Equal(WeaponIds.ASSAULT_RIFLE, shooter.weaponId);
        NoStageErrors();
    }

    // Slot rules (SkillSlot.activated, as its button calls it): a slot of two uses counts them down, keeps a gap between uses and gives the first one back when its cooldown ends.
    [Fact]
    public void ASlotOfTwoUsesCountsThemDownKeepsAGapAndGivesOneBackWhenTheFirstExpires()
    {
        PlayWithGear(EquipmentIds.STIMPACK);
        SkillSlot slot = MissionScene.SkillSlots[0];
        EquipmentSpecs stimpack = ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(EquipmentIds.STIMPACK);
        // A gear of two uses in flight at once, otherwise the stimpack's (15 s cooldown, lasting 5 s).
        slot.init(new EquipmentSpecs { id = stimpack.id, Skill = stimpack.Skill, Cooldown = stimpack.Cooldown, Duration = stimpack.Duration,
            NumberOfUses = 2, CanBePlacedAtPlayerPosition = true }, Player);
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
        Assert.InRange(Time.time - firstUse, 15f, 15.2f);
        slot.activated();
        Assert.Equal("0", usesLeft.text);
        NoStageErrors();
    }

    // Job 6: the airstrike's slot pressed and dragged aims it; released, the strike lands where the drag points (its share of the
    // 10-unit range, turned by the joystick angle) and, a second after the drop, its bomb hits only the hostiles within its radius.
    [Fact]
    public void TheAirstrikeDraggedFromItsSlotLandsThereAndHitsOnlyTheHostilesWithinItsRadius()
    {
        PlayWithGear(EquipmentIds.ORBITAL_STRIKE);
        var slot = MissionScene.SkillSlots[0].GetComponent<SkillSlotAimedButton>();
        HealthHandler[] enemies = MissionTests.Enemies();
        // A spot three units out from the two enemies farthest apart, beyond the one farther from the player (the other is then out of reach).
        var (far, other) = enemies.SelectMany(a => enemies.Select(b => (a, b)))
            .OrderByDescending(pair => Vector3.Distance(pair.a.transform.position, pair.b.transform.position))
            .First(pair => Vector3.Distance(pair.a.transform.position, Player.transform.position) >= Vector3.Distance(pair.b.transform.position, Player.transform.position));
        Vector3 spot = far.transform.position + (far.transform.position - other.transform.position).normalized * 3f;
        Vector3 share = (spot - Player.transform.position) / 10f;
        Vector2 drag = Quaternion.Euler(0f, 0f, -GameData.Instance.GetCurrentMission().JoystickMoveAngle) * new Vector2(share.x, share.z) * slot.MaxJoyDistance;
        MissionTests.Touch(slot.gameObject, new Vector2(1700f, 400f), new Vector2(1700f, 400f) + drag, 10);

        RunUntil(() => UnityEngine.Object.FindObjectOfType<Airstrike>() != null, 60, "the strike");
        GameObject strike = UnityEngine.Object.FindObjectOfType<Airstrike>().gameObject;
        Assert.InRange(Vector3.Distance(new Vector3(spot.x, 0f, spot.z), new Vector3(strike.transform.position.x, 0f, strike.transform.position.z)), 0f, 0.25f);
        GameObject explosion = strike.GetComponentInChildren<AirstrikeBombExplosion>(true).gameObject;
        Assert.False(explosion.activeSelf);
        // The player's health as the bomb goes off (a zombie may bite the player meanwhile).
        HealthHandler playerHealth = Player.GetComponent<HealthHandler>();
        float healthBefore = 0f;
        RunUntil(() => { if (!explosion.activeSelf) healthBefore = playerHealth.getHealth(); return explosion.activeSelf; }, 70, "the bomb's explosion");
        // Within its radius on the ground, to the body's edge.
        bool[] inReach = enemies.Select(e => new Vector2(e.transform.position.x - explosion.transform.position.x, e.transform.position.z - explosion.transform.position.z).magnitude
            < 5f + e.GetComponent<Collider>().bounds.extents.x).ToArray();
        Assert.Contains(true, inReach);
        Assert.Contains(false, inReach);
        Assert.Equal(inReach.Select(hit => hit ? 60f : 100f), enemies.Select(e => e.getHealth()));
        Assert.Equal(healthBefore, playerHealth.getHealth());
        NoStageErrors();
    }

    // Job 11: walking into the level's ghost beacon zone drops the beacon; a ghost player lands where it falls, holding a weapon its
    // level allows; once the player is far beyond its keep-up distance, the ghost runs after the player.
    [Fact]
    public void AGhostLandsAtTheBeaconAndRunsAfterAFarPlayer()
    {
        MissionTests.StartMission();
        RunUntil(() => TargetAimJoystickHandler.Instance.GetInteractable(), what: "the landing over");
        var ghosts = UnityEngine.Object.FindObjectOfType<GhostController>();
        MissionTests.Walk(Vector3.right, 300);
        RunUntil(() => ghosts.getSpawnedGhosts(null).Count == 1, 300, "the ghost landed");
        GameObject ghost = ghosts.getSpawnedGhosts(null)[0];
        Assert.Equal(new Vector3(123f, 0f, 100f), ghost.transform.position);
        Assert.IsType<GhostMovementHandler>(ghost.GetComponent<TapToMove>());
        Assert.Equal(WeaponIds.ASSAULT_RIFLE, ghost.GetComponent<PlayerShootingHandler>().weaponId);

        MissionTests.Walk(-Vector3.right, 240);
        Frames(30);
        Vector3 velocity = ghost.GetComponent<Rigidbody>().velocity;
        Assert.True(velocity.x < -1f, "ghost velocity " + velocity);
        Assert.True(ghost.transform.position.x < 122f, "ghost position " + ghost.transform.position);
        NoStageErrors();
    }

    // Ghost skills: a ghost picks distinct skills among those its level allows (the scene's ghost skills), as many as wanted and allowed.
    [Theory]
    [InlineData(3, 3, new[] { EquipmentIds.GRENADE, EquipmentIds.TURRET })]
    [InlineData(0, 2, new EquipmentIds[0])]
    public void AGhostPicksDistinctSkillsItsLevelAllows(int ghostLevel, int wanted, EquipmentIds[] allowed)
    {
        MissionTests.StartMission();
        var ghosts = UnityEngine.Object.FindObjectOfType<GhostController>();
        for (int i = 0; i < 20; i++)
            Assert.Equal(allowed.OrderBy(id => id), ghosts.pickRandomSkills(ghostLevel, wanted).OrderBy(id => id));
        Assert.Single(ghosts.pickRandomSkills(5, 1));
    }
}
