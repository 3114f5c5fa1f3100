/*
 * Registers developer console commands with VGConsole and implements each one as a private method
 * that edits saved progress through GameData, flips cheat flags, or changes cameras, rendering,
 * ads, notifications and test purchases. One instance survives scene loads: Awake registers every
 * command once, and any later copy destroys itself. Text commands receive the rest of the typed
 * line as one string. Most of them parse it with getIntFromArgs, getFloatFromArgs or
 * getBoolFromArgs, which fall back to 0 or a toggle instead of throwing. Many commands look up
 * scene objects by name and act only if they are found, and most progress edits end with
 * savePlayerData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;
using System.Text;
using Cinemachine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using Sirenix.Utilities;

public class ConsoleManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for the singleton. It is set by the first Awake and cleared in OnDestroy.
	/// </summary>
	static ConsoleManager _instance;
	public static ConsoleManager Instance => _instance;

	/// <summary>
	/// Cheat flags that the commands below toggle or set. Each flag keeps its value across scenes
	/// because this object is never unloaded.
	/// </summary>
	public bool godMode = false;
	public bool godModeRobo = true;
	public bool cooldownCheat = false;
	public bool reloadCheat = false;
	public bool showPlayerDamage = false;
	/// <summary>
	/// Keeps -1 until setDamage stores a parsed value.
	/// </summary>
	public int playerWeaponDamage = -1;
	public PurchaseEventArgs FakeArgs;

	private void registerConsoleCommands()
	{
		// Each command goes by its method's name, less "Cmd"; the rest of the typed line is its argument.
		foreach (Action<string> command in new Action<string>[] { addTickets, changeStage, spendTickets, getSwrve, addKeysCmd, addCoinsCmd, addTrophiesCmd,
			addGemsCmd, addXpCmd, setLevelCmd, setEventTrophies, showPopupOffer, godModeCmd, roboGodModeCmd, cooldownCmd, showPlayerDamageCmd, reloadCmd,
			unlockLevelsCmd, addTokensCmd, addRandTokensCmd, setDamageCmd, resetProfileCmd, logSpawnersCmd, camDistCmd, camClipCmd, camFovCmd, cmdLvlObjOffset,
			loadLevelCmd, loadScene, sendExampleMultiPushCmd, sendExamplePushCmd, killPlayerCmd, turnOffCameraCmd, turnOnCameraCmd, setLowQualityCmd,
			setHighQualityCmd, setUnlitMaterialCmd, turnOffAnimationsCmd, turnOnAnimationsCmd, unlockActiveSkillsCmd, sendSwrveEvents, crashlyticsCrashCmd,
			deeplinkCmd, addStarsCmd, setStarsOnMissionCmd, cutscenesCmd, causeApplicationCrash, disableObjectsByName, enableObjectsByName, unlockAchievementCmd,
			adsDebug, showRewardVideo, showInterstitialVideo, setRealAds, setTimeScale, setTimeScaleInf, setFPS, swrvePopupsCmd, dirCmd, setLeagueCmd,
			registerAchievementOffer, registerAchievementOfferIndex, addRedisConsoleCommand, removeRedisConsoleCommand, setPlayerProgressionRank, setMeshMerging,
			setShadows, setSelectedCharacter, addInvs, setPortionMerge, setFakeReferrer })
			VGConsole.RegisterCommand(command.Method.Name.Replace("Cmd", ""), command);
		// Commands that take no argument are wrapped in a lambda that ignores the typed text.
		// Replace is case-sensitive, so addKeysCmd registers as "addKeys", but cmdLvlObjOffset
		// keeps its full name.
		foreach (Action command in new Action[] { ChangeTime, UnlockMost, DebugExplorerShow, PushEnable, CheckTexturesMemory, getSVNRevisionCmd, setLowResolution,
			FakeBuyCmd, FakeRestorCmd, RepeatAutoRestoreCmd, ShowWelcOfferCmd, openBaseBuilding, delayedNativePopup1, delayedNativePopup2, nativePopup1,
			nativePopup2, getAchievementOffersData, toggleRedisCommandsVisibility, getAllRedisConsoleCommands, logGDPRConsent, enableRuntimeInspector,
			getSelectedCharacter, checkTexts, rewardedVideoStats, logQualityLevels, calculateQualityLevel, sumAllObtainedStars })
			VGConsole.RegisterCommand(command.Method.Name.Replace("Cmd", ""), args => command());
	}

	private void addTickets(string obj)
	{
		// int.Parse throws on empty or non-numeric input. This differs from getIntFromArgs, which
		// returns 0.
		GameData.Instance.addSpecialEventTickets(int.Parse(obj), "Command");
	}

	private void changeStage(string obj)
	{
		GameData.Instance.SetSpecialEventCurrentStage(int.Parse(obj));
	}

	private void spendTickets(string obj)
	{
		GameData.Instance.spendSpecialEventTickets(int.Parse(obj));
	}

	private void getSwrve(string obj)
	{
		// Expects exactly two space-separated words. With fewer words, indexing arg[1] throws.
		var arg = obj.Split(' ');
		Debug.Log(obj + ": " + SWRVE.GetResourceAttribute<string>(arg[0], arg[1]));
	}

	private void ChangeTime()
	{
		// Each call flips GameData between local time and its other time source.
		GameData.Instance.getLocalTime = !GameData.Instance.getLocalTime;
	}

	private void UnlockMost()
	{
		// Calls the other commands in sequence: huge coin and gem grants, ten more completed
		// levels, then 14 stars spread from mission 0 upward.
		addCoinsCmd("999999999");
		addGemsCmd("999999999");
		unlockLevelsCmd("10");
		addStarsCmd("14");
		foreach (var skill in GameData.Instance.getSkills().SkillsDictionary)
		{
			// Every skill gets 787 tokens. Any skill still locked afterwards is recorded both as
			// bought and as bought before unlock.
			GameData.Instance.addTokens(skill.Key, 787);
			if (GameData.Instance.getSkills().SkillsDictionary[skill.Key].IsLocked())
			{
				GameData.Instance.AddBoughtSkillId(skill.Key);
				GameData.Instance.AddBoughtBeforeUnlockSkillId(skill.Key);
			}
		}
	}

	private void DebugExplorerShow()
	{
		VGConsole vg_debug_explorer = VGConsole.WakeUp();
		if (vg_debug_explorer != null)
		{
			vg_debug_explorer.ShowConsole();
		}
	}

	private void PushEnable()
	{
	}

	private void CheckTexturesMemory()
	{
	}

	void Awake()
	{
		// The first instance claims the singleton, is kept alive across scene loads, and registers
		// the commands. Registration runs only here, so commands are not registered twice.
		if (!_instance)
		{
			_instance = this;
			GameObject.DontDestroyOnLoad(_instance.gameObject);

			registerConsoleCommands();
		}
		else
		{
			// A later copy, for example one from reloading the opening scene, removes itself. Its
			// OnDestroy does not clear _instance, because the gameObjects differ.
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		// Only the owning instance clears the static field, so destroying a duplicate leaves the
		// live singleton in place.
		if (_instance.gameObject == this.gameObject)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// With an empty argument the flag is toggled. Otherwise any positive integer sets it true, and
	/// 0, negatives and non-numeric text set it false. For example, "2" gives true and "abc" gives
	/// false.
	/// </summary>
	public static void getBoolFromArgs(string args, ref bool boolRef)
	{
		if (args.Length > 0)
		{
			int result = 0;
			int.TryParse(args, out result);
			boolRef = result > 0;
			return;
		}
		else
		{
			boolRef = !boolRef;
		}
	}

	/// <summary>
	/// Returns 0 when the text is empty or does not parse, because TryParse writes 0 on failure.
	/// </summary>
	public static int getIntFromArgs(string args)
	{
		int result = 0;
		int.TryParse(args, out result);
		return result;
	}

	public static float getFloatFromArgs(string args)
	{
		float result = 0;
		float.TryParse(args, out result);
		return result;
	}

	void addKeysCmd(string args)
	{
		// Takes the form "<letter> <count>". For example, "b 5" adds 5 KEYS_B. A letter other than
		// A, B or C, or a count that does not parse, does nothing.
		var split = args.Split(' ');
		if (split.Length == 2)
		{
			int keysCount = 0;
			if (int.TryParse(split[1], out keysCount))
			{
				if (split[0].ToUpper() == "A")
				{
					GameData.Instance.addKeys(GameCurrency.KEYS_A, keysCount, "Debug");
				}
				else if (split[0].ToUpper() == "B")
				{
					GameData.Instance.addKeys(GameCurrency.KEYS_B, keysCount, "Debug");
				}
				else if (split[0].ToUpper() == "C")
				{
					GameData.Instance.addKeys(GameCurrency.KEYS_C, keysCount, "Debug");
				}
			}
		}
	}

	void addCoinsCmd(string args)
	{
		GameData.Instance.addCoins(getIntFromArgs(args), "Debug");
	}

	void addTrophiesCmd(string args)
	{
		GameData.Instance.addEventTrophies(getIntFromArgs(args));
	}

	void addGemsCmd(string args)
	{
		GameData.Instance.addGems(getIntFromArgs(args), "Debug");
	}

	void addXpCmd(string args)
	{
		GameData.Instance.addXp(getIntFromArgs(args));
	}

	void setLevelCmd(string args)
	{
		int level = getIntFromArgs(args);

		// Saving straight after the change keeps the debug level if the app closes.
		GameData.Instance.setPlayerLevelDebug(level);
		GameData.Instance.savePlayerData();
	}

	void setEventTrophies(string args)
	{
		// Adds the difference so the total ends at the requested value. With 40 trophies, "100"
		// adds 60 and "10" adds -30.
		GameData.Instance.addEventTrophies(getIntFromArgs(args) - GameData.Instance.GetEventTrophies());
		GameData.Instance.savePlayerData();
	}


	void showPopupOffer(string args)
	{
		var offerIndex = getIntFromArgs(args);
		// The argument indexes ShopOffersList directly. An out-of-range index throws before the
		// popup is touched.
		var offerConfig = ShopOffersManager.Instance.ShopOffersList[offerIndex];
		var canvas = FindObjectOfType<Canvas>();
		var offer = MenuStateManager.Instance.ShopOfferPopup;
		// The popup is hidden while its scale is reset and the new offer is set. It is then
		// activated again, so its enable logic runs with the new offer already in place.
		offer.MainObject.SetActive(false);
		offer.transform.localScale = new Vector3(1, 1, 1);
		offer.SetDisplayedOffer(offerConfig);
		offer.MainObject.SetActive(true);
	}

	void godModeCmd(string args)
	{
		getBoolFromArgs(args, ref godMode);

		// Only an active object named "Player" is found. With none, only the flag changes, and it
		// can be applied to a later player.
		GameObject player = GameObject.Find("Player");
		if (player)
		{
			HealthHandler playerHealth = player.GetComponent<HealthHandler>();
			playerHealth.SetGodMode(godMode, "GodModeConsoleCommand");
		}
	}

	void roboGodModeCmd(string args)
	{
		getBoolFromArgs(args, ref godModeRobo);

		// Unity names instantiated copies with a "(Clone)" suffix, so only a spawned robot matches
		// this lookup.
		GameObject robot = GameObject.Find("RobotFriend(Clone)");
		if (robot)
		{
			HealthHandler robotHealth = robot.GetComponent<HealthHandler>();
			robotHealth.SetGodMode(godModeRobo, "RobotGodModeConsoleCommand");
		}
	}

	void cooldownCmd(string args)
	{
		getBoolFromArgs(args, ref cooldownCheat);
		GameObject lvlController = GameObject.Find("LevelController");
		if (lvlController)
		{
			lvlController.GetComponent<LevelController>().populatePlayerSkills();
		}
	}

	void showPlayerDamageCmd(string arg)
	{
		// Unlike getBoolFromArgs, any nonzero number enables this flag, so "-1" turns damage
		// display on. An empty argument toggles it.
		bool active = !showPlayerDamage;
		if (arg.Length > 0)
		{
			int result = 0;
			int.TryParse(arg, out result);
			active = (result == 0) ? false : true;
		}

		showPlayerDamage = active;
		if (LevelController.Instance)
		{
			GameObject player = LevelController.Instance.player;
			if (player)
			{
				HealthHandler playerHealth = player.GetComponent<HealthHandler>();
				playerHealth.displayDamage = showPlayerDamage;
			}
		}
	}

	void reloadCmd(string args)
	{
		getBoolFromArgs(args, ref reloadCheat);
	}

	void getSVNRevisionCmd()
	{
	}

	void unlockLevelsCmd(string args)
	{
		int levels = getIntFromArgs(args);
		if (levels > 0)
		{
			// Marks levels past the highest completed one. With a highest of 4 and an argument of
			// 10, completed levels become 15. The menu is then reloaded so the change shows.
			GameData.Instance.setCompletedLevels(GameData.Instance.getHighestCompletedLevel() + levels + 1);
			GameData.Instance.Player.RestoreTrial();
			TransitionManager.Instance.transitionTo("MainMenu");
		}
	}

	void addTokensCmd(string args)
	{
		int tokens = getIntFromArgs(args);

		if (tokens <= 0)
		{
			return;
		}

		foreach (var it in GameData.Instance.getSkills().SkillsDictionary)
		{
			if (!it.Value.IsLocked())
			{
				int requiredToMax = it.Value.GetAmountOfTokensNeededToMax();
				// Each unlocked skill gets the smaller of the argument and what it still needs to
				// max. With an argument of 50 and 20 needed, the skill gets 20. Locked skills get
				// nothing.
				var tokensToUse = Mathf.Min(tokens, requiredToMax);
				GameData.Instance.addTokens(it.Key, tokensToUse);
			}
		}
		GameData.Instance.SendSkillStatusEvent();
		GameData.Instance.savePlayerData();
	}

	void addRandTokensCmd(string args)
	{
		foreach (var it in GameData.Instance.getSkills().SkillsDictionary)
		{
			if (!it.Value.IsLocked())
			{
				var skill = it.Value;
				var upgradeConfig = skill.UpgradePrices;
				var rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(upgradeConfig);
				var requiredToMax = rarity.getRequiredTokensAtLevel(skill.Levels - 2);
				var currentTokensCount = GameData.Instance.getTokenCount(skill.Id);
				// Random.Range with integers excludes the upper bound, so each unlocked skill
				// draws 0 to 4 tokens. The draw is capped by the tokens required at level Levels-2
				// minus the current count.
				var tokensToUse = Mathf.Min(UnityEngine.Random.Range(0, 5), requiredToMax - currentTokensCount);
				GameData.Instance.addTokens(skill.Id, tokensToUse);
			}
		}
		GameData.Instance.SendSkillStatusEvent();
		GameData.Instance.savePlayerData();
	}

	void setDamageCmd(string args)
	{
		GameObject playerObject = GameObject.Find("Player");
		if (playerObject == null)
			return;

		PlayerShootingHandler shootingHandler = playerObject.GetComponent<PlayerShootingHandler>();

		// With an argument, the damage value is stored and the active weapon is re-equipped on the
		// player's shooting handler. With no argument, the field stays as it is and getSpecs is
		// called instead.
		if (args.Length > 0)
		{
			playerWeaponDamage = getIntFromArgs(args);
			var weaponSkill = GameData.Instance.getActiveWeapon();
			shootingHandler.equipWeapon(weaponSkill);
		}
		else
		{
			shootingHandler.getSpecs();
		}
	}

	void resetProfileCmd(string args)
	{
		GameData.Instance.resetPlayerProgress();
		GameData.Instance.startFirstLevel();
	}

	void logSpawnersCmd(string args)
	{
	}

	void camDistCmd(string args)
	{
		float dist = 1f;
		// TryParse writes 0 when it fails, so an empty argument yields a distance of 0.
		float.TryParse(args, out dist);

		GameObject Cam = GameObject.Find("CameraFollowPlayer");
		// The follow offset is the fixed direction (-10, 12, -10) scaled by the argument. For
		// example, 1.5 gives (-15, 18, -15).
		Cam.GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new UnityEngine.Vector3(-10, 12, -10) * dist;
	}

	void camClipCmd(string args)
	{
		float camNear = 0.1f;
		float camFar = 55f;

		var split = args.Split(' ');
		// Needs exactly two numbers, near then far, such as "0.3 100". Any other count leaves the
		// lens unchanged.
		if (split.Length == 2)
		{
			float.TryParse(split[0], out camNear);
			float.TryParse(split[1], out camFar);

			GameObject Cam = GameObject.Find("CameraFollowPlayer");
			CinemachineVirtualCamera virtualCamera = Cam.GetComponent<CinemachineVirtualCamera>();
			virtualCamera.m_Lens.NearClipPlane = camNear;
			virtualCamera.m_Lens.FarClipPlane = camFar;
		}
	}

	void camFovCmd(string args)
	{
		float fov = 35f;
		float.TryParse(args, out fov);

		GameObject Cam = GameObject.Find("CameraFollowPlayer");
		Cam.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = fov;
	}

	void cmdLvlObjOffset(string args)
	{
		float offset = 0;
		float.TryParse(args, out offset);

		// Only direct children of the "Objects" node under LevelController are checked. Each flat
		// ground piece keeps its x and z and has its local y set to the offset.
		GameObject objs = Utils.findGameObjectRecursively(LevelController.Instance.transform, "Objects");

		for (int i = 0; i < objs.transform.childCount; ++i)
		{
			Transform child = objs.transform.GetChild(i);
			if (child.name.Contains("Obj_Generic_Ground_Flat_01"))
			{
				child.localPosition = new Vector3(child.localPosition.x, offset, child.localPosition.z);
			}
		}
	}

	void loadLevelCmd(string args)
	{
		// Proceeds only when a TextAsset with that path exists under Resources. Otherwise the
		// command silently does nothing.
		if (Resources.Load<TextAsset>(args))
		{
			CampaignMissionConfig missionSession = new CampaignMissionConfig { levelFilename = args };
			// Math.Max turns a highest completed level of -1 into 0 for the session's level
			// number.
			GameData.Instance.setCampaignSession(missionSession, Math.Max(GameData.Instance.getHighestCompletedLevel(), 0));
			TransitionManager.Instance.transitionTo("Game");
		}
	}

	void loadScene(string args)
	{
		SceneManager.LoadScene(args);
	}

	void sendExampleMultiPushCmd(string args)
	{
		// Schedules three notifications numbered 0 to 2, all due 15 seconds from now.
		for (int i = 0; i <= 2; ++i)
		{
			PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_BASE_ATTACK, TimeSpan.FromSeconds(15), "Space Pioneer", "This is a test notification (" + i + ")");
		}
	}

	void sendExamplePushCmd(string args)
	{
		int seconds = 15;
		string message = "This is a test notification";

		if (args.Length > 0)
		{
			// A positive argument replaces the 15-second default and is appended to the message.
			// For example, "30" schedules " - after 30 sec." in 30 seconds. Zero or text keeps the
			// default.
			int result = getIntFromArgs(args);
			if (result > 0)
			{
				seconds = result;
				message = message + " - after " + seconds + " sec.";
			}
		}

		PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_TEST, TimeSpan.FromSeconds(seconds), "Space Pioneer", message);
	}

	void killPlayerCmd(string args)
	{
		GameObject player = GameObject.Find("Player");
		if (player == null)
			return;
		PlayerHealthHandler health = player.GetComponent<PlayerHealthHandler>();
		// Deals the handler's own fatalDamage value, so the hit goes through the normal death
		// path.
		health.getHit(Vector3.forward, health.fatalDamage, DamageType.TYPE_DEFAULT, null);
	}

	void turnOffCameraCmd(string args)
	{
		try
		{
			// Arguments 1 to 4 pick a camera by object name. Anything else uses CameraMain.main.
			// The camera is kept in cameraToTurnedOn because GameObject.Find cannot locate it once
			// it is inactive.
			switch (args)
			{
				case "1":
					cameraToTurnedOn = GameObject.Find("Main Camera").GetComponent<Camera>();
					break;
				case "2":
					cameraToTurnedOn = GameObject.Find("UICamera").GetComponent<Camera>();
					break;
				case "3":
					cameraToTurnedOn = GameObject.Find("IngameUICamera").GetComponent<Camera>();
					break;
				case "4":
					cameraToTurnedOn = GameObject.Find("ShadowPass").GetComponent<Camera>();
					break;
				default:
					cameraToTurnedOn = CameraMain.main;
					break;
			}
			cameraToTurnedOn.gameObject.SetActive(false);

		}
		catch (System.Exception e)
		{
			// A camera that is not found makes GetComponent or SetActive throw. The exception is
			// caught here and logged instead of escaping the console.
			Debug.LogError("Console Command ERROR - no camera on scene: " + e);
		}
	}

	void turnOnCameraCmd(string args)
	{
		try
		{

			switch (args)
			{
				// For arguments 1 to 4, a camera stored by turnOffCamera takes precedence over the
				// number, so "1" re-enables whichever camera was last turned off.
				case "1":
					if (cameraToTurnedOn == null)
						cameraToTurnedOn = GameObject.Find("Main Camera").GetComponent<Camera>();
					break;
				case "2":
					if (cameraToTurnedOn == null)
						cameraToTurnedOn = GameObject.Find("UICamera").GetComponent<Camera>();
					break;
				case "3":
					if (cameraToTurnedOn == null)
						cameraToTurnedOn = GameObject.Find("IngameUICamera").GetComponent<Camera>();
					break;
				case "4":
					if (cameraToTurnedOn == null)
						cameraToTurnedOn = GameObject.Find("ShadowPass").GetComponent<Camera>();
					break;
				default:
					cameraToTurnedOn = CameraMain.main;
					break;
			}
			cameraToTurnedOn.gameObject.SetActive(true);

		}
		catch (System.Exception e)
		{
			Debug.LogError("Console Command ERROR - no camera on scene: " + e);
		}
	}

	void setLowQualityCmd(string args)
	{
		QualityManager.SetQualitySettings(QualityManager.LOW_QUALITY);
	}

	void setHighQualityCmd(string args)
	{
		QualityManager.SetQualitySettings(QualityManager.HIGH_QUALITY);
	}

	/// <summary>
	/// Cached between commands so the matching turn-on command can reach objects that are now
	/// inactive or disabled.
	/// </summary>
	Camera cameraToTurnedOn;
	MeshRenderer[] objectsOnTheScreen;
	SkinnedMeshRenderer[] skinnedObjectsOnTheScreen;
	Animation[] animationsOfAllObjects;

	void setUnlitMaterialCmd(string args)
	{
		Shader unlit = Shader.Find("Unlit/Texture");

		// Only objects active at the time of the call are collected. Every mesh and skinned mesh
		// renderer found switches to the built-in unlit texture shader.
		objectsOnTheScreen = FindObjectsOfType<MeshRenderer>();
		skinnedObjectsOnTheScreen = FindObjectsOfType<SkinnedMeshRenderer>();

		foreach (MeshRenderer female in objectsOnTheScreen)
		{
			female.material.shader = unlit;
		}
		foreach (SkinnedMeshRenderer female in skinnedObjectsOnTheScreen)
		{
			female.material.shader = unlit;
		}
	}

	void turnOffAnimationsCmd(string args)
	{
		// The array is kept so turnOnAnimations re-enables exactly these components.
		animationsOfAllObjects = FindObjectsOfType<Animation>();

		foreach (Animation anim in animationsOfAllObjects)
		{
			anim.enabled = false;
		}
	}

	void turnOnAnimationsCmd(string args)
	{
		// If turnOnAnimations runs before any turn-off, it gathers the Animation components
		// present now.
		if (animationsOfAllObjects == null)
		{
			animationsOfAllObjects = FindObjectsOfType<Animation>();
		}

		foreach (Animation anim in animationsOfAllObjects)
		{
			if (anim.gameObject != null)
			{
				anim.enabled = true;
			}
		}
	}

	void unlockActiveSkillsCmd(string args)
	{
		GameData.Instance.unlockAllActiveSkills();
	}

	void sendSwrveEvents(string args)
	{
	}

	void crashlyticsCrashCmd(string args)
	{
	}

	void deeplinkCmd(string args)
	{
		Deeplink.Instance.execute(args);
	}

	void addStarsCmd(string args)
	{
		int stars = getIntFromArgs(args);
		int level = 0;

		// Fills the missing stars in mission order, up to three slots per mission, until the count
		// is used up. Starting from no stars, 14 fills missions 0 to 3 and two stars of mission 4.
		// Stars already obtained are skipped and do not count.
		while (stars > 0)
		{
			for (int star = 0; star < 3 && stars > 0; ++star)
			{
				if (!GameData.Instance.isMissionStarObtained(level, star))
				{
					GameData.Instance.setMissionStar(level, star);
					--stars;
				}
			}
			++level;
		}
		GameData.Instance.savePlayerData();
	}

	void setStarsOnMissionCmd(string args)
	{
		string[] parsedArgs = args.Split(' ');

		// Takes the form "<stars> <mission>", with the mission number 1-based. For example, "2 5"
		// sets star slots 0 and 1 of mission index 4. The star count is capped at 3.
		int stars = Mathf.Min(getIntFromArgs(parsedArgs[0]), 3);
		int selectedLevel = getIntFromArgs(parsedArgs[1]) - 1;
		int level = 0;

		while (stars > 0)
		{
			if (selectedLevel == level)
			{
				// Each slot consumes one from the count whether or not it was already obtained.
				for (int star = 0; star < 3 && stars > 0; --stars, ++star)
				{
					if (!GameData.Instance.isMissionStarObtained(level, star))
					{
						GameData.Instance.setMissionStar(level, star);
					}
				}
			}
			++level;
		}
		GameData.Instance.savePlayerData();
	}

	void cutscenesCmd(string args)
	{
		if (args.Length == 0)
		{
			// An empty argument flips the current cutscene setting. A positive number enables
			// cutscenes, and zero or text disables them.
			GameData.Instance.enableCutscenes(!GameData.Instance.shouldShowCutscene());
		}
		else
		{
			GameData.Instance.enableCutscenes(getIntFromArgs(args) > 0 ? true : false);
		}
	}

	void causeApplicationCrash(string args)
	{
		// Calls itself with a longer argument each time and never returns, so the call stack grows
		// until the runtime fails.
		if (String.IsNullOrEmpty(args))
		{
			causeApplicationCrash("x");
		}
		else
		{
			causeApplicationCrash(args + "x");
		}
	}

	void setLowResolution()
	{
		QualityManager.SetLowResolution(true);
	}

	void disableObjectsByName(string targetName)
	{
		// GameObject.Find returns only active objects, so enableObjectsByName cannot find an
		// object that this command has disabled.
		var gameObject = GameObject.Find(targetName);
		if (gameObject)
		{
			gameObject.SetActive(false);
		}
	}

	void enableObjectsByName(string targetName)
	{
		var gameObject = GameObject.Find(targetName);
		if (gameObject)
		{
			gameObject.SetActive(true);
		}
	}

	void unlockAchievementCmd(string args)
	{
		// Maps five short names to achievement ids. Any other argument only logs a warning.
		switch (args)
		{
			case "rookie":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_ROOKIE");
				break;
			case "learner":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_LEARNER");
				break;
			case "soldier":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_SOLDIER");
				break;
			case "veteran":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_VETERAN");
				break;
			case "champion":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_CHAMPION");
				break;
			default:
				Debug.LogWarning("There is no this type of achievement");
				break;
		}
	}

	void adsDebug(string args)
	{
		// Only creates an empty object named "AdsDebug". Nothing is attached to it here.
		new GameObject("AdsDebug");
	}

	void showRewardVideo(string args)
	{
		// Both video commands make the same call at the pause placement, passing empty callbacks.
		AdsManager.inst.PlayAds(AdsPos.Pause, () => { }, null, () => { });
	}

	void showInterstitialVideo(string args)
	{
		AdsManager.inst.PlayAds(AdsPos.Pause, () => { }, null, () => { });
	}

	void setRealAds(string args)
	{
	}

	void FakeBuyCmd()
	{
		string productId = "com.zalvito.modernpioneer.wel_off_3";
		var product = ShopManager.Instance.GetProduct(productId);
		ShopManager.Instance.InitiatePurchaseOnShopManager(product);
	}

	void FakeRestorCmd()
	{
		var productIDs = new List<string>
		{
			"com.zalvito.modernpioneer.ext_off_2",
			"com.zalvito.modernpioneer.ext_off_3",
			"com.zalvito.modernpioneer.ext_off_4",
			"com.zalvito.modernpioneer.ext_off_5"
		};

		// The fade overlay is shown before the purchases start.
		if (FadeManager.Instance)
		{
			FadeManager.Instance.Fade.SetActive(true);
		}

		// Both shop flags are set before each of the four purchases, so each one runs as a fake
		// restore.
		for (int i = 0; i < productIDs.Count; ++i)
		{
			ShopManager.Instance.IsFakePurchase = true;
			ShopManager.Instance.IsRestore = true;

			var currProduct = ShopManager.Instance.GetProduct(productIDs[i]);
			ShopManager.Instance.InitiatePurchaseOnShopManager(currProduct);
		}
	}

	public void ConsumeFakeRestore(PurchaseEventArgs fakeArgs)
	{
		// The event arguments are not read. The call only re-enables the new offer for restore.
		GameData.Instance.TurnOnNewOfferForRestore();
	}

	public void RepeatAutoRestoreCmd()
	{
		Utils.repeatAutoRestore();
	}

	void ShowWelcOfferCmd()
	{
		GameObject offer = MenuStateManager.Instance.ShopOfferPopup.MainObject;
		if (offer != null)
		{
			offer.SetActive(true);
		}
	}

	void openBaseBuilding()
	{
		TransitionManager.Instance.transitionTo("BaseBuilding");
	}

	void setTimeScale(string args)
	{
		Time.timeScale = ConsoleManager.getFloatFromArgs(args);
	}

	void setTimeScaleInf(string args)
	{
		float timeScale = ConsoleManager.getFloatFromArgs(args);
		StartCoroutine(timeScaleInf(timeScale));
	}

	IEnumerator timeScaleInf(float timeScale)
	{
		// Sets the time scale again after each wait, so other code that changes Time.timeScale is
		// overridden. It runs until this object is destroyed or its coroutines stop, and each call
		// starts another loop.
		while (true)
		{
			yield return CoroutineUtils.General.WaitFor50Ms;
			Time.timeScale = timeScale;
		}
	}

	void setFPS(string args)
	{
		// Sets the target frame rate. A non-numeric argument gives 0.
		Application.targetFrameRate = ConsoleManager.getIntFromArgs(args);
	}

	void delayedNativePopup1()
	{
		// Invoke looks the method up by name after 3 seconds, so renaming nativePopup1 or
		// nativePopup2 breaks these calls without a compile error.
		Invoke("nativePopup1", 3f);
	}

	void delayedNativePopup2()
	{
		Invoke("nativePopup2", 3f);
	}

	void nativePopup1()
	{
		MNPopup popup = new MNPopup("Test Title", "Lorem ipsum test message");
		popup.AddAction("Ok", () => { });
		popup.AddDismissListener(() => { });
		popup.Show();
	}

	void nativePopup2()
	{
		MNPopup popup = new MNPopup("Test Title", "Lorem ipsum test message");
		popup.AddAction("Yes", () => { });
		popup.AddAction("No", () => { });
		popup.AddDismissListener(() => { });
		popup.Show();
	}

	void swrvePopupsCmd(string args)
	{
		int value = 1;
		// TryParse writes 0 when it fails, so an empty or non-numeric argument disables the
		// popups. Only a number other than 0 enables them.
		int.TryParse(args, out value);

		GameData.Instance.swrvePopupsDisabled = (value == 0) ? true : false;
		GameData.Instance.savePlayerData();
	}

	void dirCmd(string args)
	{
		string[] files = Directory.GetFiles(Application.dataPath + args);
	}

	void setLeagueCmd(string args)
	{
		// The argument is clamped to leagues 0 to 4. For example, 7 becomes 4. The same league is
		// set for all three tournament modes.
		int leagueIndex = Mathf.Clamp(getIntFromArgs(args), 0, 4); 
		GameData.Instance.setTournamentLeagueIndex(TournamentGameMode.HORDE, leagueIndex);
		GameData.Instance.setTournamentLeagueIndex(TournamentGameMode.CHALLENGE_RUSH, leagueIndex);
		GameData.Instance.setTournamentLeagueIndex(TournamentGameMode.KILLING_FEAST, leagueIndex);
	}

	void getAchievementOffersData()
	{
		var sb = new StringBuilder();
		var offerPopupsSeen = GameData.Instance.GetSeenOfferPopups();
		var offersSeen = GameData.Instance.GetSeenSpecialOfferIds();
		var offersToShow = GameData.Instance.AchievementOffersToShow;
		var currentOffer = GameData.Instance.CurrentlyDisplayedAchievementOffer;

		// Builds text sections for the current offer, the offer popups seen, the special offers
		// seen, and the offers queued to show, with each list on one line separated by spaces.
		sb.AppendLine("<=== Offer summary ===>");
		sb.AppendLine(currentOffer);

		sb.AppendLine("<=== offerPopupsSeen ===>");
		for (int i = 0; i < offerPopupsSeen.Count; ++i)
		{
			sb.Append(offerPopupsSeen[i] + " ");
		}
		sb.AppendLine();

		sb.AppendLine("<=== offersSeen ===>");

		for (int i = 0; i < offersSeen.Count; ++i)
		{
			sb.Append(offersSeen[i] + " ");
		}
		sb.AppendLine();

		sb.AppendLine("<=== offersToShow ===>");
		for (int i = 0; i < offersToShow.Count; ++i)
		{
			sb.Append(offersToShow[i] + " ");
		}
	}

	void registerAchievementOffer(string offerName)
	{
		GameData.Instance.RegisterAchievementForOffer(offerName);
		GameData.Instance.savePlayerData();
	}

	void registerAchievementOfferIndex(string offerIndex)
	{
		var index = getIntFromArgs(offerIndex);
		// The index picks an offer name from this table. For example, 3 selects
		// "AchievementOfferChapter6" and 12 the last entry. An index past 12 or below 0 throws.
		var chapterOffers = new string[] {"", "", "AchievementOfferChapter3",
			"AchievementOfferChapter6",
			"AchievementOfferChapter9",
			"AchievementOfferChapter12",
			"AchievementOfferEventTop3",
			"AchievementOfferEventRank2",
			"AchievementOfferEventRank3",
			"AchievementOfferEventRank4",
			"AchievementOfferEventRank5",
			"AchievementOfferEventRank6",
			"AchievementOfferEventRank7"
		};

		GameData.Instance.RegisterAchievementForOffer(chapterOffers[index]);
		GameData.Instance.savePlayerData();
	}

	void toggleRedisCommandsVisibility()
	{
		// The first call creates the panel. Later calls flip its active state.
		if (DebugRedisCommandsPanel.Instance == null)
		{
			var newGameObject = new GameObject("RedisCommandsPanel");
			newGameObject.AddComponent<DebugRedisCommandsPanel>();
		}
		else
		{
			var newGameObject = DebugRedisCommandsPanel.Instance.gameObject;
			newGameObject.SetActive(!newGameObject.activeInHierarchy);
		}
	}

	void addRedisConsoleCommand(string param)
	{
		DebugRedisCommandsManager.AddRedisConsoleCommand(param);
	}

	void removeRedisConsoleCommand(string param)
	{
		DebugRedisCommandsManager.RemoveRedisConsoleCommand(param);
	}

	void getAllRedisConsoleCommands()
	{
		DebugRedisCommandsManager.GetAllRedisConsoleCommands();
	}

	void setPlayerProgressionRank(string param)
	{
		// int.Parse throws on input that is not a whole number.
		var rank = int.Parse(param);
		GameData.Instance.setPlayerProgressionClaimedLevelNumber(rank);
		GameData.Instance.savePlayerData();
	}

	void setMeshMerging(string param)
	{
		// A blank argument toggles merging. "1" enables it, and any other text disables it.
		MeshCombine.MergingEnabled = param.IsNullOrWhitespace() ? !MeshCombine.MergingEnabled : param == "1";
	}

	void setShadows(string param)
	{
		// Only "1" turns all shadows on. Every other argument, including empty, disables them.
		if (param == "1") QualitySettings.shadows = ShadowQuality.All;
		else QualitySettings.shadows = ShadowQuality.Disable;
	}

	void logGDPRConsent()
	{
		var sb = new StringBuilder();
		sb.AppendLine("=== GDPR SETTINGS ===");
		sb.AppendLine("Personalized ads: " + GameData.Instance.GetGDPRPersonalizedAds());
		sb.AppendLine("Analytics: " + GameData.Instance.GetGDPRAnalyticsAndSupport());
		sb.AppendLine("==== ==== ==== ====");
	}

	void enableRuntimeInspector()
	{
		// Loads the prefab from Resources by name and spawns a copy of it.
		Instantiate(Resources.Load("RuntimeInspectorPrefab"));
	}

	void getSelectedCharacter()
	{
	}

	void setSelectedCharacter(string param)
	{
		var index = getIntFromArgs(param);
		var supportedIndexes = new List<CharacterIds>
		{
			CharacterIds.CHARACTER_ASSAULT_RIFLE,
			CharacterIds.CHARACTER_FLAMETHROWER,
			CharacterIds.CHARACTER_SHOTGUN,
			CharacterIds.CHARACTER_SHOTGUN_SHERIFF,
			CharacterIds.CHARACTER_GRENADE_LAUNCHER,
			CharacterIds.CHARACTER_MACHINE_GUN,
			CharacterIds.CHARACTER_SANTA,
			CharacterIds.CHARACTER_CHINESE,
			CharacterIds.CHARACTER_BLACK_MALE
		};

		// Out-of-range choices clamp to the list. For example, 20 selects the last entry and
		// non-numeric text selects the first.
		index = Mathf.Clamp(index, 0, supportedIndexes.Count - 1);
		GameData.Instance.setSelectedCharacterId(supportedIndexes[index]);
	}

	void checkTexts()
	{
		var texts = FindObjectsOfType<Text>();
		for (int i = 0; i < texts.Length; ++i)
		{
			var visible = texts[i].cachedTextGenerator.characterCountVisible;
			var all = texts[i].text.Length;
		}
	}

	void rewardedVideoStats()
	{
	}

	void logQualityLevels()
	{
	}

	void calculateQualityLevel()
	{
		int shaderLevel = SystemInfo.graphicsShaderLevel;
		int fillRate = SystemInfo.graphicsPixelFillrate;
		int memorySize = SystemInfo.graphicsMemorySize;
		int cpuCount = SystemInfo.processorCount;

		// A negative fill rate means the device did not report one. It is estimated from shader
		// level and then scaled by CPU count and graphics memory. With shader level 30, 4 cores
		// and 1024 MB: 3000, doubled to 6000, doubled again to 12000.
		if (fillRate < 0)
		{
			if (shaderLevel < 10)
			{
				fillRate = 1000;
			}
			else if (shaderLevel < 20)
			{
				fillRate = 1300;
			}
			else if (shaderLevel < 30)
			{
				fillRate = 2000;
			}
			else
			{
				fillRate = 3000;
			}

			if (cpuCount >= 6)
			{
				fillRate *= 3;
			}
			else if (cpuCount >= 3)
			{
				fillRate *= 2;
			}
			if (memorySize >= 512)
			{
				fillRate *= 2;
			}
			else if (memorySize <= 128)
			{
				fillRate = fillRate / 2;
			}
		}

		int width = Screen.width;
		int height = Screen.height;
		// A 1920x1080 screen gives (2073600 + 120000) × 0.00003 ≈ 65.8.
		float relevantPixelCount = (width * height + 120000) * 0.00003f;

		float[] perfToPixelLimit = new float[] { 5, 30, 80, 130, 200, 320 };
		int qualityLevel = 0;
		// Climbs while the fill rate beats the pixel count times the next limit, so the top level
		// is 5. With 12000 and 65.8, it passes 30, 80 and 130 (≈1974, ≈5264, ≈8555) but not 200
		// (≈13162), ending at level 3.
		while (qualityLevel < 10 && perfToPixelLimit.Length > qualityLevel + 1 && fillRate > relevantPixelCount * perfToPixelLimit[qualityLevel + 1])
		{
			++qualityLevel;
		}
	}

	void sumAllObtainedStars()
	{
	}

	void addInvs(string obj)
	{
		int invs;
		int.TryParse(obj, out invs);
		// An unparsed or non-positive argument becomes 1.
		invs = Mathf.Max(invs, 1);

		GameData.Instance.savePlayerData();
	}

	void setPortionMerge(string obj)
	{
		bool result;
		// bool.TryParse accepts only "true" or "false" in any letter case. Anything else,
		// including "1", toggles the setting.
		if (bool.TryParse(obj, out result))
			MeshCombine.PortionMerge = result;
		else
			MeshCombine.PortionMerge = !MeshCombine.PortionMerge;
	}

	void setFakeReferrer(string obj)
	{
	}

}
