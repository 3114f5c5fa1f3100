/*
 * Serializable data holders for saved progress: values keyed by an id, tournament progress, a
 * tournament map made of tiles, and fixed-type dictionaries for string counters, mission state and
 * battle pass state. They carry data only, except that TournamentProgress reads the global game
 * mode when it is built to choose which of its three highscore fields gets the score.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

[Serializable]
public class SavedLevel<T>
{
    public T id;
    /// <summary>
    /// Held as an ObscuredInt from the anti-cheat library, so the number is kept encoded in memory
    /// instead of as a plain int.
    /// </summary>
    public ObscuredInt value;
}

[Serializable]
public class SavedLevelEnemyIds
{
    public EnemyIds id;
    public int value;

    public SavedLevelEnemyIds(EnemyIds id, int value)
    {
        this.id = id;
        this.value = value;
    }
}

[Serializable]
public class SavedLevelString
{
    public string id;
    public int value;

    public SavedLevelString(string id, int value)
    {
        this.id = id;
        this.value = value;
    }
}


[Serializable]
public class TournamentProgress
{
    public int tournamentId;
    public int progress;
    
    public int highscore;
    public int highscore2;
    public int highscore3;
    
    public int leaderboardPosition;

    /// <summary>
    /// leaderboardPosition is -1 unless the caller gives one; exactly one highscore field gets the
    /// score and the other two keep their default of 0.
    /// </summary>
    public TournamentProgress(int tournamentId, int progress, int highscore, int leaderboardPosition = -1)
    {
        this.tournamentId = tournamentId;
        this.progress = progress;

        // The mode is read when the object is built: EndlessMode fills highscore2, PracticeMode
        // fills highscore3, and any other mode fills highscore. For example, a score of 500 in
        // PracticeMode leaves highscore and highscore2 at 0.
        if (ObvaTixGameConfigs.mode == GameMode.EndlessMode)
        {
            highscore2 = highscore;
        }
        else if (ObvaTixGameConfigs.mode == GameMode.PracticeMode)
        {
            highscore3 = highscore;
        }
        else
        {
            this.highscore = highscore;
        }
        
        this.leaderboardPosition = leaderboardPosition;
    }
}

[Serializable]
public class TournamentMapLayout
{
    [Serializable]
    public class TournamentTileLayout
    {
        public int tournamentId;
        public int globalTournamentId;
        public TournamentGameMode gameMode;
        public int eventId;
        public int leagueIndex;
        public int tileOrderValue;
        
        public TournamentTileLayout(int tournamentId, int globalTournamentId, TournamentGameMode gameMode, int eventId, int leagueIndex, int tileOrderValue)
        {
            this.tournamentId = tournamentId;
            this.globalTournamentId = globalTournamentId;
            this.gameMode = gameMode;
            this.eventId = eventId;
            this.leagueIndex = leagueIndex;
            this.tileOrderValue = tileOrderValue;
        }
    }
    
    public long startTimestamp;
    public List<TournamentTileLayout> tiles;

    public TournamentMapLayout()
    {
        tiles = new List<TournamentTileLayout>();
    }

    /// <summary>
    /// Appends without checking existing tiles, so the same ids added twice give two tiles, and the
    /// list keeps call order rather than tileOrderValue order.
    /// </summary>
    public void AddTile(int tournamentId, int globalTournamentId, TournamentGameMode gameMode, int eventId, int leageuIndex, int tileOrderValue)
    {
        tiles.Add(new TournamentTileLayout(tournamentId, globalTournamentId, gameMode, eventId, leageuIndex, tileOrderValue));
    }
}

/// <summary>
/// Closes the generic dictionary over string keys and int values as a concrete named type, with no
/// added members.
/// </summary>
[Serializable]
public class StringIntDictionary : SerializableDictionary<string, int>
{

}

[Serializable]
public class SavedMissionData
{
    public bool isFinished;
    public byte completedObjectives;
}

[Serializable]
public class SavedMissionDataDictionary : SerializableDictionary<string, SavedMissionData>
{
    
}

[Serializable]
public class SavedBattlePassData
{
    public int CurrentLevelValue;
    public bool Completed;
    public bool Claimed;
    public bool ClaimedVip;
}

[Serializable]
public class SavedBattlePassDataDictionary : SerializableDictionary<int, SavedBattlePassData>
{
    
}
