/*
 * Base class for one analytics back end. AnalyzeManager holds a list of these and calls the
 * matching virtual for each event, so a subclass overrides only the events it reports. Every
 * method here is empty, so an event that a subclass does not override is dropped silently.
 */
using System.Collections.Generic;
using UnityEngine;

public class Analyzer : MonoBehaviour {

    /// <summary>
    /// AnalyzeManager's Start calls this for each listed analyzer; OnEnd is the matching call when
    /// the application quits.
    /// </summary>
    public virtual void Init ()
    {

    }

    public virtual void OnChargeRequest ( string orderId,
    string iapId,
    double currencyAmount,
    string currencyType,
    double virtualCurrencyAmount,
    string paymentType)
    {

    }


    public virtual void OnChargeSuccess ( string orderId )
    {

    }


    public virtual void OnReward ( double virtualCurrencyAmount, string reason )
    {

    }

    public virtual void OnPurchase ( string iapId )
    {

    }

    public virtual void OnPurchaseSuccess ( string iapId )
    {

    }

    public virtual void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {

    }

    public virtual void OnPurchaseSuccess ( string item, int itemNumber, double priceInVirtualCurrency )
    {

    }

    public virtual void OnUse(string item, int itemNumber)
    {

    }

    public virtual void OnBegin ( string missionId )
    {

    }

    public virtual void OnCompleted ( string missionId )
    {

    }

    public virtual void OnFailed ( string missionId, string cause )
    {

    }

    public virtual void OnEvent ( string actionId, Dictionary<string, object> parameters )
    {

    }

    /// <summary>
    /// AnalyzeManager never calls this overload: its own one-argument OnEvent forwards to the
    /// two-argument one with an empty dictionary.
    /// </summary>
    public virtual void OnEvent(string actionId)
    {

    }

    public virtual void OnEnd ()
    {

    }

    public virtual void OnJoinTournament ( string id )
    {

    }

    public virtual void OnCompleteTournament ( string id )
    {

    }

    public virtual void OnAdPlay ( string id )
    {

    }


    public virtual void OnAdClicked ( string id )
    {

    }

    public virtual void OnAdComplete ( string id )
    {

    }

    public virtual void OnLogin ()
    {

    }

    public virtual void OnLogout ()
    {

    }

    /// <summary>
    /// The string defaults apply only to direct calls, since AnalyzeManager always passes both
    /// arguments.
    /// </summary>
    public virtual void OnShare ( string sharePos = "", string platform = "" )
    {

    }

    public virtual void OnSharedSuccess ( string sharePos = "", string platform = "" )
    {

    }

    public virtual void OnSharedFailed ( string sharePos = "", string platform = "" )
    {

    }

}
