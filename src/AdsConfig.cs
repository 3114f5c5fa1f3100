/*
 * Supplies the ad settings an AdsPlayer reads at startup: an ad unit id for each of nine AdsPos
 * placements, the AdsType each placement uses, and the app id and key. Init and InitType build a
 * new dictionary on each call, so each caller gets its own copy to keep.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdsConfig : MonoBehaviour
{
    private string appID = "YOUR_APP_ID";
    private string appKey = "YOUR_APP_KEY";
    /// <summary>
    /// InitType gives every placement this one type, so changing it switches all of them at once.
    /// </summary>
    private AdsType defaultType = AdsType.RewardedVideo;

    /// <summary>
    /// Keys here must match the keys of InitType, because AdsPlayer.LoadAll looks up a type for
    /// every placement that has an id here, and a missing key makes that lookup throw.
    /// </summary>
    public Dictionary<AdsPos, string> Init ()
    {
        Dictionary<AdsPos, string> result = new Dictionary<AdsPos, string>();
        result.Add ( AdsPos.FreeChest, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.FreeCard, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.FreeCoin, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.FreeGem, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.ExtraChest, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.DoubleReward, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.Pause, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.Revive, "YOUR_AD_UNIT_ID" );
        result.Add ( AdsPos.Trial, "YOUR_AD_UNIT_ID" );
        return result;
    }

    public Dictionary<AdsPos, AdsType> InitType()
    {
        Dictionary<AdsPos, AdsType> result = new Dictionary<AdsPos, AdsType>();
        result.Add ( AdsPos.FreeChest, defaultType );
        result.Add ( AdsPos.FreeCard, defaultType );
        result.Add ( AdsPos.FreeCoin, defaultType );
        result.Add ( AdsPos.FreeGem, defaultType );
        result.Add ( AdsPos.ExtraChest, defaultType );
        result.Add ( AdsPos.DoubleReward, defaultType );
        result.Add ( AdsPos.Pause, defaultType );
        result.Add ( AdsPos.Revive, defaultType );
        result.Add ( AdsPos.Trial, defaultType );
        return result;
    }
    
    public string GetAppId()
    {
        return appID;
    }

    public string GetAppKey()
    {
        return appKey;
    }
}
