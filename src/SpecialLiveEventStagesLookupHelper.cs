/*
 * Configuration asset holding the special-event stages, looked up by mode number.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewSpecialLiveEventStagesLookupHelper", menuName = "Config/SpecialLiveEventStagesLookupHelper")]
public class SpecialLiveEventStagesLookupHelper : ScriptableObject
{
    public List<SpecialEventStage> SpecialEventStagesLookupTable;

    public SpecialEventStage GetSpecialEventStage(int ModeNumber)
    {
        // Returns the first stage with a matching mode number, or null when no stage matches.
        return SpecialEventStagesLookupTable.Find(x => x.ModeNumber == ModeNumber);
    }
}
