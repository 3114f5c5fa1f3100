/*
 * Fills one star row for a mission: the success icon and splash show only if that star is
 * obtained, the condition's description is set, and the timer is hidden. missionNumber is 1-based,
 * and GameData is queried with it minus one.
 */
using UnityEngine;
using UnityEngine.UI;


public class StarContainer : MonoBehaviour
{
    public Image starIconSuccess;
    public Image starSplashImage;
    public Text description;
    public Text timerText;


    public void SetWithStarCondition(StarCondition starCondition, int missionNumber, int starIndex)
    {
        int mission = missionNumber - 1;

        bool starIsObtained = GameData.Instance.isMissionStarObtained(mission, starIndex);
        starIconSuccess.gameObject.SetActive(starIsObtained);
        starSplashImage.gameObject.SetActive(starIsObtained);
        starCondition.SetStarConditionValue();
        description.text = starCondition.StarConditionScript.getDescription();
        timerText.gameObject.SetActive(false);
    }
}
