/*
 * Serializable entry that links a special-event mode number to its Mission and description
 * identifier, and formats a score for that mode.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SpecialEventStage
{
    [Tooltip("| 0 - HORDE | | 1 - KILLINGFEAST | | 2 - CHALLENGERUSH | | 3 - COLLECTGIFTS || 4 - COLLECTLANTERNS |")]
    public int ModeNumber;
    public Mission Mission;
    public string DescriptionId;

    public string GetProgressRepresentation(int score)
    {
        // The mode number is shifted by one before the cast, so ModeNumber 2 is passed as
        // TournamentGameMode value 3.
        return LiveEventModeController.GetProgressRepresentation((TournamentGameMode) (ModeNumber + 1), score, false);
    }
}
