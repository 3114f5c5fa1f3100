using System;

/// <summary>
/// The ad network's plugin: every placement is loaded from the start, and the network reports
/// each one loaded or lost; a played ad reports its finish to the manager.
/// </summary>
public class AdNetworkPlayer : AdsPlayer
{
    Action<AdsPos> onAdsPlayEnd;

    protected override void InitAdsPlugin(Action<AdsPos> onAdsPlayEnd, Action<AdsPos> onAdsClicked = null)
    {
        this.onAdsPlayEnd = onAdsPlayEnd;
        LoadAll();
    }

    public override void Load(AdsPos pos, AdsType type = AdsType.Any)
    {
        AdNetwork.Load(GetId(pos), loaded =>
        {
            if (loaded)
            {
                OnAdsLoaded(pos, type);
            }
            else
            {
                OnAdsUnloaded(pos, type);
            }
        });
    }

    public override void PlayAds(AdsPos pos)
    {
        AdNetwork.Show(GetId(pos), () => onAdsPlayEnd(pos));
    }
}
