/*
 * Shows one star of a mission as earned or empty, based on GameData, and, when a text field is
 * assigned, the description of that star's condition.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionStarUIHandler : MonoBehaviour
{
    public int StarIndex;

    public Text StarConditionText;
    public GameObject CompletedStar;
    public GameObject EmptyStar;

    public void SetStarCondition(StarCondition starCondition, int missionNumber)
    {
        SetStarState(missionNumber);
        starCondition.SetStarConditionValue();
        if (StarConditionText)
        {
            StarConditionText.text = starCondition.StarConditionScript.getDescription();
        }
    }

    public void SetStarState(int missionNumber)
    {
        // Mission numbers are 1-based, while GameData's star lookup takes a 0-based planet index.
        int planetIndex = missionNumber - 1;

        bool starTaken = GameData.Instance.isMissionStarObtained(planetIndex, StarIndex);

        CompletedStar.SetActive(starTaken);
        EmptyStar.SetActive(!starTaken);
    }
}
