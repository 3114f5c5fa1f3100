/*
 * Debug menu actions that reset progress, unlock levels, add coins or XP, or end the level early.
 * The progress changes reload the main menu.
 */
using UnityEngine;

public class DebugCanvasHandler : MonoBehaviour
{
	public PauseScreenHandler pauseScreen;

	private void Start()
	{
	}

	public void resetProgress()
	{
		GameData.Instance.resetPlayerProgress();
		GameData.Instance.Player.RestoreTrial();
		TransitionManager.Instance.transitionTo("MainMenu");
	}

	public void unlockLevels(int levels)
	{
		// Sets completed levels to the current highest plus levels plus one; for example, highest
		// 4 with levels 2 gives 7.
		GameData.Instance.setCompletedLevels(GameData.Instance.getHighestCompletedLevel() + levels + 1);
		GameData.Instance.Player.RestoreTrial();
		TransitionManager.Instance.transitionTo("MainMenu");
	}

	public void addCoins(int value)
	{
		GameData.Instance.addCoins(value, "Debug", true, null, true);
	}

	public void levelUp()
	{
		// Adds exactly the XP still needed, so the player reaches the next level.
		GameData.Instance.addXp(GameData.Instance.getRemainingXpToLevelUp());
	}

	public void debugEndGame(bool success)
	{
		// Resumes the game from pause and hides this canvas before the level is ended.
		pauseScreen.debugResumeGame();
		base.gameObject.SetActive(value: false);
		LevelController.Instance.debugEndGame(success);
	}

	public void completeMissions()
	{
		pauseScreen.debugResumeGame();
		base.gameObject.SetActive(value: false);
		LevelController.Instance.completeMission();
	}

	public void displayRedisDebugConsole()
	{
	}
}
