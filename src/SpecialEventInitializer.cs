using UnityEngine;

/**
 * Initialize data related to a special event when the app is opened.
 */

public class SpecialEventInitializer : MonoBehaviour
{
	private void Awake()
	{
		// Runs at startup and only once the last recorded event has ended, so progress is reset a
		// single time per season.
		if (Utils.getServerToLocalTimestamp() > GameData.Instance.GetLastSpecialEventEndTimestamp())
		{
			GameData.Instance.SetSpecialEventCurrentStage(1);
			GameData.Instance.SetSpecialEventDoneAlreadyOnce(false);
			GameData.Instance.SetLastSpecialEventEndTimestamp(GameData.Instance.GetSpecialEventEndTimestamp());

			// Set special tickets to its corresponding value
			int playerTickets = GameData.Instance.getSpecialEventTickets();
			int ticketsToSet = SWRVE.GetPlatformSpecificResourceAttribute("SpecialEvent", "InitialTokens", 10);
			// Tickets are only topped up to the initial amount, never taken away.
			if (playerTickets < ticketsToSet)
			{
				GameData.Instance.addSpecialEventTickets(ticketsToSet - playerTickets, "InitialTokens", true, null);
			}

			GameData.Instance.savePlayerData(true);
		}
	}
}
