/*
 * Sends game events out to every analytics back end. Each public method forwards its arguments
 * unchanged to the virtual of the same name on each Analyzer in the analyzers list, in list order.
 * A single instance survives scene loads, and extra copies destroy themselves in Awake. Analyzers
 * are initialised in Start and told to finish when the application quits.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyzeManager : MonoBehaviour
{
    /// <summary>
    /// Being public, the list is serialized and can be filled in the Inspector; its order is the
    /// order in which analyzers receive each event.
    /// </summary>
    public List<Analyzer> analyzers = new List<Analyzer> ();

    public static AnalyzeManager inst;

    /// <summary>
    /// The first instance claims inst and is kept across scenes. A later one, such as a copy in a
    /// scene that is loaded again, destroys its own GameObject, so inst keeps pointing at the
    /// first.
    /// </summary>
    void Awake ()
    {
        if (inst == null)
        {
            inst = this;
            DontDestroyOnLoad ( gameObject );
        }
        else
        {
            Destroy ( gameObject );
        }
    }

    /// <summary>
    /// Running Init in Start rather than Awake lets all Awake calls in the scene finish before any
    /// analyzer is initialised.
    /// </summary>
    void Start ()
    {
        Init ();
    }

    void Init ()
    {
        Debug.LogWarning ( "_____________AnalyzeInit " + analyzers.Count );
        analyzers.ForEach ( analyzer => 
        {
            analyzer.Init ();
        } );
    }

    void OnApplicationQuit ()
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnEnd ();
        } );
    }

    public void OnChargeRequest ( string orderId,
    string iapId,
    double currencyAmount,
    string currencyType,
    double virtualCurrencyAmount,
    string paymentType )
    {
        // List.ForEach stops at the first exception, so an analyzer that throws here keeps later
        // analyzers from seeing the event; this holds for every forwarder except OnCompleted.
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnChargeRequest ( orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType );
        } );
    }

    public void OnChargeSuccess ( string orderId )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnChargeSuccess ( orderId );
        } );
    }


    public void OnReward ( double virtualCurrencyAmount, string reason )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnReward ( virtualCurrencyAmount, reason );
        } );
    }
    
    public void OnPurchase ( string iapId )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnPurchase ( iapId );
        } );
    }

    public void OnPurchaseSuccess ( string iapId )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnPurchaseSuccess ( iapId );
        } );
    }

    public void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnPurchase ( item, itemNumber, priceInVirtualCurrency );
        } );
    }

    public void OnPurchaseSuccess ( string item, int itemNumber, double priceInVirtualCurrency )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnPurchaseSuccess ( item, itemNumber, priceInVirtualCurrency );
        } );
    }

    public void OnUse(string item, int itemNumber)
    {
        analyzers.ForEach ( analyzer => 
        {
            analyzer.OnUse ( item, itemNumber );
        } );
    }

    public void OnBegin ( string missionId )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnBegin ( missionId );
        } );
    }

    /// <summary>
    /// Each call is wrapped in a try, so a failing analyzer only logs its message and the rest
    /// still receive the completion.
    /// </summary>
    public void OnCompleted ( string missionId )
    {
        analyzers.ForEach ( analyzer =>
        {
            try
            {
                analyzer.OnCompleted ( missionId );
            }
            catch(System.Exception e)
            {
                Debug.LogError ( e.Message );
            }
        } );
    }

    public void OnFailed ( string missionId, string cause )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnFailed ( missionId, cause );
        } );
    }

    public void OnEvent ( string actionId, Dictionary<string, object> parameters )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnEvent ( actionId, parameters );
        } );
    }

    /// <summary>
    /// Sends a new empty dictionary to each analyzer's two-argument OnEvent, so the analyzers'
    /// one-argument OnEvent is never reached through this method.
    /// </summary>
    public void OnEvent(string actionId)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        analyzers.ForEach(analyzer =>
        {
            analyzer.OnEvent(actionId, dic);
        });
    }

    public void OnJoinTournament ( string id )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnJoinTournament ( id );
        } );
    }

    public void OnCompleteTournament ( string id )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnCompleteTournament ( id );
        } );
    }

    /// <summary>
    /// AdsManager calls these three with the placement name from AdsPos.ToString(), such as
    /// "Revive".
    /// </summary>
    public void OnAdPlay(string id)
    {
        analyzers.ForEach(analyzer =>
        {
            analyzer.OnAdPlay(id);
        });
    }

    public void OnAdClicked(string id)
    {
        analyzers.ForEach(analyzer =>
        {
            analyzer.OnAdClicked(id);
        });
    }

    public void OnAdComplete(string id)
    {
        analyzers.ForEach(analyzer =>
        {
            analyzer.OnAdComplete(id);
        });
    }

    public void OnLogin ()
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnLogin ();
        } );
    }

    public void OnLogout ()
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnLogout ();
        } );
    }

    /// <summary>
    /// The empty-string defaults are passed on unchanged when a caller leaves out the share
    /// position or the platform.
    /// </summary>
    public void OnShare ( string sharePos = "", string platform = "" )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnShare ( sharePos, platform );
        } );
    }

    public void OnSharedSuccess ( string sharePos = "", string platform = "" )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnSharedSuccess ( sharePos, platform );
        } );
    }

    public void OnSharedFailed ( string sharePos = "", string platform = "" )
    {
        analyzers.ForEach ( analyzer =>
        {
            analyzer.OnSharedFailed ( sharePos, platform );
        } );
    }

}
