/*
 * Draws one mission node on the campaign map, where the number, stars, colours and materials
 * follow completion, flawless completion and availability from GameData. SetMission must be called
 * before the button handler, which uses the stored mission to raise PlanetSelected, raise
 * UnavailablePlanetSelected, or do nothing when the chapter is rank-locked. The two materials are
 * loaded once into static fields that all nodes share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanetUIHandler : MonoBehaviour {

    public List<MissionStarUIHandler> MissionStars;
    public Button PlanetSelectButton;
    public Text MissionNumberText;
    public Image MissionNumberCircle;
    public Image MissionNumberInfestedCircle;
    public Image MissionNumberFlawlessCircle;
    public Image HexBase;
    public Image CityMiniature;
    public Image InfestedHexBase;
    public Image OverlayGlow;
    public Image InfestedOverlayGlow;
    public Color InfestedColor;
    public Color CompletedColor;
    public Color CompletedFlawlessColor;

    private Mission currentMission;
    private int currentMissionNumber;

    /// <summary>
    /// Raised with the mission and its 1-based number.
    /// </summary>
    public event System.Action<Mission, int> PlanetSelected;
    public event System.Action UnavailablePlanetSelected;

    private static Material grayedOutMaterial;
    private static Material colorMaterial;

    protected virtual void Awake() {
        // Only grayedOutMaterial is checked, because both materials are loaded together.
        if (grayedOutMaterial == null) {
            grayedOutMaterial = Resources.Load("SpritesGrayedOut") as Material;
            colorMaterial = Resources.Load("SpritesDefault") as Material;
        }

        // This colour is set once; SetMission only toggles the circle's visibility.
        MissionNumberFlawlessCircle.color = CompletedFlawlessColor;
    }

    public void SetMission(Mission mission, int missionNumber) {
        currentMission = mission;
        currentMissionNumber = missionNumber;
        bool available = isMissionAvailable();
        bool completed = isMissionCompleted();
        bool completedFlawless = isMissionCompletedFlawless();

        MissionNumberText.text = currentMissionNumber.ToString();
        MissionNumberText.color = Color.white;
        for (int i = 0; i < MissionStars.Count; i++) {
            MissionStars[i].SetStarState(missionNumber);
        }

        // A completed node gets the flawless colour only when all three stars are held.
        if (completed) {
            InfestedOverlayGlow.gameObject.SetActive(false);

            Color color = completedFlawless ? this.CompletedFlawlessColor : this.CompletedColor;
            HexBase.color = color;
            OverlayGlow.color = color;
            MissionNumberCircle.color = color;
        }

        // An uncompleted node gets the infested colour, and the infested layers below replace the
        // completed ones.
        if (!completed) {
            HexBase.color = InfestedColor;
        }

        InfestedOverlayGlow.gameObject.SetActive(!completed);
        InfestedHexBase.gameObject.SetActive(!completed);
        MissionNumberInfestedCircle.gameObject.SetActive(!completed);
        OverlayGlow.gameObject.SetActive(completed);
        MissionNumberCircle.gameObject.SetActive(completed);

        MissionNumberFlawlessCircle.gameObject.SetActive(completedFlawless);

        // Availability changes only the material, so an unavailable node is drawn gray whether it
        // is completed or not.
        var material = available ? colorMaterial : grayedOutMaterial;
        InfestedHexBase.material = material;
        InfestedOverlayGlow.material = material;
        MissionNumberInfestedCircle.material = material;
        HexBase.material = material;
        CityMiniature.material = material;

        gameObject.name = "Planet " + missionNumber;
    }


    private bool isMissionAvailable() {
        // The stored number is 1-based, while GameData takes a zero-based index.
        return GameData.Instance.isLevelAvailable(currentMissionNumber - 1);
    }

    private bool isMissionInLockedChapter() {
        GalaxyCampaign galaxyCampaign = GameData.Instance.getCampaign();
        int chapterNumber = galaxyCampaign.GetMissionChapterNumber(currentMissionNumber);

        // A chapter number past the chapter count hides this node.
        if (chapterNumber > galaxyCampaign.GetChaptersAmount()) {
            this.gameObject.SetActive(false);
        }
        return galaxyCampaign.GetChapter(chapterNumber).IsLockedByRank();
    }

    private bool isMissionCompleted() {
        // getHighestCompletedLevel is a zero-based index, so a value of 4 marks missions 1 to 5 as
        // completed.
        return currentMissionNumber <= GameData.Instance.getHighestCompletedLevel() + 1;
    }

    private bool isMissionCompletedFlawless() {
        if (isMissionCompleted()) {
            // Star indices 0 to 2 are checked for the zero-based mission index.
            bool star1Obtained = GameData.Instance.isMissionStarObtained(this.currentMissionNumber - 1, 0);
            bool star2Obtained = GameData.Instance.isMissionStarObtained(this.currentMissionNumber - 1, 1);
            bool star3Obtained = GameData.Instance.isMissionStarObtained(this.currentMissionNumber - 1, 2);
            return star1Obtained && star2Obtained && star3Obtained;
        }
        return false;
    }

    public void PlanetButtonPressed() {
        // Presses in a locked chapter are ignored. Otherwise, an available mission raises
        // PlanetSelected and any other raises UnavailablePlanetSelected, each only if it has a
        // subscriber.
        if (!isMissionInLockedChapter()) {
            if (isMissionAvailable()) {
                if (PlanetSelected != null) {
                    PlanetSelected(currentMission, currentMissionNumber);
                }
            } else if (UnavailablePlanetSelected != null) {
                UnavailablePlanetSelected();
            }
        }
    }

    public void SetCityMiniatureSprite(Sprite sprite) {
        CityMiniature.sprite = sprite;
    }
}
