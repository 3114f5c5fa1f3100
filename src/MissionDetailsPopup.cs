using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// City map popup for one mission: lists its objectives and starts it from the play button, which
/// is greyed out while the mission cannot be played.
/// </summary>
public class MissionDetailsPopup : MonoBehaviour
{
    public Text headerText;
    public RectTransform objectivesContainer;
    public MissionDetailsObjective objectivePrefab;
    public Button playButton;
    public Image playButtonImage;

    private Mission mission;
    private Material greyOutMaterial;
    private readonly List<MissionDetailsObjective> objectiveItems = new List<MissionDetailsObjective>();

    private void OnEnable()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(ButtonClosePopupPressed);
    }

    private void OnDisable()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
    }

    public void RegisterGreyOutMaterial(Material material)
    {
        greyOutMaterial = material;
    }

    /// <summary>
    /// Items from an earlier mission are reused by position; extra ones are hidden. Objectives
    /// with no prefab are skipped.
    /// </summary>
    public void SetMission(Mission newMission)
    {
        mission = newMission;
        headerText.text = Localizer.text("MISSION");

        int shown = 0;
        foreach (ObjectiveData objectiveData in mission.ObjectivesData)
        {
            GameObject prefab = objectiveData.ObjectiveDataAsset != null ? objectiveData.ObjectiveDataAsset.MainPrefab : null;
            // A prefab is an asset, in no scene, so its objective is looked up as an inactive object's.
            Objective objective = prefab != null ? prefab.GetComponentInChildren<Objective>(true) : null;
            if (objective == null)
            {
                continue;
            }

            if (shown == objectiveItems.Count)
            {
                objectiveItems.Add(Instantiate(objectivePrefab, objectivesContainer));
            }

            objectiveItems[shown].gameObject.SetActive(true);
            objectiveItems[shown].SetObjectiveName(objective.LocalizedObjectiveName);
            shown++;
        }

        for (int i = shown; i < objectiveItems.Count; i++)
        {
            objectiveItems[i].gameObject.SetActive(false);
        }
    }

    public void SetMissionPlayable(bool value)
    {
        playButton.interactable = value;
        playButtonImage.material = value ? null : greyOutMaterial;
    }

    public void ButtonClosePopupPressed()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the mission through the city map entry of the session data.
    /// </summary>
    public void ButtonPlayPressed()
    {
        if (mission == null || !playButton.interactable || TransitionManager.Instance.isTransitioning())
        {
            return;
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        GameData.Instance.ResetFailureCountInCurrentMission();
        GameData.Instance.setSessionDataForLevel(mission);
        GameData.Instance.savePlayerData(true);
        TransitionManager.Instance.transitionTo("Game");
    }
}
