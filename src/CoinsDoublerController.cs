/// <summary>
/// The bought coins doubler: coins from a mission are multiplied while doubling time is left. The
/// doubling runs from a start timestamp for the bought seconds, both kept in the player data, so it
/// counts down in real time also while the game is closed.
/// </summary>
public class CoinsDoublerController
{
    private static CoinsDoublerController instance;

    public static CoinsDoublerController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CoinsDoublerController();
            }

            return instance;
        }
    }

    // No caller names the remote keys for the feature switch and the multiplier (the tile only says
    // the switch is on SWRVE), so these key names are assumed. SWRVE answers the defaults: the
    // feature on, as the shop ships its doubler tiles, and x2, as the name "doubler" says.
    public bool IsFeatureEnabled()
    {
        return SWRVE.GetResourceAttribute("Features", "CoinsDoubler", true);
    }

    public int GetMultiplier()
    {
        return SWRVE.GetResourceAttribute("CoinsDoubler", "Multiplier", 2);
    }

    public bool IsDoubling()
    {
        return IsFeatureEnabled() && SecondsLeft() > 0;
    }

    public long SecondsLeft()
    {
        long end = GameData.Instance.GetCoinsDoublerLastSectorStartTimestamp() + GameData.Instance.GetCoinsDoublerDoublingExtraTime();
        long left = end - Utils.getSystemTimestamp();
        return left > 0 ? left : 0;
    }

    /// <summary>
    /// Adds to the time left, or starts a new doubling from now when none is running. Refused
    /// (false) while the feature is off. The caller saves the player data.
    /// </summary>
    public bool AddDoublingExtraTime(int seconds)
    {
        if (!IsFeatureEnabled())
        {
            return false;
        }

        if (SecondsLeft() > 0)
        {
            GameData.Instance.SetCoinsDoublerDoublingExtraTime(GameData.Instance.GetCoinsDoublerDoublingExtraTime() + seconds);
        }
        else
        {
            GameData.Instance.SetCoinsDoublerLastSectorStartTimestamp(Utils.getSystemTimestamp());
            GameData.Instance.SetCoinsDoublerDoublingExtraTime(seconds);
        }

        return true;
    }
}
