using System;
using UnityEngine;

/// <summary>
/// Model for a local_tournament within a live_event.
/// </summary>
[Serializable]
public class Tournament
{
    /// <summary>
    /// The ID of the tournament.
    /// </summary>
    public int tournamentId;
    /// <summary>
    /// Millisecond epoch start date of the tournament.
    /// </summary>
    public long startTimestamp;
    /// <summary>
    /// Millisecond epoch end date of the tournament.
    /// </summary>
    public long endTimestamp;
    /// <summary>
    /// A list of leagues within this tournament.
    /// </summary>
    public int[] leagueIds;
    /// <summary>
    /// A list of linked global_tournaments.
    /// </summary>
    public int[] globalTournamentIds;
    /// <summary>
    /// A list of linked global_leagues.
    /// </summary>
    public int[] globalLeagueIds;
    /// <summary>
    /// The ID of the live_event this tournament is within.
    /// </summary>
    public int eventId;
    /// <summary>
    /// The int value determining what board this is in the selection list for the event.
    /// This order value is not to be confused with the ID, which represents a unique set of ID for this tournmanet.
    /// </summary>
    public int tileOrderValue;

    /// <summary>
    /// The requirement to be able to join the event
    /// </summary>
    public TournamentRequirement tournamentRequirement;

    public bool isSpecialTournament;

    public TournamentGameMode gameMode;
    
    /// <summary>
    /// The mission which is active for this tournament
    /// </summary>
    public Mission mission;

    /// <summary>
    /// -1 timestamps and empty id arrays mark a tournament not yet loaded from config.
    /// </summary>
    public Tournament()
    {
        tournamentId = 0;
        startTimestamp = -1;
        endTimestamp = -1;
        leagueIds = Array.Empty<int>();
        globalTournamentIds = Array.Empty<int>();
        globalLeagueIds = Array.Empty<int>();
        eventId = 0;
        tileOrderValue = 0;
        gameMode = TournamentGameMode.NONE;

        mission = null;
        tournamentRequirement = new TournamentRequirement();
    }

    public bool HasRewardsToClaim() 
    {
        return false;
    }
    /// <summary>
    /// Loads join rules from the Swrve resource "Tournament" + tournamentId; missing or invalid
    /// values are logged and replaced with defaults.
    /// </summary>
    public void UpdateTournamentRequirement()
    {
        string tournamentName = "Tournament" + tournamentId;
        string requirementId = SWRVE.GetResourceAttribute(tournamentName, "RequirementId", "");
        int levelRequirement = SWRVE.GetResourceAttribute(tournamentName, "LevelRequirement", -1);
        string mustFulfillRequirementString = SWRVE.GetResourceAttribute(tournamentName, "MustFulfillRequirement", "");
        // Stays true when the string is missing or TryParse fails, matching the logged default.
        bool mustFulfillRequirement = true;
        bool playerLevelRequirement = SWRVE.GetResourceAttribute<bool>(tournamentName, "ProfileLevelRequirement", false);

        if (string.IsNullOrEmpty(requirementId))
        {
            Debug.LogError("SWRVE missing attribute RequirementId in " + tournamentName + " resource. Defaulting to CHARACTER_ASSAULT_RIFLE.");
            requirementId = "CHARACTER_ASSAULT_RIFLE";
        }
        else if (!GameData.Instance.getSkills().SkillsDictionary.ContainsKey(requirementId))
        {
            Debug.LogError("SWRVE attribute RequirementId in " + tournamentName + " resource is not valid (" + requirementId + "). Defaulting to CHARACTER_ASSAULT_RIFLE.");
            requirementId = "CHARACTER_ASSAULT_RIFLE";
        }

        if (levelRequirement == -1)
        {
            Debug.LogError("SWRVE missing attribute LevelRequirement in " + tournamentName + " resource. Defaulting to 1.");
            levelRequirement = 1;
        }

        if (string.IsNullOrEmpty(mustFulfillRequirementString))
        {
            Debug.LogError("SWRVE missing attribute MustFulfillRequirement in " + tournamentName + " resource. Defaulting to true.");
        }
        else if (!bool.TryParse(mustFulfillRequirementString, out mustFulfillRequirement))
        {
            Debug.LogError("SWRVE attribute MustFulfillRequirement " + mustFulfillRequirementString + " in " + tournamentName + " resource is invalid. Defaulting to true.");
        }
        int minLevel = GameData.Instance.GetMinimumLevelForEvents();
        tournamentRequirement.RequirementSkillId = requirementId;
        // With a player-level gate and a player below the event minimum, the minimum replaces the
        // configured skill level.
        tournamentRequirement.RequiredLevel = playerLevelRequirement && GameData.Instance.getPlayerLevel() < minLevel ? minLevel :  levelRequirement;
        tournamentRequirement.MustFulfillRequirement = mustFulfillRequirement;
        tournamentRequirement.PlayerLevelRequirement = playerLevelRequirement;
    }
}
