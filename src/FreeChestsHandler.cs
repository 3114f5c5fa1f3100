/*
 * Manages the two saved free-chest slots. It builds a spawn-interval list in minutes, makes sure
 * two chests exist, and replaces any opened chest with a new one. A new chest's ready time grows
 * with the total number of chests ever created. Whenever something changes, it saves and schedules
 * a local notification for the nearest chest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class FreeChestsHandler : MonoBehaviour
{
	public MenuNavigationBar menuNavigationBar;

	public FreeChest[] FreeChests;

	public Material readyChestMaterial;

	public Material grayedChestMaterial;

	public ChestContentPopupHandler ChestContentPopup;

	private List<int> _spawnTimes;

	private void Awake()
	{
		// Clones the grayed material so later changes affect this copy rather than the assigned
		// asset.
		grayedChestMaterial = new Material(grayedChestMaterial);
	}

	public void InitFreeChests()
	{
		// Intervals are minutes, defaulting to 5,15,30,60,240; a non-integer entry makes int.Parse
		// throw.
		string[] spawnTimeStrings = SWRVE.GetResourceAttribute("FreeChests", "SpawnTimes", "5,15,30,60,240").Split(',');
		_spawnTimes = new List<int>();
		_spawnTimes.AddRange(Array.ConvertAll(spawnTimeStrings, int.Parse));
		List<FreeChestData> freeChests = GameData.Instance.GetFreeChests();
		// With fewer than two saved chests, the list is rebuilt from scratch. Each new chest
		// advances the total counter.
		if (freeChests.Count < 2)
		{
			freeChests.Clear();
			for (int i = 0; i < 2; i++)
			{
				freeChests.Add(CreateNewChest());
			}
			GameData.Instance.savePlayerData();
		}
		// Refresh already schedules a notification when it replaces a chest, so scheduling here is
		// needed only when it did not.
		if (!Refresh())
		{
			ScheduleNotifications();
		}
		// Assumes FreeChests holds at least two slot components.
		FreeChests[0].FreeChestData = freeChests[0];
		FreeChests[1].FreeChestData = freeChests[1];
	}

	private void OnEnable()
	{
		Refresh();
		if (!ShopManager.Instance.IsInitialized())
		{
			ShopManager.Instance.ForceShopInitialize();
		}
	}

	private void OnDisable()
	{
		if ((bool)GameData.Instance)
		{
			Refresh();
		}
	}

	private void ScheduleNotifications()
	{
		int closestFreeChestInSeconds = GameData.Instance.GetClosestFreeChestInSeconds();
		if (closestFreeChestInSeconds > 0)
		{
			// The navigation-bar update is scheduled one second after the chest becomes ready.
			menuNavigationBar.ScheduleUpdateNotifications(closestFreeChestInSeconds + 1);
			PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_CHEST, TimeSpan.FromSeconds(closestFreeChestInSeconds), "Zombie Blast Crew", Localizer.text("MESSAGE_24"));
		}
	}

	/// <summary>
	/// Returns true only when at least one opened chest was replaced, saved and rescheduled.
	/// </summary>
	public bool Refresh()
	{
		List<FreeChestData> freeChests = GameData.Instance.GetFreeChests();
		bool anyChestReplaced = false;
		for (int i = 0; i < 2; i++)
		{
			if (freeChests[i].isOpened)
			{
				FreeChests[i].FreeChestData = (freeChests[i] = CreateNewChest());
				anyChestReplaced = true;
			}
		}
		if (!anyChestReplaced)
		{
			return false;
		}
		GameData.Instance.savePlayerData();
		ScheduleNotifications();
		return true;
	}

	private FreeChestData CreateNewChest()
	{
		// The ready time is now plus an interval chosen by how many chests were created before
		// this one.
		FreeChestData result = new FreeChestData(Utils.getSystemTimestamp() + GetTimeInterval(GameData.Instance.GetTotalFreeChests()));
		GameData.Instance.IncreaseTotalFreeChests();
		return result;
	}

	private int GetTimeInterval(int counter)
	{
		// Counters past the list end reuse the last interval. With the default list, counter 0
		// gives 300 and counter 7 clamps to index 4, giving 14400.
		if (counter >= _spawnTimes.Count)
		{
			counter = _spawnTimes.Count - 1;
		}
		return _spawnTimes[counter] * 60;
	}
}
