/*
 * Shows a hint box for one rank reward and lets its go button follow that reward's hint.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RankRewardHelpBoxHandler : MonoBehaviour
{
    public Text DescriptionText;

    PlayerReward displayedReward;

    HelpBoxHandler helpBoxHandler;

    public void Awake()
    {
        helpBoxHandler = GetComponent<HelpBoxHandler>();
    }

    public void Show(PlayerReward reward)
    {
        displayedReward = reward;
        gameObject.SetActive(true);
        helpBoxHandler.Show();
        DescriptionText.text = reward.GetHintDescription();
    }

    public void OnGoButtonClicked()
    {
        // Acts on the reward from the latest Show call, so Show must run first.
        displayedReward.FollowHint();
    }
}
