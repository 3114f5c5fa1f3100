/*
 * Handlers for three kinds of detected cheating. Each one marks the player as cheating in GameData
 * and then sends a "cheater.action" event through SWRVE, with a "type" parameter naming the kind
 * of cheat. The class holds no state.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

public class HackAlert : MonoBehaviour
{
    public void SpeedHackDetected()
    {
        GameData.Instance.SetInfoAboutIsCheatingPlayer(true);
        
        // A new builder is made on each call, and the three handlers differ only in the "type"
        // value.
        var builder = new SWRVE.EventBuilder();
        builder.AddParam("type", "speedChanger");
        SWRVE.SendEvent("cheater.action", builder);
    }
    
    public void TimeHackDetected()
    {
        GameData.Instance.SetInfoAboutIsCheatingPlayer(true);
        
        var builder = new SWRVE.EventBuilder();
        builder.AddParam("type", "timeChanger");
        SWRVE.SendEvent("cheater.action", builder);
    }

    public void ObscuredHackDetected()
    {
        GameData.Instance.SetInfoAboutIsCheatingPlayer(true);
        
        var builder = new SWRVE.EventBuilder();
        builder.AddParam("type", "illegalCurrency");
        SWRVE.SendEvent("cheater.action", builder);
    }
}
