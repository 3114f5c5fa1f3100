using UnityEngine;

/// <summary>
/// Handles sending certain live event mode related events to SWRVE server.
/// </summary>
public class LiveEventModeAnalytics: MonoBehaviour {
    /// <summary>
    /// Kept here until sent; reset to 0 when a non-special run is left or repeated.
    /// </summary>
    static private int receivedXp = 0; 
    static private int receivedSubscriptionXp = 0;

    /// <summary>
    /// Sends the live event start SWRVE event.
    /// </summary>
    public static void SendLiveEventStartSWRVEvent() {
        // Only the mode name and player level are sent with this event.
        SWRVE.EventBuilder builder = new SWRVE.EventBuilder();

        gatherAndFillStartEventData(builder);

        SWRVE.SendEvent("liveEvent.start", builder);
    }

    /// <summary>
    /// Gather start event data and fill the event builder.
    /// </summary>
    /// <param name="eventBuilder">Event builder.</param>
    private static void gatherAndFillStartEventData(SWRVE.EventBuilder eventBuilder) {
        var tournament = GameData.Instance.getSessionTournament();

        int playerLevel = GameData.Instance.getPlayerLevel();

        eventBuilder.AddParam("name", tournament.gameMode.ToString());
        eventBuilder.AddParam("playerLevel", playerLevel);
    }

    /// <summary>
    /// Sets the value of received Xp.
    /// </summary>
    /// <param name="xp">Xp value to store.</param>
    public static void setReceivedXp(int xp) {
        receivedXp = xp;
    }

    public static void setReceivedSubscriptionBonusXp(int xp)
    {
        receivedSubscriptionXp = xp;
    }

}
