/*
 * Holds the campaign as zones of missions and converts between one global mission index and a
 * zone/local position. When a remote feature flag allows it, indices past the last mission loop
 * back onto configured missions, and their star conditions are adjusted. In the editor, a
 * mission's drop box count is recomputed from its level file whenever that filename changes.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CampaignMissionConfig {
    public string levelFilename;
    public StarCondition[] starConditions;
    [ReadOnly]
    public int CampaignDropBoxes;
    /// <summary>
    /// GetMissionConfig compares this with the global index modulo 50 once the index runs past the
    /// end of all zones.
    /// </summary>
    public int CampaignLoopableIndex;
    public float JoystickMoveAngle = -45f;
}

[CreateAssetMenu(fileName = "Campaign", menuName = "Config/Campaign/CampaignConfig")]
public class CampaignConfig : ScriptableObject {

    [Serializable]
    public class CampaignZoneConfig {
        public CampaignMissionConfig[] missions;
    }

    public CampaignZoneConfig[] zones;

    /// <summary>
    /// This is static, so every CampaignConfig asset shares it for the whole editor session; entry
    /// n holds the last filename seen at global index n.
    /// </summary>
    private static List<string> _cachedLevelFilename;

    public CampaignMissionConfig GetMissionConfig(int globalMissionIndex) {
        int index = 0;
        for (int i = 0; i < zones.Length; i++) {
            // Example: with zones of 10 and 8 missions, index 12 fails the first test (12 < 10),
            // the offset grows by 10, and zone 1 mission 2 is returned.
            if (globalMissionIndex < index + zones[i].missions.Length) {
                return zones[i].missions[globalMissionIndex - index];
            }
            index += zones[i].missions.Length;
        }

        if (!SWRVE.GetResourceAttribute<bool>("Features", "MixNewOldCampaign", true)) {
            return null;
        }

        // This works out to the index mod 50, so 57 maps to 7.
        int loopableIndex = (globalMissionIndex + 50) % 50;
        for (int j = 0; j < zones.Length; j++) {
            for (int k = 0; k < zones[j].missions.Length; k++) {
                if (zones[j].missions[k].CampaignLoopableIndex == loopableIndex) {
                    // The mission is read from an Instantiate clone of this asset, and the star
                    // parameters below are rewritten on that clone's data.
                    CampaignConfig instance = Instantiate(this);
                    CampaignMissionConfig newMission = instance.zones[j].missions[k];
                    for (int l = 0; l < newMission.starConditions.Length; l++) {
                        StarCondition star = newMission.starConditions[l];
                        if (star.StarConditionScript is LifeMaintainStarCondition) {
                            star.StarConditionParam = "0.75";
                        } else if (star.StarConditionScript is FinishMissionStarCondition && 
                                   !string.IsNullOrEmpty(star.StarConditionParam)) {
                            star.StarConditionParam = "120";
                        }
                    }
                    return newMission;
                }
            }
        }
        return null;        
    }

    public int GetGlobalMissionIndex(int zoneIndex, int localMissionIndex) {
        int index = 0;
        for (int i = 0; i < zones.Length; i++) {
            for (int j = 0; j < zones[i].missions.Length; j++) {
                if (i == zoneIndex && j == localMissionIndex) {
                    return index;
                }
                index++;
            }
        }
        // -1 means the zone/local pair is out of range.
        return -1;
    }

    private void OnValidate() {

        int index = 0;

        if (_cachedLevelFilename == null) {
            _cachedLevelFilename = new List<string>(); 
        }

        for (int i = 0; i < zones.Length; i++) {
            for (int j = 0; j < zones[i].missions.Length; j++) {
                if (index >= _cachedLevelFilename.Count)
                    _cachedLevelFilename.Add("");
                // Only a changed filename triggers the level lookup, so unchanged missions are not
                // read again on each validation.
                if (zones[i].missions[j].levelFilename != _cachedLevelFilename[index]) {
                    _cachedLevelFilename[index] = zones[i].missions[j].levelFilename;
                    zones[i].missions[j].CampaignDropBoxes = Level.GetCampaignDropBoxesCount(zones[i].missions[j].levelFilename);
                }
                index++;
            }
        }

    }
}
