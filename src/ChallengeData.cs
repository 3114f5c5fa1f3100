/// <summary>
/// Runtime record pairing a battle pass level with its progress value and its completion and claim
/// flags.
/// </summary>
public class ChallengeData
{
    public BattlePassLevel Level;
    public int CurrentValue;

    public bool IsClaimed;
    public bool IsClaimedVip;
    
    public bool IsCompleted;
}
